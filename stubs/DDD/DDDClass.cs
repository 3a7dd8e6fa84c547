// Stand-in for the outside tachograph file library nav.DDD (model and parser of .DDD downloads of
// tachograph cards and vehicle units). This file: the shared value types of the data dictionary
// (Annex 1B of Regulation (EU) 2016/799) in namespace nav.DDD.DDDClass, and the byte reader.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Text;

namespace nav.DDD.DDDClass
{
    /// <summary>
    /// The card and equipment types as the cards store them (EquipmentType); DIGITAL_TACHO is the
    /// card a vehicle unit reads in a remote session, the company card; EMPTY_CARD no card at all.
    /// </summary>
    public enum CardEquipmentType : short
    {
        none = 0,
        DriverCard = 1,
        WorkshopCard = 2,
        ControlCard = 3,
        CompanyCard = 4,
        DIGITAL_TACHO = CompanyCard,
        ManufacturingCard = 5,
        MotionSensor = 7,
        EMPTY_CARD = 255
    }

    public static class EquipmentType
    {
        public const short DRIVER_CARD = 1;
        public const short WORKSHOP_CARD = 2;
        public const short CONTROL_CARD = 3;
        public const short COMPANY_CARD = 4;
    }

    public static class ConvertionClass
    {
        public static byte[] arrayCopy(byte[] src, int offset, int length)
        {
            var result = new byte[length];
            Array.Copy(src, offset, result, 0, length);
            return result;
        }
    }

    /// <summary>
    /// Seconds since 1970-01-01 00:00 UTC; 0 means not set.
    /// </summary>
    public class TimeReal
    {
        public TimeReal() { }
        public TimeReal(uint value) { timereal = value; }
        public uint timereal { get; private set; }
        public DateTime getTimeRealDate()
        {
            return timereal == 0 ? DateTime.MinValue : new DateTime(1970, 1, 1, 0, 0, 0, DateTimeKind.Utc).AddSeconds(timereal);
        }
        public string GetDate(string format) { return getTimeRealDate().ToString(format, CultureInfo.InvariantCulture); }
        public override string ToString() { return timereal == 0 ? "" : getTimeRealDate().ToString("yyyy-MM-dd HH:mm:ss", CultureInfo.InvariantCulture); }
    }

    /// <summary>
    /// A date as four BCD bytes yyyy mm dd; all zero means not set.
    /// </summary>
    public class Datef
    {
        private readonly byte[] _bcd;
        public Datef(byte[] bcd) { _bcd = bcd; }
        public DateTime GetDateTime()
        {
            try
            {
                int y = Bcd(_bcd[0]) * 100 + Bcd(_bcd[1]), m = Bcd(_bcd[2]), d = Bcd(_bcd[3]);
                return y == 0 || m == 0 || d == 0 ? DateTime.MinValue : new DateTime(y, m, d);
            }
            catch (ArgumentException) { return DateTime.MinValue; }
        }
        internal static int Bcd(byte b) { return (b >> 4) * 10 + (b & 0x0F); }
        public DateTime date { get { return GetDateTime(); } }
        public override string ToString() { var d = GetDateTime(); return d == DateTime.MinValue ? "" : d.ToString("yyyy-MM-dd", CultureInfo.InvariantCulture); }
    }

    /// <summary>
    /// Text with its code page: the first byte names the ISO/IEC 8859 part, the rest is the text.
    /// </summary>
    public class Name
    {
        public Name() { name = ""; }
        public Name(byte[] data) { name = data.Length == 0 ? "" : Decode(data[0], data.Skip(1).ToArray()); }
        public string name { get; private set; }
        internal static string Decode(byte codePage, byte[] text)
        {
            Encoding encoding;
            try { encoding = codePage >= 1 && codePage <= 16 ? Encoding.GetEncoding("iso-8859-" + codePage) : Encoding.GetEncoding("iso-8859-1"); }
            catch (ArgumentException) { encoding = Encoding.GetEncoding("iso-8859-1"); }
            return encoding.GetString(text).Replace("\0", "").Trim();
        }
        public override string ToString() { return name; }
    }

    /// <summary>
    /// A card number of 16 characters: the owner or driver identification, then the consecutive,
    /// replacement and renewal indexes.
    /// </summary>
    public class CardNumber
    {
        public CardNumber() { number = ""; ownerIdentification = ""; }
        public CardNumber(byte[] data)
        {
            number = Encoding.ASCII.GetString(data).Replace("\0", "").Trim();
            ownerIdentification = number.Length > 13 ? number.Substring(0, 13).Trim() : number;
        }
        public string number { get; private set; }
        public string ownerIdentification { get; private set; }
        public override string ToString() { return number; }
    }

    public class FullCardNumber
    {
        public FullCardNumber() { cardNumber = new CardNumber(); }
        internal FullCardNumber(DDDReader r)
        {
            cardType = (CardEquipmentType)r.U8();
            cardIssuingMemberState = new Nation((byte)r.U8());
            cardNumber = new CardNumber(r.Bytes(16));
        }
        public CardEquipmentType cardType { get; private set; }
        public Nation cardIssuingMemberState { get; private set; }
        public CardNumber cardNumber { get; private set; }
    }

    public class HolderName
    {
        internal HolderName(DDDReader r) { holderSurname = r.Name(); holderFirstNames = r.Name(); }
        public Name holderSurname { get; private set; }
        public Name holderFirstNames { get; private set; }
    }

    public class Language
    {
        internal Language(byte[] data) { language = Encoding.ASCII.GetString(data).Trim(); }
        public string language { get; private set; }
        public override string ToString() { return language; }
    }

    /// <summary>
    /// One activity change, 16 bits 'scpaattttttttttt': slot, crew, card inserted, activity and the
    /// minutes after midnight.
    /// </summary>
    public class ActivityChangeInfo
    {
        internal ActivityChangeInfo(int value)
        {
            slot = (value >> 15) & 1;
            drivingStatus = (value >> 14) & 1;
            cardStatus = (value >> 13) & 1;
            activity = (value >> 11) & 3;
            time = value & 0x7FF;
        }
        public int slot { get; private set; }
        public int drivingStatus { get; private set; }
        public int cardStatus { get; private set; }
        /// <summary>0 break/rest, 1 availability, 2 work, 3 driving.</summary>
        public int activity { get; private set; }
        public int time { get; private set; }
    }

    /// <summary>
    /// A country as the data dictionary numbers it (NationNumeric).
    /// </summary>
    public class Nation
    {
        private static readonly string[] Alpha3 =
        {
            "", "AUT", "ALB", "AND", "ARM", "AZE", "BEL", "BGR", "BIH", "BLR", "CHE", "CYP", "CZE", "DEU", "DNK", "ESP",
            "EST", "FRA", "FIN", "LIE", "FRO", "GBR", "GEO", "GRC", "HUN", "HRV", "ITA", "IRL", "ISL", "KAZ", "LUX", "LTU",
            "LVA", "MLT", "MCO", "MDA", "MKD", "NOR", "NLD", "PRT", "POL", "ROU", "SMR", "RUS", "SWE", "SVK", "SVN", "TKM",
            "TUR", "UKR", "VAT", "YUG", "MNE", "SRB", "UZB", "TJK"
        };
        internal Nation(byte code) { nationNumeric = code; }
        public byte nationNumeric { get; private set; }
        public string ISO3166Alpha3() { return nationNumeric < Alpha3.Length ? Alpha3[nationNumeric] : ""; }
        public override string ToString() { return ISO3166Alpha3(); }
    }

    public class VuCompanyLocksRecord
    {
        public VuCompanyLocksRecord()
        {
            lockInTime = new TimeReal();
            lockOutTime = new TimeReal();
            companyName = new Name();
            companyAddress = new Name();
            companyCardNumber = new FullCardNumber();
        }
        internal VuCompanyLocksRecord(DDDReader r)
        {
            lockInTime = r.Time();
            lockOutTime = r.Time();
            companyName = r.Name();
            companyAddress = r.Name();
            companyCardNumber = new FullCardNumber(r);
        }
        public TimeReal lockInTime { get; private set; }
        public TimeReal lockOutTime { get; private set; }
        public Name companyName { get; private set; }
        public Name companyAddress { get; private set; }
        public FullCardNumber companyCardNumber { get; private set; }
    }

    /// <summary>
    /// Reads the big-endian fields of a file in order; reading past the end throws.
    /// </summary>
    internal class DDDReader
    {
        private readonly byte[] _data;
        internal DDDReader(byte[] data, int position = 0) { _data = data; Position = position; }
        internal int Position { get; set; }
        internal int Remaining { get { return _data.Length - Position; } }
        internal byte[] Bytes(int count)
        {
            if (count < 0 || count > Remaining) throw new FormatException("data ends at " + Position + ", " + count + " bytes wanted");
            var result = new byte[count];
            Array.Copy(_data, Position, result, 0, count);
            Position += count;
            return result;
        }
        internal int U8() { return Bytes(1)[0]; }
        internal int U16() { var b = Bytes(2); return (b[0] << 8) | b[1]; }
        internal int U24() { var b = Bytes(3); return (b[0] << 16) | (b[1] << 8) | b[2]; }
        internal uint U32() { var b = Bytes(4); return ((uint)b[0] << 24) | ((uint)b[1] << 16) | ((uint)b[2] << 8) | b[3]; }
        internal TimeReal Time() { return new TimeReal(U32()); }
        internal Name Name(int length = 36) { return new Name(Bytes(length)); }
        internal string Ia5(int length) { return Encoding.ASCII.GetString(Bytes(length)).Replace("\0", "").Trim(); }
    }
}
