/*
 * Turns a tachograph download file, whether bare or wrapped in an upload container, into one of
 * three results: the parser object itself, the parser's XML rendering, or a summary item giving
 * holder, number, readout time, activity span and certificate state. Each public method builds its
 * own parser and keeps everything in locals, so calls share no state and can come in any order.
 * TryGet and TryGetOnlyDDD run the same sequence: parse the bytes, grade the certificates, fill
 * card- or vehicle-specific fields, take the earliest and latest activity times, then pick a
 * readout time from the file name, the unit clock, the activity span or the file creation time.
 * TryGetOnlyDDD(path) only reads the bytes and hands them to its byte overload. ExUploadHelperItem
 * holds that overload's result and can be saved to a JSON file and read back.
 */
using FenveNor.Tacho;
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using Newtonsoft.Json;
using System.Security.Cryptography;

namespace PelnoNex.Service
{
    /// <summary>
    /// Has no fields, so a result depends only on the arguments and on the file contents; nested
    /// ExUploadHelperItem and the private Timestamp2DateTime helper serve the summary methods.
    /// </summary>
    public class DDDFileHelper
    {
        /// <summary>
        /// Returns the parser's XML output for one file. A .navfile name, or TryReadNavFile set to
        /// true, makes the method first try to unwrap an upload container and parse its payload.
        /// Any other path goes straight to the parser by file name. Exceptions from unwrapping and
        /// parsing are caught rather than passed on, and GenerateXmlFile is called whatever the
        /// parse outcome.
        /// </summary>
        public byte[] TryGetDDDXML(string File, bool TryReadNavFile = false)
        {
            // A fresh parser per call, so nothing parsed from an earlier file carries over into
            // this result.
            nav.DDD.Parser.DDDParser DDD = new nav.DDD.Parser.DDDParser();
            string PhaseMessage = "";

            // The non-short-circuit | evaluates both operands; with no side effects it acts like
            // ||. The flag forces the container attempt even without the extension, e.g. a file
            // named x.DDD with TryReadNavFile true is still tried as a container first.
            if (File.EndsWith(".navfile") | TryReadNavFile)
            {
                string name = "";
                byte[] data = new byte[0];
                try
                {
                    // Offset 0 means the container must start at the first byte of the file; the
                    // constructor takes the offset by ref, but its value is not read afterward.
                    Int32 offset = 0;
                    var navFile = new FenveNor.Tacho.ExtCommands.UploadFile(System.IO.File.ReadAllBytes(File), ref offset);
                    data = navFile.File.Data;
                    name = navFile.File.Name;
                }
                catch (Exception e)
                {
                    // Fallback when the container cannot be read: treat the file as a bare
                    // download using its own bytes and file name, and keep the exception text so
                    // the check below can decide whether to parse.
                    data = System.IO.File.ReadAllBytes(File);
                    name = new FileInfo(File).Name;
                    PhaseMessage = "UploadFile Phase error: " + e.ToString();
                }
                // Parse when unwrapping worked, or always when the caller forced container mode.
                // So with TryReadNavFile true a failed unwrap still parses the raw bytes, while a
                // failed .navfile without the flag is left unparsed. The value ParseFile returns
                // replaces the unwrap error text.
                if (PhaseMessage == "" | TryReadNavFile)
                {
                    try
                    {
                        // Every ParseFile call in this class passes the same three booleans, so
                        // all entry points parse with the same options; change them together or
                        // the methods will disagree about the same file.
                        PhaseMessage = DDD.ParseFile(data, name, false, false, true);
                    }
                    catch (Exception e)
                    {
                        PhaseMessage = "DDD Phase error: " + e.ToString();
                    }
                }
            }
            else
            {
                try
                {
                    // Path overload: the parser is given the file name and reads the file itself,
                    // so no bytes are loaded here.
                    PhaseMessage = DDD.ParseFile(File, false, false, true);
                }
                catch (Exception e)
                {
                    PhaseMessage = "DDD Phase error: " + e.ToString();
                }
            }

            if ((DDD.cardUnitClass == null) || (DDD.cardUnitClass.ef_identification == null))
            {
                if (DDD.vehicleUnitClass != null)
                {
                    var v_odo = DDD.vehicleUnitClass.vehicleOverview;
                }
            }

            return DDD.GenerateXmlFile();
        }
        /// <summary>
        /// Runs the same unwrap-and-parse sequence as TryGetDDDXML but returns the parser, so
        /// callers can read cardUnitClass or vehicleUnitClass directly. The two methods repeat the
        /// container logic line for line, so a change to one has to be copied to the other to keep
        /// them returning matching data.
        /// </summary>
        public nav.DDD.Parser.DDDParser TryGetDDDParser(string File, bool TryReadNavFile = false)
        {
            nav.DDD.Parser.DDDParser DDD = new nav.DDD.Parser.DDDParser();
            string PhaseMessage = "";

            // Same test as in TryGetDDDXML: the extension or the flag routes the file through the
            // container reader.
            if (File.EndsWith(".navfile") | TryReadNavFile)
            {
                string name = "";
                byte[] data = new byte[0];
                try
                {
                    Int32 offset = 0;
                    // Container read from the first byte; its stored payload and stored name
                    // replace the disk bytes and disk name for parsing.
                    var navFile = new FenveNor.Tacho.ExtCommands.UploadFile(System.IO.File.ReadAllBytes(File), ref offset);
                    data = navFile.File.Data;
                    name = navFile.File.Name;
                }
                catch (Exception e)
                {
                    // On a container failure the raw file bytes and its name on disk are used, and
                    // the error text is kept.
                    data = System.IO.File.ReadAllBytes(File);
                    name = new FileInfo(File).Name;
                    PhaseMessage = "UploadFile Phase error: " + e.ToString();
                }
                // With the flag set, parsing still runs after a failed unwrap; without it, a
                // broken .navfile leaves the parser empty.
                if (PhaseMessage == "" | TryReadNavFile)
                {
                    try
                    {
                        PhaseMessage = DDD.ParseFile(data, name, false, false, true);
                    }
                    catch (Exception e)
                    {
                        PhaseMessage = "DDD Phase error: " + e.ToString();
                    }
                }
            }
            else
            {
                try
                {
                    // Non-container path: the parser reads the file by name.
                    PhaseMessage = DDD.ParseFile(File, false, false, true);
                }
                catch (Exception e)
                {
                    PhaseMessage = "DDD Phase error: " + e.ToString();
                }
            }

            if ((DDD.cardUnitClass == null) || (DDD.cardUnitClass.ef_identification == null))
            {
                if (DDD.vehicleUnitClass != null)
                {
                    var v_odo = DDD.vehicleUnitClass.vehicleOverview;
                }
            }

            // Returned even when parsing threw, so callers must null-check cardUnitClass and
            // vehicleUnitClass before reading them, as TryGet does below.
            return DDD;
        }
        /// <summary>
        /// Builds an UploadHelperItem for one file together with the upload container record (Uplf)
        /// that describes it. TryReadUploadFile lets a file without the .navfile extension be read
        /// as a bare inner upload record; ExportDataForUpload decides whether raw bytes are copied
        /// into the record on the paths that build it from disk metadata. The item keeps its
        /// placeholder values unless the parse yields a card with identification, a vehicle
        /// overview, or a company or control card without identification.
        /// </summary>
        public UploadHelperItem TryGet(string File, bool TryReadUploadFile = false, bool ExportDataForUpload = false)
        {
            // Name and UTC creation time of the file on disk feed the fallback record whenever no
            // container supplies them.
            FileInfo _FILE = new FileInfo(File);
            // Every field starts at a defined placeholder, so a file that cannot be parsed still
            // yields a complete item: type "?", empty strings, MinValue for each date and
            // PhaseState false.
            UploadHelperItem ReturnItem = new UploadHelperItem
            {
                FullFile = File,
                File = _FILE.Name,
                Type = "?",
                ReadoutTime = DateTime.MinValue,
                FirstData = DateTime.MinValue,
                LastData = DateTime.MinValue,
                FirstName = "",
                Surname = "",
                PhaseMessage = "",
                Number = "",
                Name = "",
                PhaseState = false
            };
            nav.DDD.Parser.DDDParser DDD = new nav.DDD.Parser.DDDParser();
            // upf is the container record that ends up in Uplf. Each path below either replaces it
            // from the file or fills its inner File with name, creation time and Source Unknown,
            // before the readout-time logic reads upf.File.Name.
            FenveNor.Tacho.ExtCommands.UploadFile upf = new FenveNor.Tacho.ExtCommands.UploadFile();

            // Latest next-calibration date over the vehicle calibration records; it stays MinValue
            // for card files.
            DateTime NextCalibration = DateTime.MinValue;
            // DTC takes the vehicle unit's own current date-time when that is set, and at the end
            // it overrides every other readout time.
            DateTime DTC = DateTime.MinValue;
            DateTime Dl_penult;
            // The Read_*, Erw_* and Warn_Lock locals describe the last download compared with the
            // latest company lock; only the vehicle branch fills them, and they are copied into
            // the item at the end.
            string Read_Name = "";
            string Read_Number = "";
            string Dn_penult = "";
            String On_penult = "";
            string Erw_Name = "";
            string Erw_Number = "";
            bool Warn_Lock = false;


            // Two container forms are handled. A .navfile name is read as the outer container
            // (ExtCommands.UploadFile), while TryReadUploadFile on any other name reads the inner
            // record (Commands.UploadFile) straight from the file and attaches it to an otherwise
            // default outer object.
            if (ReturnItem.File.EndsWith(".navfile") | TryReadUploadFile)
            {
                string name = "";
                byte[] data = new byte[0];
                if (ReturnItem.File.EndsWith(".navfile"))
                {
                    try
                    {
                        Int32 offset = 0;
                        // On success both the payload bytes and the name come from the container,
                        // so the name used for parsing and for the readout-time name rules is the
                        // one stored inside, not the path on disk.
                        upf = new FenveNor.Tacho.ExtCommands.UploadFile(System.IO.File.ReadAllBytes(File), ref offset);
                        data = upf.File.Data;
                        name = upf.File.Name;
                    }
                    catch (Exception e)
                    {
                        // The outer record gets source None and empty info, then its inner record
                        // is rebuilt from disk metadata as an upload of unknown source. Raw bytes
                        // are copied into it only when ExportDataForUpload is set.
                        upf.Src = FenveNor.Tacho.ExtCommands.UploadSourceType.None;
                        upf.SrcInfo = new FenveNor.Tacho.ExtCommands.UploadInfo();
                        upf.File = new FenveNor.Tacho.Commands.UploadFile();

                        data = System.IO.File.ReadAllBytes(File);
                        name = _FILE.Name;
                        if (ExportDataForUpload)
                        {
                            upf.File.Data = data;
                        }
                        upf.File.Source = FenveNor.Tacho.Commands.UploadFileSource.Unknown;
                        upf.File.Createt = _FILE.CreationTimeUtc;
                        upf.File.Name = _FILE.Name;

                        // Storing the exception text makes PhaseMessage non-empty, which skips the
                        // parse further down for this file.
                        ReturnItem.PhaseMessage = "UploadFile Phase error: " + e.ToString();
                    }
                }
                else if (TryReadUploadFile)
                {
                    try
                    {
                        Int32 offset = 0;
                        // Only the inner record is read here; the outer Src and SrcInfo stay as
                        // the default constructor left them.
                        upf.File = new FenveNor.Tacho.Commands.UploadFile(System.IO.File.ReadAllBytes(File), ref offset);
                        data = upf.File.Data;
                        name = upf.File.Name;
                    }
                    catch (Exception e)
                    {
                        // Same fallback as for a broken .navfile: describe the file from disk
                        // metadata and keep the exception text so parsing is skipped.
                        upf.Src = FenveNor.Tacho.ExtCommands.UploadSourceType.None;
                        upf.SrcInfo = new FenveNor.Tacho.ExtCommands.UploadInfo();
                        upf.File = new FenveNor.Tacho.Commands.UploadFile();

                        data = System.IO.File.ReadAllBytes(File);
                        name = _FILE.Name;
                        if (ExportDataForUpload)
                        {
                            upf.File.Data = data;
                        }
                        upf.File.Source = FenveNor.Tacho.Commands.UploadFileSource.Unknown;
                        upf.File.Createt = _FILE.CreationTimeUtc;
                        upf.File.Name = _FILE.Name;

                        ReturnItem.PhaseMessage = "UploadFile Phase error: " + e.ToString();
                    }
                }
                // Parse only if unwrapping succeeded; unlike TryGetDDDXML with its flag, a failed
                // unwrap here is not followed by a parse of the raw bytes.
                if (ReturnItem.PhaseMessage == "")
                {
                    try
                    {
                        // The parser's returned text becomes PhaseMessage; a throw is turned into
                        // a "DDD Phase error" text instead.
                        ReturnItem.PhaseMessage = DDD.ParseFile(data, name, false, false, true);
                    }
                    catch (Exception e)
                    {
                        ReturnItem.PhaseMessage = "DDD Phase error: " + e.ToString();
                    }
                }
            }
            else
            {
                // Plain download file: the outer record gets source None and empty info up front.
                // Success and failure of the parse then build the same inner record from disk
                // metadata, so upf.File describes the file either way.
                upf.Src = FenveNor.Tacho.ExtCommands.UploadSourceType.None;
                upf.SrcInfo = new FenveNor.Tacho.ExtCommands.UploadInfo();
                try
                {
                    // ParseFile runs before the inner record is created, so if it throws those
                    // lines are skipped and the catch block builds the record instead.
                    ReturnItem.PhaseMessage = DDD.ParseFile(File, false, false, true);
                    upf.File = new FenveNor.Tacho.Commands.UploadFile();
                    if (ExportDataForUpload)
                    {
                        // The bytes are read a second time here, separately from the parse by
                        // path, and only when the caller asked for them.
                        upf.File.Data = System.IO.File.ReadAllBytes(File);
                    }
                    upf.File.Source = FenveNor.Tacho.Commands.UploadFileSource.Unknown;
                    upf.File.Createt = _FILE.CreationTimeUtc;
                    upf.File.Name = _FILE.Name;
                }
                catch (Exception e)
                {
                    // Parse failures keep the record intact so the file can still be named and
                    // dated; only the message records the failure.
                    ReturnItem.PhaseMessage = "DDD Phase error: " + e.ToString();

                    upf.File = new FenveNor.Tacho.Commands.UploadFile();
                    if (ExportDataForUpload)
                    {
                        upf.File.Data = System.IO.File.ReadAllBytes(File);
                    }
                    upf.File.Source = FenveNor.Tacho.Commands.UploadFileSource.Unknown;
                    upf.File.Createt = _FILE.CreationTimeUtc;
                    upf.File.Name = _FILE.Name;
                }
            }

            // Readout time from the file name, tried only when the container did not supply one.
            // This block handles the C_/DSP.C_ and BOX. naming schemes; the <number>_<seconds>
            // scheme needs the parsed card or vehicle number and is tried later in each branch.
            if (upf.File.ReadoutTime == DateTime.MinValue)
            {
                if (upf.File.Name.StartsWith("C_") || upf.File.Name.StartsWith("DSP.C_"))
                {
                    // The markers are matched in lower case, but extraction works on the
                    // upper-cased name. Example: a last underscore segment of x100x followed by 14
                    // digits and .DDD becomes X100X plus the digits plus .DDD; removing .DDD and
                    // X100X leaves the 14 digits, which are parsed as yyyyMMddHHmmss.
                    if ((upf.File.Name.Contains("_x100x")) || (upf.File.Name.Contains("_x200x")))
                    {
                        var DATASTRING = upf.File.Name.ToUpper().Split('_')[upf.File.Name.ToUpper().Split('_').Length - 1].Replace(".DDD", "").Replace("X100X", "").Replace("X200X", "");
                        try
                        {
                            // ParseExact with a null provider uses the current culture. The parsed
                            // value has unspecified kind, and ToUniversalTime treats that as local
                            // time, so the stored value shifts by the machine's UTC offset. A
                            // segment in the wrong shape throws, is ignored, and leaves
                            // ReadoutTime at MinValue.
                            upf.File.ReadoutTime = DateTime.ParseExact(DATASTRING, "yyyyMMddHHmmss", null).ToUniversalTime();
                        }
                        catch (Exception) { }
                    }
                }
                // BOX names carry Unix seconds as their last dot-separated segment, e.g.
                // BOX.A.1000 gives 1000 seconds after the epoch start. A name already ending in
                // .DDD has DDD as its last segment, which fails TryParse, so no time is taken from
                // it.
                if (upf.File.Name.StartsWith("BOX."))
                {
                    var Timestampstring = upf.File.Name.Split('.')[upf.File.Name.Split('.').Length - 1];
                    long Timestamp = 0;
                    if (long.TryParse(Timestampstring, out Timestamp))
                    {
                        // Zero and negative values are skipped, leaving the readout time to the
                        // later fallbacks.
                        if (Timestamp > 0)
                        {
                            try
                            {
                                upf.File.ReadoutTime = Timestamp2DateTime(Timestamp);
                            }
                            catch (Exception) { }
                        }
                    }


                    // Names without a recognised extension get .DDD appended, e.g. BOX.A.1000
                    // becomes BOX.A.1000.DDD. This renames the record only, not the file on disk,
                    // and the test is case-sensitive, so a lower-case .ddd still gets the suffix.
                    if ((!upf.File.Name.EndsWith(".DDD")) && (!upf.File.Name.EndsWith(".XDT")))
                    {
                        upf.File.Name = upf.File.Name + ".DDD";
                    }
                }
            }

            #region Activity Date
            // DM and DX collect the earliest and latest activity instants. Starting DM at MaxValue
            // and DX at MinValue means the first usable instant replaces both; if none is found
            // they are both set to MinValue below. AcCount totals activity change entries over all
            // days.
            DateTime DM = DateTime.MaxValue;
            DateTime DX = DateTime.MinValue;
            long AcCount = 0;
            // CertificateState stays false unless one of the two grading branches finds valid
            // data; at the end it becomes the item's PhaseState.
            ReturnItem.CertificateState = false;
            // Card with identification: copy the parser's verdicts. The CA flag goes to
            // IsGenuineCAorMSCertificate and the card flag to IsGenuineCardorVuCertificate; the
            // vehicle branch fills the same two fields from its MS and VU flags.
            if ((DDD.cardUnitClass != null) && (DDD.cardUnitClass.ef_identification != null))
            {
                ReturnItem.IsECPublicKeyAvailable = DDD.cardUnitClass.IsECPublicKeyAvailable;
                ReturnItem.InvalidDataFound = DDD.cardUnitClass.InvalidDataFound;
                ReturnItem.InvalidDataError = DDD.cardUnitClass.InvalidDataError;
                ReturnItem.IsGenuineCAorMSCertificate = DDD.cardUnitClass.IsGenuineCACertificate;
                ReturnItem.IsGenuineCardorVuCertificate = DDD.cardUnitClass.IsGenuineCardCertificate;

                // On invalid data the parse message is discarded and rebuilt as a comma-joined
                // list. Example: CA not genuine, card genuine and InvalidDataError "X" give
                // "CACertificate error, X". A flag counts as a failure whenever it is anything
                // other than true.
                ReturnItem.CertificateState = !DDD.cardUnitClass.InvalidDataFound;
                if (!ReturnItem.CertificateState)
                {
                    ReturnItem.PhaseMessage = "";
                    if (DDD.cardUnitClass.IsGenuineCACertificate != true)
                    {
                        ReturnItem.PhaseMessage = ReturnItem.PhaseMessage + (ReturnItem.PhaseMessage != "" ? ", " : "") + "CACertificate error";
                    }
                    if (DDD.cardUnitClass.IsGenuineCardCertificate != true)
                    {
                        ReturnItem.PhaseMessage = ReturnItem.PhaseMessage + (ReturnItem.PhaseMessage != "" ? ", " : "") + "CARDCertificate error";
                    }
                    if (!string.IsNullOrWhiteSpace(DDD.cardUnitClass.InvalidDataError))
                    {
                        ReturnItem.PhaseMessage = ReturnItem.PhaseMessage + (ReturnItem.PhaseMessage != "" ? ", " : "") + DDD.cardUnitClass.InvalidDataError;
                    }
                }
            }
            else if ((DDD.vehicleUnitClass != null) && (DDD.vehicleUnitClass.vehicleOverview != null))
            {
                ReturnItem.IsECPublicKeyAvailable = DDD.vehicleUnitClass.IsECPublicKeyAvailable;
                ReturnItem.InvalidDataFound = DDD.vehicleUnitClass.InvalidDataFound;
                ReturnItem.InvalidDataError = DDD.vehicleUnitClass.InvalidDataError;
                ReturnItem.IsGenuineCAorMSCertificate = DDD.vehicleUnitClass.IsGenuineMSCertificate;
                ReturnItem.IsGenuineCardorVuCertificate = DDD.vehicleUnitClass.IsGenuineVuCertificate;

                // Example: VU not genuine and a blank InvalidDataError give just "VUCertificate
                // error"; the separator is added only once text already exists.
                ReturnItem.CertificateState = !DDD.vehicleUnitClass.InvalidDataFound;
                if (!ReturnItem.CertificateState)
                {
                    ReturnItem.PhaseMessage = "";
                    if (DDD.vehicleUnitClass.IsGenuineMSCertificate != true)
                    {
                        ReturnItem.PhaseMessage = ReturnItem.PhaseMessage + (ReturnItem.PhaseMessage != "" ? ", " : "") + "MSCertificate error";
                    }
                    if (DDD.vehicleUnitClass.IsGenuineVuCertificate != true)
                    {
                        ReturnItem.PhaseMessage = ReturnItem.PhaseMessage + (ReturnItem.PhaseMessage != "" ? ", " : "") + "VUCertificate error";
                    }
                    if (!string.IsNullOrWhiteSpace(DDD.vehicleUnitClass.InvalidDataError))
                    {
                        ReturnItem.PhaseMessage = ReturnItem.PhaseMessage + (ReturnItem.PhaseMessage != "" ? ", " : "") + DDD.vehicleUnitClass.InvalidDataError;
                    }
                }
            }

            // Card without an identification file: the card type still sets the record type, and
            // company or control cards get PhaseState true here, so the final block copies the
            // summary into the item. Their final PhaseState is still CertificateState, which stays
            // false because grading above needs identification.
            if ((DDD.cardUnitClass != null) && (DDD.cardUnitClass.ef_identification == null))
            {
                if (DDD.cardUnitClass.ef_application_identification.cardType == nav.DDD.DDDClass.EquipmentType.COMPANY_CARD)
                {
                    ReturnItem.PhaseState = true;
                    upf.File.Type = FenveNor.Tacho.Commands.EquipmentType.CompanyCard;
                }
                if (DDD.cardUnitClass.ef_application_identification.cardType == nav.DDD.DDDClass.EquipmentType.DRIVER_CARD)
                {
                    upf.File.Type = FenveNor.Tacho.Commands.EquipmentType.DriverCard;
                }
                if (DDD.cardUnitClass.ef_application_identification.cardType == nav.DDD.DDDClass.EquipmentType.CONTROL_CARD)
                {
                    ReturnItem.PhaseState = true;
                    upf.File.Type = FenveNor.Tacho.Commands.EquipmentType.ControlCard;
                }
                if (DDD.cardUnitClass.ef_application_identification.cardType == nav.DDD.DDDClass.EquipmentType.WORKSHOP_CARD)
                {
                    upf.File.Type = FenveNor.Tacho.Commands.EquipmentType.WorkshopCard;
                }
            }
            // Card with identification: always counts as a recognised download, whatever its
            // certificate state.
            if ((DDD.cardUnitClass != null) && (DDD.cardUnitClass.ef_identification != null))
            {
                ReturnItem.PhaseState = true;
                // The card number becomes the record number; it drives the <number>_<seconds> name
                // rule just below and ReturnItem.Number at the end.
                upf.File.Number = DDD.cardUnitClass.ef_identification.cardIdentification.cardNumber.ToString();

                if (upf.File.ReadoutTime == DateTime.MinValue)
                {
                    // Name rule <card number>_<Unix seconds>.DDD or .XDT, compared
                    // case-insensitively. Example: for number ABC and name abc_1000.ddd, the last
                    // upper-cased underscore segment is 1000.DDD, which gives 1000 seconds after
                    // the epoch start. A number that itself contains an underscore still works,
                    // because only the last segment is used.
                    if (upf.File.Name.ToUpper().StartsWith(upf.File.Number.ToUpper() + "_"))
                    {
                        if (upf.File.Name.ToUpper().EndsWith(".XDT") || upf.File.Name.ToUpper().EndsWith(".DDD"))
                        {
                            var DATASTRING = upf.File.Name.ToUpper().Split('_')[upf.File.Name.ToUpper().Split('_').Length - 1].Replace(".XDT", "").Replace(".DDD", "");
                            long Timestamp = 0;
                            if (long.TryParse(DATASTRING, out Timestamp))
                            {
                                if (Timestamp > 0)
                                {
                                    try
                                    {
                                        upf.File.ReadoutTime = Timestamp2DateTime(Timestamp);
                                    }
                                    catch (Exception) { }
                                }
                            }
                        }
                    }
                }

                if (DDD.cardUnitClass.ef_driver_activity_data != null)
                {
                    if (DDD.cardUnitClass.ef_driver_activity_data.cardDriverActivity != null)
                    {
                        if ((DDD.cardUnitClass.ef_driver_activity_data.cardDriverActivity.activityDailyRecords != null) && (DDD.cardUnitClass.ef_driver_activity_data.cardDriverActivity.activityDailyRecords.Count > 0))
                        {
                            // Each daily record dated after the year 1970 places every change
                            // entry at the record date plus its minute offset, and those instants
                            // widen DM and DX. Example: day D with entries at 0 and 480 minutes
                            // moves DM down to D plus 0 minutes and DX up to D plus 480 minutes if
                            // they lie outside the current span. Records dated 1970 or earlier are
                            // skipped.
                            foreach (var DR in DDD.cardUnitClass.ef_driver_activity_data.cardDriverActivity.activityDailyRecords)
                            {
                                DateTime DDR = DR.activityRecordDate.getTimeRealDate();
                                int time = 0;
                                if (DDR.Year > 1970)
                                {
                                    if (DR.activityChangeInfo.Count > 0)
                                    {
                                        // AcCount counts change entries, not days; a day with
                                        // three entries adds 3.
                                        AcCount += DR.activityChangeInfo.Count;
                                        foreach (var CI in DR.activityChangeInfo)
                                        {
                                            time = time + CI.time;
                                            DateTime DA = DDR.AddMinutes(CI.time);
                                            var DDA = DA.Year;

                                            if (DA < DM)
                                            {
                                                DM = DA;
                                            }
                                            if (DA > DX)
                                            {
                                                DX = DA;
                                            }
                                        }
                                    }
                                    else
                                    {
                                        // A day without change entries still widens the span to
                                        // the record date itself.
                                        if ((DDR > DX) && (DM > DateTime.MinValue))
                                        {
                                            DX = DDR;
                                        }
                                        if (DDR < DM)
                                        {
                                            DM = DDR;
                                        }
                                    }
                                }
                            }
                        }
                    }
                }
                // No usable activity: DM is reset from MaxValue to MinValue so both ends read as
                // unknown instead of DM holding the maximum date.
                if (DX == DateTime.MinValue)
                {
                    DM = DateTime.MinValue;
                }
                // Card readout-time chain: a time from the file name, then the latest activity
                // instant, then the record's creation time.
                if (upf.File.ReadoutTime == DateTime.MinValue)
                {
                    if (DX > DateTime.MinValue)
                    {
                        upf.File.ReadoutTime = DX;
                    }
                }
                if (upf.File.ReadoutTime == DateTime.MinValue)
                {
                    upf.File.ReadoutTime = upf.File.Createt;
                }
                // Holder details by card type. A company card yields only Name; a driver card
                // yields first name and surname; control and workshop cards can yield both the
                // person and the organisation name. The record type is set again here whatever the
                // earlier block chose.
                if (DDD.cardUnitClass.ef_application_identification.cardType == nav.DDD.DDDClass.EquipmentType.COMPANY_CARD)
                {
                    if ((DDD.cardUnitClass.ef_identification.companyCardHolderIdentification != null) && (DDD.cardUnitClass.ef_identification.companyCardHolderIdentification.companyName != null))
                    {
                        ReturnItem.Name = DDD.cardUnitClass.ef_identification.companyCardHolderIdentification.companyName.ToString();
                    }
                    upf.File.Type = FenveNor.Tacho.Commands.EquipmentType.CompanyCard;
                }
                if (DDD.cardUnitClass.ef_application_identification.cardType == nav.DDD.DDDClass.EquipmentType.DRIVER_CARD)
                {
                    ReturnItem.FirstName = DDD.cardUnitClass.ef_identification.driverCardHolderIdentification.cardHolderName.holderFirstNames.ToString();
                    ReturnItem.Surname = DDD.cardUnitClass.ef_identification.driverCardHolderIdentification.cardHolderName.holderSurname.ToString();
                    upf.File.Type = FenveNor.Tacho.Commands.EquipmentType.DriverCard;
                }
                if (DDD.cardUnitClass.ef_application_identification.cardType == nav.DDD.DDDClass.EquipmentType.CONTROL_CARD)
                {
                    if ((DDD.cardUnitClass.ef_identification.controlCardHolderIdentification != null) && (DDD.cardUnitClass.ef_identification.controlCardHolderIdentification.controlBodyName != null))
                    {
                        ReturnItem.Name = DDD.cardUnitClass.ef_identification.controlCardHolderIdentification.controlBodyName.ToString();
                    }
                    if ((DDD.cardUnitClass.ef_identification.controlCardHolderIdentification != null) && (DDD.cardUnitClass.ef_identification.controlCardHolderIdentification.cardHolderName != null))
                    {
                        ReturnItem.FirstName = DDD.cardUnitClass.ef_identification.controlCardHolderIdentification.cardHolderName.holderFirstNames.ToString();
                        ReturnItem.Surname = DDD.cardUnitClass.ef_identification.controlCardHolderIdentification.cardHolderName.holderSurname.ToString();
                    }
                    upf.File.Type = FenveNor.Tacho.Commands.EquipmentType.ControlCard;
                }
                // Workshop cards fill both the holder's names and the workshop name, each only
                // when its part was parsed.
                if (DDD.cardUnitClass.ef_application_identification.cardType == nav.DDD.DDDClass.EquipmentType.WORKSHOP_CARD)
                {
                    if ((DDD.cardUnitClass.ef_identification.workshopCardHolderIdentification != null) && (DDD.cardUnitClass.ef_identification.workshopCardHolderIdentification.cardHolderName != null))
                    {
                        ReturnItem.FirstName = DDD.cardUnitClass.ef_identification.workshopCardHolderIdentification.cardHolderName.holderFirstNames.ToString();
                        ReturnItem.Surname = DDD.cardUnitClass.ef_identification.workshopCardHolderIdentification.cardHolderName.holderSurname.ToString();
                    }
                    if ((DDD.cardUnitClass.ef_identification.workshopCardHolderIdentification != null) && (DDD.cardUnitClass.ef_identification.workshopCardHolderIdentification.workshopName != null))
                    {
                        ReturnItem.Name = DDD.cardUnitClass.ef_identification.workshopCardHolderIdentification.workshopName.ToString();
                    }

                    upf.File.Type = FenveNor.Tacho.Commands.EquipmentType.WorkshopCard;
                }
            }
            else if ((DDD.vehicleUnitClass != null) && (DDD.vehicleUnitClass.vehicleOverview != null))
            {
                // Any vehicle overview marks the download as recognised, and
                // vehicleIdentificationNumber becomes the record number used for the name rule and
                // ReturnItem.Number.
                ReturnItem.PhaseState = true;
                upf.File.Type = FenveNor.Tacho.Commands.EquipmentType.VehicleUnit;
                upf.File.Number = DDD.vehicleUnitClass.vehicleOverview.vehicleIdentificationNumber.ToString();

                if ((DDD.vehicleUnitClass.vehicleTechnicalData != null) && (DDD.vehicleUnitClass.vehicleTechnicalData.vuCalibrationData != null) && (DDD.vehicleUnitClass.vehicleTechnicalData.vuCalibrationData.vuCalibrationRecords != null))
                {
                    // Keeps the latest next-calibration date over all records, skipping any whose
                    // raw timereal equals 0xFFFFFFFF. Example: records with next dates A earlier
                    // than B give B.
                    foreach (var s in DDD.vehicleUnitClass.vehicleTechnicalData.vuCalibrationData.vuCalibrationRecords)
                    {
                        if ((s.nextCalibrationDate.timereal != 0xFFFFFFFF) && (s.nextCalibrationDate.getTimeRealDate() > NextCalibration))
                        {
                            NextCalibration = s.nextCalibrationDate.getTimeRealDate();
                        }
                    }
                }
                // The *_penult values describe the download recorded in the overview: company or
                // workshop name (Mn), card number text (Dn), owner identification (On) and the
                // download day (Dl, with the time of day dropped by .Date).
                Dl_penult = DateTime.MinValue;
                On_penult = "";
                Dn_penult = "";
                String Mn_penult = "";
                if ((DDD.vehicleUnitClass.vehicleOverview.vuDownloadActivityData != null) && (DDD.vehicleUnitClass.vehicleOverview.vuDownloadActivityData.companyOrWorkshopName != null))
                {
                    Mn_penult = DDD.vehicleUnitClass.vehicleOverview.vuDownloadActivityData.companyOrWorkshopName.ToString();
                }
                String Nn_penult = "";
                if ((DDD.vehicleUnitClass.vehicleOverview.vuDownloadActivityData != null) && (DDD.vehicleUnitClass.vehicleOverview.vuDownloadActivityData.fullCardNumber != null))
                {
                    // Dl_penult is set only when a card number is present, so without one it stays
                    // MinValue and the lock comparison below never passes.
                    Dl_penult = DDD.vehicleUnitClass.vehicleOverview.vuDownloadActivityData.downloadingTime.getTimeRealDate().Date;
                    Dn_penult = DDD.vehicleUnitClass.vehicleOverview.vuDownloadActivityData.fullCardNumber.cardNumber.ToString();
                    On_penult = DDD.vehicleUnitClass.vehicleOverview.vuDownloadActivityData.fullCardNumber.cardNumber.ownerIdentification;
                }
                DateTime Dl_last = DateTime.MinValue;
                nav.DDD.DDDClass.VuCompanyLocksRecord Compl = new nav.DDD.DDDClass.VuCompanyLocksRecord();
                // Picks the company lock with the latest lock-out time. The strict > means that
                // among equal lock-out times the first record wins, and a lock whose lock-out time
                // is not after MinValue is never chosen.
                if ((DDD.vehicleUnitClass.vehicleOverview.vuCompanyLocksData != null) && (DDD.vehicleUnitClass.vehicleOverview.vuCompanyLocksData.noOfLocks > 0) && (DDD.vehicleUnitClass.vehicleOverview.vuCompanyLocksData.vuCompanyLocksRecords != null) && (DDD.vehicleUnitClass.vehicleOverview.vuCompanyLocksData.vuCompanyLocksRecords.Count > 0))
                {
                    foreach (var l in DDD.vehicleUnitClass.vehicleOverview.vuCompanyLocksData.vuCompanyLocksRecords)
                    {
                        if (l.lockOutTime.getTimeRealDate() > Dl_last)
                        {
                            Dl_last = l.lockOutTime.getTimeRealDate();
                            Compl = l;
                        }
                    }
                }
                // With a lock found, its company name and card number become the Erw values. If
                // the download day is after the lock-in day, the downloader is reported as Read_*,
                // and Warn_Lock is raised when the downloader's owner identification differs from
                // the locking company card's. Example: lock-in on day 5, download on day 7,
                // different owners gives Warn_Lock true; a download on day 5 skips the comparison.
                if (Dl_last > DateTime.MinValue)
                {
                    Erw_Name = Compl.companyName.ToString();
                    Erw_Number = Compl.companyCardNumber.cardNumber.ToString();
                    if (Dl_penult > Compl.lockInTime.getTimeRealDate().Date)
                    {
                        Read_Name = Mn_penult;
                        Read_Number = Dn_penult;
                        Nn_penult = On_penult;
                        if (Compl.companyCardNumber.cardNumber.ownerIdentification != Nn_penult)
                        {
                            Warn_Lock = true;
                        }
                    }
                }

                // The registration number, when parsed, is the vehicle's display name in the item.
                if ((DDD.vehicleUnitClass.vehicleOverview.vehicleRegistrationIdentification != null) && (DDD.vehicleUnitClass.vehicleOverview.vehicleRegistrationIdentification.vehicleRegistrationNumber != null))
                {
                    ReturnItem.Name = DDD.vehicleUnitClass.vehicleOverview.vehicleRegistrationIdentification.vehicleRegistrationNumber.ToString();
                }

                if (upf.File.ReadoutTime == DateTime.MinValue)
                {
                    // Same <number>_<Unix seconds>.DDD or .XDT name rule as for cards, using the
                    // vehicle number as prefix.
                    if (upf.File.Name.ToUpper().StartsWith(upf.File.Number.ToUpper() + "_"))
                    {
                        if (upf.File.Name.ToUpper().EndsWith(".XDT") || upf.File.Name.ToUpper().EndsWith(".DDD"))
                        {
                            var DATASTRING = upf.File.Name.ToUpper().Split('_')[upf.File.Name.ToUpper().Split('_').Length - 1].Replace(".XDT", "").Replace(".DDD", "");
                            long Timestamp = 0;
                            if (long.TryParse(DATASTRING, out Timestamp))
                            {
                                if (Timestamp > 0)
                                {
                                    try
                                    {
                                        upf.File.ReadoutTime = Timestamp2DateTime(Timestamp);
                                    }
                                    catch (Exception) { }
                                }
                            }
                        }
                    }
                }

                // DTC is taken only when the unit's raw clock value is non-zero; at the end of the
                // branch it overrides every other readout time.
                if ((DDD.vehicleUnitClass.vehicleOverview.currentDateTime != null) && (DDD.vehicleUnitClass.vehicleOverview.currentDateTime.timereal > 0))
                {
                    DTC = DDD.vehicleUnitClass.vehicleOverview.currentDateTime.getTimeRealDate();
                }

                if (DDD.vehicleUnitClass.vehicleActivities != null)
                {
                    if (DDD.vehicleUnitClass.vehicleActivities.Count > 0)
                    {


                        // Vehicle activity days feed the same DM, DX and AcCount logic as card
                        // daily records, using each downloaded day date and its change entries.
                        foreach (var v_act in DDD.vehicleUnitClass.vehicleActivities)
                        {
                            int time = 0;
                            DateTime DDR = v_act.downloadedDayDate.getTimeRealDate();
                            if (DDR.Year > 1970)
                            {
                                if (v_act.vuActivityDailyData.activityChangeInfo.Count > 0)
                                {
                                    AcCount += v_act.vuActivityDailyData.activityChangeInfo.Count;
                                    foreach (var CI in v_act.vuActivityDailyData.activityChangeInfo)
                                    {
                                        time = time + CI.time;
                                        DateTime DA = DDR.AddMinutes(CI.time);
                                        if (DA < DM)
                                        {
                                            DM = DA;
                                        }
                                        if (DA > DX)
                                        {
                                            DX = DA;
                                        }
                                    }
                                }
                                else
                                {
                                    if ((DDR > DX) && (DM > DateTime.MinValue))
                                    {
                                        DX = DDR;
                                    }
                                    if (DDR < DM)
                                    {
                                        DM = DDR;
                                    }
                                }
                            }
                        }
                    }
                }
                // No usable activity: both ends of the span become MinValue.
                if (DX == DateTime.MinValue)
                {
                    DM = DateTime.MinValue;
                }
                // Vehicle readout-time chain: a time from the file name, else the unit clock if
                // set, else the latest activity, else the creation time. The DTC step then
                // replaces the result whenever the clock was set, so a time from the file name
                // survives only when the unit clock is zero or missing.
                if (upf.File.ReadoutTime == DateTime.MinValue)
                {
                    if ((DDD.vehicleUnitClass.vehicleOverview.currentDateTime != null) && (DDD.vehicleUnitClass.vehicleOverview.currentDateTime.timereal > 0))
                    {
                        upf.File.ReadoutTime = DDD.vehicleUnitClass.vehicleOverview.currentDateTime.getTimeRealDate();
                    }
                    else
                    {
                        if (DX > DateTime.MinValue)
                        {
                            upf.File.ReadoutTime = DX;
                        }
                    }
                }
                if (upf.File.ReadoutTime == DateTime.MinValue)
                {
                    upf.File.ReadoutTime = upf.File.Createt;
                }
                if (DTC > DateTime.MinValue)
                {
                    upf.File.ReadoutTime = DTC;
                }
            }
            #endregion
            // Only a recognised download copies its summary into the item; otherwise the item
            // keeps its placeholders and Uplf stays unset. PhaseState is then narrowed to
            // CertificateState, so invalid data leaves PhaseState false even though the fields are
            // filled.
            if (ReturnItem.PhaseState == true)
            {
                ReturnItem.PhaseState = ReturnItem.CertificateState;
                ReturnItem.ReadName = Read_Name;
                ReturnItem.ReadNumber = Read_Number;
                ReturnItem.WarnLockState = Warn_Lock;
                ReturnItem.ErwReadName = Erw_Name;
                ReturnItem.ErwReadNumber = Erw_Number;
                ReturnItem.NextCalibration = NextCalibration;
                ReturnItem.AcCount = AcCount;
                // Uplf carries the container record with its number, type and readout time, plus
                // its payload bytes where the path put them there.
                ReturnItem.Uplf = upf;

                ReturnItem.Number = upf.File.Number;
                ReturnItem.FirstData = DM;
                ReturnItem.LastData = DX;


                // The item's readout time prefers the unit clock and falls back to the record's
                // derived readout time; for card files DTC is always MinValue, so the record value
                // is used.
                ReturnItem.ReadoutTime = DTC;
                if (ReturnItem.ReadoutTime == DateTime.MinValue)
                    ReturnItem.ReadoutTime = upf.File.ReadoutTime;

                // Type is the enum name of the record type, such as DriverCard or VehicleUnit.
                ReturnItem.Type = upf.File.Type.ToString();
            }

            return ReturnItem;
        }
        /// <summary>
        /// Reads the whole file into memory. An empty file is returned at once, flagged with
        /// RemoveIsEmtyFile, without parsing or any other metadata. Otherwise the bytes, path, name
        /// and UTC creation time go to the byte overload, which does all the work.
        /// </summary>
        public ExUploadHelperItem TryGetOnlyDDD(string File, bool ExportDataForUpload = false)
        {
            var data = System.IO.File.ReadAllBytes(File);
            if (data.Length == 0)
            {
                return new ExUploadHelperItem
                {
                    FullFile = File,
                    PhaseState = false,
                    RemoveIsEmtyFile = true
                };
            }
            FileInfo _FILE = new FileInfo(File);

            return TryGetOnlyDDD(data, File, _FILE.Name, _FILE.CreationTimeUtc, ExportDataForUpload);
        }
        /// <summary>
        /// Summarises raw download bytes into an ExUploadHelperItem with no container handling:
        /// parse, collect errors, then fill card or vehicle details, activity span and readout
        /// time. File is stored as FullFile, FileName drives the name-based readout-time rules, and
        /// CreationTimeUtc is the last fallback for the readout time.
        /// </summary>
        public ExUploadHelperItem TryGetOnlyDDD(byte[] FileData, string File, string FileName, DateTime CreationTimeUtc, bool ExportDataForUpload = false)
        {
            // Repeats the empty check for callers that use this overload directly.
            if (FileData.Length == 0)
            {
                return new ExUploadHelperItem
                {
                    FullFile = File,
                    PhaseState = false,
                    RemoveIsEmtyFile = true
                };
            }

            // Same placeholders as in TryGet: "?" type, empty strings, MinValue dates and
            // PhaseState false until a card or vehicle is recognised.
            ExUploadHelperItem ReturnItem = new ExUploadHelperItem
            {
                FullFile = File,
                File = FileName,
                Type = "?",
                ReadoutTime = DateTime.MinValue,
                FirstData = DateTime.MinValue,
                LastData = DateTime.MinValue,
                FirstName = "",
                Surname = "",
                PhaseMessage = "",
                Number = "",
                Name = "",
                PhaseState = false
            };
            // The bytes are kept only on request; they are what the SHA1 FileCRC below is computed
            // from.
            if (ExportDataForUpload)
            {
                ReturnItem.FileData = FileData;
            }

            nav.DDD.Parser.DDDParser DDD = new nav.DDD.Parser.DDDParser();
            DateTime vuDate = DateTime.MinValue;

            try
            {
                // FileCreatet and FileName are set the same way on success and on failure, so the
                // fallback readout time and the name rules work either way.
                ReturnItem.PhaseMessage = DDD.ParseFile(FileData, FileName, false, false, true);

                ReturnItem.FileCreatet = CreationTimeUtc;
                ReturnItem.FileName = FileName;
            }
            catch (Exception e)
            {
                ReturnItem.PhaseMessage = "DDD Phase error: " + e.ToString();

                ReturnItem.FileCreatet = CreationTimeUtc;
                ReturnItem.FileName = FileName;
            }
            // Any non-blank parser message that does not start with "successfully!" counts as an
            // error and goes into Errors; a thrown parse shows up here as its "DDD Phase error"
            // text.
            if (!string.IsNullOrWhiteSpace(ReturnItem.PhaseMessage) && !ReturnItem.PhaseMessage.StartsWith("successfully!"))
            {
                ReturnItem.AddError(ReturnItem.PhaseMessage);
            }

            // Opens the activity span at MaxValue/MinValue so the loops below can take the minimum
            // and maximum straight into the item's fields; if nothing is found the span is set
            // back to MinValue.
            ReturnItem.FirstData = DateTime.MaxValue;
            ReturnItem.LastData = DateTime.MinValue;
            ReturnItem.AcCount = 0;

            // Only a card with identification or a vehicle with an overview is summarised;
            // anything else returns with PhaseState and DataPhaseState false.
            if (((DDD.cardUnitClass != null) && (DDD.cardUnitClass.ef_identification != null)) || ((DDD.vehicleUnitClass != null) && (DDD.vehicleUnitClass.vehicleOverview != null)))
            {
                if (ExportDataForUpload)
                {
                    // FileCRC is the lower-case hex SHA1 of the kept bytes, computed only when the
                    // bytes were exported and no value is set yet.
                    if (string.IsNullOrWhiteSpace(ReturnItem.FileCRC)) 
                    {
                        if (ReturnItem.ShouldSerializeFileData())
                        { 
                            ReturnItem.FileCRC = ReturnItem.SHA1StringHash(ReturnItem.FileData);
                        }
                    }
                }

                // A file that parsed as both a card and a vehicle is treated as a card.
                bool IsCard = ((DDD.cardUnitClass != null) && (DDD.cardUnitClass.ef_identification != null));

                // A time from the file name comes first, using the same C_/DSP.C_ and BOX. rules
                // as TryGet; unlike TryGet, BOX names get no .DDD suffix here.
                if (ReturnItem.ReadoutTime == DateTime.MinValue)
                {
                    if (ReturnItem.FileName.StartsWith("C_") || ReturnItem.FileName.StartsWith("DSP.C_"))
                    {
                        if ((ReturnItem.FileName.Contains("_x100x")) || (ReturnItem.FileName.Contains("_x200x")))
                        {
                            // Example: a last segment of X200X followed by 14 digits and .DDD
                            // leaves only the digits, which ParseExact reads as yyyyMMddHHmmss.
                            var DATASTRING = ReturnItem.FileName.ToUpper().Split('_')[ReturnItem.FileName.ToUpper().Split('_').Length - 1].Replace(".DDD", "").Replace("X100X", "").Replace("X200X", "");
                            try
                            {
                                ReturnItem.ReadoutTime = DateTime.ParseExact(DATASTRING, "yyyyMMddHHmmss", null).ToUniversalTime();
                            }
                            catch (Exception) { }
                        }
                    }
                    if (ReturnItem.FileName.StartsWith("BOX."))
                    {
                        // Example: BOX.A.1000 gives the segment 1000, read as Unix seconds; a
                        // non-numeric last segment leaves ReadoutTime unchanged.
                        var Timestampstring = ReturnItem.FileName.Split('.')[ReturnItem.FileName.Split('.').Length - 1];
                        long Timestamp = 0;
                        if (long.TryParse(Timestampstring, out Timestamp))
                        {
                            if (Timestamp > 0)
                            {
                                try
                                {
                                    ReturnItem.ReadoutTime = Timestamp2DateTime(Timestamp);
                                }
                                catch (Exception) { }
                            }
                        }
                    }
                }

                // PhaseState is set before grading and replaced by CertificateState at the end, so
                // grading alone decides the final value.
                ReturnItem.PhaseState = true;
                ReturnItem.CertificateState = false;
                if (IsCard)
                {
                    ReturnItem.IsECPublicKeyAvailable = DDD.cardUnitClass.IsECPublicKeyAvailable;
                    ReturnItem.InvalidDataFound = DDD.cardUnitClass.InvalidDataFound;
                    ReturnItem.InvalidDataError = DDD.cardUnitClass.InvalidDataError;
                    ReturnItem.IsGenuineCAorMSCertificate = DDD.cardUnitClass.IsGenuineCACertificate;
                    ReturnItem.IsGenuineCardorVuCertificate = DDD.cardUnitClass.IsGenuineCardCertificate;

                    // Same grading as TryGet, except that each failure is also added to Errors;
                    // the PhaseMessage list and the Errors entries are built side by side.
                    ReturnItem.CertificateState = !DDD.cardUnitClass.InvalidDataFound;
                    if (!ReturnItem.CertificateState)
                    {
                        ReturnItem.PhaseMessage = "";
                        if (DDD.cardUnitClass.IsGenuineCACertificate != true)
                        {
                            ReturnItem.PhaseMessage = ReturnItem.PhaseMessage + (ReturnItem.PhaseMessage != "" ? ", " : "") + "CACertificate error";
                            ReturnItem.AddError("CACertificate error");
                        }
                        if (DDD.cardUnitClass.IsGenuineCardCertificate != true)
                        {
                            ReturnItem.PhaseMessage = ReturnItem.PhaseMessage + (ReturnItem.PhaseMessage != "" ? ", " : "") + "CARDCertificate error";
                            ReturnItem.AddError("CardCertificate error");
                        }
                        if (!string.IsNullOrWhiteSpace(DDD.cardUnitClass.InvalidDataError))
                        {
                            ReturnItem.PhaseMessage = ReturnItem.PhaseMessage + (ReturnItem.PhaseMessage != "" ? ", " : "") + DDD.cardUnitClass.InvalidDataError;
                            ReturnItem.AddError(DDD.cardUnitClass.InvalidDataError);
                        }
                    }

                    // The card number is the item's Number. Unlike TryGet, this method applies no
                    // <number>_<seconds> name rule to card files.
                    ReturnItem.Number = DDD.cardUnitClass.ef_identification.cardIdentification.cardNumber.ToString();

                    // Per card type: company and control cards give address, preferred language
                    // and organisation name; driver cards give language and holder names; workshop
                    // cards give all of these. The language is taken only when its language code
                    // is not blank.
                    if (DDD.cardUnitClass.ef_application_identification.cardType == nav.DDD.DDDClass.EquipmentType.COMPANY_CARD)
                    {
                        ReturnItem.PhaseState = true;
                        ReturnItem.FileType = FenveNor.Tacho.Commands.EquipmentType.CompanyCard;

                        if ((DDD.cardUnitClass.ef_identification.companyCardHolderIdentification != null) && (DDD.cardUnitClass.ef_identification.companyCardHolderIdentification.companyAddress != null))
                        {
                            ReturnItem.address = DDD.cardUnitClass.ef_identification.companyCardHolderIdentification.companyAddress.ToString();
                        }
                        if ((DDD.cardUnitClass.ef_identification.companyCardHolderIdentification != null) && (DDD.cardUnitClass.ef_identification.companyCardHolderIdentification.cardHolderPreferredLanguage != null) && (!string.IsNullOrWhiteSpace(DDD.cardUnitClass.ef_identification.companyCardHolderIdentification.cardHolderPreferredLanguage.language)))
                        {
                            ReturnItem.PreferredLanguage = DDD.cardUnitClass.ef_identification.companyCardHolderIdentification.cardHolderPreferredLanguage.ToString();
                        }
                        if ((DDD.cardUnitClass.ef_identification.companyCardHolderIdentification != null) && (DDD.cardUnitClass.ef_identification.companyCardHolderIdentification.companyName != null))
                        {
                            ReturnItem.Name = DDD.cardUnitClass.ef_identification.companyCardHolderIdentification.companyName.ToString();
                        }

                    }
                    if (DDD.cardUnitClass.ef_application_identification.cardType == nav.DDD.DDDClass.EquipmentType.DRIVER_CARD)
                    {
                        ReturnItem.FileType = FenveNor.Tacho.Commands.EquipmentType.DriverCard;

                        if ((DDD.cardUnitClass.ef_identification.driverCardHolderIdentification != null) && (DDD.cardUnitClass.ef_identification.driverCardHolderIdentification.cardHolderPreferredLanguage != null) && (!string.IsNullOrWhiteSpace(DDD.cardUnitClass.ef_identification.driverCardHolderIdentification.cardHolderPreferredLanguage.language)))
                        {
                            ReturnItem.PreferredLanguage = DDD.cardUnitClass.ef_identification.driverCardHolderIdentification.cardHolderPreferredLanguage.ToString();
                        }

                        ReturnItem.FirstName = DDD.cardUnitClass.ef_identification.driverCardHolderIdentification.cardHolderName.holderFirstNames.ToString();
                        ReturnItem.Surname = DDD.cardUnitClass.ef_identification.driverCardHolderIdentification.cardHolderName.holderSurname.ToString();
                    }
                    if (DDD.cardUnitClass.ef_application_identification.cardType == nav.DDD.DDDClass.EquipmentType.CONTROL_CARD)
                    {
                        ReturnItem.PhaseState = true;
                        ReturnItem.FileType = FenveNor.Tacho.Commands.EquipmentType.ControlCard;

                        if ((DDD.cardUnitClass.ef_identification.controlCardHolderIdentification != null) && (DDD.cardUnitClass.ef_identification.controlCardHolderIdentification.controlBodyAddress != null))
                        {
                            ReturnItem.address = DDD.cardUnitClass.ef_identification.controlCardHolderIdentification.controlBodyAddress.ToString();
                        }
                        if ((DDD.cardUnitClass.ef_identification.controlCardHolderIdentification != null) && (DDD.cardUnitClass.ef_identification.controlCardHolderIdentification.cardHolderPreferredLanguage != null) && (!string.IsNullOrWhiteSpace(DDD.cardUnitClass.ef_identification.controlCardHolderIdentification.cardHolderPreferredLanguage.language)))
                        {
                            ReturnItem.PreferredLanguage = DDD.cardUnitClass.ef_identification.controlCardHolderIdentification.cardHolderPreferredLanguage.ToString();
                        }
                        if ((DDD.cardUnitClass.ef_identification.controlCardHolderIdentification != null) && (DDD.cardUnitClass.ef_identification.controlCardHolderIdentification.controlBodyName != null))
                        {
                            ReturnItem.Name = DDD.cardUnitClass.ef_identification.controlCardHolderIdentification.controlBodyName.ToString();
                        }
                        if ((DDD.cardUnitClass.ef_identification.controlCardHolderIdentification != null) && (DDD.cardUnitClass.ef_identification.controlCardHolderIdentification.cardHolderName != null))
                        {
                            ReturnItem.FirstName = DDD.cardUnitClass.ef_identification.controlCardHolderIdentification.cardHolderName.holderFirstNames.ToString();
                            ReturnItem.Surname = DDD.cardUnitClass.ef_identification.controlCardHolderIdentification.cardHolderName.holderSurname.ToString();
                        }
                    }
                    if (DDD.cardUnitClass.ef_application_identification.cardType == nav.DDD.DDDClass.EquipmentType.WORKSHOP_CARD)
                    {
                        ReturnItem.FileType = FenveNor.Tacho.Commands.EquipmentType.WorkshopCard;

                        if ((DDD.cardUnitClass.ef_identification.workshopCardHolderIdentification != null) && (DDD.cardUnitClass.ef_identification.workshopCardHolderIdentification.workshopAddress != null))
                        {
                            ReturnItem.address = DDD.cardUnitClass.ef_identification.workshopCardHolderIdentification.workshopAddress.ToString();
                        }
                        if ((DDD.cardUnitClass.ef_identification.workshopCardHolderIdentification != null) && (DDD.cardUnitClass.ef_identification.workshopCardHolderIdentification.cardHolderPreferredLanguage != null) && (!string.IsNullOrWhiteSpace(DDD.cardUnitClass.ef_identification.workshopCardHolderIdentification.cardHolderPreferredLanguage.language)))
                        {
                            ReturnItem.PreferredLanguage = DDD.cardUnitClass.ef_identification.workshopCardHolderIdentification.cardHolderPreferredLanguage.ToString();
                        }
                        if ((DDD.cardUnitClass.ef_identification.workshopCardHolderIdentification != null) && (DDD.cardUnitClass.ef_identification.workshopCardHolderIdentification.cardHolderName != null))
                        {
                            ReturnItem.FirstName = DDD.cardUnitClass.ef_identification.workshopCardHolderIdentification.cardHolderName.holderFirstNames.ToString();
                            ReturnItem.Surname = DDD.cardUnitClass.ef_identification.workshopCardHolderIdentification.cardHolderName.holderSurname.ToString();
                        }
                        if ((DDD.cardUnitClass.ef_identification.workshopCardHolderIdentification != null) && (DDD.cardUnitClass.ef_identification.workshopCardHolderIdentification.workshopName != null))
                        {
                            ReturnItem.Name = DDD.cardUnitClass.ef_identification.workshopCardHolderIdentification.workshopName.ToString();
                        }
                    }

                    // The birth date is read from the driver holder block whatever the card type,
                    // and kept only when it is not MinValue.
                    ReturnItem.BirthDay = DateTime.MinValue;
                    if ((DDD.cardUnitClass.ef_identification.driverCardHolderIdentification != null) && (DDD.cardUnitClass.ef_identification.driverCardHolderIdentification.cardHolderBirthDate != null) && (DDD.cardUnitClass.ef_identification.driverCardHolderIdentification.cardHolderBirthDate.GetDateTime() != DateTime.MinValue))
                    {
                        ReturnItem.BirthDay = DDD.cardUnitClass.ef_identification.driverCardHolderIdentification.cardHolderBirthDate.GetDateTime();
                    }

                    // vDate is the card expiry date and ValidityBegin the start of validity; each
                    // stays MinValue when absent or unset.
                    ReturnItem.vDate = DateTime.MinValue;
                    if ((DDD.cardUnitClass.ef_identification.cardIdentification.cardExpiryDate != null) && (DDD.cardUnitClass.ef_identification.cardIdentification.cardExpiryDate.getTimeRealDate() != DateTime.MinValue))
                    {
                        ReturnItem.vDate = DDD.cardUnitClass.ef_identification.cardIdentification.cardExpiryDate.getTimeRealDate();
                    }

                    ReturnItem.ValidityBegin = DateTime.MinValue;
                    if ((DDD.cardUnitClass.ef_identification.cardIdentification.cardValidityBegin != null) && (DDD.cardUnitClass.ef_identification.cardIdentification.cardValidityBegin.getTimeRealDate() != DateTime.MinValue))
                    {
                        ReturnItem.ValidityBegin = DDD.cardUnitClass.ef_identification.cardIdentification.cardValidityBegin.getTimeRealDate();
                    }

                    // The licence number defaults to an empty string and is copied only when the
                    // licence block holds non-blank text.
                    ReturnItem.drivingLicenceNumber = "";
                    if ((DDD.cardUnitClass.ef_driving_licence_info != null) && (DDD.cardUnitClass.ef_driving_licence_info.cardDrivingLicenceInformation != null) && (!string.IsNullOrWhiteSpace(DDD.cardUnitClass.ef_driving_licence_info.cardDrivingLicenceInformation.drivingLicenceNumber)))
                    {
                        ReturnItem.drivingLicenceNumber = DDD.cardUnitClass.ef_driving_licence_info.cardDrivingLicenceInformation.drivingLicenceNumber;
                    }

                    // Card activity span and AcCount, computed as in TryGet but written straight
                    // into FirstData, LastData and AcCount.
                    if (DDD.cardUnitClass.ef_driver_activity_data != null)
                    {
                        if (DDD.cardUnitClass.ef_driver_activity_data.cardDriverActivity != null)
                        {
                            if ((DDD.cardUnitClass.ef_driver_activity_data.cardDriverActivity.activityDailyRecords != null) && (DDD.cardUnitClass.ef_driver_activity_data.cardDriverActivity.activityDailyRecords.Count > 0))
                            {
                                foreach (var DR in DDD.cardUnitClass.ef_driver_activity_data.cardDriverActivity.activityDailyRecords)
                                {
                                    DateTime DDR = DR.activityRecordDate.getTimeRealDate();
                                    int time = 0;
                                    if (DDR.Year > 1970)
                                    {
                                        if (DR.activityChangeInfo.Count > 0)
                                        {
                                            ReturnItem.AcCount += DR.activityChangeInfo.Count;
                                            foreach (var CI in DR.activityChangeInfo)
                                            {
                                                time = time + CI.time;
                                                DateTime DA = DDR.AddMinutes(CI.time);
                                                var DDA = DA.Year;

                                                if (DA < ReturnItem.FirstData)
                                                {
                                                    ReturnItem.FirstData = DA;
                                                }
                                                if (DA > ReturnItem.LastData)
                                                {
                                                    ReturnItem.LastData = DA;
                                                }
                                            }
                                        }
                                        else
                                        {
                                            if ((DDR > ReturnItem.LastData) && (ReturnItem.FirstData > DateTime.MinValue))
                                            {
                                                ReturnItem.LastData = DDR;
                                            }
                                            if (DDR < ReturnItem.FirstData)
                                            {
                                                ReturnItem.FirstData = DDR;
                                            }
                                        }
                                    }
                                }
                            }
                        }
                    }
                    // No usable activity: FirstData goes back from MaxValue to MinValue, so both
                    // ends are omitted from JSON.
                    if (ReturnItem.LastData == DateTime.MinValue)
                    {
                        ReturnItem.FirstData = DateTime.MinValue;
                    }
                    // Card readout-time chain: a time from the file name (C_, DSP.C_ or BOX.
                    // names), then LastData, then FileCreatet.
                    if (ReturnItem.ReadoutTime == DateTime.MinValue)
                    {
                        if (ReturnItem.LastData != DateTime.MinValue)
                        {
                            ReturnItem.ReadoutTime = ReturnItem.LastData;
                        }
                    }
                    if (ReturnItem.ReadoutTime == DateTime.MinValue)
                    {
                        ReturnItem.ReadoutTime = ReturnItem.FileCreatet;
                    }
                }
                else
                {
                    // Vehicle: same grading as the card branch, using the MS and VU certificate
                    // verdicts and adding each failure to Errors.
                    ReturnItem.IsECPublicKeyAvailable = DDD.vehicleUnitClass.IsECPublicKeyAvailable;
                    ReturnItem.InvalidDataFound = DDD.vehicleUnitClass.InvalidDataFound;
                    ReturnItem.InvalidDataError = DDD.vehicleUnitClass.InvalidDataError;
                    ReturnItem.IsGenuineCAorMSCertificate = DDD.vehicleUnitClass.IsGenuineMSCertificate;
                    ReturnItem.IsGenuineCardorVuCertificate = DDD.vehicleUnitClass.IsGenuineVuCertificate;

                    ReturnItem.CertificateState = !DDD.vehicleUnitClass.InvalidDataFound;
                    if (!ReturnItem.CertificateState)
                    {
                        ReturnItem.PhaseMessage = "";
                        if (DDD.vehicleUnitClass.IsGenuineMSCertificate != true)
                        {
                            ReturnItem.PhaseMessage = ReturnItem.PhaseMessage + (ReturnItem.PhaseMessage != "" ? ", " : "") + "MSCertificate error";
                            ReturnItem.AddError("MSCertificate error");
                        }
                        if (DDD.vehicleUnitClass.IsGenuineVuCertificate != true)
                        {
                            ReturnItem.PhaseMessage = ReturnItem.PhaseMessage + (ReturnItem.PhaseMessage != "" ? ", " : "") + "VUCertificate error";
                            ReturnItem.AddError("VUCertificate error");
                        }
                        if (!string.IsNullOrWhiteSpace(DDD.vehicleUnitClass.InvalidDataError))
                        {
                            ReturnItem.PhaseMessage = ReturnItem.PhaseMessage + (ReturnItem.PhaseMessage != "" ? ", " : "") + DDD.vehicleUnitClass.InvalidDataError;
                            ReturnItem.AddError(DDD.vehicleUnitClass.InvalidDataError);
                        }
                    }

                    ReturnItem.FileType = FenveNor.Tacho.Commands.EquipmentType.VehicleUnit;

                    // Number is the identification number text; Herst comes from GetManName on
                    // that same identification number.
                    ReturnItem.Number = DDD.vehicleUnitClass.vehicleOverview.vehicleIdentificationNumber.ToString();
                    ReturnItem.Herst = DDD.vehicleUnitClass.vehicleOverview.vehicleIdentificationNumber.GetManName();

                    // vu_cc is the registration nation's ISO3166Alpha3() value and is filled only
                    // when a registration number exists.
                    if ((DDD.vehicleUnitClass.vehicleOverview.vehicleRegistrationIdentification != null) && (DDD.vehicleUnitClass.vehicleOverview.vehicleRegistrationIdentification.vehicleRegistrationNumber != null))
                    {
                        ReturnItem.Name = DDD.vehicleUnitClass.vehicleOverview.vehicleRegistrationIdentification.vehicleRegistrationNumber.ToString();
                        ReturnItem.vu_cc = DDD.vehicleUnitClass.vehicleOverview.vehicleRegistrationIdentification.vehicleRegistrationNation.ISO3166Alpha3();
                    }
                    // Details of the last recorded download, used to compare it against the latest
                    // company lock just below.
                    DateTime Dl_penult = DateTime.MinValue;
                    string On_penult = "";
                    string Dn_penult = "";
                    String Mn_penult = "";
                    if ((DDD.vehicleUnitClass.vehicleOverview.vuDownloadActivityData != null) && (DDD.vehicleUnitClass.vehicleOverview.vuDownloadActivityData.companyOrWorkshopName != null))
                    {
                        Mn_penult = DDD.vehicleUnitClass.vehicleOverview.vuDownloadActivityData.companyOrWorkshopName.ToString();
                    }
                    if ((DDD.vehicleUnitClass.vehicleOverview.vuDownloadActivityData != null) && (DDD.vehicleUnitClass.vehicleOverview.vuDownloadActivityData.fullCardNumber != null))
                    {
                        Dl_penult = DDD.vehicleUnitClass.vehicleOverview.vuDownloadActivityData.downloadingTime.getTimeRealDate().Date;
                        Dn_penult = DDD.vehicleUnitClass.vehicleOverview.vuDownloadActivityData.fullCardNumber.cardNumber.ToString();
                        On_penult = DDD.vehicleUnitClass.vehicleOverview.vuDownloadActivityData.fullCardNumber.cardNumber.ownerIdentification;
                    }
                    DateTime Dl_last = DateTime.MinValue;
                    nav.DDD.DDDClass.VuCompanyLocksRecord Compl = new nav.DDD.DDDClass.VuCompanyLocksRecord();
                    // Latest company lock by lock-out time; among equal times the first record
                    // wins.
                    if ((DDD.vehicleUnitClass.vehicleOverview.vuCompanyLocksData != null) && (DDD.vehicleUnitClass.vehicleOverview.vuCompanyLocksData.noOfLocks > 0) && (DDD.vehicleUnitClass.vehicleOverview.vuCompanyLocksData.vuCompanyLocksRecords != null) && (DDD.vehicleUnitClass.vehicleOverview.vuCompanyLocksData.vuCompanyLocksRecords.Count > 0))
                    {
                        foreach (var l in DDD.vehicleUnitClass.vehicleOverview.vuCompanyLocksData.vuCompanyLocksRecords)
                        {
                            if (l.lockOutTime.getTimeRealDate() > Dl_last)
                            {
                                Dl_last = l.lockOutTime.getTimeRealDate();
                                Compl = l;
                            }
                        }
                    }
                    // Lock found: the locking company's name and card number go to the Erw fields.
                    // When the download day is after the lock-in day, the downloader's name, card
                    // number and owner identification (iReadNumber) are stored, and WarnLockState
                    // is raised when that owner identification differs from the locking card's.
                    if (Dl_last > DateTime.MinValue)
                    {
                        ReturnItem.ErwReadName = Compl.companyName.ToString();
                        ReturnItem.ErwReadNumber = Compl.companyCardNumber.cardNumber.ToString();
                        string CCDn = Compl.companyCardNumber.cardNumber.ownerIdentification;
                        if (Dl_penult > Compl.lockInTime.getTimeRealDate().Date)
                        {
                            ReturnItem.ReadName = Mn_penult;
                            ReturnItem.ReadNumber = Dn_penult;
                            ReturnItem.iReadNumber = On_penult;
                            if (CCDn != ReturnItem.iReadNumber)
                            {
                                ReturnItem.WarnLockState = true;
                            }
                        }
                    }
                    // Name rule <vehicle number>_<Unix seconds>.DDD or .XDT, compared
                    // case-insensitively; e.g. number V1 and name v1_1000.ddd give 1000 seconds
                    // after the epoch start.
                    if (ReturnItem.ReadoutTime == DateTime.MinValue)
                    {
                        if (ReturnItem.FileName.ToUpper().StartsWith(ReturnItem.Number.ToUpper() + "_"))
                        {
                            if (ReturnItem.FileName.ToUpper().EndsWith(".XDT") || ReturnItem.FileName.ToUpper().EndsWith(".DDD"))
                            {
                                var DATASTRING = ReturnItem.FileName.ToUpper().Split('_')[ReturnItem.FileName.ToUpper().Split('_').Length - 1].Replace(".XDT", "").Replace(".DDD", "");
                                long Timestamp = 0;
                                if (long.TryParse(DATASTRING, out Timestamp))
                                {
                                    if (Timestamp > 0)
                                    {
                                        try
                                        {
                                            ReturnItem.ReadoutTime = Timestamp2DateTime(Timestamp);
                                        }
                                        catch (Exception) { }
                                    }
                                }
                            }
                        }
                    }
                    // vuDate is the unit clock when its raw value is non-zero; it overrides every
                    // other readout time at the end of this branch.
                    if ((DDD.vehicleUnitClass.vehicleOverview.currentDateTime != null) && (DDD.vehicleUnitClass.vehicleOverview.currentDateTime.timereal > 0))
                    {
                        vuDate = DDD.vehicleUnitClass.vehicleOverview.currentDateTime.getTimeRealDate();
                    }
                    if (DDD.vehicleUnitClass.vehicleActivities != null)
                    {
                        if (DDD.vehicleUnitClass.vehicleActivities.Count > 0)
                        {
                            // Vehicle activity days widen FirstData and LastData and add to
                            // AcCount, the same way as card daily records.
                            foreach (var v_act in DDD.vehicleUnitClass.vehicleActivities)
                            {
                                int time = 0;
                                DateTime DDR = v_act.downloadedDayDate.getTimeRealDate();
                                if (DDR.Year > 1970)
                                {
                                    if (v_act.vuActivityDailyData.activityChangeInfo.Count > 0)
                                    {
                                        ReturnItem.AcCount += v_act.vuActivityDailyData.activityChangeInfo.Count;
                                        foreach (var CI in v_act.vuActivityDailyData.activityChangeInfo)
                                        {
                                            time = time + CI.time;
                                            DateTime DA = DDR.AddMinutes(CI.time);
                                            if (DA < ReturnItem.FirstData)
                                            {
                                                ReturnItem.FirstData = DA;
                                            }
                                            if (DA > ReturnItem.LastData)
                                            {
                                                ReturnItem.LastData = DA;
                                            }
                                        }
                                    }
                                    else
                                    {
                                        if ((DDR > ReturnItem.LastData) && (ReturnItem.FirstData > DateTime.MinValue))
                                        {
                                            ReturnItem.LastData = DDR;
                                        }
                                        if (DDR < ReturnItem.FirstData)
                                        {
                                            ReturnItem.FirstData = DDR;
                                        }
                                    }
                                }
                            }
                        }
                    }
                    if (ReturnItem.LastData == DateTime.MinValue)
                    {
                        ReturnItem.FirstData = DateTime.MinValue;
                    }
                    // Vehicle readout-time chain: a time from the name, else the unit clock, else
                    // LastData, else FileCreatet; vuDate then replaces whatever was chosen if the
                    // clock was set.
                    if (ReturnItem.ReadoutTime == DateTime.MinValue)
                    {
                        if ((DDD.vehicleUnitClass.vehicleOverview.currentDateTime != null) && (DDD.vehicleUnitClass.vehicleOverview.currentDateTime.timereal > 0))
                        {
                            ReturnItem.ReadoutTime = DDD.vehicleUnitClass.vehicleOverview.currentDateTime.getTimeRealDate();
                        }
                        else
                        {
                            if (ReturnItem.LastData > DateTime.MinValue)
                            {
                                ReturnItem.ReadoutTime = ReturnItem.LastData;
                            }
                        }
                    }
                    if (ReturnItem.ReadoutTime == DateTime.MinValue)
                    {
                        ReturnItem.ReadoutTime = ReturnItem.FileCreatet;
                    }
                    if (vuDate > DateTime.MinValue)
                    {
                        ReturnItem.ReadoutTime = vuDate;
                    }
                }


            }
            // DataPhaseState records that the file was recognised and summarised; PhaseState then
            // becomes CertificateState, so a recognised file with invalid data has DataPhaseState
            // true and PhaseState false.
            if (ReturnItem.PhaseState == true)
            {
                ReturnItem.DataPhaseState = true;
                ReturnItem.PhaseState = ReturnItem.CertificateState;

                // Type is the enum name of FileType, such as WorkshopCard or VehicleUnit.
                ReturnItem.Type = ReturnItem.FileType.ToString();
            }

            return ReturnItem;
        }
        /// <summary>
        /// Result of TryGetOnlyDDD and the JSON payload written by SerializeFile. Dates use
        /// MinValue for unknown, and the ShouldSerialize methods follow Json.NET's naming
        /// convention, so unknown dates and an empty error list are left out of the JSON.
        /// </summary>
        public class ExUploadHelperItem
        {
            /// <summary>
            /// Parameterless constructor, which Json.NET uses to create the object when reading an
            /// item back.
            /// </summary>
            public ExUploadHelperItem()
            { }
            /// <summary>
            /// PhaseState is true only when data was recognised and its certificate state holds;
            /// DataPhaseState is true when data was recognised at all; RemoveIsEmtyFile marks a
            /// zero-length input.
            /// </summary>
            public bool PhaseState { get; set; }
            public bool DataPhaseState { get; set; }
            public bool RemoveIsEmtyFile { get; set; }

            public string identifier { get; set; }
            public string PhaseMessage { get; set; }
            public string File { get; set; }
            public string FullFile { get; set; }

            public string Name { get; set; }
            public string Number { get; set; }
            /// <summary>
            /// ReadName, ReadNumber and iReadNumber describe the last downloader when that download
            /// is after the latest company lock-in; ErwReadName and ErwReadNumber describe the
            /// locking company; WarnLockState flags differing owner identifications.
            /// </summary>
            public string ReadName { get; set; }
            public string ReadNumber { get; set; }
            public string iReadNumber { get; set; }
            public bool WarnLockState { get; set; }
            public string ErwReadNumber { get; set; }
            public string ErwReadName { get; set; }
            public string Type { get; set; }
            public string Surname { get; set; }
            public string FirstName { get; set; }
            public string PreferredLanguage { get; set; }
            public string address { get; set; }
            /// <summary>
            /// ReadoutTime, FirstData and LastData use MinValue for unknown, and their
            /// ShouldSerialize methods then omit them from JSON.
            /// </summary>
            public DateTime ReadoutTime { get; set; }
            public DateTime FirstData { get; set; }
            public DateTime LastData { get; set; }
            public string drivingLicenceNumber { get; set; }
            public DateTime BirthDay { get; set; }
            public DateTime vDate { get; set; }
            public DateTime ValidityBegin { get; set; }
            public string vu_cc { get; set; }
            public string Herst { get; set; }

            /// <summary>
            /// CertificateState is the inverse of InvalidDataFound; the two IsGenuine fields hold
            /// CA and card verdicts for cards, or MS and VU verdicts for vehicles.
            /// </summary>
            public bool CertificateState { get; set; }
            public bool IsECPublicKeyAvailable { get; set; }
            public bool InvalidDataFound { get; set; }
            public string InvalidDataError { get; set; }
            public bool IsGenuineCAorMSCertificate { get; set; }
            public bool IsGenuineCardorVuCertificate { get; set; }
            /// <summary>
            /// Number of activity change entries over all usable days, not the number of days.
            /// </summary>
            public long AcCount { get; set; }

            /// <summary>
            /// Null until the first AddError; ShouldSerializeErrors keeps a null or empty list out
            /// of the JSON.
            /// </summary>
            public List<string> Errors { get; set; }
            public bool ShouldSerializeErrors()
            {
                return ((Errors != null) && (Errors.Count > 0));
            }
            /// <summary>
            /// Ignores null and empty messages, creates the list on first use and drops exact
            /// duplicates; the match is case-sensitive, so adding "A", "A" and "a" leaves "A" and
            /// "a".
            /// </summary>
            public void AddError(string message)
            {
                if (!string.IsNullOrEmpty(message))
                {
                    if (Errors == null)
                    {
                        Errors = new List<string>();
                    }
                    if (!Errors.Contains(message))
                    {
                        Errors.Add(message);
                    }
                }
            }
            /// <summary>
            /// Json.NET calls ShouldSerialize&lt;Property&gt; before writing that property.
            /// MinValue means unknown and is omitted; because the default DateTime is MinValue, an
            /// item read back gets MinValue again for an omitted date.
            /// </summary>
            public bool ShouldSerializeReadoutTime()
            { var a = ReadoutTime; return (a > DateTime.MinValue); }
            public bool ShouldSerializeFirstData()
            { var a = FirstData; return (a > DateTime.MinValue); }
            public bool ShouldSerializeLastData()
            { var a = LastData; return (a > DateTime.MinValue); }



            /// <summary>
            /// Reads a JSON file back into an item. OK reports success; a missing file, malformed
            /// JSON or a null result returns a new empty item instead of null, so callers must
            /// check OK. Exceptions are logged through Internal.LogErrorMessage, not rethrown.
            /// </summary>
            public static ExUploadHelperItem FileDeSerialize(string FileName, ref bool OK)
            {
                OK = false;
                ExUploadHelperItem thisvalue = new ExUploadHelperItem();
                try
                {
                    var text = System.IO.File.ReadAllText(FileName);
                    // An empty file or the JSON text null deserialises to null, which leaves OK
                    // false and returns the empty item.
                    if (text != null)
                    {
                        var jsonValue = JsonConvert.DeserializeObject(text, typeof(ExUploadHelperItem), Internal.MinimizedJsonSettings);
                        if (jsonValue != null)
                        {
                            thisvalue = (ExUploadHelperItem)jsonValue;
                            OK = true;
                        }
                    }
                }
                catch (Exception e)
                {
                    Internal.LogErrorMessage("SerializeFile " + FileName + " faild", e, true);
                    OK = false;
                }
                return thisvalue;
            }
            /// <summary>
            /// Writes this item as JSON with the shared minimized settings, overwriting any file
            /// already at that path; on failure it logs the error and returns false instead of
            /// throwing.
            /// </summary>
            public bool SerializeFile(string file)
            {
                try
                {
                    System.IO.File.WriteAllText(file, JsonConvert.SerializeObject(this, Internal.MinimizedJsonSettings));
                    return true;
                }
                catch (Exception e)
                {
                    Internal.LogErrorMessage("SerializeFile " + file + " faild", e, true);
                }
                return false;
            }


            /// <summary>
            /// FileName, FileCRC and FileData are internal, so only code in this assembly sets
            /// them; FileName drives the readout-time name rules and FileCRC is the hex SHA1 of
            /// FileData.
            /// </summary>
            internal string FileName { get; set; }
            internal string FileCRC { get; set; }
            internal byte[] FileData { get; set; }
            public DateTime FileCreatet { get; set; }
            /// <summary>
            /// Record type chosen from the card type or set to VehicleUnit; its enum name is copied
            /// into Type at the end of TryGetOnlyDDD.
            /// </summary>
            public FenveNor.Tacho.Commands.EquipmentType FileType { get; set; }
            /// <summary>
            /// Also decides in TryGetOnlyDDD whether a FileCRC is computed, so an empty or absent
            /// byte array gets no hash.
            /// </summary>
            public bool ShouldSerializeFileData() => ((FileData != null) && (FileData.Length > 0));

            /// <summary>
            /// Hashes a file on disk and returns the 20-byte SHA1 as 40 lower-case hex characters.
            /// The stream is opened read-only with FileShare.Read, so other readers can keep the
            /// file open meanwhile.
            /// </summary>
            public string SHA1StringHash(string FileName)
            {
                SHA1CryptoServiceProvider mySHA1 = new SHA1CryptoServiceProvider();
                string hashvalue = string.Empty;
                string currentByteHash = string.Empty;

                FileStream fileToCheck = new FileStream(FileName, FileMode.Open, FileAccess.Read, FileShare.Read, 8192); // this is 8k

                mySHA1.ComputeHash(fileToCheck);
                fileToCheck.Close();

                foreach (byte b in mySHA1.Hash)
                {
                    // Convert.ToString(b, 16) drops leading zeros, so single-digit results are
                    // padded: byte 10 gives "a", which becomes "0a", keeping every byte two
                    // characters wide.
                    currentByteHash = Convert.ToString(b, 16);
                    if (currentByteHash.Length == 1)
                    {
                        currentByteHash = "0" + currentByteHash;
                    }
                    hashvalue = hashvalue + currentByteHash;
                }
                return hashvalue;
            }

            /// <summary>
            /// Same hex formatting as the file overload but over bytes in memory; TryGetOnlyDDD
            /// uses it for FileCRC, so identical bytes always give the same 40-character string.
            /// </summary>
            public string SHA1StringHash(byte[] Data)
            {
                SHA1CryptoServiceProvider mySHA1 = new SHA1CryptoServiceProvider();
                string hashvalue = string.Empty;
                string currentByteHash = string.Empty;

                mySHA1.ComputeHash(Data);

                foreach (byte b in mySHA1.Hash)
                {
                    currentByteHash = Convert.ToString(b, 16);
                    if (currentByteHash.Length == 1)
                    {
                        currentByteHash = "0" + currentByteHash;
                    }
                    hashvalue = hashvalue + currentByteHash;
                }
                return hashvalue;
            }
        }

        /// <summary>
        /// Adds Unix seconds to the epoch start. The result has unspecified kind, not UTC, and
        /// callers store it unchanged; e.g. 3600 gives one hour after the epoch start. A value too
        /// large for DateTime throws ArgumentOutOfRangeException, which each caller in this class
        /// catches and ignores.
        /// </summary>
        private DateTime Timestamp2DateTime(long Timestamp)
        {
            DateTime dt = new DateTime(1970, 1, 1, 0, 0, 0, 0);
            return dt.AddSeconds(Timestamp);
        }
    }
}
