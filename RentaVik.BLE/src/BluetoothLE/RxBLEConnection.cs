using Plugin.BLE;
using Plugin.BLE.Abstractions.Contracts;
using System;
using System.Reactive.Linq;

namespace RentaVik.BLE.BluetoothLE
{
    public class RxBLEConnection
    {
        // Information service:  0000180A-0000-1000-8000-00805F9B34FB
        // Fitness Machine Service: 00001826-0000-1000-8000-00805F9B34FB

        private const string _information = "0000180A-0000-1000-8000-00805F9B34FB";
        /// <summary>
        /// Standard Bluetooth SIG 16-bit UUIDs expanded onto the base UUID
        /// 0000xxxx-0000-1000-8000-00805F9B34FB.
        /// </summary>
        private const string _fitness = "00001826-0000-1000-8000-00805F9B34FB";
        private readonly IObservable<IService> _infoService;
        private readonly IObservable<IService> _fitnessService;

        public RxBLEConnection(string uuid)
        {
            // Publish().RefCount() shares one device lookup among both service streams, so the
            // device is resolved once while either has a subscriber and released when both drop.
            IObservable<IDevice> device =
                BluetoothLEEx.GetDeviceObservable(CrossBluetoothLE.Current.Adapter, uuid)
                .Publish()
                .RefCount();


            // Each service stream is shared the same way, so the five reads in Information reuse
            // one service lookup instead of discovering it five times.
            _infoService =
                device.SelectMany(m => BluetoothLEEx.GetServiceObservable(m, _information))
                .Publish()
                .RefCount();

            _fitnessService =
                device.SelectMany(m => BluetoothLEEx.GetServiceObservable(m, _fitness))
                .Publish()
                .RefCount();
        }


        /// <summary>
        /// Every read ends after Take(1), so each subscription completes after one value, and the
        /// last completion releases the shared service and device streams. Values read are
        /// discarded here.
        /// </summary>
        public void Information()
        {
            // The first read has no label; its UUID is the Manufacturer Name String characteristic
            // from the Bluetooth SIG assigned numbers.
            _infoService
                .SelectMany(m => BluetoothLEEx.GetCharacteristicObservable(m, "00002A29-0000-1000-8000-00805F9B34FB"))
                .SelectMany(m => BluetoothLEEx.ReadObservable(m))
                .Take(1) // Since we only need this value once
                .Subscribe(m => { return; }, ex => { return; });

            // Information Service: Model Number String
            _infoService
                .SelectMany(m => BluetoothLEEx.GetCharacteristicObservable(m, "00002A24-0000-1000-8000-00805F9B34FB"))
                .SelectMany(m => BluetoothLEEx.ReadObservable(m))
                .Take(1) // Since we only need this value once
                .Subscribe(m => { return; }, ex => { return; });

            // Information Service: Serial Number String
            _infoService
                .SelectMany(m => BluetoothLEEx.GetCharacteristicObservable(m, "00002A25-0000-1000-8000-00805F9B34FB"))
                .SelectMany(m => BluetoothLEEx.ReadObservable(m))
                .Take(1) // Since we only need this value once
                .Subscribe(m => { return; }, ex => { return; });

            // Information Service: Firmware Revision String
            _infoService
                .SelectMany(m => BluetoothLEEx.GetCharacteristicObservable(m, "00002A27-0000-1000-8000-00805F9B34FB"))
                .SelectMany(m => BluetoothLEEx.ReadObservable(m))
                .Take(1) // Since we only need this value once
                .Subscribe(m => { return; }, ex => { return; });

            // Information Service: Software Revision String
            _infoService
                .SelectMany(m => BluetoothLEEx.GetCharacteristicObservable(m, "00002A26-0000-1000-8000-00805F9B34FB"))
                .SelectMany(m => BluetoothLEEx.ReadObservable(m))
                .Take(1) // Since we only need this value once
                .Subscribe(m => { return; }, ex => { return; });
        }

    }
}
