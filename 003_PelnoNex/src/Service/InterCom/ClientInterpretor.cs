/*
 * Receives containers from client connections, each identified by a connection index string. It
 * decodes each container by its command code, turns most payloads into JSON Event objects and
 * hands them to subscribers through its events. It also owns the table of connections, a "LOCAL"
 * one plus remote clients built from configuration, and routes every outgoing send through that
 * table by index. Configuration pushes follow a blocking handshake: PostConfigItem sends an event
 * and then polls a command state that UpdateCpmmandState must store while the wait runs.
 * Configuration received from a connection is cached per index before listeners are told about it.
 */
using FenveNor.Tacho;
using FenveNor.Tacho.Commands;
using FenveNor.Tacho.Container;
using FenveNor.Tacho.NCommands;
using PelnoNex.Service.Config;
using PelnoNex.Service.WebSockets;
using PelnoNex.UI;
using static PelnoNex.UI.ProfileOverview;
using Newtonsoft.Json;
using mivevio.reader.api.Model;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using System.Threading;
using System.Windows.Forms;

namespace PelnoNex.Service.InterCom
{
    /// <summary>
    /// All events are raised on the thread that calls processCommand or the public methods, and
    /// every raise is guarded by a null check, so an event with no subscriber simply drops its
    /// payload.
    /// </summary>
    internal class ClientInterpretor
    {
        internal event EmptyDelegate StartProgressEvent;

        internal event EmptyDelegate StopProgressEvent;

        internal Dictionary<string, Dictionary<string, InterStructcs.JsonData.ReaderStateEvent>> ConReaders = new Dictionary<string, Dictionary<string, InterStructcs.JsonData.ReaderStateEvent>>();

        internal Dictionary<string, Dictionary<string, LoginForClient>> ConReaderInst = new Dictionary<string, Dictionary<string, LoginForClient>>();

        internal Dictionary<string, Dictionary<string, VisibleProfileEvent>> ConProfiles = new Dictionary<string, Dictionary<string, VisibleProfileEvent>>();

        /// <summary>
        /// Holds the last configuration seen per connection index. Both UpdateConfig and the
        /// intercom Config handler overwrite it. An entry stays after DestroyConnection removes
        /// that connection.
        /// </summary>
        internal Dictionary<string, ConfigManagerData> LastConfig = new Dictionary<string, ConfigManagerData>();

        /// <summary>
        /// Holds the most recent command state whose command is "EditConfigItem". PostConfigItem
        /// replaces it with a fresh CommandState before sending. TrySendConfigContainer then polls
        /// its command field, and AnalyseCfgConfigItemResult reads its state. Only
        /// UpdateCpmmandState fills it, so the config handshake can complete only if that method is
        /// called from elsewhere while the polling loop runs.
        /// </summary>
        private FenveNor.Tacho.NCommands.CommandState cfg_mutex_Data = new FenveNor.Tacho.NCommands.CommandState();

        /// <summary>
        /// Connections are keyed by index: "LOCAL" for the local client, and remote entries under
        /// their config key or UID. Every lookup first checks that the index is non-empty or
        /// present, so an unknown index makes a send return false instead of throwing.
        /// </summary>
        private Dictionary<string, IBaseClientConnection> Connections = new Dictionary<string, IBaseClientConnection>();

        internal event OnReciveEventDataDelegate OnReciveEventDataEvent;

        internal event OnReciveSingelEventDataDelegate OnReciveSingelEventDataEvent;

        internal event OnIntercomOtherUploadStateEventDelegate OnIntercomOtherUploadStateEvent;

        internal event OnRemClientRelatetEventDelegate OnRemClientRelatetEvent;

        internal event OnReciveCommandAcknowledgmentDelegate OnReciveCommandAcknowledgmentEvent;

        internal event OnReciveCommandIdAcknowledgmentDelegate OnReciveCommandIdAcknowledgmentEvent;

        internal event OnReciveCommandRefAcknowledgmentDelegate OnReciveCommandRefAcknowledgmentEvent;

        /// <summary>
        /// Setting this to true from outside ends the wait loops in PostConfigItem and
        /// TrySendConfigContainer at their next loop condition check. PostConfigItem clears it
        /// again at the start of each post.
        /// </summary>
        internal bool ExitSendprozess;

        /// <summary>
        /// TimedCall does nothing until InitConnections sets this, so connections are not driven
        /// before the table has been filled.
        /// </summary>
        private bool _ReqStart = false;

        /// <summary>
        /// This is the target index for the SendEvent and SendData overloads that take no index. If
        /// it is null or empty, those overloads return false.
        /// </summary>
        internal string SelectedConnection { get; set; }

        /// <summary>
        /// StartProgress, StopProgress, LookUI and UnLookUI only relay to their events. None of the
        /// receive or send paths in this class invoke them.
        /// </summary>
        internal void StartProgress()
        {
            if (this.StartProgressEvent != null)
            {
                this.StartProgressEvent();
            }
        }

        internal void StopProgress()
        {
            if (this.StopProgressEvent != null)
            {
                this.StopProgressEvent();
            }
        }

        internal event OnUnlookUIDelegate OnUnlookUIEvent;

        internal event OnLookUIDelegate OnLookUIEvent;

        internal void LookUI()
        {
            if (this.OnLookUIEvent != null)
            {
                this.OnLookUIEvent();
            }
        }

        internal void UnLookUI()
        {
            if (this.OnUnlookUIEvent != null)
            {
                this.OnUnlookUIEvent();
            }
        }

        internal event OnRequestRestartServiceDelegate OnRequestRestartService;

        internal event OnDisconnectedDelegate OnDisconnected;

        internal event OnConfigReciveDelegate OnConfigRecive;

        internal event OnUnhandledInterComCommandDelegate OnUnhandledInterComCommand;

        internal event OnIntercomWLogMessageEventDelegate OnIntercomWLogMessageEvent;

        internal event OnIntercomLogMessageEventDelegate OnIntercomLogMessageEvent;

        /// <summary>
        /// Serialises the event to JSON with PusherHelper and encodes it as UTF-8. processCommand
        /// uses the same encoding when it decodes JSONContainer payloads.
        /// </summary>
        internal byte[] GetEventData(FenveNor.Tacho.Commands.Event @event)
        {
            return Encoding.UTF8.GetBytes(PusherHelper.GetJsonFromObject(@event));
        }

        /// <summary>
        /// Answers each "request.login" event in the batch directly, by sending a "logindata" event
        /// back over the same connection. If any event in the batch has another name, the whole
        /// original list, login requests included, is forwarded once to OnReciveEventDataEvent. For
        /// example, [request.login, X] sends one reply and forwards both events, while
        /// [request.login] alone forwards nothing.
        /// </summary>
        internal void HandleCommand(List<FenveNor.Tacho.Commands.Event> Data, string ConnectionIndex)
        {
            bool flag = false;
            foreach (FenveNor.Tacho.Commands.Event item in Data)
            {
                if (item.@event == "request.login")
                {
                    InterStructcs.JsonData.ClientLogin clientLogin = InterStructcs.JsonData.ClientLogin.CreateNewFromClient();
                    clientLogin.Language = Program._currentlng;
                    // For an empty or unknown index, AuthKey keeps whatever CreateNewFromClient
                    // set. SendEvent also returns false for such an index, so no reply leaves at
                    // all.
                    if (!string.IsNullOrEmpty(ConnectionIndex) && Connections.ContainsKey(ConnectionIndex))
                    {
                        clientLogin.AuthKey = Connections[ConnectionIndex].AuthToken;
                    }
                    SendEvent(new FenveNor.Tacho.Commands.Event
                    {
                        @event = "logindata",
                        time = DateTime.UtcNow,
                        data = PusherHelper.GetJsonFromObject(clientLogin)
                    }, ConnectionIndex);
                }
                else
                {
                    flag = true;
                }
            }
            if (flag && this.OnReciveEventDataEvent != null)
            {
                this.OnReciveEventDataEvent(Data, ConnectionIndex);
            }
        }

        /// <summary>
        /// Converts the binary company card command into a SmartCardCommand marked as coming from a
        /// unit request, then republishes it as a single "SmartCardCommand" JSON event.
        /// </summary>
        private void HandleCommand(CompanyCardCommand Data, string ConnectionIndex)
        {
            FenveNor.Tacho.Commands.Event @event = new FenveNor.Tacho.Commands.Event
            {
                @event = "SmartCardCommand",
                time = DateTime.UtcNow,
                data = PusherHelper.GetJsonFromObject(FenveNor.Tacho.NCommands.SmartCardCommand.From(Data, FromUnitRequest: true))
            };
            if (this.OnReciveSingelEventDataEvent != null)
            {
                this.OnReciveSingelEventDataEvent(@event, ConnectionIndex);
            }
        }

        /// <summary>
        /// Publishes the converted list under "AssistantList". The VehicleList handler below
        /// follows the same pattern under "VehicleList".
        /// </summary>
        private void HandleCommand(AssistantList Data, string ConnectionIndex)
        {
            FenveNor.Tacho.Commands.Event @event = new FenveNor.Tacho.Commands.Event
            {
                @event = "AssistantList",
                time = DateTime.UtcNow,
                data = PusherHelper.GetJsonFromObject(Data.ToNew())
            };
            if (this.OnReciveSingelEventDataEvent != null)
            {
                this.OnReciveSingelEventDataEvent(@event, ConnectionIndex);
            }
        }

        private void HandleCommand(VehicleList Data, string ConnectionIndex)
        {
            FenveNor.Tacho.Commands.Event @event = new FenveNor.Tacho.Commands.Event
            {
                @event = "VehicleList",
                time = DateTime.UtcNow,
                data = PusherHelper.GetJsonFromObject(Data.ToNew())
            };
            if (this.OnReciveSingelEventDataEvent != null)
            {
                this.OnReciveSingelEventDataEvent(@event, ConnectionIndex);
            }
        }

        /// <summary>
        /// Builds one parent "ItemListChange" event with one child event per recognised change
        /// item. Vehicles become "VehicleUpdate" with itemtype 1, assistants become
        /// "AssistantUpdate" with itemtype 2, and fast vehicle changes become "VehicleFastUpdate",
        /// also with itemtype 1. For example, a list holding one Vehicle and one Assistant yields a
        /// parent with two children, each taking its itemid from that item's Id. Items of any other
        /// type add no child, so the parent can be published with an empty events list.
        /// </summary>
        private void HandleCommand(ItemListChange Data, string ConnectionIndex)
        {
            FenveNor.Tacho.Commands.Event @event = new FenveNor.Tacho.Commands.Event
            {
                @event = "ItemListChange",
                time = DateTime.UtcNow,
                events = new List<FenveNor.Tacho.Commands.Event>()
            };
            foreach (ListChangeItem item in Data.Data)
            {
                ListChangeItem li = item;
                // These are three separate ifs rather than else-if. Each tests a different Type
                // value, so one item still adds at most one child.
                if (li.Type == ChangeItemType.Vehicle)
                {
                    @event.events.Add(new FenveNor.Tacho.Commands.Event
                    {
                        @event = "VehicleUpdate",
                        itemid = li.Vehicle.Id,
                        itemtype = 1,
                        time = DateTime.UtcNow,
                        data = PusherHelper.GetJsonFromObject(FenveNor.Tacho.NCommands.Vehicle.From(li.Vehicle))
                    });
                }
                if (li.Type == ChangeItemType.Assistant)
                {
                    @event.events.Add(new FenveNor.Tacho.Commands.Event
                    {
                        @event = "AssistantUpdate",
                        itemid = li.Assistant.Id,
                        itemtype = 2,
                        time = DateTime.UtcNow,
                        data = PusherHelper.GetJsonFromObject(FenveNor.Tacho.NCommands.Assistant.From(li.Assistant))
                    });
                }
                if (li.Type == ChangeItemType.VehicleFast)
                {
                    @event.events.Add(new FenveNor.Tacho.Commands.Event
                    {
                        @event = "VehicleFastUpdate",
                        itemid = li.VehicleFast.Id,
                        itemtype = 1,
                        time = DateTime.UtcNow,
                        data = PusherHelper.GetJsonFromObject(FenveNor.Tacho.NCommands.Vehicle.From(li.VehicleFast))
                    });
                }
            }
            if (this.OnReciveSingelEventDataEvent != null)
            {
                this.OnReciveSingelEventDataEvent(@event, ConnectionIndex);
            }
        }

        /// <summary>
        /// Dispatches one received container. When Command is InterComClient, it switches on
        /// InterComCommand and decodes with the InterStructcs types. Otherwise it switches on
        /// Command and decodes with the FenveNor.Tacho types. The returned bytes are a reply meant
        /// for the same connection. Every branch here, Config included, leaves the reply empty, so
        /// callers that send non-empty replies send nothing for these codes.
        /// </summary>
        internal byte[] processCommand(TransferConainter UC, string ConnectionIndex)
        {
            byte[] array = new byte[0];
            // Each decoder receives this offset by ref. Only one branch runs per call, so decoding
            // always starts at byte 0 of UC.Data.
            int StartOffset = 0;
            if (UC.Command == CommandCode.InterComClient)
            {
                switch (UC.InterComCommand)
                {
                    // An explicit no-op that returns the empty reply.
                    case InterComCommandCode.None:
                        {
                            break;
                        }
                    case InterComCommandCode.JSONContainer:
                        {
                            // A JSON payload may hold one event or an array of events. A single
                            // event is wrapped in a one-element list so that both forms reach the
                            // same list handler. Any exception is logged with the connection index
                            // and swallowed. This includes parse errors, send failures in the
                            // login reply and exceptions thrown by OnReciveEventDataEvent
                            // subscribers.
                            try
                            {
                                string empty = string.Empty;
                                empty = Encoding.UTF8.GetString(UC.Data);
                                // Only the very first character is tested. Text with leading
                                // whitespace before '[' goes to the single-event parser.
                                if (empty.StartsWith("["))
                                {
                                    List<FenveNor.Tacho.Commands.Event> list = PusherHelper.Deserialize<List<FenveNor.Tacho.Commands.Event>>(empty);
                                    HandleCommand(list, ConnectionIndex);
                                }
                                else
                                {
                                    FenveNor.Tacho.Commands.Event @event = PusherHelper.Deserialize<FenveNor.Tacho.Commands.Event>(empty);
                                    List<FenveNor.Tacho.Commands.Event> list2 = new List<FenveNor.Tacho.Commands.Event>();
                                    list2.Add(@event);
                                    HandleCommand(list2, ConnectionIndex);
                                }
                            }
                            catch (Exception ex2)
                            {
                                Internal.LogErrorMessage("JSONContainer for " + ConnectionIndex + " faild", ex2);
                            }
                            break;
                        }
                    case InterComCommandCode.WLogMessage:
                        {
                            // The binary intercom decoders from here down run without a try/catch
                            // of their own. An exception from a decoder or a subscriber propagates
                            // out of processCommand to its caller.
                            HandleCommand(new InterStructcs.WLogMessage(UC.Data, ref StartOffset), ConnectionIndex);
                            break;
                        }
                    case InterComCommandCode.LogMessage:
                        {
                            HandleCommand(new InterStructcs.LogMessage(UC.Data, ref StartOffset), ConnectionIndex);
                            break;
                        }
                    case InterComCommandCode.Config:
                        {
                            // This is the only branch that assigns the reply from its handler.
                            array = HandleCommand(new InterStructcs.Config(UC.Data, ref StartOffset), ConnectionIndex);
                            break;
                        }
                    case InterComCommandCode.ReaderStateEvent:
                        {
                            HandleCommand(new InterStructcs.ReaderStateEvent(UC.Data, ref StartOffset), ConnectionIndex);
                            break;
                        }
                    case InterComCommandCode.ReaderFindereEvent:
                        {
                            HandleCommand(new InterStructcs.ReaderFindereEvent(UC.Data, ref StartOffset), ConnectionIndex);
                            break;
                        }
                    case InterComCommandCode.ClientChatEvent:
                        {
                            HandleCommand(new InterStructcs.ClientChatEvent(UC.Data, ref StartOffset), ConnectionIndex);
                            break;
                        }
                    case InterComCommandCode.MultiTransferContainer:
                        {
                            // Inner containers are run back through processCommand on the same
                            // connection, so nesting recurses.
                            HandleCommand(new InterStructcs.MultiTransferContainer(UC.Data, ref StartOffset), ConnectionIndex);
                            break;
                        }
                    case InterComCommandCode.DigiDeviceStateEvent:
                        {
                            HandleCommand(new InterStructcs.DigiDeviceStateEvent(UC.Data, ref StartOffset), ConnectionIndex);
                            break;
                        }
                    case InterComCommandCode.RemClientRelatetEvent:
                        {
                            HandleCommand(new InterStructcs.RemClientRelatetEvent(UC.Data, ref StartOffset), ConnectionIndex);
                            break;
                        }
                    case InterComCommandCode.OtherUploadStateEvent:
                        {
                            HandleCommand(new InterStructcs.OtherUploadStateEvent(UC.Data, ref StartOffset), ConnectionIndex);
                            break;
                        }
                    case InterComCommandCode.ServiceWarnings:
                        {
                            HandleCommand(new InterStructcs.ServiceWarnings(UC.Data, ref StartOffset), ConnectionIndex);
                            break;
                        }
                    case InterComCommandCode.CommandAcknowledgment:
                        {
                            HandleCommand(new InterStructcs.CommandAcknowledgment(UC.Data, ref StartOffset), ConnectionIndex);
                            break;
                        }
                    case InterComCommandCode.CommandRefAcknowledgment:
                        {
                            HandleCommand(new InterStructcs.CommandRefAcknowledgment(UC.Data, ref StartOffset), ConnectionIndex);
                            break;
                        }
                    // Any other intercom code is passed raw, with the connection index, to
                    // OnUnhandledInterComCommand so a subscriber can decode it.
                    default:
                        {
                            if (this.OnUnhandledInterComCommand != null)
                            {
                                this.OnUnhandledInterComCommand(UC, ConnectionIndex);
                            }
                            break;
                        }
                }
            }
            else
            {
                // Non-intercom codes use the FenveNor.Tacho container types. The
                // CommandAcknowledgment here is that library's type, and it goes to its own event
                // rather than becoming a "CommandState" JSON event as the intercom variant does.
                switch (UC.Command)
                {
                    case CommandCode.JSONContainer:
                        {
                            try
                            {
                                string empty2 = string.Empty;
                                empty2 = Encoding.UTF8.GetString(UC.Data);
                                if (empty2.StartsWith("["))
                                {
                                    List<FenveNor.Tacho.Commands.Event> list3 = PusherHelper.Deserialize<List<FenveNor.Tacho.Commands.Event>>(empty2);
                                    HandleCommand(list3, ConnectionIndex);
                                }
                                else
                                {
                                    FenveNor.Tacho.Commands.Event event2 = PusherHelper.Deserialize<FenveNor.Tacho.Commands.Event>(empty2);
                                    List<FenveNor.Tacho.Commands.Event> list4 = new List<FenveNor.Tacho.Commands.Event>();
                                    list4.Add(event2);
                                    HandleCommand(list4, ConnectionIndex);
                                }
                            }
                            catch (Exception ex)
                            {
                                Internal.LogErrorMessage("JSONContainer for " + ConnectionIndex + " faild", ex);
                            }
                            break;
                        }
                    case CommandCode.AssistantList:
                        {
                            try
                            {
                                HandleCommand(new AssistantList(UC.Data, ref StartOffset), ConnectionIndex);
                            }
                            catch (Exception ex4)
                            {
                                Internal.LogErrorMessage("AssistantList for " + ConnectionIndex + " faild", ex4);
                            }
                            break;
                        }
                    case CommandCode.CommandAcknowledgment:
                        {
                            if (this.OnReciveCommandAcknowledgmentEvent != null)
                            {
                                // The acknowledgment is decoded only inside the subscriber check.
                                // With no subscriber, UC.Data is never parsed and malformed data
                                // cannot throw.
                                this.OnReciveCommandAcknowledgmentEvent(new CommandAcknowledgment(UC.Data, ref StartOffset), ConnectionIndex);
                            }
                            break;
                        }
                    case CommandCode.CommandAcknowledgmentWithId:
                        {
                            if (this.OnReciveCommandIdAcknowledgmentEvent != null)
                            {
                                this.OnReciveCommandIdAcknowledgmentEvent(new CommandIdAcknowledgment(UC.Data, ref StartOffset), ConnectionIndex);
                            }
                            break;
                        }
                    case CommandCode.CommandRefAcknowledgment:
                        {
                            if (this.OnReciveCommandRefAcknowledgmentEvent != null)
                            {
                                this.OnReciveCommandRefAcknowledgmentEvent(new CommandRefAcknowledgment(UC.Data, ref StartOffset), ConnectionIndex);
                            }
                            break;
                        }
                    // Unlike the list branches around it, this decode runs without a try/catch, so
                    // a failure propagates to the caller.
                    case CommandCode.CompanyCardCommand:
                        {
                            HandleCommand(new CompanyCardCommand(UC.Data, ref StartOffset), ConnectionIndex);
                            break;
                        }
                    case CommandCode.ItemListChange:
                        {
                            try
                            {
                                HandleCommand(new ItemListChange(UC.Data, ref StartOffset), ConnectionIndex);
                            }
                            catch (Exception ex5)
                            {
                                Internal.LogErrorMessage("ItemListChange for " + ConnectionIndex + " faild", ex5);
                            }
                            break;
                        }
                    case CommandCode.MultiTransferContainer:
                        {
                            HandleCommand(new MultiTransferContainer(UC.Data, ref StartOffset), ConnectionIndex);
                            break;
                        }
                    case CommandCode.VehicleList:
                        {
                            try
                            {
                                HandleCommand(new VehicleList(UC.Data, ref StartOffset), ConnectionIndex);
                            }
                            catch (Exception ex6)
                            {
                                Internal.LogErrorMessage("VehicleList for " + ConnectionIndex + " faild", ex6);
                            }
                            break;
                        }
                    // Same fallback as the intercom default: the raw container goes to
                    // OnUnhandledInterComCommand.
                    default:
                        {
                            if (this.OnUnhandledInterComCommand != null)
                            {
                                this.OnUnhandledInterComCommand(UC, ConnectionIndex);
                            }
                            break;
                        }
                }
            }
            return array;
        }

        /// <summary>
        /// Logs a readable form at debug level whether or not anyone subscribes, then passes the
        /// raw struct on.
        /// </summary>
        private void HandleCommand(InterStructcs.WLogMessage Data, string ConnectionIndex)
        {
            Internal.LogDebugMessage("ReciveW [" + ConnectionIndex + "]: " + Data.ToHumanReadableString());
            if (this.OnIntercomWLogMessageEvent != null)
            {
                this.OnIntercomWLogMessageEvent(Data, ConnectionIndex);
            }
        }

        /// <summary>
        /// Works like the WLog handler, except that subscribers receive the JSON-data form built by
        /// JsonData.LogMessage.From rather than the raw struct.
        /// </summary>
        private void HandleCommand(InterStructcs.LogMessage Data, string ConnectionIndex)
        {
            Internal.LogDebugMessage("Recive [" + ConnectionIndex + "]: " + Data.ToHumanReadableString());
            if (this.OnIntercomLogMessageEvent != null)
            {
                this.OnIntercomLogMessageEvent(InterStructcs.JsonData.LogMessage.From(Data), ConnectionIndex);
            }
        }

        /// <summary>
        /// Lets other code inject a configuration for a connection. It is cached and announced
        /// exactly as one received over intercom.
        /// </summary>
        internal void UpdateConfig(ConfigManagerData Cfg, string ConnectionIndex)
        {
            LastConfig[ConnectionIndex] = Cfg;
            if (this.OnConfigRecive != null)
            {
                this.OnConfigRecive(Cfg, ConnectionIndex);
            }
        }

        /// <summary>
        /// Converts the intercom config through ToNewInter and the config manager into
        /// ConfigManagerData. The cache is written before the event is raised, so a subscriber that
        /// reads LastConfig sees the new value.
        /// </summary>
        private byte[] HandleCommand(InterStructcs.Config config, string ConnectionIndex)
        {
            byte[] result = new byte[0];
            ConfigManagerData configManagerData = Internal.CfgMan.InterComDataToConfig(config.ToNewInter());
            LastConfig[ConnectionIndex] = configManagerData;
            if (this.OnConfigRecive != null)
            {
                this.OnConfigRecive(configManagerData, ConnectionIndex);
            }
            return result;
        }

        /// <summary>
        /// Relays a disconnect report. Nothing here removes the connection from the table;
        /// DestroyConnection does that.
        /// </summary>
        internal void Disconnected(string Name, string ConnectionIndex)
        {
            if (this.OnDisconnected != null)
            {
                this.OnDisconnected(Name, ConnectionIndex);
            }
        }

        /// <summary>
        /// Keeps only "EditConfigItem" states, so unrelated command states cannot end the config
        /// wait. The method takes no connection index, so a matching state from any source
        /// satisfies a wait for any connection.
        /// </summary>
        internal void UpdateCpmmandState(FenveNor.Tacho.NCommands.CommandState Data)
        {
            if (Data.command == "EditConfigItem")
            {
                cfg_mutex_Data = Data;
            }
        }

        /// <summary>
        /// Every chat event is logged without its data first. A RequestLogin is answered with a
        /// PerformLogin event that carries this machine's user name, machine name and product
        /// version. The reply goes back as an intercom ClientChatEvent on the same connection. The
        /// other states produce only the log line.
        /// </summary>
        private void HandleCommand(InterStructcs.ClientChatEvent Data, string ConnectionIndex)
        {
            Internal.LogDebugMessage("Recive [" + ConnectionIndex + "]: " + Data.ToHumanReadableString(PrintData: false));
            switch (Data.State)
            {
                case InterStructcs.ClientChatState.RequestLogin:
                    {
                        InterComCommandCode cmdCode = InterComCommandCode.ClientChatEvent;
                        // The reply starts from a default struct, so every field not set below
                        // keeps its default value.
                        InterStructcs.ClientChatEvent clientChatEvent = default(InterStructcs.ClientChatEvent);
                        clientChatEvent.Date = DateTime.UtcNow;
                        InterStructcs.ClientChatUser login = new InterStructcs.ClientChatUser
                        {
                            Date = DateTime.UtcNow,
                            UserName = Environment.UserName,
                            MachineName = Environment.MachineName,
                            ProductVersion = Application.ProductVersion
                        };
                        clientChatEvent.Login = login;
                        // To and From are reset to defaults because the reply carries only the
                        // Login block.
                        clientChatEvent.To = default(InterStructcs.ClientChatUser);
                        clientChatEvent.From = default(InterStructcs.ClientChatUser);
                        clientChatEvent.State = InterStructcs.ClientChatState.PerformLogin;
                        SendData(new TransferConainter(cmdCode, clientChatEvent.GetSendData()), ConnectionIndex);
                        break;
                    }
                case InterStructcs.ClientChatState.ClientLogin:
                    {
                        break;
                    }
                case InterStructcs.ClientChatState.ClientLogout:
                    {
                        break;
                    }
                case InterStructcs.ClientChatState.ServerBroadcastMessage:
                    {
                        break;
                    }
                case InterStructcs.ClientChatState.ServerBroadcastFile:
                    {
                        break;
                    }
                case InterStructcs.ClientChatState.ClientBroadcastMessage:
                    {
                        break;
                    }
                case InterStructcs.ClientChatState.ClientBroadcastFile:
                    {
                        break;
                    }
                case InterStructcs.ClientChatState.Client2ClientMessage:
                    {
                        break;
                    }
                case InterStructcs.ClientChatState.Client2ClientFile:
                    {
                        break;
                    }
                case InterStructcs.ClientChatState.PerformLogin:
                    {
                        break;
                    }
            }
        }

        /// <summary>
        /// Relays the raw struct without converting it to JSON.
        /// </summary>
        private void HandleCommand(InterStructcs.OtherUploadStateEvent otherUploadStateEvent, string ConnectionIndex)
        {
            if (this.OnIntercomOtherUploadStateEvent != null)
            {
                this.OnIntercomOtherUploadStateEvent(otherUploadStateEvent, ConnectionIndex);
            }
        }

        /// <summary>
        /// Both acknowledgment kinds are converted with ToNew and published under the same
        /// "CommandState" name. Subscribers can tell them apart only by the data.
        /// </summary>
        private void HandleCommand(InterStructcs.CommandAcknowledgment commandAcknowledgment, string ConnectionIndex)
        {
            FenveNor.Tacho.Commands.Event @event = new FenveNor.Tacho.Commands.Event
            {
                @event = "CommandState",
                time = DateTime.UtcNow,
                data = PusherHelper.GetJsonFromObject(commandAcknowledgment.ToNew())
            };
            if (this.OnReciveSingelEventDataEvent != null)
            {
                this.OnReciveSingelEventDataEvent(@event, ConnectionIndex);
            }
        }

        private void HandleCommand(InterStructcs.CommandRefAcknowledgment commandRefAcknowledgment, string ConnectionIndex)
        {
            FenveNor.Tacho.Commands.Event @event = new FenveNor.Tacho.Commands.Event
            {
                @event = "CommandState",
                time = DateTime.UtcNow,
                data = PusherHelper.GetJsonFromObject(commandRefAcknowledgment.ToNew())
            };
            if (this.OnReciveSingelEventDataEvent != null)
            {
                this.OnReciveSingelEventDataEvent(@event, ConnectionIndex);
            }
        }

        /// <summary>
        /// Only the Warnings member is copied into the JSON SWarnings object.
        /// </summary>
        private void HandleCommand(InterStructcs.ServiceWarnings serviceWarnings, string ConnectionIndex)
        {
            FenveNor.Tacho.Commands.Event @event = new FenveNor.Tacho.Commands.Event
            {
                @event = "SWarnings",
                time = DateTime.UtcNow,
                data = PusherHelper.GetJsonFromObject(new InterStructcs.JsonData.SWarnings
                {
                    Warnings = serviceWarnings.Warnings
                })
            };
            if (this.OnReciveSingelEventDataEvent != null)
            {
                this.OnReciveSingelEventDataEvent(@event, ConnectionIndex);
            }
        }

        private void HandleCommand(InterStructcs.RemClientRelatetEvent remClientRelatetEvent, string ConnectionIndex)
        {
            if (this.OnRemClientRelatetEvent != null)
            {
                this.OnRemClientRelatetEvent(remClientRelatetEvent, ConnectionIndex);
            }
        }

        /// <summary>
        /// Published under "ReaderFindereEvent" after conversion with ToNewInter.
        /// </summary>
        private void HandleCommand(InterStructcs.ReaderFindereEvent readerFindereEvent, string ConnectionIndex)
        {
            FenveNor.Tacho.Commands.Event @event = new FenveNor.Tacho.Commands.Event
            {
                @event = "ReaderFindereEvent",
                time = DateTime.UtcNow,
                data = PusherHelper.GetJsonFromObject(readerFindereEvent.ToNewInter())
            };
            if (this.OnReciveSingelEventDataEvent != null)
            {
                this.OnReciveSingelEventDataEvent(@event, ConnectionIndex);
            }
        }

        /// <summary>
        /// Published under "FileReaderStateEvent", a name that differs from the struct's.
        /// </summary>
        private void HandleCommand(InterStructcs.DigiDeviceStateEvent digiDeviceStateEvent, string ConnectionIndex)
        {
            FenveNor.Tacho.Commands.Event @event = new FenveNor.Tacho.Commands.Event
            {
                @event = "FileReaderStateEvent",
                time = DateTime.UtcNow,
                data = PusherHelper.GetJsonFromObject(digiDeviceStateEvent.ToNew())
            };
            if (this.OnReciveSingelEventDataEvent != null)
            {
                this.OnReciveSingelEventDataEvent(@event, ConnectionIndex);
            }
        }

        /// <summary>
        /// Moves the file payload out of the JSON body. filedata is copied to the event's
        /// base64data field and nulled on the converted object before that object is serialised
        /// into data, so the content is carried only once. Serialising before clearing would also
        /// embed the file content inside data.
        /// </summary>
        private void HandleCommand(InterStructcs.ReaderStateEvent readerStateEvent, string ConnectionIndex)
        {
            InterStructcs.JsonData.ReaderStateEvent readerStateEvent2 = InterStructcs.JsonData.ReaderStateEvent.From(readerStateEvent);
            FenveNor.Tacho.Commands.Event @event = new FenveNor.Tacho.Commands.Event
            {
                @event = "ReaderStateEvent",
                time = DateTime.UtcNow,
                base64data = readerStateEvent2.filedata
            };
            readerStateEvent2.filedata = null;
            @event.data = PusherHelper.GetJsonFromObject(readerStateEvent2);
            if (this.OnReciveSingelEventDataEvent != null)
            {
                this.OnReciveSingelEventDataEvent(@event, ConnectionIndex);
            }
        }

        private void HandleCommand(MultiTransferContainer Data, string ConnectionIndex)
        {
            foreach (FenveNor.Tacho.Container.TransferConainter item in Data.Items)
            {
            }
        }

        /// <summary>
        /// Runs each inner container through processCommand for the same connection and sends back
        /// any non-empty reply there. An inner multi container recurses the same way.
        /// </summary>
        private void HandleCommand(InterStructcs.MultiTransferContainer Data, string ConnectionIndex)
        {
            foreach (TransferConainter item in Data.Items)
            {
                byte[] array = processCommand(item, ConnectionIndex);
                if (array != null && array.Length > 0)
                {
                    SendData(array, ConnectionIndex);
                }
            }
        }

        /// <summary>
        /// Creates and starts the local client under "LOCAL", then one RemoteClient for each active
        /// remote entry, keyed by that entry's dictionary key. AuthToken is set before Start is
        /// called on each remote client. Inactive entries get no connection. SelectedConnection is
        /// assigned on the instance held by ClientInternal.ClientInterpretor, which is not
        /// necessarily the instance this method runs on. Setting _ReqStart at the end enables
        /// TimedCall.
        /// </summary>
        internal void InitConnections(Dictionary<string, RemConInfo> mRemConfig)
        {
            ClientInternal.ClientInterpretor.SelectedConnection = "LOCAL";
            Connections["LOCAL"] = new LocalClient();
            Connections["LOCAL"].Start("LOCAL", "");
            foreach (KeyValuePair<string, RemConInfo> item in mRemConfig)
            {
                if (item.Value.Active)
                {
                    Connections[item.Key] = new RemoteClient();
                    Connections[item.Key].AuthToken = item.Value.Auth;
                    Connections[item.Key].Start(item.Key, item.Value.Host, item.Value.Port);
                }
            }
            _ReqStart = true;
        }

        /// <summary>
        /// Iterates over a snapshot of the keys, so a connection added or removed during a timed
        /// call cannot break the enumeration. The ContainsKey check skips any key removed since the
        /// snapshot was taken.
        /// </summary>
        internal void TimedCall()
        {
            if (_ReqStart)
            {
                string[] array = Connections.Keys.ToArray();
                foreach (string key in array)
                {
                    if (Connections.ContainsKey(key))
                    {
                        Connections[key].TimedCall();
                    }
                }
            }
        }

        /// <summary>
        /// Applies one remote entry by its UID. An active, known entry has its auth token and
        /// address updated in place through Update. An active, new entry gets a RemoteClient that
        /// is created and started. An inactive entry is stopped and removed. Unlike
        /// InitConnections, this method leaves _ReqStart as it is.
        /// </summary>
        internal void InitConnection(RemConInfo Entry)
        {
            if (Entry.Active)
            {
                if (Connections.ContainsKey(Entry.UID))
                {
                    Connections[Entry.UID].AuthToken = Entry.Auth;
                    Connections[Entry.UID].Update(Entry.Host, Entry.Port);
                }
                else
                {
                    Connections[Entry.UID] = new RemoteClient();
                    Connections[Entry.UID].AuthToken = Entry.Auth;
                    Connections[Entry.UID].Start(Entry.UID, Entry.Host, Entry.Port);
                }
            }
            else
            {
                DestroyConnection(Entry.UID);
            }
        }

        /// <summary>
        /// Stops the connection before removing it. An unknown index does nothing, and "LOCAL" can
        /// be removed this way too.
        /// </summary>
        internal void DestroyConnection(string ConIndex)
        {
            if (Connections.ContainsKey(ConIndex))
            {
                Connections[ConIndex].Stop();
                Connections.Remove(ConIndex);
            }
        }

        /// <summary>
        /// Stops every connection, then empties the table. LastConfig and SelectedConnection keep
        /// their values.
        /// </summary>
        internal void DestroyConnection()
        {
            foreach (KeyValuePair<string, IBaseClientConnection> connection in Connections)
            {
                connection.Value.Stop();
            }
            Connections.Clear();
        }

        /// <summary>
        /// Returns true only when the index is non-empty, present in the table, and the
        /// connection's own SendData reports success. The short-circuit order prevents a dictionary
        /// lookup with a null or missing key.
        /// </summary>
        internal bool SendData(byte[] Data, string ConnectionIndex)
        {
            if (!string.IsNullOrEmpty(ConnectionIndex) && Connections.ContainsKey(ConnectionIndex) && Connections[ConnectionIndex].SendData(Data))
            {
                return true;
            }
            return false;
        }

        /// <summary>
        /// Uses the same guard and success rule as SendData, applied to a single event.
        /// </summary>
        internal bool SendEvent(FenveNor.Tacho.Commands.Event @event, string ConnectionIndex)
        {
            if (!string.IsNullOrEmpty(ConnectionIndex) && Connections.ContainsKey(ConnectionIndex) && Connections[ConnectionIndex].SendEvent(@event))
            {
                return true;
            }
            return false;
        }

        internal bool SendEvent(List<FenveNor.Tacho.Commands.Event> @event, string ConnectionIndex)
        {
            if (!string.IsNullOrEmpty(ConnectionIndex) && Connections.ContainsKey(ConnectionIndex) && Connections[ConnectionIndex].SendEvent(@event))
            {
                return true;
            }
            return false;
        }

        /// <summary>
        /// The index-less overloads here and below route to SelectedConnection, so they return
        /// false until it is set to a present index.
        /// </summary>
        internal bool SendEvent(FenveNor.Tacho.Commands.Event @event)
        {
            return SendEvent(@event, SelectedConnection);
        }

        internal bool SendEvent(List<FenveNor.Tacho.Commands.Event> @event)
        {
            return SendEvent(@event, SelectedConnection);
        }

        /// <summary>
        /// The two container overloads accept types from different namespaces. Both serialise with
        /// GetBytes and share the byte path above.
        /// </summary>
        internal bool SendData(FenveNor.Tacho.Container.TransferConainter transferConainter, string ConnectionIndex)
        {
            return SendData(transferConainter.GetBytes(), ConnectionIndex);
        }

        internal bool SendData(TransferConainter transferConainter, string ConnectionIndex)
        {
            return SendData(transferConainter.GetBytes(), ConnectionIndex);
        }

        internal bool SendData(FenveNor.Tacho.Container.TransferConainter transferConainter)
        {
            return SendData(transferConainter.GetBytes(), SelectedConnection);
        }

        internal bool SendData(TransferConainter transferConainter)
        {
            return SendData(transferConainter.GetBytes(), SelectedConnection);
        }

        /// <summary>
        /// Sends a "configurentc" event carrying the serialised item, then waits for the
        /// EditConfigItem state. A first attempt runs outside the loop. After a timeout, each retry
        /// resends and waits again, with one-second pauses between retries. Application.DoEvents
        /// keeps the Windows Forms message loop running during the pauses. With no answer, this
        /// means 1 + 21 = 22 sends, each followed by about 30 seconds of polling, plus 20 pauses,
        /// for roughly 680 seconds in total.
        /// </summary>
        internal bool PostConfigItem(InterStructcs.JsonData.MivevioConfig cfgi, string ConnectionIndex)
        {
            ExitSendprozess = false;
            // Reset so that a state left over from an earlier post cannot satisfy this one.
            cfg_mutex_Data = new FenveNor.Tacho.NCommands.CommandState();
            FenveNor.Tacho.Commands.Event @event = new FenveNor.Tacho.Commands.Event
            {
                @event = "configurentc",
                time = DateTime.UtcNow,
                data = PusherHelper.GetJsonFromObject(cfgi)
            };
            if (TrySendConfigContainer(@event, ConnectionIndex))
            {
                return AnalyseCfgConfigItemResult(ConnectionIndex);
            }
            // The retry counter stops the loop once it exceeds 20. The loop also ends early when
            // Internal.ThreadsActive turns false or ExitSendprozess is set, returning false.
            int num = 0;
            bool result = false;
            do
            {
                if (TrySendConfigContainer(@event, ConnectionIndex))
                {
                    result = AnalyseCfgConfigItemResult(ConnectionIndex);
                    break;
                }
                num++;
                if (num > 20)
                {
                    result = false;
                    break;
                }
                Thread.Sleep(1000);
                Application.DoEvents();
            }
            while (Internal.ThreadsActive && !ExitSendprozess);
            return result;
        }

        /// <summary>
        /// The state is read once, right after the acknowledgement arrives. Any EditConfigItem
        /// state other than "finish" yields false without any further waiting. On "finish",
        /// OnRequestRestartService fires for the connection before true is returned.
        /// </summary>
        private bool AnalyseCfgConfigItemResult(string ConnectionIndex)
        {
            if (cfg_mutex_Data.state == "finish")
            {
                if (this.OnRequestRestartService != null)
                {
                    this.OnRequestRestartService(ConnectionIndex);
                }
                return true;
            }
            return false;
        }

        /// <summary>
        /// Sends the event once, ignoring the send result, so a failed send simply times out. It
        /// then checks the stored command once per second. The counter passes 30 after 31 checks
        /// and 30 one-second sleeps, which gives a wait of about 30 seconds. Because cfg_mutex_Data
        /// is not reset here, a state stored before a retry resend satisfies the check immediately.
        /// </summary>
        private bool TrySendConfigContainer(FenveNor.Tacho.Commands.Event @event, string ConnectionIndex)
        {
            SendEvent(@event, ConnectionIndex);
            if (cfg_mutex_Data.command == "EditConfigItem")
            {
                return true;
            }
            int num = 0;
            bool result = false;
            do
            {
                if (cfg_mutex_Data.command == "EditConfigItem")
                {
                    result = true;
                    break;
                }
                num++;
                if (num > 30)
                {
                    result = false;
                    break;
                }
                Thread.Sleep(1000);
                Application.DoEvents();
            }
            while (Internal.ThreadsActive && !ExitSendprozess);
            return result;
        }

        /// <summary>
        /// Every delegate here except OnLookUIDelegate and OnUnlookUIDelegate takes the connection
        /// index as its last parameter, so subscribers can tell which connection raised the event.
        /// </summary>
        internal delegate void OnConfigReciveDelegate(ConfigManagerData Data, string ConnectionIndex);

        internal delegate void OnDisconnectedDelegate(string Client, string ConnectionIndex);

        internal delegate void OnIntercomLogMessageEventDelegate(InterStructcs.JsonData.LogMessage Data, string ConnectionIndex);

        internal delegate void OnIntercomOtherUploadStateEventDelegate(InterStructcs.OtherUploadStateEvent Data, string ConnectionIndex);

        internal delegate void OnIntercomWLogMessageEventDelegate(InterStructcs.WLogMessage Data, string ConnectionIndex);

        internal delegate void OnLookUIDelegate();

        internal delegate void OnReciveAssistantListDelegate(List<FenveNor.Tacho.NCommands.Assistant> Data, string ConnectionIndex);

        internal delegate void OnReciveCommandAcknowledgmentDelegate(FenveNor.Tacho.Commands.CommandAcknowledgment Data, string ConnectionIndex);

        internal delegate void OnReciveCommandIdAcknowledgmentDelegate(FenveNor.Tacho.Commands.CommandIdAcknowledgment Data, string ConnectionIndex);

        internal delegate void OnReciveCommandRefAcknowledgmentDelegate(FenveNor.Tacho.Commands.CommandRefAcknowledgment Data, string ConnectionIndex);

        internal delegate void OnReciveCommandStateDelegate(FenveNor.Tacho.NCommands.CommandState Data, string ConnectionIndex);

        internal delegate void OnReciveCompanyCardCommandDelegate(FenveNor.Tacho.NCommands.SmartCardCommand Data, string ConnectionIndex);

        internal delegate void OnReciveDataDelegate(object Data, string ConnectionIndex);

        internal delegate void OnReciveDataEventDelegate(object Data, FenveNor.Tacho.Commands.Event @event, string ConnectionIndex);

        internal delegate void OnReciveEventDataDelegate(List<FenveNor.Tacho.Commands.Event> Data, string ConnectionIndex);

        internal delegate void OnReciveSingelEventDataDelegate(FenveNor.Tacho.Commands.Event Data, string ConnectionIndex);

        internal delegate void OnReciveVehicleListDelegate(List<FenveNor.Tacho.NCommands.Vehicle> Data, string ConnectionIndex);

        internal delegate void OnRemClientRelatetEventDelegate(InterStructcs.RemClientRelatetEvent Data, string ConnectionIndex);

        internal delegate void OnRequestRestartServiceDelegate(string ConnectionIndex);

        internal delegate void OnServiceWarningsEventDelegate(InterStructcs.JsonData.SWarnings Data, string ConnectionIndex);

        internal delegate void OnUnhandledInterComCommandDelegate(TransferConainter Data, string ConnectionIndex);

        internal delegate void OnUnlookUIDelegate();
    }
}
