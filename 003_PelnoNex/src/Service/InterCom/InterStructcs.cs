/*
 * Defines the messages of an internal binary interface and turns them into JSON-shaped objects.
 * Each binary struct has a constructor that reads its fields from a byte array at a Pointer passed
 * by ref, so nested parts continue where the previous field ended. Each also has a GetSendData
 * that writes the same fields in the same order, so the two must change together. ToNew,
 * ToNewInter and From map these structs onto the JsonData classes or the NCommands types, turning
 * codes into words such as "finish" or "error". Parts that run to the end of the buffer, such as
 * log text, chat file content and item lists, have to come last.
 */
using FenveNor.Tacho.Commands;
using System;
using System.Collections.Generic;
using System.Data;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Security.Cryptography;
using System.ServiceProcess;
using System.Text;
using System.Windows.Forms;

namespace PelnoNex.Service.InterCom
{
    /// <summary>
    /// Serves only as the outer class that groups the wire structs, their enums and the JSON-shaped
    /// classes; it holds no state of its own.
    /// </summary>
    public class InterStructcs
    {
        /// <summary>
        /// The nested classes are plain property bags for JSON. Their ShouldSerializeX methods
        /// follow the Newtonsoft.Json convention: a public bool method named ShouldSerialize plus
        /// the property name decides, per instance, whether that property is written.
        /// </summary>
        public class JsonData // namespace for all interaction classes for the interal tachointerface
        {
            /// <summary>
            /// Holds the small rules that the conversion methods below share for dates and strings.
            /// </summary>
            internal class DataHelper
            {
                /// <summary>
                /// Treats DateTime.MinValue as "not set" and returns false for it. A
                /// ShouldSerialize method that uses this therefore drops a date that was never
                /// assigned, because a DateTime property starts at MinValue.
                /// </summary>
                internal static bool CheckSholdSerializeDateTime(DateTime Field)
                {
                    return Field != DateTime.MinValue;
                }

                /// <summary>
                /// Normalises strings for the JSON objects: null and empty both come back as null,
                /// and anything else is returned unchanged, including whitespace-only text such as
                /// a single space.
                /// </summary>
                internal static string GetSetStringValue(string v)
                {
                    if (string.IsNullOrEmpty(v) == true)
                    {
                        return null;
                    }
                    return v;
                }
            }
            /// <summary>
            /// The dictionary is written only when it exists and holds at least one entry; a null
            /// or empty dictionary leaves the property out of the JSON entirely.
            /// </summary>
            public class SWarnings
            {
                public Dictionary<string, string> Warnings { get; set; }

                public bool ShouldSerializeWarnings()
                {
                    return Warnings != null && Warnings.Count > 0;
                }
            }
            /// <summary>
            /// Only the byte array has a serialization rule: data is written when it holds at least
            /// one byte. The string properties have no ShouldSerialize method, so whether they
            /// appear depends on the serializer settings in use.
            /// </summary>
            public class ProfileEvent
            {
                public ProfileEvent() { }
                public string type { get; set; }
                public string profile { get; set; }
                public string name { get; set; }
                public string loginname { get; set; }
                public string loginmail { get; set; }
                public string state { get; set; }

                public string ccreader { get; set; }
                public string ccreadername { get; set; }
                public string ccreadersn { get; set; }
                public string ccreaderep { get; set; }

                public string ccgen { get; set; }
                public string ccname { get; set; }
                public string ccno { get; set; }
                public string ccexp { get; set; }
                public string ccissu { get; set; }
                public string ccvaldate { get; set; }

                public string vehname { get; set; }
                public string vehid { get; set; }

                public string sdata { get; set; }
                public byte[] data { get; set; }

                public bool ShouldSerializedata()
                {
                    return data != null && data.Length > 0;
                }
            }
            /// <summary>
            /// Filled by ConfigItem.ToNewInter from one binary config entry. type holds a
            /// lower-case word chosen from ConfigDataType, index holds the entry's index string and
            /// data its raw bytes, and data is omitted from the JSON when empty.
            /// </summary>
            public class MivevioConfig
            {
                public MivevioConfig() { }
                public string type { get; set; }
                public string index { get; set; }
                public string sdata { get; set; }
                public byte[] data { get; set; }
                public bool ShouldSerializedata()
                {
                    return data != null && data.Length > 0;
                }
            }
            /// <summary>
            /// Built by ReaderFindereEvent.ToNewInter. For type "list" the readers list is filled,
            /// and for "add" or "remove" the single reader; the list is left out of the output when
            /// it is null or empty.
            /// </summary>
            public class ReaderFinderEvent
            {
                public ReaderFinderEvent() { }
                public string type { get; set; }
                public List<ExtReaderList> readers { get; set; }
                public ExtReaderList reader { get; set; }
                public bool ShouldSerializereaders() { return readers != null && readers.Count > 0; }
            }
            /// <summary>
            /// String-based counterpart of the binary LogMessage struct. Level holds the enum name
            /// as text rather than a number, and there is no Flags field, because From leaves
            /// absent fields null instead.
            /// </summary>
            public class LogMessage
            {
                public LogMessage() { }
                public string iUniqueMessageIdentify { get; set; }
                public string Level { get; set; }

                public DateTime Date { get; set; }
                public string Function { get; set; }
                public uint Line { get; set; }

                public string ProfilPID { get; set; }
                public string ProfilName { get; set; }
                public string Ident { get; set; }
                public string Message { get; set; }

                /// <summary>
                /// A Date still at DateTime.MinValue is omitted from the JSON.
                /// </summary>
                public bool ShouldSerializeDate() { return DataHelper.CheckSholdSerializeDateTime(Date); }

                /// <summary>
                /// Builds a new instance field by field, passing every string through
                /// GetSetStringValue so that empty text becomes null. iUniqueMessageIdentify is not
                /// copied, so the clone starts without a cached identifier and
                /// BuildiUniqueMessageIdentify computes it again from the same fields.
                /// </summary>
                static public LogMessage Clone(LogMessage data)
                {
                    return new LogMessage()
                    {
                        Function = DataHelper.GetSetStringValue(data.Function),
                        Date = data.Date,
                        ProfilPID = DataHelper.GetSetStringValue(data.ProfilPID),
                        ProfilName = DataHelper.GetSetStringValue(data.ProfilName),
                        Ident = DataHelper.GetSetStringValue(data.Ident),
                        Message = DataHelper.GetSetStringValue(data.Message),
                        Level = DataHelper.GetSetStringValue(data.Level),
                        Line = data.Line,
                    };
                }

                /// <summary>
                /// Converts the binary struct into this JSON form. Strings are normalised so that
                /// empty becomes null, and Level is turned into its enum name, e.g.
                /// LogMessageLevel.Warn becomes "Warn". The struct's Flags and cached identifier
                /// are not carried over; a field whose flag was unset holds "" in the struct and
                /// therefore ends up null here.
                /// </summary>
                static public LogMessage From(InterStructcs.LogMessage data)
                {
                    LogMessage outm = new LogMessage()
                    {
                        Function = DataHelper.GetSetStringValue(data.Function),
                        Date = data.Date,
                        ProfilPID = DataHelper.GetSetStringValue(data.ProfilPID),
                        ProfilName = DataHelper.GetSetStringValue(data.ProfilName),
                        Ident = DataHelper.GetSetStringValue(data.Ident),
                        Message = DataHelper.GetSetStringValue(data.Message),
                    };

                    var _tlevel = data.Level; outm.Level = _tlevel.ToString() ?? "";
                    outm.Line = data.Line;
                    return outm;
                }

                /// <summary>
                /// Returns the cached identifier when there is one. Otherwise it hashes Level,
                /// Date, ProfilPID, Function, Line, Ident and Message joined by "-" and stores the
                /// result. ProfilName is not part of the hashed text, so two messages that differ
                /// only there get the same identifier. Date goes through DateTime.ToString, so the
                /// hashed text follows the current culture's date format.
                /// </summary>
                internal string BuildiUniqueMessageIdentify()
                {
                    if (string.IsNullOrWhiteSpace(this.iUniqueMessageIdentify) == false)
                    {
                        return this.iUniqueMessageIdentify;
                    }
                    this.iUniqueMessageIdentify = this.GetSHAFromString(this.Level + "-" + this.Date.ToString() + "-" + this.ProfilPID + "-" + this.Function + "-" + this.Line.ToString() + "-" + this.Ident + "-" + this.Message);
                    return this.iUniqueMessageIdentify;
                }
                /// <summary>
                /// Encodes the text with Encoding.Default, hashes it with SHA-1 and returns the
                /// 20-byte digest as 40 upper-case hex digits. BitConverter.ToString yields dashed
                /// pairs such as "0A-1B-…", and removing the dashes joins them into one string.
                /// </summary>
                internal string GetSHAFromString(string buf)
                {
                    byte[] data = Encoding.Default.GetBytes(buf);
                    SHA1CryptoServiceProvider sha1 = new SHA1CryptoServiceProvider();
                    byte[] result = sha1.ComputeHash(data);
                    return BitConverter.ToString(result).Replace("-", "");
                }
            }
            /// <summary>
            /// Adds a JSON file round trip to the NCommands upload event. Both directions use
            /// Internal.MinimizedJsonSettings, so a file written by SerializeFile is read back with
            /// the same settings.
            /// </summary>
            public class UploadDataEvent : FenveNor.Tacho.NCommands.UploadDataEvent
            {
                /// <summary>
                /// Reads the whole file as text and deserializes it to this type. OK is set to
                /// false first and becomes true only when a non-null object comes back. On any
                /// exception the error is logged and a fresh empty instance is returned. Callers
                /// must therefore check OK rather than the return value, which is never null.
                /// </summary>
                public static UploadDataEvent FileDeSerialize(string file, ref Boolean OK)
                {
                    OK = false;
                    UploadDataEvent hit = new UploadDataEvent();
                    try
                    {
                        string jsonstring = System.IO.File.ReadAllText(file);
                        if (jsonstring != null)
                        {
                            Object obj = Newtonsoft.Json.JsonConvert.DeserializeObject(jsonstring, typeof(UploadDataEvent), Internal.MinimizedJsonSettings);
                            if (obj != null)
                            {
                                hit = (UploadDataEvent)obj;
                                OK = true;
                            }
                        }
                    }
                    catch (Exception ex)
                    {
                        Internal.LogErrorMessage("SerializeFile " + file + " faild", ex, true);
                        OK = false;
                    }
                    return hit;
                }

                /// <summary>
                /// Writes this event as JSON, replacing any existing file. Returns true on success;
                /// any exception is logged through Internal.LogErrorMessage and reported as false
                /// instead of being thrown.
                /// </summary>
                public Boolean SerializeFile(string file)
                {
                    try
                    {
                        System.IO.File.WriteAllText(file, Newtonsoft.Json.JsonConvert.SerializeObject(this, Internal.MinimizedJsonSettings));
                        return true;
                    }
                    catch (Exception ex)
                    {
                        Internal.LogErrorMessage("SerializeFile " + file + " faild", ex, true);
                    }
                    return false;
                }
            }
            /// <summary>
            /// JSON-shaped reader event derived from the NCommands type; From fills it from the
            /// binary ReaderStateEvent struct of the same name.
            /// </summary>
            public class ReaderStateEvent : FenveNor.Tacho.NCommands.ReaderStateEvent
            {
                public ReaderStateEvent()
                {
                }

                /// <summary>
                /// Always copies the reader key (empty becomes null) and the reader, then fills
                /// only the parts that belong to data.Type. ReaderState adds readerstate. RFIDTag
                /// and RFIDTagSend describe the tag as a datainfo with filetype "RFIDTag" and type
                /// "RFID". RFIDTagSend and ReaderFileUpload also set datastate. Type None yields
                /// only the key and the reader. Each if compares against a different value, so at
                /// most one branch runs.
                /// </summary>
                static public ReaderStateEvent From(InterStructcs.ReaderStateEvent data)
                {
                    ReaderStateEvent ie = new ReaderStateEvent();
                    ie.readerkey = InterStructcs.JsonData.DataHelper.GetSetStringValue(data.ReaderKey);
                    ie.reader = FenveNor.Tacho.NCommands.ClientReader.From(data.Reader);

                    if (data.Type == InterStructcs.ReaderStateEventType.ReaderState)
                    {
                        ie.readerstate = FenveNor.Tacho.NCommands.ReaderStateRow.From(data.State);
                    }
                    if (data.Type == InterStructcs.ReaderStateEventType.RFIDTag)
                    {
                        ie.datainfo = new FenveNor.Tacho.NCommands.DownloadDataFileInfo()
                        {
                            ident = InterStructcs.JsonData.DataHelper.GetSetStringValue(data.RFIDTag),
                            filetype = "RFIDTag",
                            type = "RFID"
                        };
                    }
                    if (data.Type == InterStructcs.ReaderStateEventType.RFIDTagSend)
                    {
                        // FileState true becomes "finish" and false becomes "error"; there is no
                        // third value.
                        ie.datastate = data.FileState ? "finish" : "error";
                        ie.datainfo = new FenveNor.Tacho.NCommands.DownloadDataFileInfo()
                        {
                            ident = InterStructcs.JsonData.DataHelper.GetSetStringValue(data.RFIDTag),
                            filetype = "RFIDTag",
                            type = "RFID"
                        };
                    }
                    if (data.Type == InterStructcs.ReaderStateEventType.ReaderFileUpload)
                    {
                        ie.datastate = data.FileState ? "finish" : "error";
                        // For a file upload, both the file's description and its raw bytes are
                        // passed on, so the event carries the full file content.
                        ie.datainfo = FenveNor.Tacho.NCommands.DownloadDataFileInfo.From(data.File);
                        ie.filedata = data.File.Data;
                    }
                    return ie;
                }
            }
            /// <summary>
            /// Identity and environment data that this service reports about itself; AppStartTime
            /// is left out of the JSON while it is still DateTime.MinValue.
            /// </summary>
            public class ClientLogin
            {
                public ClientLogin()
                {
                }
                public string AppName { get; set; }
                public string MachineUserName { get; set; }
                public string MachineName { get; set; }
                public string AppVersion { get; set; }
                public string AuthKey { get; set; }
                public string AuthUser { get; set; }
                public string UserDomainName { get; set; }
                public string OS { get; set; }
                public string Language { get; set; }
                public DateTime AppStartTime { get; set; }
                public bool ShouldSerializeAppStartTime() { return DataHelper.CheckSholdSerializeDateTime(this.AppStartTime); }

                /// <summary>
                /// Fills the login from process-wide values: the service name and start time from
                /// Program, the machine, user and domain from Environment, the version from
                /// Application.ProductVersion, and the OS version text. Empty values become null.
                /// AuthKey, AuthUser and Language are not set here and stay null.
                /// </summary>
                static public ClientLogin CreateNewFromClient()
                {
                    return new ClientLogin()
                    {
                        AppName = DataHelper.GetSetStringValue(Program.SERVICE_NAME),
                        AppStartTime = Program.STARTTIME,
                        MachineName = DataHelper.GetSetStringValue(Environment.MachineName),
                        MachineUserName = DataHelper.GetSetStringValue(Environment.UserName),
                        AppVersion = DataHelper.GetSetStringValue(Application.ProductVersion),
                        UserDomainName = DataHelper.GetSetStringValue(Environment.UserDomainName),
                        OS = DataHelper.GetSetStringValue(Environment.OSVersion.ToString())
                    };
                }
            }
        }

        /// <summary>
        /// Read-only snapshot of a drive's sizes, type and labels, copied once at construction and
        /// not updated afterwards. The parameterless constructor leaves the sizes at 0, the type at
        /// Unknown and the strings empty.
        /// </summary>
        public class DriveInfo
        {
            public DriveInfo()
            {
            }

            /// <summary>
            /// Reads every property of the System.IO.DriveInfo at once. Several of them, such as
            /// TotalSize and VolumeLabel, throw an IOException when the drive is not ready, so the
            /// caller has to pass a ready drive or handle the exception.
            /// </summary>
            public DriveInfo(System.IO.DriveInfo drive)
            {
                _AvailableFreeSpace = drive.AvailableFreeSpace;
                _TotalFreeSpace = drive.TotalFreeSpace;
                _TotalSize = drive.TotalSize;
                _DriveType = drive.DriveType;
                _Name = drive.Name;
                _VolumeLabel = drive.VolumeLabel;
                _DriveFormat = drive.DriveFormat;
            }

            private long _AvailableFreeSpace;
            public long AvailableFreeSpace
            {
                get { return _AvailableFreeSpace; }
            }

            private string _DriveFormat = "";
            public string DriveFormat
            {
                get { return _DriveFormat; }
            }

            private System.IO.DriveType _DriveType;
            public System.IO.DriveType DriveType
            {
                get { return _DriveType; }
            }

            private string _Name = "";
            public string Name
            {
                get { return _Name; }
            }

            private long _TotalFreeSpace;
            public long TotalFreeSpace
            {
                get { return _TotalFreeSpace; }
            }

            private long _TotalSize;
            public long TotalSize
            {
                get { return _TotalSize; }
            }

            public string _VolumeLabel = "";
            public string VolumeLabel
            {
                get { return _VolumeLabel; }
            }

            /// <summary>
            /// Maps a numeric drive-type code onto System.IO.DriveType. The values 0 to 6 map in
            /// order to Unknown, NoRootDirectory, Removable, Fixed, Network, CDRom and Ram, and any
            /// other value falls back to Unknown; e.g. 3 gives Fixed and 9 gives Unknown.
            /// </summary>
            private System.IO.DriveType GetDeviceType(uint i)
            {
                switch (i)
                {
                    case 0:
                        {
                            return System.IO.DriveType.Unknown;
                        }

                    case 1:
                        {
                            return System.IO.DriveType.NoRootDirectory;
                        }

                    case 2:
                        {
                            return System.IO.DriveType.Removable;
                        }

                    case 3:
                        {
                            return System.IO.DriveType.Fixed;
                        }

                    case 4:
                        {
                            return System.IO.DriveType.Network;
                        }

                    case 5:
                        {
                            return System.IO.DriveType.CDRom;
                        }

                    case 6:
                        {
                            return System.IO.DriveType.Ram;
                        }

                    default:
                        {
                            return System.IO.DriveType.Unknown;
                        }
                }
            }
        }

        /// <summary>
        /// Snapshot of a file or directory. _sparms holds the name in slot 0, the extension in slot
        /// 1 and the full path in slot 2; _dparms holds the creation time in slot 0 and the last
        /// write time in slot 1. Both constructors copy the UTC times, so CreationTime and
        /// LastWriteTime return UTC values.
        /// </summary>
        public class FileInfo
        {
            private String[] _sparms = { "", "", "", "" };
            private DateTime[] _dparms = { DateTime.MinValue, DateTime.MinValue };
            private Int64 _Length;
            private Boolean _IsFile;

            public FileInfo()
            {
            }

            /// <summary>
            /// Directory form: IsFile is false, Extension stays "" and Length stays 0, since a
            /// directory has neither.
            /// </summary>
            public FileInfo(System.IO.DirectoryInfo DIRINFO)
            {
                this._IsFile = false;
                this._sparms[0] = DIRINFO.Name;
                this._dparms[0] = DIRINFO.CreationTimeUtc;
                this._dparms[1] = DIRINFO.LastWriteTimeUtc;
                this._sparms[2] = DIRINFO.FullName;
            }

            /// <summary>
            /// File form: also records the extension, with its leading dot as System.IO.FileInfo
            /// returns it, and the length in bytes. Reading Length throws when the file does not
            /// exist.
            /// </summary>
            public FileInfo(System.IO.FileInfo DIRINFO)
            {
                this._IsFile = true;
                this._sparms[0] = DIRINFO.Name;
                this._sparms[1] = DIRINFO.Extension;
                this._Length = DIRINFO.Length;
                this._dparms[0] = DIRINFO.CreationTimeUtc;
                this._dparms[1] = DIRINFO.LastWriteTimeUtc;
                this._sparms[2] = DIRINFO.FullName;
            }
            public Int64 Length
            {
                get
                {
                    return this._Length;
                }
            }

            public string Path
            {
                get
                {
                    return this._sparms[2];
                }
            }

            public string Name
            {
                get
                {
                    return this._sparms[0];
                }
            }

            public string Extension
            {
                get
                {
                    return this._sparms[1];
                }
            }

            public Boolean IsFile
            {
                get
                {
                    return this._IsFile;
                }
            }
            public DateTime CreationTime
            {
                get
                {
                    return this._dparms[0];
                }
            }

            public DateTime LastWriteTime
            {
                get
                {
                    return this._dparms[1];
                }
            }
        }

        /// <summary>
        /// Sent as a single byte in the binary log formats, so the member order fixes the wire
        /// value: None is 0 and Trace is 6. Reordering or inserting members would change how
        /// existing senders and receivers read each other's records.
        /// </summary>
        public enum LogMessageLevel
        {
            None,
            Fatal,
            Error,
            Warn,
            Info,
            Debug,
            Trace
        }

        /// <summary>
        /// Each bit marks an optional field that is present in the binary LogMessage, and the whole
        /// set travels as one byte. For example, Function|Line is 0x03 and means that the function
        /// string and the line number follow the date.
        /// </summary>
        [Flags]
        public enum LogMessageFlags : byte
        {
            None = 0x00,
            Function = 0x01,
            Line = 0x02,
            Profil = 0x04,
            Ident = 0x08
        }

        /// <summary>
        /// Binary reply to a command: one byte of AcknowledgmentCode, one byte of
        /// InterComCommandCode and, only when the state is neither Ok nor Unknown, a message
        /// string. The constructor and GetSendData share this layout.
        /// </summary>
        public struct CommandAcknowledgment
        {
            public FenveNor.Tacho.Commands.AcknowledgmentCode State;
            public InterComCommandCode Command;
            public string Message;

            /// <summary>
            /// Ok becomes state "finish" and every other code becomes "error". Only ServiceError
            /// and AuthorizationError also get an error word ("service" and "authorization"), so
            /// other failure codes leave error unset. An empty Message becomes null.
            /// </summary>
            public FenveNor.Tacho.NCommands.CommandState ToNew()
            {
                FenveNor.Tacho.NCommands.CommandState cs = new FenveNor.Tacho.NCommands.CommandState()
                {
                    command = Command.ToString() ?? "",
                    message = JsonData.DataHelper.GetSetStringValue(Message)
                };
                if (State == AcknowledgmentCode.Ok)
                {
                    cs.state = "finish";
                }
                else
                {
                    cs.state = "error";
                    if (State == AcknowledgmentCode.ServiceError)
                    {
                        cs.error = "service";
                    }
                    if (State == AcknowledgmentCode.AuthorizationError)
                    {
                        cs.error = "authorization";
                    }
                }
                return cs;
            }

            /// <summary>
            /// Needs at least two bytes from Pointer. With fewer, the fields keep their defaults
            /// (Unknown, None, "") and Pointer does not move. Otherwise it reads state and command,
            /// advancing Pointer by two, and reads the message only for a failure state. Example:
            /// an Ok byte followed by a command byte consumes exactly two bytes.
            /// </summary>
            public CommandAcknowledgment(byte[] Data, ref int Pointer)
            {
                this.State = FenveNor.Tacho.Commands.AcknowledgmentCode.Unknown;
                this.Command = InterComCommandCode.None;
                this.Message = "";
                if (Data.Length >= Pointer + 2)
                {
                    this.State = (FenveNor.Tacho.Commands.AcknowledgmentCode)Data[Pointer];
                    Pointer += 1;
                    this.Command = (InterComCommandCode)Data[Pointer];
                    Pointer += 1;

                    if (this.State != FenveNor.Tacho.Commands.AcknowledgmentCode.Ok && this.State != FenveNor.Tacho.Commands.AcknowledgmentCode.Unknown)
                    {
                        this.Message = FenveNor.DataConverter.BytesToSString(Data, ref Pointer);
                    }
                }
            }

            public string ToHumanReadableString()
            {
                return "[CommandAcknowledgment] State: " + this.State.ToString() + ", Command: " + this.Command.ToString() + ", Message: [" + this.Message + "]";
            }

            /// <summary>
            /// Writes the two bytes and appends the message only for a failure state. An Ok reply
            /// is therefore always exactly two bytes long, and Message is dropped even when it
            /// holds text.
            /// </summary>
            public byte[] GetSendData()
            {
                byte[] data = new byte[] { (byte)this.State, (byte)this.Command };
                if (this.State != FenveNor.Tacho.Commands.AcknowledgmentCode.Ok && this.State != FenveNor.Tacho.Commands.AcknowledgmentCode.Unknown)
                {
                    data = FenveNor.DataConverter.AppendArrays(data, FenveNor.DataConverter.SStringToBytes(this.Message));
                }
                return data;
            }
        }

        /// <summary>
        /// Like CommandAcknowledgment, but with a reference string that is always sent right after
        /// state and command, before the optional message; ToNew passes it on as reference.
        /// </summary>
        public struct CommandRefAcknowledgment
        {
            public FenveNor.Tacho.Commands.AcknowledgmentCode State;
            public InterComCommandCode Command;
            public string Message;
            public string Ref;

            public FenveNor.Tacho.NCommands.CommandState ToNew()
            {
                FenveNor.Tacho.NCommands.CommandState cs = new FenveNor.Tacho.NCommands.CommandState()
                {
                    reference = JsonData.DataHelper.GetSetStringValue(Ref),
                    command = Command.ToString() ?? "",
                    message = JsonData.DataHelper.GetSetStringValue(Message)
                };
                if (State == AcknowledgmentCode.Ok)
                {
                    cs.state = "finish";
                }
                else
                {
                    cs.state = "error";
                    if (State == AcknowledgmentCode.ServiceError)
                    {
                        cs.error = "service";
                    }
                    if (State == AcknowledgmentCode.AuthorizationError)
                    {
                        cs.error = "authorization";
                    }
                }
                return cs;
            }

            /// <summary>
            /// Requires at least six bytes from Pointer; otherwise every field keeps its default
            /// and Pointer is unchanged. The read order is state, command, Ref, then the message
            /// for failure states only, the same order GetSendData writes.
            /// </summary>
            public CommandRefAcknowledgment(byte[] Data, ref int Pointer)
            {
                this.State = FenveNor.Tacho.Commands.AcknowledgmentCode.Unknown;
                this.Command = InterComCommandCode.None;
                this.Message = "";
                this.Ref = "";

                if (Data.Length >= Pointer + 6)
                {
                    this.State = (FenveNor.Tacho.Commands.AcknowledgmentCode)Data[Pointer];
                    Pointer += 1;
                    this.Command = (InterComCommandCode)Data[Pointer];
                    Pointer += 1;

                    this.Ref = FenveNor.DataConverter.BytesToSString(Data, ref Pointer);

                    if (this.State != FenveNor.Tacho.Commands.AcknowledgmentCode.Ok && this.State != FenveNor.Tacho.Commands.AcknowledgmentCode.Unknown)
                    {
                        this.Message = FenveNor.DataConverter.BytesToSString(Data, ref Pointer);
                    }
                }
            }

            /// <summary>
            /// Includes the message only for failure states, matching what is sent.
            /// </summary>
            public string ToHumanReadableString()
            {
                return "[CommandRefAcknowledgment] State: " + this.State.ToString() + ", Command: " + this.Command.ToString() + ", Ref: " + this.Ref + (this.State != FenveNor.Tacho.Commands.AcknowledgmentCode.Ok && this.State != FenveNor.Tacho.Commands.AcknowledgmentCode.Unknown ? ", Message: [" + this.Message + "]" : "");
            }

            /// <summary>
            /// Builds state, command and Ref, then appends Message under the same failure-state
            /// rule that the constructor reads by.
            /// </summary>
            public byte[] GetSendData()
            {
                byte[] data = FenveNor.DataConverter.AppendArrays(new byte[] { (byte)this.State, (byte)this.Command }, FenveNor.DataConverter.SStringToBytes(this.Ref));
                if (this.State != FenveNor.Tacho.Commands.AcknowledgmentCode.Ok && this.State != FenveNor.Tacho.Commands.AcknowledgmentCode.Unknown)
                {
                    data = FenveNor.DataConverter.AppendArrays(data, FenveNor.DataConverter.SStringToBytes(this.Message));
                }
                return data;
            }
        }

        /// <summary>
        /// A key-to-text map sent as a 16-bit entry count followed by that many key/value pairs.
        /// Keys use the MString form and values the SString form, and the reader expects the same
        /// two forms in the same order.
        /// </summary>
        public struct ServiceWarnings
        {

            public Dictionary<string, string> Warnings;

            /// <summary>
            /// When at least one byte is left, it reads the count and then each pair. A repeated
            /// key overwrites the earlier value, so the dictionary can end up with fewer entries
            /// than the count. The per-pair check stops reading once the buffer is used up; any
            /// remaining iterations then add nothing.
            /// </summary>
            public ServiceWarnings(byte[] Data, ref int Pointer)
            {
                this.Warnings = new Dictionary<string, string>();
                if (Data.Length >= Pointer + 1)
                {
                    int iter = FenveNor.DataConverter.BytesToUShort(Data, ref Pointer);
                    if (iter > 0)
                    {
                        for (int i = 0; i < iter; i++)
                        {
                            if (Data.Length >= Pointer + 1)
                            {
                                string k = FenveNor.DataConverter.BytesToMString(Data, ref Pointer);
                                string v = FenveNor.DataConverter.BytesToSString(Data, ref Pointer);
                                this.Warnings[k] = v;
                            }
                        }
                    }
                }
            }

            /// <summary>
            /// Writes the count cast to UInt16 and then the pairs in the dictionary's enumeration
            /// order. The receiver rebuilds a dictionary, so that order does not matter to it.
            /// </summary>
            public byte[] GetSendData()
            {
                byte[] data = FenveNor.DataConverter.UShortToBytes((UInt16)this.Warnings.Count);
                foreach (string key in this.Warnings.Keys)
                {
                    data = FenveNor.DataConverter.AppendArrays(data, FenveNor.DataConverter.MStringToBytes(key));
                    data = FenveNor.DataConverter.AppendArrays(data, FenveNor.DataConverter.SStringToBytes(this.Warnings[key]));
                }
                return data;
            }
        }
        /// <summary>
        /// Travels as the single leading byte of RemClientRelatetEvent; only LoginData and Error
        /// carry further payload.
        /// </summary>
        public enum RemClientRelatetEventCode
        {
            None,
            Connected,
            LoginData,
            Dirconnected,
            Error,
            Deactivated
        }
        public struct RemClientRelatetEvent
        {
            public RemClientRelatetEventCode Code;
            public FenveNor.Tacho.Commands.LoginAck LoginData;
            public string ErrorMessage;

            /// <summary>
            /// With at least one byte left, it reads the code. LoginData is followed by a LoginAck
            /// parsed from the same buffer and Pointer, and Error by an error string; the other
            /// codes end after the code byte. With no bytes left, Code stays None and Pointer does
            /// not move.
            /// </summary>
            public RemClientRelatetEvent(byte[] Data, ref int Pointer)
            {
                this.LoginData = new FenveNor.Tacho.Commands.LoginAck();
                this.Code = RemClientRelatetEventCode.None;
                this.ErrorMessage = "";
                if (Data.Length >= Pointer + 1)
                {
                    this.Code = (RemClientRelatetEventCode)Data[Pointer];
                    Pointer += 1;
                    if (this.Code == RemClientRelatetEventCode.LoginData)
                    {
                        this.LoginData = new FenveNor.Tacho.Commands.LoginAck(Data, ref Pointer);
                    }

                    if (this.Code == RemClientRelatetEventCode.Error)
                    {
                        this.ErrorMessage = FenveNor.DataConverter.BytesToSString(Data, ref Pointer);
                    }
                }
            }

            /// <summary>
            /// Mirrors the constructor: the code byte, then the login data or the error text
            /// depending on Code. Connected, for example, serialises to a single byte.
            /// </summary>
            public byte[] GetSendData()
            {
                byte[] data = new byte[] { (byte)this.Code };
                if (this.Code == RemClientRelatetEventCode.LoginData)
                {
                    data = FenveNor.DataConverter.AppendArrays(data, this.LoginData.GetSendData());
                }
                if (this.Code == RemClientRelatetEventCode.Error)
                {
                    data = FenveNor.DataConverter.AppendArrays(data, FenveNor.DataConverter.SStringToBytes(this.ErrorMessage));
                }

                return data;
            }
        }

        public enum ReaderFindereEventCode
        {
            None,
            FinderCompleted,
            AddReader,
            RemoveReader
        }

        /// <summary>
        /// Reader discovery notice: FinderCompleted carries the full list of readers found, while
        /// AddReader and RemoveReader carry a single reader.
        /// </summary>
        public struct ReaderFindereEvent
        {
            public List<ExtReaderList> AvReader;
            public ExtReaderList Reader;
            public ReaderFindereEventCode Code;

            /// <summary>
            /// Maps FinderCompleted to type "list" with the readers list, and AddReader or
            /// RemoveReader to "add" or "remove" with the single reader. For None, type stays null
            /// and neither field is set. The list is handed over as the same List object, so later
            /// changes to AvReader also show in the JSON object.
            /// </summary>
            public JsonData.ReaderFinderEvent ToNewInter()
            {
                JsonData.ReaderFinderEvent outev = new JsonData.ReaderFinderEvent();

                if (this.Code == ReaderFindereEventCode.FinderCompleted)
                {
                    outev.readers = this.AvReader;
                    outev.type = "list";
                }
                if (this.Code == ReaderFindereEventCode.AddReader || this.Code == ReaderFindereEventCode.RemoveReader)
                {
                    outev.reader = this.Reader;
                    if (this.Code == ReaderFindereEventCode.AddReader)
                    {
                        outev.type = "add";
                    }
                    if (this.Code == ReaderFindereEventCode.RemoveReader)
                    {
                        outev.type = "remove";
                    }
                }

                return outev;
            }

            /// <summary>
            /// Reads the code byte. For FinderCompleted it then reads a 16-bit count and that many
            /// ExtReaderList entries, each continuing at Pointer; for add or remove it reads
            /// exactly one entry. A count of 0 leaves AvReader as an empty list.
            /// </summary>
            public ReaderFindereEvent(byte[] Data, ref int Pointer)
            {
                this.Reader = new ExtReaderList();
                this.AvReader = new List<ExtReaderList>();
                this.Code = ReaderFindereEventCode.None;
                if (Data.Length >= Pointer + 1)
                {
                    this.Code = (ReaderFindereEventCode)Data[Pointer];
                    Pointer += 1;
                    if (this.Code == ReaderFindereEventCode.FinderCompleted)
                    {
                        int i = FenveNor.DataConverter.BytesToUShort(Data, ref Pointer);
                        if (i > 0)
                        {
                            for (int x = 0; x < i; x++)
                            {
                                this.AvReader.Add(new ExtReaderList(Data, ref Pointer));
                            }
                        }
                    }
                    if (this.Code == ReaderFindereEventCode.AddReader || this.Code == ReaderFindereEventCode.RemoveReader)
                    {
                        this.Reader = new ExtReaderList(Data, ref Pointer);
                    }
                }
            }

            /// <summary>
            /// Writes the same layout: the code byte, then the count plus entries for
            /// FinderCompleted, or one entry for add and remove. None yields a single byte.
            /// </summary>
            public byte[] GetSendData()
            {
                byte[] data = new byte[] { (byte)this.Code };
                if (this.Code == ReaderFindereEventCode.FinderCompleted)
                {
                    data = FenveNor.DataConverter.AppendArrays(data, FenveNor.DataConverter.UShortToBytes((UInt16)this.AvReader.Count));
                    foreach (var i in this.AvReader)
                    {
                        data = FenveNor.DataConverter.AppendArrays(data, i.GetSendData());
                    }
                }
                if (this.Code == ReaderFindereEventCode.AddReader || this.Code == ReaderFindereEventCode.RemoveReader)
                {
                    data = FenveNor.DataConverter.AppendArrays(data, this.Reader.GetSendData());
                }
                return data;
            }
        }

        /// <summary>
        /// Sent as one byte inside DigiDeviceInfo, so the member order fixes the values 0 to 3.
        /// </summary>
        public enum DigiType
        {
            Unknown,
            DigiDown,
            VDO,
            Other
        }

        /// <summary>
        /// A detected device, described by its drive type, detected DigiType and name. ToData
        /// writes DevType and DigiType as one byte each, followed by the name string, and FromData
        /// reads them back in that order.
        /// </summary>
        public class DigiDeviceInfo
        {
            public System.IO.DriveType DevType { get; set; }
            public DigiType DigiType { get; set; }
            public string Name { get; set; }
            internal byte[] ToData()
            {
                return FenveNor.DataConverter.AppendArrays(new byte[] { (byte)this.DevType, (byte)this.DigiType }, FenveNor.DataConverter.SStringToBytes(this.Name));
            }
            /// <summary>
            /// Reads without checking the buffer length, so the caller must make sure that two
            /// bytes plus the name string are available from Pointer.
            /// </summary>
            internal void FromData(byte[] Data, ref int Pointer)
            {
                this.DevType = (System.IO.DriveType)Data[Pointer]; Pointer += 1;
                this.DigiType = (DigiType)Data[Pointer]; Pointer += 1;
                this.Name = FenveNor.DataConverter.BytesToSString(Data, ref Pointer);
            }
        }

        public enum DigiDeviceState
        {
            None,
            Start,
            End,
            File
        }

        /// <summary>
        /// Progress of a device read. Start and End carry only the device; File also carries a
        /// success-flag byte and the uploaded file.
        /// </summary>
        public struct DigiDeviceStateEvent
        {
            public DigiDeviceInfo Device;
            public DigiDeviceState State;
            public Boolean FileState;
            public FenveNor.Tacho.Commands.UploadFile File;
            /// <summary>
            /// Only one remaining byte is checked before the device, the state byte and the
            /// optional file are read. For State File, the flag is true only when its byte equals
            /// 1; any other value counts as failure.
            /// </summary>
            public DigiDeviceStateEvent(byte[] Data, ref int Pointer)
            {
                this.Device = new DigiDeviceInfo();
                this.State = DigiDeviceState.None;
                this.File = new FenveNor.Tacho.Commands.UploadFile();
                this.FileState = false;
                if (Data.Length >= Pointer + 1)
                {
                    this.Device.FromData(Data, ref Pointer);
                    this.State = (DigiDeviceState)Data[Pointer];
                    Pointer += 1;
                    if (this.State == DigiDeviceState.File)
                    {
                        this.FileState = Data[Pointer] == 1; Pointer += 1;
                        this.File = new FenveNor.Tacho.Commands.UploadFile(Data, ref Pointer);
                    }
                }
            }

            /// <summary>
            /// Copies the device name (empty becomes null) and both type names as enum text, e.g.
            /// DriveType.Removable becomes "Removable". Only the File state sets datastate
            /// ("finish" or "error") and datainfo.
            /// </summary>
            public FenveNor.Tacho.NCommands.FileReaderStateEvent ToNew()
            {
                FenveNor.Tacho.NCommands.FileReaderStateEvent dds = new FenveNor.Tacho.NCommands.FileReaderStateEvent()
                {
                    drivename = JsonData.DataHelper.GetSetStringValue(this.Device.Name),
                    detecteddrivetype = this.Device.DigiType.ToString() ?? "",
                    drivetype = this.Device.DevType.ToString() ?? ""
                };
                if (this.State == DigiDeviceState.File)
                {
                    dds.datastate = this.FileState ? "finish" : "error";
                    dds.datainfo = FenveNor.Tacho.NCommands.DownloadDataFileInfo.From(this.File);
                }
                return dds;
            }

            /// <summary>
            /// Writes the device bytes and the state byte, and for File the flag as 1 or 0 followed
            /// by the file bytes, in the same order the constructor reads them.
            /// </summary>
            public byte[] GetSendData()
            {
                byte[] data = FenveNor.DataConverter.AppendArrays(this.Device.ToData(), new byte[] { (byte)this.State });
                if (this.State == DigiDeviceState.File)
                {
                    data = FenveNor.DataConverter.AppendArrays(data, new byte[] { (byte)(this.FileState ? 1 : 0) });
                    data = FenveNor.DataConverter.AppendArrays(data, this.File.GetSendData());
                }
                return data;
            }
        }

        /// <summary>
        /// Sent as one byte. The first four members take 0 to 3 and RFIDTagSend is fixed at 102, so
        /// members added after ReaderFileUpload would continue at 4 without affecting it.
        /// </summary>
        public enum ReaderStateEventType
        {
            None,
            ReaderState,
            RFIDTag,
            ReaderFileUpload,
            RFIDTagSend = 102
        }

        /// <summary>
        /// Binary reader event: a reader key string, a ClientReader and a type byte, followed by a
        /// payload that depends on Type. JsonData.ReaderStateEvent.From turns it into the JSON
        /// form.
        /// </summary>
        [Serializable()]
        public struct ReaderStateEvent
        {
            public string ReaderKey;

            public string RFIDTag;
            public ReaderStateEventType Type;

            public FenveNor.Tacho.Commands.ClientReader Reader;
            public FenveNor.Tacho.Commands.ReaderStateRow State;

            public Boolean FileState;
            public FenveNor.Tacho.Commands.UploadFile File;

            /// <summary>
            /// Needs one byte left, then reads the key, the reader and the type in that order.
            /// ReaderState adds a ReaderStateRow, RFIDTag a tag string, RFIDTagSend a flag byte
            /// followed by the tag, and ReaderFileUpload a flag byte followed by an UploadFile. The
            /// flag is true only for value 1. Fields of other types keep their defaults, e.g.
            /// RFIDTag stays "" for a ReaderState event.
            /// </summary>
            public ReaderStateEvent(byte[] Data, ref int Pointer)
            {
                this.RFIDTag = "";
                this.ReaderKey = "";
                this.Reader = new FenveNor.Tacho.Commands.ClientReader();
                this.State = new FenveNor.Tacho.Commands.ReaderStateRow();
                this.File = new FenveNor.Tacho.Commands.UploadFile();
                this.FileState = false;
                this.Type = ReaderStateEventType.None;
                if (Data.Length >= Pointer + 1)
                {
                    this.ReaderKey = FenveNor.DataConverter.BytesToSString(Data, ref Pointer);
                    this.Reader = new FenveNor.Tacho.Commands.ClientReader(Data, ref Pointer);
                    this.Type = (ReaderStateEventType)Data[Pointer];
                    Pointer += 1;
                    if (this.Type == ReaderStateEventType.ReaderState)
                    {
                        this.State = new FenveNor.Tacho.Commands.ReaderStateRow(Data, ref Pointer);
                    }
                    if (Type == ReaderStateEventType.RFIDTag)
                    {
                        this.RFIDTag = FenveNor.DataConverter.BytesToSString(Data, ref Pointer);
                    }
                    if (Type == ReaderStateEventType.RFIDTagSend)
                    {
                        this.FileState = Data[Pointer] == 1; Pointer += 1;
                        this.RFIDTag = FenveNor.DataConverter.BytesToSString(Data, ref Pointer);
                    }
                    if (Type == ReaderStateEventType.ReaderFileUpload)
                    {
                        this.FileState = Data[Pointer] == 1; Pointer += 1;
                        this.File = new FenveNor.Tacho.Commands.UploadFile(Data, ref Pointer);
                    }
                }
            }

            /// <summary>
            /// Writes exactly the layout the constructor reads. A type-specific field that does not
            /// match Type is not sent, e.g. File is dropped for an RFIDTag event.
            /// </summary>
            public byte[] GetSendData()
            {
                byte[] data = FenveNor.DataConverter.SStringToBytes(this.ReaderKey);
                data = FenveNor.DataConverter.AppendArrays(data, this.Reader.GetSendData());
                data = FenveNor.DataConverter.AppendArrays(data, new byte[] { (byte)this.Type });

                if (this.Type == ReaderStateEventType.ReaderState)
                {
                    data = FenveNor.DataConverter.AppendArrays(data, this.State.GetSendData());
                }
                if (this.Type == ReaderStateEventType.RFIDTag)
                {
                    data = FenveNor.DataConverter.AppendArrays(data, FenveNor.DataConverter.SStringToBytes(this.RFIDTag));
                }
                if (this.Type == ReaderStateEventType.RFIDTagSend)
                {
                    data = FenveNor.DataConverter.AppendArrays(data, new byte[] { (byte)(this.FileState ? 1 : 0) });
                    data = FenveNor.DataConverter.AppendArrays(data, FenveNor.DataConverter.SStringToBytes(this.RFIDTag));
                }
                if (this.Type == ReaderStateEventType.ReaderFileUpload)
                {
                    data = FenveNor.DataConverter.AppendArrays(data, new byte[] { (byte)(this.FileState ? 1 : 0) });
                    data = FenveNor.DataConverter.AppendArrays(data, this.File.GetSendData());
                }
                return data;
            }
        }

        /// <summary>
        /// Binary log record. Flags decide which optional fields are on the wire, so a field set
        /// without its flag is neither sent nor shown by ToHumanReadableString; PreBuildFlags
        /// derives the flags from the field values.
        /// </summary>
        [Serializable()]
        public struct LogMessage
        {
            public string iUniqueMessageIdentify { get; set; }
            public LogMessageFlags Flags { get; set; }
            public LogMessageLevel Level { get; set; }

            public DateTime Date { get; set; }

            public string Function { get; set; }
            public UInt32 Line { get; set; }

            public string ProfilPID { get; set; }
            public string ProfilName { get; set; }

            public string Ident { get; set; }

            public string Message { get; set; }

            /// <summary>
            /// Needs four bytes from Pointer. It reads flags, level and date, then the flagged
            /// fields in a fixed order: profile (PID then name), function, line, ident, which is
            /// not the order of the bit values. All remaining bytes become Message through
            /// Encoding.Default, so the message must be the last thing in the buffer. Pointer is
            /// left at the start of the message text.
            /// </summary>
            public LogMessage(byte[] Data, ref int Pointer)
            {
                this.iUniqueMessageIdentify = "";
                this.Flags = InterStructcs.LogMessageFlags.None;
                this.Level = InterStructcs.LogMessageLevel.None;
                this.Date = DateTime.MinValue;
                this.Line = 0;
                this.ProfilPID = "";
                this.ProfilName = "";
                this.Message = "";
                this.Function = "";
                this.Ident = "";
                if (Data.Length >= (Pointer + 4))
                {
                    this.Flags = (InterStructcs.LogMessageFlags)Data[Pointer]; Pointer += 1;
                    this.Level = (InterStructcs.LogMessageLevel)Data[Pointer]; Pointer += 1;
                    this.Date = FenveNor.DataConverter.ByteUnixTime2000ToDateTime(Data, ref Pointer);

                    if (this.Flags.HasFlag(InterStructcs.LogMessageFlags.Profil))
                    {
                        this.ProfilPID = FenveNor.DataConverter.BytesToSString(Data, ref Pointer);
                        this.ProfilName = FenveNor.DataConverter.BytesToSString(Data, ref Pointer);
                    }

                    if (this.Flags.HasFlag(InterStructcs.LogMessageFlags.Function))
                    {
                        this.Function = FenveNor.DataConverter.BytesToSString(Data, ref Pointer);
                    }
                    if (this.Flags.HasFlag(InterStructcs.LogMessageFlags.Line))
                    {
                        this.Line = FenveNor.DataConverter.BytesToUInt(Data, ref Pointer);
                    }

                    if (this.Flags.HasFlag(InterStructcs.LogMessageFlags.Ident))
                    {
                        this.Ident = FenveNor.DataConverter.BytesToSString(Data, ref Pointer);
                    }

                    if (Data.Length > Pointer)
                    {
                        this.Message = Encoding.Default.GetString(Data, Pointer, Data.Length - Pointer);
                    }
                }
            }

            public void PreBuildFlags()
            {
                this.Flags = InterStructcs.LogMessageFlags.None;
                if (string.IsNullOrWhiteSpace(this.ProfilPID) == false)
                {
                    this.Flags |= InterStructcs.LogMessageFlags.Profil;
                }

                if (string.IsNullOrWhiteSpace(this.Function) == false)
                {
                    this.Flags |= InterStructcs.LogMessageFlags.Function;
                }

                if (string.IsNullOrWhiteSpace(this.Ident) == false)
                {
                    this.Flags |= InterStructcs.LogMessageFlags.Ident;
                }

                if (this.Line > 0)
                {
                    this.Flags |= InterStructcs.LogMessageFlags.Line;
                }
            }

            /// <summary>
            /// Shows only the fields whose flag is set, matching what would be sent, plus the
            /// level, date and message, which always appear.
            /// </summary>
            public string ToHumanReadableString()
            {
                var rs = "[LogMessage] Flags: [" + Flags.ToString() + "] Level: " + this.Level.ToString() + ", Date: " + this.Date.ToString();

                if (this.Flags.HasFlag(InterStructcs.LogMessageFlags.Profil))
                {
                    rs += ", ProfilPID: " + this.ProfilPID;
                    rs += ", ProfilName: " + this.ProfilName;
                }

                if (this.Flags.HasFlag(InterStructcs.LogMessageFlags.Function))
                {
                    rs += ", Function: " + this.Function;
                }

                if (this.Flags.HasFlag(InterStructcs.LogMessageFlags.Line))
                {
                    rs += ", Line: " + this.Line.ToString();
                }

                if (this.Flags.HasFlag(InterStructcs.LogMessageFlags.Ident))
                {
                    rs += ", Ident: " + this.Ident;
                }

                rs += ", Message: [" + this.Message + "]";

                return rs;
            }

            /// <summary>
            /// Writes flags and level, the date via DateTime2000ByteToUnixTime, and the flagged
            /// fields in the order the constructor reads them. The message bytes come last with no
            /// length prefix, since the receiver takes the end of the buffer as the end of the
            /// message. Flags are used as stored, so PreBuildFlags should run after fields are set
            /// directly.
            /// </summary>
            public byte[] GetSendData()
            {
                byte[] data = new byte[] { (byte)this.Flags, (byte)this.Level };
                data = FenveNor.DataConverter.AppendArrays(data, FenveNor.DataConverter.DateTime2000ByteToUnixTime(this.Date));

                if (this.Flags.HasFlag(InterStructcs.LogMessageFlags.Profil))
                {
                    data = FenveNor.DataConverter.AppendArrays(data, FenveNor.DataConverter.SStringToBytes(this.ProfilPID));
                    data = FenveNor.DataConverter.AppendArrays(data, FenveNor.DataConverter.SStringToBytes(this.ProfilName));
                }

                if (this.Flags.HasFlag(InterStructcs.LogMessageFlags.Function))
                {
                    data = FenveNor.DataConverter.AppendArrays(data, FenveNor.DataConverter.SStringToBytes(this.Function));
                }

                if (this.Flags.HasFlag(InterStructcs.LogMessageFlags.Line))
                {
                    data = FenveNor.DataConverter.AppendArrays(data, FenveNor.DataConverter.UIntToBytes(this.Line));
                }

                if (this.Flags.HasFlag(InterStructcs.LogMessageFlags.Ident))
                {
                    data = FenveNor.DataConverter.AppendArrays(data, FenveNor.DataConverter.SStringToBytes(this.Ident));
                }

                data = FenveNor.DataConverter.AppendArrays(data, Encoding.Default.GetBytes(this.Message));

                return data;
            }

            /// <summary>
            /// Computes the same kind of digest as the JSON LogMessage: Encoding.Default bytes,
            /// SHA-1, 40 upper-case hex digits.
            /// </summary>
            internal string GetSHAFromString(string buf)
            {
                byte[] data = Encoding.Default.GetBytes(buf);
                SHA1CryptoServiceProvider sha1 = new SHA1CryptoServiceProvider();
                byte[] result = sha1.ComputeHash(data);
                return BitConverter.ToString(result).Replace("-", "");
            }

            /// <summary>
            /// Caches the identifier like the JSON variant, but also puts Flags into the hashed
            /// text, so the text differs from that of the JsonData.LogMessage form of the same
            /// record. Because this is a struct, the cached value stays only on the variable the
            /// call is made on; copies taken earlier still have an empty identifier.
            /// </summary>
            internal string BuildiUniqueMessageIdentify()
            {
                if (string.IsNullOrWhiteSpace(this.iUniqueMessageIdentify) == false)
                {
                    return this.iUniqueMessageIdentify;
                }
                this.iUniqueMessageIdentify = GetSHAFromString(this.Flags.ToString() + "-" + this.Level.ToString() + "-" + this.Date.ToString() + "-" + this.ProfilPID + "-" + this.Function + "-" + this.Line.ToString() + "-" + this.Ident + "-" + this.Message);
                return this.iUniqueMessageIdentify;
            }
        }

        /// <summary>
        /// Reduced log record with only level, date and text: one level byte, the date in the same
        /// conversion LogMessage uses, then the rest of the buffer as Encoding.Default text.
        /// </summary>
        [Serializable()]
        public struct WLogMessage
        {
            public LogMessageLevel Level { get; set; }

            public DateTime Date { get; set; }

            public string Message { get; set; }

            /// <summary>
            /// Needs four bytes from Pointer, like LogMessage; otherwise the defaults stay and
            /// Pointer does not move. The message takes everything up to the end of Data, and
            /// Pointer is not advanced past it.
            /// </summary>
            public WLogMessage(byte[] Data, ref int Pointer)
            {
                this.Level = LogMessageLevel.None;
                this.Date = DateTime.MinValue;
                this.Message = "";
                if (Data.Length >= (Pointer + 4))
                {
                    this.Level = (LogMessageLevel)Data[Pointer]; Pointer += 1;
                    this.Date = FenveNor.DataConverter.ByteUnixTime2000ToDateTime(Data, ref Pointer);

                    if (Data.Length > Pointer)
                    {
                        this.Message = Encoding.Default.GetString(Data, Pointer, Data.Length - Pointer);
                    }
                }
            }

            public string ToHumanReadableString()
            {
                var rs = "[WLogMessage] Flags: " + "Level: " + this.Level.ToString() + ", Date: " + this.Date.ToString();
                rs += ", Message: [" + this.Message + "]";
                return rs;
            }

            /// <summary>
            /// The message bytes are appended without a length, so this record has to end the
            /// buffer it is placed in.
            /// </summary>
            public byte[] GetSendData()
            {
                byte[] data = new byte[] { (byte)this.Level };
                data = FenveNor.DataConverter.AppendArrays(data, FenveNor.DataConverter.DateTime2000ByteToUnixTime(this.Date));

                data = FenveNor.DataConverter.AppendArrays(data, Encoding.Default.GetBytes(this.Message));

                return data;
            }
        }

        /// <summary>
        /// A file attached to a chat event: the name in MString form, the creation time, then the
        /// raw content.
        /// </summary>
        [Serializable()]
        public struct ClientChatFile
        {
            public byte[] Data;
            public string Name;

            public DateTime Createt;

            /// <summary>
            /// Reads the name and time, then copies every remaining byte into Data without moving
            /// Pointer. The file therefore has to be the last item in the buffer. An empty
            /// remainder gives an empty array, not null.
            /// </summary>
            public ClientChatFile(byte[] Data, ref int Pointer)
            {
                this.Name = "";
                this.Createt = DateTime.MinValue;
                this.Data = new byte[0];
                if (Data.Length >= Pointer + 1)
                {
                    this.Name = FenveNor.DataConverter.BytesToMString(Data, ref Pointer);
                    this.Createt = FenveNor.DataConverter.BytesToDateTimeUtc(Data, ref Pointer);
                    this.Data = new byte[Data.Length - Pointer];
                    Array.Copy(Data, Pointer, this.Data, 0, Data.Length - Pointer);
                }
            }
            /// <summary>
            /// Appends the content as dashed hex, e.g. "01-02-FF", only when PrintData is true and
            /// Data holds bytes.
            /// </summary>
            public string ToMinHumanReadableString(Boolean PrintData = false)
            {
                return "Name: " + this.Name + ", Createt: " + this.Createt.ToString() + (this.Data != null && this.Data.Length > 0 && PrintData ? ", Data: " + BitConverter.ToString(this.Data) : "");
            }
            public string ToHumanReadableString(Boolean PrintData = false)
            {
                return "[File] " + ToMinHumanReadableString(PrintData);
            }
            /// <summary>
            /// Replaces a null Data with an empty array before building, so on this variable the
            /// field is not null afterwards. The content follows the time with no length, matching
            /// the constructor's read-to-end.
            /// </summary>
            public byte[] GetSendData()
            {
                if (Data == null)
                {
                    Data = new byte[0];
                }
                return FenveNor.DataConverter.AppendArrays(FenveNor.DataConverter.AppendArrays(FenveNor.DataConverter.MStringToBytes(this.Name), FenveNor.DataConverter.DateTimeToBytes(this.Createt)), this.Data);
            }
        }

        /// <summary>
        /// Sender, receiver or listed client in chat events: date, handler, user name, machine name
        /// and product version, written and read in that fixed order.
        /// </summary>
        public struct ClientChatUser
        {
            public string ProductVersion;
            public string UserName;
            public string MachineName;
            public string Handler;

            public DateTime Date;

            /// <summary>
            /// Needs one byte left; otherwise all strings stay "" and Date stays MinValue, which
            /// ClientChatEvent's text output treats as an absent user.
            /// </summary>
            public ClientChatUser(byte[] Data, ref int Pointer)
            {
                this.Date = DateTime.MinValue;
                this.ProductVersion = "";
                this.UserName = "";
                this.MachineName = "";
                this.Handler = "";
                if (Data.Length >= Pointer + 1)
                {
                    this.Date = FenveNor.DataConverter.BytesToDateTimeUtc(Data, ref Pointer);
                    this.Handler = FenveNor.DataConverter.BytesToSString(Data, ref Pointer);
                    this.UserName = FenveNor.DataConverter.BytesToSString(Data, ref Pointer);
                    this.MachineName = FenveNor.DataConverter.BytesToSString(Data, ref Pointer);
                    this.ProductVersion = FenveNor.DataConverter.BytesToSString(Data, ref Pointer);
                }
            }
            public string ToMinHumanReadableString()
            {
                return "Handler: " + this.Handler + ", User: " + this.UserName + ", Machine: " + this.MachineName + ", Version: " + this.ProductVersion + ", Date: " + this.Date.ToString();
            }
            public string ToHumanReadableString()
            {
                return "[ChatUser] " + ToMinHumanReadableString();
            }
            /// <summary>
            /// The nested AppendArrays calls produce date, handler, user, machine and version in
            /// the order the constructor reads them.
            /// </summary>
            public byte[] GetSendData()
            {
                return FenveNor.DataConverter.AppendArrays(FenveNor.DataConverter.AppendArrays(FenveNor.DataConverter.AppendArrays(FenveNor.DataConverter.AppendArrays(FenveNor.DataConverter.DateTimeToBytes(this.Date), FenveNor.DataConverter.SStringToBytes(this.Handler)), FenveNor.DataConverter.SStringToBytes(this.UserName)), FenveNor.DataConverter.SStringToBytes(this.MachineName)), FenveNor.DataConverter.SStringToBytes(this.ProductVersion));
            }
        }

        /// <summary>
        /// Sent as the first byte of a chat event. None and the eight chat states take 0 to 8, and
        /// the three login and list states are fixed at 250, 251 and 252.
        /// </summary>
        public enum ClientChatState
        {
            None,
            ClientLogin,
            ClientLogout,
            ServerBroadcastMessage,
            ServerBroadcastFile,
            ClientBroadcastMessage,
            ClientBroadcastFile,
            Client2ClientMessage,
            Client2ClientFile,
            PerformLogin = 250,
            RequestLogin = 251,
            ClientList = 252
        }

        /// <summary>
        /// One chat packet; which fields travel depends on State. Login is present only with
        /// PerformLogin, Clients only with ClientList, Message with the three message and three
        /// file states, and File with the file states. From and To are always present. ClientLogin,
        /// ClientLogout and RequestLogin carry nothing beyond this common part.
        /// </summary>
        public struct ClientChatEvent
        {

            public ClientChatState State;
            public ClientChatUser From;
            public ClientChatUser To;
            public ClientChatUser Login;
            public string Message;
            public ClientChatFile File;

            public DateTime Date;
            public List<ClientChatUser> Clients;




            /// <summary>
            /// With a byte left, it reads the state and date, the login user for PerformLogin, then
            /// From and To for every state. For ClientList it then reads a 16-bit count and that
            /// many users, followed by the message and the file where the state has them. Fields
            /// not on the wire keep empty defaults, e.g. Clients is an empty list, never null.
            /// </summary>
            public ClientChatEvent(byte[] Data, ref int Pointer)
            {
                this.Date = DateTime.MinValue;
                this.From = new ClientChatUser();
                this.To = new ClientChatUser();
                this.Login = new ClientChatUser();
                this.Message = "";
                this.File = new ClientChatFile();
                this.State = ClientChatState.None;
                this.Clients = new List<ClientChatUser>();


                if (Data.Length >= Pointer + 1)
                {
                    this.State = (ClientChatState)Data[Pointer]; Pointer += 1;
                    this.Date = FenveNor.DataConverter.BytesToDateTimeUtc(Data, ref Pointer);
                    if (this.State == ClientChatState.PerformLogin)
                    {
                        this.Login = new ClientChatUser(Data, ref Pointer);
                    }
                    this.From = new ClientChatUser(Data, ref Pointer);
                    this.To = new ClientChatUser(Data, ref Pointer);
                    if (this.State == ClientChatState.ClientList)
                    {
                        int i = FenveNor.DataConverter.BytesToUShort(Data, ref Pointer);
                        if (i > 0)
                        {
                            for (int x = 0; x < i; x++)
                            {
                                this.Clients.Add(new ClientChatUser(Data, ref Pointer));
                            }
                        }
                    }
                    // The message is read for the three message states and the three file states.
                    // This set must stay identical to the one in GetSendData.
                    if (this.State == ClientChatState.Client2ClientMessage || this.State == ClientChatState.ServerBroadcastMessage || this.State == ClientChatState.ClientBroadcastMessage || this.State == ClientChatState.ClientBroadcastFile || this.State == ClientChatState.ServerBroadcastFile || this.State == ClientChatState.Client2ClientFile)
                    {
                        this.Message = FenveNor.DataConverter.BytesToSString(Data, ref Pointer);
                    }
                    // The file is read last because ClientChatFile takes every remaining byte as
                    // its content.
                    if (this.State == ClientChatState.ClientBroadcastFile || this.State == ClientChatState.ServerBroadcastFile || this.State == ClientChatState.Client2ClientFile)
                    {
                        this.File = new ClientChatFile(Data, ref Pointer);
                    }
                }
            }
            /// <summary>
            /// Lists a user only when its Date is not DateTime.MinValue, shows the message only
            /// when it is non-empty, and shows the file only for file states. For ClientList, each
            /// client is numbered from 0.
            /// </summary>
            public string ToMinHumanReadableString(Boolean PrintData = false)
            {
                var rs = this.State.ToString() + ", Date: " + this.Date.ToString();
                rs += (this.Login.Date != DateTime.MinValue ? ", [Login] " + Login.ToMinHumanReadableString() : "");
                rs += (this.From.Date != DateTime.MinValue ? ", [From] " + From.ToMinHumanReadableString() : "");
                rs += (this.To.Date != DateTime.MinValue ? ", [To] " + To.ToMinHumanReadableString() : "");
                rs += (string.IsNullOrEmpty(this.Message) == false ? " Message: [" + this.Message + "]" : "");
                rs += (this.State == ClientChatState.ClientBroadcastFile || this.State == ClientChatState.ServerBroadcastFile || this.State == ClientChatState.Client2ClientFile ? ", [File] " + this.File.ToMinHumanReadableString(PrintData) : "");
                if (this.State == ClientChatState.ClientList)
                {
                    Int32 i = 0;
                    foreach (ClientChatUser c in this.Clients)
                    {
                        rs += " [Client " + i.ToString() + "] " + c.ToMinHumanReadableString();
                        i++;
                    }
                }

                return rs;
            }
            public string ToHumanReadableString(Boolean PrintData = false)
            {
                return "[Chat] " + ToMinHumanReadableString(PrintData);
            }
            /// <summary>
            /// Writes in the constructor's order: state, date, optional login, From, To, optional
            /// client list, message, file. The file has to stay the final part so that its content
            /// can run to the end of the buffer.
            /// </summary>
            public byte[] GetSendData()
            {
                byte[] data = new byte[] { (byte)this.State };
                data = FenveNor.DataConverter.AppendArrays(data, FenveNor.DataConverter.DateTimeToBytes(this.Date));
                if (this.State == ClientChatState.PerformLogin)
                {
                    data = FenveNor.DataConverter.AppendArrays(data, Login.GetSendData());
                }
                data = FenveNor.DataConverter.AppendArrays(data, this.From.GetSendData());
                data = FenveNor.DataConverter.AppendArrays(data, this.To.GetSendData());
                if (this.State == ClientChatState.ClientList)
                {
                    data = FenveNor.DataConverter.AppendArrays(data, FenveNor.DataConverter.UShortToBytes((UInt16)this.Clients.Count));
                    foreach (var i in this.Clients)
                    {
                        data = FenveNor.DataConverter.AppendArrays(data, i.GetSendData());
                    }
                }
                if (this.State == ClientChatState.Client2ClientMessage || this.State == ClientChatState.ServerBroadcastMessage || this.State == ClientChatState.ClientBroadcastMessage || this.State == ClientChatState.ClientBroadcastFile || this.State == ClientChatState.ServerBroadcastFile || this.State == ClientChatState.Client2ClientFile)
                {
                    data = FenveNor.DataConverter.AppendArrays(data, FenveNor.DataConverter.SStringToBytes(this.Message));
                }
                if (this.State == ClientChatState.ClientBroadcastFile || this.State == ClientChatState.ServerBroadcastFile || this.State == ClientChatState.Client2ClientFile)
                {
                    data = FenveNor.DataConverter.AppendArrays(data, this.File.GetSendData());
                }
                return data;
            }
        }

        public enum OtherUploadState
        {
            None,
            FileServerACYState,
            FileServerACNState,
            FileACYState,
            FileACNState,
            FileUpload,
            MultiFileUpload,
            FileUploadState
        }

        /// <summary>
        /// Upload event outside the reader path. FileUpload and FileUploadState carry an upload
        /// type, a success flag and one file; MultiFileUpload carries an upload type and a counted
        /// list of files; the other states carry only the state byte.
        /// </summary>
        public struct OtherUploadStateEvent
        {
            public OtherUploadState State;
            public Boolean FileState;
            public string UploadType;
            public List<FenveNor.Tacho.Commands.UploadFile> Files;
            public FenveNor.Tacho.Commands.UploadFile File;

            /// <summary>
            /// MultiFileUpload yields one UploadDataEvent per file, each with the shared upload
            /// type, the file info and the bytes; an empty list yields none. Every other state
            /// yields exactly one event, with file info and bytes for FileUpload and
            /// FileUploadState and datastate only for FileUploadState. Example: three files give a
            /// list of three, while FileACYState gives one event holding only uploadtype.
            /// </summary>
            public List<FenveNor.Tacho.NCommands.UploadDataEvent> ToNew()
            {
                var rl = new List<FenveNor.Tacho.NCommands.UploadDataEvent>();

                if (this.State == OtherUploadState.MultiFileUpload)
                {

                    foreach (var f in this.Files)
                    {
                        FenveNor.Tacho.NCommands.UploadDataEvent ude = new FenveNor.Tacho.NCommands.UploadDataEvent()
                        {
                            uploadtype = JsonData.DataHelper.GetSetStringValue(this.UploadType)
                        };
                        ude.datainfo = FenveNor.Tacho.NCommands.DownloadDataFileInfo.From(f);
                        ude.filedata = f.Data;
                        rl.Add(ude);
                    }
                } else
                {
                    FenveNor.Tacho.NCommands.UploadDataEvent ude = new FenveNor.Tacho.NCommands.UploadDataEvent()
                    {
                        uploadtype = JsonData.DataHelper.GetSetStringValue(this.UploadType)
                    };
                    if (this.State == OtherUploadState.FileUpload || this.State == OtherUploadState.FileUploadState)
                    {
                        if (this.State == OtherUploadState.FileUploadState)
                        {
                            ude.datastate = this.FileState ? "finish" : "error";
                        }
                        ude.datainfo = FenveNor.Tacho.NCommands.DownloadDataFileInfo.From(this.File);
                        ude.filedata = this.File.Data;
                    }
                    rl.Add(ude);
                }
                return rl;
            }

            /// <summary>
            /// For MultiFileUpload, each file is preceded by its length from BytesToInt1. The file
            /// is parsed from a copied slice of exactly that length, using its own index ti
            /// starting at 0. The outer Pointer then jumps by that length, so the next file starts
            /// at the right place however much the UploadFile parser consumed.
            /// </summary>
            public OtherUploadStateEvent(byte[] Data, ref int Pointer)
            {
                this.UploadType = "";
                this.State = OtherUploadState.None;
                this.File = new FenveNor.Tacho.Commands.UploadFile();
                this.FileState = false;
                this.Files = new List<FenveNor.Tacho.Commands.UploadFile>();
                if (Data.Length >= Pointer + 1)
                {
                    this.State = (OtherUploadState)Data[Pointer];
                    Pointer += 1;
                    if (this.State == OtherUploadState.MultiFileUpload)
                    {
                        this.UploadType = FenveNor.DataConverter.BytesToSString(Data, ref Pointer);
                        Int32 iter = FenveNor.DataConverter.BytesToUShort(Data, ref Pointer);
                        if (iter > 0)
                        {
                            for (Int32 i = 0; i < iter; i++)
                            {
                                Int32 ti = 0;
                                Int32 l = FenveNor.DataConverter.BytesToInt1(Data, ref Pointer);
                                this.Files.Add(new FenveNor.Tacho.Commands.UploadFile(nav.DDD.DDDClass.ConvertionClass.arrayCopy(Data, Pointer, l), ref ti));
                                Pointer += l;
                            }
                        }
                    }
                    // Both single-file states carry the flag byte, which is true only for value 1,
                    // even though ToNew uses it only for FileUploadState.
                    if (this.State == OtherUploadState.FileUpload || this.State == OtherUploadState.FileUploadState)
                    {
                        this.UploadType = FenveNor.DataConverter.BytesToSString(Data, ref Pointer);
                        this.FileState = Data[Pointer] == 1; Pointer += 1;
                        this.File = new FenveNor.Tacho.Commands.UploadFile(Data, ref Pointer);
                    }
                }
            }

            /// <summary>
            /// Mirrors the constructor. Each file of a multi upload is serialised first, so that
            /// its byte length can be written in front of it with Int1ToBytes.
            /// </summary>
            public byte[] GetSendData()
            {
                byte[] data = new byte[] { (byte)this.State };
                if (this.State == OtherUploadState.MultiFileUpload)
                {
                    data = FenveNor.DataConverter.AppendArrays(data, FenveNor.DataConverter.SStringToBytes(this.UploadType));
                    data = FenveNor.DataConverter.AppendArrays(data, FenveNor.DataConverter.UShortToBytes((UInt16)this.Files.Count));
                    foreach (var i in this.Files)
                    {
                        byte[] mb = i.GetSendData();
                        data = FenveNor.DataConverter.AppendArrays(data, FenveNor.DataConverter.Int1ToBytes(mb.Length));
                        data = FenveNor.DataConverter.AppendArrays(data, mb);
                    }
                }
                if (this.State == OtherUploadState.FileUpload || this.State == OtherUploadState.FileUploadState)
                {
                    data = FenveNor.DataConverter.AppendArrays(data, FenveNor.DataConverter.SStringToBytes(this.UploadType));
                    data = FenveNor.DataConverter.AppendArrays(data, new byte[] { (byte)(this.FileState ? 1 : 0) });
                    data = FenveNor.DataConverter.AppendArrays(data, this.File.GetSendData());
                }
                return data;
            }
        }

        /// <summary>
        /// Concatenation of TransferConainter items with no count or separator; the reader keeps
        /// parsing items until the buffer is used up.
        /// </summary>
        public struct MultiTransferContainer
        {
            public List<TransferConainter> Items;

            /// <summary>
            /// Starts only when a byte is left, then parses TransferConainter items for as long as
            /// at least one byte remains. The container therefore has to occupy the end of the
            /// buffer, and each item parse has to advance Pointer for the loop to finish.
            /// </summary>
            public MultiTransferContainer(byte[] Data, ref int Pointer)
            {
                this.Items = new List<TransferConainter>();
                if (Data.Length >= Pointer + 1)
                {
                    do
                    {
                        this.Items.Add(new TransferConainter(Data, ref Pointer));
                    } while (Data.Length >= Pointer + 1);
                }
            }

            /// <summary>
            /// An empty Items list produces an empty array, which the constructor reads back as an
            /// empty list.
            /// </summary>
            public byte[] GetSendData()
            {
                byte[] data = new byte[0];

                foreach (var i in this.Items)
                {
                    data = FenveNor.DataConverter.AppendArrays(data, i.GetBytes());
                }

                return data;
            }

            /// <summary>
            /// Labels each item C0, C1 and so on, and passes OutData on to each item's own text.
            /// </summary>
            public string ToHumanReadableString(Boolean OutData = false)
            {
                var rs = "[MultiTransferContainer]";

                Int32 i = 0;
                foreach (var c in this.Items)
                {
                    rs += " [C" + i.ToString() + "] " + c.ToMinHumanReadableString(OutData);
                    i++;
                }

                return rs;
            }


        }


        /// <summary>
        /// A list of ConfigItem entries laid end to end with no count. As with
        /// MultiTransferContainer, the reader parses entries until no bytes remain, so a config
        /// block has to be the last thing in its buffer.
        /// </summary>
        [Serializable()]
        public struct Config
        {
            public List<ConfigItem> Items;

            /// <summary>
            /// Converts each item in list order; an empty Items list gives an empty result.
            /// </summary>
            public List<JsonData.MivevioConfig> ToNewInter()
            {
                List<JsonData.MivevioConfig> cl = new List<JsonData.MivevioConfig>();
                foreach (ConfigItem ci in this.Items)
                {
                    cl.Add(ci.ToNewInter());
                }
                return cl;
            }

            /// <summary>
            /// Loops while at least one byte remains, and each ConfigItem consumes its type, its
            /// optional index and its length-prefixed data.
            /// </summary>
            public Config(byte[] Data, ref int Pointer)
            {
                this.Items = new List<ConfigItem>();
                if (Data.Length >= Pointer + 1)
                {
                    do
                    {
                        this.Items.Add(new ConfigItem(Data, ref Pointer));
                    } while (Data.Length >= Pointer + 1);
                }
            }

            /// <summary>
            /// Concatenates the items in list order; an empty list yields zero bytes.
            /// </summary>
            public byte[] GetSendData()
            {
                byte[] data = new byte[0];

                foreach (var i in this.Items)
                {
                    data = FenveNor.DataConverter.AppendArrays(data, i.GetSendData());
                }
                return data;
            }
        }

        /// <summary>
        /// Sent as the first byte of each ConfigItem; Base is the only type written without an
        /// index string.
        /// </summary>
        public enum ConfigDataType
        {
            None,
            Base,
            Profil,
            Other,
            DeleteProfil,
            OnlyLocalData
        }

        /// <summary>
        /// One configuration entry: a type byte, an index string for every type except Base, a
        /// 32-bit length, and that many bytes of content.
        /// </summary>
        [Serializable()]
        public struct ConfigItem
        {
            public ConfigDataType Type;
            public string Index;
            public byte[] Data;

            /// <summary>
            /// Copies the index and the same data array reference, and names the type: Base "main",
            /// Profil "profile", Other "other", OnlyLocalData "localdata", DeleteProfil
            /// "removeprofile". None has no case, so type stays null.
            /// </summary>
            public JsonData.MivevioConfig ToNewInter()
            {
                JsonData.MivevioConfig nci = new JsonData.MivevioConfig();
                nci.data = this.Data;
                nci.index = this.Index;
                switch (this.Type)
                {
                    case ConfigDataType.Base:
                        nci.type = "main";
                        break;
                    case ConfigDataType.Profil:
                        nci.type = "profile";
                        break;
                    case ConfigDataType.Other:
                        nci.type = "other";
                        break;
                    case ConfigDataType.OnlyLocalData:
                        nci.type = "localdata";
                        break;
                    case ConfigDataType.DeleteProfil:
                        nci.type = "removeprofile";
                        break;
                }
                return nci;
            }

            /// <summary>
            /// Example: a Base type byte, length 3 and three content bytes give Index "" and a
            /// 3-byte Data, with Pointer advanced past the type byte, the length field and those 3
            /// bytes. With length 0, Data stays an empty array and nothing is copied.
            /// </summary>
            public ConfigItem(byte[] Data, ref int Pointer)
            {
                this.Type = ConfigDataType.None;
                this.Index = "";
                this.Data = new byte[0];
                if (Data.Length >= Pointer + 1)
                {
                    this.Type = (ConfigDataType)Data[Pointer]; Pointer += 1;
                    if (this.Type != ConfigDataType.Base)
                    {
                        this.Index = FenveNor.DataConverter.BytesToSString(Data, ref Pointer);
                    }
                    UInt32 l = FenveNor.DataConverter.BytesToUInt(Data, ref Pointer);
                    if (l > 0)
                    {
                        this.Data = new byte[l];
                        Array.Copy(Data, Pointer, this.Data, 0, l);
                        Pointer += (Int32)l;
                    }
                }
            }

            /// <summary>
            /// The length is always written, even for empty data, so the reader knows where the
            /// next item begins. Content bytes follow only when there are some.
            /// </summary>
            public byte[] GetSendData()
            {
                byte[] data = new byte[] { (byte)this.Type };
                if (this.Type != ConfigDataType.Base)
                {
                    data = FenveNor.DataConverter.AppendArrays(data, FenveNor.DataConverter.SStringToBytes(this.Index));
                }
                data = FenveNor.DataConverter.AppendArrays(data, FenveNor.DataConverter.UIntToBytes((UInt32)this.Data.Length));
                if (this.Data.Length > 0)
                {
                    data = FenveNor.DataConverter.AppendArrays(data, this.Data);
                }

                return data;
            }
        }
    }
}
