using System.Linq;
using RentaVik.Host;
using Xunit;

namespace RentaVik.Tests.Jobs
{
    public class MachineTests
    {
        [Fact]
        public void RegisteredMachinesShowTheirNameTypeAndRangesReadFromTheDevice()
        {
            using var app = new TestApp();
            Machines.Open();
            Machines.Register("RV Treadmill");
            Machines.Register("T-SoX Bike");
            Machines.Register("LanteVio Bike");

            var screen = Phone.Screen;
            Assert.Contains("RV Treadmill\n  Treadmill", screen);
            Assert.Contains("T-SoX Bike\n  IndoorBike", screen);
            Assert.Contains("LanteVio Bike\n  IndoorBike", screen);
            var machines = App.Database.GetMachineModelsAsync().ToDictionary(m => m.MachineName);
            Assert.Equal((1, 16, 0, 15), ((int)machines["RV Treadmill"].MinSpeed, (int)machines["RV Treadmill"].MaxSpeed, (int)machines["RV Treadmill"].MinIncline, (int)machines["RV Treadmill"].MaxIncline));
            Assert.Equal((1, 32, 300), ((int)machines["T-SoX Bike"].MinLoad, (int)machines["T-SoX Bike"].MaxLoad, (int)machines["T-SoX Bike"].MaxWatt));
            Assert.Equal((64, "Short", 24), ((int)machines["LanteVio Bike"].MeterID, machines["LanteVio Bike"].UUIDType, (int)machines["LanteVio Bike"].MaxLoad));
        }
    }
}
