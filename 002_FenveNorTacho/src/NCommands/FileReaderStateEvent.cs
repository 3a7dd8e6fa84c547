/*
 * Event and command models exchanged for file drives, card readers, company-card smart card
 * traffic and data uploads. Their From methods convert from the older Commands types and, for
 * SmartCardCommand, also from a raw unit message. ReaderStateEvent.From chooses which members to
 * fill based on the event type. SmartCardCommand maps between type strings and
 * CompanyCardCommandType in both directions. UploadDataEvent.From builds its file info through
 * DownloadDataFileInfo and hashes the data when no crc was given.
 */
using System;
using System.IO;

namespace FenveNor.Tacho.NCommands
{
    /// <summary>
    /// Plain state holder for a drive-based reader; it has no conversion method, so every member is
    /// assigned by callers.
    /// </summary>
    public class FileReaderStateEvent
    {
        public FileReaderStateEvent() { }
        public string drivetype { set; get; }
        public string drivename { set; get; }
        /// <summary>
        /// removable|cd - тоько эти тискы смотрим
        /// </summary>
        public string detecteddrivetype { set; get; }
        public string state { set; get; }
        public string datastate { set; get; }
    
        public DownloadDataFileInfo datainfo { set; get; }

    }
    public class ReaderStateEvent
    {
        public ClientReader reader { set; get; }
        public ReaderStateRow readerstate { set; get; }
        /// <summary>
        /// Уникальный и постоянный идентификатор, формат: VID|VIN|type|serial|name
        /// </summary>
        public string readerkey { set; get; }
        public string profilename { set; get; }
        public string type {set;get;}

        public byte [] filedata {set;get;}
        /// <summary>
        /// Null or empty file data is left out of serialized output.
        /// </summary>
        public bool ShouldSerializefiledata() { return filedata != null && filedata.Length > 0; }
        public DownloadDataFileInfo datainfo { set; get; }
        public string datastate { set; get; }
        /// <summary>
        /// readerkey and reader are set for every event type. The branches below add only the
        /// members that belong to the event's type, and a type that matches none of them leaves the
        /// rest null.
        /// </summary>
        public static ReaderStateEvent From(Commands.ReaderStateEvent data)
        {
            ReaderStateEvent result = new ReaderStateEvent()
            {
                readerkey =DataHelper.GetSetStringValue( data.ReaderKey),
                reader = NCommands.ClientReader.From(data.Reader)

            };

            if (data.Type == FenveNor.Tacho.Commands.ReaderStateEventType.ReaderState) result.readerstate = NCommands.ReaderStateRow.From(data.State);
            // An RFID tag is reported as file info, with the tag in ident and the fixed values
            // RFIDTag and RFID in filetype and type.
            if (data.Type == FenveNor.Tacho.Commands.ReaderStateEventType.RFIDTag) result.datainfo = new DownloadDataFileInfo()
            {
            ident=DataHelper.GetSetStringValue( data.RFIDTag),
                filetype="RFIDTag",
                type = "RFID"
            };
            if (data.Type == FenveNor.Tacho.Commands.ReaderStateEventType.ReaderFileUpload)
            {
                
                // FileState true becomes finish and false becomes error, the same words
                // CommandState uses. datainfo and the raw bytes both come from data.File, which
                // must be non-null here.
                result.datastate = data.FileState?"finish":"error";
                result.datainfo = DownloadDataFileInfo.From(data.File);
                result.filedata = data.File.Data;
            }



            return result;
        }
    }

    public class SmartCardCommand
    {
        public SmartCardCommand() { }
        /// <summary>
        /// Данные к карте
        /// </summary>
        public byte[] request { get; set; }
        /// <summary>
        /// request and response are omitted from output when null or empty, and ToOld uses the same
        /// tests to decide whether to copy them.
        /// </summary>
        public bool ShouldSerializerequest() { if (request == null || request.Length == 0) return false; return true; }
        /// <summary>
        /// Данные от карты
        /// </summary>
        public byte[] response { get; set; }
        public bool ShouldSerializeresponse() { if (response == null || response.Length == 0) return false; return true; }
        public string reader { set; get; }
        public string usedreader { get; set; }

        public string type { set; get; }
        public uint vehicleid { set; get; }
        public string vehiclename { set; get; }
        public string error { set; get; }
        /// <summary>
        /// fromunit true copies request into Data and false copies response; a null or empty array
        /// leaves Data unset. A type string outside the five known ones leaves Type at its default
        /// value.
        /// </summary>
        public Commands.CompanyCardCommand ToOld(bool fromunit)
        {
            FenveNor.Tacho.Commands.CompanyCardCommand result = new FenveNor.Tacho.Commands.CompanyCardCommand() {
            Cid=vehicleid,
            CarName=DataHelper.GetSetStringValue2(vehiclename)
            };
            if (fromunit)
            {
                if (ShouldSerializerequest()) result.Data = request;
            }
            else
            {
                if (ShouldSerializeresponse()) result.Data = response;
            }
            if (type == "GetATR") result.Type = Tacho.Commands.CompanyCardCommandType.GetATR;
            if (type == "APDU") result.Type = Tacho.Commands.CompanyCardCommandType.UserCommand;
            if (type == "resetcard") result.Type = Tacho.Commands.CompanyCardCommandType.ResetComanyCard;
            if (type == "authok") result.Type = Tacho.Commands.CompanyCardCommandType.TachoAuthOk;
            if (type == "autherror") result.Type = Tacho.Commands.CompanyCardCommandType.TachoAuthError;
            return result;
        }
        /// <summary>
        /// Builds a command from a raw unit message. Vehicle id and name are not available there
        /// and stay unset, and reader is always CompanyCardReader.
        /// </summary>
        public static SmartCardCommand From(FenveNor.Tacho.Units.UnitTransferConainter Data)
        {
            SmartCardCommand result = new SmartCardCommand() {
            reader="CompanyCardReader"
            };
            switch (Data.Command)
            {
                // The payload must have at least one byte, otherwise Data.Data[0] throws
                // IndexOutOfRangeException. A first byte of 6 gives authok; any other value gives
                // autherror.
                case FenveNor.Tacho.Units.UnitCommandCode.AuthenticationResult: if (Data.Data[0] == 6) result.type = "authok"; else result.type = "autherror"; break;
                // Only the APDU case carries the payload, stored as request; GetATR carries no
                // data.
                case FenveNor.Tacho.Units.UnitCommandCode.CompanyCardCommand: result.type = "APDU"; result.request = Data.Data;  break;
                case FenveNor.Tacho.Units.UnitCommandCode.GetATR: result.type = "GetATR";  break;
                // The remaining codes leave type null, so ToOld on the result leaves the old Type
                // at its default.
                case FenveNor.Tacho.Units.UnitCommandCode.None: break;
                case FenveNor.Tacho.Units.UnitCommandCode.UnitLogin: break;
                case FenveNor.Tacho.Units.UnitCommandCode.ACKorNACK: break;
                case FenveNor.Tacho.Units.UnitCommandCode.ATR: break;
                case FenveNor.Tacho.Units.UnitCommandCode.CompanyCardCommandResult: break;
                case FenveNor.Tacho.Units.UnitCommandCode.LastCommandToUnit: break;
                case FenveNor.Tacho.Units.UnitCommandCode.Unknown: break;

            }
            return result;
        }
        /// <summary>
        /// Reverse of ToOld: FromUnitRequest decides whether Data goes into request or response.
        /// Calling From and then ToOld with the same flag carries non-empty data and the five
        /// mapped types across unchanged; for example, UserCommand becomes APDU and then
        /// UserCommand again.
        /// </summary>
        public static SmartCardCommand From(FenveNor.Tacho.Commands.CompanyCardCommand Data,bool FromUnitRequest)
        {
            SmartCardCommand result = new SmartCardCommand() {
            vehicleid=Data.Cid,
            vehiclename=DataHelper.GetSetStringValue(Data.CarName),
            reader="CompanyCardReader"
            };
            if (FromUnitRequest) result.request = Data.Data;
            else result.response = Data.Data;

            if (Data.Type == FenveNor.Tacho.Commands.CompanyCardCommandType.GetATR) result.type = "GetATR";
            if (Data.Type == FenveNor.Tacho.Commands.CompanyCardCommandType.UserCommand) result.type = "APDU";
            if (Data.Type == FenveNor.Tacho.Commands.CompanyCardCommandType.ResetComanyCard) result.type = "resetcard";
            if (Data.Type == FenveNor.Tacho.Commands.CompanyCardCommandType.TachoAuthOk) result.type = "authok";
            if (Data.Type == FenveNor.Tacho.Commands.CompanyCardCommandType.TachoAuthError) result.type = "autherror";

            return result;
        }
    }
    /// <summary>
    /// Upload event carrying one data file. From fills only reference, datainfo and filedata,
    /// leaving command, identifier, type, uploadtype, datastate and ccount null.
    /// </summary>
    public class UploadDataEvent
    {
        public UploadDataEvent() { }
        /// <summary>
        /// Ссылка из команды
        /// </summary>
        public string reference { set; get; }
        /// <summary>
        /// Команда
        /// </summary>
        public string command { set; get; }
        /// <summary>
        /// id автомобиля
        /// </summary>
        public string identifier {set;get;}
        /// <summary>
        /// Тип данных
        /// </summary>
        public string type { set; get; }
        /// <summary>
        /// External|Manual|Vehicle|SmartCard
        /// </summary>
        public string uploadtype { set; get; }
        
        /// <summary>
        /// Сами данные
        /// </summary>
        public byte [] filedata {set;get;}
        public string datastate { set; get; }
        // Картчиков загружено
        public string ccount { set; get; }

        public bool ShouldSerializefiledata() { return filedata != null && filedata.Length > 0; }
        public DownloadDataFileInfo datainfo { set; get; }

        public static UploadDataEvent From(FenveNor.Tacho.Commands.UploadFileRef data)
        {
            DownloadDataFileInfo di = DownloadDataFileInfo.From(data.File);
            // When the upload has bytes but no crc, crc is filled with the SHA-1 hex digest of
            // those bytes. crc therefore holds either the supplied value or a 40-character hash.
            if (String.IsNullOrEmpty(di.crc) && data.File.Data != null && data.File.Data.Length > 0) di.crc = di.SHA1StringHash(data.File.Data);
            // Ref is copied directly, without the GetSetStringValue step used for the other
            // strings.
            UploadDataEvent result = new UploadDataEvent() { reference=data.Ref,
            datainfo =di};
           
            result.filedata = data.File.Data;

            return result;
        }
    }
}
