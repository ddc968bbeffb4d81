/*
 * Runs a spin-down on the connected training machine over Bluetooth LE and shows its progress. The
 * constructor loads the stored device ids and starts SpinDown. SpinDown writes a start command to
 * one characteristic and subscribes two handlers to two others. The status handler turns outcome
 * notifications into SpinDownPhase and UI text. The speed handler uses that phase to compute
 * Progress and pick a Logo image. GoBack writes a second command, unsubscribes, and either
 * disconnects and goes back or returns to DevicesPage depending on the exercise type passed in
 * Initialize.
 */
using System;
using System.Windows.Input;
using Acr.UserDialogs;
using Plugin.BLE;
using Plugin.BLE.Abstractions;
using Plugin.BLE.Abstractions.Contracts;
using Plugin.BLE.Abstractions.EventArgs;
using Plugin.BLE.Abstractions.Extensions;
using Prism.Common;
using Prism.Navigation;
using RentaVik.BLE.FTMS;
using RentaVik.Resources;
using RentaVik.Services;
using Xamarin.Essentials;
using Xamarin.Forms;

namespace RentaVik.ViewModels
{
    public class SpinDownPageViewModel : ViewModelBase
    {
        /// <summary>
        /// These fields are set step by step in SpinDown, so GoBack checks each for null because
        /// SpinDown may return or throw partway through.
        /// </summary>
        private IDevice ConnectedDevice;
        private IService Service;
        private ICharacteristic Characteristic1;
        private ICharacteristic Characteristic2;
        private ICharacteristic Characteristic3;

        private INavigationService _navigationService;

        /// <summary>
        /// Set in Initialize; GoBack uses it to choose between popping the page and navigating to
        /// DevicesPage.
        /// </summary>
        private string exerciseType;

        private int _progress;
        public int Progress { get => _progress; set => SetProperty(ref _progress, value); }

        private double _speed;
        public double Speed { get => _speed; set => SetProperty(ref _speed, value); }

        private string _spinDownAction;
        public string SpinDownAction { get => _spinDownAction; set => SetProperty(ref _spinDownAction, value); }

        private Color _sdaColor;
        public Color SDAColor { get => _sdaColor; set => SetProperty(ref _sdaColor, value); }

        private string _spinDownInfo;
        public string SpinDownInfo { get => _spinDownInfo; set => SetProperty(ref _spinDownInfo, value); }

        private string _logo = "spindown_progress_0.png";
        public string Logo { get => _logo; set => SetProperty(ref _logo, value); }

        public ICommand GoBackCmd { get; }
        /// <summary>
        /// The field initializer runs before the constructor body, so the adapter is already set
        /// when SetBLEAdapter subscribes to it.
        /// </summary>
        private IAdapter adapter = CrossBluetoothLE.Current.Adapter;

        /// <summary>
        /// Written by the status and disconnect handlers and read by the speed handler to choose
        /// how Progress is computed.
        /// </summary>
        private SpinDownStatus SpinDownPhase;


        public SpinDownPageViewModel(INavigationService navigationService) : base(navigationService)
        {
            _navigationService = navigationService;
            // Runs first so machineGuid is loaded before SpinDown starts and before any disconnect
            // event is compared against it.
            SetBLEAdapter();
            // async void and not awaited, so the constructor returns while the Bluetooth work is
            // still running.
            SpinDown();

            GoBackCmd = new Command(GoBack);
        }

        public override void Initialize(INavigationParameters parameters)
        {
            base.Initialize(parameters);

            exerciseType = parameters.GetValue<string>("ExerciseType");
        }

        public override void SetBLEAdapter()
        {
            base.SetBLEAdapter();
            // This subscription is removed in GoBack.
            adapter.DeviceDisconnected += Adapter_DeviceDisconnected;
        }

        private void Adapter_DeviceDisconnected(object sender, Plugin.BLE.Abstractions.EventArgs.DeviceEventArgs e)
        {
            UserDialogs.Instance.Toast(RentaVik.Resources.AppResources.DeviceDisconnect + ": " + e.Device.Name);
            Guid deviceGuid = e.Device.Id;
            // Other devices only produce the toast; machineGuid stays Guid.Empty if no machine id
            // was stored.
            if (deviceGuid == machineGuid)
            {
                SpinDownAction = RentaVik.Resources.AppResources.MachineDisconnected;
                SDAColor = Color.Red;
                SpinDownInfo = RentaVik.Resources.AppResources.ReturnPreviousPage;
                // With the phase set to Error, the next speed update resets Progress to 0.
                SpinDownPhase = SpinDownStatus.Error;
            }
        }

        private async void SpinDown()
        {
            try
            {
                using (UserDialogs.Instance.Loading(RentaVik.Resources.AppResources.LoadingInfo, null, null, true))
                {
                    ConnectedDevice = GetConnectMachine();

                    if (ConnectedDevice == null)
                    {
                        UserDialogs.Instance.Toast(RentaVik.Resources.AppResources.MachineNotConnect);
                        return;
                    }

                    var service = await ConnectedDevice.GetServiceAsync(Guid.Parse("00001826-0000-1000-8000-00805f9b34fb"));
                    Service = service;

                    Characteristic1 = await Service.GetCharacteristicAsync(Guid.Parse("00002ad9-0000-1000-8000-00805f9b34fb"));
                    // A one-byte zero value is written before the start command, and the two
                    // writes are awaited in this order.
                    await Characteristic1.WriteAsync(new byte[1]);
                    await Characteristic1.WriteAsync(FTMSCommand.SpinDownStart);

                    Characteristic2 = await Service.GetCharacteristicAsync(Guid.Parse("00002ada-0000-1000-8000-00805f9b34fb"));
                    // Notifications are subscribed only after the start command has been written.
                    await StartCharaUpdate(Characteristic2, FitnessMachineStatusOnValueUpdated);

                    Characteristic3 = await Service.GetCharacteristicAsync(Guid.Parse("00002ad2-0000-1000-8000-00805f9b34fb"));
                    await StartCharaUpdate(Characteristic3, IndoorBikeDataOnValueUpdated);

                    UserDialogs.Instance.Toast(AppResources.StartSpinDown);
                    SpinDownAction = AppResources.StartPedaling;
                    SDAColor = Color.Green;
                    SpinDownInfo = AppResources.StartPedalingInfo;
                }
            }
            catch (Exception ex)
            {
                // The full exception text is shown to the user; the loading dialog has already
                // been disposed by the using block.
                UserDialogs.Instance.Toast(ex.ToString());
            }
        }

        private void FitnessMachineStatusOnValueUpdated(object sender, CharacteristicUpdatedEventArgs characteristicUpdatedEventArgs)
        {
            try
            {
                var characteristic = characteristicUpdatedEventArgs.Characteristic;
                Console.WriteLine($"FMS:{characteristic?.Value.ToHexString()}");

                // Only spin-down status notifications (byte 0 is 0x14) are handled.
                if (Convert.ToInt16(characteristic.Value.GetValue(0)) != 0x14)
                {
                    return;
                }

                // Byte 1 selects the outcome; any value other than the three cases leaves the
                // phase and the UI unchanged.
                switch (Convert.ToInt16(characteristic.Value.GetValue(1)))
                {
                    case 0x02:
                        // Bytes 2–3 are read as an unsigned 16-bit value in platform byte order
                        // and shown with an "ms" suffix.
                        UserDialogs.Instance.Toast($"{AppResources.SuccessSpinDown} {BitConverter.ToUInt16(characteristic.Value, 2)}ms");
                        SpinDownAction = AppResources.SuccessSpinDown;
                        SDAColor = Color.Green;
                        SpinDownInfo = AppResources.ReturnPreviousPage;
                        SpinDownPhase = SpinDownStatus.Success;
                        break;
                    case 0x03:
                        UserDialogs.Instance.Toast(AppResources.FailSpinDown);
                        SpinDownAction = AppResources.FailSpinDown;
                        SDAColor = Color.Red;
                        SpinDownInfo = AppResources.ReturnPreviousPage;
                        SpinDownPhase = SpinDownStatus.Error;
                        break;
                    case 0x04:
                        UserDialogs.Instance.Toast(AppResources.StopPedaling);
                        SpinDownAction = AppResources.StopPedaling;
                        SDAColor = Color.Red;
                        SpinDownInfo = AppResources.StopPedalingInfo;
                        SpinDownPhase = SpinDownStatus.StopPedaling;
                        break;
                }
            }
            catch (Exception ex)
            {
                // Exceptions such as a value array shorter than the bytes read here are only
                // logged.
                Console.WriteLine(ex.ToString());
            }
        }

        private void IndoorBikeDataOnValueUpdated(object sender, CharacteristicUpdatedEventArgs characteristicUpdatedEventArgs)
        {
            var characteristic = characteristicUpdatedEventArgs.Characteristic;
            Console.WriteLine($"IBD:{characteristic?.Value.ToHexString()}");

            //  014403020009 0000 0000 0900 14

            Speed = Convert.ToDouble(characteristic.Value.ToIndoorBike().InstantaneousSpeed * 0.01);

            Console.WriteLine(Speed);

            switch (SpinDownPhase)
            {
                case SpinDownStatus.SpinningStart:
                    // Example: Speed 30 gives 1.62 × 30 = 48.6, rounded to 49; above 37, Progress
                    // is left unchanged.
                    if (Speed <= 37)
                    {
                        Progress = Convert.ToInt32(1.62 * Speed); //(current/100*162) / 100 => 60/37*x =60  ->  60 / 37 = 1.62
                    }
                    break;
                case SpinDownStatus.Success:
                    Progress = 100;
                    break;
                case SpinDownStatus.Error:
                    Progress = 0;
                    break;
                case SpinDownStatus.StopPedaling:
                    // At 37 or above, Progress holds at 60; below that it climbs toward 100 as the
                    // speed drops.
                    if (Speed >= 37)
                    {
                        Progress = 60;
                    }
                    else
                    {
                        // This equals 60 + 1.08 × (37 − Speed): Speed 20 gives 78.36, rounded to
                        // 78, and Speed 0 gives 99.96, rounded to 100. Progress is only ever
                        // raised in this phase.
                        int result = Convert.ToInt32(60 + (1.08 * (Speed - 37)) * -1); // =>  40 / 37 = 1.08
                        if (result > Progress)
                        {
                            Progress = result;
                        }
                    }
                    break;
            }

            // Images change every 20 points: Progress 49 shows the 40 image, and 100 or any value
            // outside 0–99 falls through to the 100 image.
            if (Progress >= 0 && Progress < 20)
            {
                Logo = "spindown_progress_0.png";
            }
            else if (Progress >= 20 && Progress < 40)
            {
                Logo = "spindown_progress_20.png";
            }
            else if (Progress >= 40 && Progress < 60)
            {
                Logo = "spindown_progress_40.png";
            }
            else if (Progress >= 60 && Progress < 80)
            {
                Logo = "spindown_progress_60.png";
            }
            else if (Progress >= 80 && Progress < 100)
            {
                Logo = "spindown_progress_80.png";
            }
            else
            {
                Logo = "spindown_progress_100.png";
            }
        }


        /// <summary>
        /// Order: write the second command, stop both notification streams, drop the disconnect
        /// handler, then navigate. The loading dialog covers only the Bluetooth steps.
        /// </summary>
        internal async void GoBack()
        {
            using (UserDialogs.Instance.Loading(RentaVik.Resources.AppResources.LoadingInfo, null, null, true))
            {
                try
                {
                    // A failed write is reported in a toast and does not stop the unsubscribe
                    // steps below.
                    if (Characteristic1 != null && ConnectedDevice != null)
                    {
                        await Characteristic1.WriteAsync(FTMSCommand.SpinDownIgnore);
                    }
                }
                catch (Exception ex)
                {
                    UserDialogs.Instance.Toast(ex.Message);
                }

                if (Characteristic2 != null && ConnectedDevice != null)
                {
                    await StopCharaUpdate(Characteristic2, FitnessMachineStatusOnValueUpdated);
                }
                if (Characteristic3 != null && ConnectedDevice != null)
                {
                    await StopCharaUpdate(Characteristic3, IndoorBikeDataOnValueUpdated);
                }
            }

            adapter.DeviceDisconnected -= Adapter_DeviceDisconnected;

            // Without an exercise type, the machine is disconnected and the page is popped; with
            // one, the connection is kept and DevicesPage receives the same ExerciseType.
            if (string.IsNullOrEmpty(exerciseType))
            {
                if (ConnectedDevice != null)
                {
                    await adapter.DisconnectDeviceAsync(ConnectedDevice);
                }

                await _navigationService.GoBackAsync();
            }
            else
            {
                NavigationParameters param = new NavigationParameters();
                param.Add("ExerciseType", exerciseType);

                await _navigationService.NavigateAsync("DevicesPage", param);
            }
        }
    }
}
