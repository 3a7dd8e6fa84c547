/*
 * Data contract for an instance's state: index, state text, fatal error, a feature list and a
 * dictionary of ReaderState objects by key. SetGatewayState turns a GatewayStatus into lowercase
 * state text and reports whether it changed. The feature helpers keep the list free of duplicates
 * and create it on the first add.
 */
namespace mivevio.reader.api.Model
{
    using System.Collections.Generic;
    using System.Runtime.Serialization;

    [DataContract]
    public class InstanceState
    {
        [DataMember(Name = "index", EmitDefaultValue = false)]
        public string index { get; set; }

        [DataMember(Name = "state", EmitDefaultValue = false)]
        public string state { get; set; }

        /// <summary>
        /// Each listed status maps to its lowercase name, and any other value becomes
        /// "unknow_state_" followed by the enum name. Returns true only when state changed, so
        /// calling twice with Ready gives true and then false.
        /// </summary>
        public bool SetGatewayState(GatewayStatus gatewayStatus)
        {
            switch (gatewayStatus)
            {
                case GatewayStatus.Failed:
                    return SetStateIfNotTheSame("failed");
                case GatewayStatus.Restart:
                    return SetStateIfNotTheSame("restart");
                case GatewayStatus.Started:
                    return SetStateIfNotTheSame("started");
                case GatewayStatus.Ready:
                    return SetStateIfNotTheSame("ready");
                case GatewayStatus.Starting:
                    return SetStateIfNotTheSame("starting");
                case GatewayStatus.Stopped:
                    return SetStateIfNotTheSame("stopped");
                case GatewayStatus.Stopping:
                    return SetStateIfNotTheSame("stopping");
                default:
                    return SetStateIfNotTheSame("unknow_state_" + gatewayStatus.ToString());
            }
        }

        /// <summary>
        /// Ordinal string comparison. While state is null it differs from every string above, so
        /// the call returns true.
        /// </summary>
        private bool SetStateIfNotTheSame(string new_state)
        {
            if (state != new_state)
            {
                state = new_state;
                return true;
            }
            else return false;
        }

        [DataMember(Name = "fatalerror", EmitDefaultValue = false)]
        public string fatalerror { get; set; }

        public bool Checkfeature(string feature)
        {
            return features != null && features.Contains(feature);
        }
        /// <summary>
        /// Does nothing when the list is null or lacks the feature. A list emptied this way is
        /// kept, not set back to null.
        /// </summary>
        public void RemoveFeature(string feature)
        {
            if (features != null && features.Contains(feature))
            {
                features.Remove(feature);
            }
        }
        /// <summary>
        /// Duplicates are ignored, so adding "x" twice stores it once; the match is ordinal and
        /// case-sensitive.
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

        [DataMember(Name = "features", EmitDefaultValue = false)]
        public List<string> features { get; set; }

        /// <summary>
        /// Omitted when null or empty, via ShouldSerializereaders.
        /// </summary>
        [DataMember(Name = "readers", EmitDefaultValue = false)]
        public Dictionary<string, ReaderState> readers { get; set; }
        public bool ShouldSerializereaders()
        {
            return readers != null && readers.Count > 0;
        }
    }
}
