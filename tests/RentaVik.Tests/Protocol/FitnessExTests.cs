/*
 * Checks the FitnessEx helpers for the vendor frame in both directions. Command frames are built
 * from plain values or sport-set models, and received frames are checked and have the offset taken
 * off. B2 status frames and other replies are parsed into models and enums. Wire turns plain
 * values into the bytes expected on the wire, so each assertion can be written in plain numbers.
 * The reply test passes plain bytes directly, because the reply readers take frames whose offset
 * is already removed. The tests share no state.
 */
using System;
using System.Linq;
using LanteVio.Cores;
using LanteVio.Cores.Enums;
using LanteVio.Cores.Inerfaces;
using LanteVio.Cores.Models;
using Xunit;

namespace RentaVik.Tests.Protocol
{
    /// <summary>
    /// The vendor frame: 0xF0, message code, client ID, meter ID, payload. On the wire every byte
    /// from index 2 on is the value plus one, and a last byte holds the low byte of the sum of the
    /// sent bytes.
    /// </summary>
    public class FitnessExTests
    {
        /// <summary>The frame as it is sent for the given plain values.</summary>
        private static byte[] Wire(params byte[] plain)
        {
            // Only the start byte and the message code go out unchanged. Every later byte gets one
            // added in byte arithmetic, so 0xFF wraps to 0x00.
            var sent = plain.Select((b, i) => i > 1 ? (byte)(b + 1) : b).ToList();
            // The sum is taken over the raised bytes, and the cast keeps only its low byte:
            // 0xF0+0xA0+0x02+0x03 = 0x195 gives 0x95.
            sent.Add((byte)sent.Sum(b => b));
            return sent.ToArray();
        }

        [Fact]
        public void CommandFramesRaiseBytesFromIndexTwoAndEndInTheSumChecksum()
        {
            // F0+A0+02+03 = 0x195.
            Assert.Equal(new byte[] { 0xF0, 0xA0, 0x02, 0x03, 0x95 }, FitnessEx.ConvertToA0(1, 2));
            // ToCheckSumString takes the plain bytes and applies the offset and checksum itself.
            // It prints the frame as uppercase hex with no separators, and the result is the same
            // frame that ConvertToA0(1, 2) builds.
            Assert.Equal("F0A0020395", new byte[] { 0xF0, 0xA0, 0x01, 0x02 }.ToCheckSumString());
            // 0xFF + 1 wraps to 0x00.
            Assert.Equal(new byte[] { 0xF0, 0xA6, 0x01, 0x00, 0x00, 0x97 }, FitnessEx.ConvertToA6(0xFF, 0, 0xFF));
            // The command comes first, then client and meter IDs, and the enum's value becomes the
            // single payload byte.
            Assert.Equal(Wire(0xF0, 0xA5, 0, 7, (byte)FitnessStartCommand.Pause), FitnessEx.ConvertToA5(FitnessStartCommand.Pause, 0, 7));
            Assert.Equal(Wire(0xF0, 0xA3, 0, 7, (byte)FitnessSportMode.Watt), FitnessEx.ConvertToA3(FitnessSportMode.Watt, 0, 7));
            // ConvertToAF takes only the two IDs, yet its frame carries a payload byte of 1.
            Assert.Equal(Wire(0xF0, 0xAF, 0, 7, 1), FitnessEx.ConvertToAF(0, 7));
        }

        [Fact]
        public void WattIsSentAsHundredsAndRest()
        {
            // 235 W is sent as 2 and 35, and each of these is raised by one on the wire like every
            // byte from index 2 on.
            Assert.Equal(Wire(0xF0, 0xA8, 1, 2, 2, 35), FitnessEx.ConvertToA8(235, 1, 2));
        }

        [Fact]
        public void TreadmillUserFrameCarriesAgeAndSplitsHeightAndWeightIntoHundreds()
        {
            // A birth date exactly 30 years before today gives age 30, with no leftover days.
            var today = DateTime.Today;
            byte[] info = { 1, 175, 70 };
            // After the mode come the age and the first info byte unchanged. Height and weight
            // follow as hundreds and rest: 175 gives 1 and 75, and 70 gives 0 and 70.
            Assert.Equal(Wire(0xF0, 0xA3, 0, 9, (byte)FitnessSportMode.TreadmillCardio, 30, 1, 1, 75, 0, 70),
                FitnessEx.ConvertToA3TreadMill(FitnessSportMode.TreadmillCardio, today.AddYears(-30), info, 0, 9));
            // Birthday still to come this year: one year younger.
            Assert.Equal(29 + 1, FitnessEx.ConvertToA3TreadMill(FitnessSportMode.TreadmillCardio, today.AddYears(-30).AddDays(1), info, 0, 9)[5]);
        }

        /// <summary>
        /// The class implements ISportSetData but is none of the three models ConvertToA4 has a
        /// layout for.
        /// </summary>
        private class OtherSportSetData : ISportSetData
        {
            public byte Start => 0xF0;
            public byte Message { get; set; }
            public byte ClientID { get; set; }
            public byte MeterID { get; set; }
            public short Second { get; set; }
            public byte HiDistance { get; set; }
            public byte LowDistance { get; set; }
            public byte HiCalories { get; set; }
            public byte LowCalories { get; set; }
            public byte HiPulse { get; set; }
            public byte LowPulse { get; set; }
        }

        [Fact]
        public void SportSetFramesFollowTheModelLayout()
        {
            var bike = new DefaultSportSetDataModel { Message = 0xA4, ClientID = 0, MeterID = 9, Second = 119, HiDistance = 1, LowDistance = 2, HiCalories = 3, LowCalories = 4, HiPulse = 5, LowPulse = 6, HiWatt = 7, LowWatt = 8 };
            // In each expected frame, the byte after the meter ID equals Second divided by 60 and
            // rounded down: 119 gives 1, 150 gives 2 and 90 gives 1.
            Assert.Equal(Wire(0xF0, 0xA4, 0, 9, 1, 1, 2, 3, 4, 5, 6, 7, 8, 0), FitnessEx.ConvertToA4(bike));

            var treadmill = new TreadmillSportSetDataModel { Message = 0xA4, MeterID = 9, Second = 150, HiDistance = 1, LowDistance = 2, HiCalories = 3, LowCalories = 4, HiPulse = 5, LowPulse = 6, HiSpeed = 7, LowSpeed = 8, Incline = 9 };
            Assert.Equal(Wire(0xF0, 0xA4, 0, 9, 2, 1, 2, 3, 4, 5, 6, 7, 8, 9, 0), FitnessEx.ConvertToA4(treadmill));

            var rower = new RowerSportSetDataModel { Message = 0xA4, MeterID = 9, Second = 90, HiDistance = 1, LowDistance = 2, HiCalories = 3, LowCalories = 4, HiPulse = 5, LowPulse = 6 };
            Assert.Equal(Wire(0xF0, 0xA4, 0, 9, 1, 1, 2, 3, 4, 5, 6), FitnessEx.ConvertToA4(rower));

            // An ISportSetData of any other type yields an empty array, not a frame.
            Assert.Empty(FitnessEx.ConvertToA4(new OtherSportSetData()));
        }

        [Fact]
        public void ChecksumIsVerifiedAndTheOffsetRemoved()
        {
            // F0+B0+02+03 = 0x1A5.
            Assert.True(new byte[] { 0xF0, 0xB0, 0x02, 0x03, 0xA5 }.IsCheckSumString(out var plain));
            // The out array keeps the checksum byte as received. Only bytes from index 2 on lose
            // their one.
            Assert.Equal(new byte[] { 0xF0, 0xB0, 0x01, 0x02, 0xA5 }, plain);
            // The same frame with its checksum byte one higher fails the check.
            Assert.False(new byte[] { 0xF0, 0xB0, 0x02, 0x03, 0xA6 }.IsCheckSumString(out _));
        }

        [Fact]
        public void BikeStatusFrameIsParsedIntoTheModel()
        {
            // Values are sent as two-digit decimal pairs: 12,34 is 1234.
            var fitness = FitnessEx.B2ToFitness(Wire(0xF0, 0xB2, 1, 2, 3, 20, 12, 34, 0, 85, 1, 50, 0, 42, 1, 20, 2, 35, 7, 1), FitnessTypes.Bike);
            // Time is sent as minutes and seconds, so 3, 20 is 200 s. Every other pair reads as a
            // decimal pair, so 1, 50 is 150 and 2, 35 is 235.
            Assert.Equal(new[] { 1, 2, 200 }, new int[] { fitness.ClientID, fitness.MeterID, fitness.MachineSeconds.Value });
            Assert.Equal(new short?[] { 1234, 85, 150, 42, 120, 235 }, new[] { fitness.Speed, fitness.RPM, fitness.Distance, fitness.MachineCalories, fitness.Pulse, fitness.Watt });
            Assert.Equal((byte)7, fitness.Loads);
            Assert.True(fitness.IsStarted);
            Assert.Equal(FitnessStartStatus.Start, fitness.StartStatus);
        }

        [Fact]
        public void RowerStatusFrameIsParsedIntoTheModel()
        {
            // A rower frame carries stroke count and the 500 m time. Distance 5, 0 reads as 500,
            // while Time500 2, 5 comes out as 125, which is 2 × 60 + 5.
            var fitness = FitnessEx.B2ToFitness(Wire(0xF0, 0xB2, 1, 2, 3, 20, 0, 25, 0, 30, 5, 0, 0, 42, 1, 20, 1, 50, 2, 5, 4, 0), FitnessTypes.Rower);
            Assert.Equal((short)200, fitness.MachineSeconds);
            Assert.Equal(new short?[] { 25, 30, 500, 42, 120, 150, 125 }, new[] { fitness.Stroke, fitness.RPM, fitness.Distance, fitness.MachineCalories, fitness.Pulse, fitness.Watt, fitness.Time500 });
            Assert.Equal((byte)4, fitness.Loads);
            // The final 0 in this frame goes with a stopped machine, where the bike frame's final
            // 1 went with Start.
            Assert.False(fitness.IsStarted);
            Assert.Equal(FitnessStartStatus.Stop, fitness.StartStatus);
        }

        [Fact]
        public void TreadmillStatusFrameIsParsedIntoTheModel()
        {
            // The treadmill layout has no RPM or watt pairs. Speed 0, 85 comes after pulse, then
            // incline 5, and the trailing 2, 1, 1 give the start, countdown and at-rest results
            // below.
            var fitness = FitnessEx.B2ToFitness(Wire(0xF0, 0xB2, 1, 2, 3, 20, 1, 50, 0, 42, 1, 20, 0, 85, 5, 2, 1, 1), FitnessTypes.Treadmill);
            Assert.Equal((short)200, fitness.MachineSeconds);
            Assert.Equal(new short?[] { 150, 42, 120, 85 }, new[] { fitness.Distance, fitness.MachineCalories, fitness.Pulse, fitness.Speed });
            Assert.Equal((byte)5, fitness.Incline);
            Assert.True(fitness.IsStarted);
            Assert.Equal(FitnessStartStatus.TreadmillStart, fitness.StartStatus);
            Assert.Equal(FitnessCountdownStatus.Countdown, fitness.CountdownStatus);
            Assert.True(fitness.AtRest);
        }

        [Fact]
        public void RepliesAreReadFromTheirPlainBytes()
        {
            byte[] reply = { 0xF0, 0xB3, 0, 9, 2, 35 };
            // The same byte 2 maps to a different sport-mode value for each machine type.
            Assert.Equal(FitnessSportMode.TreadmillCardio, reply.B3ToFitnessSportMode(FitnessTypes.Treadmill));
            Assert.Equal(FitnessSportMode.RowerTV, reply.B3ToFitnessSportMode(FitnessTypes.Rower));
            Assert.Equal(FitnessSportMode.Watt, reply.B3ToFitnessSportMode(FitnessTypes.Bike));
            Assert.Equal(FitnessStartCommand.Stop, reply.B5ToFitnessStartCommand());
            Assert.Equal((byte)2, reply.B6ToLoads());
            // B8ToWatt reads bytes 4 and 5 as hundreds and rest: 2 × 100 + 35 = 235.
            Assert.Equal((short)235, reply.B8ToWatt());
        }
    }
}
