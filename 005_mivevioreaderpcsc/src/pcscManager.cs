/*
 * Tracks the PC/SC smart-card readers of one instance and runs card commands against them. A
 * device monitor reports the full list of reader names, and SyncReaders compares it with the names
 * already known. Each new reader is probed for its attributes to build a stable virtual index, and
 * each reader gets a ScReaderInfo keyed by instance id plus virtual index. After any change the
 * card monitor is restarted on the new list. Card events are mapped from reader name to virtual
 * index and forwarded to the matching ScReaderInfo. Commands are either answered at once or queued
 * on a pool of worker threads that Start creates, while a watchdog thread re-initializes PC/SC
 * after a failure.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using System.Threading;
using System.Configuration.Install;
using System.ServiceProcess;
using syrotor.smartcard.api;
using syrotor.smartcard.api.Smartcard;
using syrotor.smartcard.api.Smartcard.Utils;
using syrotor.smartcard.api.Smartcard.Monitoring;
using syrotor.smartcard.api.Smartcard.Exceptions;
using mivevio.reader.api.App;
using mivevio.reader.api.App.Helpers;
using System.Text.RegularExpressions;
using mivevio.reader.api.Model;
using mivevio.reader.api.Data;
using PelnoNex.Service.InterCom;

namespace mivevio.reader.pcsc
{
    /// <summary>
    /// State is kept at three levels. mReaderNames maps a PC/SC reader name to its virtual index.
    /// mReaders, mAvReaders and mReaderStates are keyed by virtual index. InstanceReaders is keyed
    /// by the instance index that BuildReaderIndex builds. Gateway and reader status is pushed out
    /// as broadcasts through Host.
    /// </summary>
    internal class pcscManager : mivevio.reader.api.App.IHandler
    {
        /// <summary>
        /// Carries every broadcast and every command reply, so it must be set before Start. Start
        /// assigns Status, and that can broadcast through Host.
        /// </summary>
        internal SyrotorServiceCore Host { get; set; }
        private string Id = "";
        private InstanceState instanceState = new InstanceState();
        /// <summary>
        /// Keyed by Id + '-' + virtual index. Adds and removes lock on the dictionary itself.
        /// </summary>
        Dictionary<string, ScReaderInfo> InstanceReaders = new Dictionary<string, ScReaderInfo>();
        internal InstanceState InstanceState { get { return instanceState; } }

        /********* handler **********/
        private readonly IContextFactory _contextFactory = ContextFactory.Instance;
        private ISCardContext sCardContext;
        private ISCardMonitor sCardMonitor;
        private IMonitorFactory monitorFactory;
        private IDeviceMonitor deviceMonitor;
        internal bool PCSCLoaded = false;
        /// <summary>
        /// Worker number handed to the next reader that is registered. It wraps to 0 at
        /// c_maxReaderThreads, so readers are spread round-robin over the command threads.
        /// </summary>
        private int c_threadhandler = 0;

        public void UpdateReaderState(ReaderState data)
        {
            // Replaces the stored state for this reader index and broadcasts only that reader's
            // state, not the whole instance state.
            instanceState.readers[data.index] = data;
            Host.SendBroadcastReaderEvent("reader.state", data);
        }
        public void UpdateGatewayState(GatewayStatus data)
        {
            // The whole instance state is broadcast only when SetGatewayState returns true.
            if (instanceState.SetGatewayState(data))
            {
                Trigger_InstanceState();
            }
        }
        void Trigger_InstanceState()
        {
            Host.SendBroadcastReaderEvent("instance.state", instanceState);
        }
        /// <summary>
        /// Set only by OnFatalReaderInitError when InitReaderFinder throws. Start reads it to
        /// choose between FatalError and idle status.
        /// </summary>
        Exception fatalreaderex = null;
        /// <summary>
        /// Makes OnFinderCompleted run on the first SyncReaders after each init or shutdown, even
        /// when no reader was added or removed.
        /// </summary>
        bool _PCSCFirst = true;
        /// <summary>
        /// Virtual index to reader info, holding only readers that are present and were verified by
        /// GetExReaderInfo.
        /// </summary>
        Dictionary<string, ExtReaderList> mReaders = new Dictionary<string, ExtReaderList>();
        /// <summary>
        /// Same entries as mReaders. OnFinderCompleted walks it to register any reader that has no
        /// instance object yet.
        /// </summary>
        Dictionary<string, ExtReaderList> mAvReaders = new Dictionary<string, ExtReaderList>();
        /// <summary>
        /// PC/SC reader name to virtual index. Its keys are the known set that SyncReaders compares
        /// with the device list, and card events with a name missing here are ignored.
        /// </summary>
        Dictionary<string, string> mReaderNames = new Dictionary<string, string>();
        /// <summary>
        /// Last card state seen for each virtual index. It is replayed into a ScReaderInfo when
        /// that object is created, so a card inserted earlier is not lost.
        /// </summary>
        Dictionary<string, StatusChangeEventArgs> mReaderStates = new Dictionary<string, StatusChangeEventArgs>();


        /// <summary>
        /// Default worker count. Start replaces it only when the configured maxthreads is above 2.
        /// </summary>
        private int c_maxReaderThreads = 5;
        /// <summary>
        /// One thread and one queue exist per worker number, both created in Start. Access to a
        /// queue is locked on the queue object.
        /// </summary>
        private Dictionary<int, Thread> commanderThreads = new Dictionary<int, Thread>();
        private Dictionary<int, Queue<SmartCardCommandData>> commanderData = new Dictionary<int, Queue<SmartCardCommandData>>();
        /// <summary>
        /// Polled by the worker loops and the watchdog. Stop clears it, so they leave their loop at
        /// the next check.
        /// </summary>
        private bool AppRunning = true;
        Thread recoverOverwatchThread = null;
        /// <summary>
        /// Id is used both as the index of the instance state and as the prefix of every reader
        /// key.
        /// </summary>
        public pcscManager(string InstanceId)
        {
            instanceState = new InstanceState();
            instanceState.readers = new Dictionary<string, ReaderState>();
            Id = InstanceId;
            instanceState.index = InstanceId;
            InstanceReaders = new Dictionary<string, ScReaderInfo>();
        }

        private void OnAddReader(ExtReaderList Entry)
        {
            BuildReaderIndex(Entry.virtual_index);
            // A reader already registered under this index keeps its existing object. A new object
            // gets the last recorded card state, if there is one.
            string r_index = BuildReaderIndex(Entry.virtual_index);
            if (!InstanceReaders.ContainsKey(r_index))
            {
                InitReader(r_index, Entry);
                if (mReaderStates.ContainsKey(Entry.virtual_index))
                {
                    InstanceReaders[r_index].UpdateState(mReaderStates[Entry.virtual_index]);
                }
            }
        }
        private void OnRemoveReader(ExtReaderList Entry)
        {
            RemoveReader(BuildReaderIndex(Entry.virtual_index));
        }

        /// <summary>
        /// Example: with Id "A" and virtual index "S1|T", the key is "A-S1|T".
        /// </summary>
        private string BuildReaderIndex(string reader_vindex)
        {
            return Id + '-' + reader_vindex;
        }

        private void InitReader(string index, ExtReaderList Entry)
        {
            if (!InstanceReaders.ContainsKey(index))
            {
                lock (InstanceReaders)
                {
                    // Each new reader takes the current worker number, then the counter advances.
                    // With 5 workers, a reader given 4 moves the counter to 5, which wraps to 0
                    // for the next one.
                    InstanceReaders[index] = new ScReaderInfo(index, Id, Entry, this);
                    InstanceReaders[index].SetThreadHandler(c_threadhandler); c_threadhandler++;
                    if (c_threadhandler >= c_maxReaderThreads) { c_threadhandler = 0; }
                }   
            }
        }

        private void RemoveReader(string index)
        {
            if (InstanceReaders.ContainsKey(index))
            {
                lock (InstanceReaders)
                {
                    InstanceReaders.Remove(index);
                }
                // The published state is dropped and instance.state is broadcast only when a state
                // had been recorded for this index.
                if (instanceState.readers != null && instanceState.readers.ContainsKey(index))
                {
                    instanceState.readers.Remove(index);
                    this.Trigger_InstanceState();
                }
            }
        }

        /// <summary>
        /// Picks the target reader from usereader first, then reader; both must be instance indexes
        /// already in InstanceReaders. GetATR is answered at once from the cached ATR and sets
        /// finalized. Other types are queued, finalized is left as it was, and the reply comes
        /// later from a worker through Host.SendReaderEvent. A missing reader or an empty type sets
        /// an error code on the returned command and sets finalized to true.
        /// </summary>
        internal SmartCardCommand PerformCardCommand(SmartCardCommand command, bool tonamedpipe, ref bool finalized, byte[] ov_requestdata = null)
        {
            // Cleared first, so a reused command object never keeps the reader resolved for an
            // earlier call.
            command.usedreader = "";

            if (!string.IsNullOrWhiteSpace(command.usereader) && InstanceReaders.ContainsKey(command.usereader))
            {
                command.usedreader = command.usereader;
            }
            else if (!string.IsNullOrWhiteSpace(command.reader) && InstanceReaders.ContainsKey(command.reader))
            {
                command.usedreader = command.reader;
            }

            if (!string.IsNullOrWhiteSpace(command.usedreader) && InstanceReaders.ContainsKey(command.usedreader))
            {
                if (!string.IsNullOrWhiteSpace(command.type)) {
                    
                    if (command.type.ToUpper() == ComparableSmartCardCommandTypes.GetATR)
                    {
                        //get last inserted card's atr
                        command.response = InstanceReaders[command.usedreader].Atr;
                        finalized = true;
                    }
                    else
                    {
                        // The reader's fixed worker number selects the queue, so commands for one
                        // reader run one at a time, in arrival order, on one thread.
                        int handler = InstanceReaders[command.usedreader].ThreadHandler;
                        lock (commanderData[handler])
                        {
                            commanderData[handler].Enqueue(new SmartCardCommandData() { sendtonamedpipe = tonamedpipe, command = command, ov_requestdata=ov_requestdata});
                        }
                    }
                }
                else
                {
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
        /// Worker loop for one queue. It drains every queued command, then sleeps 100 ms before
        /// looking again, and exits when AppRunning turns false.
        /// </summary>
        private void CommandDataHandlerThread(object thid)
        {
            int thread_id = (int)thid;

            do
            {
                if (!AppRunning)
                {
                    break;
                }

                if (commanderData[thread_id].Count > 0)
                {
                    do
                    {
                        if (!AppRunning)
                        {
                            break;
                        }
                        SmartCardCommandData requestedCommand;
                        // Only this thread dequeues from its own queue, so a nonzero count seen
                        // just before locking still has an item when Dequeue runs. The lock guards
                        // against enqueues made by PerformCardCommand on other threads.
                        lock (commanderData[thread_id])
                        {
                            requestedCommand = commanderData[thread_id].Dequeue();
                        }
                        // If the reader was removed after the command was queued, the command is
                        // skipped and no reply is sent.
                        if (!string.IsNullOrWhiteSpace(requestedCommand.command.usedreader) && InstanceReaders.ContainsKey(requestedCommand.command.usedreader))
                        {
                            var response = InstanceReaders[requestedCommand.command.usedreader].PerformCardCommand(requestedCommand.command, requestedCommand.ov_requestdata);
                            Host.SendReaderEvent(requestedCommand.sendtonamedpipe, "smartcardcommand", response);
                        }
                    } while (commanderData[thread_id].Count > 0 && AppRunning);
                }

                if (!AppRunning)
                {
                    break;
                }
                Thread.Sleep(100);
            } while (AppRunning);
        }

        /// <summary>
        /// Catch-up pass after SyncReaders. It registers every reader in mAvReaders that still
        /// lacks an instance object and replays its last card state.
        /// </summary>
        private void OnFinderCompleted(int NewReaders, int RemoveReaders, int ReadersCount)
        {
            foreach (var rz in mAvReaders)
            {
                BuildReaderIndex(rz.Key);
                string r_index = BuildReaderIndex(rz.Key);
                if (!InstanceReaders.ContainsKey(r_index))
                {
                    InitReader(r_index, rz.Value);
                    if (mReaderStates.ContainsKey(rz.Key))
                    {
                        InstanceReaders[r_index].UpdateState(mReaderStates[rz.Key]);
                    }
                }
            }
        }

        private void OnCardRemovedEvent(object sender, ExtReaderList Entry, StatusChangeEventArgs e)
        {
            // Events for readers without an instance object are dropped.
            string r_index = BuildReaderIndex(Entry.virtual_index);
            if (InstanceReaders.ContainsKey(r_index))
            {
                InstanceReaders[r_index].OnCardRemoved(e.Atr, e.NewState);
            }
        }

        private void OnCardInsertedEvent(object sender, ExtReaderList Entry, StatusChangeEventArgs e)
        {
            // Events for readers without an instance object are dropped.
            string r_index = BuildReaderIndex(Entry.virtual_index);
            if (InstanceReaders.ContainsKey(r_index))
            {
                InstanceReaders[r_index].OnCardInserted(e.Atr, e.NewState);
            }
        }

        private void OnStatusChangeEvent(object sender, ExtReaderList Entry, StatusChangeEventArgs e)
        {
        }

        private void OnFatalReaderInitError(Exception e)
        {
            this.fatalreaderex = e;
        }

        /// <summary>
        /// Subscribes the handlers of both monitors, establishes the system-scope context, then
        /// starts only the device monitor. The card monitor is started later by SyncReaders, once
        /// reader names are known. The context is established before the device monitor starts
        /// because SyncReaders probes new readers through it. On an exception PCSCLoaded stays
        /// false and the error is logged and stored. The method returns true either way, so callers
        /// check PCSCLoaded or fatalreaderex instead.
        /// </summary>
        internal bool InitReaderFinder()
        {
            _PCSCFirst = true;
            try {
                IDeviceMonitorFactory factory = DeviceMonitorFactory.Instance;
                deviceMonitor = factory.Create(SCardScope.System);
                deviceMonitor.Initialized += deviceMonitorOnInitialized;
                deviceMonitor.StatusChanged += deviceMonitorOnStatusChanged;
                deviceMonitor.MonitorException += deviceMonitorOnMonitorException;

                monitorFactory = MonitorFactory.Instance;
                sCardMonitor = monitorFactory.Create(SCardScope.System);
                sCardMonitor.CardInserted += cardMonitorCardInserted;
                sCardMonitor.CardRemoved += cardMonitorCardRemoved;
                sCardMonitor.Initialized += cardMonitorInitialized;
                sCardMonitor.StatusChanged += cardStatusChanged;
                sCardMonitor.MonitorException += cardMonitorException;

                sCardContext = _contextFactory.Establish(SCardScope.System);

                deviceMonitor.Start();
                PCSCLoaded = true;
            }
            catch(Exception ex)
            {
                PCSCLoaded = false;
                Internal.LogFatalMessage("SmartCardError", ex, true);
                OnFatalReaderInitError(ex);
            }
            return true;
        }

        /// <summary>
        /// Clears the name maps and sets _PCSCFirst, so the next init treats every reader as new.
        /// InstanceReaders and mReaderStates are kept, so existing reader objects are reused after
        /// a restart. Handlers are detached before each monitor is disposed. The card monitor is
        /// torn down only inside the device-monitor branch.
        /// </summary>
        internal void ShutdownReaderFinder()
        {
            _PCSCFirst = true;
            mReaders = new Dictionary<string, ExtReaderList>();
            mAvReaders = new Dictionary<string, ExtReaderList>();
            mReaderNames = new Dictionary<string, string>();

            if (deviceMonitor != null)
            {
                deviceMonitor.Initialized -= deviceMonitorOnInitialized;
                deviceMonitor.StatusChanged -= deviceMonitorOnStatusChanged;
                deviceMonitor.MonitorException -= deviceMonitorOnMonitorException;
                deviceMonitor.Dispose();


                if (sCardMonitor != null)
                {
                    if (sCardMonitor.Monitoring)
                    {
                        sCardMonitor.Cancel();
                    }
                    sCardMonitor.CardInserted -= cardMonitorCardInserted;
                    sCardMonitor.CardRemoved -= cardMonitorCardRemoved;
                    sCardMonitor.Initialized -= cardMonitorInitialized;
                    sCardMonitor.StatusChanged -= cardStatusChanged;
                    sCardMonitor.MonitorException -= cardMonitorException;
                    sCardMonitor.Dispose();
                }
                deviceMonitor = null;
            }
            if (sCardContext != null)
            {
                sCardContext.Dispose();
                sCardContext = null;
            }
        }

        /// <summary>
        /// Stores the state under the virtual index with Unknown as the previous state, then
        /// forwards it. Names not in mReaderNames, such as unverified readers, are only logged.
        /// </summary>
        private void cardMonitorCardInserted(object sender, CardStatusEventArgs e)
        {
            cardDisplayEvent("CardInserted", e);
            if (mReaderNames.ContainsKey(e.ReaderName))
            {
                mReaderStates[mReaderNames[e.ReaderName]] = new StatusChangeEventArgs(e.ReaderName, SCRState.Unknown, e.State, e.Atr);
                OnCardInsertedEvent(sender, mReaders[mReaderNames[e.ReaderName]], mReaderStates[mReaderNames[e.ReaderName]]);
            }
        }

        private void cardMonitorCardRemoved(object sender, CardStatusEventArgs e)
        {
            cardDisplayEvent("CardRemoved", e);
            if (mReaderNames.ContainsKey(e.ReaderName))
            {
                mReaderStates[mReaderNames[e.ReaderName]] = new StatusChangeEventArgs(e.ReaderName, SCRState.Unknown, e.State, e.Atr);
                OnCardRemovedEvent(sender, mReaders[mReaderNames[e.ReaderName]], mReaderStates[mReaderNames[e.ReaderName]]);
            }
        }

        /// <summary>
        /// Handles the initial state reported when card monitoring starts. The state is pushed
        /// straight into the reader object as well as stored.
        /// </summary>
        private void cardMonitorInitialized(object sender, CardStatusEventArgs e)
        {
            cardDisplayEvent("Initialized", e);
            if (mReaderNames.ContainsKey(e.ReaderName))
            {
                mReaderStates[mReaderNames[e.ReaderName]] = new StatusChangeEventArgs(e.ReaderName, SCRState.Unknown, e.State, e.Atr);
                OnStatusChangeEvent(sender, mReaders[mReaderNames[e.ReaderName]], mReaderStates[mReaderNames[e.ReaderName]]);
                string r_index = BuildReaderIndex(mReaderNames[e.ReaderName]);
                if (InstanceReaders.ContainsKey(r_index))
                {
                    InstanceReaders[r_index].UpdateState(mReaderStates[mReaderNames[e.ReaderName]]);
                }
            }
        }

        /// <summary>
        /// Writes four debug lines per event. A null ATR is logged as an empty byte string.
        /// </summary>
        private void cardDisplayEvent(string eventName, CardStatusEventArgs unknown)
        {
                Internal.LogDebugMessage("SmartCard: Loaded", true);
                Internal.LogDebugMessage(string.Format(">> {0} Event for reader: {1}", eventName, unknown.ReaderName), true);
                Internal.LogDebugMessage(string.Format("ATR: {0}", BitConverter.ToString(unknown.Atr ?? new byte[0])), true);
                Internal.LogDebugMessage(string.Format("State: {0}\n", unknown.State), true);
        }

        /// <summary>
        /// Records only the latest state for the reader. The forwarded handler takes no further
        /// action.
        /// </summary>
        private void cardStatusChanged(object sender, StatusChangeEventArgs args)
        {
            if (mReaderNames.ContainsKey(args.ReaderName))
            {
                mReaderStates[mReaderNames[args.ReaderName]] = args;
                OnStatusChangeEvent(sender, mReaders[mReaderNames[args.ReaderName]], args);
            }
        }


        /// <summary>
        /// A card-monitor failure marks the instance fatal and clears PCSCLoaded, which lets
        /// recoveryOverwatch rebuild PC/SC. SyncReaders(null) treats every known reader as gone and
        /// cancels card monitoring without restarting it.
        /// </summary>
        private void cardMonitorException(object sender, PCSCException ex)
        {
            Console.WriteLine("Monitor exited due an error:");
            Console.WriteLine(SCardHelper.StringifyError(ex.SCardError));
            instanceState.fatalerror = "initsmartcardservice";
            Status = GatewayStatus.FatalError;
            PCSCLoaded = false;
            this.SyncReaders(null);
        }

        /// <summary>
        /// Returns null for a virtual index with no recorded state.
        /// </summary>
        public StatusChangeEventArgs GetCurrentCardState(string vIndex)
        {
            if (!mReaderStates.ContainsKey(vIndex))
            {
                return null;
            }
            else { return mReaderStates[vIndex]; }
        }

        private void deviceMonitorOnMonitorException(object sender, DeviceMonitorExceptionEventArgs args)
        {
            Console.WriteLine(string.Format("Exception: {0}", args.Exception));
        }

        /// <summary>
        /// Every device change passes the full current reader list, not a delta.
        /// </summary>
        private void deviceMonitorOnStatusChanged(object sender, DeviceChangeEventArgs e)
        {
            SyncReaders(e.AllReaders);
        }

        private void deviceMonitorOnInitialized(object sender, DeviceChangeEventArgs e)
        {

            // A null or empty list at startup is handled the same way as "no readers present".
            if (e.AllReaders != null && e.AllReaders.Count() > 0)
            {
                SyncReaders(e.AllReaders);
            }
            else
            {
                Internal.LogDebugMessage("deviceMonitorOnInitialized: NO READERS", true);
                SyncReaders(null);
            }
        }

        /// <summary>
        /// Compares the full current name list with mReaderNames. New names are probed, and only
        /// verified ones enter the maps, so an unverified name is probed again on the next sync.
        /// Removed names are unregistered and purged from every map through their virtual index.
        /// Example: known {A} and current {A, B} gives one new name, B, and no removals, so the
        /// card monitor is restarted on A and B.
        /// </summary>
        private void SyncReaders(IEnumerable<string> allReaders)
        {
            List<string> NewReaders = new List<string>();
            List<string> RemoveReaders = new List<string>();
            List<string> computedReaders = (allReaders != null) ? new List<string>(allReaders) : new List<string>();

            foreach (var a in computedReaders)
            {
                if (!mReaderNames.ContainsKey(a))
                {
                    NewReaders.Add(a);
                }
            }

            foreach (var a in mReaderNames.Keys)
            {
                if (!computedReaders.Contains(a))
                {
                    RemoveReaders.Add(a);
                }
            }

            foreach (var a in NewReaders)
            {
                ExtReaderList rr = GetExReaderInfo(a);
                if (rr.Verified)
                {
                    mReaders[rr.virtual_index] = rr;
                    mAvReaders[rr.virtual_index] = rr;
                    mReaderNames[a] = rr.virtual_index;
                    OnAddReader(rr);
                }
            }
            foreach (var a in RemoveReaders)
            {
                // The virtual index must be read before the name is removed, because it is the key
                // for every other map.
                string vindex = mReaderNames[a];
                if (mReaders.ContainsKey(vindex))
                {
                    OnRemoveReader(mReaders[vindex]);
                    mReaders.Remove(vindex);
                }
                Console.Write("remove " + vindex);
                if (mReaderStates.ContainsKey(vindex))
                {
                    mReaderStates.Remove(vindex);
                }
                if (mAvReaders.ContainsKey(vindex))
                {
                    mAvReaders.Remove(vindex);
                }
                if (mReaderNames.ContainsKey(a))
                {
                    mReaderNames.Remove(a);
                }
            }

            // OnFinderCompleted runs on any change, or on the first sync after init.
            if (NewReaders.Count > 0 || RemoveReaders.Count > 0 || _PCSCFirst)
            {
                _PCSCFirst = false;
                OnFinderCompleted(NewReaders.Count, RemoveReaders.Count, mAvReaders.Count);
            }

            if (NewReaders.Count > 0 || RemoveReaders.Count > 0)
            {
                // The card monitor is restarted on the whole current name list, including any
                // unverified names. It is not started again when no verified reader remains.
                if (sCardMonitor.Monitoring)
                {
                    sCardMonitor.Cancel();
                }
                if (mAvReaders.Count > 0)
                {
                    sCardMonitor.Start(allReaders.ToArray());
                }
            }
        }

        /// <summary>
        /// Formats bytes as upper-case hex, two digits per byte, with no separators; null gives an
        /// empty string. Example: {0x0A, 0xFF} gives "0AFF".
        /// </summary>
        string ByteArrayToString(byte[] data)
        {
            StringBuilder hex;
            if (data != null)
            {
                hex = new StringBuilder(data.Length * 2);
                for (int i = 0; i < data.Length; i++)
                    hex.AppendFormat("{0:X02}", data[i]);
            }
            else
            {
                hex = new StringBuilder();
            }
            return hex.ToString();
        }

        /// <summary>
        /// Each attribute is read in its own try, so a reader that lacks one attribute still yields
        /// the others. Text attributes are decoded as ASCII with NUL characters removed. The
        /// virtual index is serial|type when both are present, otherwise name|type. Example: serial
        /// "S1" and type "T" give "S1|T", while an empty serial gives the reader name followed by
        /// "|T".
        /// </summary>
        private void FillExReader(ICardReader iCard, ExtReaderList rr)
        {
            try { rr.serial = Encoding.ASCII.GetString(iCard.GetAttrib(SCardAttribute.VendorIFDSerialNo)).Replace("\0", ""); } catch (Exception) { }
            try { rr.ver = ByteArrayToString(iCard.GetAttrib(SCardAttribute.VendorIFDVersion)); } catch (Exception) { }
            try { rr.type = Encoding.ASCII.GetString(iCard.GetAttrib(SCardAttribute.VendorIFDType)).Replace("\0", ""); } catch (Exception) { }
            try { rr.vendor = Encoding.ASCII.GetString(iCard.GetAttrib(SCardAttribute.VendorName)).Replace("\0", ""); } catch (Exception) { }
            try { rr.unit = ByteArrayToString(iCard.GetAttrib(SCardAttribute.DeviceUnit)); } catch (Exception) { }

            // One reader model reports no vendor, type or serial. For it these are filled from
            // constants, and the serial is taken from the parenthesized part of the reader name.
            if (string.IsNullOrWhiteSpace(rr.vendor) && string.IsNullOrWhiteSpace(rr.type) && string.IsNullOrWhiteSpace(rr.serial) && rr.name.StartsWith("Microchip SEC1110 [CCID Interface]"))
            {
                rr.vendor = "Microchip";
                rr.type = "SEC1110";
                if (_microchipsnx.IsMatch(rr.name))
                {
                    Match m = _microchipsnx.Match(rr.name);
                    rr.serial = m.Groups[1].Value;
                }
            }
            if (!string.IsNullOrWhiteSpace(rr.serial) && !string.IsNullOrWhiteSpace(rr.type))
            {
                rr.virtual_index = rr.serial + "|" + rr.type;
            }


            if (string.IsNullOrWhiteSpace(rr.virtual_index))
            {
                rr.virtual_index = rr.name + "|" + rr.type;
            }

            // Contactless is set only for the three vendor and type-suffix pairs below; every
            // other reader stays false.
            if (!string.IsNullOrWhiteSpace(rr.vendor) && !string.IsNullOrWhiteSpace(rr.type))
            {
                if (rr.vendor == "OMNIKEY" && rr.type.EndsWith("-CL"))
                {
                    rr.contactless = true;
                }
                if (rr.vendor == "Identiv" && rr.type.EndsWith(" CL Reader"))
                {
                    rr.contactless = true;
                }
                if (rr.vendor == "HID Global" && rr.type.EndsWith("CL Smartcard Reader"))
                {
                    rr.contactless = true;
                }
            }
        }
        /// <summary>
        /// Group 1 captures one or more characters other than ']' between '(' and ')'. Example: a
        /// name ending in "(AB12)" gives "AB12".
        /// </summary>
        static Regex _microchipsnx = new Regex("\\(([^]]+)\\)");
        /// <summary>
        /// All fields start as empty strings, so the emptiness checks in FillExReader never meet a
        /// null. The reader is first opened in direct mode, which needs no card. If that fails, it
        /// falls back to shared mode with T0 or T1. Verified is true only when a connect, the
        /// attribute reads and the disconnect all complete without throwing.
        /// </summary>
        private ExtReaderList GetExReaderInfo(string item)
        {
            ExtReaderList rr = new ExtReaderList { name = item };
            rr.type = "";
            rr.serial = "";
            rr.ver = "";
            rr.vendor = "";
            rr.unit = "";
            rr.Verified = false;
            rr.contactless = false;
            rr.virtual_index = "";

            ICardReader iCard = null;
            try {
                iCard = sCardContext.ConnectReader(item, SCardShareMode.Direct, SCardProtocol.Unset); // NOT SCARD_SHARE_SHARED!
                FillExReader(iCard, rr);
                iCard.Disconnect(SCardReaderDisposition.Leave);
                rr.Verified = true;
            }
            catch { }

            if (!rr.Verified)
            {
                try
                {
                    iCard = sCardContext.ConnectReader(item, SCardShareMode.Shared, SCardProtocol.T0 | SCardProtocol.T1);
                    FillExReader(iCard, rr);
                    iCard.Disconnect(SCardReaderDisposition.Leave);
                    rr.Verified = true;
                }
                catch { }
            }
            return rr;
        }

        /// <summary>
        /// Runs once a second. While PCSCLoaded is false it counts up, and when the count reaches
        /// 20 it shuts PC/SC down and initializes it again. Starting from 0, the first retry comes
        /// on the 21st check, about 20 seconds after the failure. Later retries come about 20
        /// seconds apart.
        /// </summary>
        private void recoveryOverwatch()
        {
            int oveCnt = 0;
            do
            {
                if (!this.PCSCLoaded)
                {
                    if(oveCnt == 20)
                    {
                        ShutdownReaderFinder();
                        InitReaderFinder();
                        oveCnt = 0;
                        if (this.PCSCLoaded)
                        {
                            // A successful reload clears the fatal error and returns the status to
                            // idle.
                            instanceState.fatalerror = null;
                            Status = GatewayStatus.OnLinePCSCIdle;     
                        }
                    }
                    oveCnt++;
                }
                Thread.Sleep(1000);
            } while (AppRunning);
        }
        /******** end of handler***/

        GatewayStatus m_Status;
        /// <summary>
        /// Queues and workers are created first, because PerformCardCommand and the round-robin
        /// numbers given in InitReader index them. PC/SC init comes next, then the status chosen
        /// from fatalreaderex, then a new watchdog that replaces any previous one. A maxthreads of
        /// 2 or less keeps the current worker count.
        /// </summary>
        public void Start()
        {
            Status = GatewayStatus.OnLineStarting;
            AppRunning = true;
            if (DataManager.Configuration.maxthreads > 2)
            {
                c_maxReaderThreads = DataManager.Configuration.maxthreads;
            }
            for (int thi = 0; thi < c_maxReaderThreads; thi++)
            {
                commanderData[thi] = new Queue<SmartCardCommandData>();
                commanderThreads[thi] = new Thread(new ParameterizedThreadStart(CommandDataHandlerThread));
                commanderThreads[thi].IsBackground = true;
                commanderThreads[thi].Start(thi);
            }
            /****** handler */
            this.InitReaderFinder();
            if (fatalreaderex != null)
            {
                instanceState.fatalerror = "initsmartcardservice";
                Status = GatewayStatus.FatalError;
            }
            else
            {
                Status = GatewayStatus.OnLinePCSCIdle;
            }
            if (recoverOverwatchThread != null)
            {
                recoverOverwatchThread.Abort();
                recoverOverwatchThread = null;
            }
            recoverOverwatchThread = new Thread(new ThreadStart(this.recoveryOverwatch)) { IsBackground = true };
            recoverOverwatchThread.Start();
        }

       
        /// <summary>
        /// Every assignment goes through UpdateGatewayState, so a status change is broadcast
        /// whenever SetGatewayState accepts it.
        /// </summary>
        public GatewayStatus Status
        {
            get
            {
                return m_Status;
            }
            set
            {
                m_Status = value;
                UpdateGatewayState(value);
            }
        }

        /// <summary>
        /// The watchdog is aborted before PC/SC is torn down, so it cannot start a re-init during
        /// shutdown. Workers are aborted after that, and any error from aborting is ignored.
        /// </summary>
        public void Stop()
        {
            Status = GatewayStatus.OfflineStopped;
            AppRunning = false;
            if (recoverOverwatchThread != null)
            {
                recoverOverwatchThread.Abort();
                recoverOverwatchThread = null;
            }
            this.ShutdownReaderFinder();

            for (int thi = 0; thi < c_maxReaderThreads; thi++)
            {
                 if (commanderThreads.ContainsKey(thi))
                 {
                    try {
                       if (commanderThreads[thi] != null) {
                           commanderThreads[thi].Abort();
                           commanderThreads[thi] = null;
                       }   
                    }
                    catch (Exception)
                    {
                    }

                 }
            }
            // Reported once teardown is done, replacing the OfflineStopped status set at the start
            // of Stop.
            Status = GatewayStatus.OfflineIdle;


        }
    }
}
