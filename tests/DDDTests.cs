using System;
using System.IO;
using Xunit;

namespace Tests
{
    /// <summary>
    /// The project's use of the tachograph file library: downloads become upload items.
    /// </summary>
    public class DDDTests
    {
        internal static string Data(string name) { return Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "data", name); }

        [Fact]
        public void DriverCardBecomesAnUploadItem()
        {
            var item = new PelnoNex.Service.DDDFileHelper().TryGet(DDDTests.Data("driver_card_g1.ddd"));
            Assert.True(item.PhaseState, item.PhaseMessage);
            Assert.Equal("DriverCard", item.Type);
            Assert.Equal("DF00001234567801", item.Number);
            Assert.Equal("Max", item.FirstName);
            Assert.Equal("Mustermann", item.Surname);
            Assert.Equal(new DateTime(2024, 3, 4, 0, 0, 0), item.FirstData);
            Assert.Equal(new DateTime(2024, 3, 5, 16, 15, 0), item.LastData);
            Assert.Equal(7, item.AcCount);
        }

        [Fact]
        public void VehicleUnitBecomesAnUploadItem()
        {
            var item = new PelnoNex.Service.DDDFileHelper().TryGet(DDDTests.Data("vehicle_unit_g1.ddd"));
            Assert.True(item.PhaseState, item.PhaseMessage);
            Assert.Equal("VehicleUnit", item.Type);
            Assert.Equal("WMA06XZZ7NP123456", item.Number);
            Assert.Equal("M-AB 1234", item.Name);
            Assert.Equal(new DateTime(2026, 1, 1), item.NextCalibration);
            Assert.Equal(new DateTime(2024, 3, 6, 9, 30, 0), item.ReadoutTime);
        }
    }
}
