/*
 * Describes a client application instance, its readers and its settings for serialization, and is
 * built from the older Commands.ClientReport through From. The feature list is a small set of
 * strings managed by AddFeature, RemoveFeature and Checkfeature, and GetCompanyCardReader searches
 * the reader list for a present company card.
 */
using System;
using System.Collections.Generic;
using System.Linq;

namespace FenveNor.Tacho.NCommands
{
    public class ClientReport
    {
        public ClientReport() { }
        public string AppName { set; get; }
        public string AppVersion { set; get; }
        public string MachineName { set; get; }
        public DateTime AppStartTime { set; get; }
        public DateTime AppBuildDate { set; get; }
        public string UserDomainName { get; set; }
        public string OS { get; set; }
        public string Language { get; set; }
        public List<ReaderStateRow> Readers { set; get; }
        public ClientSettings ClientSettings { set; get; }
        /// <summary>
        /// Both a null and an empty reader list are left out of serialized output.
        /// </summary>
        public bool ShouldSerializeReaders()
        {
            if (Readers != null && Readers.Count > 0) return true;
            return false;
        }
        public List<string> features { set; get; }
        public bool ShouldSerializefeatures()
        {
            if (features != null && features.Count > 0) return true;
            return false;
        }
        public bool Checkfeature(string feature)
        {
            if (features == null) return false;
            return features.Contains(feature);
        }

        public void RemoveFeature(string feature)
        {
            if (features == null) return;
            if (features.Contains(feature)) features.Remove(feature);
             
        }
        /// <summary>
        /// Creates the list on first use and ignores duplicates, so each feature appears at most
        /// once as long as the list is changed only through these methods.
        /// </summary>
        public void AddFeature(string feature)
        {
            if (features == null) features = new List<string>();
            if (!features.Contains(feature)) features.Add(feature);

        }
        /// <summary>
        /// Returns the first present reader whose type is CompanyCard. With no match, or with no
        /// list, it returns a new empty row whose IsPresent is false rather than null, so callers
        /// can test IsPresent directly.
        /// </summary>
        public ReaderStateRow GetCompanyCardReader()
        {
            if (Readers != null)
            {
                foreach (ReaderStateRow item in Readers)
                { if (item.IsPresent && item.Type == Commands.EquipmentType.CompanyCard) return item; }
            }
            return new ReaderStateRow();
        }
        /// <summary>
        /// Copies only the app name, version and machine name; UserDomainName, OS, Language and
        /// features stay null. Readers are converted only when the old reader list has entries, and
        /// reading data.ReaderState.Readers requires ReaderState to be non-null. ClientSettings is
        /// always assigned.
        /// </summary>
        public static ClientReport From(FenveNor.Tacho.Commands.ClientReport data)
        {
            ClientReport result = new ClientReport()
            {
                AppName = DataHelper.GetSetStringValue(data.AppName),
                AppVersion = DataHelper.GetSetStringValue(data.AppVersion),
                MachineName = DataHelper.GetSetStringValue(data.MachineName)

            };
            if (DataHelper.CheckSholdSerializeDateTime(data.AppStartTime)) result.AppStartTime = data.AppStartTime;
            if (DataHelper.CheckSholdSerializeDateTime(data.AppBuildDate)) result.AppBuildDate = data.AppBuildDate;
            if (data.ReaderState.Readers != null && data.ReaderState.Readers.Count > 0) result.Readers = data.ReaderState.ToNew();
            result.ClientSettings = ClientSettings.From(data.ClientSettings);
            return result;
        }
        public bool ShouldSerializeAppStartTime() { return DataHelper.CheckSholdSerializeDateTime(AppStartTime); }
        public bool ShouldSerializeAppBuildDate() { return DataHelper.CheckSholdSerializeDateTime(AppBuildDate); }
    }
}
