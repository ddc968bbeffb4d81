// The simulated Bluetooth LE devices in the phone's range (plain device stand-ins, no real radio), their clock, and
// the phone's Bluetooth setting (RENTAVIK_BLUETOOTH=off starts with the radio off).
using System;
using System.Collections.Generic;
using System.Threading;
using LanteVio.Cores.Enums;
using Plugin.BLE.Simulation;

namespace RentaVik.Host.Peripherals
{
    public static class Peripherals
    {
        private static readonly object Gate = new object();
        private static Timer _clock;

        public static FtmsTreadmill Treadmill { get; private set; }

        public static FtmsIndoorBike IndoorBike { get; private set; }

        public static FtmsRower Rower { get; private set; }

        public static FtmsCrossTrainer CrossTrainer { get; private set; }

        public static HeartRateStrap HeartRate { get; private set; }

        public static SpeedCadenceSensor SpeedCadence { get; private set; }

        public static LanteVioMachine VendorMachine { get; private set; }

        public static List<SimDevice> All { get; } = new List<SimDevice>();

        /// <summary>
        /// Puts a fresh set of devices in range (any earlier set leaves range, dropping its links), applies the
        /// Bluetooth setting and starts the devices' clock, one tick a second.
        /// </summary>
        public static void AddAll()
        {
            lock (Gate)
            {
                foreach (var device in All)
                {
                    SimulatedRadio.Remove(device.Peripheral);
                }
                All.Clear();
                All.Add(Treadmill = new FtmsTreadmill("C0DE00000001", "RV Treadmill"));
                All.Add(IndoorBike = new FtmsIndoorBike("C0DE00000002", "T-SoX Bike"));
                All.Add(Rower = new FtmsRower("C0DE00000003", "RV Rower"));
                All.Add(CrossTrainer = new FtmsCrossTrainer("C0DE00000004", "RV Cross Trainer"));
                All.Add(HeartRate = new HeartRateStrap("C0DE00000005", "RV HR Strap"));
                All.Add(SpeedCadence = new SpeedCadenceSensor("C0DE00000006", "RV Speed Cadence"));
                All.Add(VendorMachine = new LanteVioMachine("C0DE00000007", "LanteVio Bike", FitnessTypes.Recumbent));
                foreach (var device in All)
                {
                    SimulatedRadio.Add(device.Peripheral);
                }
                SimulatedRadio.IsOn = !string.Equals(Environment.GetEnvironmentVariable("RENTAVIK_BLUETOOTH"), "off", StringComparison.OrdinalIgnoreCase);
                DeviceServices.Current.WatchHeartRate = () => HeartRate.BeatsPerMinute;
                _clock = _clock ?? new Timer(_ => Advance(1), null, 1000, 1000);
            }
        }

        /// <summary>Runs the devices' clock forward by whole seconds now (the timer keeps running too).</summary>
        public static void Advance(int seconds)
        {
            for (int i = 0; i < seconds; i++)
            {
                List<SimDevice> devices;
                lock (Gate)
                {
                    devices = new List<SimDevice>(All);
                }
                foreach (var device in devices)
                {
                    try
                    {
                        device.Tick(1);
                    }
                    catch (Exception ex)
                    {
                        Phone.Print($"[Device] {device.Peripheral.Name}: {ex.Message}");
                    }
                }
            }
        }
    }
}
