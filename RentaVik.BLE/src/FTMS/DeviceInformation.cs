/*
 * Holds a device's text identity fields as plain settable strings; nothing here fills or checks
 * them.
 */
namespace RentaVik.BLE.FTMS
{
    public class DeviceInformation
    {
        public string Manufacturer { get; set; }

        public string ModelNumber { get; set; }

        public string SerialNumber { get; set; }

        public string HardwareRevision { get; set; }

        public string FirmwareRevision { get; set; }
    }

}
