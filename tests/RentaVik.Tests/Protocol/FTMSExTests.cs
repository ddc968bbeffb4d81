/*
 * Feeds hand-built FTMS packets to the byte-array extension parsers, checks which fields come out,
 * and checks the bytes of the control-point commands. Each packet is built with Le from value and
 * size pairs that follow the flag bits. A wrong field width or order in a parser would therefore
 * shift every later field and fail the comparison. Fields that a packet's flags leave out must
 * come back null.
 */
using System.Linq;
using RentaVik.BLE.FTMS;
using Xunit;

namespace RentaVik.Tests.Protocol
{
    /// <summary>
    /// FTMS data characteristics: a little-endian flags field, then the fields its bits announce,
    /// in bit order, each little-endian. Bit 0 ("more data") clear means the first field is there.
    /// </summary>
    public class FTMSExTests
    {
        /// <summary>Little-endian bytes of (value, size in bytes) pairs, in order.</summary>
        private static byte[] Le(params (int Value, int Size)[] fields)
        {
            // Each value is cut into Size bytes, lowest first: (300, 2) gives 0x2C, 0x01, (70000,
            // 3) gives 0x70, 0x11, 0x01, and (-20, 2) gives the two's-complement 0xEC, 0xFF.
            return fields.SelectMany(f => Enumerable.Range(0, f.Size).Select(i => (byte)(f.Value >> (8 * i)))).ToArray();
        }

        [Fact]
        public void IndoorBikeFieldsFollowTheirFlags()
        {
            // Flags 0x1FFE have bit 0 clear and bits 1 to 12 set, so every indoor-bike field
            // follows. In order these are the speeds, the cadences, a 3-byte distance, resistance,
            // the powers, and three energy fields of 2, 2 and 1 bytes. Then come one-byte heart
            // rate and MET, and finally elapsed and remaining time.
            var bike = Le((0x1FFE, 2), (2530, 2), (2410, 2), (170, 2), (160, 2), (70000, 3), (12, 2), (235, 2), (210, 2),
                (180, 2), (600, 2), (10, 1), (142, 1), (65, 1), (1800, 2), (600, 2)).ToIndoorBike();
            Assert.Equal(new short?[] { 2530, 2410, 170, 160, 12, 235, 210 },
                new[] { bike.InstantaneousSpeed, bike.AverageSpeed, bike.InstantaneousCadence, bike.AverageCadence, bike.ResistanceLevel, bike.InstantaneousPower, bike.AveragePower });
            Assert.Equal(70000, bike.TotalDistance);
            Assert.Equal(new short?[] { 180, 600, 10, 142, 65, 1800, 600 },
                new[] { bike.TotalEnergy, bike.EnergyPerHour, bike.EnergyPerMinute, bike.HeartRate, bike.MetabolicEquivalent, bike.ElapsedTime, bike.RemainingTime });
        }

        [Fact]
        public void IndoorBikeWithMoreDataSetHasNoSpeed()
        {
            // 0x0201 sets bit 0, so instantaneous speed is absent, and bit 9, so a one-byte heart
            // rate is the only field.
            var bike = Le((0x0201, 2), (99, 1)).ToIndoorBike();
            Assert.Null(bike.InstantaneousSpeed);
            Assert.Null(bike.InstantaneousPower);
            Assert.Equal((short)99, bike.HeartRate);
        }

        [Fact]
        public void TreadmillFieldsFollowTheirFlags()
        {
            // The treadmill packet adds a 3-byte distance, a 2-byte inclination and ramp angle,
            // and one-byte pace fields, and it ends with force on belt and power output. The -20
            // checks that inclination is read as signed.
            var run = Le((0x1FFE, 2), (1000, 2), (950, 2), (70000, 3), (-20, 2), (15, 2), (120, 2), (80, 2), (55, 1), (60, 1),
                (300, 2), (700, 2), (12, 1), (150, 1), (90, 1), (1200, 2), (300, 2), (40, 2), (180, 2)).ToTreadMill();
            Assert.Equal(new short?[] { 1000, 950, -20, 15, 120, 80, 55, 60 },
                new[] { run.InstantaneousSpeed, run.AverageSpeed, run.Inclination, run.RampAngleSetting, run.PositiveElevationGain, run.NegativeElevationGain, run.InstantaneousPace, run.AveragePace });
            Assert.Equal(70000, run.TotalDistance);
            Assert.Equal(new short?[] { 300, 700, 12, 150, 90, 1200, 300, 40, 180 },
                new[] { run.TotalEnergy, run.EnergyPerHour, run.EnergyPerMinute, run.HeartRate, run.MetabolicEquivalent, run.ElapsedTime, run.RemainingTime, run.ForceOnBelt, run.PowerOutput });
        }

        [Fact]
        public void TreadmillInclinationFlagCarriesInclinationAndRampAngle()
        {
            // Bit 3 announces inclination and ramp angle setting (4 bytes); bit 4 (elevation gain) is clear.
            var run = Le((0x0109, 2), (-20, 2), (15, 2), (150, 1)).ToTreadMill();
            Assert.Null(run.InstantaneousSpeed);
            Assert.Equal((short)-20, run.Inclination);
            Assert.Equal((short)15, run.RampAngleSetting);
            Assert.Null(run.PositiveElevationGain);
            Assert.Equal((short)150, run.HeartRate);
        }

        [Fact]
        public void RowerFieldsFollowTheirFlags()
        {
            // For the rower, bit 0 clear brings two fields: a one-byte stroke rate and a two-byte
            // stroke count.
            var row = Le((0x1FFE, 2), (56, 1), (340, 2), (54, 1), (70000, 3), (125, 2), (130, 2), (180, 2), (170, 2), (8, 2),
                (90, 2), (500, 2), (8, 1), (130, 1), (70, 1), (900, 2), (100, 2)).ToRower();
            Assert.Equal(new short?[] { 56, 340, 54, 125, 130, 180, 170, 8 },
                new[] { row.StrokeRate, row.StrokeCount, row.AverageStrokeRate, row.InstantaneousPace, row.AveragePace, row.InstantaneousPower, row.AveragePower, row.ResistanceLevel });
            Assert.Equal(70000, row.TotalDistance);
            Assert.Equal(new short?[] { 90, 500, 8, 130, 70, 900, 100 },
                new[] { row.TotalEnergy, row.EnergyPerHour, row.EnergyPerMinute, row.HeartRate, row.MetabolicEquivalent, row.ElapsedTime, row.RemainingTime });
        }

        [Fact]
        public void RowerWithMoreDataSetHasNoStrokeFields()
        {
            // With bit 0 set both stroke fields are absent, and bit 9 again leaves heart rate as
            // the only field.
            var row = Le((0x0201, 2), (99, 1)).ToRower();
            Assert.Null(row.StrokeRate);
            Assert.Null(row.StrokeCount);
            Assert.Equal((short)99, row.HeartRate);
        }

        [Fact]
        public void CrossTrainerFieldsFollowTheirFlags()
        {
            // The cross trainer's flags field is 3 bytes; bit 5 is elevation gain, bit 6 inclination and ramp angle.
            var cross = Le((0x007FFE, 3), (800, 2), (750, 2), (70000, 3), (120, 2), (110, 2), (900, 2), (30, 2), (20, 2), (-15, 2), (25, 2),
                (6, 2), (150, 2), (140, 2), (200, 2), (650, 2), (11, 1), (128, 1), (60, 1), (1500, 2), (200, 2)).ToCrossTrainer();
            Assert.Equal(new short?[] { 800, 750, 120, 110, 900, 30, 20, -15, 25, 6, 150, 140 },
                new[] { cross.InstantaneousSpeed, cross.AverageSpeed, cross.StepPerMinute, cross.AverageStepRate, cross.StrideCount, cross.PositiveElevationGain,
                    cross.NegativeElevationGain, cross.Inclination, cross.RampAngleSetting, cross.ResistanceLevel, cross.InstantaneousPower, cross.AveragePower });
            Assert.Equal(70000, cross.TotalDistance);
            Assert.Equal(new short?[] { 200, 650, 11, 128, 60, 1500, 200 },
                new[] { cross.TotalEnergy, cross.EnergyPerHour, cross.EnergyPerMinute, cross.HeartRate, cross.MetabolicEquivalent, cross.ElapsedTime, cross.RemainingTime });
        }

        [Fact]
        public void FeatureWordsAreMachineFeaturesThenTargetSettings()
        {
            // Machine: cadence (1), power measurement (14), user data retention (16). Targets: resistance (2), power (3), spin down (15).
            var feature = new FitnessMachineFeature(Le((0x00014002, 4), (0x0000800C, 4)));
            var m = feature.FitnessMachine;
            Assert.Equal(new[] { false, true, false, true, true },
                new[] { m.AverageSpeed, m.Cadence, m.ForceOnBeltAndPowerOutput, m.PowerMeasurement, m.UserDataRetention });
            var t = feature.TargetSetting;
            Assert.Equal(new[] { false, true, true, false, true, false },
                new[] { t.Inclination, t.Resistance, t.Power, t.WheelCircumferenceConfiguration, t.SpinDownControl, t.CadenceConfiguration });
        }

        [Fact]
        public void ControlPointCommandsCarryOpCodeAndLittleEndianParameter()
        {
            // Resistance takes a one-byte parameter after its op code, and power takes a two-byte
            // little-endian one: 300 is 0x012C, sent as 0x2C, 0x01.
            Assert.Equal(new byte[] { 0x04, 0x0F }, FTMSEx.SetResistanceLevel(15));
            Assert.Equal(new byte[] { 0x05, 0x2C, 0x01 }, FTMSEx.SetPower(300));
            Assert.Equal(new byte[] { 0x05, 0xC8, 0x00 }, FTMSEx.SetPower(200));
            // The boolean maps to one of two parameter bytes, and reset carries no parameter at
            // all.
            Assert.Equal(new byte[] { 0x13, 0x01 }, FTMSEx.SetSpinDown(true));
            Assert.Equal(new byte[] { 0x13, 0x02 }, FTMSEx.SetSpinDown(false));
            Assert.Equal(new byte[] { 0x00 }, FTMSEx.SetReset());
        }
    }
}
