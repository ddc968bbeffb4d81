/*
 * Builds and parses the byte frames exchanged with a fitness machine. An outgoing frame is 0xF0, a
 * message code, client and meter IDs and any payload; ToByteArrayWithCheckSum adds 1 to each byte
 * from index 2 on and appends a one-byte sum. Replies go the other way: IsCheckSumString checks
 * that sum and takes the 1 back off, then B2ToFitness reads fixed positions into a Fitness object
 * laid out by machine type. Two-byte values are decimal pairs with the hundreds first, not binary
 * high and low bytes.
 */
using System;
using System.Linq;
using LanteVio.Cores.Enums;
using LanteVio.Cores.Inerfaces;
using LanteVio.Cores.Models;

namespace LanteVio.Cores
{
    /// <summary>
    /// Defines the <see cref="Fitness" />.
    /// </summary>
    public class Fitness
    {
        /// <summary>
        /// Gets or sets the ClientID.
        /// </summary>
        public byte ClientID { get; set; }

        /// <summary>
        /// Gets or sets the MeterID.
        /// </summary>
        public byte MeterID { get; set; }

        /// <summary>
        /// Gets or sets the MachineSeconds.
        /// </summary>
        public short? MachineSeconds { get; set; }

        /// <summary>
        /// Gets or sets the Speed.
        /// </summary>
        public short? Speed { get; set; }

        /// <summary>
        /// Gets or sets the RPM.
        /// </summary>
        public short? RPM { get; set; }

        /// <summary>
        /// Gets or sets the Distance.
        /// </summary>
        public short? Distance { get; set; }

        /// <summary>
        /// Gets or sets the Stroke.
        /// </summary>
        public short? Stroke { get; set; }

        /// <summary>
        /// Gets or sets the MachineCalories.
        /// </summary>
        public short? MachineCalories { get; set; }

        /// <summary>
        /// Gets or sets the Pulse.
        /// </summary>
        public short? Pulse { get; set; }

        /// <summary>
        /// Gets or sets the Watt.
        /// </summary>
        public short? Watt { get; set; }

        /// <summary>
        /// Gets or sets the Loads.
        /// </summary>
        public byte? Loads { get; set; }

        /// <summary>
        /// Gets or sets the Time500.
        /// </summary>
        public short? Time500 { get; set; }

        /// <summary>
        /// Gets or sets the Incline.
        /// </summary>
        public byte? Incline { get; set; }

        /// <summary>
        /// Gets or sets a value indicating whether IsStarted.
        /// </summary>
        public bool IsStarted { get; set; }

        /// <summary>
        /// Gets or sets the StartCommand.
        /// </summary>
        public FitnessStartCommand StartCommand { get; set; }

        /// <summary>
        /// Gets or sets the StartStatus.
        /// </summary>
        public FitnessStartStatus StartStatus { get; set; }

        /// <summary>
        /// Gets or sets the CountdownStatus.
        /// </summary>
        public FitnessCountdownStatus CountdownStatus { get; set; }

        /// <summary>
        /// Gets or sets a value indicating whether AtRest.
        /// </summary>
        public bool AtRest { get; set; }
    }

    /// <summary>
    /// The checksum helpers change the array they are given in place, so an array passed to them
    /// holds shifted or unshifted bytes afterwards.
    /// </summary>
    public static class FitnessEx
    {
        /// <summary>
        /// A0, A1 and A2 frames carry only the IDs; clientID 1 and meterID 2 give F0 A0 02 03 95,
        /// since the IDs shift by one and 405 &amp; 0xFF is 0x95.
        /// </summary>
        public static byte[] ConvertToA0(byte clientID, byte meterID)
        {
            return (new byte[] { 0xF0, 0xA0, clientID, meterID }).ToByteArrayWithCheckSum();
        }

        public static byte[] ConvertToA1(byte clientID, byte meterID)
        {
            return (new byte[] { 0xF0, 0xA1, clientID, meterID }).ToByteArrayWithCheckSum();
        }

        public static byte[] ConvertToA2(byte clientID, byte meterID)
        {
            return (new byte[] { 0xF0, 0xA2, clientID, meterID }).ToByteArrayWithCheckSum();
        }

        public static byte[] ConvertToA3(FitnessSportMode sportMode, byte clientID, byte meterID)
        {
            return (new byte[] { 0xF0, 0xA3, clientID, meterID, (byte)sportMode }).ToByteArrayWithCheckSum();
        }

        /// <summary>
        /// Adds age and three member-info bytes to the A3 frame; memberInfo needs at least three
        /// elements, and the result is 11 bytes plus the checksum.
        /// </summary>
        public static byte[] ConvertToA3TreadMill(FitnessSportMode sportMode, DateTime birth, byte[] memberInfo, byte clientID, byte meterID)
        {
            byte[] A3 = new byte[11];
            // Whole years of age: the year difference, less one when this year's birthday is still
            // ahead of today.
            int age = DateTime.Today.Year - birth.Year;
            if (birth.Date > DateTime.Today.AddYears(-age))
            {
                age--;
            }

            A3[0] = 0xF0;
            A3[1] = 0xA3;
            A3[2] = clientID;
            A3[3] = meterID;
            A3[4] = (byte)sportMode;
            A3[5] = (byte)age;
            A3[6] = memberInfo[0];
            // The second and third member-info bytes are split decimally, so 175 goes out as 1 and
            // 75, each then shifted by one.
            A3[7] = (byte)(memberInfo[1] / 100);
            A3[8] = (byte)(memberInfo[1] % 100);
            A3[9] = (byte)(memberInfo[2] / 100);
            A3[10] = (byte)(memberInfo[2] % 100);

            return A3.ToByteArrayWithCheckSum();
        }

        /// <summary>
        /// Picks the serializer by the runtime class name, so any other type, including a subclass
        /// of these models, yields an empty array with no checksum.
        /// </summary>
        public static byte[] ConvertToA4(ISportSetData model)
        {
            byte[] A4 = new byte[] { };

            switch (model.GetType().Name)
            {
                case "DefaultSportSetDataModel":
                    A4 = ((DefaultSportSetDataModel)model).ToByteArray();
                    break;
                case "TreadmillSportSetDataModel":
                    A4 = ((TreadmillSportSetDataModel)model).ToByteArray();
                    break;
                case "RowerSportSetDataModel":
                    A4 = ((RowerSportSetDataModel)model).ToByteArray();
                    break;
                default:
                    break;
            }

            return A4;
        }

        public static byte[] ConvertToA5(FitnessStartCommand command, byte clientID, byte meterID)
        {
            return (new byte[] { 0xF0, 0xA5, clientID, meterID, (byte)command }).ToByteArrayWithCheckSum();
        }

        public static byte[] ConvertToA6(byte load, byte clientID, byte meterID)
        {
            return (new byte[] { 0xF0, 0xA6, clientID, meterID, load }).ToByteArrayWithCheckSum();
        }

        public static byte[] ConvertToA8(short watt, byte clientID, byte meterID)
        {
            // Watt is split into hundreds and remainder, not into high and low bytes, so 235 is sent
            // as 2 and 35. The device reads it back in the same decimal form.
            return (new byte[] { 0xF0, 0xA8, clientID, meterID, (byte)(watt / 100), (byte)(watt % 100) }).ToByteArrayWithCheckSum();
        }

        /// <summary>
        /// Always carries payload 0x01, which goes out as 0x02 once framed.
        /// </summary>
        public static byte[] ConvertToAF(byte clientID, byte meterID)
        {
            return (new byte[] { 0xF0, 0xAF, clientID, meterID, 0x01 }).ToByteArrayWithCheckSum();
        }

        /// <summary>
        /// Decodes the reply in place first, so the caller's array loses its +1 shift. Indices 2
        /// and 3 hold the IDs; from index 4 on the layout depends on type, and a shorter array than
        /// that layout needs throws IndexOutOfRangeException.
        /// </summary>
        public static Fitness B2ToFitness(byte[] data, FitnessTypes type)
        {
            IsCheckSumString(data, out data);
            Fitness fitness = new Fitness()
            {
                ClientID = data[2],
                MeterID = data[3],
            };

            switch (type)
            {
                // 槳
                case FitnessTypes.Rower:
                    {
                        // Time arrives as minutes and seconds: 3 and 20 give 200 seconds.
                        fitness.MachineSeconds = (short)(data[4] * 60 + data[5]);
                        fitness.Stroke = SportValue(data[6], data[7]);
                        fitness.RPM = SportValue(data[8], data[9]);
                        fitness.Distance = SportValue(data[10], data[11]);
                        fitness.MachineCalories = SportValue(data[12], data[13]);
                        fitness.Pulse = SportValue(data[14], data[15]);
                        fitness.Watt = SportValue(data[16], data[17]);
                        // Time per 500 uses the same minutes-and-seconds form.
                        fitness.Time500 = (short)(data[18] * 60 + data[19]);
                        fitness.Loads = Convert.ToByte(data[20].ToString());
                        // Started only when the status byte equals Start (1); the raw byte is kept
                        // as StartStatus too.
                        fitness.IsStarted = data[21] == (byte)FitnessStartStatus.Start;
                        fitness.StartStatus = (FitnessStartStatus)data[21];
                    }
                    break;
                // 跑步機
                case FitnessTypes.Treadmill:
                    {
                        fitness.MachineSeconds = (short)(data[4] * 60 + data[5]);
                        fitness.Distance = SportValue(data[6], data[7]);
                        fitness.MachineCalories = SportValue(data[8], data[9]);
                        fitness.Pulse = SportValue(data[10], data[11]);
                        fitness.Speed = SportValue(data[12], data[13]);
                        fitness.Incline = Convert.ToByte(data[14].ToString());
                        fitness.IsStarted = data[15] == 2;
                        // Treadmill status is lifted 16 into the Treadmill entries: raw 2 becomes
                        // 18, TreadmillStart, matching the IsStarted test above.
                        fitness.StartStatus = (FitnessStartStatus)(16 + data[15]);
                        fitness.CountdownStatus = (FitnessCountdownStatus)data[16];
                        fitness.AtRest = data[17] == 1;
                    }
                    break;
                // 飛輪
                default:
                    {
                        fitness.MachineSeconds = (short)(data[4] * 60 + data[5]);
                        fitness.Speed = SportValue(data[6], data[7]);
                        fitness.RPM = SportValue(data[8], data[9]);
                        fitness.Distance = SportValue(data[10], data[11]);
                        fitness.MachineCalories = SportValue(data[12], data[13]);
                        fitness.Pulse = SportValue(data[14], data[15]);
                        fitness.Watt = SportValue(data[16], data[17]);
                        fitness.Loads = Convert.ToByte(data[18].ToString());
                        fitness.IsStarted = data[19] == (byte)FitnessStartStatus.Start;
                        fitness.StartStatus = (FitnessStartStatus)data[19];
                    }
                    break;
            }

            return fitness;
        }

        /// <summary>
        /// Maps the mode byte at index 4 by machine type; unlike B2ToFitness it does not call
        /// IsCheckSumString, so the array is read as passed.
        /// </summary>
        public static FitnessSportMode B3ToFitnessSportMode(this byte[] data, FitnessTypes type)
        {
            FitnessSportMode sportMode;
            switch (type)
            {
                // 跑步機
                case FitnessTypes.Treadmill:
                    // Raw 2 gives 18, TreadmillCardio; on a rower raw 1 gives 33, RowerHRC.
                    sportMode = (FitnessSportMode)(16 + data[4]);
                    break;
                // 槳
                case FitnessTypes.Rower:
                    sportMode = (FitnessSportMode)(32 + data[4]);
                    break;
                // 全部
                default:
                    sportMode = (FitnessSportMode)data[4];
                    break;
            }

            return sportMode;
        }

        public static FitnessStartCommand B5ToFitnessStartCommand(this byte[] data)
        {
            return (FitnessStartCommand)data[4];
        }

        public static byte B6ToLoads(this byte[] data)
        {
            return data[4];
        }

        public static short B8ToWatt(this byte[] data)
        {
            return SportValue(data[4], data[5]);
        }

        /// <summary>
        /// Joins two bytes as decimal digit pairs: 2 and 35 become "02" and "35", giving 235. A low
        /// value of 100 or more adds a digit, so 1 and 150 give 1150, and text above 32767, such as
        /// from 255 and 255, makes Convert.ToInt16 throw OverflowException.
        /// </summary>
        private static short SportValue(byte HighValue, byte LowValue)
        {
            string highValue = HighValue.ToString().PadLeft(2, '0');
            string lowValue = LowValue.ToString().PadLeft(2, '0');

            return Convert.ToInt16($"{highValue}{lowValue}");
        }

        /// <summary>
        /// Same shift and sum as ToByteArrayWithCheckSum, but returns uppercase hex text with the
        /// checksum as its last two characters.
        /// </summary>
        public static string ToCheckSumString(this byte[] vs)
        {
            int sum = 0;
            string hex = string.Empty;

            for (int i = 0; i < vs.Length; i++)
            {
                if (i > 1 && i < vs.Length)
                    vs[i] += 1;

                hex += vs[i].ToString("X2");
                sum += vs[i];
            }

            hex += (sum & 0xFF).ToString("X2");

            return hex;
        }

        /// <summary>
        /// The sum runs over the bytes as received, before each is decremented, so it matches the
        /// sum ToByteArrayWithCheckSum produced; the final checksum byte is neither summed nor
        /// decremented.
        /// </summary>
        public static bool IsCheckSumString(this byte[] data, out byte[] newData)
        {
            int sum = 0;

            for (int i = 0; i < data.Length - 1; i++)
            {
                sum += data[i];

                if (i > 1 && i < data.Length)
                    data[i] -= 1;
            }

            newData = data;

            // For F0 A0 02 03 95 the sum 405 gives 0x95, so this returns true and leaves F0 A0 01
            // 02 95.
            return (sum & 0xFF) == data[data.Length - 1];
        }

        /// <summary>
        /// Returns an array one byte longer than the input, whose elements from index 2 on have
        /// been shifted in place.
        /// </summary>
        public static byte[] ToByteArrayWithCheckSum(this byte[] vs)
        {
            int sum = 0;
            for (int i = 0; i < vs.Length; i++)
            {
                // Shifting comes before summing, so the checksum covers the values sent; 0xFF
                // wraps to 0x00 under default unchecked arithmetic.
                if (i > 1 && i < vs.Length)
                    vs[i] += 1;

                sum += vs[i];
            }

            // sum & 0xFF always formats to exactly two hex digits, so this yields one byte equal
            // to sum & 0xFF.
            string hex = (sum & 0xFF).ToString("X2");
            var data = Enumerable.Range(0, hex.Length)
                                 .Where(x => x % 2 == 0)
                                 .Select(x => Convert.ToByte(hex.Substring(x, 2), 16))
                                 .ToArray();

            return vs.Concat(data).ToArray();
        }
    }
}
