/*
 * Exposes a fitness machine, looked up by id, as Rx streams. The constructor shares one device
 * lookup and derives shared service streams from it. The Get methods chain from the fitness
 * service down to a characteristic and parse its bytes. Nothing is looked up until something
 * subscribes.
 */
using System;
using System.Reactive;
using System.Reactive.Linq;
using System.Reactive.Subjects;

using Plugin.BLE;
using Plugin.BLE.Abstractions.Contracts;
using Plugin.BLE.Abstractions.EventArgs;

using RentaVik.BLE.BluetoothLE;
using RentaVik.BLE.FTMS.Data;

namespace RentaVik.BLE.FTMS
{
    public class RxFTMS
    {
        private const string _information = "0000180A-0000-1000-8000-00805F9B34FB";
        private const string _fitness = "00001826-0000-1000-8000-00805F9B34FB";

        private const string _indoorBikeData = "00002AD2-0000-1000-8000-00805F9B34FB";

        private const string _fitnessMachineFeature = "00002ACC-0000-1000-8000-00805F9B34FB";
        private const string _controlPoint = "00002AD9-0000-1000-8000-00805F9B34FB";

        private readonly IObservable<IService> _infoService;
        private readonly IObservable<IService> _fitnessService;

        private Subject<byte[]> _controlSubject;


        //待受用Service
        public RxFTMS(string uuid)
        {
            // Publish().RefCount() makes every stream below share one lookup while any subscriber
            // exists; the lookup starts again after all have unsubscribed.
            var device = CrossBluetoothLE.Current.Adapter.GetDeviceObservable(uuid).Publish().RefCount();

            _infoService = device.SelectMany(m => m.GetServiceObservable(_information)).Publish().RefCount();

            _fitnessService = device.SelectMany(m => m.GetServiceObservable(_fitness)).Publish().RefCount();
        }

        public IObservable<IndoorBike> GetIndoorBike()
        {
            // The result selector drops UpdateObservable's value and keeps the characteristic, so
            // notifications are read from that characteristic once this step emits.
            return _fitnessService.SelectMany(m => m.GetCharacteristicObservable(_indoorBikeData))
                .SelectMany(m => m.UpdateObservable(), (characteristic, unit) => characteristic)
                .SelectMany(m => m.NotifyValueObservable())
                .Select(m => m.Characteristic.Value.ToIndoorBike());
        }

        public IObservable<FitnessMachineFeature> GetFitnessMachineFeature()
        {
            return _fitnessService.SelectMany(m => m.GetCharacteristicObservable(_fitnessMachineFeature))
                .SelectMany(m => m.ReadObservable())
                .Select(m => new FitnessMachineFeature(m));
        }

        /// <summary>
        /// Each call replaces _controlSubject with a new subject, and every byte array pushed into
        /// it is written to the control point. Disposing the returned handle stops the writes.
        /// SelectMany starts each write as soon as its array arrives and does not wait for earlier
        /// writes.
        /// </summary>
        public IDisposable ControlPoint()
        {
            _controlSubject = new Subject<byte[]>();

            return _fitnessService.SelectMany(m => m.GetCharacteristicObservable(_controlPoint))
                        .SelectMany(m => _controlSubject.AsObservable(), (characteristic, data) => new { characteristic = characteristic, data = data })
                        .SelectMany(m => m.characteristic.WriteObservable(m.data))
                        .Subscribe();
        }

        public void Write(byte[] data)
        {
            data = new byte[2];
            data[0] = Convert.ToByte(0x04);
            data[1] = Convert.ToByte(0x0f);
        }
    }
}
