// Simulated Bluetooth LE devices (plain device stand-ins, no real radio): a fitness machine with the Fitness Machine
// Service (0x1826): feature, supported ranges, control point (0x2AD9), machine status (0x2ADA) and its data
// characteristic, all encoded as the service defines and computed from the machine's state and clock.
using System;
using Plugin.BLE.Simulation;

namespace RentaVik.Host.Peripherals
{
    public abstract class FtmsMachine : SimDevice
    {
        // Control point op codes and result codes of the Fitness Machine Service.
        protected const byte RequestControl = 0x00, Reset = 0x01, SetSpeed = 0x02, SetInclination = 0x03, SetResistance = 0x04,
            SetPower = 0x05, StartResume = 0x07, StopPause = 0x08, SetWheelCircumference = 0x12, SpinDownControl = 0x13;
        protected const byte Success = 0x01, NotSupported = 0x02, InvalidParameter = 0x03, ControlNotPermitted = 0x05;

        protected readonly SimulatedCharacteristic Data, Status, ControlPoint;
        private string _firmware;

        protected FtmsMachine(string address, string name, string model, string firmware, string hardware, int dataUuid) : base(address, name)
        {
            _firmware = firmware;
            var service = AddService(Uuid16(0x1826), true);
            Add(service, Uuid16(0x2ACC), () => new Fields().U32(Features).U32(TargetSettings).ToArray());
            Data = Add(service, Uuid16(dataUuid), notify: true);
            Status = Add(service, Uuid16(0x2ADA), notify: true);
            ControlPoint = Add(service, Uuid16(0x2AD9), write: OnControl, notify: true);
            if (SpeedRange != null)
            {
                Add(service, Uuid16(0x2AD4), () => Range(SpeedRange, 100, false));
            }
            if (InclinationRange != null)
            {
                Add(service, Uuid16(0x2AD5), () => Range(InclinationRange, 10, true));
            }
            if (ResistanceRange != null)
            {
                Add(service, Uuid16(0x2AD6), () => Range(ResistanceRange, 10, true));
            }
            if (PowerRange != null)
            {
                Add(service, Uuid16(0x2AD8), () => Range(PowerRange, 1, true));
            }
            AddDeviceInformation("Simulated Fitness", model, "SN-" + address.Substring(6), () => Firmware, hardware);
        }

        public string Firmware { get => _firmware; set => _firmware = value; }

        /// <summary>Whether the app was granted control (Request Control).</summary>
        public bool HasControl { get; private set; }

        /// <summary>Started on the machine or by the app; time, distance and energy advance only then.</summary>
        public bool Running { get; set; }

        public double TargetSpeed { get; protected set; }

        public double Inclination { get; protected set; }

        public double Resistance { get; protected set; }

        public double TargetPower { get; protected set; }

        /// <summary>In 0.1 mm.</summary>
        public int WheelCircumference { get; private set; } = 20960;

        public double Elapsed { get; private set; }

        /// <summary>In metres.</summary>
        public double Distance { get; private set; }

        /// <summary>In kcal.</summary>
        public double Energy { get; private set; }

        /// <summary>Instantaneous speed, km/h.</summary>
        public abstract double Speed { get; }

        /// <summary>Instantaneous power, W.</summary>
        public abstract double Power { get; }

        protected virtual double KcalPerHour => Power * 3.6 / 1.046;

        /// <summary>Fitness machine features and target setting features (the two 32-bit fields of 0x2ACC).</summary>
        protected abstract uint Features { get; }

        protected abstract uint TargetSettings { get; }

        // Minimum, maximum and increment in the unit the app sets; null when the machine has no such setting.
        protected virtual double[] SpeedRange => null;

        protected virtual double[] InclinationRange => null;

        protected virtual double[] ResistanceRange => null;

        protected virtual double[] PowerRange => null;

        /// <summary>The data characteristic's value for the current state.</summary>
        protected abstract byte[] EncodeData();

        protected override void Advance(double seconds)
        {
            if (Running)
            {
                Elapsed += seconds;
                Distance += Speed / 3.6 * seconds;
                Energy += KcalPerHour * seconds / 3600;
            }
            Data.Notify(EncodeData());
        }

        private static byte[] Range(double[] range, double scale, bool signed)
        {
            var fields = new Fields();
            foreach (var value in range)
            {
                if (signed)
                {
                    fields.S16(value * scale);
                }
                else
                {
                    fields.U16(value * scale);
                }
            }
            return fields.ToArray();
        }

        private bool OnControl(byte[] request)
        {
            if (request == null || request.Length == 0)
            {
                return false;
            }
            byte op = request[0];
            // Request Control always succeeds and sets HasControl for good; the Fitness Machine
            // Service lets a machine refuse it with Control Not Permitted while another client
            // holds control, which this simulation never does.
            byte result = op == RequestControl ? Success : !HasControl ? ControlNotPermitted : Control(op, request);
            if (op == RequestControl)
            {
                HasControl = true;
            }
            if (result != 0)
            {
                ControlPoint.Notify(new byte[] { 0x80, op, result });
            }
            return true;
        }

        /// <summary>Carries out a control point request; returns its result code, or 0 when the response was already sent.</summary>
        protected virtual byte Control(byte op, byte[] request)
        {
            double Param16(bool signed) => signed ? BitConverter.ToInt16(request, 1) : BitConverter.ToUInt16(request, 1);
            bool In(double[] range, double value) => range != null && value >= range[0] && value <= range[1];
            // Like the machines the app was written for, resistance and inclination are set as a count of the
            // machine's increments: one byte, or two high byte first.
            int Steps() => request.Length == 2 ? request[1] : request.Length == 3 ? request[1] << 8 | request[2] : -1;
            double Setting(double[] range) => range == null ? 0 : Steps() * range[2];
            switch (op)
            {
                case Reset:
                    Running = false;
                    Elapsed = Distance = Energy = TargetPower = 0;
                    TargetSpeed = Inclination = Resistance = 0;
                    Status.Notify(new byte[] { 0x01 });
                    return Success;
                case SetSpeed when request.Length >= 3:
                    if (!In(SpeedRange, Param16(false) / 100))
                    {
                        return SpeedRange == null ? NotSupported : InvalidParameter;
                    }
                    TargetSpeed = Param16(false) / 100;
                    Status.Notify(new Fields().U8(0x05).U16(TargetSpeed * 100).ToArray());
                    return Success;
                case SetInclination when Steps() >= 0:
                    if (!In(InclinationRange, Setting(InclinationRange)))
                    {
                        return InclinationRange == null ? NotSupported : InvalidParameter;
                    }
                    Inclination = Setting(InclinationRange);
                    Status.Notify(new Fields().U8(0x06).S16(Inclination * 10).ToArray());
                    return Success;
                case SetResistance when Steps() >= 0:
                    if (!In(ResistanceRange, Setting(ResistanceRange)))
                    {
                        return ResistanceRange == null ? NotSupported : InvalidParameter;
                    }
                    Resistance = Setting(ResistanceRange);
                    Status.Notify(new Fields().U8(0x07).U8(Resistance * 10).ToArray());
                    return Success;
                case SetPower when request.Length >= 3:
                    if (!In(PowerRange, Param16(true)))
                    {
                        return PowerRange == null ? NotSupported : InvalidParameter;
                    }
                    TargetPower = Param16(true);
                    Status.Notify(new Fields().U8(0x08).S16(TargetPower).ToArray());
                    return Success;
                case StartResume:
                    Running = true;
                    TargetSpeed = SpeedRange == null ? 0 : Math.Max(TargetSpeed, SpeedRange[0]);
                    Status.Notify(new byte[] { 0x04 });
                    return Success;
                case StopPause when request.Length >= 2 && (request[1] == 1 || request[1] == 2):
                    Running = false;
                    Status.Notify(new byte[] { 0x02, request[1] });
                    return Success;
                case SetWheelCircumference when request.Length >= 3:
                    if ((TargetSettings & (1u << 14)) == 0)
                    {
                        return NotSupported;
                    }
                    WheelCircumference = (int)Param16(false);
                    Status.Notify(new Fields().U8(0x13).U16(WheelCircumference).ToArray());
                    return Success;
                case SetSpeed:
                case SetInclination:
                case SetResistance:
                case SetPower:
                case StopPause:
                case SetWheelCircumference:
                    return InvalidParameter;
                default:
                    return NotSupported;
            }
        }
    }
}
