/*
 * Data contract describing one reader: identity strings, a card state, atr bytes and a feature
 * list. The atr bytes and feature list are written only when non-empty. The feature helpers keep
 * the list free of duplicates and create it on the first add.
 */
namespace mivevio.reader.api.Model
{
    using System.Collections.Generic;
    using System.Runtime.Serialization;

    [DataContract]
    public class ReaderState
    {
        public ReaderState()
        {}

        [DataMember(Name = "index", EmitDefaultValue = false)]
        public string index { get; set; }

        [DataMember(Name = "instance", EmitDefaultValue = false)]
        public string instance { get; set; }

        [DataMember(Name = "name", EmitDefaultValue = false)]
        public string name { get; set; }

        [DataMember(Name = "type", EmitDefaultValue = false)]
        public string type { get; set; }

        [DataMember(Name = "serial", EmitDefaultValue = false)]
        public string serial { get; set; }

        [DataMember(Name = "version", EmitDefaultValue = false)]
        public string version { get; set; }

        [DataMember(Name = "vendor", EmitDefaultValue = false)]
        public string vendor { get; set; }

        [DataMember(Name = "cardstate", EmitDefaultValue = false)]
        public string cardstate { get; set; }

        [DataMember(Name = "atr", EmitDefaultValue = false)]
        public byte[] atr { get; set; }
        /// <summary>
        /// True only for a non-empty array, so an empty atr is omitted just like a null one.
        /// </summary>
        public bool ShouldSerializeatr()
        {
            return atr != null && atr.Length > 0;
        }

        [DataMember(Name = "features", EmitDefaultValue = false)]
        public List<string> features { get; set; }
        public bool ShouldSerializefeatures()
        {
            return features != null && features.Count > 0;
        }

        /// <summary>
        /// Null-safe: a missing list reads as not containing the feature; the match is ordinal and
        /// case-sensitive.
        /// </summary>
        public bool Checkfeature(string feature)
        {
            return features != null && features.Contains(feature);
        }
        /// <summary>
        /// No effect when the list is null or lacks the feature. An emptied list is kept, but
        /// ShouldSerializefeatures then leaves it out.
        /// </summary>
        public void RemoveFeature(string feature)
        {
            if (features != null && features.Contains(feature))
            {
                features.Remove(feature);
            }
        }
        /// <summary>
        /// Creates the list on first use. A feature already present is not added again.
        /// </summary>
        public void AddFeature(string feature)
        {
            if (features == null)
            {
                features = new List<string>();
            }
            if (!features.Contains(feature))
            {
                features.Add(feature);
            }
        }
    }
}
