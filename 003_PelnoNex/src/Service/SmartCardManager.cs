/*
 * Tracks one card reader slot, named by a reader index, and turns the reader's raw state updates
 * into card insert, remove and state events that it forwards to the InstanzManager. The slot is
 * linked to a profile and an endpoint. A profile is either set directly or found from a company
 * card hash. Commands are ready only when both the profile and the endpoint are set, and full
 * state tracking also needs the reader to be configured. When a card is inserted, the downloader
 * and the G1 identifier are reset and a first command is queued. Its response comes back through
 * OnInSmartCardCommand, which starts the file read or routes it onward. The reader state row and
 * the downloader's mini card info are shared by every event sent out.
 */
using System;
using System.Linq;
using System.Text;
using Newtonsoft.Json;
using System.Security.Cryptography;

using FenveNor.Tacho.Commands;
using FenveNor.Tacho.NCommands;
using static PelnoNex.Service.Internal;
using nav.DDD.CardUnit;
using nav.DDD.DDDClass;

using mivevio.reader.api.Model;
using ClientReader = FenveNor.Tacho.NCommands.ClientReader;
using ReaderState = mivevio.reader.api.Model.ReaderState;
using ReaderStateRow = FenveNor.Tacho.NCommands.ReaderStateRow;
using SmartCardCommand = mivevio.reader.api.Model.SmartCardCommand;
using EquipmentInfo = FenveNor.Tacho.NCommands.EquipmentInfo;

namespace PelnoNex.Service
{
    internal class SmartCardManager
    {
        /// <summary>
        /// Last raw state received from the reader API. Each update is compared with it to detect
        /// transitions, then it is replaced by the new object.
        /// </summary>
        public ReaderState ReaderState { get; private set; }
        public string LinkedProfil { get; private set; }
        public string LinkedEndpoint { get; private set; }
        public bool ReadyForCommands { get; private set; }
        /// <summary>
        /// True when the profile came from a card hash lookup rather than from SetProfile called
        /// directly; dynamic links are dropped on card removal.
        /// </summary>
        public bool DynamicLinked { get; private set; }
        /// <summary>
        /// Set by SetProfile only for a non-blank profile given directly. While it is true, the
        /// hash-based linking methods do nothing.
        /// </summary>
        public bool HardLinkedProfile { get; private set; }
        private SmartCardDownloader _smcdownloader;
        private InstanzManager _handler;
        private nav.DDD.CardReaderExt.G1CardIdent g1CardIdent;
        /// <summary>
        /// Passed by ref to the G1 identifier, so its value carries over from one inspected frame
        /// to the next.
        /// </summary>
        private bool _BeginCardSpy;
        /// <summary>
        /// Set once an insertion has been handled. OnCardRemoved runs its full state clear and
        /// removal event only when this is set or no first state has been produced.
        /// </summary>
        private bool CARDBEFORINSERTED;

        /// <summary>
        /// Marks that the unconfigured any-reader path has seen a first state; before that, any
        /// state counts as a change.
        /// </summary>
        private bool _firstfreestateproduced;
        /// <summary>
        /// Set after the first configured update. Each unconfigured update clears it again, so the
        /// next configured update is treated as the first and reports state.
        /// </summary>
        private bool _firststateproduced;

        /// <summary>
        /// Taken from the reader's "identifycards" feature; it selects an identification command
        /// instead of a plain connect on insertion.
        /// </summary>
        private bool _readerautoidentifycards = false;

        private string reader_index = "";

        /// <summary>
        /// Starts with no identification data and reads the reader's current state from
        /// ReaderFinder, so the first update has something to compare against.
        /// </summary>
        internal SmartCardManager(string reader_index, InstanzManager handler)
        {
            this.reader_index = reader_index;
            _handler = handler;
            _smcdownloader = new SmartCardDownloader(this);
            g1CardIdent = new nav.DDD.CardReaderExt.G1CardIdent();
            IdentificationData = null;

            ReaderState = Service.Internal.ReaderFinder.GetCurrentReaderState(reader_index);
        }

        /// <summary>
        /// Parses the given EF identification bytes and copies the card number, the company name
        /// and the dates into the mini card info and the reported reader info, unless onlysavedata
        /// is set. Dates stay empty when they are null or MinValue and are otherwise formatted as
        /// dd/MM/yyyy. Any exception is logged and gives false.
        /// </summary>
        internal bool TrySetCompanyCardIdent(CardIdentificationData ident_value, bool save = false, bool fireaftersave = true, bool onlysavedata = false)
        {
            try
            {
                EF_Identification newefi = new EF_Identification(ident_value.ef_identification_data, ident_value.type);

                string cur_atr_hash = GetAtrString();

                // The data is persisted only when the stored identity belongs to the card now in
                // the reader. That means comp_ident_value_for equals the current ATR hex and
                // comp_ident_value is not blank.
                if (!string.IsNullOrWhiteSpace(cur_atr_hash) && comp_ident_value_for == cur_atr_hash &&
                     !string.IsNullOrWhiteSpace(comp_ident_value))
                {
                    if (save)
                    {
                        CfgMan.TrySaveAtrdata(ident_value.hash, ident_value);
                    }
                }
                if (!onlysavedata)
                {
                    _smcdownloader.mMiniCardInfo.Number = newefi.cardIdentification.cardNumber.ToString();
                    _smcdownloader.mMiniCardInfo.Name = newefi.companyCardHolderIdentification.companyName.ToString();
                    // The dates are cleared first so that a date missing on this card does not
                    // keep the previous card's value.
                    _smcdownloader.mMiniCardInfo.ExpiryDate = "";
                    _smcdownloader.mMiniCardInfo.ValidityBegin = "";
                    _smcdownloader.mMiniCardInfo.IssueDate = "";

                    // A fresh info object replaces the old one, so the date fields of the previous
                    // card are dropped.
                    mReaderState.Info = new EquipmentInfo() { Name = _smcdownloader.mMiniCardInfo.Name, Number = _smcdownloader.mMiniCardInfo.Number };

                    if (newefi.cardIdentification.cardExpiryDate != null && newefi.cardIdentification.cardExpiryDate.getTimeRealDate() != DateTime.MinValue)
                    {
                        _smcdownloader.mMiniCardInfo.ExpiryDate = newefi.cardIdentification.cardExpiryDate.GetDate("dd/MM/yyyy");
                        mReaderState.Info.ExpiryDate = _smcdownloader.mMiniCardInfo.ExpiryDate;
                    }
                    if (newefi.cardIdentification.cardValidityBegin != null && newefi.cardIdentification.cardValidityBegin.getTimeRealDate() != DateTime.MinValue)
                    {
                        _smcdownloader.mMiniCardInfo.ValidityBegin = newefi.cardIdentification.cardValidityBegin.GetDate("dd/MM/yyyy");
                        mReaderState.Info.ValidityBegin = _smcdownloader.mMiniCardInfo.ValidityBegin;
                    }
                    if (newefi.cardIdentification.cardIssueDate != null && newefi.cardIdentification.cardIssueDate.getTimeRealDate() != DateTime.MinValue)
                    {
                        _smcdownloader.mMiniCardInfo.IssueDate = newefi.cardIdentification.cardIssueDate.GetDate("dd/MM/yyyy");
                        mReaderState.Info.IssueDate = _smcdownloader.mMiniCardInfo.IssueDate;
                    }

                    _smcdownloader.CardUnit.ef_identification = newefi;
                }
                // With fireaftersave false, linking and state reporting are left to the caller.
                if (save)
                {
                    if (fireaftersave)
                    {
                        HandleCompanyCardIdentify();
                        OnReaderState();
                    }
                }
                return true;
            }
            catch (Exception ex)
            {
                Internal.LogErrorMessage("ERR", ex, true);
                return false;
            }
        }

        /// <summary>
        /// Drops only a dynamic link to that exact profile. SetProfile("", true) keeps
        /// HardLinkedProfile false and, with the profile empty, turns ReadyForCommands off.
        /// </summary>
        internal void UnlinkDynamicProfileFromInstance(string posible_profile)
        {
            if (DynamicLinked && LinkedProfil == posible_profile)
            {
                _handler.UnlinkDynamicReader(LinkedProfil, reader_index);
                SetProfile("", true);
                DynamicLinked = false;
                OnReaderState();
            }
        }

        /// <summary>
        /// Needs any-reader mode, no hard link and a known card hash. The stored profile is
        /// refreshed from the mini card info only when a card number is known, and state is
        /// reported only if the linked profile changes.
        /// </summary>
        internal void SetDynamicProfileFromInstance(string posible_profile, bool NeedUpdateInformations)
        {
            if (CfgMan.CheckUseAnyReader() && !HardLinkedProfile && !string.IsNullOrWhiteSpace(comp_ident_value))
            {
                if (NeedUpdateInformations && _smcdownloader != null && _smcdownloader.mMiniCardInfo != null && !string.IsNullOrWhiteSpace(_smcdownloader.mMiniCardInfo.Number))
                {
                    CfgMan.UpdateCardProfileInformations(posible_profile, 
                        _smcdownloader.mMiniCardInfo.Name, 
                        _smcdownloader.mMiniCardInfo.Number,
                        _smcdownloader.mMiniCardInfo.ExpiryDate,
                        _smcdownloader.mMiniCardInfo.ValidityBegin,
                        _smcdownloader.mMiniCardInfo.IssueDate
                        );
                }
                if (LinkedProfil != posible_profile)
                {
                    SetProfile(posible_profile, true);
                    DynamicLinked = true;
                    OnReaderState();
                }
            }
        }

        /// <summary>
        /// Looks up a profile by card hash. On a hit it refreshes the stored card details when the
        /// lookup reports an update, then links dynamically if the profile differs. On a miss it
        /// drops any current dynamic link. It sends no state report itself; TrySetCompanyCardIdent
        /// reports state right after calling it.
        /// </summary>
        internal void HandleCompanyCardIdentify()
        {
            if (CfgMan.CheckUseAnyReader() && !HardLinkedProfile && !string.IsNullOrWhiteSpace(comp_ident_value))
            {
                bool updated = false;
                string finded = Service.Internal.CfgMan.FindInstanceByCardHash(comp_ident_value, ref updated);
                if (!string.IsNullOrWhiteSpace(finded))
                {
                    if (updated && _smcdownloader != null && _smcdownloader.mMiniCardInfo != null && !string.IsNullOrWhiteSpace(_smcdownloader.mMiniCardInfo.Number))
                    {
                        Service.Internal.CfgMan.UpdateCardProfileInformations(finded,
                            _smcdownloader.mMiniCardInfo.Name,
                            _smcdownloader.mMiniCardInfo.Number,
                            _smcdownloader.mMiniCardInfo.ExpiryDate,
                            _smcdownloader.mMiniCardInfo.ValidityBegin,
                            _smcdownloader.mMiniCardInfo.IssueDate
                            );
                    }
                    if(LinkedProfil != finded)
                    {
                        SetProfile(finded, true);
                        DynamicLinked = true;
                    }
                }
                else
                {
                    if(DynamicLinked && !string.IsNullOrWhiteSpace(LinkedProfil))
                    {
                        _handler.UnlinkDynamicReader(LinkedProfil, reader_index);
                        SetProfile("", true);
                        DynamicLinked = false;
                    }
                }
            }
        }

        public CardIdentificationData IdentificationData { get; internal set; }

        /// <summary>
        /// Runs only for DIGITAL_TACHO cards. The frame is inspected even when IdentificationData
        /// is null, but the collected data is applied only when it is set, through
        /// TrySetCompanyCardIdent with saving and events on.
        /// </summary>
        internal void InsepectSmartCardFrameForG1Ident(SmartCardCommand frame)
        {
            if (_smcdownloader.CurCType == CardEquipmentType.DIGITAL_TACHO && 
                g1CardIdent.InsepectCardDataForG1Ident(frame.request, frame.response, (short)CardEquipmentType.DIGITAL_TACHO, ref _BeginCardSpy) && 
                g1CardIdent.IdentData != null && IdentificationData != null)
            {
                IdentificationData.ef_identification_data = g1CardIdent.IdentData;
                TrySetCompanyCardIdent(IdentificationData, true, true, false);
            }
        }

        /// <summary>
        /// Hashes the ASCII bytes of the value and formats each byte as two uppercase hex digits,
        /// giving 40 characters; for example, byte 0x0A becomes "0A".
        /// </summary>
        internal string GetSha1(string value)
        {
            var hash = new SHA1Managed().ComputeHash(System.Text.Encoding.ASCII.GetBytes(value));
            string formatted = string.Empty;
            foreach (byte b in hash)
            {
                formatted += b.ToString("X2");
            }
            return formatted;
        }

        /// <summary>
        /// A direct call (FromDynamic false) ends any dynamic link, unlinking it at the handler
        /// only if the profile changes. A direct non-blank profile sets a hard link, and every
        /// other case clears it. When both the endpoint and the profile are set and the reader is
        /// configured, the current state is pulled at once.
        /// </summary>
        internal void SetProfile(string profile, bool FromDynamic = false)
        {
            //from profile setting or from company ident
            if (DynamicLinked && !FromDynamic)
            {
                if (LinkedProfil != profile)
                    _handler.UnlinkDynamicReader(LinkedProfil, reader_index);
                DynamicLinked = false;
            }

            if (!string.IsNullOrWhiteSpace(profile) && !FromDynamic)
            {
                HardLinkedProfile = true;
            }
            else
            {
                HardLinkedProfile = false;
            }


            LinkedProfil = profile;

            if (!string.IsNullOrWhiteSpace(LinkedEndpoint) && !string.IsNullOrWhiteSpace(LinkedProfil))
            {
                ReadyForCommands = true;

                if (ReaderConfigured)
                {
                    HandleReaderState();
                }
            }
            else
            {
                ReadyForCommands = false;
            }
        }

        /// <summary>
        /// The card event is sent before IsPresent is set, and then state is reported. The first
        /// command depends on the reader: contactless readers get getrfid, auto-identifying readers
        /// get cardidentification, and others get connect. The command reference ("connect" or
        /// "identificationdata") decides how OnInSmartCardCommand handles the response.
        /// </summary>
        private void OnCardInserted(string handler)
        {
            _smcdownloader.Reset();
            g1CardIdent.Reset();
            CARDBEFORINSERTED = true;

            //clear hash is card is readed before
            mReaderState.hash = "";

            OnCardEvent(true, null);
            mReaderState.IsPresent = true;
            OnReaderState();
            if (mCurrentReader.Contactless)
            {
                SmartCardCommand command = BuildBaseCommand("getrfid", "connect");
                DirectAddScCommand(command, handler);
            }
            else if (_readerautoidentifycards)
            {
                SmartCardCommand command = BuildBaseCommand("cardidentification", "identificationdata");
                DirectAddScCommand(command, handler);
            }
            else
            {
                SmartCardCommand command = BuildBaseCommand("connect", "connect");
                DirectAddScCommand(command, handler);
            }
        }

        internal void DirectSendSmartCardCommand(SmartCardCommand command, string overwrite_handler = null)
        {
            DirectAddScCommand(command, overwrite_handler);
        }

        /// <summary>
        /// A blank handler falls back to LinkedEndpoint; the command is queued through the handler
        /// under ThreadHandler.
        /// </summary>
        private void DirectAddScCommand(SmartCardCommand command, string overwrite_handler)
        {
            _handler.DirectAddScCommand(ThreadHandler, new mivevio.reader.api.Data.SmartCardCommandData()
            {
                readerhandler = string.IsNullOrWhiteSpace(overwrite_handler) ? LinkedEndpoint : overwrite_handler,
                readerindex = reader_index,
                command = command
            });
        }

        /// <summary>
        /// The downloader and the identifier are reset only if a card type was detected, and a
        /// dynamic profile link is released. The remaining fields and the removal event are cleared
        /// and sent only after a handled insertion or before any first state.
        /// </summary>
        private void OnCardRemoved(string handler)
        {
            mReaderState.hash = "";
            
            if (_smcdownloader.CurCType != CardEquipmentType.EMPTY_CARD)
            {
                _smcdownloader.Reset();
                g1CardIdent.Reset();
            }
            
            if (DynamicLinked && !string.IsNullOrWhiteSpace(LinkedProfil))
            {
                _handler.UnlinkDynamicReader(LinkedProfil, reader_index);
                SetProfile("", true);
                DynamicLinked = false;
            }
            if (CARDBEFORINSERTED || !_firststateproduced)
            {
                g1CardIdent.Reset();
                _smcdownloader.Reset();
                mReaderState.generation = null;
                mReaderState.Type = default(FenveNor.Tacho.Commands.EquipmentType);
                mReaderState.IsPresent = false;
                mReaderState.CurrentReading = false;
                mReaderState.Info = null;
                OnReaderState();
                OnCardEvent(false, null);
            }
        }

        /// <summary>
        /// Holds the ATR hex string that comp_ident_value belongs to; TrySetCompanyCardIdent
        /// compares it with the current ATR before saving.
        /// </summary>
        public string comp_ident_value_for { get; set; }
        /// <summary>
        /// Card hash used to look up a profile; while it is blank, no dynamic linking happens.
        /// </summary>
        public string comp_ident_value { get; set; }
        public string comp_ident_efic_value { get; set; }
        public string comp_ident_eficc_value { get; set; }

        /// <summary>
        /// Returns null when the state row has no ATR to serialise or the hex conversion throws.
        /// </summary>
        internal string GetAtrString()
        {
            if(mReaderState != null && mReaderState.ShouldSerializeatr())
            {
                try
                {
                    return mivevio.reader.api.Extensions.BytesHelpers.ToHexString(mReaderState.atr, '\0');
                }
                catch (Exception ex)
                {
                    return null;
                }
            }
            return null;
        }

        /// <summary>
        /// Parses the current ATR into an Atr object and returns null under the same conditions as
        /// GetAtrString.
        /// </summary>
        internal mivevio.reader.api.App.Helpers.Atr.Atr GetAtrInformations()
        {
            if (mReaderState != null && mReaderState.ShouldSerializeatr())
            {
                try
                {
                    return new mivevio.reader.api.App.Helpers.Atr.Atr(mReaderState.atr);
                }
                catch (Exception ex)
                {
                    return null;
                }
            }
            return null;
        }

        /// <summary>
        /// Works in two modes. When ready and configured, it detects insert, remove and
        /// init-failure transitions against the previous state. Otherwise it only mirrors the
        /// state, and it detects insert and remove there only in any-reader mode. A null
        /// readerState does nothing in either mode.
        /// </summary>
        internal void UpdateReaderState(string handler, string instance_index, ReaderState readerState)
        {
            if (ReadyForCommands && ReaderConfigured)
            {
                if (readerState != null)
                {
                    // Gives an empty previous state on the very first update, so the cardstate
                    // comparisons below have an object to read.
                    if(!_firststateproduced && ReaderState == null)
                        ReaderState = new ReaderState();
                    mReaderState.atr = readerState.atr;
                    mReaderState.cardstate = readerState.cardstate;
                    bool insert = false;
                    bool removed = false;
                    bool onlyasstate = false;
                    // A cardidle state with an ATR means a card is in. A change from cardidle to
                    // nocard means it was removed. cardinitfailed only changes IsPresent and
                    // reports state, without insert or remove events.
                    if (!isStateTheSame(readerState.cardstate) || !_firststateproduced)
                    {
                        if (readerState.cardstate == "cardidle" && readerState.ShouldSerializeatr())
                        {
                            insert = true;
                        }
                        if (readerState.cardstate == "nocard")
                        {
                            if (ReaderState.cardstate == "cardidle")
                            {
                                removed = true;
                            }
                            if(ReaderState.cardstate == "cardinitfailed"  )
                            {
                                mReaderState.IsPresent = false;
                                onlyasstate = true;
                            }
                        }
                        if(readerState.cardstate == "cardinitfailed"  )
                        {
                            mReaderState.IsPresent = true;
                            onlyasstate = true;
                        }
                    }
                    else if (!CompareTwoArrays(readerState.atr, ReaderState.atr) && readerState.cardstate == "cardidle" && readerState.ShouldSerializeatr())
                    {
                        insert = true;
                    }
                    // Replaced before the handlers run, so OnCardInserted and OnCardEvent see the
                    // new state.
                    ReaderState = readerState;
                    if (insert)
                        OnCardInserted( handler);
                    if (removed)
                        OnCardRemoved(handler);

                    // The first update is always reported, even when it raised no event.
                    if (!insert && !removed && !_firststateproduced)
                    {
                        if (readerState.cardstate == "cardinitfailed"  )
                        {
                            mReaderState.IsPresent = true;
                        }

                        OnReaderState();
                    }else if (onlyasstate)
                    {
                        OnReaderState();
                    }
                    if (!_firststateproduced) _firststateproduced = true;
                }
            }
            else if (readerState != null)
            {
                mReaderState.atr = readerState.atr;
                mReaderState.cardstate = readerState.cardstate;
                // Present means cardidle or cardinitfailed; nocard and any other state count as
                // absent.
                mReaderState.IsPresent = readerState.cardstate == "cardidle" || readerState.cardstate == "cardinitfailed";
                if (CfgMan.CheckUseAnyReader())
                {
                    bool insert = false;
                    bool removed = false;
                    if (ReaderState != null)
                    {
                        if (!isStateTheSame(readerState.cardstate) || !_firstfreestateproduced)
                        {
                            if (readerState.cardstate == "cardidle" && readerState.ShouldSerializeatr())
                            {
                                insert = true;
                            }
                            if (readerState.cardstate == "nocard" && ReaderState.cardstate == "cardidle")
                            {
                                removed = true;
                            }
                        }
                        else if (!CompareTwoArrays(readerState.atr, ReaderState.atr) && readerState.cardstate == "cardidle" && readerState.ShouldSerializeatr())
                        {
                            insert = true;
                        }
                    }
                    else if (readerState.cardstate == "cardidle" && readerState.ShouldSerializeatr())
                    {
                        insert = true;
                    }
                    ReaderState = readerState;
                    // Makes the next configured update act as a first one, so it reports state
                    // even without a transition.
                    _firststateproduced = false;
                    if (insert)
                        OnCardInserted(handler);
                    if (removed)
                        OnCardRemoved(handler);

                    if (!insert && !removed)
                        OnReaderState();
                    if( !_firstfreestateproduced) _firstfreestateproduced = true;
                }
                else
                {
                    ReaderState = readerState;
                    _firststateproduced = false;
                    OnReaderState();
                }
            }
        }

        /// <summary>
        /// A missing previous state equals only a blank new state; otherwise it compares the
        /// cardstate strings.
        /// </summary>
        private bool isStateTheSame(string new_state)
        {
            if (ReaderState == null && string.IsNullOrWhiteSpace(new_state))
                return true;
            else if (ReaderState == null)
                return false;
            if (ReaderState.cardstate != new_state)
                return false;
            return true;
        }

        /// <summary>
        /// Treats null as an empty array, so null and empty compare equal; otherwise it requires
        /// the same length and the same bytes in order.
        /// </summary>
        private bool CompareTwoArrays(byte[] array1, byte[] array2)
        {
            if (array1 == null)
                array1 = new byte[] { };
            if (array2 == null)
                array2 = new byte[] { };
            if (array1.Length != array2.Length)
                return false;

            return !array1.Where((t, i) => t != array2[i]).Any();
        }

        /// <summary>
        /// Pulls the current state with a null handler. Any insertion command it triggers therefore
        /// goes to LinkedEndpoint.
        /// </summary>
        private void HandleReaderState()
        {
            UpdateReaderState(null, null, 
                Internal.ReaderFinder.GetCurrentReaderState(reader_index)
                );
        }

        /// <summary>
        /// Uses the same readiness rule as SetProfile: the endpoint and the profile must both be
        /// non-blank, and state is pulled at once if the reader is configured.
        /// </summary>
        internal void SetEndpoint(string endpont)
        {
            LinkedEndpoint = endpont;
            if (!string.IsNullOrWhiteSpace(LinkedEndpoint) && !string.IsNullOrWhiteSpace(LinkedProfil))
            {
                ReadyForCommands = true;
                if (ReaderConfigured)
                {
                    HandleReaderState();
                }
            }
            else
            {
                ReadyForCommands = false;
            }
        }

        /// <summary>
        /// Passed with every queued command so the handler can route it.
        /// </summary>
        public int ThreadHandler { get; private set; }

        internal void SetThreadHandler(int c_threadhandler)
        {
            ThreadHandler = c_threadhandler;
        }

        internal SmartCardCommand BuildBaseCommand(string commandtype, string reference)
        {
            return new SmartCardCommand()
            {
                usereader = reader_index,
                type = commandtype,
                reference = reference,
            };
        }

        /// <summary>
        /// Clears the reading flag and reports it before resetting, so the report still carries the
        /// current card data.
        /// </summary>
        internal void NoTachoCard()
        {
            mReaderState.CurrentReading = false;

            OnReaderState();

            _smcdownloader.Reset();
            g1CardIdent.Reset();
        }

        internal void FinalizeTachoCard(bool resetself = false)
        {
            mReaderState.CurrentReading = false;

            OnReaderState();
            if (resetself)
            {
                g1CardIdent.Reset();
                _smcdownloader.Reset();
            }
        }

        /// <summary>
        /// A blank state is ignored. "temporary" and "finish" both go to RecoverInformations, with
        /// isupdate passed through.
        /// </summary>
        internal void HandleCardIdentificationState(CardIdentificationState data, bool isupdate = false)
        {
            if (!string.IsNullOrWhiteSpace(data.state))
            {
                if(data.state == "notachocard")
                {
                    NoTachoCard();
                }
                if(data.state == "temporary")
                {
                    //construct temporary data
                    _smcdownloader.RecoverInformations(data, isupdate);
                }
                if( data.state == "finish")
                {
                    //assign available values
                    _smcdownloader.RecoverInformations(data, isupdate); 
                }
            }
        }

        /// <summary>
        /// handle INSMARTCARDCOMMAND
        /// </summary>
        /// <param name="readerhandler"></param>
        /// <param name="command"></param>
        /// <returns></returns>
        internal SmartCardCommand OnInSmartCardCommand(string readerhandler, SmartCardCommand command, ref bool finalized)
        {
            // Normalised command type, compared with the shared comparable type constants below.
            string upper = command.GetUpperType();
            #region cardidentification command recovery
            // JSON that cannot be deserialised is treated as absent, and the command falls through
            // unchanged.
            if (command.reference == "identificationdata" )
            {
                CardIdentificationState cardidentData = null;
                if(!string.IsNullOrWhiteSpace(command.json_data))
                {
                    try
                    {
                        cardidentData = mivevio.reader.api.JsonHelper.DeserializeToClass<CardIdentificationState>(command.json_data);
                    }
                    catch
                    {
                        cardidentData = null;
                    }
                    if(cardidentData != null)
                    {
                        HandleCardIdentificationState(cardidentData);
                    }
                }
            }
            #endregion
            // Both insertion commands use the "connect" reference: getrfid yields a tag event, and
            // connect starts reading the card files.
            if(command.reference == "connect")
            {
                //recup tag rfid
                if (upper == mivevio.reader.api.App.Helpers.ComparableSmartCardCommandTypes.GetRFID)
                {
                    // A card event is raised only for a non-empty tag.
                    string base64code = GetTagIdFromData(command.response);
                    if(!string.IsNullOrWhiteSpace(base64code))
                        OnCardEvent(true, base64code);
                }
                else if (upper == mivevio.reader.api.App.Helpers.ComparableSmartCardCommandTypes.Connect)
                {
                    // Resets the card state, marks reading as in progress, and returns a getfile
                    // command for "eficc" with finalized set instead of the incoming command.
                    _smcdownloader.Reset();
                    g1CardIdent.Reset();
                    mReaderState.CurrentReading = true;
                    OnReaderState();

                    SmartCardCommand retcommand = new SmartCardCommand()
                    {
                        usereader = reader_index,
                        type = "getfile",
                        reference = "getcarddata",
                        secondreference = "eficc",
                        request = new byte[] { 0x00, 0x02 },
                    };
                    finalized = true;
                    return retcommand;
                }
            }
            // The downloader may return the next command; when it returns null, the incoming
            // command falls through.
            if (command.reference == "getcarddata" && !string.IsNullOrWhiteSpace(command.secondreference))
            {
                SmartCardCommand command2 = _smcdownloader.OnInSmartCardCommand(command);
                if (command2 != null)
                {
                    finalized = true;
                    return command2;
                }
            }
            // Forwarded to the handler with the linked profile, and the handler's result is
            // returned.
            if (command.reference == "wscexchange")
            {
                return _handler.ReadersOnSmartCardCommandExchange(LinkedProfil, reader_index, command, ref finalized);
            }
            // Any other reference returns the input command with finalized left as it was.
            return command;
        }
        
        /// <summary>
        /// Uses at most the first 10 bytes. It writes the low nibble at the even index and the high
        /// nibble at the odd index, reverses the whole 50-char buffer, strips the unused '\0' slots
        /// and trims leading zeros. For example, {0x12, 0x34} gives "3412", and all-zero data gives
        /// "".
        /// </summary>
        private string GetTagIdFromData(Byte[] Data)
        {
            if (Data == null || Data.Length == 0)
                return "";
            char[] translator = new char[50];
            char[] lookupTable = new char[] { '0', '1', '2', '3', '4', '5', '6', '7', '8', '9', 'A', 'B', 'C', 'D', 'E', 'F' };
            for (int i = 0; i < 10; i++)
            {
                if (Data.Length > i)
                {
                    translator[(i * 2) + 1] = lookupTable[(Data[i] >> 4) & 0xF];
                    translator[i * 2] = lookupTable[Data[i] & 0xF];
                }
                else
                {
                    translator[(i * 2) + 1] = lookupTable[0];
                    translator[i * 2] = lookupTable[0];
                }
            }
            Array.Reverse(translator);
            return (new string(translator)).Replace("\0", "").TrimStart(new char[] { '0' });
        }

        /// <summary>
        /// Reader description from the reader list. SetReader(ClientReader, DateTime) reads it
        /// without a null check, so SetReader(ExtReaderList) must have supplied one first.
        /// </summary>
        public InterCom.ExtReaderList ExItem { get; private set; }
        /// <summary>
        /// Date of the last applied ClientReader. ResetReader sets it to MinValue, so the next call
        /// with any other date applies again.
        /// </summary>
        public DateTime set_date { get; private set; }

        public ClientReader CurrentReader
        {
            get
            {
                return mCurrentReader;
            }
            set
            {
                mCurrentReader = value;
            }
        }

        ClientReader mCurrentReader = new ClientReader();
        internal ReaderStateRow mReaderState = new ReaderStateRow();

        /// <summary>
        /// Always stores the item, but copies its fields only when it has an instance handler and
        /// the reader is not yet configured. Contactless is copied only when true.
        /// </summary>
        internal void SetReader(InterCom.ExtReaderList ExItem)
        {
            this.ExItem = ExItem;
            if(this.ExItem != null && !string.IsNullOrWhiteSpace(this.ExItem.instance_handler) && !ReaderConfigured)
            {
                mCurrentReader.Name = ExItem.name;
                mCurrentReader.Serial = ExItem.serial;
                mCurrentReader.Type = ExItem.type;
                mCurrentReader.Vendor = ExItem.vendor;
                mCurrentReader.Version = ExItem.ver;
                mCurrentReader.Instance = ExItem.instance_handler;

                mReaderState.Endpoint = reader_index;
                mReaderState.Name = mCurrentReader.Name;
                if (ExItem.contactless)
                {
                    mCurrentReader.Contactless = ExItem.contactless;
                }
                _readerautoidentifycards = ExItem.Checkfeature("identifycards");
            }
        }

        public bool ReaderConfigured { get; private set; }

        /// <summary>
        /// Clears the configured flag and rebuilds the reader description from ExItem, so readiness
        /// again waits for SetReader with a new date.
        /// </summary>
        internal void ResetReader()
        {
            ReaderConfigured = false;
            mCurrentReader = new ClientReader();
            if (this.ExItem != null && !string.IsNullOrWhiteSpace(this.ExItem.instance_handler))
            {
                mCurrentReader.Name = ExItem.name;
                mCurrentReader.Serial = ExItem.serial;
                mCurrentReader.Type = ExItem.type;
                mCurrentReader.Vendor = ExItem.vendor;
                mCurrentReader.Version = ExItem.ver;
                mCurrentReader.Instance = ExItem.instance_handler;

                mReaderState.Endpoint = reader_index;
                mReaderState.Name = mCurrentReader.Name;
                if (ExItem.contactless)
                {
                    mCurrentReader.Contactless = ExItem.contactless;
                }
                _readerautoidentifycards = ExItem.Checkfeature("identifycards");
            }
            set_date = DateTime.MinValue;
        }

        /// <summary>
        /// Applies the reader only when the date differs from the last one, and otherwise returns
        /// false. Descriptive fields come from ExItem, an existing Instance is kept, and the row's
        /// endpoint and name come from Reader. It marks the reader configured and pulls state if
        /// commands are ready.
        /// </summary>
        internal bool SetReader(ClientReader Reader, DateTime set_date)
        {
            if (this.set_date != set_date)
            {
                mCurrentReader = Reader;
                mCurrentReader.Name = ExItem.name;
                mCurrentReader.Serial = ExItem.serial;
                mCurrentReader.Type = ExItem.type;
                mCurrentReader.Vendor = ExItem.vendor;
                mCurrentReader.Version = ExItem.ver;
                if (string.IsNullOrWhiteSpace(mCurrentReader.Instance))
                    mCurrentReader.Instance = ExItem.instance_handler;

                mReaderState.Endpoint = Reader.Endpoint;
                mReaderState.Name = Reader.Name;

                if (ExItem.contactless)
                {
                    mCurrentReader.Contactless = ExItem.contactless;
                }
                _readerautoidentifycards = ExItem.Checkfeature("identifycards");
                this.set_date = set_date;
                ReaderConfigured = true;

                if (ReadyForCommands)
                {
                    HandleReaderState();
                }
                return true;
            }
            return false;
        }

        /// <summary>
        /// Sends the current card type, mini card info and raw state with every card event.
        /// </summary>
        private void OnCardEvent(bool IsIn, string rfidTag)
        {
            _handler.ReadersOnCardEvent(LinkedProfil, reader_index, IsIn, mCurrentReader, rfidTag, _smcdownloader.CurCType, _smcdownloader.mMiniCardInfo, ReaderState);
        }

        internal void TriggerCardStateEvent(bool IsIn, string rfidTag = null)
        {
            OnCardEvent(IsIn, rfidTag);
            OnReaderState();
        }

        /// <summary>
        /// When not ready and configured, it re-fetches the state instead; UpdateReaderState then
        /// takes its mirror-only path.
        /// </summary>
        internal void TriggerReaderState()
        {
            if (ReadyForCommands && ReaderConfigured)
            {
                OnReaderState();
            }
            else
            {
                HandleReaderState();
            }
        }

        internal bool TriggerOnFileUpload(DownloadDataFileInfo File,byte[] FileData )
        {
            return OnFileUpload(File, FileData);
        }

        private void OnReaderState()
        {
            _handler.ReadersOnReaderState(LinkedProfil, reader_index, mCurrentReader, mReaderState, ReaderState);
        }

        private void OnLogEntry(string line, Exception e)
        {
            _handler.ReadersOnLogEntry(LinkedProfil, reader_index, line, e);
        }

        private bool OnFileUpload(DownloadDataFileInfo File,  byte[] FileData)
        {
            return _handler.ReadersOnFileUpload(LinkedProfil, reader_index, mCurrentReader, _smcdownloader.mMiniCardInfo, File, FileData);
        }

        /// <summary>
        /// Card summary sent with events and uploads; dates are dd/MM/yyyy strings, or empty when
        /// the card has none.
        /// </summary>
        internal class MiniCardInfo
        {
            internal string Number {get;set;}
            internal string Name {get;set;}
            internal string Surname {get;set;}
            internal string FirstName {get;set;}
            internal string ExpiryDate { get; set; }
            internal string ValidityBegin { get; set; }
            internal string IssueDate { get; set; }
        }
    }
}
