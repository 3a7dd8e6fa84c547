/*
 * Runs the reader core behind the service container: Init logs the shared configuration warnings,
 * Start validates the instance configuration and picks the connection settings, and Stop tears
 * everything down. Start builds a pcscManager for id.fortype.0 when at least one tunnel is usable,
 * and starts a background Overwatch thread that about ten seconds later creates the named-pipe
 * client (not on Unix) and the TCP client. Events from either client come back through
 * iOnReciveReaderServerEvent, which answers pings, logs in and forwards smart card commands to the
 * manager. Outgoing events go through the Send methods only to clients marked ready.
 */
namespace mivevio.reader.pcsc
{
    using mivevio.reader.api;
    using mivevio.reader.api.App;
    using mivevio.reader.api.Model;
    using mivevio.reader.pcsc.Connections;
    using System.Collections.Generic;
    using System.IO;
    using System.Threading;

    class SyrotorServiceCore
    {
        /// <summary>
        /// Loop flag for Overwatch; Stop clears it.
        /// </summary>
        private bool RunningApp = true;

        /// <summary>
        /// Connection settings chosen by Start; a non-null value makes Overwatch create the
        /// matching client, and local_config is not set on Unix.
        /// </summary>
        private ConnectionDetailsConfiguration local_config;
        private ConnectionDetailsConfiguration tcp_config;


        #region "namedpipe"

        /// <summary>
        /// Created by Overwatch and cleared by Stop; the Send methods check for null because events
        /// may be sent before the clients exist or after Stop.
        /// </summary>
        MivevioTcpClient _ReaderTcpClient = null;
        MivevioLocalClient _ReaderLocalClient = null;

        #endregion
        private Thread OverwatchThread = null;

        public SyrotorServiceCore()
        {
        }

        private pcscManager pcscManager;
        /// <summary>
        /// Only reports warnings and changes no state, so Start still runs with a configuration
        /// that has warnings.
        /// </summary>
        internal void Init(bool RunFromService)
        {
            var dir_exists = System.IO.Directory.Exists(mivevio.reader.api.App.DataManager.SConfigurator.ApplicationDataPath);

            var result = Program.GetConfigurationWarnings();
            if (result!= "")
            {
                Internal.LogWarnMessage("Configuration warnings: \n"+ result, true);
            }
        }

        /// <summary>
        /// Mirrors GetConfigurationWarnings: only an active, non-template configuration of this
        /// reader type with a usable tunnel gets a pcscManager. Otherwise Start still launches
        /// Overwatch, whose clients then stay unset because neither settings field was assigned.
        /// </summary>
        internal void Start()
        {
         

            if (!string.IsNullOrWhiteSpace(mivevio.reader.api.App.DataManager.ConfigurationBy) && 
                mivevio.reader.api.App.DataManager.ConfigurationBy != "template")
            {
                var cfg = mivevio.reader.api.App.DataManager.Configuration;

                if (cfg.active)
                {

                    if (cfg.fortype == Program.READERTYPE)
                    {
                        if (string.IsNullOrWhiteSpace(cfg.id))
                        {
                            // An empty id becomes local only when TCP is unusable, and this writes
                            // into the shared configuration, so later logins report local. A
                            // pipe-only setup gives the manager index local.pcsc.0; with usable
                            // TCP the id stays empty and nothing is started, matching the fatal
                            // warning.
                            if (cfg.connections == null || cfg.connections.tcpsocket == null || cfg.connections.tcpsocket.CanUseThisEntry(true)==false)
                            {
                                cfg.id = "local";   
                            }                           
                        }

                        if (!string.IsNullOrWhiteSpace(cfg.id))
                        {
                            bool any_tunnel_has_sucess = false;
                            if (cfg.connections != null)
                            {
                                if (cfg.connections.namedpipe != null)
                                {
                                    if (cfg.connections.namedpipe.CanUseThisEntry() == true)
                                    {
                                        if (System.Environment.OSVersion.Platform.Equals(System.PlatformID.Unix) == false)
                                        {
                                            local_config = cfg.connections.namedpipe;
                                            any_tunnel_has_sucess = true;
                                        }
                                    }
                                }

                                if (cfg.connections.tcpsocket != null)
                                {
                                    if (cfg.connections.tcpsocket.CanUseThisEntry(true) == true)
                                    {
                                        any_tunnel_has_sucess = true;
                                        tcp_config = cfg.connections.tcpsocket;
                                    }
                                }
                            }

                            if (any_tunnel_has_sucess)
                            {
                                // The index is id.fortype.0, so the id reader1 gives
                                // reader1.pcsc.0.
                                this.pcscManager = new pcscManager(cfg.id + "." + cfg.fortype +".0");
                                this.pcscManager.Host = this;
                            }

                        } 
                    }
                }
            }

            if (this.pcscManager != null)
            {
                this.pcscManager.Start();
            }

            // An Overwatch thread from an earlier Start is aborted so that only one thread creates
            // clients.
            if (OverwatchThread != null)
            {
                OverwatchThread.Abort(); OverwatchThread = null;
            }
            OverwatchThread = new Thread(this.Overwatch);
            OverwatchThread.IsBackground = true;
            OverwatchThread.Start();
        }

        /// <summary>
        /// namedpipe selects the target client; the event is dropped silently when that client is
        /// missing or not yet ReadyForData.
        /// </summary>
        internal void SendReaderEvent(bool namedpipe, string ev_index, object ev_data)
        {
            if (namedpipe==true)
            {
                if (_ReaderLocalClient != null)
                {
                    if (_ReaderLocalClient.ReadyForData)
                    {
                        _ReaderLocalClient.SendReaderEvent(ev_index, ev_data);
                    }
                     
                }
            }
            else 
            {
                if (_ReaderTcpClient != null)
                {
                    if (this._ReaderTcpClient.ReadyForData)
                    {
                        _ReaderTcpClient.SendReaderEvent(ev_index, ev_data);
                    }
                }
            }
        }

        /// <summary>
        /// Sends to each client that exists and is ready, so an event can reach both tunnels or
        /// none.
        /// </summary>
        internal void SendBroadcastReaderEvent(string ev_index, object ev_data)
        {
            if (_ReaderLocalClient != null)
            {
                if (_ReaderLocalClient.ReadyForData)
                {
                    _ReaderLocalClient.SendReaderEvent(ev_index, ev_data);
                }
            }

            if (_ReaderTcpClient != null)
            {
                if (_ReaderTcpClient.ReadyForData)
                {
                    _ReaderTcpClient.SendReaderEvent(ev_index, ev_data);
                }
            }
        }

        /// <summary>
        /// Handles a batch of events from one client; replies go straight to sender and bypass the
        /// ReadyForData gate. Unknown event names are ignored.
        /// </summary>
        internal void iOnReciveReaderServerEvent(bool namedpipe, List<Event> events, IBaseClientConnection sender)
        {
            foreach (var EV in events)
            {
                if (EV.@event == "pong.server")
                {
                    continue;
                }
                else if (EV.@event == "ping.reader")
                {
                    sender.SendReaderEvent("pong.reader",null);
                    continue;
                }
                else if (EV.@event == "request.login")
                {
                    var request = JsonHelper.DeserializeToClass<LoginRequest>(EV.data);
                    var login = Login.GetWithEnvoiments();
                    login.index = mivevio.reader.api.App.DataManager.Configuration.id;
                    login.type = mivevio.reader.api.App.DataManager.Configuration.fortype;
                    // The auth token is added only over TCP; tcpsocket is set on this path because
                    // the TCP client is created only from a usable tcpsocket entry.
                    if (namedpipe==false)
                    {
                        if (!string.IsNullOrWhiteSpace(mivevio.reader.api.App.DataManager.Configuration.connections.tcpsocket.auth_token))
                        {
                            login.authtoken = mivevio.reader.api.App.DataManager.Configuration.connections.tcpsocket.auth_token;
                        }
                    }
                    sender.SendReaderEvent("login", login);
                    continue;
                }
                else if (EV.@event == "smartcardcommand")
                    {

                    var smart_card_command = JsonHelper.DeserializeToClass<SmartCardCommand>(EV.data);
                    if (this.pcscManager!=null)
                    {
                        // The manager decides through response_ready whether a reply is sent;
                        // without a manager the command is ignored.
                        bool response_ready = false;
                        var restler  =  this.pcscManager.PerformCardCommand(smart_card_command, namedpipe, ref response_ready, null);
                        if (response_ready==true)
                        {
                            sender.SendReaderEvent("smartcardcommand", restler);
                        }
                    }


                    continue;
                }
                else if (EV.@event == "login.response")
                {
                    // server ready 
                    var login_response = JsonHelper.DeserializeToClass<LoginResponse>(EV.data);
                    // instance.state is sent before ReadyForData is set, so it is the first event
                    // after login; only after that do the Send methods deliver to this client.
                    if (login_response.state == "ready")
                    {
                        if (this.pcscManager != null)
                        {
                            sender.SendReaderEvent("instance.state", this.pcscManager.InstanceState);
                        }
                  
                        sender.ReadyForData = true;

                    }


                    continue;
                }

            }
        }

        /// <summary>
        /// e counts one-second ticks; at the tenth tick the clients are created once, and
        /// afterwards the loop only sleeps until RunningApp is cleared.
        /// </summary>
        private void Overwatch()
        {
            bool config_sent = false;
            int e = 0;
            do
            {
                if (!config_sent)
                {
                    if (e == 10)
                    {
                        if (System.Environment.OSVersion.Platform.Equals(System.PlatformID.Unix) == false)
                        {
                            if (local_config != null)
                            {
                                this._ReaderLocalClient = new MivevioLocalClient();
                                this._ReaderLocalClient.NamedPipe = true;
                                this._ReaderLocalClient.Host = this;
                                this._ReaderLocalClient.Start("local");
                            }
                        }

                        if (tcp_config != null)
                        {
                            this._ReaderTcpClient = new MivevioTcpClient();
                            this._ReaderTcpClient.NamedPipe = false;
                            this._ReaderTcpClient.Host = this;
                            this._ReaderTcpClient.Start("tcp", tcp_config.iporhostname, (int)tcp_config.port);
                        }

                        config_sent = true;
                    }

                    e++;
                }

                Thread.Sleep(1000);
            } while (RunningApp);

        }

        /// <summary>
        /// The clients are stopped and cleared first so no further events go out, then Overwatch is
        /// aborted and the manager is stopped last.
        /// </summary>
        internal void Stop()
        {
            RunningApp = false;
 
            if (_ReaderLocalClient != null)
            {
                _ReaderLocalClient.Stop();
                this._ReaderLocalClient = null;
            }

            if (_ReaderTcpClient != null)
            {
                _ReaderTcpClient.Stop();
                this._ReaderTcpClient = null;
            }

            if (OverwatchThread != null)
            {
                OverwatchThread.Abort(); OverwatchThread = null;
            }

            if (this.pcscManager != null)
            {
                this.pcscManager.Stop();
            }
        }
    }
}
