/*
 * Serializable models for client settings, readers, reader state rows and command
 * acknowledgements, each with a static From that converts the matching type from the older
 * Commands namespace. Strings pass through DataHelper.GetSetStringValue, and optional members are
 * paired with ShouldSerialize methods that hide null or empty values. ClientSettings.From calls
 * ClientReader.From for each reader, ReaderStateRow.From calls EquipmentInfo.From, and
 * CommandState turns acknowledgement codes into the text states finish and error.
 */
using System;
using System.Collections.Generic;
using System.Linq;

namespace FenveNor.Tacho.NCommands
{
    public class ClientSettings
    {
        public List<ClientReader> Readers { set; get; }
        /// <summary>
        /// A null list and an empty list are both left out of serialized output, so a settings
        /// object with no readers serializes the same either way.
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

        /// <summary>
        /// List.Remove drops only the first match. AddFeature never adds a duplicate, so that match
        /// is the only copy unless the list was assigned from outside.
        /// </summary>
        public void RemoveFeature(string feature)
        {
            if (features == null) return;
            if (features.Contains(feature)) features.Remove(feature);

        }
        public void AddFeature(string feature)
        {
            if (features == null) features = new List<string>();
            if (!features.Contains(feature)) features.Add(feature);

        }

        public ClientSettings()
        {

        }
        /// <summary>
        /// Readers are converted one by one in their original order, and the old on/off flag word
        /// becomes feature strings.
        /// </summary>
        public static ClientSettings From(Commands.ClientSettings data)
        {
            ClientSettings result = new ClientSettings();
            if (data.Readers != null && data.Readers.Count > 0)
            {
                result.Readers = new List<ClientReader>();
                foreach (Commands.ClientReader item in data.Readers) { result.Readers.Add(ClientReader.From(item)); }
            }
            // A fresh list is made even when no flag is set; ShouldSerializefeatures then hides
            // the empty list.
            result.features = new List<string>();

            // Each test requires all bits of the flag, the same rule FlagHelper.IsSet uses. The
            // checks run in a fixed order, so with SMTPSettings and ServiceControler set and the
            // others clear the list becomes smtp, then remote. Flags other than these four are
            // ignored.
            if ((data.OnOffSettings & Commands.ClientSettingsFlags.DeleteFilesFromDigidown) == Commands.ClientSettingsFlags.DeleteFilesFromDigidown) result.features.Add("digidown.files.remove");
            if ((data.OnOffSettings & Commands.ClientSettingsFlags.ArchivFilesFromDigiDown) == Commands.ClientSettingsFlags.ArchivFilesFromDigiDown) result.features.Add("digidown.files.archiv");
            if ((data.OnOffSettings & Commands.ClientSettingsFlags.SMTPSettings) == Commands.ClientSettingsFlags.SMTPSettings) result.features.Add("smtp");
            if ((data.OnOffSettings & Commands.ClientSettingsFlags.ServiceControler) == Commands.ClientSettingsFlags.ServiceControler) result.features.Add("remote");

            return result;
        }
    }
    /// <summary>
    /// Describes one configured reader. From fills the identity fields, while Endpoint, Instance
    /// and features are not set by it and stay null.
    /// </summary>
    public class ClientReader
    {
        public ClientReader() { }
        public bool Contactless { set; get; }
        public string Name { set; get; }
        public string Type { set; get; }
        public string Serial { set; get; }
        public string Version { set; get; }
        public string Vendor { set; get; }
        public string Endpoint { set; get; }
        public string Instance { set; get; }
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
        public void AddFeature(string feature)
        {
            if (features == null) features = new List<string>();
            if (!features.Contains(feature)) features.Add(feature);

        }
        public static ClientReader From(Commands.ClientReader data)
        {
            ClientReader result = new ClientReader()
            {
                Contactless = data.Contactless,
                Name = DataHelper.GetSetStringValue(data.Name),
                Type = DataHelper.GetSetStringValue(data.Type),
                Serial = DataHelper.GetSetStringValue(data.Serial),
                Version = DataHelper.GetSetStringValue(data.Version),
                Vendor = DataHelper.GetSetStringValue(data.Vendor)
            };
            return result;
        }
    }
    /// <summary>
    /// Name and number of a piece of equipment. The date members are plain strings, and From does
    /// not fill them.
    /// </summary>
    public class EquipmentInfo
    {
        public EquipmentInfo() { }
        public string Name { set; get; }
        public string Number { set; get; }
        public string ExpiryDate {set;get;}
        public string ValidityBegin { set; get; }
        public string IssueDate { set; get; }

        /// <summary>
        /// Returns null rather than an empty object when the old record has neither a name nor a
        /// number, so ReaderStateRow.Info can be null and callers must check for it.
        /// </summary>
        public static EquipmentInfo From(Commands.EquipmentInfo data)
        {
            if (String.IsNullOrEmpty(data.Name) && String.IsNullOrEmpty(data.Number)) return null;
            EquipmentInfo result = new EquipmentInfo()
            {
                Name = DataHelper.GetSetStringValue(data.Name),
                Number = DataHelper.GetSetStringValue(data.Number)
            };

               return result;
        }

        /// <summary>
        /// This method is not tied to a property. ReaderStateRow.ShouldSerializeInfo calls it to
        /// drop an Info that holds neither a name nor a number, using the same test as From.
        /// </summary>
        public bool ShouldSerialize()
        {
            if (String.IsNullOrEmpty(Name) && String.IsNullOrEmpty(Number)) return false;
            return true;
        }
    }
    /// <summary>
    /// State of one reader slot. From fills only Type, IsPresent, CurrentReading and Info; the
    /// other members stay null unless a caller sets them.
    /// </summary>
    public class ReaderStateRow
    {
        public ReaderStateRow() { }
        public Commands.EquipmentType Type { set; get; }
        public string generation {set;get;}
        public EquipmentInfo Info { get; set; }
        public bool ShouldSerializeInfo()
        {
            if (Info == null) return false;
            return Info.ShouldSerialize();
        }

        public bool IsPresent { get; set; }
        public bool CurrentReading { get; set; }
        public byte [] atr {set;get;}
        /// <summary>
        /// A null or zero-length atr array is left out of serialized output.
        /// </summary>
        public bool ShouldSerializeatr() { if (atr == null||atr.Length==0) return false;return true; }
        public string cardstate {set;get;}
        /// <summary>
        /// Формат: VID|VIN|type|serial|name
        /// или USB\VID_04E6&PID_5F05\3D6032043234 - для некоторых ридеров
        /// 
        /// </summary>
        public string Endpoint {set;get;}
        public string Name {set;get;}
        public string hash {set;get;}

        
        /// <summary>
        /// Info may come back null from EquipmentInfo.From, and ShouldSerializeInfo handles that
        /// case.
        /// </summary>
        public static  ReaderStateRow From(Commands.ReaderStateRow data) { return new ReaderStateRow() { Type = data.Type,
            IsPresent = data.IsPresent, CurrentReading = data.CurrentReading,
            Info = NCommands.EquipmentInfo.From(data.Info) }; }
    }
    /// <summary>
    /// Acknowledgement of a command in text form: state is finish or error, and error names the
    /// kind of failure when it is known.
    /// </summary>
    public class CommandState
    {
        public CommandState() { }
        public string reference {set;get;}
        public string command {set;get;}
        public string commandtype { set;get;}
        public string identifier { set; get; }
        public string state {set;get;}
        public string error {set;get;}
        public string warning {set;get;}
        public string message {set;get;}
        public string details {set;get;}

        public uint itemid { set; get; }

        /// <summary>
        /// Acknowledgement keyed by a numeric id, which goes to itemid. Concatenating with an empty
        /// string turns the Command enum into its name, or into its number if the value has no
        /// name.
        /// </summary>
        public static CommandState From(Commands.CommandIdAcknowledgment data) {

            CommandState result = new CommandState()
            {
                command = "" +data.Command,
                itemid = data.Id,
                message=DataHelper.GetSetStringValue(data.Message)
            };
            // Ok maps to finish and every other code maps to error. Only ServiceError and
            // AuthorizationError get an error kind (service or authorization); any other failure
            // code leaves error null, so callers should test state rather than error.
            if (data.State == Commands.AcknowledgmentCode.Ok) result.state="finish";
            else
            {
                result.state = "error";
                if (data.State == Commands.AcknowledgmentCode.ServiceError) result.error = "service";
                if (data.State == Commands.AcknowledgmentCode.AuthorizationError) result.error = "authorization";
            }
            return result; }
        /// <summary>
        /// Same mapping as the id overload, but this acknowledgement carries a reference string
        /// instead of an id, so reference is set and itemid stays 0.
        /// </summary>
        public static CommandState From(Commands.CommandRefAcknowledgment data) {
            CommandState result = new CommandState()
            {
                command = "" + data.Command,
                message = DataHelper.GetSetStringValue(data.Message),
                reference=DataHelper.GetSetStringValue(data.Ref)
            };
            if (data.State == Commands.AcknowledgmentCode.Ok) result.state = "finish";
            else
            {
                result.state = "error";
                if (data.State == Commands.AcknowledgmentCode.ServiceError) result.error = "service";
                if (data.State == Commands.AcknowledgmentCode.AuthorizationError) result.error = "authorization";
            }

            return result;
        }
        /// <summary>
        /// Same mapping for acknowledgements that carry neither an id nor a reference; both
        /// reference and itemid keep their defaults.
        /// </summary>
        public static CommandState From(Commands.CommandAcknowledgment data)
        {

            CommandState result = new CommandState()
            {
                command = "" + data.Command,
                message = DataHelper.GetSetStringValue(data.Message)
            };
            if (data.State == Commands.AcknowledgmentCode.Ok) result.state = "finish";
            else
            {
                result.state = "error";
                if (data.State == Commands.AcknowledgmentCode.ServiceError) result.error = "service";
                if (data.State == Commands.AcknowledgmentCode.AuthorizationError) result.error = "authorization";
            }

            return result;
        }

    }
}
