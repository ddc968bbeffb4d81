/*
 * Adapts Plugin.BLE events and async calls on the adapter, device, service and characteristic into
 * Rx observables. Event wrappers are built with FromEventPattern and pass on only the event
 * arguments. The lookups form a chain, each taking what the previous one emitted:
 * GetDeviceObservable yields an IDevice, GetServiceObservable an IService from it, and
 * GetCharacteristicObservable an ICharacteristic from that. Read, write and start-updates calls
 * become single-value observables. ValueUpdated carries notifications only after updates have been
 * started, which UpdateObservable does.
 */
using Plugin.BLE.Abstractions;
using Plugin.BLE.Abstractions.Contracts;
using Plugin.BLE.Abstractions.EventArgs;
using System;
using System.Reactive;
using System.Reactive.Disposables;
using System.Reactive.Linq;
using System.Reactive.Subjects;
using System.Reactive.Threading.Tasks;

namespace RentaVik.BLE.BluetoothLE
{
    static class BluetoothLEEx
    {
		/// <summary>
		/// Each subscription attaches its own handler and removes it on dispose, so no handler
		/// stays attached once a subscriber leaves; every FromEventPattern wrapper here works the
		/// same way.
		/// </summary>
		internal static IObservable<BluetoothStateChangedArgs> StateChangedObservable(this IBluetoothLE bluetooth) =>
			Observable.FromEventPattern<BluetoothStateChangedArgs>(e => bluetooth.StateChanged += e, e => bluetooth.StateChanged -= e)
					  .Select(m => m.EventArgs);
				
		internal static IObservable<DeviceEventArgs> DeviceAdvertisedObservable(this IAdapter adapter) =>
			Observable.FromEventPattern<DeviceEventArgs>(e => adapter.DeviceAdvertised += e, e => adapter.DeviceAdvertised -= e)
					  .Select(m => m.EventArgs);

		/// <summary>
		/// Devices whose Name is null or empty are filtered out, so unnamed peripherals never reach
		/// subscribers.
		/// </summary>
		public static IObservable<DeviceEventArgs> DeviceDiscoveredObservable(this IAdapter adapter) => 
			Observable.FromEventPattern<DeviceEventArgs>(e => adapter.DeviceDiscovered += e, e => adapter.DeviceDiscovered -= e)
					  .Select(m => m.EventArgs)
					  .Where(x => !string.IsNullOrEmpty(x.Device.Name));

		internal static IObservable<DeviceEventArgs> DeviceConnectedObservable(this IAdapter adapter) =>
			Observable.FromEventPattern<DeviceEventArgs>(e => adapter.DeviceConnected += e, e => adapter.DeviceConnected -= e)
					  .Select(m => m.EventArgs);

		internal static IObservable<DeviceEventArgs> DeviceDisconnectedObservable(this IAdapter adapter) =>
			Observable.FromEventPattern<DeviceEventArgs>(e => adapter.DeviceDisconnected += e, e => adapter.DeviceDisconnected -= e)
					  .Select(m => m.EventArgs);

		internal static IObservable<DeviceErrorEventArgs> DeviceConnectionLostObservable(this IAdapter adapter) =>
			Observable.FromEventPattern<DeviceErrorEventArgs>(e => adapter.DeviceConnectionLost += e, e => adapter.DeviceConnectionLost -= e)
					  .Select(m => m.EventArgs);

		/// <summary>
		/// ScanTimeoutElapsed uses a non-generic handler, so its arguments come through typed only
		/// as object.
		/// </summary>
		internal static IObservable<object> ScanTimeoutElapsedObservable(this IAdapter adapter) =>
			Observable.FromEventPattern(e => adapter.ScanTimeoutElapsed += e, e => adapter.ScanTimeoutElapsed -= e)
					  .Select(m => m.EventArgs);

		/// <summary>
		/// The token ct is cancelled when the subscriber disposes before the lookup has finished.
		/// </summary>
		internal static IObservable<IDevice> GetDeviceObservable(this IAdapter adapter, string uuid) => 
			Observable.Create<IDevice>(async (o, ct) =>
			{
				IDevice device = null;
				try
				{
					// A null result triggers another attempt at once, with no delay, until a
					// device is returned or the subscription is cancelled; the first device is
					// emitted and the loop stops.
					while (!ct.IsCancellationRequested)
					{
						device = await adapter.ConnectToKnownDeviceAsync(Guid.Parse(uuid));
						if (device != null)
						{
							o.OnNext(device);
							break;
						}
					}
				}
				catch (OperationCanceledException ex)
				{
					// Cancellation from this subscription's own token is swallowed because the
					// subscriber has already gone, while any other cancellation goes to OnError;
					// nothing was emitted yet, so there is nothing to dispose.
					if (ex.CancellationToken != ct) o.OnError(ex);
					return Disposable.Empty;
				}
				// Disposing the subscription disposes the emitted device; if cancellation came
				// before any attempt, device is still null and ?. makes this a no-op.
				return Disposable.Create(() => device?.Dispose());
			});

		/// <summary>
		/// Same retry, emit-once and cancellation handling as GetDeviceObservable, applied to the
		/// service with the given uuid on an already obtained device.
		/// </summary>
		internal static IObservable<IService> GetServiceObservable(this IDevice device, string uuid) =>
			Observable.Create<IService>(async (o, ct) =>
			{
				IService service = null;
				try
				{
					while (!ct.IsCancellationRequested)
					{
						service = await device.GetServiceAsync(Guid.Parse(uuid));
						if (service != null)
						{
							o.OnNext(service);
							break;
						}
					}
				}
				catch (OperationCanceledException ex)
				{
					if (ex.CancellationToken != ct) o.OnError(ex);
					return Disposable.Empty;
				}
				return Disposable.Create(() => service?.Dispose());
			});

		internal static IObservable<ICharacteristic> GetCharacteristicObservable(this IService service, string uuid) =>
			Observable.Create<ICharacteristic>(async (o, ct) =>
			{
				ICharacteristic characteristic = null;
				try
				{
					// Unlike the device and service lookups, the first result is emitted as it is
					// without a null check, so the loop makes at most one attempt.
					while (!ct.IsCancellationRequested)
					{
						characteristic = await service.GetCharacteristicAsync(Guid.Parse(uuid));
						o.OnNext(characteristic);
						break;
					}
				}
				catch (OperationCanceledException ex)
				{
					if (ex.CancellationToken != ct) o.OnError(ex);
					return Disposable.Empty;
				}
				// Disposal only clears the local reference; the characteristic itself is not
				// disposed here.
				return Disposable.Create(() =>
				{
					characteristic = null;
				});
			});

		/// <summary>
		/// FromAsync is cold: each subscription starts a new write and receives its bool result,
		/// then completion.
		/// </summary>
		internal static IObservable<bool> WriteObservable(this ICharacteristic characteristic, byte[] data) =>
			Observable.FromAsync(() =>
			{
				return characteristic.WriteAsync(data);
			});

		internal static IObservable<byte[]> ReadObservable(this ICharacteristic characteristic) => 
			Observable.FromAsync(() =>
			{
				return characteristic.ReadAsync();
			});

		internal static IObservable<Unit> UpdateObservable(this ICharacteristic characteristic) =>
			Observable.FromAsync(() =>
			{
				return characteristic.StartUpdatesAsync();
			});

		internal static IObservable<CharacteristicUpdatedEventArgs> NotifyValueObservable(this ICharacteristic characteristic) =>
			Observable.FromEventPattern<CharacteristicUpdatedEventArgs>(e => characteristic.ValueUpdated += e, e => characteristic.ValueUpdated -= e)
					  .Select(m => m.EventArgs);
	}
}
