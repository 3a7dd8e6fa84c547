using System;
using NCommands = FenveNor.Tacho.NCommands;
using FenveNor.Tacho.Commands;
using WebSocketSharp;
using System.Windows.Forms;
using FenveNor.Tacho.Container;
using FenveNor.Tacho;
using FenveNor;
using PelnoNex.Service.WebSockets;
using Newtonsoft.Json;
using static PelnoNex.Service.InterCom.InterStructcs.JsonData;
using System.Collections.Generic;
using System.Runtime.Remoting.Messaging;
using System.Linq;
using LogMessage = FenveNor.Tacho.Commands.LogMessage;
using ReaderStateEvent = PelnoNex.Service.InterCom.InterStructcs.JsonData.ReaderStateEvent;
using DataHelper = FenveNor.Tacho.DataHelper;

namespace PelnoNex.Service
{
    public class Client
    {
        public bool IsLoggedIn = false;
        TransferConainter mContainer = new TransferConainter();
        WebSocket connection;

        LoginAck lastLoginAck = default(LoginAck);
        public LoginAck LastLoginAck
        {
            get
            {
                return lastLoginAck;
            }
        }

        public DateTime _lastping = DateTime.Now;







        byte[] _rd;
        byte[] _br;
        uint _bslr = 0;
        uint _bsl = 0;
        int _baseCommand = 0;


        /// <summary>
        /// Copies a chunk into _br at offset _bslr without advancing _bslr; the caller advances it.
        /// The buffer grows by doubling but never beyond the declared total _bsl. Example: _br
        /// length 4, _bslr 2, 4 new bytes, _bsl 10 gives needed 6, grown max(6, 8) = 8, capped at
        /// 10, so length 8.
        /// </summary>
        void AppendBinary(byte[] b, int Offset, int bytesReaded)
        {
            // checked makes an oversized sum throw OverflowException, which the callers catch and
            // turn into a reset of the reassembly state.
            int needed = checked((int)_bslr + bytesReaded);
            if (_br.Length < needed)
            {
                long grown = Math.Max((long)needed, (long)_br.Length * 2);
                Array.Resize(ref _br, (int)Math.Min(grown, (long)_bsl));
            }
            Buffer.BlockCopy(b, Offset, _br, (int)_bslr, bytesReaded);
        }

        /// <summary>
        /// Resets all reassembly state, including the leftover bytes in _rd, so the next frame is
        /// read as a fresh header.
        /// </summary>
        void BRCleanUp()
        {
            _bslr = 0;
            _bsl = 0;
            _br = null;
            _baseCommand = 0;
            _rd = null;
        }

        /// <summary>
        /// Sammelt die binären Teildaten eines Kommandos und liefert true, sobald das Kommando vollständig empfangen wurde.
        /// Überzählige Daten werden in _rd abgelegt.
        /// </summary>
        bool HandleBinaryReader(byte[] DATA)
        {
            // A new command starts with a 5-byte header: byte 0 is the command code and bytes 1 to
            // 4 are the payload length, read by DataConverter.getbytes_Uint. Example: header
            // length 10 with 3 payload bytes in the same frame leaves _bslr at 3, waiting for 7
            // more.
            if (_bsl == 0 && DATA.Length >= 5)
            {
                _baseCommand = DATA[0];
                _bsl = DataConverter.getbytes_Uint(DATA, 1);
                // The length is later cast to int for array sizes, so values above int.MaxValue
                // are rejected here.
                if (_bsl > int.MaxValue) throw new OverflowException();
                _br = new byte[0];
                if (DATA.Length - 5 > 0)
                {
                    try
                    {
                        // The frame holds more than this command needs, so only the missing part
                        // is kept and the rest goes to _rd as the start of the next command.
                        if (_bslr + (uint)(DATA.Length - 5) > _bsl)
                        {
                            byte[] part = new byte[(int)(_bsl - _bslr)];
                            Array.Copy(DATA, 5, part, 0, part.Length);
                            _rd = new byte[DATA.Length - 5 - part.Length];
                            Array.Copy(DATA, part.Length + 5, _rd, 0, _rd.Length);
                            AppendBinary(part, 0, part.Length);
                            _bslr += (uint)part.Length;
                        }
                        else
                        {
                            AppendBinary(DATA, 5, DATA.Length - 5);
                            _bslr += (uint)(DATA.Length - 5);
                        }
                    }
                    catch (Exception t)
                    {
                        DebugLog("HandleBinaryReader", DATA != null && DATA.Length > 0 ? BitConverter.ToString(DATA, 0).Replace("-", "") : "", t);
                        BRCleanUp();
                        return false;
                    }
                }
            }
            else
            {
                try
                {
                    // Continuation frame. Example: _bsl 10, _bslr 3, a 9-byte frame gives a 7-byte
                    // part and 2 bytes in _rd.
                    if (_bslr + (uint)DATA.Length > _bsl)
                    {
                        byte[] part = new byte[(int)(_bsl - _bslr)];
                        Array.Copy(DATA, 0, part, 0, part.Length);
                        _rd = new byte[DATA.Length - part.Length];
                        Array.Copy(DATA, part.Length, _rd, 0, _rd.Length);
                        AppendBinary(part, 0, part.Length);
                        _bslr += (uint)part.Length;
                    }
                    else
                    {
                        AppendBinary(DATA, 0, DATA.Length);
                        _bslr += (uint)DATA.Length;
                        _rd = null;
                    }
                }
                catch (Exception t)
                {
                    DebugLog("HandleBinaryReader", DATA != null && DATA.Length > 0 ? BitConverter.ToString(DATA, 0).Replace("-", "") : "", t);
                    BRCleanUp();
                    return false;
                }
            }

            // Completion needs exactly the declared count. A declared length of 0 never reports
            // completion.
            if (_bsl == _bslr) return _bslr != 0;
            return false;
        }




        string BaseAdress;

        /// <summary>
        /// Setzt die BaseAdresse für den Client wobei der Letztere Eintrag gesetzt wird
        /// (da also auch updated wird wenn BaseAdress by Konfiguration gesetzt wurde)
        /// </summary>
        public void SetBaseAdress(string WebsocketEndpoint)
        {
            // The open state is captured before Close because Close clears _OpenIsCalled, and it
            // is needed afterwards to reopen on the new endpoint.
            if (BaseAdress == null || BaseAdress != WebsocketEndpoint)
            {
                bool isOpen = _OpenIsCalled;
                BaseAdress = WebsocketEndpoint;
                if (connection != null) Close();
                // Rebuilds only if a connection already existed. Otherwise the new address is just
                // stored for the first SetupConnection.
                if (connection != null)
                {
                    SetupConnection(this._LastIsTestMode);
                    if (isOpen) Open();
                }
            }
        }


        bool _LastIsTestMode = false;
        public void SetupConnection(bool AuthTest = false)
        {
            _LastIsTestMode = AuthTest;
            // Any partly reassembled command from the previous connection is discarded.
            BRCleanUp();
            // An address set earlier through SetBaseAdress wins over configuration and the
            // built-in defaults.
            if (BaseAdress == null)
            {
                if (AuthTest)
                {
                    if (!string.IsNullOrWhiteSpace(Internal.SConfigurator.CHECKSOCKETENDPOINT)) BaseAdress = Internal.SConfigurator.CHECKSOCKETENDPOINT;
                    else BaseAdress = "wss://tachoclient.example/mivevio.check/";
                }
                else
                {
                    if (!string.IsNullOrWhiteSpace(Internal.SConfigurator.SOCKETENDPOINT)) BaseAdress = Internal.SConfigurator.SOCKETENDPOINT;
                    else BaseAdress = "wss://tachoclient.example/mivevio/";
                }
            }
            connection = new WebSocket(BaseAdress);
            // The websocket reads no system proxy: the one the settings name is handed to it.
            if (Internal.ProxySetter.UseProxy && !string.IsNullOrWhiteSpace(Internal.ProxySetter.ProxyUrl))
                connection.SetProxy(Internal.ProxySetter.ProxyUrl, Internal.ProxySetter.ProxyUser, Internal.ProxySetter.ProxyPassword);

            // With this set, pings reach OnMessage, so they refresh _lastping for the 5-minute
            // timeout in CompChanges.
            connection.EmitOnPing = true;

            connection.OnMessage += (sender, e) =>
            {
                if (e.IsPing)
                {
                    _lastping = DateTime.Now;
                }

                // Every binary, text or ping message counts as a sign of life.
                if (e.IsBinary)
                {
                    _lastping = DateTime.Now;
                    try
                    {
                        if (HandleBinaryReader(e.RawData))
                        {

                            // The command and payload are taken before BRCleanUp clears
                            // _baseCommand and _br.
                            TransferConainter tx = new TransferConainter((CommandCode)this._baseCommand, this._br);
                            byte[] rest = this._rd;
                            BRCleanUp();
                            processCommand(tx);
                            if (rest != null && rest.Length > 0)
                            {
                                while (rest != null && rest.Length > 0)
                                {
                                    if (HandleBinaryReader(rest))
                                    {
                                        tx = new TransferConainter((CommandCode)this._baseCommand, this._br);
                                        rest = this._rd;
                                        BRCleanUp();
                                        processCommand(tx);
                                    }
                                    else break;
                                }
                            }
                        }
                    }
                    catch (Exception t)
                    {
                        DebugLog("OnMessage", "handler_error", t);
                        BRCleanUp();
                    }
                }
                else
                {
                    if (e.IsText)
                    {
                        _lastping = DateTime.Now;
                        try
                        {
                            string txt = e.Data;
                            // A leading "[" marks a JSON array of events; anything else is parsed
                            // as a single event and wrapped in a list.
                            if (txt.StartsWith("["))
                            {
                                List<Event> list = PusherHelper.Deserialize<List<Event>>(txt);
                                HandleCommand(list);
                                return;
                            }
                            else
                            {
                                Event singleEvent = PusherHelper.Deserialize<Event>(txt);
                                List<Event> afterWorkevent = new List<Event>();
                                afterWorkevent.Add(singleEvent);
                                HandleCommand(afterWorkevent);
                            }
                        }
                        catch (Exception x)
                        {
                            Internal.LogErrorMessage("JSONContainer faild", x, false);
                        }
                    }
                }
            };

            connection.OnError += (sender, e) =>
            {
                DebugLog("OnError", e == null ? "" : e.Message, e == null ? null : e.Exception);
                // Any error or close ends the login state; only a new LoginAck sets it again.
                this.IsLoggedIn = false;

                if (OnErrorEvent != null) OnErrorEvent(e.Exception, e.Message);
            };

            connection.OnClose += (sender, e) =>
            {

                DebugLog("OnClose", e.Reason + " (" + e.Code + ")");
                this.IsLoggedIn = false;

                if (OnCloseEvent != null) OnCloseEvent(e.Code, e.Reason);
            };

            connection.OnOpen += (sender, e) =>
            {
                DebugLog("OnOpen", "");
                // An open socket is not yet logged in; IsLoggedIn becomes true only in
                // HandleCommand(LoginAck).
                this.IsLoggedIn = false;

                if (OnOpenEvent != null) OnOpenEvent();
            };

            connection.Compression = CompressionMethod.Deflate;

            // Credentials are applied only when at least one of user name or password is not
            // blank.
            if (!string.IsNullOrWhiteSpace(this.Username) || !string.IsNullOrWhiteSpace(this.Password))
            {
                connection.SetCredentials(this.Username, this.Password, true);
            }

        }

        /// <summary>
        /// The bytes-read counter from the constructors is ignored. Command codes without a case
        /// are dropped without notice.
        /// </summary>
        void processCommand(TransferConainter UC)
        {
            int _useless___BytesReaded = 0;

            switch (UC.Command)
            {
                case CommandCode.AssistantList:
                    HandleCommand(new AssistantList(UC.Data, ref _useless___BytesReaded));
                    break;
                case CommandCode.ClientReport:
                    HandleCommand(new ClientReport(UC.Data, ref _useless___BytesReaded));
                    break;
                case CommandCode.ClientSetting:
                    HandleCommand(new ClientSettings(UC.Data, ref _useless___BytesReaded));
                    break;
                case CommandCode.CommandAcknowledgment:
                    HandleCommand(new CommandAcknowledgment(UC.Data, ref _useless___BytesReaded));
                    break;
                case CommandCode.CommandAcknowledgmentWithId:
                    HandleCommand(new CommandIdAcknowledgment(UC.Data, ref _useless___BytesReaded));
                    break;
                case CommandCode.CompanyCardCommand:
                    HandleCommand(new CompanyCardCommand(UC.Data, ref _useless___BytesReaded));
                    break;
                case CommandCode.ExMessage:
                    HandleCommand(new ExMessage(UC.Data, ref _useless___BytesReaded));
                    break;
                case CommandCode.ItemListChange:
                    HandleCommand(new ItemListChange(UC.Data, ref _useless___BytesReaded));
                    break;
                case CommandCode.LogMessage:
                    HandleCommand(new LogMessage(UC.Data, ref _useless___BytesReaded));
                    break;
                case CommandCode.LoginAck:
                    HandleCommand(new LoginAck(UC.Data, ref _useless___BytesReaded));
                    break;
                case CommandCode.ReaderState:
                    HandleCommand(new ReaderState(UC.Data, ref _useless___BytesReaded));
                    break;
                case CommandCode.UploadFile:
                    HandleCommand(new UploadFile(UC.Data, ref _useless___BytesReaded));
                    break;
                case CommandCode.VehicleList:
                    HandleCommand(new VehicleList(UC.Data, ref _useless___BytesReaded));
                    break;
                case CommandCode.CommandRefAcknowledgment:
                    HandleCommand(new CommandRefAcknowledgment(UC.Data, ref _useless___BytesReaded));
                    break;
                case CommandCode.UploadFileRef:
                    HandleCommand(new UploadFileRef(UC.Data, ref _useless___BytesReaded));
                    break;
                case CommandCode.JSONContainer:
                    try
                    {
                        // The EventData payload is UTF-8 JSON with the same array or single-event
                        // rule as text frames.
                        string txt = System.Text.Encoding.UTF8.GetString(UC.Data);
                        if (txt.StartsWith("["))
                        {
                            List<Event> list = PusherHelper.Deserialize<List<Event>>(txt);
                            HandleCommand(list);
                        }
                        else
                        {
                            Event singleEvent = PusherHelper.Deserialize<Event>(txt);
                            List<Event> afterWorkevent = new List<Event>();
                            afterWorkevent.Add(singleEvent);
                            HandleCommand(afterWorkevent);
                        }
                    }
                    catch (Exception x)
                    {
                        Internal.LogErrorMessage("JSONContainer faild", x, false);
                    }
                    break;
            }
        }





        /// <summary>
        /// Stores the acknowledgment for LastLoginAck and marks the client logged in before
        /// notifying handlers.
        /// </summary>
        void HandleCommand(LoginAck Data)
        {
            lastLoginAck = Data;
            this.IsLoggedIn = true;
            if (OnReciveLoginAckEvent != null) OnReciveLoginAckEvent(true, "", Data);
        }
        void HandleCommand(List<Event> Data)
        {
            if (OnReciveEventDataEvent != null) OnReciveEventDataEvent(Data);
        }
        void HandleCommand(UploadFileRef Data)
        {

            Event preEv = new Event()
            {
                @event = "UploadDataEvent",
                time = DateTime.UtcNow,
                data = PusherHelper.GetJsonFromObject(NCommands.UploadDataEvent.From(Data))
            };

            if (OnReciveSingelEventDataEvent != null) OnReciveSingelEventDataEvent(preEv);
        }
        void HandleCommand(CommandAcknowledgment Data)
        {


            Event preEv = new Event()
            {
                @event = "CommandState",
                time = DateTime.UtcNow,
                data = PusherHelper.GetJsonFromObject(NCommands.CommandState.From(Data))
            };

            if (OnReciveSingelEventDataEvent != null) OnReciveSingelEventDataEvent(preEv);
        }
        void HandleCommand(CommandIdAcknowledgment Data)
        {

            Event preEv = new Event()
            {
                @event = "CommandState",
                time = DateTime.UtcNow,
                data = PusherHelper.GetJsonFromObject(NCommands.CommandState.From(Data))
            };

            if (OnReciveSingelEventDataEvent != null) OnReciveSingelEventDataEvent(preEv);

        }
        void HandleCommand(CommandRefAcknowledgment Data)
        {

            Event preEv = new Event()
            {
                @event = "CommandState",
                time = DateTime.UtcNow,
                data = PusherHelper.GetJsonFromObject(NCommands.CommandState.From(Data))
            };

            if (OnReciveSingelEventDataEvent != null) OnReciveSingelEventDataEvent(preEv);

        }
        void HandleCommand(CompanyCardCommand Data)
        {
            Event preEv = new Event()
            {
                @event = "SmartCardCommand",
                time = DateTime.UtcNow,
                data = PusherHelper.GetJsonFromObject(NCommands.SmartCardCommand.From(Data,true))
            };

            if (OnReciveSingelEventDataEvent != null) OnReciveSingelEventDataEvent(preEv);
        }
        void HandleCommand(ExMessage Data)
        {
            if (OnReciveExMessageEvent != null) OnReciveExMessageEvent(Data);
        }
        void HandleCommand(ItemListChange Data)
        {
            // All changes in one ItemListChange are sent as one event with nested events. itemtype
            // is 1 for vehicles (normal and fast) and 2 for assistants.
            Event preEv = new Event()
            {
                @event = "ItemListChange",
                time = DateTime.UtcNow,
                events = new List<Event>()
            };

            foreach (ListChangeItem Item in Data.Data)
            {
                ListChangeItem lItem = Item;

                if (lItem.Type == ChangeItemType.Vehicle)
                {
                    preEv.events.Add(new Event()
                    {
                        @event = "VehicleUpdate",
                        itemid = lItem.Vehicle.Id,
                        itemtype = 1,
                        time = DateTime.UtcNow,
                        data = PusherHelper.GetJsonFromObject(NCommands.Vehicle.From(lItem.Vehicle))
                    });
                }
                if (lItem.Type == ChangeItemType.Assistant)
                {
                    preEv.events.Add(new Event()
                    {
                        @event = "AssistantUpdate",
                        itemid = lItem.Assistant.Id,
                        itemtype = 2,
                        time = DateTime.UtcNow,
                        data = PusherHelper.GetJsonFromObject(NCommands.Assistant.From(lItem.Assistant))
                    });
                }
                if (lItem.Type == ChangeItemType.VehicleFast)
                {
                    preEv.events.Add(new Event()
                    {
                        @event = "VehicleFastUpdate",
                        itemid = lItem.VehicleFast.Id,
                        itemtype = 1,
                        time = DateTime.UtcNow,
                        data = PusherHelper.GetJsonFromObject(NCommands.Vehicle.From(lItem.VehicleFast))
                    });
                }
            }

            if (OnReciveItemListChangeEvent != null) OnReciveItemListChangeEvent(preEv);
        }

        void HandleCommand(LogMessage Data)
        {
            if (OnReciveLogMessageEvent != null) OnReciveLogMessageEvent(Data);
        }
        void HandleCommand(ReaderState Data)
        {
            if (OnReciveReaderStateEvent != null) OnReciveReaderStateEvent(Data);
        }
        void HandleCommand(UploadFile Data)
        {
            if (OnReciveUploadFileEvent != null) OnReciveUploadFileEvent(Data);
        }
        void HandleCommand(VehicleList Data)
        {
            if (OnReciveVehicleListEvent != null) OnReciveVehicleListEvent(Data.ToNew());
        }
        void HandleCommand(ClientSettings Data)
        {
            if (OnReciveClientSettingsEvent != null) OnReciveClientSettingsEvent(Data);
        }
        void HandleCommand(ClientReport Data)
        {
            if (OnReciveClientReportEvent != null) OnReciveClientReportEvent(Data);
        }
        void HandleCommand(AssistantList Data)
        {
            if (OnReciveAssistantListEvent != null) OnReciveAssistantListEvent(Data.ToNew());
        }

        internal delegate void OnOpenDelegate();
        internal event OnOpenDelegate OnOpenEvent;

        internal delegate void OnErrorDelegate(Exception Exception, string Message);
        internal event OnErrorDelegate OnErrorEvent;

        internal delegate void OnCloseDelegate(ushort Code, string Reason);
        internal event OnCloseDelegate OnCloseEvent;

        internal delegate void OnReciveLoginAckDelegate(bool State, string Message,LoginAck Data);
        internal event OnReciveLoginAckDelegate OnReciveLoginAckEvent;

        internal delegate void OnReciveExMessageDelegate(ExMessage Data);
        internal event OnReciveExMessageDelegate OnReciveExMessageEvent;

        internal delegate void OnReciveItemListChangeDelegate(Event Data);
        internal event OnReciveItemListChangeDelegate OnReciveItemListChangeEvent;

        internal delegate void OnReciveEventDataDelegate(List<Event> Data);
        internal event OnReciveEventDataDelegate OnReciveEventDataEvent;

        internal delegate void OnReciveSingelEventDataDelegate(Event Data);
        internal event OnReciveSingelEventDataDelegate OnReciveSingelEventDataEvent;

        internal delegate void OnReciveLogMessageDelegate(LogMessage Data);
        internal event OnReciveLogMessageDelegate OnReciveLogMessageEvent;

        internal delegate void OnReciveReaderStateDelegate(ReaderState Data);
        internal event OnReciveReaderStateDelegate OnReciveReaderStateEvent;

        internal delegate void OnReciveUploadFileDelegate(UploadFile Data);
        internal event OnReciveUploadFileDelegate OnReciveUploadFileEvent;

        internal delegate void OnReciveVehicleListDelegate(List<NCommands.Vehicle> Data);
        internal event OnReciveVehicleListDelegate OnReciveVehicleListEvent;

        internal delegate void OnReciveCompanyCardCommandDelegate(CompanyCardCommand Data);

        internal delegate void OnReciveClientSettingsDelegate(ClientSettings Data);
        internal event OnReciveClientSettingsDelegate OnReciveClientSettingsEvent;

        internal delegate void OnReciveClientReportDelegate(ClientReport Data);
        internal event OnReciveClientReportDelegate OnReciveClientReportEvent;

        internal delegate void OnReciveAssistantListDelegate(List<NCommands.Assistant> Data);
        internal event OnReciveAssistantListDelegate OnReciveAssistantListEvent;


        /// <summary>
        /// Updatet den Datenkontainer für die Informationen zu einem Leser (Profil)
        /// PrefNo muss gesetzt sein
        /// Reader ist Pflicht
        /// State und Profilename sind optional
        /// </summary>
        internal void UpdateReaderState(string PrefNo, NCommands.ClientReader Reader, NCommands.ReaderStateRow State, string profilename)
        {
            // A null PrefNo is ignored. A null Reader removes the entry for that PrefNo. Otherwise
            // the entry is created or overwritten.
            if (PrefNo != null)
            {
                if (Reader != null)
                {
                    lock (PrefStatesLock)
                    {
                        if (!PrefStates.ContainsKey(PrefNo))
                        {
                            PrefStates[PrefNo] = new PrefToState()
                            {
                                PrefNo = PrefNo,
                                Reader = Reader,
                                State = State,
                                profile = profilename
                            };
                        }
                        else PrefStates[PrefNo].SetPrefState(Reader, State, profilename);
                    }
                    // Stamping LastPrefUpdate marks the reader states as changed, so CompChanges
                    // sends them.
                    this.LastPrefUpdate = DateTime.Now;

                }
                else
                {
                    //cleanup
                    if (PrefStates.ContainsKey(PrefNo))
                    {
                        lock (PrefStatesLock)
                        {
                            PrefStates.Remove(PrefNo);
                        }
                        this.LastPrefUpdate = DateTime.Now;
                    }
                }
            }
        }

        /// <summary>
        /// Internes Objekt zur zwischenspeicherung von Änderungen am Leser (Profil) Status
        /// zum übertragen der Änderungen an den Server.
        /// </summary>
        public class PrefToState
        {
            public NCommands.ClientReader Reader;
            public NCommands.ReaderStateRow State;

            public string PrefNo { get; set; }
            public string profile { get; set; }

            internal void SetPrefState(NCommands.ClientReader Reader, NCommands.ReaderStateRow State, string profile)
            {
                this.profile = profile;
                this.Reader = Reader;
                this.State = State;
            }

            internal ReaderStateEvent ToLocalTransContainer()
            {

                return new ReaderStateEvent() { type = "ReaderState", reader = this.Reader, readerstate = this.State, readerkey = this.PrefNo, profilename = DataHelper.GetSetStringValue(this.profile) };
            }
        }
        public Dictionary<string, PrefToState> PrefStates = new Dictionary<string, PrefToState>();
        public DateTime LastPrefUpdate = DateTime.MinValue;
        public DateTime LastPrefUpdateSend = DateTime.MinValue;
        /// <summary>
        /// The lock is static, so it is shared by all Client instances.
        /// </summary>
        private static object PrefStatesLock = new object();



        internal string Username { get; private set; }
        internal string Password { get; private set; }
        /// <summary>
        /// As in SetBaseAdress, the open state is captured before Close clears it, and the
        /// connection is reopened only if it was open.
        /// </summary>
        internal void SetCredentials(string Username, string Password)
        {
            if (this.Username != Username || this.Password != Password)
            {
                bool isOpen = _OpenIsCalled;
                if (connection != null) Close();
                this.Username = Username;
                this.Password = Password;
                if (connection != null)
                {
                    SetupConnection(this._LastIsTestMode);
                    if (isOpen) Open();
                }
            }
        }

        public bool ReadyToSend
        {
            get
            {
                // Unlike WriteData and SendData, this also needs Open to have been called, not
                // just an open socket.
                return this.connection != null && this._OpenIsCalled && this.connection.ReadyState == WebSocketState.Open ? true : false;
            }
        }

        /// <summary>
        /// Sendet ein Event direkt an den Server.
        /// connection Pflicht
        /// </summary>
        public bool SendEvent(Event @event)
        {
            return WriteData(PusherHelper.GetJsonFromObject(@event));
        }
        /// <summary>
        /// Sendet Liste von Events direkt an den Server.
        /// connection Pflicht
        /// </summary>
        public bool SendEvent(List<Event> @event)
        {
            return WriteData(PusherHelper.GetJsonFromObject(@event));
        }

        /// <summary>
        /// Sendet Textdaten vom Lokal-Client an den Server.
        /// </summary>
        public bool WriteData(string Data)
        {
            if (this.connection != null && this.connection.ReadyState == WebSocketState.Open)
            {
                try
                {
                    this.connection.Send(Data);
                    return true;
                }
                catch (Exception t) { DebugLog("SendData", "error", t); }
            }

            return false;
        }
        internal bool SendData(TransferConainter p)
        {
            return SendData(p.GetBytes());
        }
        internal bool SendData(byte[] p)
        {
            if (this.connection != null && this.connection.ReadyState == WebSocketState.Open)
            {
                try
                {
                    this.connection.Send(p);
                    return true;
                }
                catch (Exception t) { DebugLog("SendData", "error", t); }
            }

            return false;
        }



        public bool EnableReaderEvents = false;     //Client Reader Status erlauben
        public bool EnableConnectionCheck = false;  //Client Verbindung prüfen

        /// <summary>
        /// Erlaubt die Synchronisation der Leserzustände mit dem Server
        /// </summary>
        internal void SendReaderEvents(bool AllowSendEvents)
        {
            EnableReaderEvents = AllowSendEvents;
        }

        /// <summary>
        /// Erlaubt das verwalten der Verbindung innerhalb des Client
        /// </summary>
        internal void SetAllowCOnnection(bool AllowCOnnection)
        {
            EnableConnectionCheck = AllowCOnnection;
        }

        /// <summary>
        /// Gibt die Event Daten es übergebenen Struct as Key-Values UTF-BytesArray zurück
        /// </summary>
        internal byte[] GetEventData(Event @event)
        {
            return System.Text.UTF8Encoding.UTF8.GetBytes(PusherHelper.GetJsonFromObject(@event));
        }


        int _closedConCounts = 0;
        bool _logConStateSet = false;
        WebSocketState _logConState = WebSocketState.Closed;

        /// <summary>
        /// Verwaltet die Client-Informationen zur Verbindung und verschickt/empfängt Änderungen an die Leserstatusinformationen
        /// </summary>
        internal void CompChanges()
        {
            // The first call with checking enabled only records the socket state; the checks start
            // on later calls.
            if (EnableConnectionCheck)
                if (!_logConStateSet)
                {
                    if (connection != null)
                    {
                        _logConState = this.connection.ReadyState;
                        DebugLog("connection_state", _logConState + "");
                        _logConStateSet = true;
                    }
                }
                else
                {

                    if (connection != null)
                        if (_logConState != connection.ReadyState)
                        {
                            _logConState = connection.ReadyState;
                            DebugLog("connection_state change", _logConState + "");
                        }
                    try
                    {
                        if (connection != null)
                            if (_logConState == WebSocketState.Open && _OpenIsCalled)
                                if (DateTime.Now.Subtract(_lastping).TotalMinutes > 5)
                                {
                                    // _lastping is reset before reconnecting, so a failed
                                    // reconnect is retried only after another 5 minutes.
                                    _lastping = DateTime.Now;
                                    if (connection.ReadyState != WebSocketState.Closing
                                        && connection.ReadyState != WebSocketState.Closed)
                                    {
                                        DebugLog("ping_timeout", "reopen client");
                                        connection.CloseAsync();
                                        connection.Connect();
                                    }
                                }
                    }
                    catch (Exception x)
                    {
                        DebugLog("ping_timeout", "error", x);
                    }
                }

            if (EnableConnectionCheck && EnableReaderEvents)
            {
                try
                {

                    // Reconnects only after 20 calls that found the socket Closed while Open was
                    // requested; the counter then restarts.
                    if (connection != null && _OpenIsCalled && connection.ReadyState == WebSocketState.Closed)
                    {
                        _closedConCounts++;
                        if (_closedConCounts >= 20)
                        {
                            _closedConCounts = 0;
                            this.connection.Connect();
                        }
                    }

                    if (ReadyToSend)
                    {
                        // Sends only once the last change is more than 1 second old, so a burst of
                        // updates goes out as one event.
                        if (LastPrefUpdate == DateTime.MinValue || DateTime.Now.Subtract(LastPrefUpdate).TotalSeconds > 1)
                        {
                            if (LastPrefUpdateSend != this.LastPrefUpdate)
                            {
                                // The timestamp is taken before sending. A change made during the
                                // send leaves LastPrefUpdateSend behind, so it is sent on a later
                                // call.
                                DateTime tlast = this.LastPrefUpdate;
                                List<NCommands.ReaderStateRow> PrefState = new List<NCommands.ReaderStateRow>();

                                List<string> Keys = new List<string>();
                                lock (PrefStatesLock)
                                {
                                    // Keys are copied under the lock so the loop does not
                                    // enumerate the dictionary while it is being changed.
                                    Keys = this.PrefStates.Keys.ToList();
                                }

                                foreach (string prefNo in Keys)
                                {
                                    if (this.PrefStates.ContainsKey(prefNo))
                                        PrefState.Add(this.PrefStates[prefNo].State);
                                }

                                if (this.SendEvent(
                                    new Event()
                                    {
                                        @event = "ReaderState",
                                        time = DateTime.UtcNow,
                                        data = PusherHelper.GetJsonFromObject(PrefState.ToArray())
                                    })){
                                    // LastPrefUpdateSend is updated only on success; a failed send
                                    // is retried on a later call.
                                    LastPrefUpdateSend = tlast;
                                }
                            }
                        }
                    }
                }
                catch (Exception x)
                {
                    DebugLog("CompChanges.1", "error", x);
                }
            }
            else
            {
                // The same Closed-state reconnect counter runs when reader events are disabled.
                if (EnableConnectionCheck)
                    try
                    {

                        if (connection != null && _OpenIsCalled && connection.ReadyState == WebSocketState.Closed)
                        {
                            _closedConCounts++;
                            if (_closedConCounts >= 20)
                            {
                                _closedConCounts = 0;
                                this.connection.Connect();
                            }
                        }
                    }
                    catch (Exception x)
                    {
                        DebugLog("CompChanges.2", "error", x);
                    }
            }
        }

        bool _OpenIsCalled = false;

        void DebugLog(string fnc, string txt)
        {
            Internal.LogDebugMessage("[WSClient/" + Username + "/" + fnc + "]: " + (txt), Internal.SConfigurator != null && Internal.SConfigurator.logconnectionstate);
        }
        void DebugLog(string fnc, string txt, Exception exception)
        {
            Internal.LogDebugMessage("[WSClient/" + Username + "/" + fnc + "]: " + (txt), exception, Internal.SConfigurator != null && Internal.SConfigurator.logconnectionstate);
        }


        /// <summary>
        /// Öffnet den Client
        /// </summary>
        public void Open()
        {
            _lastping = DateTime.Now;
            DebugLog("Call", "Open");
            if (this.connection != null)
            {
                // The flag is set only if a connection exists, so calling Open before
                // SetupConnection does nothing.
                this._OpenIsCalled = true;
                this.connection.ConnectAsync();
            }
        }

        /// <summary>
        /// Schließt den Client
        /// </summary>
        public void Close()
        {
            DebugLog("Call", "Close");
            if (this.connection != null)
            {
                // The flag is cleared first, so the reconnect logic in CompChanges leaves a
                // deliberately closed connection alone.
                this._OpenIsCalled = false;
                if (this.connection.ReadyState != WebSocketState.Closing
                    && this.connection.ReadyState != WebSocketState.Closed)
                {
                    this.connection.CloseAsync();
                }
            }
        }
    }
}
