/*
 * Turns a reader state event from the inter-process JSON data into a flat set of properties for
 * the user interface. FromEvent copies the reader's identity and presence straight across. It then
 * fills each optional text field, using an empty string when the source is null or empty, so
 * display code can skip null checks. Card details come from Info, and the ATR from atr, only when
 * the event's ShouldSerialize checks pass.
 */
using static PelnoNex.Service.InterCom.InterStructcs.JsonData;
using System;
using FenveNor.Tacho.Commands;
using PelnoNex;
using ReaderStateEvent = PelnoNex.Service.InterCom.InterStructcs.JsonData.ReaderStateEvent;

namespace PelnoNex.UI
{
    /// <summary>
    /// Plain property bag, filled only by FromEvent in this type.
    /// </summary>
    public class VisibleReaderState
    {
        public string ReaderKey { get; set; }
        public bool Contactless { get; set; }
        public string Name { get; set; }
        public string Serial { get; set; }
        public string Type { get; set; }
        public string Vendor { get; set; }
        public string Version { get; set; }




        public bool CurrentReading { get; set; }
        public string InfoName { get; set; }
        public string InfoNumber { get; set; }
        public bool IsPresent { get; set; }
        public string EquipmentType { get; set; }
        public string CurrentAtr { get; set; }
        public string InfoProfil { get; set; }
        public string Generation { get; set; }

        public string ExpiryDate { get; set; }

        public string ValidityBegin { get; set; }

        public string IssueDate { get; set; }

        public string Endpoint { get; set; }

        public string Instance { get; set; }
        public string Cardstate { get; set; }

        /// <summary>
        /// Reads Event.reader and Event.readerstate without checks, so both must be set or this
        /// throws.
        /// </summary>
        internal static VisibleReaderState FromEvent(ReaderStateEvent Event)
        {
            VisibleReaderState vrs = new VisibleReaderState()
            {
                ReaderKey = Event.readerkey,
                Contactless = Event.reader.Contactless,
                Name = Event.reader.Name,
                Serial = Event.reader.Serial,
                Type = Event.reader.Type,
                Vendor = Event.reader.Vendor,
                Version = Event.reader.Version,
                CurrentReading = Event.readerstate.CurrentReading,

                IsPresent = Event.readerstate.IsPresent
            };


            EquipmentType type = Event.readerstate.Type;
            vrs.EquipmentType = type.ToString() ?? "";
            vrs.Generation = Event.readerstate.generation ?? "";
            // The same pattern is used in the lines below: null and empty source strings both
            // become "".
            vrs.InfoProfil = (!string.IsNullOrEmpty(Event.profilename)) ? Event.profilename : "";
            vrs.Endpoint = (!string.IsNullOrEmpty(Event.reader.Endpoint)) ? Event.reader.Endpoint : "";
            vrs.Instance = (!string.IsNullOrEmpty(Event.reader.Instance)) ? Event.reader.Instance : "";

            // ShouldSerializeInfo is tested first so that Info is read only when the event marks
            // it as present. The same guard repeats for each Info field below.
            vrs.InfoName = (Event.readerstate.ShouldSerializeInfo() && !string.IsNullOrEmpty(Event.readerstate.Info.Name)) ? Event.readerstate.Info.Name : "";
            vrs.InfoNumber = (Event.readerstate.ShouldSerializeInfo() && !string.IsNullOrEmpty(Event.readerstate.Info.Number)) ? Event.readerstate.Info.Number : "";
            // BitConverter gives dashed hex such as "0A-FF", and removing the dashes yields
            // "0AFF".
            vrs.CurrentAtr = Event.readerstate.ShouldSerializeatr() ? BitConverter.ToString(Event.readerstate.atr).Replace("-", "") : "";
            vrs.Cardstate = (!string.IsNullOrEmpty(Event.readerstate.cardstate)) ? Event.readerstate.cardstate : "";
            vrs.ExpiryDate = (Event.readerstate.ShouldSerializeInfo() && !string.IsNullOrEmpty(Event.readerstate.Info.ExpiryDate)) ? Event.readerstate.Info.ExpiryDate : "";
            vrs.ValidityBegin = (Event.readerstate.ShouldSerializeInfo() && !string.IsNullOrEmpty(Event.readerstate.Info.ValidityBegin)) ? Event.readerstate.Info.ValidityBegin : "";
            vrs.IssueDate = (Event.readerstate.ShouldSerializeInfo() && !string.IsNullOrEmpty(Event.readerstate.Info.IssueDate)) ? Event.readerstate.Info.IssueDate : "";
           

            return vrs;
        }
    }




}
