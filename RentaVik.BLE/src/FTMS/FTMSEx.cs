/*
 * Turns raw FTMS characteristic bytes into data objects and builds control-point command bytes.
 * Each To… parser reads a flag field at the start of the array, then moves a position cursor
 * forward, reading a field only when its flag selects it. Fields must therefore be read in exactly
 * this order, or every later offset shifts. Two-byte values come from BitConverter in the
 * platform's byte order, and three-byte totals are put together from single bytes. The Set…
 * builders write hex text and convert it with ToByteArray. No length is checked first, so data
 * shorter than its flags imply throws.
 */
using System;
using System.Collections;
using System.Linq;
using System.Text;

using RentaVik.BLE.FTMS.Data;

namespace RentaVik.BLE.FTMS
{
    public static class FTMSEx
    {
        /// <summary>
        /// Spreads the int's four bytes into a 32-bit BitArray. On a little-endian platform, index
        /// i is bit i of the value, so 0x0044 sets indexes 2 and 6. A short flag value with bit 15
        /// set is sign-extended and sets indexes 16–31, but the parsers only read indexes below 15.
        /// </summary>
        public static BitArray ToBitArray(this int status)
        {
            return new System.Collections.BitArray(BitConverter.GetBytes(status));
        }

        /// <summary>
        /// Worked example: flag bytes 44 00 leave bit 0 clear and set bits 2 and 6. Speed is read
        /// from bytes 2–3, cadence from 4–5 and power from 6–7, and nothing else, so an 8-byte
        /// array is fully consumed.
        /// </summary>
        public static IndoorBike ToIndoorBike(this byte[] data)
        {
            var bitArray = ToBitArray(BitConverter.ToInt16(data, 0));

            var indoorBike = new IndoorBike();

            // The cursor starts after the two flag bytes, and each present field moves it by that
            // field's width.
            byte position = 2;

            // Bit 0 works the other way round: speed is present when the bit is clear, while every
            // other flag means present when set.
            if (!bitArray[0])
            {
                indoorBike.InstantaneousSpeed = BitConverter.ToInt16(data, position);
                position += 2;
            }

            if (bitArray[1])
            {
                indoorBike.AverageSpeed = BitConverter.ToInt16(data, position);
                position += 2;
            }

            if (bitArray[2])
            {
                indoorBike.InstantaneousCadence = BitConverter.ToInt16(data, position);
                position += 2;
            }

            if (bitArray[3])
            {
                indoorBike.AverageCadence = BitConverter.ToInt16(data, position);
                position += 2;
            }

            if (bitArray[4])
            {
                // Three-byte little-endian value, built by hand because BitConverter has no 24-bit
                // reader: bytes 10 27 00 give 0x10 + (0x27 << 8) = 10000.
                indoorBike.TotalDistance = (data[position]) + (data[position + 1] << 8) + (data[position + 2] << 16);
                position += 3;
            }

            if (bitArray[5])
            {
                indoorBike.ResistanceLevel = BitConverter.ToInt16(data, position);
                position += 2;
            }

            if (bitArray[6])
            {
                indoorBike.InstantaneousPower = BitConverter.ToInt16(data, position);
                position += 2;
            }

            if (bitArray[7])
            {
                indoorBike.AveragePower = BitConverter.ToInt16(data, position);
                position += 2;
            }

            // One flag covers three fields of 2, 2 and 1 bytes, so the cursor moves 5 in total.
            if (bitArray[8])
            {
                indoorBike.TotalEnergy = BitConverter.ToInt16(data, position);
                position += 2;
                indoorBike.EnergyPerHour = BitConverter.ToInt16(data, position);
                position += 2;
                indoorBike.EnergyPerMinute = data[position];
                position++;
            }

            if (bitArray[9])
            {
                indoorBike.HeartRate = data[position];
                position++;
            }

            if (bitArray[10])
            {
                indoorBike.MetabolicEquivalent = data[position];
                position++;
            }

            if (bitArray[11])
            {
                indoorBike.ElapsedTime = BitConverter.ToInt16(data, position);
                position += 2;
            }

            if (bitArray[12])
            {
                // Last field, so the cursor is not moved again.
                indoorBike.RemainingTime = BitConverter.ToInt16(data, position);
            }

            return indoorBike;
        }

        /// <summary>
        /// Same scheme as ToIndoorBike with the treadmill field order. Bits 3, 4 and 12 each cover
        /// two two-byte fields, so each moves the cursor 4.
        /// </summary>
        public static Treadmill ToTreadMill(this byte[] data)
        {
            var bitArray = ToBitArray(BitConverter.ToInt16(data, 0));

            var treadMill = new Treadmill();

            byte position = 2;

            if (!bitArray[0])
            {
                treadMill.InstantaneousSpeed = BitConverter.ToInt16(data, position);
                position += 2;
            }

            if (bitArray[1])
            {
                treadMill.AverageSpeed = BitConverter.ToInt16(data, position);
                position += 2;
            }

            if (bitArray[2])
            {
                treadMill.TotalDistance = (data[position]) + (data[position + 1] << 8) + (data[position + 2] << 16);
                position += 3;
            }

            if (bitArray[3])
            {
                treadMill.Inclination = BitConverter.ToInt16(data, position);
                position += 2;
                treadMill.RampAngleSetting = BitConverter.ToInt16(data, position);
                position += 2;
            }

            if (bitArray[4])
            {
                treadMill.PositiveElevationGain = BitConverter.ToInt16(data, position);
                position += 2;
                treadMill.NegativeElevationGain = BitConverter.ToInt16(data, position);
                position += 2;
            }

            if (bitArray[5])
            {
                // Pace is a single byte in this parser, but two bytes in ToRower.
                treadMill.InstantaneousPace = data[position];
                position++;
            }
            if (bitArray[6])
            {
                treadMill.AveragePace = data[position];
                position++;
            }

            if (bitArray[7])
            {
                treadMill.TotalEnergy = BitConverter.ToInt16(data, position);
                position += 2;
                treadMill.EnergyPerHour = BitConverter.ToInt16(data, position);
                position += 2;
                treadMill.EnergyPerMinute = data[position];
                position++;
            }

            if (bitArray[8])
            {
                treadMill.HeartRate = data[position];
                position++;
            }

            if (bitArray[9])
            {
                treadMill.MetabolicEquivalent = data[position];
                position++;
            }

            if (bitArray[10])
            {
                treadMill.ElapsedTime = BitConverter.ToInt16(data, position);
                position += 2;
            }

            if (bitArray[11])
            {
                treadMill.RemainingTime = BitConverter.ToInt16(data, position);
                position += 2;
            }

            if (bitArray[12])
            {
                treadMill.ForceOnBelt = BitConverter.ToInt16(data, position);
                position += 2;
                treadMill.PowerOutput = BitConverter.ToInt16(data, position);
                position += 2;
            }

            if (bitArray[13])
            {
                // Step count is the last field and three bytes wide, so the cursor is not moved
                // afterwards.
                treadMill.Steps = (data[position]) + (data[position + 1] << 8) + (data[position + 2] << 16);
            }

            return treadMill;
        }

        /// <summary>
        /// Only the first two of the three flag bytes become bits here. Flags in the third byte are
        /// never consulted, and indexes 0–14 are the only ones read.
        /// </summary>
        public static CrossTrainer ToCrossTrainer(this byte[] data)
        {
            var bitArray = ToBitArray(BitConverter.ToInt16(data, 0));

            var crossTrainer = new CrossTrainer();

            // The flags field is 3 bytes long.
            byte position = 3;

            if (!bitArray[0])
            {
                crossTrainer.InstantaneousSpeed = BitConverter.ToInt16(data, position);
                position += 2;
            }

            if (bitArray[1])
            {
                crossTrainer.AverageSpeed = BitConverter.ToInt16(data, position);
                position += 2;
            }

            if (bitArray[2])
            {
                crossTrainer.TotalDistance = (data[position]) + (data[position + 1] << 8) + (data[position + 2] << 16);
                position += 3;
            }

            //前方　後方運動の歩数
            if (bitArray[3])
            {
                crossTrainer.StepPerMinute = BitConverter.ToInt16(data, position);
                position += 2;
                crossTrainer.AverageStepRate = BitConverter.ToInt16(data, position);
                position += 2;
            }

            if (bitArray[4])
            {
                crossTrainer.StrideCount = BitConverter.ToInt16(data, position);
                position += 2;
            }

            if (bitArray[5])
            {
                crossTrainer.PositiveElevationGain = BitConverter.ToInt16(data, position);
                position += 2;
                crossTrainer.NegativeElevationGain = BitConverter.ToInt16(data, position);
                position += 2;
            }

            if (bitArray[6])
            {
                crossTrainer.Inclination = BitConverter.ToInt16(data, position);
                position += 2;
                crossTrainer.RampAngleSetting = BitConverter.ToInt16(data, position);
                position += 2;
            }

            if (bitArray[7])
            {
                crossTrainer.ResistanceLevel = BitConverter.ToInt16(data, position);
                position += 2;
            }

            if (bitArray[8])
            {
                crossTrainer.InstantaneousPower = BitConverter.ToInt16(data, position);
                position += 2;
            }

            if (bitArray[9])
            {
                crossTrainer.AveragePower = BitConverter.ToInt16(data, position);
                position += 2;
            }

            if (bitArray[10])
            {
                crossTrainer.TotalEnergy = BitConverter.ToInt16(data, position);
                position += 2;
                crossTrainer.EnergyPerHour = BitConverter.ToInt16(data, position);
                position += 2;
                crossTrainer.EnergyPerMinute = data[position];
                position++;
            }

            if (bitArray[11])
            {
                crossTrainer.HeartRate = data[position];
                position++;
            }

            if (bitArray[12])
            {
                crossTrainer.MetabolicEquivalent = data[position];
                position++;
            }

            if (bitArray[13])
            {
                crossTrainer.ElapsedTime = BitConverter.ToInt16(data, position);
                position += 2;
            }

            if (bitArray[14])
            {
                crossTrainer.RemainingTime = BitConverter.ToInt16(data, position);
                position += 2;
            }
            return crossTrainer;
        }

        /// <summary>
        /// Rower frames put stroke data where the other machines put speed. When bit 0 is clear, a
        /// one-byte stroke rate is followed by a two-byte stroke count. Example: flags 00 00
        /// followed by 14 2C 01 give a rate of 20 and a count of 300.
        /// </summary>
        public static Rower ToRower(this byte[] data)
        {
            var bitArray = ToBitArray(BitConverter.ToInt16(data, 0));

            var rower = new Rower();

            byte position = 2;

            if (!bitArray[0])
            {
                rower.StrokeRate = data[position];
                position++;
                rower.StrokeCount = BitConverter.ToInt16(data, position);
                position += 2;
            }

            if (bitArray[1])
            {
                // The average stroke rate is one byte, unlike the two-byte averages of the other
                // parsers.
                rower.AverageStrokeRate = data[position];
                position++;
            }

            if (bitArray[2])
            {
                rower.TotalDistance = (data[position]) + (data[position + 1] << 8) + (data[position + 2] << 16);
                position += 3;
            }

            if (bitArray[3])
            {
                rower.InstantaneousPace = BitConverter.ToInt16(data, position);
                position += 2;
            }

            if (bitArray[4])
            {
                rower.AveragePace = BitConverter.ToInt16(data, position);
                position += 2;
            }

            if (bitArray[5])
            {
                rower.InstantaneousPower = BitConverter.ToInt16(data, position);
                position += 2;
            }

            if (bitArray[6])
            {
                rower.AveragePower = BitConverter.ToInt16(data, position);
                position += 2;
            }

            if (bitArray[7])
            {
                rower.ResistanceLevel = BitConverter.ToInt16(data, position);
                position += 2;
            }

            if (bitArray[8])
            {
                rower.TotalEnergy = BitConverter.ToInt16(data, position);
                position += 2;
                rower.EnergyPerHour = BitConverter.ToInt16(data, position);
                position += 2;
                rower.EnergyPerMinute = data[position];
                position++;
            }

            if (bitArray[9])
            {
                rower.HeartRate = data[position];
                position++;
            }

            if (bitArray[10])
            {
                rower.MetabolicEquivalent = data[position];
                position++;
            }

            if (bitArray[11])
            {
                rower.ElapsedTime = BitConverter.ToInt16(data, position);
                position += 2;
            }

            if (bitArray[12])
            {
                // Final field; no cursor update is needed.
                rower.RemainingTime = BitConverter.ToInt16(data, position);
            }

            return rower;
        }

        /// <summary>
        /// Gives the bytes of FTMSCommand.SpinDownStart when open is true and of SpinDownIgnore
        /// when it is false.
        /// </summary>
        public static byte[] SetSpinDown(bool open)
        {
            return (open ? "1301" : "1302").ToByteArray();
        }

        /// <summary>
        /// Opcode 04 followed by the level as one byte: level 10 gives "040A" and the bytes 04 0A.
        /// The level must fit 0–255. For example, 300 formats as "12C", which makes odd-length
        /// text, and ToByteArray throws on it.
        /// </summary>
        public static byte[] SetResistanceLevel(int level)
        {
            return ("04" + level.ToString("X2")).ToByteArray();
        }

        /// <summary>
        /// Opcode 05 followed by the power as two bytes, low byte first. 300 (0x012C) takes the
        /// first branch: "05" + "2C" + "01" gives 05 2C 01. 200 takes the second: "05C800" gives 05
        /// C8 00. Above 65535, the masks drop the upper bits. A negative value takes the second
        /// branch, where X2 yields eight hex digits and so extra bytes.
        /// </summary>
        public static byte[] SetPower(int power)
        {
            //本体マシン依存
            return power > 255 ? ("05" + (power & 0xFF).ToString("X2") + ((power >> 8) & 0xFF).ToString("X2")).ToByteArray() : ("05" + power.ToString("X2") + "00").ToByteArray();
        }

        /// <summary>
        /// A single opcode byte, 00, with no parameters.
        /// </summary>
        public static byte[] SetReset()
        {
            return "00".ToByteArray();
        }

        /// <summary>
        /// Parses each two-character pair at even offsets as a hex byte: "05C800" gives 05 C8 00.
        /// Empty text gives an empty array. Odd-length text throws when the last pair is cut short,
        /// and non-hex characters throw from Convert.ToByte.
        /// </summary>
        private static byte[] ToByteArray(this string hex)
        {
            return Enumerable.Range(0, hex.Length)
                .Where(x => x % 2 == 0)
                .Select(x => Convert.ToByte(hex.Substring(x, 2), 16))
                .ToArray();
        }
    }
}
