/*
 * Reads a tachograph smart card as a chain of reader commands and rebuilds what it reads into a
 * card download file. The manager passed in sends each command and hands every answer to
 * OnInSmartCardCommand, which looks at the finished command's secondreference, stores the response
 * in a raw cache, a parsed card unit and raw file data sets, and returns the next command, or null
 * when the chain stops. RecoverInformations restores the same state from stored identification
 * data instead of reading it again, and Reset clears it between cards. Once a driver or workshop
 * card's files are in, they are written in a fixed order to a memory stream, checked by the DDD
 * parser, uploaded and marked on the card.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text;

using nav.DDD.Parser;
using nav.DDD;
using nav.DDD.CardUnit;
using mivevio.reader.api.Model;
using mivevio.reader.api.Apdu.Commands;
using mivevio.reader.api.Extensions;

using static PelnoNex.Service.Internal;
using DDDClass = nav.DDD.DDDClass;
using FenveNor.Tacho.NCommands;
using SmartCardCommand = mivevio.reader.api.Model.SmartCardCommand;

namespace PelnoNex.Service
{
    /// <summary>
    /// Holds the read state of one card between calls to OnInSmartCardCommand. Reset returns every
    /// card-related field to its start value, so no cached file, generation flag or holder summary
    /// of one card reaches the readout of the next.
    /// </summary>
    internal class SmartCardDownloader
    {
        /// <summary>
        /// The manager that builds and sends commands, owns the reader state shown to callers, and
        /// receives the upload, finalize, card-state and no-card calls; every step of the chain
        /// goes through it.
        /// </summary>
        private SmartCardManager _handler;

        /// <summary>
        /// Card type as an enum. RecoverInformations sets it from the stored type code, and the
        /// identification stage sets it from the parsed application identification; at the end of
        /// identification it picks how the file chain continues.
        /// </summary>
        internal DDDClass.CardEquipmentType CurCType = DDDClass.CardEquipmentType.none;
        /// <summary>
        /// Parsed card files, each filled as its response arrives. The data file parsers read
        /// record counts, structure length, card type and generation from its
        /// ef_application_identification, so that file has to be parsed before any data file.
        /// </summary>
        internal CardUnitClass CardUnit = new CardUnitClass();
        /// <summary>
        /// Raw file bytes with their signatures, later given file ids and written to the download
        /// stream. A fresh instance is made when the readout reaches the size check or when
        /// RecoverInformations rebuilds from cache, which drops earlier sets.
        /// </summary>
        private TachoCardHelpers.CardFileData mFileData = new TachoCardHelpers.CardFileData();
        /// <summary>
        /// Short holder summary: card number, names, workshop, control body or company name, and
        /// the three dates as "dd/MM/yyyy" text, left empty when the card date is missing or equals
        /// DateTime.MinValue.
        /// </summary>
        internal SmartCardManager.MiniCardInfo mMiniCardInfo = new SmartCardManager.MiniCardInfo();
        /// <summary>
        /// Minimum and maximum file sizes looked up by card type and generation; null until the
        /// type is known. Its application identification range decides whether the card is read any
        /// further.
        /// </summary>
        private CardReaderExt.SizeHelper.CardMinMaxSize mCardSize = null;

        /// <summary>
        /// Set when the SMRDT selection succeeds or the stored proc_gen is 2, and cleared again
        /// when a later TACHO selection also succeeds. The identification stage reads 0x0520 for
        /// control and company cards only while it is set.
        /// </summary>
        private bool _Gen2Card = false;
        private bool _Gen1Card = false;
        /// <summary>
        /// Numeric card type: 1 driver, 2 workshop, 3 control, 4 company, as RecoverInformations
        /// maps them; 0 means not known yet. It comes from the first byte of file 0x0501 or from
        /// stored identification data.
        /// </summary>
        private short mCardType = 0;
        /// <summary>
        /// Generation used for the size lookup and the signature size: 1 or 2, and 0 before either
        /// application selection succeeded.
        /// </summary>
        private int _GenIdent = 0;
        /// <summary>
        /// Signature length sent as the second extra byte of every signed read: 128 when _GenIdent
        /// is 1, otherwise 64, so an unknown generation of 0 also gives 64. Both values fit in a
        /// byte.
        /// </summary>
        private byte _CardSigSize = 0;

        /// <summary>
        /// Select-by-DF-name commands built once and reused; their BinaryCommand bytes are sent as
        /// raw APDUs. SMRDT is tried first, TACHO is the fallback and is also used to test a
        /// second-generation driver or workshop card for a first-generation application.
        /// </summary>
        private SelectCommand Gen2SelectCommand = new SelectCommand(SelectCommand.SelectionMode.SelectByDfName, SelectCommand.FileOccurrence.First, SelectCommand.FileControlInformation.NoResponseData, "SMRDT");
        private SelectCommand Gen1SelectCommand = new SelectCommand(SelectCommand.SelectionMode.SelectByDfName, SelectCommand.FileOccurrence.First, SelectCommand.FileControlInformation.NoResponseData, "TACHO");

        /// <summary>
        /// Raw response bytes by key: "eficc", "efic", "efapp", "efappsig", "ef_identification" and
        /// "ef_identificationsig", plus any key RecoverInformations copies from stored data, such
        /// as the certificate entries. A later write under the same key replaces the earlier bytes.
        /// </summary>
        private Dictionary<string, byte[]> _DataCache = new Dictionary<string, byte[]>();


        /// <summary>
        /// Keeps the manager; all other state starts from the field initializers, the same values
        /// Reset restores.
        /// </summary>
        internal SmartCardDownloader(SmartCardManager handler)
        {
            _handler = handler;
        }

        /// <summary>
        /// Clears the manager's IdentificationData and puts every card field back to its start
        /// value, so the next card starts from an empty cache, type 0, generation 0 and no size
        /// table. The list of invalid file-name characters is kept, since it does not depend on the
        /// card.
        /// </summary>
        internal void Reset()
        {
            _handler.IdentificationData = null;
            CardUnit = new CardUnitClass();
            CurCType = DDDClass.CardEquipmentType.none;
            mCardType = 0;
            mFileData = new TachoCardHelpers.CardFileData();
            _DataCache = new Dictionary<string, byte[]>();
            mCardSize = null;

            _Gen2Card = false;
            _Gen1Card = false;
            _GenIdent = 0;
            _CardSigSize = 0;
            mMiniCardInfo = new SmartCardManager.MiniCardInfo();
        }


        /// <summary>
        /// Builds identification data from whatever raw files are cached, for cards whose
        /// identification file was not read. Each data field is set only when its key is present,
        /// so with an empty cache only the hash and the type are filled. The hash is whatever value
        /// the manager holds at the time of the call.
        /// </summary>
        internal CardIdentificationData GetFakeIdentData()
        {
            CardIdentificationData res = new CardIdentificationData();
            res.hash = _handler.comp_ident_value;
            if (_DataCache.ContainsKey("efic"))
                res.efic_data = _DataCache["efic"];
            if (_DataCache.ContainsKey("eficc"))
                res.eficc_data = _DataCache["eficc"];
            if (_DataCache.ContainsKey("ef_identification"))
                res.ef_identification_data = _DataCache["ef_identification"];
            res.type = (short)mCardType;
            if (_DataCache.ContainsKey("efapp"))
                res.ef_application_identification_data = _DataCache["efapp"];

            return res;
        }


        /// <summary>
        /// Restores card state from stored identification data instead of reading those files
        /// again. It maps the stored type code, takes the generation and signature size, merges the
        /// stored files into the cache, rebuilds the parsed and raw file sets, recomputes the card
        /// hash and fills the holder summary. It then continues like the live chain: driver and
        /// workshop cards get their next signed read when the reader is configured and ready; all
        /// others are finalized and, unless isupdate is set, disconnected.
        /// </summary>
        internal void RecoverInformations(CardIdentificationState data, bool isupdate = false)
        {
            // Without ident the method changes nothing, not even the reader state.
            if (data.ident != null)
            {
                mCardType = data.ident.type;
                // Both type fields are reset before the checks, so a code outside 1 to 4 leaves
                // them at none instead of at a previous card's value.
                CurCType = DDDClass.CardEquipmentType.none;
                _handler.mReaderState.Type = FenveNor.Tacho.Commands.EquipmentType.None;
                if (data.ident.type == 1)
                {
                    CurCType = DDDClass.CardEquipmentType.DriverCard;
                    _handler.mReaderState.Type = FenveNor.Tacho.Commands.EquipmentType.DriverCard;
                }
                if (data.ident.type == 2)
                {
                    CurCType = DDDClass.CardEquipmentType.WorkshopCard;
                    _handler.mReaderState.Type = FenveNor.Tacho.Commands.EquipmentType.WorkshopCard;
                }
                if (data.ident.type == 3)
                {
                    CurCType = DDDClass.CardEquipmentType.ControlCard;
                    _handler.mReaderState.Type = FenveNor.Tacho.Commands.EquipmentType.ControlCard;
                }
                if (data.ident.type == 4)
                {
                    CurCType = DDDClass.CardEquipmentType.CompanyCard;
                    _handler.mReaderState.Type = FenveNor.Tacho.Commands.EquipmentType.CompanyCard;
                }
                // The generation shown in the reader state comes from data.generation, while the
                // flags and signature size below come from proc_gen; the two are read separately
                // and are not checked against each other.
                if (data.generation == 1)
                    _handler.mReaderState.generation = "G1";
                if (data.generation == 2)
                    _handler.mReaderState.generation = "G2";
                _GenIdent = data.proc_gen;
                if (_GenIdent == 1)
                    _Gen1Card = true;
                if (_GenIdent == 2)
                    _Gen2Card = true;
                // For proc_gen 1 this gives 128; for 2, and for any other value including 0, it
                // gives 64.
                _CardSigSize = (byte)(_GenIdent == 1 ? 128 : 64);

                // Stored entries overwrite cached bytes under the same key, and keys already
                // cached but missing from the stored data stay in the cache.
                if (data.data != null && data.data.Count > 0)
                {
                    foreach (KeyValuePair<string, byte[]> entry in data.data)
                    {
                        _DataCache[entry.Key] = entry.Value;
                    }
                }

                // A type of 0 or less stops here, after the flags and cache were updated; the
                // hash, summary and follow-up command also need efic and eficc, and then efapp, in
                // the cache.
                if (mCardType > 0)
                {
                    mCardSize = CardReaderExt.SizeHelper.GetMinMaxSizes((int)mCardType, _GenIdent);
                    if (_DataCache.ContainsKey("efic") && _DataCache.ContainsKey("eficc"))
                    {
                        // The parsed IC files and a fresh CardFileData are rebuilt from the cache,
                        // discarding any data sets left from an earlier readout.
                        CardUnit.ef_ic = new EF_IC(_DataCache["efic"]);
                        CardUnit.ef_icc = new EF_ICC(_DataCache["eficc"]);
                        mFileData = new TachoCardHelpers.CardFileData();
                        mFileData.ef_icc = new TachoCardHelpers.CardFileDataSet(_DataCache["eficc"]);
                        mFileData.ef_ic = new TachoCardHelpers.CardFileDataSet(_DataCache["efic"]);

                        // Without the application identification the method ends after the IC
                        // files, since the identification file is parsed with the cardType it
                        // provides.
                        if (_DataCache.ContainsKey("efapp"))
                        {
                            mFileData.ef_application_identification = new TachoCardHelpers.CardFileDataSet(_DataCache["efapp"], (_DataCache.ContainsKey("efappsig") ? _DataCache["efappsig"] : null));
                            CardUnit.ef_application_identification = new EF_Application_Identification(_DataCache["efapp"]);
                            _handler.comp_ident_efic_value = BytesHelpers.ToHexString(_DataCache["efic"], '\0');
                            _handler.comp_ident_eficc_value = BytesHelpers.ToHexString(_DataCache["eficc"], '\0');
                            // Card hash: for a company card, for example, the hex text of efic,
                            // then of eficc, then "4" are joined and passed to GetSha1. The live
                            // chain builds the company-card hash with the same recipe, so a
                            // restored card and a freshly read one give the same key for the
                            // ATR-data store.
                            _handler.comp_ident_value = _handler.GetSha1(_handler.comp_ident_efic_value + _handler.comp_ident_eficc_value + mCardType.ToString());
                            _handler.mReaderState.hash = _handler.comp_ident_value;
                            // The ATR string is stored only when it is not blank; a blank one also
                            // keeps the company-card record from being saved further down.
                            string atrstr = _handler.GetAtrString();
                            if (!string.IsNullOrWhiteSpace(atrstr))
                                _handler.comp_ident_value_for = atrstr;

                            // Certificates are restored only when present in the stored data.
                            // CardUnit gets a parsed certificate only for the card certificate
                            // and, on a generation 1 card, for the CA certificate; the others are
                            // kept as raw sets for the file writer.
                            if (_DataCache.ContainsKey("ef_card_certificate"))
                            {
                                mFileData.ef_card_certificate = new TachoCardHelpers.CardFileDataSet(_DataCache["ef_card_certificate"]);
                                CardUnit.ef_card_certificate = new EF_Card_Certificate(mFileData.ef_card_certificate.Data);
                            }
                            if (_DataCache.ContainsKey("ef_cardma_certificate"))
                            {
                                mFileData.ef_cardma_certificate = new TachoCardHelpers.CardFileDataSet(_DataCache["ef_cardma_certificate"]);
                            }
                            if (_DataCache.ContainsKey("ef_cardsign_certificate"))
                            {
                                mFileData.ef_cardsign_certificate = new TachoCardHelpers.CardFileDataSet(_DataCache["ef_cardsign_certificate"]);
                            }
                            if (_DataCache.ContainsKey("ef_link_certificate"))
                            {
                                mFileData.ef_link_certificate = new TachoCardHelpers.CardFileDataSet(_DataCache["ef_link_certificate"]);
                            }
                            if (_DataCache.ContainsKey("ef_ca_certificate"))
                            {
                                mFileData.ef_ca_certificate = new TachoCardHelpers.CardFileDataSet(_DataCache["ef_ca_certificate"]);
                                if (CardUnit.ef_application_identification.cardGeneration == 1)
                                    CardUnit.ef_ca_certificate = new EF_CA_Certificate(mFileData.ef_ca_certificate.Data);
                            }

                            // Identification comes from the first source that has it: the cached
                            // ef_identification file with its signature if cached, then the bytes
                            // carried in data.ident, then the record stored under the card hash.
                            // Only the first source fills mFileData.ef_identification, which the
                            // file writers use.
                            if (_DataCache.ContainsKey("ef_identification"))
                            {
                                mFileData.ef_identification = new TachoCardHelpers.CardFileDataSet(_DataCache["ef_identification"], (_DataCache.ContainsKey("ef_identificationsig") ? _DataCache["ef_identificationsig"] : null));
                                CardUnit.ef_identification = new EF_Identification(mFileData.ef_identification.Data, CardUnit.ef_application_identification.cardType);
                                // A company card with a non-blank ATR gets its identification
                                // record saved under the hash the first time; an existing record
                                // is left unchanged.
                                if (mCardType == (short)nav.DDD.DDDClass.CardEquipmentType.CompanyCard && !string.IsNullOrWhiteSpace(atrstr) && (Internal.CfgMan.TryGetAtrdata(_handler.comp_ident_value) == null))
                                    Internal.CfgMan.TrySaveAtrdata(_handler.comp_ident_value, data.ident);
                            }
                            else if (data.ident.ShouldSerializeef_identification_data())
                            {
                                CardUnit.ef_identification = new EF_Identification(data.ident.ef_identification_data, CardUnit.ef_application_identification.cardType);
                                if (mCardType == (short)nav.DDD.DDDClass.CardEquipmentType.CompanyCard && !string.IsNullOrWhiteSpace(atrstr) && (Internal.CfgMan.TryGetAtrdata(_handler.comp_ident_value) == null))
                                    Internal.CfgMan.TrySaveAtrdata(_handler.comp_ident_value, data.ident);
                            }
                            else
                            {
                                // Last fallback: bytes from the stored record fill CardUnit and
                                // are copied back into data.ident, which becomes
                                // IdentificationData at the end of the method.
                                CardIdentificationData allcached = Internal.CfgMan.TryGetAtrdata(_handler.comp_ident_value);
                                if (allcached != null && allcached.ShouldSerializeef_identification_data())
                                {
                                    CardUnit.ef_identification = new EF_Identification(allcached.ef_identification_data, CardUnit.ef_application_identification.cardType);
                                    data.ident.ef_identification_data = allcached.ef_identification_data;
                                }
                            }


                            // The summary is built only when identification parsed with a positive
                            // card type; otherwise the reader state's Info keeps whatever it held.
                            if (CardUnit.ef_identification != null && CardUnit.ef_identification.cardType > 0)
                            {
                                mMiniCardInfo.Number = CardUnit.ef_identification.cardIdentification.cardNumber.ToString();
                                mMiniCardInfo.ExpiryDate = "";
                                mMiniCardInfo.ValidityBegin = "";
                                mMiniCardInfo.IssueDate = "";
                                _handler.mReaderState.Info = new FenveNor.Tacho.NCommands.EquipmentInfo
                                {
                                    Number = mMiniCardInfo.Number
                                };
                                // Types 1 to 3 read first names and surname from the holder block
                                // of their type, and Info.Name becomes "Surname, FirstName"; types
                                // 2 and 3 also store the workshop or control body name in the
                                // summary. A company card uses the company name as the summary
                                // name and as Info.Name.
                                if (mCardType == 1)
                                {
                                    mMiniCardInfo.FirstName = CardUnit.ef_identification.driverCardHolderIdentification.cardHolderName.holderFirstNames.ToString();
                                    mMiniCardInfo.Surname = CardUnit.ef_identification.driverCardHolderIdentification.cardHolderName.holderSurname.ToString();
                                    _handler.mReaderState.Type = FenveNor.Tacho.Commands.EquipmentType.DriverCard;
                                    _handler.mReaderState.Info.Name = mMiniCardInfo.Surname + ", " + mMiniCardInfo.FirstName;
                                }
                                if (mCardType == 2)
                                {
                                    mMiniCardInfo.FirstName = CardUnit.ef_identification.workshopCardHolderIdentification.cardHolderName.holderFirstNames.ToString();
                                    mMiniCardInfo.Surname = CardUnit.ef_identification.workshopCardHolderIdentification.cardHolderName.holderSurname.ToString();
                                    mMiniCardInfo.Name = CardUnit.ef_identification.workshopCardHolderIdentification.workshopName.ToString();
                                    _handler.mReaderState.Type = FenveNor.Tacho.Commands.EquipmentType.WorkshopCard;
                                    _handler.mReaderState.Info.Name = mMiniCardInfo.Surname + ", " + mMiniCardInfo.FirstName;
                                }
                                if (mCardType == 3)
                                {
                                    mMiniCardInfo.FirstName = CardUnit.ef_identification.controlCardHolderIdentification.cardHolderName.holderFirstNames.ToString();
                                    mMiniCardInfo.Surname = CardUnit.ef_identification.controlCardHolderIdentification.cardHolderName.holderSurname.ToString();
                                    mMiniCardInfo.Name = CardUnit.ef_identification.controlCardHolderIdentification.controlBodyName.ToString();
                                    _handler.mReaderState.Info.Name = mMiniCardInfo.Surname + ", " + mMiniCardInfo.FirstName;
                                    _handler.mReaderState.Type = FenveNor.Tacho.Commands.EquipmentType.ControlCard;
                                }
                                if (mCardType == 4)
                                {
                                    mMiniCardInfo.Name = CardUnit.ef_identification.companyCardHolderIdentification.companyName.ToString();
                                    _handler.mReaderState.Info.Name = mMiniCardInfo.Name;
                                    _handler.mReaderState.Type = FenveNor.Tacho.Commands.EquipmentType.CompanyCard;
                                }

                                mMiniCardInfo.ExpiryDate = "";
                                mMiniCardInfo.ValidityBegin = "";
                                mMiniCardInfo.IssueDate = "";
                                // Each date is shown only when present and not DateTime.MinValue;
                                // otherwise the summary keeps an empty string and Info keeps its
                                // earlier value for that date.
                                if (CardUnit.ef_identification.cardIdentification.cardExpiryDate != null && CardUnit.ef_identification.cardIdentification.cardExpiryDate.getTimeRealDate() != DateTime.MinValue)
                                {
                                    mMiniCardInfo.ExpiryDate = CardUnit.ef_identification.cardIdentification.cardExpiryDate.GetDate("dd/MM/yyyy");
                                    _handler.mReaderState.Info.ExpiryDate = mMiniCardInfo.ExpiryDate;
                                }
                                if (CardUnit.ef_identification.cardIdentification.cardValidityBegin != null && CardUnit.ef_identification.cardIdentification.cardValidityBegin.getTimeRealDate() != DateTime.MinValue)
                                {
                                    mMiniCardInfo.ValidityBegin = CardUnit.ef_identification.cardIdentification.cardValidityBegin.GetDate("dd/MM/yyyy");
                                    _handler.mReaderState.Info.ValidityBegin = mMiniCardInfo.ValidityBegin;
                                }
                                if (CardUnit.ef_identification.cardIdentification.cardIssueDate != null && CardUnit.ef_identification.cardIdentification.cardIssueDate.getTimeRealDate() != DateTime.MinValue)
                                {
                                    mMiniCardInfo.IssueDate = CardUnit.ef_identification.cardIdentification.cardIssueDate.GetDate("dd/MM/yyyy");
                                    _handler.mReaderState.Info.IssueDate = mMiniCardInfo.IssueDate;
                                }
                            }

                            // The card state is reported before any follow-up command is sent, so
                            // listeners see the restored type and holder even when the chain ends
                            // right here.
                            _handler.TriggerCardStateEvent(true);

                            // Driver and workshop cards continue with the live chain: the signed
                            // read of 0x0521 or 0x0509 carries a ddr_tdc reference, so its answer
                            // is handled by OnInSmartCardCommand like a freshly read file. When
                            // the reader is not configured or not ready, the card is finalized
                            // instead.
                            if (mCardType == 1)
                            {
                                if (_handler.ReaderConfigured && _handler.ReadyForCommands)
                                {
                                    SmartCardCommand cmdb111 = _handler.BuildBaseCommand("getsignedfile", "getcarddata");
                                    cmdb111.secondreference = "ddr_tdc.ef_driving_licence_info";
                                    cmdb111.request = new byte[] { 0x05, 0x21 };
                                    // Offset 0 and the signature size, the same extra data as
                                    // every signed read in the chain.
                                    cmdb111.extra_request_data = new byte[] { 0x00, _CardSigSize };
                                    _handler.DirectSendSmartCardCommand(cmdb111);
                                }
                                else
                                {
                                    // Finalizing happens either way, but the disconnect command is
                                    // sent only for a normal recovery; with isupdate the card is
                                    // left connected.
                                    _handler.FinalizeTachoCard();
                                    SmartCardCommand cmdf999 = _handler.BuildBaseCommand("disconnect", "disconnect");
                                    if (!isupdate)
                                        _handler.DirectSendSmartCardCommand(cmdf999); //at the end lets free the card able to send next commandbatch
                                }
                            }
                            else if (mCardType == 2)
                            {
                                if (_handler.ReaderConfigured && _handler.ReadyForCommands)
                                {
                                    SmartCardCommand cmdb111 = _handler.BuildBaseCommand("getsignedfile", "getcarddata");
                                    cmdb111.secondreference = "ddr_tdc.ef_card_download";
                                    cmdb111.request = new byte[] { 0x05, 0x09 };
                                    cmdb111.extra_request_data = new byte[] { 0x00, _CardSigSize };
                                    _handler.DirectSendSmartCardCommand(cmdb111);
                                }
                                else
                                {
                                    _handler.FinalizeTachoCard();
                                    SmartCardCommand cmdf999 = _handler.BuildBaseCommand("disconnect", "disconnect");
                                    if (!isupdate)
                                        _handler.DirectSendSmartCardCommand(cmdf999); //at the end lets free the card able to send next commandbatch
                                }
                            }
                            else if (mCardType == 3)
                            {
                                // Control cards have no further files to read in this flow.
                                _handler.FinalizeTachoCard();
                                SmartCardCommand cmdf999 = _handler.BuildBaseCommand("disconnect", "disconnect");
                                if (!isupdate)
                                    _handler.DirectSendSmartCardCommand(cmdf999); //at the end lets free the card able to send next commandbatch
                            }
                            else if (mCardType == 4)
                            {
                                // Company cards run the company identification step before
                                // finalizing. That step works on the card hash and holder details
                                // set above, not on IdentificationData.
                                _handler.HandleCompanyCardIdentify();
                                _handler.FinalizeTachoCard();
                                SmartCardCommand cmdf999 = _handler.BuildBaseCommand("disconnect", "disconnect");
                                if (!isupdate)
                                    _handler.DirectSendSmartCardCommand(cmdf999); //at the end lets free the card able to send next commandbatch
                            }
                            else
                            {
                                _handler.FinalizeTachoCard();
                                SmartCardCommand cmdf999 = _handler.BuildBaseCommand("disconnect", "disconnect");
                                if (!isupdate)
                                    _handler.DirectSendSmartCardCommand(cmdf999); //at the end lets free the card able to send next commandbatch
                            }

                            // Set last, after any command was sent, and only on this path; earlier
                            // exits leave IdentificationData as it was.
                            _handler.IdentificationData = data.ident;
                        }
                    }
                }
            }
        }


        /// <summary>
        /// Drops or replaces each character that Path.GetInvalidFileNameChars lists for the current
        /// platform. Null gives null and an empty name gives an empty one. Example: "a/b" becomes
        /// "ab" without a replacement and "a_b" with '_'; '/' is invalid on both Windows and Unix.
        /// </summary>
        private string SanitizeFileName(string fileName, char? replacement = null)
        {
            if (fileName == null)
                return null;
            if (fileName.Length == 0)
                return "";
            var sb = new StringBuilder();
            // The invalid-character list is fetched on first use and reused by later calls on this
            // instance.
            if (invalid_filechars == null)
                invalid_filechars = Path.GetInvalidFileNameChars().ToList();
            foreach (char ch in fileName)
            {
                if (invalid_filechars.Contains(ch))
                {
                    if (replacement.HasValue)
                        sb.Append(replacement.Value);
                }
                else
                    sb.Append(ch);
            }
            return sb.ToString();
        }

        /// <summary>
        /// Lazily filled list of invalid file-name characters; Reset does not clear it.
        /// </summary>
        List<Char> invalid_filechars = null;
        /// <summary>
        /// Vehicle-unit style name "M_&lt;yyyyMMdd_HHmm&gt;_&lt;vrn&gt;_&lt;vin&gt;.DDD", sanitized
        /// as a whole, so an invalid character in the plate or the VIN is dropped. The time part is
        /// frdate formatted as given, with no time-zone conversion.
        /// </summary>
        private string build_VehicleFilename(string vrn, string vin, DateTime frdate)
        {
            return SanitizeFileName("M_" + frdate.ToString("yyyyMMdd_HHmm") + "_" + vrn + "_" + vin + ".DDD");
        }

        /// <summary>
        /// Card style name
        /// "C_&lt;yyyyMMdd_HHmm&gt;_&lt;initial&gt;_&lt;surname&gt;_&lt;number&gt;.DDD". The
        /// initial is the first character of FirstName only when FirstName has more than one
        /// character: "Jo" gives "J", while "J", a blank or null name gives nothing and two
        /// underscores in a row. A null surname or number joins as empty text.
        /// </summary>
        private string build_DriverCardFilename(string FirstName, string Surname, string fident, DateTime frdate)
        {
            return SanitizeFileName("C_" + frdate.ToString("yyyyMMdd_HHmm") + "_" + (String.IsNullOrWhiteSpace(FirstName) || FirstName.Length <= 1 ? "" : FirstName[0].ToString()) + "_" + Surname + "_" + fident + ".DDD");
        }



        #region after_health_status_check smartcard commands

        /// <summary>
        /// Handles one answered command and returns the next command to send, or null when the
        /// chain stops. Dispatch is by secondreference; several steps rewrite
        /// command.secondreference and fall through to a later block in the same call, so block
        /// order matters, as a rewrite only reaches blocks below it. Failures up to the application
        /// identification read end in NoTachoCard and null, except a failed SMRDT selection, which
        /// falls back to TACHO, and a failed ddr2 selection, which keeps generation 2.
        /// </summary>
        internal SmartCardCommand OnInSmartCardCommand(SmartCardCommand command)
        {
            // First answer of the chain, the "eficc" read whose bytes are later written as file
            // 0002. On success type, generation flags, signature size, summary and file data sets
            // are cleared, while the cache, parsed unit, CurCType and size table keep their values
            // until overwritten; 0x0005 is read next.
            if (command.secondreference == "eficc") //try generation 2 card
            {
                // A read counts as successful only with status 0x9000, the ISO 7816 success word,
                // and with ShouldSerializeresponse true for the response.
                if (command.GetStatusWord() == 0x9000 && command.ShouldSerializeresponse())
                {
                    _DataCache["eficc"] = command.response;
                    mCardType = 0;
                    _CardSigSize = 0;
                    _Gen1Card = false;
                    _Gen2Card = false;
                    _GenIdent = 0;
                    mMiniCardInfo = new SmartCardManager.MiniCardInfo();
                    mFileData = new TachoCardHelpers.CardFileData();

                    SmartCardCommand cmd_f = _handler.BuildBaseCommand("getfile", "getcarddata");
                    cmd_f.secondreference = "efic";
                    cmd_f.request = new byte[] { 0x00, 0x05 };
                    return cmd_f;
                }
                else
                {
                    _handler.NoTachoCard();
                    return null;
                }
            }
            if (command.secondreference == "efic")
            {
                if (command.GetStatusWord() == 0x9000 && command.ShouldSerializeresponse())
                {
                    // Both IC files are now cached; the next step selects the second-generation
                    // application by its DF name.
                    _DataCache["efic"] = command.response;
                    SmartCardCommand cmde = _handler.BuildBaseCommand("APDU", "getcarddata");
                    cmde.secondreference = "tryopeng2";
                    cmde.request = Gen2SelectCommand.BinaryCommand;
                    return cmde;
                }
                else
                {
                    _handler.NoTachoCard();
                    return null;
                }
            }
            // A successful SMRDT selection marks the card as generation 2 and falls through to
            // "opendd" in this call; any other status tries the TACHO application next.
            if (command.secondreference == "tryopeng2")
            {
                if (command.GetStatusWord() == 0x9000)
                {
                    _Gen2Card = true;
                    _GenIdent = 2;
                    _handler.mReaderState.generation = "G2";

                    command.secondreference = "opendd";
                }
                else
                {
                    SmartCardCommand cmdety = _handler.BuildBaseCommand("APDU", "getcarddata");
                    cmdety.secondreference = "tryopeng1";
                    cmdety.request = Gen1SelectCommand.BinaryCommand;
                    return cmdety;
                }
            }
            // A card that has neither application is reported as no tachograph card.
            if (command.secondreference == "tryopeng1")
            {
                if (command.GetStatusWord() == 0x9000)
                {
                    _GenIdent = 1;
                    _Gen1Card = true;
                    _handler.mReaderState.generation = "G1";

                    command.secondreference = "opendd";
                }
                else
                {
                    _handler.NoTachoCard();
                    return null;
                }
            }
            // Needs both IC files in the cache; it parses them and reads 0x0501 unsigned, just to
            // learn the card type from its first byte.
            if (command.secondreference == "opendd")
            {
                if (_DataCache.ContainsKey("efic") && _DataCache.ContainsKey("eficc"))
                {
                    CardUnit.ef_ic = new EF_IC(_DataCache["efic"]);
                    CardUnit.ef_icc = new EF_ICC(_DataCache["eficc"]);
                    SmartCardCommand cmdetz = _handler.BuildBaseCommand("getfile", "getcarddata");
                    cmdetz.secondreference = "ddr1";
                    cmdetz.request = new byte[] { 0x05, 0x01 };
                    // Reads 0x0501 from offset 0 (the reader service takes the first byte of
                    // extra_request_data as the offset); its first byte is the card type.
                    cmdetz.extra_request_data = new byte[] { 0x00 };
                    return cmdetz;
                }
                else
                {
                    _handler.NoTachoCard();
                    return null;
                }
            }
            // Answer to selecting TACHO on a second-generation driver or workshop card. Success
            // switches the readout to generation 1, so size lookup, signature size 128 and the
            // later file handling follow the first generation; any other status keeps generation
            // 2. The reader state's generation text is not changed here. Both outcomes go on to
            // the size check.
            if (command.secondreference == "ddr2")
            {
                if (command.GetStatusWord() == 0x9000)
                {
                    _Gen2Card = false;
                    _GenIdent = 1;
                }

                command.secondreference = "ddr_gapi";
            }
            if (command.secondreference == "ddr1")
            {
                if (command.GetStatusWord() == 0x9000)
                {
                    // The byte is read unsigned: 0x02 gives type 2, a workshop card, and bytes of
                    // 0x80 or more give 128 to 255, not negative values.
                    mCardType = (short)HexBytes.convertIntoUnsigned1ByteInt(command.response[0]);
                    // Only generation 2 driver and workshop cards are tested for a
                    // first-generation application; control and company cards go straight to the
                    // size check.
                    if (_GenIdent == 2 && mCardType != (short)DDDClass.CardEquipmentType.CompanyCard && mCardType != (short)DDDClass.CardEquipmentType.ControlCard)
                    {
                        //first we need to check if this is also a gen1 card
                        SmartCardCommand cmdghj = _handler.BuildBaseCommand("APDU", "getcarddata");
                        cmdghj.secondreference = "ddr2";
                        cmdghj.request = Gen1SelectCommand.BinaryCommand;
                        return cmdghj;
                    }
                    command.secondreference = "ddr_gapi";
                }
                else
                {
                    _handler.NoTachoCard();
                    return null;
                }
            }
            if (command.secondreference == "ddr_gapi")
            {
                // A card whose type and generation give no positive minimum and maximum for the
                // application identification is rejected. A type outside 1 to 4 that passes this
                // check builds no command, so the method returns null without NoTachoCard.
                mCardSize = CardReaderExt.SizeHelper.GetMinMaxSizes((int)mCardType, _GenIdent);
                if (mCardSize.Application_Identification.Min > 0 && mCardSize.Application_Identification.Max > 0)
                {
                    // The signature size is fixed here, after ddr2 may have changed the
                    // generation, and fresh data sets drop anything from an earlier readout.
                    _CardSigSize = (byte)(_GenIdent == 1 ? 128 : 64);
                    mFileData = new TachoCardHelpers.CardFileData();
                    mFileData.ef_icc = new TachoCardHelpers.CardFileDataSet(_DataCache["eficc"]);
                    mFileData.ef_ic = new TachoCardHelpers.CardFileDataSet(_DataCache["efic"]);

                    // Driver and workshop cards read 0x0501 signed and control and company cards
                    // read it plain, so only the former can store "efappsig".
                    if (mCardType == 1 || mCardType == 2)
                    {
                        SmartCardCommand cmdab1a = _handler.BuildBaseCommand("getsignedfile", "getcarddata");
                        cmdab1a.secondreference = "ddr_api";
                        cmdab1a.request = new byte[] { 0x05, 0x01 };
                        cmdab1a.extra_request_data = new byte[] { 0x00, _CardSigSize };
                        return cmdab1a;
                    }

                    if (mCardType == 3 || mCardType == 4)
                    {
                        SmartCardCommand cmdab3a = _handler.BuildBaseCommand("getfile", "getcarddata");
                        cmdab3a.secondreference = "ddr_api";
                        cmdab3a.request = new byte[] { 0x05, 0x01 };
                        return cmdab3a;
                    }
                }
                else
                {
                    _handler.NoTachoCard();
                    return null;
                }
            }
            if (command.secondreference == "ddr_api")
            {
                if (command.GetStatusWord() == 0x9000 && command.ShouldSerializeresponse())
                {
                    _DataCache["efapp"] = command.response;
                    if (command.ShouldSerializeresponse_signature())
                    {
                        _DataCache["efappsig"] = command.response_signature;
                    }
                    // The raw set keeps the signature when one was cached; the parsed application
                    // identification supplies the record counts and generation every later parser
                    // uses.
                    mFileData.ef_application_identification = new TachoCardHelpers.CardFileDataSet(_DataCache["efapp"], (_DataCache.ContainsKey("efappsig") ? _DataCache["efappsig"] : null));
                    CardUnit.ef_application_identification = new EF_Application_Identification(_DataCache["efapp"]);
                    // The certificate chain follows the cardGeneration stored in the card's own
                    // application identification, not _GenIdent. Both chains start with C100
                    // (request 0xC1 0x00), but generation 1 stores it as the card certificate and
                    // generation 2 as the MA certificate.
                    if (CardUnit.ef_application_identification.cardGeneration == 1)
                    { //Current card is Generation 1
                        SmartCardCommand cmdaaaq = _handler.BuildBaseCommand("getfile", "getcarddata");
                        cmdaaaq.secondreference = "ddr_g1c";
                        cmdaaaq.request = new byte[] { 0xC1, 0x00 };
                        return cmdaaaq;
                    }
                    else if (CardUnit.ef_application_identification.cardGeneration == 2)
                    { //Current card is Generation 2
                        SmartCardCommand cmdaaaq = _handler.BuildBaseCommand("getfile", "getcarddata");
                        cmdaaaq.secondreference = "ddr_g2c";
                        cmdaaaq.request = new byte[] { 0xC1, 0x00 };
                        return cmdaaaq;
                    }
                    else
                    {
                        _handler.NoTachoCard();
                        return null;
                    }
                }
                else
                {
                    _handler.NoTachoCard();
                    return null;
                }
            }
            // Certificate chain. Generation 1: C100 then C108. Generation 2 driver and workshop
            // cards: C100, C101, C109, C108; other generation 2 cards: C100, C109, C108. Each step
            // stores the response as received and asks for the next one.
            if (command.secondreference == "ddr_g1c" || command.secondreference == "ddr_g2c" || command.secondreference == "ddr_g2ccs" || command.secondreference == "ddr_g2clc" || command.secondreference == "ddr_gcac")
            {
                if (command.secondreference == "ddr_g1c")
                {
                    // Only the generation 1 card certificate is parsed into CardUnit; the
                    // generation 2 certificates stay raw for the file writer.
                    mFileData.ef_card_certificate = new TachoCardHelpers.CardFileDataSet(command.response);
                    CardUnit.ef_card_certificate = new EF_Card_Certificate(mFileData.ef_card_certificate.Data);

                    SmartCardCommand cmdaaat = _handler.BuildBaseCommand("getfile", "getcarddata");
                    cmdaaat.secondreference = "ddr_gcac";
                    cmdaaat.request = new byte[] { 0xC1, 0x08 };
                    return cmdaaat;
                }
                else if (command.secondreference == "ddr_g2c")
                {
                    mFileData.ef_cardma_certificate = new TachoCardHelpers.CardFileDataSet(command.response);
                    if (mCardType == 1 || mCardType == 2)
                    {
                        SmartCardCommand cmdaaay = _handler.BuildBaseCommand("getfile", "getcarddata");
                        cmdaaay.secondreference = "ddr_g2ccs";
                        cmdaaay.request = new byte[] { 0xC1, 0x01 };
                        return cmdaaay;
                    }
                    else
                    {
                        SmartCardCommand cmdaaa = _handler.BuildBaseCommand("getfile", "getcarddata");
                        cmdaaa.secondreference = "ddr_g2clc";
                        cmdaaa.request = new byte[] { 0xC1, 0x09 };
                        return cmdaaa;
                    }
                }
                else if (command.secondreference == "ddr_g2ccs")
                {
                    mFileData.ef_cardsign_certificate = new TachoCardHelpers.CardFileDataSet(command.response);
                    SmartCardCommand cmdaaa = _handler.BuildBaseCommand("getfile", "getcarddata");
                    cmdaaa.secondreference = "ddr_g2clc";
                    cmdaaa.request = new byte[] { 0xC1, 0x09 };
                    return cmdaaa;
                }
                else if (command.secondreference == "ddr_g2clc")
                {
                    mFileData.ef_link_certificate = new TachoCardHelpers.CardFileDataSet(command.response);
                    SmartCardCommand cmdaaak = _handler.BuildBaseCommand("getfile", "getcarddata");
                    cmdaaak.secondreference = "ddr_gcac";
                    cmdaaak.request = new byte[] { 0xC1, 0x08 };
                    return cmdaaak;
                }
                else if (command.secondreference == "ddr_gcac")
                {
                    // After C108 the CA certificate is parsed only for generation 1, Info is
                    // cleared so that only the identification stage fills it, and the rewrite
                    // falls into that stage in this call.
                    mFileData.ef_ca_certificate = new TachoCardHelpers.CardFileDataSet(command.response);
                    if (CardUnit.ef_application_identification.cardGeneration == 1)
                        CardUnit.ef_ca_certificate = new EF_CA_Certificate(mFileData.ef_ca_certificate.Data);

                    _handler.mReaderState.Info = null;

                    command.secondreference = "ddr_tdc.g_ef_identification";
                }
            }
            // The text after "ddr_tdc." names the step: a "g_" name builds the read of that file,
            // the bare name means its answer has arrived. Each answer block stores the response
            // and sets opcode[1] to the next "g_" name, so a block further down sends that read in
            // the same call. For example, an answer "ddr_tdc.ef_events_data" parses the events,
            // sets "g_ef_faults_data", and the faults block returns the 0x0503 read. Changing
            // opcode[1] leaves command.secondreference as it was.
            if (command.secondreference.StartsWith("ddr_tdc."))
            {
                bool foundinfo = false;

                string[] opcode = command.secondreference.Split(new char[] { '.' });

                // "g_ef_identification" arrives from the certificate chain; "ef_identification" is
                // the answer to reading 0x0520, which alone stores the bytes and parses them with
                // the cardType from the application identification.
                if (opcode[1] == "g_ef_identification" || opcode[1] == "ef_identification")
                {
                    if (opcode[1] == "ef_identification")
                    {
                        _DataCache["ef_identification"] = command.response;
                        if (command.ShouldSerializeresponse_signature())
                        {
                            _DataCache["ef_identificationsig"] = command.response_signature;
                        }

                        mFileData.ef_identification = new TachoCardHelpers.CardFileDataSet(command.response, (command.ShouldSerializeresponse_signature() ? command.response_signature : null));
                        CardUnit.ef_identification = new EF_Identification(mFileData.ef_identification.Data, CardUnit.ef_application_identification.cardType);
                    }

                    // Driver and workshop cards read 0x0520 signed first, then fill the summary
                    // and Info from the holder block of their type, with Info.Name as "Surname,
                    // FirstName".
                    if (mCardType == 1 || mCardType == 2)
                    {
                        if (opcode[1] == "g_ef_identification")
                        {
                            SmartCardCommand cmdabb = _handler.BuildBaseCommand("getsignedfile", "getcarddata");
                            cmdabb.secondreference = "ddr_tdc.ef_identification";
                            cmdabb.request = new byte[] { 0x05, 0x20 };
                            cmdabb.extra_request_data = new byte[] { 0x00, _CardSigSize };
                            return cmdabb;
                        }
                        else
                        {
                            // The dates are cleared first, so a card without a date shows an empty
                            // string rather than the date of an earlier card.
                            mMiniCardInfo.Number = CardUnit.ef_identification.cardIdentification.cardNumber.ToString();
                            mMiniCardInfo.ExpiryDate = "";
                            mMiniCardInfo.ValidityBegin = "";
                            mMiniCardInfo.IssueDate = "";
                            if (mCardType == 1)
                            {
                                mMiniCardInfo.FirstName = CardUnit.ef_identification.driverCardHolderIdentification.cardHolderName.holderFirstNames.ToString();
                                mMiniCardInfo.Surname = CardUnit.ef_identification.driverCardHolderIdentification.cardHolderName.holderSurname.ToString();
                                _handler.mReaderState.Type = FenveNor.Tacho.Commands.EquipmentType.DriverCard;
                            }
                            if (mCardType == 2)
                            {
                                mMiniCardInfo.FirstName = CardUnit.ef_identification.workshopCardHolderIdentification.cardHolderName.holderFirstNames.ToString();
                                mMiniCardInfo.Surname = CardUnit.ef_identification.workshopCardHolderIdentification.cardHolderName.holderSurname.ToString();
                                mMiniCardInfo.Name = CardUnit.ef_identification.workshopCardHolderIdentification.workshopName.ToString();
                                _handler.mReaderState.Type = FenveNor.Tacho.Commands.EquipmentType.WorkshopCard;
                            }

                            _handler.mReaderState.Info = new FenveNor.Tacho.NCommands.EquipmentInfo
                            {
                                Name = mMiniCardInfo.Surname + ", " + mMiniCardInfo.FirstName,
                                Number = mMiniCardInfo.Number
                            };

                            if (CardUnit.ef_identification.cardIdentification.cardExpiryDate != null && CardUnit.ef_identification.cardIdentification.cardExpiryDate.getTimeRealDate() != DateTime.MinValue)
                            {
                                mMiniCardInfo.ExpiryDate = CardUnit.ef_identification.cardIdentification.cardExpiryDate.GetDate("dd/MM/yyyy");
                                _handler.mReaderState.Info.ExpiryDate = mMiniCardInfo.ExpiryDate;
                            }
                            if (CardUnit.ef_identification.cardIdentification.cardValidityBegin != null && CardUnit.ef_identification.cardIdentification.cardValidityBegin.getTimeRealDate() != DateTime.MinValue)
                            {
                                mMiniCardInfo.ValidityBegin = CardUnit.ef_identification.cardIdentification.cardValidityBegin.GetDate("dd/MM/yyyy");
                                _handler.mReaderState.Info.ValidityBegin = mMiniCardInfo.ValidityBegin;
                            }
                            if (CardUnit.ef_identification.cardIdentification.cardIssueDate != null && CardUnit.ef_identification.cardIdentification.cardIssueDate.getTimeRealDate() != DateTime.MinValue)
                            {
                                mMiniCardInfo.IssueDate = CardUnit.ef_identification.cardIdentification.cardIssueDate.GetDate("dd/MM/yyyy");
                                _handler.mReaderState.Info.IssueDate = mMiniCardInfo.IssueDate;
                            }

                            foundinfo = true;
                        }
                    }

                    // Control cards: generation 2 reads 0x0520 plain; generation 1 sets only the
                    // type and goes on to finish without reading identification.
                    if (mCardType == 3)
                    {
                        if (opcode[1] == "g_ef_identification")
                        {
                            if (_Gen2Card)
                            {
                                SmartCardCommand cmdabc = _handler.BuildBaseCommand("getfile", "getcarddata");
                                cmdabc.secondreference = "ddr_tdc.ef_identification";
                                cmdabc.request = new byte[] { 0x05, 0x20 };
                                return cmdabc;
                            }
                            else
                            {
                                _handler.mReaderState.Type = FenveNor.Tacho.Commands.EquipmentType.ControlCard;
                                foundinfo = true;
                            }
                        }
                        else
                        {
                            _handler.mReaderState.Type = FenveNor.Tacho.Commands.EquipmentType.ControlCard;

                            mMiniCardInfo.Number = CardUnit.ef_identification.cardIdentification.cardNumber.ToString();
                            mMiniCardInfo.FirstName = CardUnit.ef_identification.controlCardHolderIdentification.cardHolderName.holderFirstNames.ToString();
                            mMiniCardInfo.Surname = CardUnit.ef_identification.controlCardHolderIdentification.cardHolderName.holderSurname.ToString();
                            mMiniCardInfo.Name = CardUnit.ef_identification.controlCardHolderIdentification.controlBodyName.ToString();

                            _handler.mReaderState.Info = new FenveNor.Tacho.NCommands.EquipmentInfo
                            {
                                Name = mMiniCardInfo.Surname + ", " + mMiniCardInfo.FirstName,
                                Number = mMiniCardInfo.Number
                            };

                            mMiniCardInfo.ExpiryDate = "";
                            mMiniCardInfo.ValidityBegin = "";
                            mMiniCardInfo.IssueDate = "";
                            if (CardUnit.ef_identification.cardIdentification.cardExpiryDate != null && CardUnit.ef_identification.cardIdentification.cardExpiryDate.getTimeRealDate() != DateTime.MinValue)
                            {
                                mMiniCardInfo.ExpiryDate = CardUnit.ef_identification.cardIdentification.cardExpiryDate.GetDate("dd/MM/yyyy");
                                _handler.mReaderState.Info.ExpiryDate = mMiniCardInfo.ExpiryDate;
                            }
                            if (CardUnit.ef_identification.cardIdentification.cardValidityBegin != null && CardUnit.ef_identification.cardIdentification.cardValidityBegin.getTimeRealDate() != DateTime.MinValue)
                            {
                                mMiniCardInfo.ValidityBegin = CardUnit.ef_identification.cardIdentification.cardValidityBegin.GetDate("dd/MM/yyyy");
                                _handler.mReaderState.Info.ValidityBegin = mMiniCardInfo.ValidityBegin;
                            }
                            if (CardUnit.ef_identification.cardIdentification.cardIssueDate != null && CardUnit.ef_identification.cardIdentification.cardIssueDate.getTimeRealDate() != DateTime.MinValue)
                            {
                                mMiniCardInfo.IssueDate = CardUnit.ef_identification.cardIdentification.cardIssueDate.GetDate("dd/MM/yyyy");
                                _handler.mReaderState.Info.IssueDate = mMiniCardInfo.IssueDate;
                            }

                            foundinfo = true;
                        }
                    }

                    // Company cards first look for a stored record under the card hash, built the
                    // same way as in RecoverInformations, but only when the ATR string is not
                    // blank. If TrySetCompanyCardIdent accepts the record no identification file
                    // is read; a record lacking application identification bytes gets the cached
                    // "efapp" and is saved again.
                    if (mCardType == 4)
                    {
                        if (opcode[1] == "g_ef_identification")
                        {
                            string atrstr = _handler.GetAtrString();
                            if (!string.IsNullOrWhiteSpace(atrstr))
                            {
                                _handler.comp_ident_efic_value = BytesHelpers.ToHexString(_DataCache["efic"], '\0');
                                _handler.comp_ident_eficc_value = BytesHelpers.ToHexString(_DataCache["eficc"], '\0');
                                _handler.comp_ident_value = _handler.GetSha1(_handler.comp_ident_efic_value + _handler.comp_ident_eficc_value + mCardType.ToString());
                                _handler.comp_ident_value_for = atrstr;
                                _handler.mReaderState.hash = _handler.comp_ident_value;
                                CardIdentificationData cached = Internal.CfgMan.TryGetAtrdata(_handler.comp_ident_value);
                                if (cached != null)
                                {
                                    if (_handler.TrySetCompanyCardIdent(cached))
                                    {
                                        if (!cached.ShouldSerializeef_application_identification_data() && _DataCache.ContainsKey("efapp"))
                                        {
                                            cached.ef_application_identification_data = _DataCache["efapp"];
                                            Internal.CfgMan.TrySaveAtrdata(_handler.comp_ident_value, cached);
                                        }
                                        _handler.IdentificationData = cached;

                                        _handler.mReaderState.Type = FenveNor.Tacho.Commands.EquipmentType.CompanyCard;
                                        foundinfo = true;
                                    }
                                }
                            }

                            // Without an accepted record a generation 2 card reads 0x0520 plain,
                            // while a generation 1 card takes the identification data built from
                            // the cache by GetFakeIdentData.
                            if (!foundinfo)
                            {
                                if (_Gen2Card) //well Gen2 cards always sent content in ef_identification
                                {
                                    SmartCardCommand cmdab3a = _handler.BuildBaseCommand("getfile", "getcarddata");
                                    cmdab3a.secondreference = "ddr_tdc.ef_identification";
                                    cmdab3a.request = new byte[] { 0x05, 0x20 };
                                    return cmdab3a;
                                }
                                else
                                {
                                    _handler.IdentificationData = GetFakeIdentData();
                                    _handler.mReaderState.Type = FenveNor.Tacho.Commands.EquipmentType.CompanyCard;
                                    foundinfo = true;
                                }
                            }
                        }
                        else
                        {
                            // After reading 0x0520 the company card's raw files go into a new
                            // record under the current hash; the keys indexed here were stored by
                            // earlier steps of this chain.
                            CardIdentificationData allfiles = new CardIdentificationData();
                            allfiles.hash = _handler.comp_ident_value;
                            allfiles.efic_data = _DataCache["efic"];
                            allfiles.eficc_data = _DataCache["eficc"];
                            allfiles.ef_identification_data = _DataCache["ef_identification"];
                            allfiles.type = (short)mCardType;
                            allfiles.ef_application_identification_data = _DataCache["efapp"];

                            _handler.TrySetCompanyCardIdent(allfiles, true, false, true);
                            _handler.IdentificationData = allfiles;

                            _handler.mReaderState.Type = FenveNor.Tacho.Commands.EquipmentType.CompanyCard;

                            mMiniCardInfo.Number = CardUnit.ef_identification.cardIdentification.cardNumber.ToString();
                            mMiniCardInfo.Name = CardUnit.ef_identification.companyCardHolderIdentification.companyName.ToString();

                            mMiniCardInfo.ExpiryDate = "";
                            mMiniCardInfo.ValidityBegin = "";
                            mMiniCardInfo.IssueDate = "";
                            _handler.mReaderState.Info = new FenveNor.Tacho.NCommands.EquipmentInfo
                            {
                                Name = mMiniCardInfo.Name,
                                Number = mMiniCardInfo.Number
                            };
                            if (CardUnit.ef_identification.cardIdentification.cardExpiryDate != null && CardUnit.ef_identification.cardIdentification.cardExpiryDate.getTimeRealDate() != DateTime.MinValue)
                            {
                                mMiniCardInfo.ExpiryDate = CardUnit.ef_identification.cardIdentification.cardExpiryDate.GetDate("dd/MM/yyyy");
                                _handler.mReaderState.Info.ExpiryDate = mMiniCardInfo.ExpiryDate;
                            }
                            if (CardUnit.ef_identification.cardIdentification.cardValidityBegin != null && CardUnit.ef_identification.cardIdentification.cardValidityBegin.getTimeRealDate() != DateTime.MinValue)
                            {
                                mMiniCardInfo.ValidityBegin = CardUnit.ef_identification.cardIdentification.cardValidityBegin.GetDate("dd/MM/yyyy");
                                _handler.mReaderState.Info.ValidityBegin = mMiniCardInfo.ValidityBegin;
                            }
                            if (CardUnit.ef_identification.cardIdentification.cardIssueDate != null && CardUnit.ef_identification.cardIdentification.cardIssueDate.getTimeRealDate() != DateTime.MinValue)
                            {
                                mMiniCardInfo.IssueDate = CardUnit.ef_identification.cardIdentification.cardIssueDate.GetDate("dd/MM/yyyy");
                                _handler.mReaderState.Info.IssueDate = mMiniCardInfo.IssueDate;
                            }

                            foundinfo = true;
                        }
                    }

                    // The ending is chosen by CurCType from the parsed application identification,
                    // while the identification steps above went by mCardType from the first byte
                    // of 0x0501. Control cards, and company cards after HandleCompanyCardIdentify,
                    // are finalized and disconnected; driver and workshop cards continue with
                    // their files when the reader is configured and ready, otherwise they are
                    // finalized too.
                    if (foundinfo)
                    {
                        try
                        {
                            // An exception from reading CardType or from the event is discarded;
                            // CurCType then keeps its earlier value, and that value decides the
                            // branch below.
                            CurCType = CardUnit.ef_application_identification.CardType;
                            _handler.TriggerCardStateEvent(true);
                        }
                        catch (Exception) { }
                        if (CurCType == nav.DDD.DDDClass.CardEquipmentType.ControlCard)
                        {
                            _handler.FinalizeTachoCard();
                            return _handler.BuildBaseCommand("disconnect", "disconnect"); //at the end lets free the card able to send next commandbatch
                        }
                        else if (CurCType == nav.DDD.DDDClass.CardEquipmentType.CompanyCard)
                        {
                            _handler.HandleCompanyCardIdentify();
                            _handler.FinalizeTachoCard();
                            return _handler.BuildBaseCommand("disconnect", "disconnect"); //at the end lets free the card able to send next commandbatch
                        }
                        // The two chains differ only at the start: workshop cards read 0x0509,
                        // 0x050A and 0x0507, driver cards read 0x0521. Both then read 0x0502,
                        // 0x0503, 0x0504, 0x0505, 0x0506, 0x0508 and 0x0522 in that order before
                        // "filegenerate".
                        if (CurCType == nav.DDD.DDDClass.CardEquipmentType.WorkshopCard)
                        {
                            if (_handler.ReaderConfigured && _handler.ReadyForCommands)
                                opcode[1] = "g_ef_card_download";
                            else
                            {
                                _handler.FinalizeTachoCard();
                                return _handler.BuildBaseCommand("disconnect", "disconnect"); //at the end lets free the card able to send next commandbatch
                            }
                        }
                        else if (CurCType == nav.DDD.DDDClass.CardEquipmentType.DriverCard)
                        {
                            if (_handler.ReaderConfigured && _handler.ReadyForCommands)
                                opcode[1] = "g_ef_driving_licence_info";
                            else
                            {
                                _handler.FinalizeTachoCard();
                                return _handler.BuildBaseCommand("disconnect", "disconnect"); //at the end lets free the card able to send next commandbatch
                            }
                        }
                        else
                        {
                            _handler.FinalizeTachoCard();
                            return _handler.BuildBaseCommand("disconnect", "disconnect"); //at the end lets free the card able to send next commandbatch
                        }
                    }
                }

                //Files depending on CurCType 
                if (opcode[1] == "g_ef_card_download" || opcode[1] == "ef_card_download")
                {
                    if (opcode[1] == "g_ef_card_download")
                    {
                        SmartCardCommand cmdabd = _handler.BuildBaseCommand("getsignedfile", "getcarddata");
                        cmdabd.secondreference = "ddr_tdc.ef_card_download";
                        cmdabd.request = new byte[] { 0x05, 0x09 };
                        cmdabd.extra_request_data = new byte[] { 0x00, _CardSigSize };
                        return cmdabd;
                    }
                    else
                    {
                        // The first workshop data file; its raw set keeps the signature when the
                        // answer carried one, and it is parsed with the card type.
                        mFileData.ef_card_download = new TachoCardHelpers.CardFileDataSet(command.response, (command.ShouldSerializeresponse_signature() ? command.response_signature : null));
                        CardUnit.ef_card_download = new EF_Card_Download(command.response, (int)CardUnit.ef_application_identification.cardType);
                    }
                    opcode[1] = "g_ef_calibration";
                }
                if (opcode[1] == "g_ef_calibration" || opcode[1] == "ef_calibration")
                {
                    if (opcode[1] == "g_ef_calibration")
                    {
                        SmartCardCommand cmdabe = _handler.BuildBaseCommand("getsignedfile", "getcarddata");
                        cmdabe.secondreference = "ddr_tdc.ef_calibration";
                        cmdabe.request = new byte[] { 0x05, 0x0A };
                        cmdabe.extra_request_data = new byte[] { 0x00, _CardSigSize };
                        return cmdabe;
                    }
                    else
                    {
                        mFileData.ef_calibration = new TachoCardHelpers.CardFileDataSet(command.response, (command.ShouldSerializeresponse_signature() ? command.response_signature : null));
                        // Calibration records are parsed with the record count and the generation
                        // from the application identification.
                        CardUnit.ef_calibration = new EF_Calibration(command.response, CardUnit.ef_application_identification.noOfCalibrationRecords, CardUnit.ef_application_identification.cardGeneration);
                    }
                    opcode[1] = "g_ef_current_usage";
                }
                if (opcode[1] == "g_ef_current_usage" || opcode[1] == "ef_current_usage")
                {
                    if (opcode[1] == "g_ef_current_usage")
                    {
                        SmartCardCommand cmdabf = _handler.BuildBaseCommand("getsignedfile", "getcarddata");
                        cmdabf.secondreference = "ddr_tdc.ef_current_usage";
                        cmdabf.request = new byte[] { 0x05, 0x07 };
                        cmdabf.extra_request_data = new byte[] { 0x00, _CardSigSize };
                        return cmdabf;
                    }
                    else
                    {
                        mFileData.ef_current_usage = new TachoCardHelpers.CardFileDataSet(command.response, (command.ShouldSerializeresponse_signature() ? command.response_signature : null));
                        CardUnit.ef_current_usage = new EF_Current_Usage(command.response);
                    }
                    // Current usage leads straight to the events read, skipping the driving
                    // licence block below, which only the driver chain enters.
                    opcode[1] = "g_ef_events_data";
                }
                // Driver-only step, reached from the identification stage or from
                // RecoverInformations, which sends the same 0x0521 read.
                if (opcode[1] == "g_ef_driving_licence_info" || opcode[1] == "ef_driving_licence_info")
                {
                    if (opcode[1] == "g_ef_driving_licence_info")
                    {
                        SmartCardCommand cmdagh = _handler.BuildBaseCommand("getsignedfile", "getcarddata");
                        cmdagh.secondreference = "ddr_tdc.ef_driving_licence_info";
                        cmdagh.request = new byte[] { 0x05, 0x21 };
                        cmdagh.extra_request_data = new byte[] { 0x00, _CardSigSize };
                        return cmdagh;
                    }
                    else
                    {
                        mFileData.ef_driving_licence_info = new TachoCardHelpers.CardFileDataSet(command.response, (command.ShouldSerializeresponse_signature() ? command.response_signature : null));
                        CardUnit.ef_driving_licence_info = new EF_Driving_Licence_Info(command.response);
                    }
                    opcode[1] = "g_ef_events_data";
                }
                if (opcode[1] == "g_ef_events_data" || opcode[1] == "ef_events_data")
                {
                    if (opcode[1] == "g_ef_events_data")
                    {
                        SmartCardCommand cmdagj = _handler.BuildBaseCommand("getsignedfile", "getcarddata");
                        cmdagj.secondreference = "ddr_tdc.ef_events_data";
                        cmdagj.request = new byte[] { 0x05, 0x02 };
                        cmdagj.extra_request_data = new byte[] { 0x00, _CardSigSize };
                        return cmdagj;
                    }
                    else
                    {
                        mFileData.ef_events_data = new TachoCardHelpers.CardFileDataSet(command.response, (command.ShouldSerializeresponse_signature() ? command.response_signature : null));
                        // Events are parsed with the per-type record count from the application
                        // identification; faults below work the same way with their own count.
                        CardUnit.ef_events_data = new EF_Events_Data(command.response, CardUnit.ef_application_identification.noOfEventsPerType, false);
                    }
                    opcode[1] = "g_ef_faults_data";
                }
                if (opcode[1] == "g_ef_faults_data" || opcode[1] == "ef_faults_data")
                {
                    if (opcode[1] == "g_ef_faults_data")
                    {
                        SmartCardCommand cmdagk = _handler.BuildBaseCommand("getsignedfile", "getcarddata");
                        cmdagk.secondreference = "ddr_tdc.ef_faults_data";
                        cmdagk.request = new byte[] { 0x05, 0x03 };
                        cmdagk.extra_request_data = new byte[] { 0x00, _CardSigSize };
                        return cmdagk;
                    }
                    else
                    {
                        mFileData.ef_faults_data = new TachoCardHelpers.CardFileDataSet(command.response, (command.ShouldSerializeresponse_signature() ? command.response_signature : null));
                        CardUnit.ef_faults_data = new EF_Faults_Data(command.response, CardUnit.ef_application_identification.noOfFaultsPerType);
                    }
                    opcode[1] = "g_ef_driver_activity_data";
                }
                if (opcode[1] == "g_ef_driver_activity_data" || opcode[1] == "ef_driver_activity_data")
                {
                    if (opcode[1] == "g_ef_driver_activity_data")
                    {
                        SmartCardCommand cmdagl = _handler.BuildBaseCommand("getsignedfile", "getcarddata");
                        cmdagl.secondreference = "ddr_tdc.ef_driver_activity_data";
                        cmdagl.request = new byte[] { 0x05, 0x04 };
                        cmdagl.extra_request_data = new byte[] { 0x00, _CardSigSize };
                        return cmdagl;
                    }
                    else
                    {
                        mFileData.ef_driver_activity_data = new TachoCardHelpers.CardFileDataSet(command.response, (command.ShouldSerializeresponse_signature() ? command.response_signature : null));
                        // Activity data is parsed with the activity structure length from the
                        // application identification.
                        CardUnit.ef_driver_activity_data = new EF_Driver_Activity_Data(command.response, CardUnit.ef_application_identification.activityStructureLength);
                    }
                    opcode[1] = "g_ef_vehicles_used";
                }
                if (opcode[1] == "g_ef_vehicles_used" || opcode[1] == "ef_vehicles_used")
                {
                    if (opcode[1] == "g_ef_vehicles_used")
                    {
                        SmartCardCommand cmdagm = _handler.BuildBaseCommand("getsignedfile", "getcarddata");
                        cmdagm.secondreference = "ddr_tdc.ef_vehicles_used";
                        cmdagm.request = new byte[] { 0x05, 0x05 };
                        cmdagm.extra_request_data = new byte[] { 0x00, _CardSigSize };
                        return cmdagm;
                    }
                    else
                    {
                        mFileData.ef_vehicles_used = new TachoCardHelpers.CardFileDataSet(command.response, (command.ShouldSerializeresponse_signature() ? command.response_signature : null));
                        // Vehicle and place records are parsed with their record counts and the
                        // card generation from the application identification.
                        CardUnit.ef_vehicles_used = new EF_Vehicles_Used(command.response, CardUnit.ef_application_identification.noOfCardVehicleRecords, CardUnit.ef_application_identification.cardGeneration);
                    }
                    opcode[1] = "g_ef_places";
                }
                if (opcode[1] == "g_ef_places" || opcode[1] == "ef_places")
                {
                    if (opcode[1] == "g_ef_places")
                    {
                        SmartCardCommand cmdagn = _handler.BuildBaseCommand("getsignedfile", "getcarddata");
                        cmdagn.secondreference = "ddr_tdc.ef_places";
                        cmdagn.request = new byte[] { 0x05, 0x06 };
                        cmdagn.extra_request_data = new byte[] { 0x00, _CardSigSize };
                        return cmdagn;
                    }
                    else
                    {
                        mFileData.ef_places = new TachoCardHelpers.CardFileDataSet(command.response, (command.ShouldSerializeresponse_signature() ? command.response_signature : null));
                        CardUnit.ef_places = new EF_Places(command.response, CardUnit.ef_application_identification.noOfCardPlaceRecords, CardUnit.ef_application_identification.cardGeneration);
                    }
                    opcode[1] = "g_ef_control_activity_data";
                }
                if (opcode[1] == "g_ef_control_activity_data" || opcode[1] == "ef_control_activity_data")
                {
                    if (opcode[1] == "g_ef_control_activity_data")
                    {
                        SmartCardCommand cmdago = _handler.BuildBaseCommand("getsignedfile", "getcarddata");
                        cmdago.secondreference = "ddr_tdc.ef_control_activity_data";
                        cmdago.request = new byte[] { 0x05, 0x08 };
                        cmdago.extra_request_data = new byte[] { 0x00, _CardSigSize };
                        return cmdago;
                    }
                    else
                    {
                        mFileData.ef_control_activity_data = new TachoCardHelpers.CardFileDataSet(command.response, (command.ShouldSerializeresponse_signature() ? command.response_signature : null));
                        CardUnit.ef_control_activity_data = new EF_Control_Activity_Data(command.response);
                    }
                    opcode[1] = "g_ef_specific_conditions";
                }
                if (opcode[1] == "g_ef_specific_conditions" || opcode[1] == "ef_specific_conditions")
                {
                    if (opcode[1] == "g_ef_specific_conditions")
                    {
                        SmartCardCommand cmdagp = _handler.BuildBaseCommand("getsignedfile", "getcarddata");
                        cmdagp.secondreference = "ddr_tdc.ef_specific_conditions";
                        cmdagp.request = new byte[] { 0x05, 0x22 };
                        cmdagp.extra_request_data = new byte[] { 0x00, _CardSigSize };
                        return cmdagp;
                    }
                    else
                    {
                        mFileData.ef_specific_conditions = new TachoCardHelpers.CardFileDataSet(command.response, (command.ShouldSerializeresponse_signature() ? command.response_signature : null));
                        // Specific conditions take the card type, their record count and the
                        // generation; the chain then moves to building the file in this same call.
                        CardUnit.ef_specific_conditions = new EF_Specific_Conditions(command.response, (int)CardUnit.ef_application_identification.cardType, CardUnit.ef_application_identification.noOfSpecificConditionRecords, CardUnit.ef_application_identification.cardGeneration);
                    }
                    opcode[1] = "filegenerate";
                }


                if (opcode[1] == "filegenerate")
                {
                    // Driver card: CheckDriverFile is asked first for the card generation, then
                    // the stream is built and parsed by DDDParser. Only a parse that succeeds and
                    // reports no invalid data is uploaded; if the upload hook accepts it, the
                    // readout time is written back to 0x050E with updatebinary. A failed check,
                    // parse or validation finalizes the card instead.
                    if (mCardType == (short)DDDClass.CardEquipmentType.DriverCard)
                    {
                        if (mFileData.CheckDriverFile(CardUnit.ef_application_identification.cardGeneration))
                        {

                            MemoryStream FS = new MemoryStream();
                            _BuildDriverMemoryStream(FS);
                            byte[] file_data = FS.ToArray();
                            // ToArray is taken before Close; the file bytes below come from that
                            // array, not from the stream.
                            FS.Close();

                            // The same local time drives the file name, the metadata readout time
                            // and the written timestamp, so all three match; Date2Timestamp
                            // converts it to UTC seconds.
                            DateTime dto = DateTime.Now;
                            // This is a whole number of seconds from 1970-01-01 UTC to now. It is
                            // later written to the card big-endian, for example 1577836800
                            // becomes 5E 0B E1 00.
                            int si = Convert.ToInt32(Date2Timestamp(dto));

                            string fname = this.build_DriverCardFilename(this.mMiniCardInfo.FirstName, this.mMiniCardInfo.Surname, this.mMiniCardInfo.Number, dto);

                            DDDParser parser = new nav.DDD.Parser.DDDParser();
                            bool success = false;
                            try
                            {
                                // A parse that throws leaves success false, so the card is
                                // finalized without upload; the exception message is kept in a
                                // local and not passed on.
                                parser.ParseFile(file_data, fname, false, false, true);
                                success = true;
                            }
                            catch (Exception ex)
                            {
                                string msg = ex.Message;
                            }

                            if (success)
                            {
                                if (parser.vehicleUnitClass != null || parser.cardUnitClass != null)
                                {

                                    if (!parser.cardUnitClass.InvalidDataFound)
                                    {

                                        // Upload metadata: the reader state's type name, the
                                        // generated name, the card number as ident, creation time
                                        // now in UTC, the readout instant in UTC, source
                                        // "DirectRead" and no CRC.
                                        DownloadDataFileInfo dfi = new DownloadDataFileInfo
                                        {
                                            filetype = this._handler.mReaderState.Type.ToString(),
                                            filename = fname,
                                            ident = this._handler.mReaderState.Info.Number,
                                            createt = DateTime.UtcNow,
                                            src = "DirectRead",
                                            readouttime = dto.ToUniversalTime(),
                                            crc = null
                                        };

                                        bool handled_up = true;
                                        if (!_handler.TriggerOnFileUpload(dfi, file_data))
                                        {
                                            handled_up = false; //we should retry -- but atm we do not
                                        }
                                        if (handled_up)
                                        {
                                            // The write's answer comes back as "ddr_tdc.finalize"
                                            // and reaches the finalize block, which finalizes the
                                            // card. The extra data is two zero bytes followed by
                                            // the four timestamp bytes, most significant first.
                                            SmartCardCommand cmd_t = _handler.BuildBaseCommand("updatebinary", "getcarddata");
                                            cmd_t.secondreference = "ddr_tdc.finalize";
                                            cmd_t.request = new byte[] { 0x05, 0x0E };
                                            byte[] bts = setbytes_4(si, true);
                                            cmd_t.extra_request_data = new byte[] { 0x00, 0x00, bts[0], bts[1], bts[2], bts[3] };
                                            return cmd_t;
                                        }
                                    }
                                    else
                                    {
                                        _handler.FinalizeTachoCard();
                                    }
                                }
                                else
                                {
                                    _handler.FinalizeTachoCard();
                                }
                            } else {
                                _handler.FinalizeTachoCard();
                            }

                        }
                        else
                        {
                            _handler.FinalizeTachoCard();
                        }
                    }
                    // Workshop card: the same check, parse, validate and upload steps with
                    // CheckWorkshopFile. The name comes from the card name builder with the
                    // holder's names, and after an accepted upload four zero bytes are written to
                    // 0x0509.
                    if (mCardType == (short)DDDClass.CardEquipmentType.WorkshopCard)
                    {
                        if (mFileData.CheckWorkshopFile(CardUnit.ef_application_identification.cardGeneration))
                        {
                            
                            MemoryStream FS = new MemoryStream();
                            _BuildWorkshopMemoryStream(FS);
                            byte[] file_data = FS.ToArray();
                            FS.Close();

                            DateTime dto = DateTime.Now;

                            string fname = this.build_DriverCardFilename(this.mMiniCardInfo.FirstName, this.mMiniCardInfo.Surname, this.mMiniCardInfo.Number, dto);

                            DDDParser parser = new nav.DDD.Parser.DDDParser();
                            bool success = false;
                            try
                            {
                                parser.ParseFile(file_data, fname, false, false, true);
                                success = true;
                            }
                            catch (Exception ex)
                            {
                                var msg = ex.Message;
                            }

                            if (success)
                            {
                                if (parser.vehicleUnitClass != null || parser.cardUnitClass != null)
                                {

                                    if (!parser.cardUnitClass.InvalidDataFound)
                                    {

                                        DownloadDataFileInfo dfi = new DownloadDataFileInfo
                                        {
                                            filetype = this._handler.mReaderState.Type.ToString(),
                                            filename = fname,
                                            ident = this._handler.mReaderState.Info.Number,
                                            createt = DateTime.UtcNow,
                                            src = "DirectRead",
                                            readouttime = dto.ToUniversalTime(),
                                            crc = null
                                        };

                                        bool handled_up = true;
                                        if (!_handler.TriggerOnFileUpload(dfi, file_data))
                                        {
                                            handled_up = false; //we should retry -- but atm we do not
                                        }
                                        if (handled_up)
                                        {
                                            SmartCardCommand cmd_t = _handler.BuildBaseCommand("updatebinary", "getcarddata");
                                            cmd_t.secondreference = "ddr_tdc.finalize";
                                            cmd_t.request = new byte[] { 0x05, 0x09 };
                                            cmd_t.extra_request_data = new byte[] { 0x00, 0x00, 0x00, 0x00 };
                                            return cmd_t;
                                        }
                                    }
                                    else
                                    {
                                        _handler.FinalizeTachoCard();
                                    }
                                }
                                else
                                {
                                    _handler.FinalizeTachoCard();
                                }
                            }
                            else
                            {
                                _handler.FinalizeTachoCard();
                            }

                        }
                        else
                        {
                            _handler.FinalizeTachoCard();
                        }
                    }
                }
                // Answer to the updatebinary write; the chain ends here and the method returns
                // null.
                if (opcode[1] == "finalize")
                {
                    _handler.FinalizeTachoCard();
                }
            }

            // Null tells the manager there is no further command to send.
            return null;
        }

        /// <summary>
        /// Returns the four bytes of an int, reversed when reverstosend is set. On a little-endian
        /// machine BitConverter gives the least significant byte first, so 0x01020304 gives 04 03
        /// 02 01 and reversed 01 02 03 04, the big-endian order written to the card.
        /// </summary>
        private byte[] setbytes_4(int input, bool reverstosend)
        {
            byte[] si1 = BitConverter.GetBytes(input);
            if (reverstosend)
                Array.Reverse(si1);
            return si1;
        }

        /// <summary>
        /// Seconds since 1970-01-01 UTC, as tachograph times are counted; a local time is
        /// converted first. Convert.ToInt32 throws once the count passes Int32.MaxValue.
        /// </summary>
        private int Date2Timestamp(DateTime date2)
        {
            // Only the ticks of the origin are used, so the result is the ticks of the UTC time
            // minus those of 1970-01-01 midnight. One day after the origin gives 86400.
            // Convert.ToInt32 rounds fractional seconds to the nearest whole number, with halves
            // to even: 10.5 gives 10 and 11.5 gives 12.
            DateTime origin = new DateTime(1970, 1, 1);
            TimeSpan diff = new TimeSpan(date2.ToUniversalTime().Ticks - origin.Ticks);
            return Convert.ToInt32(diff.TotalSeconds);
        }

        private void _BuildWorkshopMemoryStream(MemoryStream FS)
        {

            // Each data set gets its file id through BuildFile before anything is written; the
            // WriteTo order below alone fixes the stream layout.
            mFileData.ef_icc.BuildFile("0002");
            mFileData.ef_ic.BuildFile("0005");
            mFileData.ef_application_identification.BuildFile("0501");
            // The second generation has the certificates C100, C101, C108 and C109.
            bool gen2 = CardUnit.ef_application_identification.cardGeneration == 2;
            // Certificates and ids are paired by index: generation 2 gives C100 to the MA
            // certificate, C101 to the sign certificate, C108 to the CA and C109 to the link
            // certificate; generation 1 gives C100 to the card certificate and C108 to the CA
            // certificate. Any generation other than 2 takes the generation 1 pair.
            var certificates = gen2
                ? new[] { mFileData.ef_cardma_certificate, mFileData.ef_cardsign_certificate, mFileData.ef_ca_certificate, mFileData.ef_link_certificate }
                : new[] { mFileData.ef_card_certificate, mFileData.ef_ca_certificate };
            var certificateIds = gen2 ? new[] { "C100", "C101", "C108", "C109" } : new[] { "C100", "C108" };
            for (int i = 0; i < certificates.Length; i++) certificates[i].BuildFile(certificateIds[i]);
            mFileData.ef_identification.BuildFile("0520");
            mFileData.ef_card_download.BuildFile("0509");
            mFileData.ef_calibration.BuildFile("050A");
            mFileData.ef_events_data.BuildFile("0502");
            mFileData.ef_faults_data.BuildFile("0503");
            mFileData.ef_driver_activity_data.BuildFile("0504");
            mFileData.ef_vehicles_used.BuildFile("0505");
            mFileData.ef_places.BuildFile("0506");
            mFileData.ef_current_usage.BuildFile("0507");
            mFileData.ef_control_activity_data.BuildFile("0508");
            mFileData.ef_specific_conditions.BuildFile("0522");

            // Workshop layout: IC files, application identification, identification, card
            // download, calibration, then the data files shared with driver cards and current
            // usage before control activity.
            mFileData.ef_icc.WriteTo(FS);
            mFileData.ef_ic.WriteTo(FS);
            mFileData.ef_application_identification.WriteTo(FS);
            mFileData.ef_identification.WriteTo(FS);
            mFileData.ef_card_download.WriteTo(FS); 
            mFileData.ef_calibration.WriteTo(FS);
            mFileData.ef_events_data.WriteTo(FS);
            mFileData.ef_faults_data.WriteTo(FS);
            mFileData.ef_driver_activity_data.WriteTo(FS);
            mFileData.ef_vehicles_used.WriteTo(FS);
            mFileData.ef_places.WriteTo(FS);
            mFileData.ef_current_usage.WriteTo(FS);
            mFileData.ef_control_activity_data.WriteTo(FS);
            mFileData.ef_specific_conditions.WriteTo(FS);

            // For workshop cards the certificates come after all data files, in array order, so
            // generation 2 writes C100, C101, C108, C109.
            foreach (var certificate in certificates) certificate.WriteTo(FS);

        }

        /// <summary>
        /// Driver layout: IC files, certificates, application identification, identification,
        /// driving licence, then the data files. The generation 1 layout is used when
        /// cardGeneration is 1 and the second one for any other value; the caller runs
        /// CheckDriverFile on the data sets first.
        /// </summary>
        private void _BuildDriverMemoryStream(MemoryStream FS)
        {
            if (CardUnit.ef_application_identification.cardGeneration == 1) //Create Generation 1 file structure
            {
                mFileData.ef_icc.BuildFile("0002");
                mFileData.ef_ic.BuildFile("0005");
                mFileData.ef_card_certificate.BuildFile("C100");
                mFileData.ef_ca_certificate.BuildFile("C108");
                mFileData.ef_application_identification.BuildFile("0501");
                mFileData.ef_identification.BuildFile("0520");
                mFileData.ef_driving_licence_info.BuildFile("0521");
                mFileData.ef_events_data.BuildFile("0502");
                mFileData.ef_faults_data.BuildFile("0503");
                mFileData.ef_driver_activity_data.BuildFile("0504");
                mFileData.ef_vehicles_used.BuildFile("0505");
                mFileData.ef_places.BuildFile("0506");
                mFileData.ef_specific_conditions.BuildFile("0522");
                mFileData.ef_control_activity_data.BuildFile("0508");

                // In both driver layouts control activity (0508) is written before specific
                // conditions (0522), though BuildFile names them in the other order.
                mFileData.ef_icc.WriteTo(FS);
                mFileData.ef_ic.WriteTo(FS);
                mFileData.ef_card_certificate.WriteTo(FS);
                mFileData.ef_ca_certificate.WriteTo(FS);
                mFileData.ef_application_identification.WriteTo(FS);
                mFileData.ef_identification.WriteTo(FS);
                mFileData.ef_driving_licence_info.WriteTo(FS);
                mFileData.ef_events_data.WriteTo(FS);
                mFileData.ef_faults_data.WriteTo(FS);
                mFileData.ef_driver_activity_data.WriteTo(FS);
                mFileData.ef_vehicles_used.WriteTo(FS);
                mFileData.ef_places.WriteTo(FS);
                mFileData.ef_control_activity_data.WriteTo(FS);
                mFileData.ef_specific_conditions.WriteTo(FS);
            }
            else
            { //Create Generation 2 file structure
                // Generation 2 has four certificates, written right after the IC files in the
                // order C100, C101, C108, C109.
                mFileData.ef_icc.BuildFile("0002");
                mFileData.ef_ic.BuildFile("0005");
                mFileData.ef_cardma_certificate.BuildFile("C100");
                mFileData.ef_cardsign_certificate.BuildFile("C101");
                mFileData.ef_ca_certificate.BuildFile("C108");
                mFileData.ef_link_certificate.BuildFile("C109");
                mFileData.ef_application_identification.BuildFile("0501");
                mFileData.ef_identification.BuildFile("0520");
                mFileData.ef_driving_licence_info.BuildFile("0521");
                mFileData.ef_events_data.BuildFile("0502");
                mFileData.ef_faults_data.BuildFile("0503");
                mFileData.ef_driver_activity_data.BuildFile("0504");
                mFileData.ef_vehicles_used.BuildFile("0505");
                mFileData.ef_places.BuildFile("0506");
                mFileData.ef_control_activity_data.BuildFile("0508");
                mFileData.ef_specific_conditions.BuildFile("0522");

                mFileData.ef_icc.WriteTo(FS);
                mFileData.ef_ic.WriteTo(FS);
                mFileData.ef_cardma_certificate.WriteTo(FS);
                mFileData.ef_cardsign_certificate.WriteTo(FS);
                mFileData.ef_ca_certificate.WriteTo(FS);
                mFileData.ef_link_certificate.WriteTo(FS);
                mFileData.ef_application_identification.WriteTo(FS);
                mFileData.ef_identification.WriteTo(FS);
                mFileData.ef_driving_licence_info.WriteTo(FS);
                mFileData.ef_events_data.WriteTo(FS);
                mFileData.ef_faults_data.WriteTo(FS);
                mFileData.ef_driver_activity_data.WriteTo(FS);
                mFileData.ef_vehicles_used.WriteTo(FS);
                mFileData.ef_places.WriteTo(FS);
                mFileData.ef_control_activity_data.WriteTo(FS);
                mFileData.ef_specific_conditions.WriteTo(FS);
            }
        }

        #endregion after_health_status_check smartcard commands
    }
}
