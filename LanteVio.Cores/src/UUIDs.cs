/*
 * Bluetooth GATT identifiers in two sets, each a service with a notify and a write characteristic.
 * The short set follows the Bluetooth base UUID form with 16-bit values; the long set uses full
 * 128-bit UUIDs.
 */
using System;

namespace LanteVio.Cores
{
    public static class UUIDs
    {
        public readonly static Guid SHORT_GATT_SERVICE = new Guid("0000FFF0-0000-1000-8000-00805F9B34FB");
        public readonly static Guid SHORT_GATT_NOTIFY_CHARACTERISTIC = new Guid("0000FFF1-0000-1000-8000-00805F9B34FB");
        public readonly static Guid SHORT_GATT_WRITE_CHARACTERISTIC = new Guid("0000FFF2-0000-1000-8000-00805F9B34FB");
        public readonly static Guid LONG_GATT_SERVICE = new Guid("49535343-FE7D-4AE5-8FA9-9FAFD205E455");
        public readonly static Guid LONG_GATT_NOTIFY_CHARACTERISTIC = new Guid("49535343-1E4D-4BD9-BA61-23C647249616");
        public readonly static Guid LONG_GATT_WRITE_CHARACTERISTIC = new Guid("49535343-8841-43F4-A8D4-ECBE34729BB3");
    }
}
