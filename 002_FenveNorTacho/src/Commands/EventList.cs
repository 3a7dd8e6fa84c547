/*
 * Serializable event containers: EventList wraps a list of Event, and each Event holds
 * identifiers, reply routes, raw payload and nested child events, so one Event can carry a tree of
 * others. The ShouldSerialize methods follow the naming convention that XmlSerializer and Json.NET
 * use to skip a property. Here they leave out null or empty lists, an empty byte array and an
 * unset time.
 */
using System;
using System.Collections.Generic;
using System.Runtime.CompilerServices;

namespace FenveNor.Tacho.Commands
{
    [Serializable]
    public class EventList
    {
        public EventList()
        {

        }
        public List<Event> data { get; set; }
        public Boolean ShouldSerializedata()
        {
            return this.data != null && this.data.Count > 0;
        }
    }
    [Serializable]
    public class Event
    {
        public Event()
        {

        }
        /// <summary>
        /// The @ prefix lets the C# keyword serve as the property name, so serializers see it as
        /// "event".
        /// </summary>
        public String @event { get; set; }
        public List<String> replies_channel { get; set; }
        public List<String> replies_ref { get; set; }
        public DateTime time { get; set; }
        public Boolean ShouldSerializetime()
        {
            // DateTime.MinValue, the value of a time never assigned, counts as unset and is
            // omitted.
            return this.time > DateTime.MinValue;
        }
        public UInt32 consumerid { get; set; }
        public UInt32 itemid { get; set; }
        public UInt32 iitemid { get; set; }
        public int itemtype { get; set; }
        #region Vehicle Events
        public String senderip { get; set; }
        public String data { get; set; }
        public String srcdata { get; set; }
        public byte[] base64data { get; set; }
        public Boolean ShouldSerializebase64data()
        {
            return this.base64data != null && this.base64data.Length > 0;
        }
        /// <summary>
        /// Child events use the same type, so nesting can go to any depth.
        /// </summary>
        public List<Event> events { get; set; }
        public Boolean ShouldSerializeevents()
        {
            return this.events != null && this.events.Count > 0;
        }
        #endregion

        public Boolean ShouldSerializereplies_channel()
        {
            return this.replies_channel != null && this.replies_channel.Count > 0;
        }
        public Boolean ShouldSerializereplies_ref()
        {
            return this.replies_ref != null && this.replies_ref.Count > 0;
        }
    }
}
