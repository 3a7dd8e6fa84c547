// Stand-in for the outside tachograph file library nav.DDD: the vehicle unit model (namespace
// nav.DDD.VehicleUnit), read from the first-generation transfer blocks of a vehicle unit download
// (Annex 1B Appendix 7: TREP 01 overview, 02 activities, 03 events and faults, 04 detailed speed,
// 05 technical data), each followed by its 128-byte signature.
using System;
using System.Collections.Generic;
using System.Linq;
using nav.DDD.DDDClass;

namespace nav.DDD.VehicleUnit
{
    public class VehicleUnitClass
    {
        public VehicleOverview vehicleOverview { get; set; }
        public List<VehicleActivities> vehicleActivities { get; set; } = new List<VehicleActivities>();
        public VehicleEventsAndFaults vehicleEventsAndFaults { get; set; }
        public List<VehicleDetailedSpeed> vehicleDetailedSpeed { get; set; } = new List<VehicleDetailedSpeed>();
        public VehicleTechnicalData vehicleTechnicalData { get; set; }

        public bool IsECPublicKeyAvailable { get; set; }
        public bool IsGenuineMSCertificate { get; set; } = true;
        public bool IsGenuineVuCertificate { get; set; } = true;
        public bool InvalidDataFound { get; set; }
        public string InvalidDataError { get; set; }
    }

    /// <summary>
    /// The vehicle identification number; the first three characters name the manufacturer.
    /// </summary>
    public class VIN
    {
        private static readonly Dictionary<string, string> Manufacturers = new Dictionary<string, string>
        {
            { "WDB", "Mercedes-Benz" }, { "WDD", "Mercedes-Benz" }, { "WDF", "Mercedes-Benz" }, { "WEB", "Mercedes-Benz" },
            { "WMA", "MAN" }, { "YS2", "Scania" }, { "YV2", "Volvo" }, { "YV1", "Volvo" }, { "XLR", "DAF" },
            { "VF6", "Renault Trucks" }, { "VF1", "Renault" }, { "ZCF", "Iveco" }, { "WV1", "Volkswagen" },
            { "WV2", "Volkswagen" }, { "WF0", "Ford" }, { "WMW", "MINI" }, { "VF3", "Peugeot" }, { "VF7", "Citroen" }
        };
        internal VIN(string vin) { this.vin = vin; }
        public string vin { get; private set; }
        public string GetManName()
        {
            string name;
            return vin.Length >= 3 && Manufacturers.TryGetValue(vin.Substring(0, 3).ToUpperInvariant(), out name) ? name : "";
        }
        public override string ToString() { return vin; }
    }

    public class VehicleRegistrationIdentification
    {
        internal VehicleRegistrationIdentification(DDDReader r)
        {
            vehicleRegistrationNation = new Nation((byte)r.U8());
            vehicleRegistrationNumber = r.Name(14);
        }
        public Nation vehicleRegistrationNation { get; private set; }
        public Name vehicleRegistrationNumber { get; private set; }
    }

    public class VuDownloadActivityData
    {
        internal VuDownloadActivityData(DDDReader r)
        {
            downloadingTime = r.Time();
            fullCardNumber = new FullCardNumber(r);
            companyOrWorkshopName = r.Name();
        }
        public TimeReal downloadingTime { get; private set; }
        public FullCardNumber fullCardNumber { get; private set; }
        public Name companyOrWorkshopName { get; private set; }
    }

    public class VuCompanyLocksData
    {
        internal VuCompanyLocksData(DDDReader r)
        {
            noOfLocks = r.U8();
            vuCompanyLocksRecords = Enumerable.Range(0, noOfLocks).Select(i => new VuCompanyLocksRecord(r)).ToList();
        }
        public int noOfLocks { get; private set; }
        public List<VuCompanyLocksRecord> vuCompanyLocksRecords { get; private set; }
    }

    public class VuControlActivityRecord
    {
        internal VuControlActivityRecord(DDDReader r)
        {
            controlType = r.U8();
            controlTime = r.Time();
            controlCardNumber = new FullCardNumber(r);
            downloadPeriodBeginTime = r.Time();
            downloadPeriodEndTime = r.Time();
        }
        public int controlType { get; private set; }
        public TimeReal controlTime { get; private set; }
        public FullCardNumber controlCardNumber { get; private set; }
        public TimeReal downloadPeriodBeginTime { get; private set; }
        public TimeReal downloadPeriodEndTime { get; private set; }
    }

    public class VehicleOverview
    {
        internal VehicleOverview(DDDReader r)
        {
            vehicleIdentificationNumber = new VIN(r.Ia5(17));
            vehicleRegistrationIdentification = new VehicleRegistrationIdentification(r);
            currentDateTime = r.Time();
            minDownloadableTime = r.Time();
            maxDownloadableTime = r.Time();
            cardSlotsStatus = r.U8();
            vuDownloadActivityData = new VuDownloadActivityData(r);
            vuCompanyLocksData = new VuCompanyLocksData(r);
            int controls = r.U8();
            vuControlActivityRecords = Enumerable.Range(0, controls).Select(i => new VuControlActivityRecord(r)).ToList();
        }
        public VIN vehicleIdentificationNumber { get; private set; }
        public VehicleRegistrationIdentification vehicleRegistrationIdentification { get; private set; }
        public TimeReal currentDateTime { get; private set; }
        public TimeReal minDownloadableTime { get; private set; }
        public TimeReal maxDownloadableTime { get; private set; }
        public int cardSlotsStatus { get; private set; }
        public VuDownloadActivityData vuDownloadActivityData { get; private set; }
        public VuCompanyLocksData vuCompanyLocksData { get; private set; }
        public List<VuControlActivityRecord> vuControlActivityRecords { get; private set; }
    }

    public class VuCardIWRecord
    {
        internal VuCardIWRecord(DDDReader r)
        {
            cardHolderName = new HolderName(r);
            fullCardNumber = new FullCardNumber(r);
            cardExpiryDate = r.Time();
            cardInsertionTime = r.Time();
            vehicleOdometerValueAtInsertion = r.U24();
            cardSlotNumber = r.U8();
            cardWithdrawalTime = r.Time();
            vehicleOdometerValueAtWithdrawal = r.U24();
            previousVehicleRegistration = new VehicleRegistrationIdentification(r);
            previousCardWithdrawalTime = r.Time();
            manualInputFlag = r.U8();
        }
        public HolderName cardHolderName { get; private set; }
        public FullCardNumber fullCardNumber { get; private set; }
        public TimeReal cardExpiryDate { get; private set; }
        public TimeReal cardInsertionTime { get; private set; }
        public int vehicleOdometerValueAtInsertion { get; private set; }
        public int cardSlotNumber { get; private set; }
        public TimeReal cardWithdrawalTime { get; private set; }
        public int vehicleOdometerValueAtWithdrawal { get; private set; }
        public VehicleRegistrationIdentification previousVehicleRegistration { get; private set; }
        public TimeReal previousCardWithdrawalTime { get; private set; }
        public int manualInputFlag { get; private set; }
    }

    public class VuActivityDailyData
    {
        internal VuActivityDailyData(DDDReader r)
        {
            noOfActivityChanges = r.U16();
            activityChangeInfo = Enumerable.Range(0, noOfActivityChanges).Select(i => new ActivityChangeInfo(r.U16())).ToList();
        }
        public int noOfActivityChanges { get; private set; }
        public List<ActivityChangeInfo> activityChangeInfo { get; private set; }
    }

    /// <summary>
    /// One downloaded day (TREP 02); the place and specific condition records are counted.
    /// </summary>
    public class VehicleActivities
    {
        internal VehicleActivities(DDDReader r)
        {
            downloadedDayDate = r.Time();
            odometerValueMidnight = r.U24();
            int cards = r.U16();
            vuCardIWRecords = Enumerable.Range(0, cards).Select(i => new VuCardIWRecord(r)).ToList();
            vuActivityDailyData = new VuActivityDailyData(r);
            noOfPlaceRecords = r.U8();
            r.Bytes(noOfPlaceRecords * 28);
            noOfSpecificConditionRecords = r.U16();
            r.Bytes(noOfSpecificConditionRecords * 5);
        }
        public TimeReal downloadedDayDate { get; private set; }
        public int odometerValueMidnight { get; private set; }
        public List<VuCardIWRecord> vuCardIWRecords { get; private set; }
        public VuActivityDailyData vuActivityDailyData { get; private set; }
        public int noOfPlaceRecords { get; private set; }
        public int noOfSpecificConditionRecords { get; private set; }
    }

    /// <summary>
    /// TREP 03, counted: faults, events, the overspeeding control, overspeeding events and time
    /// adjustments.
    /// </summary>
    public class VehicleEventsAndFaults
    {
        internal VehicleEventsAndFaults(DDDReader r)
        {
            noOfVuFaults = r.U8(); r.Bytes(noOfVuFaults * 82);
            noOfVuEvents = r.U8(); r.Bytes(noOfVuEvents * 83);
            lastOverspeedControlTime = r.Time(); firstOverspeedSince = r.Time(); numberOfOverspeedSince = r.U8();
            noOfVuOverSpeedingEvents = r.U8(); r.Bytes(noOfVuOverSpeedingEvents * 31);
            noOfVuTimeAdjRecords = r.U8(); r.Bytes(noOfVuTimeAdjRecords * 98);
        }
        public int noOfVuFaults { get; private set; }
        public int noOfVuEvents { get; private set; }
        public TimeReal lastOverspeedControlTime { get; private set; }
        public TimeReal firstOverspeedSince { get; private set; }
        public int numberOfOverspeedSince { get; private set; }
        public int noOfVuOverSpeedingEvents { get; private set; }
        public int noOfVuTimeAdjRecords { get; private set; }
    }

    /// <summary>
    /// TREP 04: blocks of one minute of speeds, counted.
    /// </summary>
    public class VehicleDetailedSpeed
    {
        internal VehicleDetailedSpeed(DDDReader r)
        {
            noOfSpeedBlocks = r.U16();
            r.Bytes(noOfSpeedBlocks * 64);
        }
        public int noOfSpeedBlocks { get; private set; }
    }

    public class VuCalibrationRecord
    {
        internal VuCalibrationRecord(DDDReader r)
        {
            calibrationPurpose = r.U8();
            workshopName = r.Name();
            workshopAddress = r.Name();
            workshopCardNumber = new FullCardNumber(r);
            workshopCardExpiryDate = r.Time();
            vehicleIdentificationNumber = new VIN(r.Ia5(17));
            vehicleRegistrationIdentification = new VehicleRegistrationIdentification(r);
            wVehicleCharacteristicConstant = r.U16();
            kConstantOfRecordingEquipment = r.U16();
            lTyreCircumference = r.U16();
            tyreSize = r.Ia5(15);
            authorisedSpeed = r.U8();
            oldOdometerValue = r.U24();
            newOdometerValue = r.U24();
            oldTimeValue = r.Time();
            newTimeValue = r.Time();
            nextCalibrationDate = r.Time();
        }
        public int calibrationPurpose { get; private set; }
        public Name workshopName { get; private set; }
        public Name workshopAddress { get; private set; }
        public FullCardNumber workshopCardNumber { get; private set; }
        public TimeReal workshopCardExpiryDate { get; private set; }
        public VIN vehicleIdentificationNumber { get; private set; }
        public VehicleRegistrationIdentification vehicleRegistrationIdentification { get; private set; }
        public int wVehicleCharacteristicConstant { get; private set; }
        public int kConstantOfRecordingEquipment { get; private set; }
        public int lTyreCircumference { get; private set; }
        public string tyreSize { get; private set; }
        public int authorisedSpeed { get; private set; }
        public int oldOdometerValue { get; private set; }
        public int newOdometerValue { get; private set; }
        public TimeReal oldTimeValue { get; private set; }
        public TimeReal newTimeValue { get; private set; }
        public TimeReal nextCalibrationDate { get; private set; }
    }

    public class VuCalibrationData
    {
        internal VuCalibrationData(DDDReader r)
        {
            noOfVuCalibrationRecords = r.U8();
            vuCalibrationRecords = Enumerable.Range(0, noOfVuCalibrationRecords).Select(i => new VuCalibrationRecord(r)).ToList();
        }
        public int noOfVuCalibrationRecords { get; private set; }
        public List<VuCalibrationRecord> vuCalibrationRecords { get; private set; }
    }

    /// <summary>
    /// TREP 05: the unit's identification (116 bytes) and paired sensor (20), then the calibrations.
    /// </summary>
    public class VehicleTechnicalData
    {
        internal VehicleTechnicalData(DDDReader r)
        {
            vuManufacturerName = r.Name();
            vuManufacturerAddress = r.Name();
            vuPartNumber = r.Ia5(16);
            r.Bytes(116 - 88 + 20);
            vuCalibrationData = new VuCalibrationData(r);
        }
        public Name vuManufacturerName { get; private set; }
        public Name vuManufacturerAddress { get; private set; }
        public string vuPartNumber { get; private set; }
        public VuCalibrationData vuCalibrationData { get; private set; }
    }
}
