/*
 * Wraps a Plugin.BLE device as a bindable list entry. It copies the device's id, name, connection
 * state and signal strength, and maps the RSSI to one of four icon glyphs. Update re-reads state
 * from the same device or from a replacement. CheckSignal asks the radio for a fresh RSSI and
 * reassigns Rssi and the icon when that refresh succeeds, or on the first call regardless.
 */
using System;
using Plugin.BLE.Abstractions.Contracts;
using Plugin.BLE.Abstractions;
using Prism.Mvvm;

namespace RentaVik.Models
{
    /// <summary>
    /// BLE device's info
    /// </summary>
    public class DeviceItem : BindableBase
    {
        public IDevice Device { get; private set; }

        public Guid Id { get; set; }

        private bool _isConnected = false;
        public bool IsConnected
        {
            get { return _isConnected; }
            set { SetProperty(ref _isConnected, value); }
        }

        private int _rssi;
        public int Rssi
        {
            get => _rssi;
            set => SetProperty(ref _rssi, value);
        }

        private string _rssiIcon;
        public string RssiIcon
        {
            get => _rssiIcon;
            set => SetProperty(ref _rssiIcon, value);
        }

        public string Name { get; set; }

        public DeviceItem(IDevice device)
        {
            Device = device;
            Id = Device.Id;
            IsConnected = (Device.State == DeviceState.Connected);
            Rssi = Device.Rssi;
            // Passing true makes the icon get chosen even if the RSSI refresh reports failure.
            // CheckSignal is async void, so the constructor returns before RssiIcon is set.
            CheckSignal(true);
            // Name is copied once here, and Update never refreshes it.
            Name = Device.Name;
        }

        /// <summary>
        /// 디바이스 상태 새로고침
        /// </summary>
        public void Update(IDevice newDevice = null)
        {
            // A null argument keeps the current device and only re-reads its state.
            if(newDevice != null) Device = newDevice;
            IsConnected = (Device.State == DeviceState.Connected);
            Rssi = Device.Rssi;
            CheckSignal(false);
        }

        public async void CheckSignal(bool first)
        {
            // The refreshed Rssi and icon are applied only when UpdateRssiAsync returns true, or
            // when first is set.
            if (await Device.UpdateRssiAsync() || first)
            {
                Rssi = Device.Rssi;
                // The four bands are (-60, 0), (-70, -60], (-80, -70] and -80 or below. For
                // example, -65 takes the second glyph. An Rssi of 0 or above matches no band and
                // leaves the previous icon unchanged.
                if (-60 < Rssi && Rssi < 0) RssiIcon = "\uf690";
                else if (-70 < Rssi && Rssi <= -60) RssiIcon = "\uf693";
                else if (-80 < Rssi && Rssi <= -70) RssiIcon = "\uf692";
                else if (Rssi <= -80) RssiIcon = "\uf691";
            }
        }
    }
}
