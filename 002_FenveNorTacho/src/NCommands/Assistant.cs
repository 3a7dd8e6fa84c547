/*
 * Holds a driver assistant record in the newer model and converts it to and from the older
 * Commands.Assistant type. Strings pass through DataHelper.GetSetStringValue when read from the
 * old type and through GetSetStringValue2 when written back. Each date is copied only when
 * DataHelper.CheckSholdSerializeDateTime accepts it, so a rejected date stays at DateTime.MinValue
 * on both sides. The ShouldSerialize methods use the same check, so a date that would not be
 * converted is also not serialized. The features list exists only on this side and is not carried
 * into the old type.
 */
using System;
using System.Collections.Generic;
using System.Linq;

namespace FenveNor.Tacho.NCommands
{
    public class Assistant
    {
       public Assistant() { }
        //All common fields
        public uint Id { get; set; }
        public string Name { get; set; }
        public string Number { get; set; }
        public string DriverLicense { get; set; }
        public string DriverLicenseTag { get; set; }
        public DateTime DriverLicenseTagLastRead { get; set; }
        /// <summary>
        /// The name is ShouldSerialize plus the exact property name, which is the pattern
        /// XmlSerializer and Json.NET look for; when it returns false the property is left out of
        /// the output. The same holds for the methods below, so their suffixes must keep matching
        /// the property names letter for letter, including the lowercase cardExpiryDate.
        /// </summary>
        public bool ShouldSerializeDriverLicenseTagLastRead() { return DataHelper.CheckSholdSerializeDateTime(DriverLicenseTagLastRead); }
        
        
        public string Pos { get; set; }
        public DateTime LastRead { get; set; }
        public DateTime NextRead { get; set; }
        public DateTime Birthday { get; set; }
        public DateTime Since { get; set; }
        public DateTime cardExpiryDate { get; set; }


        public bool ShouldSerializeNextRead() { return DataHelper.CheckSholdSerializeDateTime(NextRead); }
        public bool ShouldSerializeLastRead() { return DataHelper.CheckSholdSerializeDateTime(LastRead); }
        public bool ShouldSerializeBirthday() { return DataHelper.CheckSholdSerializeDateTime(Birthday); }
        public bool ShouldSerializeSince() { return DataHelper.CheckSholdSerializeDateTime(Since); }
        public bool ShouldSerializecardExpiryDate() { return DataHelper.CheckSholdSerializeDateTime(cardExpiryDate); }

        /// <summary>
        /// Returns false rather than throwing when features was never assigned; otherwise it is a
        /// case-sensitive exact match against the list entries.
        /// </summary>
        public bool Checkfeature(string feature) {
            if (features == null) return false;
            return features.Contains(feature);
        }
        public List<string> features { set; get; }
        /// <summary>
        /// An empty list is treated like null. From always assigns an empty list, so its result
        /// serializes without a features element.
        /// </summary>
        public bool ShouldSerializefeatures()
        {
            if (features != null && features.Count > 0) return true;
            return false;
        }
        /// <summary>
        /// Builds the old type with every date set to DateTime.MinValue first, then overwrites only
        /// the dates the helper accepts. Salut and DriverLicenseTagInterval have no counterpart
        /// here, so they are set to None and 0, and Id is copied as is.
        /// </summary>
        public FenveNor.Tacho.Commands.Assistant ToOld()
        {
            FenveNor.Tacho.Commands.Assistant result = new FenveNor.Tacho.Commands.Assistant()
            {
                Id = Id,
                Name = DataHelper.GetSetStringValue2(Name),
                Number = DataHelper.GetSetStringValue2(Number),
                DriverLicense = DataHelper.GetSetStringValue2(DriverLicense),
                DriverLicenseTag = DataHelper.GetSetStringValue2(DriverLicenseTag),
                Pos = DataHelper.GetSetStringValue2(Pos),
                LastRead = DateTime.MinValue,
                NextRead = DateTime.MinValue,
                DriverLicenseTagLastRead = DateTime.MinValue,
                Birthday = DateTime.MinValue,
                Since = DateTime.MinValue,
                cardExpiryDate = DateTime.MinValue,
                Salut = Commands.Salut.None,
                DriverLicenseTagInterval = 0,
            };
            if (DataHelper.CheckSholdSerializeDateTime(DriverLicenseTagLastRead)) result.DriverLicenseTagLastRead = DriverLicenseTagLastRead;
            if (DataHelper.CheckSholdSerializeDateTime(LastRead)) result.LastRead = LastRead;
            if (DataHelper.CheckSholdSerializeDateTime(NextRead)) result.NextRead = NextRead;
            if (DataHelper.CheckSholdSerializeDateTime(Birthday)) result.Birthday = Birthday;
            if (DataHelper.CheckSholdSerializeDateTime(Since)) result.Since = Since;
            if (DataHelper.CheckSholdSerializeDateTime(cardExpiryDate)) result.cardExpiryDate = cardExpiryDate;

            return result;
        }
        /// <summary>
        /// Reverse of ToOld. Dates that fail the check stay at default(DateTime), which equals
        /// DateTime.MinValue, so ToOld after From gives back the same dates. Salut and
        /// DriverLicenseTagInterval of the old object are dropped.
        /// </summary>
        public static Assistant From(FenveNor.Tacho.Commands.Assistant data)
        {
            Assistant result = new Assistant()
            {
                Id = data.Id,
                Name = DataHelper.GetSetStringValue(data.Name),
                Number = DataHelper.GetSetStringValue(data.Number),
                DriverLicense = DataHelper.GetSetStringValue(data.DriverLicense),
                DriverLicenseTag = DataHelper.GetSetStringValue(data.DriverLicenseTag),
                Pos = DataHelper.GetSetStringValue(data.Pos),
            };
            if (DataHelper.CheckSholdSerializeDateTime(data.DriverLicenseTagLastRead)) result.DriverLicenseTagLastRead = data.DriverLicenseTagLastRead;
            if (DataHelper.CheckSholdSerializeDateTime(data.LastRead)) result.LastRead = data.LastRead;
            if (DataHelper.CheckSholdSerializeDateTime(data.NextRead)) result.NextRead = data.NextRead;
            if (DataHelper.CheckSholdSerializeDateTime(data.Birthday)) result.Birthday = data.Birthday;
            if (DataHelper.CheckSholdSerializeDateTime(data.Since)) result.Since = data.Since;
            if (DataHelper.CheckSholdSerializeDateTime(data.cardExpiryDate)) result.cardExpiryDate = data.cardExpiryDate;

            // Always an empty list rather than null, so callers can add to it directly.
            result.features = new List<string>();
            
            return result;
        }
    }
}
