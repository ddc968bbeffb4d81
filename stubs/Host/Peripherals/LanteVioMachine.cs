// Simulated Bluetooth LE device (plain device stand-in, no real radio): a machine speaking the LanteVio vendor protocol
// (LanteVio.Cores: UUIDs, frames with the +1 byte offset and checksum). It answers A0 with B0 (its meter ID), A1 with
// B1 (its ranges), A2 with B2 (its status, laid out as FitnessEx.B2ToFitness reads it), echoes A3/A5/A6/A8 as
// B3/B5/B6/B8 after applying them, and notifies B2 once per second of its clock while started. A machine other than a
// treadmill begins a fresh workout on A5 Ready (FitnessStartCommand.Reset), as the app starts it, and ends it on
// A5 Pause or Stop; a treadmill starts on A5 Start or AF. It has the Device Information service (0x180A).
using System;
using System.Linq;
using LanteVio.Cores;
using LanteVio.Cores.Enums;
using Plugin.BLE.Simulation;

namespace RentaVik.Host.Peripherals
{
    public class LanteVioMachine : SimDevice
    {
        private readonly SimulatedCharacteristic _notify;
        private byte _client;

        public LanteVioMachine(string address, string name, FitnessTypes type) : base(address, name)
        {
            Type = type;
            var service = AddService(UUIDs.SHORT_GATT_SERVICE, true);
            _notify = Add(service, UUIDs.SHORT_GATT_NOTIFY_CHARACTERISTIC, notify: true);
            Add(service, UUIDs.SHORT_GATT_WRITE_CHARACTERISTIC, write: OnFrame);
            AddDeviceInformation("Simulated Fitness", "LanteVio " + type, "SN-" + address.Substring(6), () => "1.0.5", "1.0");
        }

        public FitnessTypes Type { get; }

        public byte MeterID => (byte)Type;

        // Ranges: treadmills in whole km/h and %, other machines in load levels.
        public byte MinSpeed { get; } = 1;

        public byte MaxSpeed { get; } = 18;

        public byte MinIncline { get; } = 0;

        public byte MaxIncline { get; } = 12;

        public byte MaxLoad { get; } = 24;

        public bool Started { get; private set; }

        public FitnessSportMode Mode { get; private set; }

        public byte Load { get; private set; } = 1;

        public int Watt { get; private set; }

        /// <summary>Treadmill belt speed in 0.1 km/h; set on the machine (starts at the minimum).</summary>
        public int Speed { get; set; }

        public byte Incline { get; set; }

        /// <summary>The user's cadence (bike, cross trainer) or stroke rate (rower) while started; 0 when not pedalling.</summary>
        public int Rpm { get; set; } = 60;

        public int Pulse { get; set; }

        public double Seconds { get; private set; }

        /// <summary>In metres.</summary>
        public double Distance { get; private set; }

        public double Calories { get; private set; }

        public double Strokes { get; private set; }

        private bool Treadmill => Type == FitnessTypes.Treadmill;

        private double Kmh => !Started ? 0 : Treadmill ? Speed / 10.0 : Rpm * (0.3 + Load * 0.005);

        private int Power => !Started || Treadmill || Rpm == 0 ? 0 : Watt > 0 ? Watt : (int)(Load * Rpm * 0.2);

        /// <summary>The rider pedals at the cadence that gives this speed (km/h) at the current load; 0 stops pedalling.</summary>
        public void Pedal(double speed)
        {
            lock (Gate)
            {
                Rpm = (int)Math.Round(speed / (0.3 + Load * 0.005));
            }
        }

        protected override void Advance(double seconds)
        {
            if (!Started)
            {
                return;
            }
            Seconds += seconds;
            Distance += Kmh / 3.6 * seconds;
            Calories += (Treadmill ? 70 * Kmh : Power * 3.44) * seconds / 3600;
            Strokes += Rpm / 60.0 * seconds;
            Send(0xB2, Status());
        }

        private bool OnFrame(byte[] frame)
        {
            // The checksum covers the bytes as sent; the payload bytes come back down by one.
            if (frame == null || frame.Length < 5 || frame[0] != 0xF0 || !FitnessEx.IsCheckSumString(frame, out var data))
            {
                return false;
            }
            _client = data[2];
            var payload = data.Skip(4).Take(data.Length - 5).ToArray();
            switch (data[1])
            {
                case 0xA0:
                    Send(0xB0);
                    break;
                case 0xA1:
                    Send(0xB1, Treadmill ? new byte[] { MinSpeed, MaxSpeed, 0, MinIncline, MaxIncline } : new[] { MaxLoad });
                    break;
                case 0xA2:
                    Send(0xB2, Status());
                    break;
                case 0xA3 when payload.Length >= 1:
                    Mode = (FitnessSportMode)payload[0];
                    Send(0xB3, payload[0]);
                    break;
                case 0xA5 when payload.Length >= 1:
                    Command((FitnessStartCommand)payload[0]);
                    Send(0xB5, payload[0]);
                    break;
                case 0xA6 when payload.Length >= 1:
                    Load = Math.Min(Math.Max(payload[0], (byte)1), MaxLoad);
                    Send(0xB6, Load);
                    break;
                case 0xA8 when payload.Length >= 2:
                    // Watts come as hundreds and rest, and the echo gives them the same way.
                    Watt = payload[0] * 100 + payload[1];
                    Send(0xB8, (byte)(Watt / 100), (byte)(Watt % 100));
                    break;
                case 0xAF:
                    Command(FitnessStartCommand.Start);
                    break;
            }
            return true;
        }

        private void Command(FitnessStartCommand command)
        {
            switch (command)
            {
                case FitnessStartCommand.Start:
                    Started = true;
                    Speed = Math.Max(Speed, MinSpeed * 10);
                    break;
                case FitnessStartCommand.Pause:
                case FitnessStartCommand.Stop:
                    Started = false;
                    break;
                case FitnessStartCommand.Reset:
                    // Ready: a fresh workout, which a machine other than a treadmill begins at once.
                    Started = !Treadmill;
                    Seconds = Distance = Calories = Strokes = 0;
                    break;
            }
        }

        /// <summary>The B2 payload after client and meter ID, each count as two-digit pairs (power in 0.1 W).</summary>
        private byte[] Status()
        {
            byte[] Pair(double value) => new[] { (byte)((int)value / 100 % 100), (byte)((int)value % 100) };
            var time = new[] { (byte)Math.Min(Seconds / 60, 99), (byte)(Seconds % 60) };
            switch (Type)
            {
                case FitnessTypes.Treadmill:
                    return time.Concat(Pair(Distance / 10)).Concat(Pair(Calories)).Concat(Pair(Pulse)).Concat(Pair(Speed))
                        .Concat(new byte[] { Incline, (byte)(Started ? 2 : 1), (byte)(Started ? FitnessCountdownStatus.General : FitnessCountdownStatus.None), 0 }).ToArray();
                case FitnessTypes.Rower:
                    var pace = Kmh > 0 ? 500 / (Kmh / 3.6) : 0;
                    return time.Concat(Pair(Strokes)).Concat(Pair(Started ? Rpm : 0)).Concat(Pair(Distance)).Concat(Pair(Calories))
                        .Concat(Pair(Pulse)).Concat(Pair(Power * 10)).Concat(new[] { (byte)Math.Min(pace / 60, 99), (byte)(pace % 60), Load, (byte)(Started ? 1 : 0) }).ToArray();
                default:
                    return time.Concat(Pair(Kmh * 10)).Concat(Pair(Started ? Rpm : 0)).Concat(Pair(Distance / 10)).Concat(Pair(Calories))
                        .Concat(Pair(Pulse)).Concat(Pair(Power * 10)).Concat(new[] { Load, (byte)(Started ? 1 : 0) }).ToArray();
            }
        }

        private void Send(byte code, params byte[] payload)
        {
            _notify.Notify(new byte[] { 0xF0, code, _client, MeterID }.Concat(payload).ToArray().ToByteArrayWithCheckSum());
        }
    }
}
