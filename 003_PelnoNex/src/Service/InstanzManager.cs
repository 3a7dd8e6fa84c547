/*
 * Central hub of the service. It owns the profile objects in Data and the reader managers in
 * SmartCards. It also owns two kinds of connections: reader clients on a named-pipe or TCP reader
 * server, and intercom clients on a local or WebSocket server. Start creates the per-queue command
 * workers, sets the initial warnings, starts each configured profile and only then opens the
 * servers; Stop sets _onstop first, so the disconnect callbacks that follow skip their side
 * effects. Reader clients and intercom clients must log in before most of their events are acted
 * on, and a successful login pushes the current config, reader states, connected readers and
 * profile states to that client. Warnings live in CfgWarnList and are pushed only when their
 * signature changes. RecheckReaders reconciles reader managers with the reader finder and the
 * config, then feeds per-profile reachable and unreachable reader lists into UpdateReaders.
 */
using System;
using DDDClass = nav.DDD.DDDClass;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using PelnoNex.Service.InterCom;
using PelnoNex.Service.Connections;
using PelnoNex.Service.Config;
using PelnoNex;
using FenveNor.Tacho.Commands;
using PelnoNex.Service.WebSockets;
using FenveNor.Tacho.NCommands;
using static PelnoNex.Service.Client;
using static PelnoNex.Service.InterCom.InterStructcs;
using FenveNor.Tacho;
using mivevio.reader.api;
using mivevio.reader.api.Model;
using mivevio.reader.api.Data;
using mivevio.reader.api.App.Helpers;
using System.Windows.Forms;
using Event = FenveNor.Tacho.Commands.Event;
using JsonData = PelnoNex.Service.InterCom.InterStructcs.JsonData;
using Assistant = FenveNor.Tacho.NCommands.Assistant;
using ClientReader = FenveNor.Tacho.NCommands.ClientReader;
using ReaderState = mivevio.reader.api.Model.ReaderState;
using ReaderStateRow = FenveNor.Tacho.NCommands.ReaderStateRow;
using SmartCardCommand = mivevio.reader.api.Model.SmartCardCommand;
using Vehicle = FenveNor.Tacho.NCommands.Vehicle;
using CommandAcknowledgment = FenveNor.Tacho.Commands.CommandAcknowledgment;
using MultiTransferContainer = PelnoNex.Service.InterCom.InterStructcs.MultiTransferContainer;

namespace PelnoNex.Service
{
	internal class InstanzManager
	{
        /// <summary>
        /// Queue index the next reader manager receives in InitReader; it is advanced there after
        /// each assignment and wrapped back to 0 when it reaches c_maxReaderThreads, so readers
        /// spread round-robin over the queues.
        /// </summary>
        int c_SmartCardsThreadHandler;
        /// <summary>
        /// Number of command queues and worker threads that Start creates. Valid queue indices are
        /// 0 up to this value minus one, and every reader manager's ThreadHandler must fall in that
        /// range because the queue dictionaries are indexed with it directly.
        /// </summary>
        int c_maxReaderThreads = 5;
        /// <summary>
        /// Reader managers keyed by reader index as listed by the reader finder. InitReader adds
        /// entries and RecheckReaders removes them, both under a lock on this dictionary. The
        /// command and event paths look readers up here and ignore any index that is missing.
        /// </summary>
        Dictionary<string, SmartCardManager> SmartCards = new Dictionary<string, SmartCardManager>();
        /// <summary>
        /// Worker threads keyed by queue index; each one runs ScCommandDataHandlerThread with its
        /// own index and is the only consumer of the matching queue in sccommanderData.
        /// </summary>
        Dictionary<int, System.Threading.Thread> sccommanderThreads = new Dictionary<int, System.Threading.Thread>();
        /// <summary>
        /// Pending smart card commands per queue index. Producers (PerformCardCommand,
        /// DirectAddScCommand) and the consumer thread lock the queue object itself, so each queue
        /// has its own lock.
        /// </summary>
        Dictionary<int, Queue<SmartCardCommandData>> sccommanderData = new Dictionary<int, Queue<SmartCardCommandData>>();


        /// <summary>
        /// Worker loop for one queue. It polls every 100 ms while Internal.ThreadsActive is set;
        /// when the queue holds items it drains them one by one, sending each command to its reader
        /// endpoint as a "smartcardcommand" event, and returns to polling once the queue is empty.
        /// The queue index comes in as the thread start argument set in Start.
        /// </summary>
        void ScCommandDataHandlerThread(object thid)
        {
            int ThreadHandler = (int)thid;
            while (Internal.ThreadsActive)
            {
                if (sccommanderData[ThreadHandler].Count > 0)
                {
                    while (Internal.ThreadsActive)
                    {
                        try
                        {
                            SmartCardCommandData ds;
                            // The dequeue runs under the queue's lock because PerformCardCommand
                            // and DirectAddScCommand enqueue from other threads at the same time.
                            lock (sccommanderData[ThreadHandler]) ds = sccommanderData[ThreadHandler].Dequeue();
                            // Commands whose reader index is blank, or whose reader has been
                            // removed from SmartCards since they were queued, are dropped without
                            // a reply.
                            if (ds != null && (!string.IsNullOrWhiteSpace(ds.readerindex)) && SmartCards.ContainsKey(ds.readerindex))
                            {
                                // A handler given with the command wins over the reader's linked
                                // endpoint. Example: readerhandler "h7" sends to "h7" even if the
                                // reader is linked to "h2"; with readerhandler blank it goes to
                                // "h2", and with both blank nothing is sent.
                                string endpoint = (!string.IsNullOrWhiteSpace(ds.readerhandler)) ? ds.readerhandler : SmartCards[ds.readerindex].LinkedEndpoint;
                                if ((!string.IsNullOrWhiteSpace(endpoint)))
                                    SendReaderEvent(endpoint, "smartcardcommand", ds.command);
                            }
                        }
                        catch (Exception e)
                        {
                            // Exceptions are logged and the loop goes on, so one failing command
                            // does not end the worker thread.
                            Internal.LogErrorMessage("error on ScCommandDataHandlerThread(" + ThreadHandler.ToString() + ")", e, true);
                        }
                        // Stopping the inner loop on an empty queue returns control to the outer
                        // loop and its 100 ms sleep instead of spinning.
                        if (sccommanderData[ThreadHandler].Count == 0) break;
                        if (!Internal.ThreadsActive) break;
                    }
                }
                if (!Internal.ThreadsActive) break;
                System.Threading.Thread.Sleep(100);
            }
        }
        /// <summary>
        /// Enqueues a prepared command straight onto a given queue, bypassing reader lookup.
        /// ThreadHandler must be an index created by Start; any other value makes the dictionary
        /// indexer throw.
        /// </summary>
        internal void DirectAddScCommand(int ThreadHandler, SmartCardCommandData data)
        {
            lock (sccommanderData[ThreadHandler]) sccommanderData[ThreadHandler].Enqueue(data);
        }
        internal bool CheckReaderExists(string ReaderIndex)
        {
            return SmartCards.ContainsKey(ReaderIndex);
        }


        /// <summary>
        /// Passes a smart card frame on to the reader manager for inspection; an unknown reader
        /// index is silently ignored.
        /// </summary>
        internal void InsepectSmartCardFrameForG1Ident(string ReaderIndex, SmartCardCommand frame)
        {
            if (SmartCards.ContainsKey(ReaderIndex))
            {
                SmartCards[ReaderIndex].InsepectSmartCardFrameForG1Ident(frame);
            }
        }

        /// <summary>
        /// Resolves which reader a smart card command targets and either answers it at once or
        /// queues it. The result is always the same command object; finalized is set to true only
        /// when it already carries a response or an error, otherwise the real answer is sent later
        /// by the queue worker to the chosen endpoint. overwritereaderhandler, if not blank,
        /// becomes the endpoint for that reply.
        /// </summary>
        internal SmartCardCommand PerformCardCommand(SmartCardCommand command, string overwritereaderhandler, ref bool finalized)
        {
            string readerindex = "";
            // usereader is tried before reader_reference; each counts only if it names a reader
            // present in SmartCards. Example: usereader "r9" unknown and reader_reference "r1"
            // known gives readerindex "r1"; neither known leaves it empty and yields
            // "readernotfound".
            if (!string.IsNullOrWhiteSpace(command.usereader) && SmartCards.ContainsKey(command.usereader))
            {
                readerindex = command.usereader;
            }
            else if (!string.IsNullOrWhiteSpace(command.reader_reference) && SmartCards.ContainsKey(command.reader_reference))
            {
                readerindex = command.reader_reference;
            }

            if (!string.IsNullOrWhiteSpace(readerindex))
            {
                if (!string.IsNullOrWhiteSpace(command.type))
                {
                    // The type is upper-cased before comparison, so clients may send it in any
                    // case.
                    string cmd = command.type.ToUpper();
                    int readerHandler = SmartCards[readerindex].ThreadHandler;
                    if (cmd == ComparableSmartCardCommandTypes.GetATR)
                    {
                        // An ATR request is answered from the cached reader state when that state
                        // holds an ATR, avoiding a round trip to the reader; without one it is
                        // queued like any other command.
                        if (SmartCards[readerindex].ReaderState != null && SmartCards[readerindex].ReaderState.ShouldSerializeatr())
                        {
                            command.response = SmartCards[readerindex].ReaderState.atr;
                            finalized = true;
                        }
                        else
                        {
                            // Queued on the reader's own queue, so commands for one reader are
                            // processed in arrival order by a single worker.
                            lock (sccommanderData[readerHandler]) sccommanderData[readerHandler].Enqueue(new SmartCardCommandData() { readerindex = readerindex, readerhandler = overwritereaderhandler, command = command });
                        }
                    }
                    else
                    {
                        lock (sccommanderData[readerHandler]) sccommanderData[readerHandler].Enqueue(new SmartCardCommandData() { readerindex = readerindex, readerhandler = overwritereaderhandler, command = command });
                    }
                }
                else
                {
                    // A known reader but no command type: the command comes back finalized with
                    // this error and nothing is queued.
                    command.error = "norequesttype";
                    finalized = true;
                }
            }
            else
            {
                command.error = "readernotfound";
                finalized = true;
            }
            return command;
        }

        /// <summary>
        /// Creates a reader manager for an index not yet known and assigns it a queue round-robin.
        /// Example with five queues: the first five readers get queues 0 to 4, the sixth wraps to
        /// 0, the seventh gets 1. An index already present is left untouched, including its queue.
        /// </summary>
        private void InitReader(string index, ExtReaderList Entry)
        {
            if (!SmartCards.ContainsKey(index))
            {
                // The manager is created and its queue counter advanced under the dictionary lock,
                // matching the locked removal in RecheckReaders.
                lock (SmartCards)
                {
                    SmartCards[index] = new SmartCardManager(index, this);

                    SmartCards[index].SetThreadHandler(c_SmartCardsThreadHandler);
                    SmartCards[index].SetReader(Entry);
                    c_SmartCardsThreadHandler++;
                    if (c_SmartCardsThreadHandler >= c_maxReaderThreads) c_SmartCardsThreadHandler = 0;
                }
            }
        }
        /// <summary>
        /// Running profiles keyed by profile index from the configuration; nearly every
        /// profile-scoped call checks ContainsKey here first and does nothing for an unknown
        /// profile.
        /// </summary>
        private Dictionary<string, InstanzClass> Data = new Dictionary<string, InstanzClass>();
        object LObj = new object();
        private RemoteServer _RemoteServer;
        internal DateTime LastSaved = DateTime.Now;
        internal DateTime LastUpdate = DateTime.Now;
        private DateTime LastUpdateTime = DateTime.MinValue;
        /// <summary>
        /// Connected reader clients keyed by connection handle. An entry exists from connect until
        /// disconnect, but only entries with Registered set (after a successful "login") get smart
        /// card and state events handled.
        /// </summary>
        Dictionary<string, ReaderClient> _readersClients = new Dictionary<string, ReaderClient>();
        /// <summary>
        /// Per-profile lists of configured readers the finder cannot see, as last passed to
        /// UpdateReaders; Start and profile creation read this so a profile begins with the current
        /// list.
        /// </summary>
        Dictionary<string, List<string>> InstToUnAvReaders = new Dictionary<string, List<string>>();
        /// <summary>
        /// Per-profile lists of reachable readers, including dynamically linked ones, as last
        /// computed by RecheckReaders.
        /// </summary>
        Dictionary<string, List<string>> InstToAvReaders = new Dictionary<string, List<string>>();

        MivevioReaderTcpServer _ReaderTcpServer;
        MivevioReaderLocalServer _ReaderLocalServer;
        /// <summary>
        /// Starts the remote intercom server once, when remote listening is enabled in the general
        /// config or a remote port is set in the service configurator, and it is not disabled
        /// there. The null check keeps a second call from creating another server.
        /// </summary>
        private void RunRemComServers()
        {
            if (Internal.CfgMan.GenCfg.rem_listen || Internal.SConfigurator.remoteserverport > 0)
            {
                if (_RemoteServer == null && !Internal.SConfigurator.disableremoteserver)
                {
                    _RemoteServer = new RemoteServer();
                    // Host is assigned on the type, not the instance, before Start so the server
                    // can call back into this manager.
                    RemoteServer.Host = this;
                    _RemoteServer.OnNotifyEvent += new RemoteServer.NotifyDelegate(Notify);

                    _RemoteServer.Start();
                }
            }
        }
        /// <summary>
        /// Stops the remote server and clears the field so RunRemComServers can start a fresh one
        /// later.
        /// </summary>
        private void StopRemComServers()
        {
            if (_RemoteServer != null)
            {
                _RemoteServer.Stop();
                _RemoteServer = null;
            }
        }
        /// <summary>
        /// Returns true as soon as any listed profile exists and reports a real connection. The
        /// list is copied first, and an exception from one profile is swallowed so the next one is
        /// still checked; an empty list gives false.
        /// </summary>
        public bool IsOneConnected(List<string> pids)
        {
            List<string> l_ = pids.ToList();
            foreach (string p in l_)
            {
                try
                {
                    if (Data.ContainsKey(p) && Data[p].IsRealConnected())
                        return true;
                }
                catch { }
            }
            return false;
        }
        /// <summary>
        /// Tries the listed profiles in order and stops at the first connected one whose SendEvent
        /// succeeds. A connected profile that fails to send does not end the search; false means no
        /// profile accepted the event.
        /// </summary>
        public bool SendEventToOne(List<string> pids, Event @event)
        {
            foreach (string p in pids)
            {
                if (Data.ContainsKey(p) && Data[p].IsRealConnected())
                {
                    if (Data[p].SendEvent(@event))
                        return true;
                }
            }
            return false;
        }
        /// <summary>
        /// Same search as the single-event overload, with a batch of events sent in one call to the
        /// profile.
        /// </summary>
        public bool SendEventToOne(List<string> pids, List<Event> @event)
        {
            foreach (string p in pids)
            {
                if (Data.ContainsKey(p) && Data[p].IsRealConnected())
                {
                    if (Data[p].SendEvent(@event))
                        return true;
                }
            }
            return false;
        }
        /// <summary>
        /// State of one reader client connection: which server it came through, whether it has
        /// logged in, its login data, and the warnings it has raised, keyed by warning key.
        /// </summary>
        internal class ReaderClient
        {
            public string Handler { set; get; }
            public bool LocalServer { set; get; }
            public string Index { set; get; }
            public bool Registered { set; get; }
            public DateTime ConnectedSince { set; get; }
            public LoginForClient ClientLogonForClient { get; set; }
            public Login ClientLogon { get; set; }
            /// <summary>
            /// Stores the login and derives the view sent to intercom clients, stamping it with the
            /// connection type ("namedpipe" or "tcp", from LocalServer) and this connection's
            /// handle.
            /// </summary>
            internal void SetLogon(Login data)
            {
                ClientLogon = data;
                ClientLogonForClient = ClientLogon.GetLoginForClient();
                ClientLogonForClient.contype = (LocalServer ? "namedpipe" : "tcp");
                ClientLogonForClient.conhandle = Handler;
            }

            /// <summary>
            /// Warnings this reader client contributed to CfgWarnList; RemoveReaderClient uses the
            /// keys to take them out again when the client disconnects.
            /// </summary>
            public Dictionary<string, WarnEntry> WarnData { get; set; }
            /// <summary>
            /// Keeps one warning per reported instance under the key "&lt;index&gt;.fatalerror".
            /// Only the fatal error "initsmartcardservice" creates it; any other fatal error, or
            /// none, removes it. Example: index "r1" with that error and no existing entry adds
            /// "r1.fatalerror" to WarnData and to add_keys; a later state for "r1" without an error
            /// removes it and adds the key to rem_keys. The caller uses both lists to update
            /// CfgWarnList.
            /// </summary>
            internal void UpdateState(InstanceState state, ref List<string> add_keys, ref List<string> rem_keys)
            {
                if (!string.IsNullOrWhiteSpace(state.fatalerror))
                {
                    if (state.fatalerror == "initsmartcardservice")
                    {
                        if (!(WarnData.ContainsKey(state.index + ".fatalerror")))
                        {
                            add_keys.Add(state.index + ".fatalerror");
                            WarnData[state.index + ".fatalerror"] = new WarnEntry() { before = state.index + ": ", untranslated = TService.GetText("Schwerer Fehler beim Start des Dienstes: Kein Smartcard zugriff möglich.") };
                        }
                    }
                    else
                    {
                        if (WarnData.ContainsKey(state.index + ".fatalerror"))
                        {
                            WarnData.Remove(state.index + ".fatalerror");
                            rem_keys.Add(state.index + ".fatalerror");
                        }
                    }
                }
                else { 
                    if (WarnData.ContainsKey(state.index + ".fatalerror"))
                        {
                        WarnData.Remove(state.index + ".fatalerror");
                        rem_keys.Add(state.index + ".fatalerror");
                    }
                }
            }
            /// <summary>
            /// Applies the single-state rule to each state in a list; a null list changes nothing.
            /// </summary>
            internal void UpdateState(List<InstanceState> states, ref List<string> add_keys, ref List<string> rem_keys)
            {
                if (!(states == null))
                {
                    foreach (InstanceState state in states)
                    {
                        UpdateState(state, ref add_keys, ref rem_keys);
                    }
                }
            }
        }
        /// <summary>
        /// Drops a reader client and undoes what it contributed. Unless the service is stopping, it
        /// removes the client's readers from the finder, takes its warnings out of CfgWarnList and,
        /// if it had logged in, tells intercom clients it left. It then recomputes the
        /// "noreaderclients" warning from the remaining registered clients and pushes warnings if
        /// anything changed. An unknown handle does nothing.
        /// </summary>
        private void RemoveReaderClient(string Handler)
        {
            Internal.LogDebugMessage("call remove_reader_client handler[" + Handler + "] inlist[" + _readersClients.ContainsKey(Handler).ToString() + "]", true);
            if (_readersClients.ContainsKey(Handler))
            {
                // During Stop these side effects are skipped, so shutting down does not broadcast
                // removals or rebuild warnings for every client.
                if(!_onstop)
                    Internal.ReaderFinder.RemReaders(Handler);

                bool warningsupdated = false;

                // Only keys present in CfgWarnList are removed; keys owned by this client but
                // already cleared elsewhere are simply skipped.
                if (!_onstop && _readersClients[Handler].WarnData.Count > 0)
                {
                    foreach (string key in _readersClients[Handler].WarnData.Keys)
                    {
                        if (CfgWarnList.ContainsKey(key))
                        {
                            CfgWarnList.Remove(key);
                        }
                    }
                    warningsupdated = true;
                }
                if (!_onstop && _readersClients[Handler].Registered)
                {
                    ChangeReaderLogonState("remove", _readersClients[Handler].ClientLogonForClient);
                }
                
                lock (_readersClients)
                {
                    // The leaving client is excluded from the count, so removing the last
                    // registered client brings back the "noreaderclients" warning. Example:
                    // clients A (registered) and B (registered), removing A counts 1 and clears
                    // the warning; removing B afterwards counts 0 and sets it.
                    int countreaderused = 0;
                    foreach (KeyValuePair<string, ReaderClient> e in _readersClients)
                    {
                        if (e.Key != Handler && e.Value.Registered) countreaderused++;
                    }
                    if (countreaderused == 0)
                    {
                        if (!CfgWarnList.ContainsKey("noreaderclients"))
                        {
                            warningsupdated = true;
                            CfgWarnList["noreaderclients"] = new WarnEntry() { untranslated = TService.GetText("Es sind noch keine SmartCardReader verbunden!") };
                        }
                    }
                    else
                    {
                        if (CfgWarnList.ContainsKey("noreaderclients"))
                        {
                            CfgWarnList.Remove("noreaderclients");
                            warningsupdated = true;
                        }
                    }
                    _readersClients.Remove(Handler);
                }
                // Warnings are pushed after the lock is released, and only when this removal
                // changed them.
                if (warningsupdated) UpdateCfgWarnungs();
            }
        }
        /// <summary>
        /// Tags the client view with the change type ("add" or "remove") and sends it as a
        /// ConReadersStateEvent to every intercom client, with no profile filter.
        /// </summary>
        internal void ChangeReaderLogonState(string ev_type, LoginForClient loginForClient)
        {
            loginForClient.eventtype = ev_type;
            iSendDataToProfil(null, new TransferConainter(InterComCommandCode.JSONContainer, GetEventData(new Event() { @event = "ConReadersStateEvent", time = DateTime.UtcNow, data = PusherHelper.GetJsonFromObject(loginForClient) })));
        }
        /// <summary>
        /// Sends one event to a reader client through the server it connected on. Data is
        /// serialized to compact JSON; null data sends the event name alone. The client must be
        /// registered unless ignoreloggedin is true, which is how the login request reaches a fresh
        /// connection. Returns the server's result, or false when the handle is empty or unknown,
        /// the client is not registered, or the needed server is not running.
        /// </summary>
        internal bool SendReaderEvent(string Handler, string ev_index, object ev_data, bool ignoreloggedin = false)
        {
            if (!(string.IsNullOrEmpty(Handler)))
            {
                if (_readersClients.ContainsKey(Handler))
                {
                    mivevio.reader.api.Model.Event b = new mivevio.reader.api.Model.Event() { @event = ev_index };
                    if (!(ev_data == null))
                    {
                        b.data = JsonHelper.SerializeObjectAsMinJsonString(ev_data);
                    }
                    if (ignoreloggedin || _readersClients[Handler].Registered)
                    {
                        if (_readersClients[Handler].LocalServer)
                        {
                            if (_ReaderLocalServer != null)
                            {
                                return _ReaderLocalServer.SendEvent(b, Handler);
                            }
                        }
                        else if (_ReaderTcpServer != null)
                        {
                            return _ReaderTcpServer.SendEvent(b, Handler);
                        }
                    }
                    else
                    {
                        Internal.LogWarnMessage("SendReaderEvent to " + Handler + " faild (not registered)", true);
                    }
                }
                else
                {
                    Internal.LogWarnMessage("SendReaderEvent to " + Handler + " faild (client offline)", true);
                }
            }
            return false;
        }
        /// <summary>
        /// Sets up a new reader connection. Connections arriving during Stop are ignored. Any old
        /// entry under the same handle is removed first so its warnings and registration do not
        /// carry over. The new entry starts unregistered, and a login request is sent with
        /// ignoreloggedin set because the client cannot pass the registration check yet.
        /// </summary>
        internal void iOnReaderConnect(string Handler, bool namedpipe)
        {
            if (_onstop) return;
            RemoveReaderClient(Handler);
            lock (_readersClients)
            {
                _readersClients[Handler] = new ReaderClient() { Handler = Handler, LocalServer = namedpipe, Index = null, ConnectedSince = DateTime.Now, WarnData = new Dictionary<string, WarnEntry>() };
            }
            SendReaderEvent(Handler, "request.login", new LoginRequest() { contype = namedpipe ? "namedpipe" : "tcp", conhandle = Handler }, true);
        }
        internal void iOnReaderDisconnect(string Client, bool namedpipe)
        {
            RemoveReaderClient(Client);
        }
        /// <summary>
        /// Server errors from the reader servers are accepted and not acted on.
        /// </summary>
        internal void iOnReaderServerError(Exception exception, bool namedpipe)
        {

        }
        /// <summary>
        /// Handles a batch of events from a reader client. Smart card, identification and state
        /// events are acted on only for a registered client; "ping.server" and "login" are handled
        /// for any known connection. Events from an unknown handle, or any event while stopping,
        /// are ignored. Replies go back through the sending connection object.
        /// </summary>
        internal void iOnReciveReaderServerEvent(string handler, bool namedpipe, List<mivevio.reader.api.Model.Event> events, Connections.IBaseClientConnection sender)
        {
            if (_onstop) return;
            foreach (mivevio.reader.api.Model.Event ev in events)
            {
                if (_readersClients.ContainsKey(handler))
                {
                    if (_readersClients[handler].Registered)
                    {
                        if (ev.@event == "smartcardcommand")
                        {
                            SmartCardCommand reqCommand = JsonHelper.DeserializeToClass<SmartCardCommand>(ev.data);
                            bool finalized = false;
                            // As in PerformCardCommand, usereader is tried before
                            // reader_reference. The reader manager decides whether it can answer
                            // now; only a finalized result is sent back here, otherwise the answer
                            // comes later by another path.
                            if (!string.IsNullOrWhiteSpace(reqCommand.usereader) && SmartCards.ContainsKey(reqCommand.usereader))
                            {
                                SmartCardCommand sendCommand = SmartCards[reqCommand.usereader].OnInSmartCardCommand(handler, reqCommand, ref finalized);
                                if (finalized)
                                {
                                    sender.SendReaderEvent(handler, "smartcardcommand", sendCommand);
                                }
                            }
                            else if (!string.IsNullOrWhiteSpace(reqCommand.reader_reference) && SmartCards.ContainsKey(reqCommand.reader_reference))
                            {
                                SmartCardCommand sendCommand = SmartCards[reqCommand.reader_reference].OnInSmartCardCommand(handler, reqCommand, ref finalized);
                                if (finalized)
                                {
                                    sender.SendReaderEvent(handler, "smartcardcommand", sendCommand);
                                }
                            }
                        }
                        // The update variant below differs only in the flag passed to
                        // HandleCardIdentificationState (false here, true there).
                        if (ev.@event == "cardidentification")
                        {
                            CardIdentificationState e = JsonHelper.DeserializeToClass<CardIdentificationState>(ev.data);
                            if (!string.IsNullOrWhiteSpace(e.index) && SmartCards.ContainsKey(e.index))
                            {
                                SmartCards[e.index].HandleCardIdentificationState(e, false);
                            }
                        }
                        if (ev.@event == "cardidentificationupdate")
                        {
                            CardIdentificationState e = JsonHelper.DeserializeToClass<CardIdentificationState>(ev.data);
                            if (!string.IsNullOrWhiteSpace(e.index) && SmartCards.ContainsKey(e.index))
                            {
                                SmartCards[e.index].HandleCardIdentificationState(e, true);
                            }
                        }
                        if (ev.@event == "instance.state")
                        {
                            List<string> add_keys = new List<string>();
                            List<string> rem_keys = new List<string>();
                            // The payload may be a JSON array of states or a single object; a
                            // leading "[" selects the list form. The same test is used for
                            // "reader.state".
                            if (ev.data.StartsWith("["))
                            {
                                List<InstanceState> states = PusherHelper.Deserialize<List<InstanceState>>(ev.data);
                                foreach (InstanceState e in states)
                                {
                                    // Each state is first passed to the reader finder under this
                                    // connection's handle, then the client's warning bookkeeping
                                    // runs on the whole list.
                                    Internal.ReaderFinder.PerformReaders(handler, e.index, e);
                                }
                                _readersClients[handler].UpdateState(states, ref add_keys, ref rem_keys);

                                if (Internal.SConfigurator.logreaderstate)
                                    Internal.LogDebugMessage("READER[" + ev.@event + "]: " + JsonHelper.SerializeObjectAsJsonString(states), true);
                            }
                            else
                            {
                                InstanceState e = JsonHelper.DeserializeToClass<InstanceState>(ev.data);
                                Internal.ReaderFinder.PerformReaders(handler, e.index, e);
                                _readersClients[handler].UpdateState(e, ref add_keys, ref rem_keys);

                                if (Internal.SConfigurator.logreaderstate)
                                    Internal.LogDebugMessage("READER[" + ev.@event + "]: " + JsonHelper.SerializeObjectAsJsonString(e), true);
                            }
                            // New warning keys are copied from the client's WarnData into the
                            // shared CfgWarnList and removed keys are deleted there; the push to
                            // intercom clients happens once per event, and only if some key
                            // changed.
                            if (add_keys.Count > 0 || rem_keys.Count > 0)
                            {
                                foreach (string key in add_keys)
                                {
                                    if (_readersClients[handler].WarnData.ContainsKey(key))
                                    {
                                        CfgWarnList[key] = _readersClients[handler].WarnData[key];
                                    }
                                }
                                foreach (string key in rem_keys)
                                {
                                    if (CfgWarnList.ContainsKey(key))
                                    {
                                        CfgWarnList.Remove(key);
                                    }
                                }
                                UpdateCfgWarnungs();
                            }
                        }
                        if (ev.@event == "reader.state")
                        {
                            if (ev.data.StartsWith("["))
                            {
                                List<ReaderState> states = PusherHelper.Deserialize<List<ReaderState>>(ev.data);
                                foreach (ReaderState e in states)
                                {
                                    Internal.ReaderFinder.PerformReaders(handler, e.instance, e);
                                }
                                if (Internal.SConfigurator.logreaderstate)
                                    Internal.LogDebugMessage("READER[" + ev.@event + "]: " + JsonHelper.SerializeObjectAsJsonString(states), true);
                            }
                            else
                            {
                                ReaderState e = JsonHelper.DeserializeToClass<ReaderState>(ev.data);
                                Internal.ReaderFinder.PerformReaders(handler, e.instance, e);
                                if (Internal.SConfigurator.logreaderstate)
                                    Internal.LogDebugMessage("READER[" + ev.@event + "]: " + JsonHelper.SerializeObjectAsJsonString(e), true);
                            }
                        }
                    }
                    // Answered for any known connection, registered or not, so a client can check
                    // the server before it logs in.
                    if (ev.@event == "ping.server")
                    {
                        sender.SendReaderEvent(handler, "pong.server", null);
                    }
                    if (ev.@event == "login")
                    {
                        Login value = JsonHelper.DeserializeToClass<Login>(ev.data);

                        LoginResponse resp = new LoginResponse();
                        // A missing login or one without an index gets state "error"; otherwise
                        // resp.state stays empty unless authentication fails, and empty means
                        // accepted.
                        if (value != null && (!string.IsNullOrWhiteSpace(value.index)))
                        {
                            // Named-pipe clients skip the token check. TCP clients must send a
                            // token equal to the configured reader token, and a blank configured
                            // token rejects every TCP client. Example: configured "abc", sent
                            // "abc" passes; sent "abd", or nothing sent, gives "unauth".
                            if (!namedpipe)
                            {
                                if (!string.IsNullOrWhiteSpace(value.authtoken))
                                {
                                    if (!string.IsNullOrWhiteSpace(Internal.CfgMan.ExtReaderAuthToken))
                                    {
                                        if (value.authtoken != Internal.CfgMan.ExtReaderAuthToken) resp.state = "unauth";
                                    }
                                    else { resp.state = "unauth"; }
                                }
                                else { resp.state = "unauth"; }
                            }

                            // Only an accepted login stores the logon data and replaces the
                            // response with a fresh one filled by GetWithEnvoiments before marking
                            // it "ready".
                            if (string.IsNullOrWhiteSpace(resp.state))
                            {
                                _readersClients[handler].SetLogon(value);
                                resp = LoginResponse.GetWithEnvoiments();
                                resp.state = "ready";
                            }
                        }
                        else
                        {
                            resp.state = "error";
                        }
                        sender.SendReaderEvent(handler, "login.response", resp);
                        // The response is sent before any close, so a rejected client still learns
                        // why it was dropped.
                        if (resp.state != "ready")
                        {
                            sender.CloseConnection(handler);
                        }
                        else
                        {
                            
                            // Registration happens after the response is sent; from here on this
                            // client's smart card and state events are processed, it is announced
                            // to intercom clients, and the first registered client clears the
                            // "noreaderclients" warning.
                            _readersClients[handler].Registered = true;
                            ChangeReaderLogonState("add", _readersClients[handler].ClientLogonForClient);

                            if (CfgWarnList.ContainsKey("noreaderclients"))
                            {
                                CfgWarnList.Remove("noreaderclients");
                                UpdateCfgWarnungs();
                            }
                        }
                    }
                }
            }
        }
        /// <summary>
        /// Starts the local reader server once unless it is disabled, wiring its notifications into
        /// Notify; RunComServers calls this only on non-Unix platforms.
        /// </summary>
        void RunLocalReadersServer()
        {
            if (_ReaderLocalServer == null && !Internal.SConfigurator.disablelocalserver)
            {
                _ReaderLocalServer = new MivevioReaderLocalServer();
                _ReaderLocalServer.Host = this;
                _ReaderLocalServer.OnNotifyEvent += new Connections.IBaseClientConnection.NotifyDelegate(Notify);
                _ReaderLocalServer.Start();
            }
        }
        void StopLocalReadersServers()
        {
            if (_ReaderLocalServer != null)
            {
                _ReaderLocalServer.Stop();
                _ReaderLocalServer = null;
            }
        }
        /// <summary>
        /// Starts the TCP reader server once, when remote readers are enabled in the general config
        /// or a reader port is set, unless that server is disabled.
        /// </summary>
        void RunTcpReadersServer()
        {
            if (Internal.CfgMan.GenCfg.remreaders || Internal.SConfigurator.readerremoteserverport > 0)
            {
                if (_ReaderTcpServer == null && !Internal.SConfigurator.disablereaderremoteserver)
                {
                    _ReaderTcpServer = new MivevioReaderTcpServer();
                    _ReaderTcpServer.Host = this;
                    _ReaderTcpServer.OnNotifyEvent += new Connections.IBaseClientConnection.NotifyDelegate(Notify);
                    _ReaderTcpServer.Start();
                }
            }
        }
        void StopTcpReadersServers()
        {
            if (_ReaderTcpServer != null)
            {
                _ReaderTcpServer.Stop();
                _ReaderTcpServer = null;
            }
        }

        /// <summary>
        /// Local servers (for readers and for intercom clients) are started only when the OS
        /// platform is not Unix; the local intercom server also obeys the same disable flag as the
        /// local reader server.
        /// </summary>
        private void RunComServers()
        {
            if (!((Environment.OSVersion.Platform.Equals(PlatformID.Unix))))
            {
                RunLocalReadersServer();

                if (_LocalServer == null && !Internal.SConfigurator.disablelocalserver)
                {
                    _LocalServer = new LocalServer();
                    _LocalServer.Host = this;
                    _LocalServer.OnNotifyEvent += new LocalServer.NotifyDelegate(Notify);
                    _LocalServer.Start();
                }
            }
        }
        /// <summary>
        /// Stops both local servers and clears their fields so a later start creates new ones.
        /// </summary>
        private void StopComServers()
        {
            StopLocalReadersServers();
            if (_LocalServer != null)
            {
                _LocalServer.Stop();
                _LocalServer = null;
            }
        }

        internal bool Load = false;
        /// <summary>
        /// Brings the manager up in a fixed order: recreate the data importer, create the command
        /// queues and their workers, set the startup warnings, start each configured profile with
        /// the importer's uploader locked, create the command interpreter once, refresh the reader
        /// warning, open the servers, and finally set _ReqStart. fatalreaderex, when not null, adds
        /// the fatal smart card warning.
        /// </summary>
        internal void Start(Exception fatalreaderex)
        {
            // Cleared first so connection and disconnect handlers behave normally again after an
            // earlier Stop.
            _onstop = false;
            if (Internal.ConsumerDataImporter != null) { Internal.ConsumerDataImporter.Stop(); }
            Internal.ConsumerDataImporter = new Worker.ConsumerDataImporter();
            Internal.ConsumerDataImporter.Start(this);

            // Queues are created before the threads start, because a worker indexes its queue as
            // soon as it runs; calling Start again replaces queues and threads with new ones.
            for (int tid = 0; tid < c_maxReaderThreads; tid++)
            {
                sccommanderData[tid] = new Queue<SmartCardCommandData>();
                sccommanderThreads[tid] = new System.Threading.Thread(ScCommandDataHandlerThread);
                sccommanderThreads[tid].IsBackground = true;
                sccommanderThreads[tid].Start(tid);
            }

            // "cfgprofiles" is recomputed: removed, then set again only when no profile is
            // configured.
            if (CfgWarnList.ContainsKey("cfgprofiles")) CfgWarnList.Remove("cfgprofiles");
            if (Internal.CfgMan.Instanzes.Count == 0)
            {
                CfgWarnList["cfgprofiles"] = new WarnEntry() { untranslated = TService.GetText("Es sind noch keine Konfigurationsprofile eingerichtet!") };
            }
            if (!(fatalreaderex == null))
            {
                CfgWarnList["fatalerror"] = new WarnEntry() { untranslated = TService.GetText("Schwerer Fehler beim Start des Dienstes: Kein Smartcard zugriff möglich.") };
            }
            // Set unconditionally because no reader client can be logged in yet; the first
            // successful reader login removes it.
            CfgWarnList["noreaderclients"] = new WarnEntry() { untranslated = TService.GetText("Es sind noch keine SmartCardReader verbunden!") };
            UpdateCfgWarnungs();

            // The uploader stays locked while profiles start and is unlocked only after every
            // profile has been started.
            Internal.ConsumerDataImporter.UnlockUploader = false;
            foreach (string index in Internal.CfgMan.Instanzes.Keys)
            {
                Data[index] = new InstanzClass();
                Data[index].Host = this;
                Dictionary<string, ReaderConfig> redcfgcp = new Dictionary<string, ReaderConfig>();
                // Each profile receives only the reader configs whose instanz equals its own
                // index; readers with a blank instanz go to no profile.
                foreach (string reader_index in Internal.CfgMan.GenCfg.readers.Keys)
                {
                    if (!string.IsNullOrWhiteSpace(Internal.CfgMan.GenCfg.readers[reader_index].instanz) && Internal.CfgMan.GenCfg.readers[reader_index].instanz == index)
                    {
                        redcfgcp[reader_index] = Internal.CfgMan.GenCfg.readers[reader_index];
                    }
                }
                Data[index].Start(
                    Internal.CfgMan.Instanzes[index],
                    InstToAvReaders.ContainsKey(index) ? InstToAvReaders[index] : new List<string>(),
                    InstToUnAvReaders.ContainsKey(index) ? InstToUnAvReaders[index] : new List<string>(),
                    redcfgcp);
            }

            Internal.ConsumerDataImporter.UnlockUploader = true;
            // The command interpreter is created on the first Start only and kept across restarts.
            if (_ServerInterpretor == null)
            {
                _ServerInterpretor = new ServerInterpretor();
                _ServerInterpretor.Host = this;
            }
            UpdateReaderListWarning();
            // Servers are opened only after profiles exist, so incoming clients find profile data
            // to register against.
            RunComServers();
            RunRemComServers();
            RunTcpReadersServer();
            // From here on UpdateReaders applies lists to profiles immediately and TimedCall
            // reaches them.
            _ReqStart = true;
        }
        /// <summary>
        /// Shuts the manager down: _onstop is set first, then the importer, all servers and all
        /// profiles are stopped, and each worker thread is aborted and its slot set to null.
        /// Profile objects stay in Data; the next Start replaces them.
        /// </summary>
        internal void Stop()
        {
            _onstop = true;
            if (Internal.ConsumerDataImporter != null) { Internal.ConsumerDataImporter.Stop(); }
            Internal.ConsumerDataImporter = null;
            _ReqStart = false;
            StopComServers();
            StopRemComServers();
            StopTcpReadersServers();
            foreach (string key in Data.Keys)
            {
                Data[key].Stop();
            }
            for (int tid = 0; tid < c_maxReaderThreads; tid++)
            {
                if (sccommanderThreads.ContainsKey(tid))
                {
                    try
                    {
                        if (sccommanderThreads[tid] != null)
                        {
                            sccommanderThreads[tid].Abort();
                            sccommanderThreads[tid] = null;
                        }
                    }
                    catch (Exception) { }
                }
            }
        }
        /// <summary>
        /// Before Start has finished, the lists are only stored so Start can hand them to each new
        /// profile. Afterwards, each profile present in Data and named as a key in the new maps
        /// gets its list, then the maps are stored and the reader warning rebuilt. A profile that
        /// appears in neither map receives no call.
        /// </summary>
        internal void UpdateReaders(Dictionary<string, List<string>> InstToUnAvReaders, Dictionary<string, List<string>> InstToAvReaders)
        {
            if (!_ReqStart)
            {
                this.InstToUnAvReaders = InstToUnAvReaders;
                this.InstToAvReaders = InstToAvReaders;
                return;
            }
            
            foreach (string key in InstToUnAvReaders.Keys)
            {
                if (Data.ContainsKey(key))
                {
                    Data[key].UpdateUnknowReader(InstToUnAvReaders[key]);
                }
            }
            foreach (string key in InstToAvReaders.Keys)
            {
                if (Data.ContainsKey(key))
                {
                    Data[key].UpdateKnowReader(InstToAvReaders[key]);
                }
            }
            this.InstToUnAvReaders = InstToUnAvReaders;
            this.InstToAvReaders = InstToAvReaders;
            UpdateReaderListWarning();
        }
        /// <summary>
        /// Rebuilds the composite "readers" warning: one line per profile that has unreachable
        /// readers and still exists in the config. Example: a profile named "Depot" gives the line
        /// "- " + translated text with {0} = "Depot" + "\r\n". With no such profile the key stays
        /// removed. Warnings are pushed only if their signature changed.
        /// </summary>
        void UpdateReaderListWarning()
        {
            if (CfgWarnList.ContainsKey("readers")) CfgWarnList.Remove("readers");
            WarnEntry wl = new WarnEntry() { entrys = new List<WarnEntry>() };
            if (InstToUnAvReaders.Count > 0)
            {
                foreach (string key in InstToUnAvReaders.Keys)
                {
                    if (Internal.CfgMan.Instanzes.ContainsKey(key))
                        wl.entrys.Add(new WarnEntry() { before = "- ", untranslated = TService.GetText("Kartenleser für das Profil {0} ist nicht erreichbar!"), parm1 = Internal.CfgMan.Instanzes[key].name, after = "\r\n" });
                }
            }
            if (wl.entrys.Count > 0) CfgWarnList["readers"] = wl;
            UpdateCfgWarnungs();
        }

        /// <summary>
        /// Wraps the log message in its intercom container and sends it to every connected intercom
        /// client.
        /// </summary>
        internal void SendLogMessage(WLogMessage lgm)
        {
            iSendDataToProfil(null, new TransferConainter(InterComCommandCode.WLogMessage, lgm.GetSendData()));
        }
        /// <summary>
        /// Writes the message to the local log at the matching level, then sends it to all
        /// registered intercom clients, each getting a copy translated into its own language.
        /// </summary>
        internal void SendLogMessage(InterCom.InterStructcs.LogMessage lgm)
        {
            string line = lgm.ToHumanReadableString();
            switch (lgm.Level)
            {
                case InterCom.InterStructcs.LogMessageLevel.Debug:
                    Internal.LogDebugMessage(line, true);
                    break;
                case InterCom.InterStructcs.LogMessageLevel.Error:
                    Internal.LogErrorMessage(line, true);
                    break;
                case InterCom.InterStructcs.LogMessageLevel.Fatal:
                    Internal.LogFatalMessage(line, true);
                    break;
                case InterCom.InterStructcs.LogMessageLevel.Info:
                    Internal.LogInfoMessage(line, true);
                    break;
                case InterCom.InterStructcs.LogMessageLevel.Trace:
                    Internal.LogVerboseMessage(line, true);
                    break;
                case InterCom.InterStructcs.LogMessageLevel.Warn:
                    Internal.LogWarnMessage(line, true);
                    break;
            }
            iSendDataToProfil(null, JsonData.LogMessage.From(lgm));
        }
        /// <summary>
        /// Runs each profile's periodic work once started. Keys are snapshotted first, and each key
        /// is checked again, so a profile removed during the loop is skipped.
        /// </summary>
        internal void TimedCall()
        {
            if (_ReqStart)
            {
                foreach (string key in Data.Keys.ToArray())
                {
                    if (Data.ContainsKey(key))
                    {
                        Data[key].TimedCall();
                    }
                }
            }
        }

        /// <summary>
        /// _ReqStart is set at the end of Start and cleared in Stop; _onstop is set in Stop and
        /// makes connect and disconnect handlers skip their work.
        /// </summary>
        bool _ReqStart = false; bool _onstop = false;
        /// <summary>
        /// Set after the first successful login acknowledgment, so SetDigiDown is applied to one
        /// profile only, the first one to log in.
        /// </summary>
        bool DigiDownIsReg = false;

        /// <summary>
        /// Intercom clients keyed by session handle; additions in the connect handlers and removals
        /// in RemoveInterComClient lock LlocalClientsObj.
        /// </summary>
        object LlocalClientsObj = new object(); Dictionary<string, InterComClient> _interComClients = new Dictionary<string, InterComClient>();
        /// <summary>
        /// One intercom client session: server type, login state, the profile it follows, its chat
        /// identity and, for WebSocket clients, the session manager used to reach it.
        /// </summary>
        public class InterComClient
        {
            public string Handler { set; get; }
            public bool LocalServer { set; get; }
            public bool Registered { set; get; }
            public string Profil { set; get; }
            public ClientChatEvent ChatInfo { get; set; }
            WebSocketSharp.Server.WebSocketSessionManager webSocketSessionManager;
            /// <summary>
            /// Only WebSocket clients get a session manager; local clients never have one, so the
            /// Send*RemoteData and CloseRemoteSession methods are meant for remote clients.
            /// </summary>
            internal void SetRemote(WebSocketSharp.Server.WebSocketSessionManager webSocketSessionManager)
            {
                this.webSocketSessionManager = webSocketSessionManager;
            }
            public JsonData.ClientLogin ClientLogon { get; set; }
            /// <summary>
            /// Login data and registration are stored together; Registered gates which events and
            /// broadcasts this client receives.
            /// </summary>
            internal void SetLogon(JsonData.ClientLogin data, bool registered)
            {
                ClientLogon = data;
                Registered = registered;
            }
            /// <summary>
            /// With a client language set, a clone is translated so the shared message is not
            /// altered for other clients; without one the original object is returned as is.
            /// </summary>
            internal JsonData.LogMessage TranslateLogMessage(JsonData.LogMessage logMessage)
            {
                if (ClientLogon != null && (!string.IsNullOrWhiteSpace(ClientLogon.Language)))
                {
                    JsonData.LogMessage res = JsonData.LogMessage.Clone(logMessage);
                    if (!string.IsNullOrWhiteSpace(res.Function)) res.Function = TService.Trans_(ClientLogon.Language, res.Function);
                    if (!string.IsNullOrWhiteSpace(res.Message)) res.Message = TService.Trans_(ClientLogon.Language, res.Message);
                    return res;
                }
                else
                {
                    return logMessage;
                }
            }
            /// <summary>
            /// Turns the warning entries into text in the client's language, one string per warning
            /// key. A composite entry concatenates its sub-entries, for example two "- ... \r\n"
            /// lines for two profiles. A client without a language gets an empty dictionary, that
            /// is, no warning text.
            /// </summary>
            internal Dictionary<string, string> CompileWarnings(Dictionary<string, WarnEntry> CfgWarnList)
            {
                Dictionary<string, string> res = new Dictionary<string, string>();
                if (ClientLogon != null && (!string.IsNullOrWhiteSpace(ClientLogon.Language)))
                {
                    foreach (KeyValuePair<string, WarnEntry> wkey in CfgWarnList)
                    {
                        string build = "";
                        if (wkey.Value.entrys != null && wkey.Value.entrys.Count > 0)
                        {
                            foreach (WarnEntry ent in wkey.Value.entrys)
                            {
                                build += ((!string.IsNullOrWhiteSpace(ent.before)) ? ent.before : "") + ((!string.IsNullOrWhiteSpace(ent.parm1)) ? TService.Trans_(ClientLogon.Language, ent.untranslated, ent.parm1) : TService.Trans_(ClientLogon.Language, ent.untranslated)) + ((!string.IsNullOrWhiteSpace(ent.before)) ? ent.after : "");
                            }
                        }
                        else
                        {
                            build += ((!string.IsNullOrWhiteSpace(wkey.Value.before)) ? wkey.Value.before : "") + ((!string.IsNullOrWhiteSpace(wkey.Value.parm1)) ? TService.Trans_(ClientLogon.Language, wkey.Value.untranslated, wkey.Value.parm1) : TService.Trans_(ClientLogon.Language, wkey.Value.untranslated)) + ((!string.IsNullOrWhiteSpace(wkey.Value.before)) ? wkey.Value.after : "");
                        }
                        res[wkey.Key] = build;
                    }
                }
                return res;
            }
            internal void SetProfil(string Profil)
            {
                this.Profil = Profil;
            }
            /// <summary>
            /// Closes this client's WebSocket session by its handle.
            /// </summary>
            internal void CloseRemoteSession()
            {
                webSocketSessionManager.CloseSession(Handler);
            }
            /// <summary>
            /// Broadcast goes through this client's session manager and so reaches the other
            /// sessions it manages, not just this one.
            /// </summary>
            internal void SendBroadcastRemoteData(byte[] Data)
            {
                webSocketSessionManager.Broadcast(Data);
            }
            internal void SendRemoteData(string Data)
            {
                webSocketSessionManager.SendTo(Data, Handler);
            }
            internal void SendBroadcastRemoteData(string Data)
            {
                webSocketSessionManager.Broadcast(Data);
            }
            internal void SendRemoteData(byte[] Data)
            {
                webSocketSessionManager.SendTo(Data, Handler);
            }
            internal void SetChatInfo(ClientChatEvent clientChatEvent)
            {
                ChatInfo = clientChatEvent;
            }
        }
        /// <summary>
        /// Current service warnings keyed by topic, for example "cfgprofiles", "noreaderclients",
        /// "readers", "fatalerror" and per-instance "&lt;index&gt;.fatalerror". Texts are kept
        /// untranslated and are translated per client when sent.
        /// </summary>
        Dictionary<string, WarnEntry> CfgWarnList = new Dictionary<string, WarnEntry>();
        /// <summary>
        /// A warning is either one text with optional prefix, suffix and one parameter, or a list
        /// of such entries in entrys; when entrys holds any entry, the outer text fields are not
        /// used for output.
        /// </summary>
        internal class WarnEntry
        {
            internal string untranslated { set; get; }
            internal string parm1 { set; get; }
            internal string before { set; get; }
            internal string after { set; get; }
            internal List<WarnEntry> entrys { set; get; }
        }

        /// <summary>
        /// Latest reader state per reader key, sent to each intercom client at login; an entry is
        /// removed when a state arrives with no reader.
        /// </summary>
        internal Dictionary<string, Client.PrefToState> PrefStates = new Dictionary<string, Client.PrefToState>();

        internal delegate void NotifyDelegate(string Title, string Body);
        internal event NotifyDelegate OnNotifyEvent;
        /// <summary>
        /// Raises OnNotifyEvent if anything subscribed; the servers' own notifications are also
        /// routed here.
        /// </summary>
        private void Notify(string Title, string Body)
        {
            if (OnNotifyEvent != null)
                OnNotifyEvent(Title, Body);
        }

        /// <summary>
        /// Unlinks the profile from readers that are linked to it dynamically; readers with a
        /// hard-linked profile are left alone.
        /// </summary>
        internal void CheckAndUnlinkDynamicProfile(string Profil) {
            foreach (var smc in SmartCards) {
                if (smc.Value.LinkedProfil == Profil && smc.Value.DynamicLinked && !smc.Value.HardLinkedProfile) {
                    smc.Value.UnlinkDynamicProfileFromInstance(Profil);
                }
            }
        }

        /// <summary>
        /// Links the profile to every reader whose identification value is set, equals check_hash
        /// and is not already linked to this profile; hard-linked readers are skipped.
        /// </summary>
        internal void CheckAndActiveDynamicProfile(string Profil, string check_hash, bool request_infos) {
            foreach (var smc in SmartCards) {
                if (!string.IsNullOrWhiteSpace(smc.Value.comp_ident_value) && smc.Value.comp_ident_value == check_hash && !smc.Value.HardLinkedProfile && smc.Value.LinkedProfil != Profil) {
                    smc.Value.SetDynamicProfileFromInstance(Profil, request_infos);
                }
            }
        }

        /// <summary>
        /// Records the reader's state for replay at client login and sends it as a ReaderStateEvent
        /// to every intercom client. A null reader clears the stored state for that key and sends
        /// nothing.
        /// </summary>
        internal void iOnReaderState(string Profil, string ReaderKey, ClientReader Reader, ReaderStateRow State, string profilname)
        {
            if (Reader != null)
            {
                PrefStates[ReaderKey] = new PrefToState()
                {
                    PrefNo = ReaderKey,
                    Reader = Reader,
                    State = State,
                    profile = profilname 
                };

                iSendDataToProfil(null, new TransferConainter(InterComCommandCode.JSONContainer, GetEventData(new Event() { @event = "ReaderStateEvent", time = DateTime.UtcNow, data = PusherHelper.GetJsonFromObject(new JsonData.ReaderStateEvent() { type = "ReaderState", reader = Reader, readerstate = State, readerkey = ReaderKey, profilename = JsonData.DataHelper.GetSetStringValue(profilname) }) })));
            }
            else
            {
                if (PrefStates.ContainsKey(ReaderKey)) PrefStates.Remove(ReaderKey);
            }
        }

        /// <summary>
        /// Reports the result of a non-reader file upload to the profile's clients as an
        /// UploadDataEvent with "finish" or "error".
        /// </summary>
        internal void iOnOtherFileUpload(string Profil, string Type, bool State, DownloadDataFileInfo File)
        {
            iSendDataToProfil(Profil, new TransferConainter(InterComCommandCode.JSONContainer, GetEventData(new Event() { @event = "UploadDataEvent", time = DateTime.UtcNow, data = PusherHelper.GetJsonFromObject(new JsonData.UploadDataEvent() { datastate = (State ? "finish" : "error"), type = "OtherFileUpload", uploadtype = Type, datainfo = File }) })));
        }

        /// <summary>
        /// Sends the upload result to the profile's clients, then logs it: an Info entry with the
        /// success text, or a Warn entry with the failure text, filled with profile details when
        /// the profile exists.
        /// </summary>
        internal void iOnFileUpload(string Profil, string ReaderKey, ClientReader Reader, bool State, SmartCardManager.MiniCardInfo CurCInfo, DownloadDataFileInfo File, byte[] FileData)
        {
            iSendDataToProfil(Profil, new TransferConainter(InterComCommandCode.JSONContainer, GetEventData(new Event() { @event = "ReaderStateEvent", time = DateTime.UtcNow, data = PusherHelper.GetJsonFromObject(new JsonData.ReaderStateEvent() { datastate = (State ? "finish" : "error"), type = "FileUpload", reader = Reader, datainfo = File, readerkey = ReaderKey }) })));
            InterCom.InterStructcs.LogMessage lm = new InterCom.InterStructcs.LogMessage() { Ident = File.ident, Date = DateTime.UtcNow, Function = ((File.filetype == null) ? "" : File.filetype), Level = InterCom.InterStructcs.LogMessageLevel.Info };
            if (Data.ContainsKey(Profil))
            {
                Data[Profil].FillLogMessage(ref lm);
            }
            if (State)
            {
                lm.Message = TService.GetText("download erfolgreich");
            }
            else
            {
                lm.Level = InterCom.InterStructcs.LogMessageLevel.Warn;
                lm.Message = TService.GetText("download fehlgeschlagen");
            }
            lm.PreBuildFlags();
            SendLogMessage(lm);
        }

        /// <summary>
        /// Forwards a card insert or remove event to the named profile; blank or unknown profiles
        /// drop it.
        /// </summary>
        internal void ReadersOnCardEvent(string profile, string ReaderIndex, bool IsIn, ClientReader Reader,
            string rfIdTag, DDDClass.CardEquipmentType CurCType, SmartCardManager.MiniCardInfo CurCInfo, ReaderState readerState)
        {
            if (!string.IsNullOrWhiteSpace(profile) && Data.ContainsKey(profile))
            {
                Data[profile].ReadersOnCardEvent(ReaderIndex, IsIn, Reader, rfIdTag, CurCType, CurCInfo, readerState);
            }
        }

        /// <summary>
        /// Lets the named profile handle a smart card exchange; null is returned for a blank or
        /// unknown profile and finalized is left as it was.
        /// </summary>
        internal SmartCardCommand ReadersOnSmartCardCommandExchange(string profile, string ReaderIndex, SmartCardCommand command, ref bool finalized)
        {
            if (!string.IsNullOrWhiteSpace(profile) && Data.ContainsKey(profile))
            {
                return Data[profile].ReadersOnSmartCardCommandExchange(ReaderIndex, command, ref finalized);
            }
            return null;
        }

        internal void UnlinkDynamicReader(string profile, string ReaderIndex) {
            if (!string.IsNullOrWhiteSpace(profile) && Data.ContainsKey(profile)) {
                Data[profile].UnlinkDynamicReader(ReaderIndex);
            }
        }

        /// <summary>
        /// Reader states for a known profile go to that profile; otherwise the state is published
        /// directly to every intercom client.
        /// </summary>
        internal void ReadersOnReaderState(string profile, string ReaderIndex, ClientReader Reader, ReaderStateRow State, ReaderState readerState)
        {
            if (!string.IsNullOrWhiteSpace(profile) && Data.ContainsKey(profile))
            {
                Data[profile].ReadersOnReaderState(ReaderIndex, Reader, State, readerState);
            }
            else
            {
                iOnReaderState(null, ReaderIndex, Reader, State, null);
            }
        }

        internal void ReadersOnLogEntry(string profile, string ReaderIndex, string line, Exception e)
        {
            if (!string.IsNullOrWhiteSpace(profile) && Data.ContainsKey(profile))
            {
                Data[profile].ReadersOnLogEntry(ReaderIndex, line, e);
            }
        }

        /// <summary>
        /// False when the profile is blank or unknown, otherwise the profile's own upload result.
        /// </summary>
        internal bool ReadersOnFileUpload(string profile, string ReaderIndex, ClientReader Reader, SmartCardManager.MiniCardInfo CurCInfo, DownloadDataFileInfo File, byte[] FileData)
        {
            return (!string.IsNullOrWhiteSpace(profile) && Data.ContainsKey(profile)) ? Data[profile].ReadersOnFileUpload(ReaderIndex, Reader, CurCInfo, File, FileData) : false;
        }

        internal void iOnCardEvent(string Profil, string ReaderKey, bool IsIn, ClientReader Reader,
            string rfIdTag, DDDClass.CardEquipmentType CurCType, SmartCardManager.MiniCardInfo CurCInfo)
        {
            Notify("iOnCardEvent", Profil + " " + CurCType.ToString() + " " + IsIn.ToString() + " " + CurCInfo.Number);
        }
        /// <summary>
        /// Announces the RFID tag to the profile's clients and logs it. If the profile exists, the
        /// tag event is also forwarded through the profile; success and failure are each reported
        /// as an RFIDTagSend event and a log line, and the result is returned. With no such profile
        /// only the announcement happens and true is returned.
        /// </summary>
        internal bool iOnRfidTag(string Profil, string ReaderKey, string TagNumber, ClientReader Reader)
        {
            Notify("iOnRfidTag", Profil + " " + TagNumber);
            InterCom.InterStructcs.LogMessage lm = new InterCom.InterStructcs.LogMessage() { Ident = TagNumber, Date = DateTime.UtcNow, Function = TService.GetText("RFID-Tag"), Message = TService.GetText("erkannt"), Level = InterCom.InterStructcs.LogMessageLevel.Info };
            if (Data.ContainsKey(Profil))
            {
                Data[Profil].FillLogMessage(ref lm);
            }
            Event ev;
            iSendDataToProfil(Profil, new TransferConainter(InterComCommandCode.JSONContainer, GetEventData(ev = new Event() { @event = "ReaderStateEvent", time = DateTime.UtcNow, data = PusherHelper.GetJsonFromObject(new JsonData.ReaderStateEvent() { type = "RFIDTag", reader = Reader, datainfo = new DownloadDataFileInfo() { ident = JsonData.DataHelper.GetSetStringValue(TagNumber), filetype = "RFIDTag", type = "RFID" }, readerkey = ReaderKey }) })));

            lm.PreBuildFlags();
            SendLogMessage(lm);
            if (Data.ContainsKey(Profil))
            {
                if (Data[Profil].SendEvent(ev))
                {
                    iSendDataToProfil(Profil, new TransferConainter(InterComCommandCode.JSONContainer, GetEventData(new Event() { @event = "ReaderStateEvent", time = DateTime.UtcNow, data = PusherHelper.GetJsonFromObject(new JsonData.ReaderStateEvent() { type = "RFIDTagSend", reader = Reader, datastate = "finish", datainfo = new DownloadDataFileInfo() { ident = JsonData.DataHelper.GetSetStringValue(TagNumber), filetype = "RFIDTag", type = "RFID" }, readerkey = ReaderKey }) })));
                    lm.Date = DateTime.UtcNow;
                    lm.Message = TService.GetText("Sende zum Server");
                    lm.PreBuildFlags();
                    SendLogMessage(lm);
                    return true;
                }
                else
                {
                    iSendDataToProfil(Profil, new TransferConainter(InterComCommandCode.JSONContainer, GetEventData(new Event() { @event = "ReaderStateEvent", time = DateTime.UtcNow, data = PusherHelper.GetJsonFromObject(new JsonData.ReaderStateEvent() { type = "RFIDTagSend", reader = Reader, datastate = "error", datainfo = new DownloadDataFileInfo() { ident = JsonData.DataHelper.GetSetStringValue(TagNumber), filetype = "RFIDTag", type = "RFID" }, readerkey = ReaderKey }) })));
                    lm.Date = DateTime.UtcNow;
                    lm.Message = TService.GetText("Kann RFID-Tag nicht zum Server senden");
                    lm.PreBuildFlags();
                    SendLogMessage(lm);
                    return false;
                }
            }
            return true;
        }
        /// <summary>
        /// A successful login sends the login data to the profile's clients and an "online"/"login"
        /// profile event to all clients. The first success across all profiles also registers the
        /// digi download on that profile.
        /// </summary>
        internal void iOnReciveLoginAckEvent(string Profil, bool State, string Message, LoginAck Data)
        {
            Notify("iOnReciveLoginAckEvent", Profil + " " + State.ToString() + " " + Message + " " + Data.ToHumanReadableString());
            if (State && !DigiDownIsReg)
            {
                DigiDownIsReg = true;
                Notify("SetDigiDown", Profil);
                this.Data[Profil].SetDigiDown(true);
            }
            if (State)
            {
                iSendDataToProfil(Profil, new TransferConainter(InterComCommandCode.DataSourcesEvent, new RemClientRelatetEvent() { Code = RemClientRelatetEventCode.LoginData, LoginData = Data }.GetSendData()));

                if (this.Data.ContainsKey(Profil))
                {
                    JsonData.ProfileEvent pe = this.Data[Profil].CreateProfileEvent(false);
                    pe.state = "online";
                    pe.type = "login";
                    iSendDataToProfil(null, new Event() { @event = "profileevent", time = DateTime.UtcNow, data = PusherHelper.GetJsonFromObject(pe) });
                }
            }
        }
        internal void iOnReciveVehicleListEvent(string Profil, List<Vehicle> Data)
        {
            iSendDataToProfil(Profil, new TransferConainter(InterComCommandCode.VehicleDownload, GetEventData(new Event() { @event = "VehicleList", time = DateTime.UtcNow, data = PusherHelper.GetJsonFromObject(Data) })));
        }
        /// <summary>
        /// Serializes the event to JSON and returns its UTF-8 bytes, the payload form used inside
        /// JSONContainer transfers.
        /// </summary>
        internal byte[] GetEventData(Event @event) 
        {
            return System.Text.Encoding.UTF8.GetBytes(PusherHelper.GetJsonFromObject(@event));
        }
        internal void iOnReciveAssistantListEvent(string Profil, List<Assistant> Data)
        {
            iSendDataToProfil(Profil, new TransferConainter(InterComCommandCode.VehicleDownload, GetEventData(new Event() { @event = "AssistantList", time = DateTime.UtcNow, data = PusherHelper.GetJsonFromObject(Data) })));
        }

        internal void iOnReciveItemListChangeEvent(string Profil, Event Data)
        {
            iSendDataToProfil(Profil, new TransferConainter(InterComCommandCode.VehicleDownload, GetEventData(Data)));
        }
        /// <summary>
        /// Maps the close to "deactivated" when Inactive is true and "offline" otherwise, both for
        /// the profile's clients and in the profile event sent to all clients.
        /// </summary>
        internal void iOnCloseEvent(string Profil, ushort Code, string Reason, bool Inactive)
        {
            Notify("iOnCloseEvent", Profil + " " + Code.ToString() + " " + Reason);
            iSendDataToProfil(Profil, new TransferConainter(InterComCommandCode.DataSourcesEvent, new RemClientRelatetEvent() { Code = (Inactive ? RemClientRelatetEventCode.Deactivated : RemClientRelatetEventCode.Dirconnected) }.GetSendData()));
            if (Data.ContainsKey(Profil))
            {
                JsonData.ProfileEvent pe = Data[Profil].CreateProfileEvent(false);
                pe.state = (Inactive ? "deactivated" : "offline");
                pe.type = "state";
                iSendDataToProfil(null, new Event() { @event = "profileevent", time = DateTime.UtcNow, data = PusherHelper.GetJsonFromObject(pe) });
            }
        }
        /// <summary>
        /// Forwards the error text to the profile's clients and announces the profile as "error" to
        /// all clients.
        /// </summary>
        internal void iOnErrorEvent(string Profil, Exception Exception, string Message)
        {
            Notify("iOnErrorEvent", Profil + " " + Exception + " " + Message);
            iSendDataToProfil(Profil, new TransferConainter(InterComCommandCode.DataSourcesEvent, new RemClientRelatetEvent() { Code = RemClientRelatetEventCode.Error, ErrorMessage = Message }.GetSendData()));
            if (Data.ContainsKey(Profil))
            {
                JsonData.ProfileEvent pe = Data[Profil].CreateProfileEvent(false);
                pe.state = "error";
                pe.type = "state";
                iSendDataToProfil(null, new Event() { @event = "profileevent", time = DateTime.UtcNow, data = PusherHelper.GetJsonFromObject(pe) });
            }
        }
        /// <summary>
        /// Announces the profile connection as "online" to its clients and to all clients.
        /// </summary>
        internal void iOnOpenEvent(string Profil)
        {
            Notify("iOnOpenEvent", Profil );
            iSendDataToProfil(Profil, new TransferConainter(InterComCommandCode.DataSourcesEvent, new RemClientRelatetEvent() { Code = RemClientRelatetEventCode.Connected }.GetSendData()));
            if (Data.ContainsKey(Profil))
            {
                JsonData.ProfileEvent pe = Data[Profil].CreateProfileEvent(false);
                pe.state = "online";
                pe.type = "state";
                iSendDataToProfil(null, new Event() { @event = "profileevent", time = DateTime.UtcNow, data = PusherHelper.GetJsonFromObject(pe) });
            }
        }
        internal void iOnReciveLogMessageEvent(string Profil, FenveNor.Tacho.Commands.LogMessage Data)
        {
            Notify("iOnReciveLogMessageEvent", Profil + " " + Data.ToHumanReadableString());
        }
        internal void iOnReciveExMessageEvent(string Profil, FenveNor.Tacho.Commands.ExMessage Data)
        {
            Notify("iOnReciveExMessageEvent", Profil + " " + Data.ToHumanReadableString());
        }

        /// <summary>
        /// Clears file details from the device event and sends it with the new state to all
        /// intercom clients.
        /// </summary>
        internal void iOnDigiDeviceState(FileReaderStateEvent Device, string State)
        {
            Device.datastate = null;
            Device.datainfo = null;
            Device.state = State;
            iSendDataToProfil(null, new TransferConainter(InterComCommandCode.JSONContainer, GetEventData(new Event() { @event = "FileReaderStateEvent", time = DateTime.UtcNow, data = PusherHelper.GetJsonFromObject(Device) })));
        }

        /// <summary>
        /// Marks the device event as a file result with "finish" or "error" and sends it to all
        /// intercom clients.
        /// </summary>
        internal void iOnDigiFileUpload(bool State, FileReaderStateEvent Device, DownloadDataFileInfo File)
        {
            Device.datastate = State ? "finish" : "error";
            Device.datainfo = File;
            Device.state = "file";
            iSendDataToProfil(null, new TransferConainter(InterComCommandCode.JSONContainer, GetEventData(new Event() { @event = "FileReaderStateEvent", time = DateTime.UtcNow, data = PusherHelper.GetJsonFromObject(Device) })));
        }

        /// <summary>
        /// With a handle, text goes to that client if it is known and registered, or
        /// unconditionally when ignoreloggedin is true. With no handle, the loop finds the first
        /// WebSocket client and broadcasts through its session manager; the loop ends at that
        /// client either way, and the registration check applies to that client only.
        /// </summary>
        internal void RemSendData(string Data, string Handler, bool ignoreloggedin = false)
        {
            if (!(string.IsNullOrEmpty(Handler)))
            {
                if (_interComClients.ContainsKey(Handler) && (ignoreloggedin || _interComClients[Handler].Registered))
                {
                    _interComClients[Handler].SendRemoteData(Data);
                }
            }
            else
            {
                foreach (var key in _interComClients.Keys.ToArray())
                {
                    if (_interComClients.ContainsKey(key) && !_interComClients[key].LocalServer)
                    {
                        if (ignoreloggedin || _interComClients[key].Registered)
                            _interComClients[key].SendBroadcastRemoteData(Data);
                        break;
                    }
                }
            }
        }
        /// <summary>
        /// Byte counterpart of the text overload, with the same routing and stop after the first
        /// WebSocket client.
        /// </summary>
        internal void RemSendData(byte[] Data, string Handler, bool ignoreloggedin = false)
        {
            if (!(string.IsNullOrEmpty(Handler)))
            {
                if (_interComClients.ContainsKey(Handler) && (ignoreloggedin || _interComClients[Handler].Registered))
                {
                    _interComClients[Handler].SendRemoteData(Data);
                }
            }
            else
            {
                foreach (var key in _interComClients.Keys.ToArray())
                {
                    if (_interComClients.ContainsKey(key) && !_interComClients[key].LocalServer)
                    {
                        if (ignoreloggedin || _interComClients[key].Registered)
                            _interComClients[key].SendBroadcastRemoteData(Data);
                        break;
                    }
                }
            }
        }

        /// <summary>
        /// Registers a new WebSocket session, replacing any earlier entry under the same handle,
        /// and asks it to log in. The entry starts with no profile and unregistered; Profil is
        /// assigned later by a profile change command.
        /// </summary>
        internal void iOnRemouteServerConnect(string Handler, WebSocketSharp.Server.WebSocketSessionManager webSocketSessionManager)
        {
            if (_onstop) return;
            // Sessions open on several server threads at once: the table is changed under its lock.
            lock (LlocalClientsObj)
            {
                RemoveInterComClient(Handler);
                _interComClients[Handler] = new InterComClient() { Handler = Handler, LocalServer = false, Profil = null };
                _interComClients[Handler].SetRemote(webSocketSessionManager);
            }
            _RemoteServer.SendData((new TransferConainter(InterComCommandCode.JSONContainer, GetEventData(new Event() { @event = "request.login", time = DateTime.UtcNow }))), Handler, true);
        }
        private ServerInterpretor _ServerInterpretor;
        LocalServer _LocalServer;
        /// <summary>
        /// Same as the WebSocket connect, for the local server; the entry is created even if the
        /// local server has already gone, in which case no login request is sent.
        /// </summary>
        internal void iOnLocalServerConnect(string Handler)
        {
            if (_onstop) return;
            lock (LlocalClientsObj)
            {
                RemoveInterComClient(Handler);
                _interComClients[Handler] = new InterComClient() { Handler = Handler, LocalServer = true, Profil = null };
            }
            if (_LocalServer == null) return;
            _LocalServer.SendData((new TransferConainter(InterComCommandCode.JSONContainer, GetEventData(new Event() { @event = "request.login", time = DateTime.UtcNow }))), Handler);
        }
        /// <summary>
        /// Removes an intercom client: it is unregistered from its profile and, if it had logged
        /// into chat, a logout notice is built while its chat identity is still available. The
        /// entry is removed under the lock, and the notice is then broadcast so the departed client
        /// is not among the receivers.
        /// </summary>
        private void RemoveInterComClient(string Handler)
        {
            if (_interComClients.ContainsKey(Handler))
            {
                string profil = _interComClients[Handler].Profil;
                if (!string.IsNullOrWhiteSpace(profil) && Data.ContainsKey(profil))
                {
                    Data[profil].UnregisterInterComClient(Handler);
                }

                byte[] Message = null;
                if (_interComClients.ContainsKey(Handler) && _interComClients[Handler].ChatInfo.State == ClientChatState.PerformLogin) 
                {
                    ClientChatEvent chatevent = (new ClientChatEvent() { Date = DateTime.UtcNow, State = ClientChatState.ClientLogout, From = _interComClients[Handler].ChatInfo.Login, To = new ClientChatUser() });
                    Message = (new TransferConainter(InterComCommandCode.ClientChatEvent, chatevent.GetSendData())).GetBytes();
                }

                lock (LlocalClientsObj) _interComClients.Remove(Handler);

                if (Message != null) iSendBroadcast(Message);
            }
        }
        internal void iOnRemouteServerDisconnect(string Client, WebSocketSharp.CloseEventArgs e)
        {
            RemoveInterComClient(Client);
        }
        internal void iOnLocalServerDisconnect(string Client)
        {
            RemoveInterComClient(Client);
        }
        internal void iOnLocalServerError(Exception exception)
        {
            
        }

        /// <summary>
        /// Hands a batch of intercom events to the command interpreter created in Start; before the
        /// first Start it is null.
        /// </summary>
        internal void processInterComCommand(List<Event> Data, string Client, bool LocalServer)
        {
            _ServerInterpretor.HandleCommand(Data, Client, LocalServer);
        }

        internal byte[] processInterComCommand(TransferConainter UC, string Client, bool LocalServer)
        {
            return _ServerInterpretor.processCommand(UC, Client, LocalServer);
        }
        /// <summary>
        /// Routes bytes to the local or the remote server according to LocalServer; if that server
        /// is not running nothing is sent.
        /// </summary>
        internal void iSendData(byte[] Data, bool LocalServer, string Handler = null)
        {
            if (LocalServer && _LocalServer != null) _LocalServer.SendData(Data, Handler);
            if (!LocalServer && _RemoteServer != null) _RemoteServer.SendData(Data, Handler, false);
        }
        /// <summary>
        /// Sends the bytes through both servers with no handle, so local and remote clients both
        /// receive them.
        /// </summary>
        internal void iSendBroadcast(byte[] Data)
        {
            if (_LocalServer != null) _LocalServer.SendData(Data, null);
            if (_RemoteServer != null) _RemoteServer.SendData(Data, null, false);
        }
        internal void iSendData(Event Data, bool LocalServer, string Handler = null)
        {
            if (LocalServer && _LocalServer != null) _LocalServer.SendEvent(Data, Handler);
            if (!LocalServer && _RemoteServer != null) _RemoteServer.SendEvent(Data, Handler, false);
        }
        internal void iSendBroadcast(Event Data)
        {
            if (_LocalServer != null) _LocalServer.SendEvent(Data, null);
            if (_RemoteServer != null) _RemoteServer.SendEvent(Data, null, false);
        }
        internal void iSendData(List<Event> Data, bool LocalServer, string Handler = null)
        {
            if (LocalServer && _LocalServer != null) _LocalServer.SendEvent(Data, Handler);
            if (!LocalServer && _RemoteServer != null) _RemoteServer.SendEvent(Data, Handler, false);
        }
        internal void iSendBroadcast(List<Event> Data)
        {
            if (_LocalServer != null) _LocalServer.SendEvent(Data, null);
            if (_RemoteServer != null) _RemoteServer.SendEvent(Data, null, false);
        }
        internal void iSendData(List<Event> Data, InterComClient Client)
        {
            iSendData(Data, Client.LocalServer, Client.Handler);
        }
        internal void iSendData(Event Data, InterComClient Client)
        {
            iSendData(Data, Client.LocalServer, Client.Handler);
        }
        internal void iSendData(byte[] Data, InterComClient Client)
        {
            iSendData(Data, Client.LocalServer, Client.Handler);
        }
        /// <summary>
        /// Container sends reach every known client when Profil is empty, or only the clients
        /// registered with that profile, without checking login state; keys are snapshotted so a
        /// client removed meanwhile is skipped.
        /// </summary>
        internal void iSendDataToProfil(string Profil, TransferConainter sData)
        {
            if (string.IsNullOrEmpty(Profil))
            {
                foreach (var key in _interComClients.Keys.ToArray())
                {
                    if (_interComClients.ContainsKey(key))
                    {
                        iSendData(sData, _interComClients[key]);
                    }
                }
            }
            else
            {
                if (Data.ContainsKey(Profil))
                {
                    foreach (var key in Data[Profil].InterComClients.ToArray())
                    {
                        if (_interComClients.ContainsKey(key))
                        {
                            iSendData(sData, _interComClients[key]);
                        }
                    }
                }
            }
        }
        /// <summary>
        /// Event sends follow the same profile rule but reach only clients with Registered set.
        /// </summary>
        internal void iSendDataToProfil(string Profil, Event sData)
        {
            if (string.IsNullOrEmpty(Profil))
            {
                foreach (var key in _interComClients.Keys.ToArray())
                {
                    if (_interComClients.ContainsKey(key) && _interComClients[key].Registered)
                    {
                        iSendData(sData, _interComClients[key]);
                    }
                }
            }
            else
            {
                if (Data.ContainsKey(Profil))
                {
                    foreach (var key in Data[Profil].InterComClients.ToArray())
                    {
                        if (_interComClients.ContainsKey(key) && _interComClients[key].Registered)
                        {
                            iSendData(sData, _interComClients[key]);
                        }
                    }
                }
            }
        }
        /// <summary>
        /// Each registered receiver gets its own LogMessage event built from a copy translated into
        /// its language.
        /// </summary>
        internal void iSendDataToProfil(string Profil, JsonData.LogMessage sData)
        {
            if (string.IsNullOrEmpty(Profil))
            {
                foreach (var key in _interComClients.Keys.ToArray())
                {
                    if (_interComClients.ContainsKey(key) && _interComClients[key].Registered)
                    {
                        iSendData(new Event() { @event = "LogMessage", time = DateTime.UtcNow, data = PusherHelper.GetJsonFromObject(_interComClients[key].TranslateLogMessage(sData)) }, _interComClients[key]);
                    }
                }
            }
            else
            {
                if (Data.ContainsKey(Profil))
                {
                    foreach (var key in Data[Profil].InterComClients.ToArray())
                    {
                        if (_interComClients.ContainsKey(key) && _interComClients[key].Registered)
                        {
                            iSendData(new Event() { @event = "LogMessage", time = DateTime.UtcNow, data = PusherHelper.GetJsonFromObject(_interComClients[key].TranslateLogMessage(sData)) }, _interComClients[key]);
                        }
                    }
                }
            }
        }
        /// <summary>
        /// Each registered receiver gets the warnings compiled in its own language as an SWarnings
        /// event.
        /// </summary>
        internal void iSendDataToProfil(string Profil, Dictionary<string, WarnEntry> sData)
        {
            if (string.IsNullOrEmpty(Profil))
            {
                foreach (var key in _interComClients.Keys.ToArray())
                {
                    if (_interComClients.ContainsKey(key) && _interComClients[key].Registered)
                    {
                        iSendData(new Event() { @event = "SWarnings", time = DateTime.UtcNow, data = PusherHelper.GetJsonFromObject(new JsonData.SWarnings() { Warnings = _interComClients[key].CompileWarnings(sData) }) }, _interComClients[key]);
                    }
                }
            }
            else
            {
                if (Data.ContainsKey(Profil))
                {
                    foreach (var key in Data[Profil].InterComClients.ToArray())
                    {
                        if (_interComClients.ContainsKey(key) && _interComClients[key].Registered)
                        {
                            iSendData(new Event() { @event = "SWarnings", time = DateTime.UtcNow, data = PusherHelper.GetJsonFromObject(new JsonData.SWarnings() { Warnings = _interComClients[key].CompileWarnings(sData) }) }, _interComClients[key]);
                        }
                    }
                }
            }
        }
        internal void iSendData(TransferConainter transferConainter, InterComClient Client)
        {
            iSendData(transferConainter, Client.LocalServer, Client.Handler);
        }
        /// <summary>
        /// Every container send is also reported through Notify with a readable dump before the
        /// bytes are passed on.
        /// </summary>
        internal void iSendData(TransferConainter transferConainter, bool LocalServer, string Handler = null)
        {
            Notify("iSendData " + Handler + " " + LocalServer.ToString(), transferConainter.ToHumanReadableString(false));
            iSendData(transferConainter.GetBytes(), LocalServer, Handler);
        }

        /// <summary>
        /// Forwards the request through the client's current profile and returns a CommandState
        /// reply with "finish" when the profile accepted it and "error" otherwise, including when
        /// the client has no profile.
        /// </summary>
        internal byte[] iSendVehicleDownloadRequest(VehicleDownloadRequest request, string Client, bool LocalServer)
        {
            bool state = false;
            if (_interComClients.ContainsKey(Client))
            {
                string profil = _interComClients[Client].Profil;
                if (!string.IsNullOrWhiteSpace(profil) && Data.ContainsKey(profil))
                {
                    state = Data[profil].SendEvent(new Event() { @event = "VehicleDownloadRequest", time = DateTime.UtcNow, data = PusherHelper.GetJsonFromObject(request) });
                }
            }
            TransferConainter CommandResponse = new TransferConainter(InterComCommandCode.JSONContainer, GetEventData(new Event() { @event = "CommandState", time = DateTime.UtcNow, data = PusherHelper.GetJsonFromObject(new FenveNor.Tacho.NCommands.CommandState() { command = "VehicleDownloadRequest", state = (state ? "finish" : "error") }) }));
            return CommandResponse.GetBytes();
        }
        

        /// <summary>
        /// Passes the upload events to the client's profile and returns a CommandState reply for
        /// "OtherUploadStateEvent" with "finish" or "error".
        /// </summary>
        internal byte[] iSendUploadDataCommand(List<UploadDataEvent> UploadStateEvent, string Client, bool LocalServer)
        {
            bool state = false;
            if (_interComClients.ContainsKey(Client))
            {
                string profil = _interComClients[Client].Profil;
                if (!string.IsNullOrWhiteSpace(profil) && Data.ContainsKey(profil))
                {
                    state = Data[profil].UploadData(UploadStateEvent);
                }
            }
            TransferConainter CommandResponse = new TransferConainter(InterComCommandCode.JSONContainer, GetEventData(new Event() { @event = "CommandState", time = DateTime.UtcNow, data = PusherHelper.GetJsonFromObject(new FenveNor.Tacho.NCommands.CommandState() { command = "OtherUploadStateEvent", state = (state ? "finish" : "error") }) }));
            return CommandResponse.GetBytes();
        }

        /// <summary>
        /// Sends the container through the client's profile and returns an acknowledgment for its
        /// command: Ok when sent, Error otherwise.
        /// </summary>
        internal byte[] iSendDataCommand(FenveNor.Tacho.Container.TransferConainter Container, string Client, bool LocalServer)
        {
            bool state = false; string profil;
            if (_interComClients.ContainsKey(Client))
            {
                profil = _interComClients[Client].Profil;
                if (!string.IsNullOrWhiteSpace(profil) && Data.ContainsKey(profil))
                {
                    state = Data[profil].SendData(Container);
                }
            }
            TransferConainter CommandResponse = new TransferConainter(CommandCode.CommandAcknowledgment, new CommandAcknowledgment() { Command = Container.Command, State = (state ? AcknowledgmentCode.Ok : AcknowledgmentCode.Error), Message = "" }.GetSendData());

            return CommandResponse.GetBytes();
        }

        /// <summary>
        /// Moves the client from its old profile to Profil and sends it that profile's data: a
        /// VehicleAssistantList event (its sub-lists only when non-empty) and one connection-state
        /// container. Connected sends the last login acknowledgment, activated but not connected
        /// sends a disconnected state, otherwise deactivated. Replies are sent directly and null is
        /// returned; an unknown profile or client does nothing.
        /// </summary>
        internal byte[] iHandleChangeProfilCommand(string Profil, string Client, bool LocalServer)
        {
            if (Data.ContainsKey(Profil) && _interComClients.ContainsKey(Client))
            {
                string oldprofile = _interComClients[Client].Profil;
                if (!string.IsNullOrWhiteSpace(oldprofile) && Data.ContainsKey(oldprofile))
                {
                    Data[oldprofile].UnregisterInterComClient(Client);
                }

                _interComClients[Client].SetProfil(Profil);
                Data[Profil].RegisterInterComClient(Client);

                MultiTransferContainer mtc = new MultiTransferContainer() { Items = new List<TransferConainter>() };
                List<Event> npevents = new List<Event>();

                FenveNor.Tacho.Commands.Event vehilist = new FenveNor.Tacho.Commands.Event() { @event = "VehicleAssistantList", time = DateTime.UtcNow, events = new List<FenveNor.Tacho.Commands.Event>() };
                if (Data[Profil].Assistants.Count > 0) vehilist.events.Add(new FenveNor.Tacho.Commands.Event() { @event = "AssistantList", time = DateTime.UtcNow, data = PusherHelper.GetJsonFromObject(Data[Profil].Assistants.Values.ToList()) });
                if (Data[Profil].Vehicles.Count > 0) vehilist.events.Add(new FenveNor.Tacho.Commands.Event() { @event = "VehicleList", time = DateTime.UtcNow, data = PusherHelper.GetJsonFromObject(Data[Profil].Vehicles.Values.ToList()) });
                npevents.Add(vehilist);

                if (Data[Profil].IsConnected())
                {
                    mtc.Items.Add(new TransferConainter(InterComCommandCode.DataSourcesEvent, new RemClientRelatetEvent() { Code = RemClientRelatetEventCode.LoginData, LoginData = Data[Profil].GetLastLoginAck() }.GetSendData()));
                }
                else if (Data[Profil].IsActivated())
                {
                    mtc.Items.Add(new TransferConainter(InterComCommandCode.DataSourcesEvent, new RemClientRelatetEvent() { Code = RemClientRelatetEventCode.Dirconnected }.GetSendData()));
                }
                else
                {
                    mtc.Items.Add(new TransferConainter(InterComCommandCode.DataSourcesEvent, new RemClientRelatetEvent() { Code = RemClientRelatetEventCode.Deactivated }.GetSendData()));
                }

                if (npevents.Count > 0)
                {
                    iSendData(npevents, LocalServer, Client);
                }
                if (mtc.Items.Count > 0)
                {
                    iSendData(new TransferConainter(InterComCommandCode.MultiTransferContainer, mtc.GetSendData()), LocalServer, Client);
                }
            }
            return null;
        }

        /// <summary>
        /// Pushes warnings to all registered clients only when the signature differs from the last
        /// one sent. Because the stored signature starts empty, an empty warning list is never sent
        /// until something was reported before.
        /// </summary>
        private void UpdateCfgWarnungs()
        {
            string sig = GetWarningsSignature();
            if (sig != LastReportWarningsSig)
            {
                iSendDataToProfil(null, CfgWarnList);
                LastReportWarningsSig = sig;
            }
        }
        private string LastReportWarningsSig = "";
        /// <summary>
        /// Joins each key with its fields, and any sub-entries, into one string. Example:
        /// {"cfgprofiles": untranslated "X"} gives "cfgprofiles::X:::". Adding, removing or
        /// changing any entry, including its text, changes the result.
        /// </summary>
        private string GetWarningsSignature()
        {
            return string.Join("|", CfgWarnList.Select(w => w.Key + ":" + w.Value.before + ":" + w.Value.untranslated + ":" + w.Value.parm1 + ":" + w.Value.after + ":" +
                (w.Value.entrys == null ? "" : string.Join(",", w.Value.entrys.Select(x => x.before + ":" + x.untranslated + ":" + x.parm1 + ":" + x.after)))));
        }

        /// <summary>
        /// Writes one config item, then applies it. "main" rechecks readers and raises the config
        /// update; "removeprofile" stops and drops the profile; "profile" starts a new profile or
        /// updates an existing one with the readers assigned to it. On success the client gets a
        /// "finish" CommandState and the full config, and the "cfgprofiles" warning is recomputed;
        /// on failure an "error" CommandState. The returned array is always empty.
        /// </summary>
        internal byte[] iHandleEditConfigItem(JsonData.MivevioConfig Data, string Client, bool LocalServer)
        {
            byte[] res = new byte[0];
            ComparisonResult comparisonResult = new ComparisonResult();
            bool succ = Internal.CfgMan.WriteInterComDataConfig(Data, ref comparisonResult);
            // The reference echoed in the reply is the item index, or "main" for the main config.
            string reference = Data.index;
            if (Data.type == "main") reference = "main";
            
            if (succ)
            {
                if (Data.type == "main")
                {
                    RecheckReaders();
                    Internal.OnConfigUpdate();
                }
                // The profile is removed before RecheckReaders so the reader lists it produces are
                // not applied to a stopped profile.
                if (Data.type == "removeprofile" && this.Data.ContainsKey(Data.index))
                {
                    this.Data[Data.index].Stop();
                    this.Data.Remove(Data.index);
                    RecheckReaders();
                }
                if (Data.type == "profile")
                {
                    if (!this.Data.ContainsKey(Data.index))
                    {
                        // RecheckReaders runs before the profile is created so the stored
                        // reachable and unreachable maps are current when Start reads them.
                        RecheckReaders();
                        this.Data[Data.index] = new InstanzClass();
                        this.Data[Data.index].Host = this;

                        Dictionary<string, ReaderConfig> redcfgcp = new Dictionary<string, ReaderConfig>();
                        foreach (string reader_index in Internal.CfgMan.GenCfg.readers.Keys)
                        {
                            if(!string.IsNullOrWhiteSpace(Internal.CfgMan.GenCfg.readers[reader_index].instanz) && Internal.CfgMan.GenCfg.readers[reader_index].instanz == Data.index)
                            {
                                redcfgcp[reader_index] = Internal.CfgMan.GenCfg.readers[reader_index];
                            }
                        }

                        this.Data[Data.index].Start(
                            Internal.CfgMan.Instanzes[Data.index],
                            InstToAvReaders.ContainsKey(Data.index) ? InstToAvReaders[Data.index] : new List<string>(),
                            InstToUnAvReaders.ContainsKey(Data.index) ? InstToUnAvReaders[Data.index] : new List<string>(),
                            redcfgcp);
                    }
                    else
                    {
                        RecheckReaders();
                        Dictionary<string, ReaderConfig> redcfgcp = new Dictionary<string, ReaderConfig>();
                        foreach (string reader_index in Internal.CfgMan.GenCfg.readers.Keys)
                        {
                            if (!string.IsNullOrWhiteSpace(Internal.CfgMan.GenCfg.readers[reader_index].instanz) && Internal.CfgMan.GenCfg.readers[reader_index].instanz == Data.index)
                            {
                                redcfgcp[reader_index] = Internal.CfgMan.GenCfg.readers[reader_index];
                            }
                        }
                        this.Data[Data.index].Update(
                            Internal.CfgMan.Instanzes[Data.index],
                            InstToAvReaders.ContainsKey(Data.index) ? InstToAvReaders[Data.index] : new List<string>(), 
                            InstToUnAvReaders.ContainsKey(Data.index) ? InstToUnAvReaders[Data.index] : new List<string>(), 
                            redcfgcp);
                    }
                }
            }
            if(succ) iSendData(new TransferConainter(InterComCommandCode.JSONContainer, GetEventData(new Event(){ @event = "CommandState", time = DateTime.UtcNow, data = PusherHelper.GetJsonFromObject(new FenveNor.Tacho.NCommands.CommandState() { command = "EditConfigItem", reference = reference, state = "finish" }) })), LocalServer, Client);
            if (succ)
            {
                if (CfgWarnList.ContainsKey("cfgprofiles")) CfgWarnList.Remove("cfgprofiles");
                if (Internal.CfgMan.Instanzes.Count == 0)
                {
                    CfgWarnList["cfgprofiles"] = new WarnEntry() { untranslated = TService.GetText("Es sind noch keine Konfigurationsprofile eingerichtet!") };
                }
                UpdateCfgWarnungs();
                iSendData(new TransferConainter(InterComCommandCode.JSONContainer, GetEventData(new Event() { @event = "ntcconfig", time = DateTime.UtcNow, data = PusherHelper.GetJsonFromObject(Internal.CfgMan.ToInterComData(LocalServer)) })), LocalServer, Client);
            }
            if(!succ) iSendData(new TransferConainter(InterComCommandCode.JSONContainer, GetEventData(new Event() { @event = "CommandState", time = DateTime.UtcNow, data = PusherHelper.GetJsonFromObject(new FenveNor.Tacho.NCommands.CommandState() { command = "EditConfigItem", reference = reference, state = "error", message = "faild save config" }) })), LocalServer, Client);
            return res;
        }

        internal void iOnReaderStatusChangeEvent(string handler, string instance_index, mivevio.reader.api.Model.ReaderState state)
        {
            if (SmartCards.ContainsKey(state.index))
            {
                SmartCards[state.index].UpdateReaderState(handler, instance_index, state);
            }
        }
        
        /// <summary>
        /// Reconciles reader managers with the finder and the config in stages: add managers for
        /// newly found readers, sync endpoints and mark vanished readers, apply config and profile
        /// links to configured readers, reset unconfigured ones, remove vanished managers, build
        /// the reachable and unreachable lists per profile, trigger state for new readers not tied
        /// to a profile, add dynamic links, and pass the lists to UpdateReaders.
        /// </summary>
        internal void RecheckReaders()
        {
            List<string> readers_exists = Internal.ReaderFinder.AvReaders.Keys.ToList();
            List<string> readers_add = new List<string>();
            // Each found reader without a manager gets one; these are remembered in readers_add
            // for the state trigger further down.
            foreach(string rexv in readers_exists)
            {
                if(Internal.ReaderFinder.AvReaders.ContainsKey(rexv) && !SmartCards.ContainsKey(rexv))
                {
                    readers_add.Add(rexv);
                    InitReader(rexv, Internal.ReaderFinder.AvReaders[rexv]);
                }
            }

            List<string> readers_rem = new List<string>();
            // Endpoints follow the finder's connection handle and are cleared when it is blank.
            // Readers the finder no longer lists get their endpoint cleared and are collected for
            // removal after the loops, since the dictionary cannot change while it is being
            // iterated.
            foreach (string key in SmartCards.Keys)
            {
                if (Internal.ReaderFinder.AvReaders.ContainsKey(key))
                {
                    if (!string.IsNullOrWhiteSpace(Internal.ReaderFinder.AvReaders[key].connection_handler))
                    {
                        if (SmartCards[key].LinkedEndpoint != Internal.ReaderFinder.AvReaders[key].connection_handler)
                        {
                            SmartCards[key].SetEndpoint(Internal.ReaderFinder.AvReaders[key].connection_handler);
                        }
                    }
                    else if (!string.IsNullOrWhiteSpace(SmartCards[key].LinkedEndpoint))
                    {
                        SmartCards[key].SetEndpoint("");
                    }
                }
                else
                {
                    if (!string.IsNullOrWhiteSpace(SmartCards[key].LinkedEndpoint))
                    {
                        SmartCards[key].SetEndpoint("");
                    }
                    readers_rem.Add(key);
                }
            }

            foreach(string key in Internal.CfgMan.GenCfg.readers.Keys)
            {
                if (SmartCards.ContainsKey(key))
                {
                    // The reader config is reapplied only when the general config's set_date
                    // differs from the one the manager last saw, so unchanged configs are not
                    // pushed again.
                    if (SmartCards[key].set_date != Internal.CfgMan.GenCfg.set_date)
                    {
                        SmartCards[key].SetReader(Internal.CfgMan.GenCfg.readers[key].ToClientReader(), Internal.CfgMan.GenCfg.set_date);
                    }
                    // A configured instanz always becomes the reader's profile link; a blank
                    // instanz clears the link unless the link is dynamic.
                    if (!string.IsNullOrWhiteSpace(Internal.CfgMan.GenCfg.readers[key].instanz))
                    {
                        if (SmartCards[key].LinkedProfil != Internal.CfgMan.GenCfg.readers[key].instanz)
                        {
                            SmartCards[key].SetProfile(Internal.CfgMan.GenCfg.readers[key].instanz, false);
                        }
                    }
                    else if(!SmartCards[key].DynamicLinked && !string.IsNullOrWhiteSpace(SmartCards[key].LinkedProfil))
                    {
                        SmartCards[key].SetProfile("", false);
                    }
                }
            }

            // Readers absent from the config lose any static profile link and their configuration,
            // and their endpoint is synced again from the finder.
            foreach (string key in SmartCards.Keys)
            {
                if (Internal.CfgMan.GenCfg.readers == null || !Internal.CfgMan.GenCfg.readers.ContainsKey(key))
                {
                    if (!SmartCards[key].DynamicLinked && !string.IsNullOrWhiteSpace(SmartCards[key].LinkedProfil))
                    {
                            SmartCards[key].SetProfile("", false);
                    }
                    if (SmartCards[key].ReaderConfigured)
                    {
                        SmartCards[key].ResetReader();
                    }
                    if (Internal.ReaderFinder.AvReaders.ContainsKey(key))
                    {
                        if (!string.IsNullOrWhiteSpace(Internal.ReaderFinder.AvReaders[key].connection_handler))
                        {
                            if (SmartCards[key].LinkedEndpoint != Internal.ReaderFinder.AvReaders[key].connection_handler)
                            {
                                SmartCards[key].SetEndpoint(Internal.ReaderFinder.AvReaders[key].connection_handler);
                            }
                        }
                        else if (!string.IsNullOrWhiteSpace(SmartCards[key].LinkedEndpoint))
                        {
                            SmartCards[key].SetEndpoint("");
                        }
                    }
                }
            }
            if (readers_rem.Count > 0)
            {
                lock (SmartCards)
                {
                    foreach (string key in readers_rem)
                    {
                        if (SmartCards.ContainsKey(key))
                        {
                            SmartCards.Remove(key);
                        }
                    }
                }
            }
            
            // pers_o collects reachable configured readers per profile, pers_u unreachable ones.
            // Example: config r1 and r2 both for profile "P", finder sees only r1, gives pers_o
            // {"P": [r1]} and pers_u {"P": [r2]}, which makes the "readers" warning list "P".
            Dictionary<string, List<string>> pers_u = new Dictionary<string, List<string>>(),
                pers_o = new Dictionary<string, List<string>>();

            foreach (string readerKey in Internal.CfgMan.GenCfg.readers.Keys)
            {
                if (Internal.ReaderFinder.AvReaders.ContainsKey(readerKey))
                {
                    if (!string.IsNullOrWhiteSpace(Internal.CfgMan.GenCfg.readers[readerKey].instanz))
                    {
                        if (!pers_o.ContainsKey(Internal.CfgMan.GenCfg.readers[readerKey].instanz))
                        {
                            pers_o[Internal.CfgMan.GenCfg.readers[readerKey].instanz] = new List<string>();
                        }
                        pers_o[Internal.CfgMan.GenCfg.readers[readerKey].instanz].Add(readerKey);
                    }
                }
                else
                {
                    if (!string.IsNullOrWhiteSpace(Internal.CfgMan.GenCfg.readers[readerKey].instanz))
                    {
                        if (!pers_u.ContainsKey(Internal.CfgMan.GenCfg.readers[readerKey].instanz))
                        {
                            pers_u[Internal.CfgMan.GenCfg.readers[readerKey].instanz] = new List<string>();
                        }
                        pers_u[Internal.CfgMan.GenCfg.readers[readerKey].instanz].Add(readerKey);
                    }
                }
            }
            // A newly added reader that is unconfigured or has a blank instanz has no profile to
            // report its state, so it is asked to publish its state itself.
            foreach(string key in readers_add)
            {
                if (!Internal.CfgMan.GenCfg.readers.ContainsKey(key))
                {
                    this.SmartCards[key].TriggerReaderState();
                }
                else
                {
                    if (string.IsNullOrWhiteSpace(Internal.CfgMan.GenCfg.readers[key].instanz))
                    {
                        this.SmartCards[key].TriggerReaderState();
                    }
                }
            }
            // Dynamically linked readers count as reachable for their linked profile; the Contains
            // check keeps a reader from being listed twice.
            foreach (string key in SmartCards.Keys)
            {
                if (SmartCards[key].DynamicLinked && !string.IsNullOrWhiteSpace(SmartCards[key].LinkedProfil))
                {
                    if (!pers_o.ContainsKey(SmartCards[key].LinkedProfil))
                    {
                        pers_o[SmartCards[key].LinkedProfil] = new List<string>();
                    }
                    if (!pers_o[SmartCards[key].LinkedProfil].Contains(key))
                    {
                        pers_o[SmartCards[key].LinkedProfil].Add(key);
                    }
                }
            }
            UpdateReaders(pers_u, pers_o);
        }

        /// <summary>
        /// The server's own chat identity, sent as the sender of chat login requests and client
        /// lists; user and machine names are read once, when the manager is created.
        /// </summary>
        internal ClientChatUser ServerChatUser = new ClientChatUser()
        {
            Date = DateTime.UtcNow,
            UserName = System.Environment.UserName,
            MachineName = System.Environment.MachineName,
            ProductVersion = Application.ProductVersion,
            Handler = "SRV",
        };

        /// <summary>
        /// Handles events from intercom clients. "logindata" runs for any known client; uploads,
        /// vehicle download requests, config edits and debug console commands only for registered
        /// clients. Events from unknown clients are ignored.
        /// </summary>
        internal void iHandleClientEvents(List<Event> events, string Client, bool LocalServer)
        {
            foreach (Event ev in events)
            {
                if (ev.@event == "logindata" && _interComClients.ContainsKey(Client))
                {
                    JsonData.ClientLogin login = PusherHelper.Deserialize<JsonData.ClientLogin>(ev.data);
                    bool canlogin = true;
                    // Only remote clients are checked, and only when remote authentication is on:
                    // the sent key must equal a configured non-blank token. Local clients always
                    // pass.
                    if (!LocalServer && Internal.CfgMan.GenCfg.rem_listen_auth)
                    {
                        if (!string.IsNullOrWhiteSpace(login.AuthKey))
                            if (!string.IsNullOrWhiteSpace(Internal.CfgMan.RemAuthToken))
                            {
                                if (login.AuthKey != Internal.CfgMan.RemAuthToken) canlogin = false;
                            }
                            else canlogin = false;
                        else canlogin = false;
                    }
                    // A failed check does not call SetLogon, so the client's existing Registered
                    // value decides what follows.
                    if (canlogin) _interComClients[Client].SetLogon(login, true);
                    if (_interComClients[Client].Registered)
                    {
                        // On login the client first gets a chat login request, then one batch with
                        // the config, the reader finder list, stored reader states, connected
                        // reader clients and profile states, then the warnings if there are any.
                        // Remote clients get config data built for remote use (false), local
                        // clients for local use (true).
                        if (!LocalServer)
                        {
                            _RemoteServer.SendData(new TransferConainter(InterComCommandCode.ClientChatEvent, new ClientChatEvent() { Date = DateTime.UtcNow, State = ClientChatState.RequestLogin, From = ServerChatUser, To = new ClientChatUser() }.GetSendData()), Client, false);
                            
                            List<Event> npevents = new List<Event>();

                            npevents.Add(new Event() { @event = "ntcconfig", time = DateTime.UtcNow, data = PusherHelper.GetJsonFromObject(Internal.CfgMan.ToInterComData(false)) });
                            npevents.Add(new Event() { @event = "ReaderFindereEvent", time = DateTime.UtcNow, data = PusherHelper.GetJsonFromObject(new JsonData.ReaderFinderEvent() { type = "list", readers = Internal.ReaderFinder.AvReaderList }) });
                            
                            
                            if (PrefStates.Count > 0)
                            {
                                List<JsonData.ReaderStateEvent> pref = new List<JsonData.ReaderStateEvent>();
                                foreach (string key in PrefStates.Keys.ToArray())
                                {
                                    if (PrefStates.ContainsKey(key))
                                    {
                                        pref.Add(PrefStates[key].ToLocalTransContainer());
                                    }
                                }
                                if (pref.Count > 0) npevents.Add(new Event() { @event = "ReaderStateEvent", time = DateTime.UtcNow, data = PusherHelper.GetJsonFromObject(pref) });
                            }
                            if (_readersClients.Count > 0)
                            {
                                List<LoginForClient> cl = new List<LoginForClient>();
                                foreach (string key in _readersClients.Keys.ToArray())
                                {
                                    if (_readersClients.ContainsKey(key))
                                    {
                                        if (_readersClients[key].Registered)
                                        {
                                            cl.Add(_readersClients[key].ClientLogonForClient);
                                        }
                                    }
                                }
                                if (cl.Count > 0) npevents.Add(new Event() { @event = "ConReadersEvent", time = DateTime.UtcNow, data = PusherHelper.GetJsonFromObject(cl) });
                            }

                            if (Data.Count > 0)
                            {
                                List<JsonData.ProfileEvent> pev = new List<JsonData.ProfileEvent>();
                                foreach (string key in Data.Keys.ToArray())
                                {
                                    if (Data.ContainsKey(key))
                                    {
                                        JsonData.ProfileEvent pe = Data[key].CreateProfileEvent(true);
                                        pev.Add(pe);
                                    }
                                }
                                npevents.Add(new Event() { @event = "profileevent", time = DateTime.UtcNow, data = PusherHelper.GetJsonFromObject(pev) });
                            }

                            if (npevents.Count > 0) _RemoteServer.SendEvent(npevents, Client, true);

                            if (CfgWarnList.Count > 0)
                            {
                                _RemoteServer.SendData(new TransferConainter(InterComCommandCode.ServerErrorWarnings, new ServiceWarnings() { Warnings = _interComClients[Client].CompileWarnings(CfgWarnList) }.GetSendData()), Client, false);
                            }
                        }
                        else
                        {
                            _LocalServer.SendData(new TransferConainter(InterComCommandCode.ClientChatEvent, new ClientChatEvent() { Date = DateTime.UtcNow, State = ClientChatState.RequestLogin, From = ServerChatUser, To = new ClientChatUser() }.GetSendData()), Client);

                            List<Event> npevents = new List<Event>();

                            npevents.Add(new Event() { @event = "ntcconfig", time = DateTime.UtcNow, data = PusherHelper.GetJsonFromObject(Internal.CfgMan.ToInterComData(true)) });
                            npevents.Add(new Event() { @event = "ReaderFindereEvent", time = DateTime.UtcNow, data = PusherHelper.GetJsonFromObject(new JsonData.ReaderFinderEvent() { type = "list", readers = Internal.ReaderFinder.AvReaderList }) });

                            if (PrefStates.Count > 0)
                            {
                                List<JsonData.ReaderStateEvent> pref = new List<JsonData.ReaderStateEvent>();
                                foreach (string key in PrefStates.Keys.ToArray())
                                {
                                    if (PrefStates.ContainsKey(key))
                                    {
                                        pref.Add(PrefStates[key].ToLocalTransContainer());
                                    }
                                }
                                if (pref.Count > 0) npevents.Add(new Event() { @event = "ReaderStateEvent", time = DateTime.UtcNow, data = PusherHelper.GetJsonFromObject(pref) });
                            }
                            if (_readersClients.Count > 0)
                            {
                                List<LoginForClient> cl = new List<LoginForClient>();
                                foreach (string key in _readersClients.Keys.ToArray())
                                {
                                    if (_readersClients.ContainsKey(key))
                                    {
                                        if (_readersClients[key].Registered)
                                        {
                                            cl.Add(_readersClients[key].ClientLogonForClient);
                                        }
                                    }
                                }
                                if (cl.Count > 0) npevents.Add(new Event() { @event = "ConReadersEvent", time = DateTime.UtcNow, data = PusherHelper.GetJsonFromObject(cl) });
                            }

                            if (Data.Count > 0)
                            {
                                List<JsonData.ProfileEvent> pev = new List<JsonData.ProfileEvent>();
                                foreach (string key in Data.Keys.ToArray())
                                {
                                    if (Data.ContainsKey(key))
                                    {
                                        JsonData.ProfileEvent pe = Data[key].CreateProfileEvent(true);
                                        pev.Add(pe);
                                    }
                                }
                                npevents.Add(new Event() { @event = "profileevent", time = DateTime.UtcNow, data = PusherHelper.GetJsonFromObject(pev) });
                            }

                            if (npevents.Count > 0) _LocalServer.SendEvent(npevents, Client);

                            if (CfgWarnList.Count > 0)
                            {
                                _LocalServer.SendData(new TransferConainter(InterComCommandCode.ServerErrorWarnings, new ServiceWarnings() { Warnings = _interComClients[Client].CompileWarnings(CfgWarnList) }.GetSendData()), Client);
                            }
                        }
                    }
                    else if (!LocalServer)
                    {
                        // A remote client that is not registered after login data has its session
                        // closed; local clients stay connected.
                        _interComClients[Client].CloseRemoteSession();
                    }
                }
                if (ev.@event == "UploadDataEvent" && _interComClients.ContainsKey(Client) && _interComClients[Client].Registered)
                {
                    List<UploadDataEvent> differentupload = new List<UploadDataEvent>();
                    // An upload arrives either as one event or as a list of nested events; both
                    // forms end up in one list for a single command reply.
                    if (ev.ShouldSerializeevents())
                    {
                        foreach (Event e in ev.events)
                        {
                            if (e.@event == "UploadDataEvent")
                            {
                                UploadDataEvent de = PusherHelper.Deserialize<UploadDataEvent>(e.data);
                                // Base64 data carried on the event is used as the file data only
                                // when the payload has none of its own.
                                if (e.ShouldSerializebase64data() && !de.ShouldSerializefiledata()) de.filedata = e.base64data;
                                differentupload.Add(de);
                            }
                        }
                    }
                    else
                    {
                        UploadDataEvent de = PusherHelper.Deserialize<UploadDataEvent>(ev.data);
                        if (ev.ShouldSerializebase64data() && !de.ShouldSerializefiledata()) de.filedata = ev.base64data;
                        differentupload.Add(de);
                    }

                    byte[] res = iSendUploadDataCommand(differentupload, Client, LocalServer);
                    iSendData(res, LocalServer, Client);
                }
                if (ev.@event == "VehicleDownloadRequest" && _interComClients.ContainsKey(Client) && _interComClients[Client].Registered)
                {
                    VehicleDownloadRequest vdr = PusherHelper.Deserialize<VehicleDownloadRequest>(ev.data);
                    byte[] res = iSendVehicleDownloadRequest(vdr, Client, LocalServer);
                    iSendData(res, LocalServer, Client);
                }
                if (ev.@event == "configurentc" && _interComClients.ContainsKey(Client) && _interComClients[Client].Registered)
                {
                    // A leading "[" marks a list of config items, each applied and answered
                    // separately in order.
                    if (ev.data.StartsWith("["))
                    {
                        List<JsonData.MivevioConfig> cfg = PusherHelper.Deserialize<List<JsonData.MivevioConfig>>(ev.data);
                        foreach (JsonData.MivevioConfig n in cfg)
                        {
                            iHandleEditConfigItem(n, Client, LocalServer);
                        }
                    }
                    else
                    {
                        JsonData.MivevioConfig cfg = PusherHelper.Deserialize<JsonData.MivevioConfig>(ev.data);
                        iHandleEditConfigItem(cfg, Client, LocalServer);
                    }
                }
                if (ev.@event == "ntcdbgconsole")
                {
                    if (_interComClients.ContainsKey(Client) && _interComClients[Client].Registered)
                    {
                        iHandleDbgConsoleCommand(ev, Client, LocalServer);
                    }
                }
            }
        }

        /// <summary>
        /// Routes chat events. Direct messages are re-addressed using the logins the server stored,
        /// then sent to the target; broadcasts go to all clients through both servers; PerformLogin
        /// stores the sender's chat identity, announces it to everyone and sends the sender the
        /// list of other logged-in chat users. The return value is always empty.
        /// </summary>
        internal byte[] iHandleClientChat(ClientChatEvent clientChatEvent, string Client, bool LocalServer)
        {
            if (clientChatEvent.State == ClientChatState.Client2ClientMessage || clientChatEvent.State == ClientChatState.Client2ClientFile)
            {
                if (_interComClients.ContainsKey(Client) && _interComClients.ContainsKey(clientChatEvent.To.Handler))
                {
                    // This is the same object that came in, not a copy, so the rewritten From and
                    // To fields change the caller's event too.
                    ClientChatEvent sendChatEvent = clientChatEvent;
                    sendChatEvent.From = _interComClients[Client].ChatInfo.Login;
                    sendChatEvent.To = _interComClients[clientChatEvent.To.Handler].ChatInfo.Login;
                    iSendData(new TransferConainter(InterComCommandCode.ClientChatEvent, sendChatEvent.GetSendData()), _interComClients[clientChatEvent.To.Handler]);
                }
            }
            if (clientChatEvent.State == ClientChatState.ClientBroadcastMessage || clientChatEvent.State == ClientChatState.ClientBroadcastFile)
            {
                ClientChatEvent sendChatEvent = clientChatEvent;
                sendChatEvent.From = _interComClients[Client].ChatInfo.Login;
                sendChatEvent.To = new ClientChatUser();
                iSendBroadcast((new TransferConainter(InterComCommandCode.ClientChatEvent, sendChatEvent.GetSendData())).GetBytes());
            }

            if (clientChatEvent.State == ClientChatState.PerformLogin)
            {
                // The handle is set from the connection rather than trusted from the client, so
                // other clients can address this user by it.
                clientChatEvent.Login.Handler = Client;
                if (_interComClients.ContainsKey(Client))
                {
                    _interComClients[Client].SetChatInfo(clientChatEvent);
                }
                iSendBroadcast((new TransferConainter(InterComCommandCode.ClientChatEvent, (new ClientChatEvent() { State = ClientChatState.ClientLogin, Date = clientChatEvent.Date, From = clientChatEvent.Login }).GetSendData())).GetBytes());

                List<ClientChatUser> clients = new List<ClientChatUser>();
                foreach (var key in _interComClients.Keys.ToArray())
                {
                    // The list holds other clients currently in the PerformLogin chat state; the
                    // sender is excluded because it has just been announced.
                    if (_interComClients.ContainsKey(key) && _interComClients[key].ChatInfo.State == ClientChatState.PerformLogin && key != Client)
                    {
                        clients.Add(_interComClients[key].ChatInfo.Login);
                    }
                }
                iSendData((new TransferConainter(InterComCommandCode.ClientChatEvent, (new ClientChatEvent() { To = clientChatEvent.Login, From = ServerChatUser, State = ClientChatState.ClientList, Date = clientChatEvent.Date, Clients = clients }).GetSendData())), LocalServer, Client);
            }
            return new byte[0];
        }

        /// <summary>
        /// Debug console replies always use the "ntcdbgconsole" event. A known query
        /// ("readers.get", "clients.get", "readercon.get", "instances.get") returns the matching
        /// internal table as JSON with the request echoed in srcdata; anything else returns
        /// "error_nocommand".
        /// </summary>
        private void iHandleDbgConsoleCommand(Event ev, string Client, bool LocalServer)
        {
            Event er = new Event() { data = "error_nocommand", @event = "ntcdbgconsole", time = DateTime.UtcNow };
            if (!(string.IsNullOrWhiteSpace(ev.data)))
            {
                er.srcdata = ev.data;
                if (ev.data == "readers.get")
                    er.data = JsonHelper.SerializeObjectAsJsonString(SmartCards);
                if (ev.data == "clients.get")
                    er.data = JsonHelper.SerializeObjectAsJsonString(_interComClients);
                if (ev.data == "readercon.get")
                    er.data = JsonHelper.SerializeObjectAsJsonString(_readersClients);
                if (ev.data == "instances.get")
                    er.data = JsonHelper.SerializeObjectAsJsonString(Data);
            }
            iSendData(er, LocalServer, Client);
        }
    }
}
