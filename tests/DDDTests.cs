using System;
using System.IO;
using System.Linq;
using System.Xml;
using nav.DDD.Parser;
using Xunit;

namespace Tests
{
    public class DDDTests
    {
        internal static string Data(string name) { return Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "data", name); }

        [Fact]
        public void ParsesADriverCardWithItsCyclicActivityBuffer()
        {
            var parser = new DDDParser();
            Assert.StartsWith("successfully!", parser.ParseFile(Data("driver_card_g1.ddd"), false, false, true));
            Assert.Null(parser.vehicleUnitClass);
            var card = parser.cardUnitClass;
            Assert.Equal(1, card.ef_application_identification.cardGeneration);
            Assert.Equal("DF00001234567801", card.ef_identification.cardIdentification.cardNumber.ToString());
            Assert.Equal("Mustermann", card.ef_identification.driverCardHolderIdentification.cardHolderName.holderSurname.ToString());
            Assert.Equal(new DateTime(1980, 5, 17), card.ef_identification.driverCardHolderIdentification.cardHolderBirthDate.GetDateTime());
            Assert.Equal("B072RRE2I55", card.ef_driving_licence_info.cardDrivingLicenceInformation.drivingLicenceNumber);
            var days = card.ef_driver_activity_data.cardDriverActivity.activityDailyRecords;
            Assert.Equal(new[] { new DateTime(2024, 3, 4), new DateTime(2024, 3, 5) }, days.Select(d => d.activityRecordDate.getTimeRealDate()));
            Assert.Equal(new[] { 0, 360, 630 }, days[0].activityChangeInfo.Select(c => c.time));
            Assert.Equal(3, days[0].activityChangeInfo[1].activity);
            Assert.False(card.InvalidDataFound);
            new XmlDocument().Load(new MemoryStream(parser.GenerateXmlFile()));
        }

        [Fact]
        public void ReadsTheSecondGenerationOfACard()
        {
            var parser = new DDDParser();
            parser.ParseFile(File.ReadAllBytes(Data("workshop_card_g2.ddd")), "w.ddd", false, false, true);
            var card = parser.cardUnitClass;
            Assert.Equal(2, card.ef_application_identification.cardGeneration);
            Assert.Equal(88, card.ef_application_identification.noOfCalibrationRecords);
            Assert.Equal("Werkstatt Nord", card.ef_identification.workshopCardHolderIdentification.workshopName.ToString());
        }

        [Fact]
        public void ParsesAVehicleUnit()
        {
            var parser = new DDDParser();
            Assert.StartsWith("successfully!", parser.ParseFile(Data("vehicle_unit_g1.ddd"), false, false, true));
            var vu = parser.vehicleUnitClass;
            Assert.Null(parser.cardUnitClass);
            Assert.Equal("WMA06XZZ7NP123456", vu.vehicleOverview.vehicleIdentificationNumber.ToString());
            Assert.Equal("MAN", vu.vehicleOverview.vehicleIdentificationNumber.GetManName());
            Assert.Equal("DEU", vu.vehicleOverview.vehicleRegistrationIdentification.vehicleRegistrationNation.ISO3166Alpha3());
            Assert.Equal("M-AB 1234", vu.vehicleOverview.vehicleRegistrationIdentification.vehicleRegistrationNumber.ToString());
            Assert.Equal("D000001234567", vu.vehicleOverview.vuCompanyLocksData.vuCompanyLocksRecords[0].companyCardNumber.cardNumber.ownerIdentification);
            Assert.Equal(new[] { 0, 400, 900 }, vu.vehicleActivities.Single().vuActivityDailyData.activityChangeInfo.Select(c => c.time));
            Assert.Equal(new DateTime(2026, 1, 1), vu.vehicleTechnicalData.vuCalibrationData.vuCalibrationRecords.Single().nextCalibrationDate.getTimeRealDate());
            var xml = new XmlDocument();
            xml.Load(new MemoryStream(parser.GenerateXmlFile()));
            Assert.Equal("WMA06XZZ7NP123456", xml.SelectSingleNode("//vehicleIdentificationNumber").InnerText);
        }

        [Fact]
        public void RejectsDataThatIsNoDownload()
        {
            var parser = new DDDParser();
            var cut = File.ReadAllBytes(Data("driver_card_g1.ddd")).Take(100).ToArray();
            Assert.Throws<FormatException>(() => parser.ParseFile(cut, "cut.ddd", false, false, true));
            Assert.Null(parser.cardUnitClass);
            new XmlDocument().Load(new MemoryStream(parser.GenerateXmlFile()));
        }
    }
}

namespace Tests
{
    public class DDDFileHelperTests
    {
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
