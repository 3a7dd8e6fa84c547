/*
 * Data contract for an event message: event name, reference, text data, raw bytes, two reply lists
 * and a nested list of further Event objects, so one event can carry a tree of others. The lists
 * and the byte array are written only when non-empty, through the ShouldSerialize methods.
 */
namespace mivevio.reader.api.Model
{
    using System.Collections.Generic;
    using System.Runtime.Serialization;

    [DataContract]
    public class Event
    {
        [DataMember(Name = "replies_channel", EmitDefaultValue = false)]
        public List<string> replies_channel { get; set; }
        public bool ShouldSerializereplies_channel()
        {
            return replies_channel != null && replies_channel.Count > 0;
        }

        [DataMember(Name = "replies_ref", EmitDefaultValue = false)]
        public List<string> replies_ref { get; set; }
        public bool ShouldSerializereplies_ref()
        {
            return replies_ref != null && replies_ref.Count > 0;
        }

        [DataMember(Name = "event", EmitDefaultValue = false)]
        public string @event { get; set; }

        [DataMember(Name = "reference", EmitDefaultValue = false)]
        public string reference { get; set; }

        [DataMember(Name = "data", EmitDefaultValue = false)]
        public string data { get; set; }

        [DataMember(Name = "srcdata", EmitDefaultValue = false)]
        public string srcdata { get; set; }

        [DataMember(Name = "base64data", EmitDefaultValue = false)]
        public byte[] base64data { get; set; }
        public bool ShouldSerializebase64data()
        {
            return base64data != null && base64data.Length > 0;
        }

        /// <summary>
        /// Nested events use this same contract recursively, so a child may itself hold events.
        /// </summary>
        [DataMember(Name = "events", EmitDefaultValue = false)]
        public List<Event> events { get; set; }
        public bool ShouldSerializeevents()
        {
            return events != null && events.Count > 0;
        }
    }
}
