// Stand-in for the outside tachograph file library nav.DDD: the card model (namespace
// nav.DDD.CardUnit), one class per elementary file, built from the file's bytes as the card holds
// them (Annex 1B; the first generation and, where the layout differs, the second). The files the
// program reads are decoded; the others keep their bytes.
using System;
using System.Collections.Generic;
using nav.DDD.DDDClass;

namespace nav.DDD.CardUnit
{
    public class CardUnitClass
    {
        public EF_IC ef_ic { get; set; }
        public EF_ICC ef_icc { get; set; }
        public EF_Application_Identification ef_application_identification { get; set; }
        public EF_Card_Certificate ef_card_certificate { get; set; }
        public EF_CA_Certificate ef_ca_certificate { get; set; }
        public EF_Identification ef_identification { get; set; }
        public EF_Card_Download ef_card_download { get; set; }
        public EF_Calibration ef_calibration { get; set; }
        public EF_Current_Usage ef_current_usage { get; set; }
        public EF_Driving_Licence_Info ef_driving_licence_info { get; set; }
        public EF_Events_Data ef_events_data { get; set; }
        public EF_Faults_Data ef_faults_data { get; set; }
        public EF_Driver_Activity_Data ef_driver_activity_data { get; set; }
        public EF_Vehicles_Used ef_vehicles_used { get; set; }
        public EF_Places ef_places { get; set; }
        public EF_Control_Activity_Data ef_control_activity_data { get; set; }
        public EF_Specific_Conditions ef_specific_conditions { get; set; }

        /// <summary>
        /// Whether the root key the signatures are checked against was there; without it nothing
        /// is checked and the certificates count as genuine.
        /// </summary>
        public bool IsECPublicKeyAvailable { get; set; }
        public bool IsGenuineCACertificate { get; set; } = true;
        public bool IsGenuineCardCertificate { get; set; } = true;
        public bool InvalidDataFound { get; set; }
        public string InvalidDataError { get; set; }
    }

    /// <summary>
    /// An elementary file whose content the program does not read: its bytes are kept.
    /// </summary>
    public abstract class RawFile
    {
        private readonly byte[] _data;
        protected RawFile(byte[] data) { _data = data ?? new byte[0]; }
        public int length { get { return _data.Length; } }
        internal byte[] Data { get { return _data; } }
    }

    public class EF_IC : RawFile { public EF_IC(byte[] data) : base(data) { } }
    public class EF_ICC : RawFile { public EF_ICC(byte[] data) : base(data) { } }
    public class EF_Card_Certificate : RawFile { public EF_Card_Certificate(byte[] data) : base(data) { } }
    public class EF_CA_Certificate : RawFile { public EF_CA_Certificate(byte[] data) : base(data) { } }
    public class EF_Calibration : RawFile { public EF_Calibration(byte[] data, int noOfCalibrationRecords, int cardGeneration) : base(data) { } }
    public class EF_Current_Usage : RawFile { public EF_Current_Usage(byte[] data) : base(data) { } }
    public class EF_Events_Data : RawFile { public EF_Events_Data(byte[] data, int noOfEventsPerType, bool secondGeneration) : base(data) { } }
    public class EF_Faults_Data : RawFile { public EF_Faults_Data(byte[] data, int noOfFaultsPerType) : base(data) { } }
    public class EF_Vehicles_Used : RawFile { public EF_Vehicles_Used(byte[] data, int noOfCardVehicleRecords, int cardGeneration) : base(data) { } }
    public class EF_Places : RawFile { public EF_Places(byte[] data, int noOfCardPlaceRecords, int cardGeneration) : base(data) { } }
    public class EF_Control_Activity_Data : RawFile { public EF_Control_Activity_Data(byte[] data) : base(data) { } }
    public class EF_Specific_Conditions : RawFile { public EF_Specific_Conditions(byte[] data, int cardType, int noOfSpecificConditionRecords, int cardGeneration) : base(data) { } }

    /// <summary>
    /// 0501: the card type, the structure version (its first byte 00 for the first generation,
    /// 01 for the second) and the sizes of the other files.
    /// </summary>
    public class EF_Application_Identification
    {
        public EF_Application_Identification(byte[] data)
        {
            var r = new DDDReader(data);
            cardType = (short)r.U8();
            cardStructureVersion = r.U16();
            cardGeneration = (cardStructureVersion >> 8) + 1;
            bool g2 = cardGeneration == 2;
            if (cardType == EquipmentType.DRIVER_CARD || cardType == EquipmentType.WORKSHOP_CARD)
            {
                noOfEventsPerType = r.U8();
                noOfFaultsPerType = r.U8();
                activityStructureLength = r.U16();
                noOfCardVehicleRecords = r.U16();
                noOfCardPlaceRecords = g2 ? r.U16() : r.U8();
                if (cardType == EquipmentType.WORKSHOP_CARD) noOfCalibrationRecords = r.U8();
                if (g2)
                {
                    noOfGNSSADRecords = r.U16();
                    noOfSpecificConditionRecords = r.U16();
                    noOfCardVehicleUnitRecords = r.U16();
                }
                else noOfSpecificConditionRecords = cardType == EquipmentType.DRIVER_CARD ? 56 : 2;
            }
            else if (cardType == EquipmentType.CONTROL_CARD) noOfControlActivityRecords = r.U16();
            else if (cardType == EquipmentType.COMPANY_CARD) noOfCompanyActivityRecords = r.U16();
        }

        public short cardType { get; private set; }
        public CardEquipmentType CardType { get { return (CardEquipmentType)cardType; } }
        public int cardStructureVersion { get; private set; }
        public int cardGeneration { get; private set; }
        public int noOfEventsPerType { get; private set; }
        public int noOfFaultsPerType { get; private set; }
        public int activityStructureLength { get; private set; }
        public int noOfCardVehicleRecords { get; private set; }
        public int noOfCardPlaceRecords { get; private set; }
        public int noOfCalibrationRecords { get; private set; }
        public int noOfGNSSADRecords { get; private set; }
        public int noOfSpecificConditionRecords { get; private set; }
        public int noOfCardVehicleUnitRecords { get; private set; }
        public int noOfControlActivityRecords { get; private set; }
        public int noOfCompanyActivityRecords { get; private set; }
    }

    public class CardIdentification
    {
        internal CardIdentification(DDDReader r)
        {
            cardIssuingMemberState = new Nation((byte)r.U8());
            cardNumber = new CardNumber(r.Bytes(16));
            cardIssuingAuthorityName = r.Name();
            cardIssueDate = r.Time();
            cardValidityBegin = r.Time();
            cardExpiryDate = r.Time();
        }
        public Nation cardIssuingMemberState { get; private set; }
        public CardNumber cardNumber { get; private set; }
        public Name cardIssuingAuthorityName { get; private set; }
        public TimeReal cardIssueDate { get; private set; }
        public TimeReal cardValidityBegin { get; private set; }
        public TimeReal cardExpiryDate { get; private set; }
    }

    public class DriverCardHolderIdentification
    {
        internal DriverCardHolderIdentification(DDDReader r)
        {
            cardHolderName = new HolderName(r);
            cardHolderBirthDate = new Datef(r.Bytes(4));
            cardHolderPreferredLanguage = new Language(r.Bytes(2));
        }
        public HolderName cardHolderName { get; private set; }
        public Datef cardHolderBirthDate { get; private set; }
        public Language cardHolderPreferredLanguage { get; private set; }
    }

    public class WorkshopCardHolderIdentification
    {
        internal WorkshopCardHolderIdentification(DDDReader r)
        {
            workshopName = r.Name();
            workshopAddress = r.Name();
            cardHolderName = new HolderName(r);
            cardHolderPreferredLanguage = new Language(r.Bytes(2));
        }
        public Name workshopName { get; private set; }
        public Name workshopAddress { get; private set; }
        public HolderName cardHolderName { get; private set; }
        public Language cardHolderPreferredLanguage { get; private set; }
    }

    public class ControlCardHolderIdentification
    {
        internal ControlCardHolderIdentification(DDDReader r)
        {
            controlBodyName = r.Name();
            controlBodyAddress = r.Name();
            cardHolderName = new HolderName(r);
            cardHolderPreferredLanguage = new Language(r.Bytes(2));
        }
        public Name controlBodyName { get; private set; }
        public Name controlBodyAddress { get; private set; }
        public HolderName cardHolderName { get; private set; }
        public Language cardHolderPreferredLanguage { get; private set; }
    }

    public class CompanyCardHolderIdentification
    {
        internal CompanyCardHolderIdentification(DDDReader r)
        {
            companyName = r.Name();
            companyAddress = r.Name();
            cardHolderPreferredLanguage = new Language(r.Bytes(2));
        }
        public Name companyName { get; private set; }
        public Name companyAddress { get; private set; }
        public Language cardHolderPreferredLanguage { get; private set; }
    }

    /// <summary>
    /// 0520: the card identification, then the holder of the given card type. cardType stays 0
    /// when the bytes do not hold both.
    /// </summary>
    public class EF_Identification
    {
        public EF_Identification(byte[] data, short cardType)
        {
            try
            {
                var r = new DDDReader(data);
                cardIdentification = new CardIdentification(r);
                switch (cardType)
                {
                    case EquipmentType.DRIVER_CARD: driverCardHolderIdentification = new DriverCardHolderIdentification(r); break;
                    case EquipmentType.WORKSHOP_CARD: workshopCardHolderIdentification = new WorkshopCardHolderIdentification(r); break;
                    case EquipmentType.CONTROL_CARD: controlCardHolderIdentification = new ControlCardHolderIdentification(r); break;
                    case EquipmentType.COMPANY_CARD: companyCardHolderIdentification = new CompanyCardHolderIdentification(r); break;
                    default: return;
                }
                this.cardType = cardType;
            }
            catch (FormatException) { }
        }
        public short cardType { get; private set; }
        public CardIdentification cardIdentification { get; private set; }
        public DriverCardHolderIdentification driverCardHolderIdentification { get; private set; }
        public WorkshopCardHolderIdentification workshopCardHolderIdentification { get; private set; }
        public ControlCardHolderIdentification controlCardHolderIdentification { get; private set; }
        public CompanyCardHolderIdentification companyCardHolderIdentification { get; private set; }
    }

    /// <summary>
    /// 050E: on driver cards the time of the last download, on workshop cards the number of
    /// calibrations since then.
    /// </summary>
    public class EF_Card_Download
    {
        public EF_Card_Download(byte[] data, int cardType)
        {
            var r = new DDDReader(data);
            if (cardType == EquipmentType.WORKSHOP_CARD) noOfCalibrationsSinceDownload = r.U16();
            else lastCardDownload = r.Time();
        }
        public TimeReal lastCardDownload { get; private set; }
        public int noOfCalibrationsSinceDownload { get; private set; }
    }

    public class CardDrivingLicenceInformation
    {
        internal CardDrivingLicenceInformation(DDDReader r)
        {
            drivingLicenceIssuingAuthority = r.Name();
            drivingLicenceIssuingNation = new Nation((byte)r.U8());
            drivingLicenceNumber = r.Ia5(16);
        }
        public Name drivingLicenceIssuingAuthority { get; private set; }
        public Nation drivingLicenceIssuingNation { get; private set; }
        public string drivingLicenceNumber { get; private set; }
    }

    public class EF_Driving_Licence_Info
    {
        public EF_Driving_Licence_Info(byte[] data) { cardDrivingLicenceInformation = new CardDrivingLicenceInformation(new DDDReader(data)); }
        public CardDrivingLicenceInformation cardDrivingLicenceInformation { get; private set; }
    }

    public class CardActivityDailyRecord
    {
        internal CardActivityDailyRecord(DDDReader r, int recordLength)
        {
            activityPreviousRecordLength = r.U16();
            activityRecordLength = r.U16();
            activityRecordDate = r.Time();
            var counter = r.Bytes(2);
            activityDailyPresenceCounter = Datef.Bcd(counter[0]) * 100 + Datef.Bcd(counter[1]);
            activityDayDistance = r.U16();
            activityChangeInfo = new List<ActivityChangeInfo>();
            for (int i = 0; i < (recordLength - 12) / 2; i++)
                activityChangeInfo.Add(new ActivityChangeInfo(r.U16()));
        }
        public int activityPreviousRecordLength { get; private set; }
        public int activityRecordLength { get; private set; }
        public TimeReal activityRecordDate { get; private set; }
        public int activityDailyPresenceCounter { get; private set; }
        public int activityDayDistance { get; private set; }
        public List<ActivityChangeInfo> activityChangeInfo { get; private set; }
    }

    /// <summary>
    /// The daily records from the oldest to the newest, read from the cyclic buffer.
    /// </summary>
    public class CardDriverActivity
    {
        internal CardDriverActivity(byte[] data, int activityStructureLength)
        {
            var r = new DDDReader(data);
            activityPointerOldestDayRecord = r.U16();
            activityPointerNewestRecord = r.U16();
            activityDailyRecords = new List<CardActivityDailyRecord>();
            int size = Math.Min(activityStructureLength, r.Remaining);
            if (size < 12) return;
            var ring = r.Bytes(size);
            int pos = activityPointerOldestDayRecord;
            // Each record is at least 12 bytes, so the buffer holds at most size / 12 of them.
            for (int n = 0; n <= size / 12 && pos < size; n++)
            {
                int recordLength = (ring[(pos + 2) % size] << 8) | ring[(pos + 3) % size];
                if (recordLength < 12 || recordLength > size) break;
                var record = new byte[recordLength];
                for (int i = 0; i < recordLength; i++) record[i] = ring[(pos + i) % size];
                activityDailyRecords.Add(new CardActivityDailyRecord(new DDDReader(record), recordLength));
                if (pos == activityPointerNewestRecord) break;
                pos = (pos + recordLength) % size;
            }
        }
        public int activityPointerOldestDayRecord { get; private set; }
        public int activityPointerNewestRecord { get; private set; }
        public List<CardActivityDailyRecord> activityDailyRecords { get; private set; }
    }

    public class EF_Driver_Activity_Data
    {
        public EF_Driver_Activity_Data(byte[] data, int activityStructureLength) { cardDriverActivity = new CardDriverActivity(data, activityStructureLength); }
        public CardDriverActivity cardDriverActivity { get; private set; }
    }
}
