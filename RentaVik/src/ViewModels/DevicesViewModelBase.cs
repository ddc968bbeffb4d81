using System;
using System.Threading.Tasks;
using Plugin.BLE.Abstractions.Contracts;
using Plugin.BLE.Abstractions.EventArgs;
using Prism.Navigation;
using Xamarin.Forms;

namespace RentaVik.ViewModels
{
    /// <summary>
    /// The heart-rate footer of the device pages (DevicesPage, DevicesSEPage): red with the live heart
    /// rate while a strap is connected, grey otherwise.
    /// </summary>
    public class DevicesViewModelBase : ViewModelBase
    {
        private ICharacteristic CharacteristicHRM;

        private int _heartRate; public int HeartRate { get => _heartRate; set => SetProperty(ref _heartRate, value); }
        private Color _hrdColor = Color.Gray; public Color HRDColor { get => _hrdColor; set => SetProperty(ref _hrdColor, value); }

        public DevicesViewModelBase(INavigationService navigationService) : base(navigationService)
        {
        }

        public override void OnNavigatedFrom(INavigationParameters parameters)
        {
            base.OnNavigatedFrom(parameters);
            // Only the handler is detached: the exercise page goes on with the same notifications.
            if (CharacteristicHRM != null) CharacteristicHRM.ValueUpdated -= HeartRateOnValueUpdated;
        }

        protected async Task NotifyHRD()
        {
            var hrd = GetConnectHRD();
            HRDColor = hrd != null ? Color.Red : Color.Gray;
            if (hrd == null)
            {
                HeartRate = 0;
                return;
            }
            var service = await hrd.GetServiceAsync(new Guid("0000180d-0000-1000-8000-00805f9b34fb"));
            CharacteristicHRM = await service.GetCharacteristicAsync(new Guid("00002a37-0000-1000-8000-00805f9b34fb"));
            await StartCharaUpdate(CharacteristicHRM, HeartRateOnValueUpdated);
        }

        private void HeartRateOnValueUpdated(object sender, CharacteristicUpdatedEventArgs e)
        {
            // Byte 1 is the 8-bit heart rate, read as the exercise page reads it.
            HeartRate = e.Characteristic.Value[1];
        }
    }
}
