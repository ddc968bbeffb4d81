/*
 * Wraps a Plugin.BLE adapter for scanning. State properties read straight from the adapter and
 * from the current CrossBluetoothLE instance. Adapter events are exposed as observables built by
 * BluetoothLEEx, and both scan overloads pass the token of one cancellation source owned by the
 * instance. Dispose releases that source, so scans must be started before it is called.
 */
using Plugin.BLE;
using Plugin.BLE.Abstractions;
using Plugin.BLE.Abstractions.Contracts;
using Plugin.BLE.Abstractions.EventArgs;
using System;
using System.Threading;
using System.Threading.Tasks;

namespace RentaVik.BLE.BluetoothLE
{
    public class RxScanner
    {
        private readonly IAdapter _adapter;
        private readonly IBluetoothLE _bluetoothLE;

        /// <summary>
        /// Shared by every scan this instance starts; after Dispose, reading its Token throws
        /// ObjectDisposedException, so later scans fail.
        /// </summary>
        private readonly CancellationTokenSource _tokenSource;

        public RxScanner(IAdapter adapter)
        {
            _adapter = adapter;
            // State is read from this global instance, not from the adapter passed in.
            _bluetoothLE = CrossBluetoothLE.Current;
            _tokenSource = new CancellationTokenSource();
        }

        #region Properties

        public bool IsScanning
        {
            get { return _adapter.IsScanning; }
        }

        public BluetoothState State
        {
            get { return _bluetoothLE.State; }
        }

        public IObservable<DeviceEventArgs> DeviceDiscovered
        {
            // Each read of this and the other event properties calls BluetoothLEEx again instead
            // of caching one observable.
            get
            {
                return BluetoothLEEx.DeviceDiscoveredObservable(_adapter);
            }
        }

        public IObservable<object> ScanTimeoutElapsed
        {
            get
            {
                return BluetoothLEEx.ScanTimeoutElapsedObservable(_adapter);
            }
        }

        public IObservable<DeviceEventArgs> DeviceAdvertised
        {
            get
            {
                return BluetoothLEEx.DeviceAdvertisedObservable(_adapter);
            }
        }

        public IObservable<DeviceEventArgs> DeviceConnected
        {
            get
            {
                return BluetoothLEEx.DeviceConnectedObservable(_adapter);
            }
        }

        public IObservable<DeviceEventArgs> DeviceDisconnected
        {
            get
            {
                return BluetoothLEEx.DeviceDisconnectedObservable(_adapter);
            }
        }

        public IObservable<DeviceErrorEventArgs> DeviceConnectionLost
        {
            get
            {
                return BluetoothLEEx.DeviceConnectionLostObservable(_adapter);
            }
        }

        #endregion

        #region Methods

        public async Task StartScanningForDevicesAsync(Guid[] guids)
        {
            // A null device filter keeps every device that matches the given service guids.
            await _adapter.StartScanningForDevicesAsync(guids, (Func<IDevice, bool>)null, false, _tokenSource.Token);
        }

        public async Task StartScanningForDevicesAsync()
        {
            // Casting null to ScanFilterOptions picks this overload, since a bare null would be
            // ambiguous with the Guid[] one; with no filter, any device may be reported.
            await _adapter.StartScanningForDevicesAsync((ScanFilterOptions)null, (Func<IDevice, bool>)null, false, _tokenSource.Token);
        }

        public async Task StopScanningForDevicesAsync()
        {
            await _adapter.StopScanningForDevicesAsync();
        }

        public void Dispose()
        {
            _tokenSource.Dispose();
        }

        #endregion
    }
}
