// Stand-in for the outside tachograph file library nav.DDD: the parser of .DDD downloads. A card
// file is a row of blocks: file id (2 bytes), type (1: 0 data and 1 its signature for the first
// generation, 2 and 3 for the second), length (2), content. A vehicle unit file is a row of
// transfer blocks, each 76 and the block number, then its content and signature.
using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Text;
using System.Xml;
using nav.DDD.CardUnit;
using nav.DDD.DDDClass;
using nav.DDD.Security;
using nav.DDD.VehicleUnit;

namespace nav.DDD.Parser
{
    public class DDDParser
    {
        public CardUnitClass cardUnitClass { get; private set; }
        public VehicleUnitClass vehicleUnitClass { get; private set; }

        /// <summary>
        /// The three switches are the callers' fixed (false, false, true) and change nothing here.
        /// </summary>
        public string ParseFile(string path, bool option1, bool option2, bool option3)
        {
            return ParseFile(File.ReadAllBytes(path), Path.GetFileName(path), option1, option2, option3);
        }

        /// <summary>
        /// Fills cardUnitClass or vehicleUnitClass and returns a text that starts with
        /// "successfully!"; data that is not a download throws FormatException.
        /// </summary>
        public string ParseFile(byte[] data, string fileName, bool option1, bool option2, bool option3)
        {
            cardUnitClass = null;
            vehicleUnitClass = null;
            if (data == null || data.Length < 5) throw new FormatException("no tachograph data: " + fileName);
            if (data[0] == 0x76)
            {
                vehicleUnitClass = ParseVehicleUnit(data);
                return "successfully! vehicle unit file " + fileName;
            }
            cardUnitClass = ParseCard(data);
            return "successfully! " + cardUnitClass.ef_application_identification.CardType + " file (generation " + cardUnitClass.ef_application_identification.cardGeneration + ") " + fileName;
        }

        private static CardUnitClass ParseCard(byte[] data)
        {
            var files = new Dictionary<int, byte[]>[4];
            for (int i = 0; i < 4; i++) files[i] = new Dictionary<int, byte[]>();
            var r = new DDDReader(data);
            while (r.Remaining > 0)
            {
                int fid = r.U16();
                int type = r.U8();
                if (type > 3) throw new FormatException("unknown block type " + type + " of file " + fid.ToString("X4"));
                files[type][fid] = r.Bytes(r.U16());
            }
            // A second-generation card download holds both applications; the second is read.
            int set = files[2].ContainsKey(0x0501) ? 2 : 0;
            var content = files[set];
            var signatures = files[set + 1];
            if (!content.ContainsKey(0x0501)) throw new FormatException("no EF_Application_Identification (0501)");

            var app = new EF_Application_Identification(content[0x0501]);
            int gen = app.cardGeneration;
            Func<int, byte[]> get = fid => content.ContainsKey(fid) ? content[fid] : (files[0].ContainsKey(fid) ? files[0][fid] : null);
            var card = new CardUnitClass { ef_application_identification = app };
            if (get(0x0005) != null) card.ef_ic = new EF_IC(get(0x0005));
            if (get(0x0002) != null) card.ef_icc = new EF_ICC(get(0x0002));
            if (get(0xC100) != null) card.ef_card_certificate = new EF_Card_Certificate(get(0xC100));
            if (get(0xC108) != null) card.ef_ca_certificate = new EF_CA_Certificate(get(0xC108));
            if (get(0x0520) != null) card.ef_identification = new EF_Identification(get(0x0520), app.cardType);
            // The download file is 050E on driver cards and 0509 on workshop cards.
            var download = get(0x050E) ?? get(0x0509);
            if (download != null) card.ef_card_download = new EF_Card_Download(download, app.cardType);
            if (get(0x050A) != null) card.ef_calibration = new EF_Calibration(get(0x050A), app.noOfCalibrationRecords, gen);
            if (get(0x0507) != null) card.ef_current_usage = new EF_Current_Usage(get(0x0507));
            if (get(0x0521) != null) card.ef_driving_licence_info = new EF_Driving_Licence_Info(get(0x0521));
            if (get(0x0502) != null) card.ef_events_data = new EF_Events_Data(get(0x0502), app.noOfEventsPerType, gen == 2);
            if (get(0x0503) != null) card.ef_faults_data = new EF_Faults_Data(get(0x0503), app.noOfFaultsPerType);
            if (get(0x0504) != null) card.ef_driver_activity_data = new EF_Driver_Activity_Data(get(0x0504), app.activityStructureLength);
            if (get(0x0505) != null) card.ef_vehicles_used = new EF_Vehicles_Used(get(0x0505), app.noOfCardVehicleRecords, gen);
            if (get(0x0506) != null) card.ef_places = new EF_Places(get(0x0506), app.noOfCardPlaceRecords, gen);
            if (get(0x0508) != null) card.ef_control_activity_data = new EF_Control_Activity_Data(get(0x0508));
            if (get(0x0522) != null) card.ef_specific_conditions = new EF_Specific_Conditions(get(0x0522), app.cardType, app.noOfSpecificConditionRecords, gen);

            if (gen == 1 && ECPublicKeyHelper.ECPublicKeyAvailable)
            {
                card.IsECPublicKeyAvailable = true;
                var ca = SignatureCheck.Certificate(get(0xC108), ECPublicKeyHelper.RootKey);
                var cardKey = SignatureCheck.Certificate(get(0xC100), ca);
                card.IsGenuineCACertificate = ca != null;
                card.IsGenuineCardCertificate = cardKey != null;
                var bad = signatures.Where(s => !content.ContainsKey(s.Key) || !SignatureCheck.Signature(content[s.Key], s.Value, cardKey)).Select(s => s.Key.ToString("X4")).ToList();
                if (bad.Count > 0) card.InvalidDataError = "signature error: " + string.Join(", ", bad);
                card.InvalidDataFound = ca == null || cardKey == null || bad.Count > 0;
            }
            return card;
        }

        private static VehicleUnitClass ParseVehicleUnit(byte[] data)
        {
            var vu = new VehicleUnitClass();
            var r = new DDDReader(data);
            byte[] msCertificate = null, vuCertificate = null;
            var signed = new List<KeyValuePair<byte[], byte[]>>();
            while (r.Remaining > 0)
            {
                int tag = r.U8(), trep = r.U8();
                if (tag != 0x76 || trep < 1 || trep > 5) throw new FormatException("transfer block 0x" + tag.ToString("X2") + trep.ToString("X2") + " is not a first-generation block");
                if (trep == 1)
                {
                    msCertificate = r.Bytes(194);
                    vuCertificate = r.Bytes(194);
                }
                int start = r.Position;
                switch (trep)
                {
                    case 1: vu.vehicleOverview = new VehicleOverview(r); break;
                    case 2: vu.vehicleActivities.Add(new VehicleActivities(r)); break;
                    case 3: vu.vehicleEventsAndFaults = new VehicleEventsAndFaults(r); break;
                    case 4: vu.vehicleDetailedSpeed.Add(new VehicleDetailedSpeed(r)); break;
                    case 5: vu.vehicleTechnicalData = new VehicleTechnicalData(r); break;
                }
                var block = ConvertionClass.arrayCopy(data, start, r.Position - start);
                signed.Add(new KeyValuePair<byte[], byte[]>(block, r.Bytes(128)));
            }
            if (ECPublicKeyHelper.ECPublicKeyAvailable)
            {
                vu.IsECPublicKeyAvailable = true;
                var ms = SignatureCheck.Certificate(msCertificate, ECPublicKeyHelper.RootKey);
                var unit = SignatureCheck.Certificate(vuCertificate, ms);
                vu.IsGenuineMSCertificate = ms != null;
                vu.IsGenuineVuCertificate = unit != null;
                int bad = signed.Count(s => !SignatureCheck.Signature(s.Key, s.Value, unit));
                if (bad > 0) vu.InvalidDataError = "signature error in " + bad + " transfer blocks";
                vu.InvalidDataFound = ms == null || unit == null || bad > 0;
            }
            return vu;
        }

        /// <summary>
        /// The parsed model as XML: an element per property, values as text; an empty parse gives
        /// the root element alone.
        /// </summary>
        public byte[] GenerateXmlFile()
        {
            var stream = new MemoryStream();
            using (var writer = XmlWriter.Create(stream, new XmlWriterSettings { Indent = true, Encoding = new UTF8Encoding(false) }))
            {
                writer.WriteStartElement("DDD");
                if (cardUnitClass != null) Write(writer, "cardUnitClass", cardUnitClass);
                if (vehicleUnitClass != null) Write(writer, "vehicleUnitClass", vehicleUnitClass);
                writer.WriteEndElement();
            }
            return stream.ToArray();
        }

        private static void Write(XmlWriter writer, string name, object value)
        {
            if (value == null) return;
            var type = value.GetType();
            writer.WriteStartElement(name);
            if (type.IsPrimitive || type.IsEnum || value is string || type.GetMethod("ToString", Type.EmptyTypes).DeclaringType != typeof(object))
            {
                writer.WriteString(Convert.ToString(value, System.Globalization.CultureInfo.InvariantCulture));
            }
            else if (value is IEnumerable)
            {
                foreach (var item in (IEnumerable)value) Write(writer, "item", item);
            }
            else
            {
                foreach (var property in type.GetProperties(BindingFlags.Public | BindingFlags.Instance).Where(p => p.GetIndexParameters().Length == 0))
                    Write(writer, property.Name, property.GetValue(value, null));
            }
            writer.WriteEndElement();
        }
    }
}
