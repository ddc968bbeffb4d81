/*
 * Checks how BLEHelper identifies a machine and its supported ranges from the GATT services of
 * simulated devices, both standard FTMS and the vendor protocol, and how it builds the vendor
 * program frames. Helpers put test-only peripherals on the simulated radio and record them, so
 * Dispose removes them after each test. Every BLEHelper call runs through OnMain, which marshals
 * it onto the phone's UI loop and blocks until it returns. Services are reached by connecting
 * through CrossBluetoothLE's adapter, just as the app itself does.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using LanteVio.Cores;
using LanteVio.Cores.Enums;
using Plugin.BLE;
using Plugin.BLE.Abstractions.Contracts;
using Plugin.BLE.Simulation;
using RentaVik.Helpers;
using RentaVik.Host;
using RentaVik.Host.Peripherals;
using RentaVik.Models.Machine;
using RentaVik.Models.Member;
using RentaVik.Models.Schedule;
using Xunit;

namespace RentaVik.Tests.Rules
{
    /// <summary>How BLEHelper tells machine types and ranges from what a device answers, and packs vendor program frames.</summary>
    public class BLEHelperTests : IDisposable
    {
        /// <summary>
        /// 0x1826 is the Bluetooth SIG's 16-bit UUID for the Fitness Machine Service.
        /// </summary>
        static readonly Guid Ftms = SimDevice.Uuid16(0x1826);
        /// <summary>
        /// These peripherals are removed from the shared radio in Dispose, so a device added by one
        /// test is never in range during another.
        /// </summary>
        readonly List<SimulatedPeripheral> added = new List<SimulatedPeripheral>();

        /// <summary>Puts a device in range for this test only.</summary>
        SimulatedPeripheral Add(SimulatedPeripheral peripheral)
        {
            added.Add(peripheral);
            SimulatedRadio.Add(peripheral);
            return peripheral;
        }

        public void Dispose() => added.ForEach(SimulatedRadio.Remove);

        /// <summary>
        /// The async work is started on the UI loop and then waited on synchronously, so tests can
        /// use the result inline; this deadlocks if called from the loop itself.
        /// </summary>
        static T OnMain<T>(Func<System.Threading.Tasks.Task<T>> work) => Phone.Loop.Invoke(() => work()).GetAwaiter().GetResult();

        /// <summary>A device in range with an FTMS service holding these characteristics (uuid, value; null value = not readable).</summary>
        IService FtmsService(string address, params (int Uuid, byte[] Value)[] characteristics)
        {
            // The address string becomes the last 12 hex digits of the peripheral GUID, so each
            // test device needs a distinct 12-digit address.
            var peripheral = new SimulatedPeripheral(Guid.Parse("00000000-0000-0000-0000-" + address), "Test " + address);
            var service = new SimulatedService(Ftms);
            foreach (var (uuid, value) in characteristics)
            {
                // A null value makes the characteristic unreadable rather than empty, which the
                // range test uses to simulate a closed characteristic.
                service.Characteristics.Add(new SimulatedCharacteristic(SimDevice.Uuid16(uuid)) { CanRead = value != null, Value = value });
            }
            peripheral.Services.Add(service);
            return Service(Add(peripheral), Ftms);
        }

        /// <summary>
        /// Connects by the peripheral's Id through the adapter and then looks up the service, the
        /// same path the app takes to reach a device.
        /// </summary>
        static IService Service(SimulatedPeripheral peripheral, Guid id) => OnMain(async () =>
            await (await CrossBluetoothLE.Current.Adapter.ConnectToKnownDeviceAsync(peripheral.Id)).GetServiceAsync(id));

        /// <summary>
        /// Each short becomes two bytes in BitConverter order, matching the min, max, increment
        /// layout the FTMS range characteristics use; for example, Range(80, 1650, 10) gives six
        /// bytes.
        /// </summary>
        static byte[] Range(params short[] values) => values.SelectMany(BitConverter.GetBytes).ToArray();

        [Fact]
        public void FtmsTypeIsTheFirstDataCharacteristicInTreadmillCrossTrainerRowerBikeOrder()
        {
            using var app = new TestApp();
            var machines = new SimDevice[] { Peripherals.Treadmill, Peripherals.CrossTrainer, Peripherals.Rower, Peripherals.IndoorBike };
            // Each built-in simulated machine is typed from a fresh MachineModel, so no earlier
            // result can affect the next one.
            var types = machines.Select(m => OnMain(() => BLEHelper.GetFTMSDeviceType2(Service(m.Peripheral, Ftms), new MachineModel())))
                .Select(m => (m.MachineType, m.DeviceID, m.HasIncline)).ToList();
            // A null HasIncline counts as 0, so only the treadmill is expected to report incline.
            Assert.Equal(new[] { ("Treadmill", 65746, 1), ("CrossTrainer", 1114144, 0), ("Rower", 230, 0), ("IndoorBike", 8454144, 0) },
                types.Select(t => (t.MachineType, t.DeviceID, (int)(t.HasIncline ?? 0))));

            // A machine with both indoor-bike and cross-trainer data is taken as a cross trainer.
            var both = FtmsService("0000000000B1", (0x2AD2, new byte[2]), (0x2ACE, new byte[3]));
            Assert.Equal("CrossTrainer", OnMain(() => BLEHelper.GetFTMSDeviceType2(both, new MachineModel())).MachineType);
        }

        [Fact]
        public void VendorTypeFollowsTheMeterIdTheMachineAnswersUnknownIdsBeingBikes()
        {
            using var app = new TestApp();
            // Select is lazy, so these machines are created and added only when Assert.Equal
            // enumerates answers below; enumerating it a second time would add them again.
            var answers = new[] { FitnessTypes.Treadmill, FitnessTypes.Elliptical, FitnessTypes.Rower, FitnessTypes.Recumbent, FitnessTypes.Fitness }.Select((type, i) =>
            {
                // The addresses run from ...C0 to ...C4, one per fitness type.
                var machine = new LanteVioMachine("0000000000C" + i, "Vendor " + i, type);
                Add(machine.Peripheral);
                var model = OnMain(() => BLEHelper.GetLanteVioDeviceType(Service(machine.Peripheral, UUIDs.SHORT_GATT_SERVICE), new MachineModel()));
                return (model.MeterID, model.MachineType, model.DeviceID);
            });
            // The fifth type answers meter id 16, which has no type of its own and falls back to
            // IndoorBike.
            Assert.Equal(new[] { (210, "Treadmill", 65746), (32, "CrossTrainer", 1114144), (230, "Rower", 230), (64, "IndoorBike", 2162752), (16, "IndoorBike", 8454144) },
                answers.Select(a => ((int)a.MeterID, a.MachineType, a.DeviceID)));
        }

        [Fact]
        public void FtmsRangesAreScaledTruncatedCountedInStepsCappedAndKeptOneUnitWide()
        {
            using var app = new TestApp();
            var service = FtmsService("0000000000A1",
                (0x2AD4, Range(80, 1650, 10)),     // speed 0.80..16.50 km/h
                (0x2AD5, Range(150, 150, 5)),      // inclination 15.0..15.0 %
                (0x2AD6, Range(10, 200, 5)),       // resistance 1.0..20.0 in 0.5 steps
                (0x2AD8, Range(0, 500, 5)));       // power 0..500 W
            // All four standard range characteristics are read into one fresh model.
            var m = OnMain(() => BLEHelper.SetFTMSSupportRange(service, new MachineModel()));

            // 80..1650 in hundredths gives 0.80..16.50 km/h, truncated to 0 and 16.
            Assert.Equal((0, 16, 0, "1,2,3,4"), ((int)m.MinSpeed, (int)m.MaxSpeed, (int)m.DefaultSpeed, m.Speed));
            // The incline range is 15..15, and is widened so the maximum is one unit above the
            // minimum, giving 15..16.
            Assert.Equal((15, 16, "16,17,18,19"), ((int)m.MinIncline, (int)m.MaxIncline, m.Incline));
            // 1.0..20.0 in 0.5 steps is stored as a maximum of 20.0 / 0.5 = 40 steps with an
            // increment of 0.5.
            Assert.Equal((1, 40, 0.5), ((int)m.MinLoad, (int)m.MaxLoad, m.MIncreLoad));
            // The device reports up to 500 W, but the maximum is capped at 300.
            Assert.Equal((0, 300, 0, 5), ((int)m.MinWatt, (int)m.MaxWatt, (int)m.DefaultWatt, (int)m.MIncreWatt));

            // A range the device has but does not let read spoils the whole result.
            var closed = FtmsService("0000000000A2", (0x2AD4, Range(100, 1600, 10)), (0x2AD6, null));
            Assert.Null(OnMain(() => BLEHelper.SetFTMSSupportRange(closed, new MachineModel())));
        }

        [Fact]
        public void VendorRangesComeFromTheB1ReplyTreadmillsInSpeedAndInclineOthersInLoad()
        {
            using var app = new TestApp();
            var treadmill = new LanteVioMachine("0000000000D1", "Vendor treadmill", FitnessTypes.Treadmill);
            Add(treadmill.Peripheral);
            // The device type is read first because GetLanteVioSupportRange fills in the model
            // that type detection returns.
            MachineModel Read(SimulatedPeripheral peripheral) => OnMain(async () =>
            {
                var service = Service(peripheral, UUIDs.SHORT_GATT_SERVICE);
                return await BLEHelper.GetLanteVioSupportRange(service, await BLEHelper.GetLanteVioDeviceType(service, new MachineModel()));
            });

            var t = Read(treadmill.Peripheral);
            // For a treadmill only speed and incline are filled in; load stays null.
            Assert.Equal((1, 18, 0, 12, "2,3,4,5", 1, 1), ((int)t.MinSpeed, (int)t.MaxSpeed, (int)t.MinIncline, (int)t.MaxIncline, t.Speed, t.MIncreSpeed, t.MIncreIncline));
            Assert.Null(t.MaxLoad);
            // The shared vendor bike gives load and watt ranges instead, with no speed.
            var b = Read(Peripherals.VendorMachine.Peripheral);
            Assert.Equal((1, 24, 0, 0, 300, "2,3,4,5", 1, 1), ((int)b.MinLoad, (int)b.MaxLoad, (int)b.DefaultLoad, (int)b.MinWatt, (int)b.MaxWatt, b.Load, b.MIncreLoad, (int)b.MIncreWatt));
            Assert.Null(b.MaxSpeed);

            // A machine that never answers gives no ranges once the waits run out.
            var silent = new SimulatedPeripheral(Guid.Parse("00000000-0000-0000-0000-0000000000D2"), "Silent vendor");
            var service = new SimulatedService(UUIDs.SHORT_GATT_SERVICE);
            service.Characteristics.Add(new SimulatedCharacteristic(UUIDs.SHORT_GATT_NOTIFY_CHARACTERISTIC) { CanUpdate = true });
            // The write characteristic accepts every frame but nothing is ever sent back on the
            // notify characteristic, so every wait for a reply runs out.
            service.Characteristics.Add(new SimulatedCharacteristic(UUIDs.SHORT_GATT_WRITE_CHARACTERISTIC) { CanWrite = true, OnWrite = frame => true });
            silent.Services.Add(service);
            Assert.Null(Read(Add(silent)));
        }

        [Fact]
        public void TreadmillProgramFramesHoldTheSegmentsLeftInTimeOrderPaddedWithTheLastOne()
        {
            using var app = new TestApp();
            var frames = new List<byte[]>();
            var peripheral = new SimulatedPeripheral(Guid.Parse("00000000-0000-0000-0000-0000000000E1"), "Vendor capture");
            var service = new SimulatedService(UUIDs.SHORT_GATT_SERVICE);
            service.Characteristics.Add(new SimulatedCharacteristic(UUIDs.SHORT_GATT_WRITE_CHARACTERISTIC)
            {
                CanWrite = true,
                OnWrite = frame => { FitnessEx.IsCheckSumString(frame, out var plain); frames.Add(plain); return true; }
            });
            peripheral.Services.Add(service);
            Add(peripheral);
            var programs = new List<TreadmillProgram>
            {
                new TreadmillProgram { Seconds = 0, Speed = 5, Incline = 1 },
                new TreadmillProgram { Seconds = 60, Speed = 8, Incline = 2 },
                new TreadmillProgram { Seconds = 120, Speed = 12, Incline = 3 },
            };
            // The member's gender, height, weight and age are passed into the start frames along
            // with the program.
            var member = new Member { Gender = 1, Height = 175, Weight = 70, Birth = DateTime.Today.AddYears(-30) };
            void Start(int current) => OnMain(async () =>
            {
                // Meter id 210 is the one the type test maps to Treadmill, so the treadmill frames
                // are written for a 180-second program.
                await BLEHelper.WriteLanteVioStart(Service(peripheral, UUIDs.SHORT_GATT_SERVICE), new MachineModel { MeterID = 210 }, member, programs, current, 180);
                return 0;
            });
            Start(30);

            // Single requires each frame code to be sent exactly once; the table is the 20 bytes
            // that follow the 4-byte head.
            byte[] Table(byte code) => frames.Single(f => f[1] == code).Skip(4).Take(20).ToArray();
            // Nine frames are expected, in exactly this order.
            Assert.Equal(new byte[] { 0xA0, 0xA3, 0xA4, 0xA6, 0xA7, 0xA8, 0xA9, 0xAA, 0xAF }, frames.Select(f => f[1]));
            // Speeds (x10 as hundreds and rest) and durations (minutes, seconds): the running segment only for the 30 s left.
            Assert.Equal(new byte[] { 0, 50, 0, 80, 1, 20 }.Concat(Enumerable.Repeat(new byte[] { 1, 20 }, 7).SelectMany(x => x)), Table(0xA6));
            // At 30 s the first segment has 0:30 left, then 1:00 and 1:00 follow; the last pair is
            // repeated seven times to fill ten slots.
            Assert.Equal(new byte[] { 0, 30, 1, 0, 1, 0 }.Concat(Enumerable.Repeat(new byte[] { 0, 30 }, 7).SelectMany(x => x)), Table(0xA9));
            // Inclines are one byte per segment (1, 2, 3), padded with the last value to 20 bytes.
            Assert.Equal(new byte[] { 1, 2, 3 }.Concat(Enumerable.Repeat((byte)3, 17)), Table(0xA8));
            // Ten copies of the 12 km/h pair (1, 20).
            Assert.Equal(Enumerable.Repeat(new byte[] { 1, 20 }, 10).SelectMany(x => x), Table(0xA7));

            // A reconnect at 90 s sends the same program again, from there.
            frames.Clear();
            // At 90 s the first segment is over, so the list starts at the second segment with
            // 0:30 left and is padded eight times instead of seven.
            Start(90);
            Assert.Equal(new byte[] { 0, 80, 1, 20 }.Concat(Enumerable.Repeat(new byte[] { 1, 20 }, 8).SelectMany(x => x)), Table(0xA6));
            Assert.Equal(new byte[] { 0, 30, 1, 0 }.Concat(Enumerable.Repeat(new byte[] { 0, 30 }, 8).SelectMany(x => x)), Table(0xA9));
        }
    }
}
