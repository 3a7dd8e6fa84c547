// Part of the PC/SC stand-in (see Smartcard.cs): the device and card monitors. They poll the
// stand-in reader folder twice a second and raise the events a PC/SC monitor raises.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using syrotor.smartcard.api.Smartcard.Exceptions;

namespace syrotor.smartcard.api.Smartcard.Monitoring
{
    public class CardStatusEventArgs : EventArgs
    {
        public CardStatusEventArgs(string readerName, SCRState state, byte[] atr) { ReaderName = readerName; State = state; Atr = atr; }
        public string ReaderName { get; private set; }
        public SCRState State { get; private set; }
        public byte[] Atr { get; private set; }
    }

    public class StatusChangeEventArgs : EventArgs
    {
        public StatusChangeEventArgs(string readerName, SCRState lastState, SCRState newState, byte[] atr) { ReaderName = readerName; NewState = newState; Atr = atr; }
        public string ReaderName { get; private set; }
        public SCRState NewState { get; private set; }
        public byte[] Atr { get; private set; }
    }

    public class DeviceChangeEventArgs : EventArgs
    {
        public DeviceChangeEventArgs(IEnumerable<string> allReaders) { AllReaders = allReaders; }
        public IEnumerable<string> AllReaders { get; private set; }
    }

    public class DeviceMonitorExceptionEventArgs : EventArgs
    {
        public DeviceMonitorExceptionEventArgs(Exception exception) { Exception = exception; }
        public Exception Exception { get; private set; }
    }

    public delegate void CardInsertedEvent(object sender, CardStatusEventArgs e);
    public delegate void CardRemovedEvent(object sender, CardStatusEventArgs e);
    public delegate void CardInitializedEvent(object sender, CardStatusEventArgs e);
    public delegate void StatusChangeEvent(object sender, StatusChangeEventArgs e);
    public delegate void MonitorExceptionEvent(object sender, PCSCException ex);
    public delegate void DeviceChangeEvent(object sender, DeviceChangeEventArgs e);
    public delegate void DeviceMonitorExceptionEvent(object sender, DeviceMonitorExceptionEventArgs e);

    public interface ISCardMonitor : IDisposable
    {
        event CardInsertedEvent CardInserted;
        event CardRemovedEvent CardRemoved;
        event CardInitializedEvent Initialized;
        event StatusChangeEvent StatusChanged;
        event MonitorExceptionEvent MonitorException;
        bool Monitoring { get; }
        void Start(string[] readerNames);
        void Cancel();
    }

    public interface IDeviceMonitor : IDisposable
    {
        event DeviceChangeEvent Initialized;
        event DeviceChangeEvent StatusChanged;
        event DeviceMonitorExceptionEvent MonitorException;
        void Start();
    }

    public interface IMonitorFactory { ISCardMonitor Create(SCardScope scope); }
    public interface IDeviceMonitorFactory { IDeviceMonitor Create(SCardScope scope); }

    public class MonitorFactory : IMonitorFactory
    {
        public static IMonitorFactory Instance { get; } = new MonitorFactory();
        public ISCardMonitor Create(SCardScope scope) { return new StandInCardMonitor(); }
    }

    public class DeviceMonitorFactory : IDeviceMonitorFactory
    {
        public static IDeviceMonitorFactory Instance { get; } = new DeviceMonitorFactory();
        public IDeviceMonitor Create(SCardScope scope) { return new StandInDeviceMonitor(); }
    }

    /// <summary>
    /// A background thread polling until cancelled.
    /// </summary>
    internal abstract class Poller : IDisposable
    {
        private Thread _thread;
        private volatile bool _running;

        public bool Monitoring { get { return _running; } }

        protected void StartPolling()
        {
            Cancel();
            _running = true;
            _thread = new Thread(() =>
            {
                bool first = true;
                while (_running)
                {
                    Poll(first);
                    first = false;
                    Thread.Sleep(500);
                }
            }) { IsBackground = true };
            _thread.Start();
        }

        protected abstract void Poll(bool first);

        public void Cancel()
        {
            _running = false;
            if (_thread != null && _thread != Thread.CurrentThread) _thread.Join(2000);
            _thread = null;
        }

        public void Dispose() { Cancel(); }
    }

    internal class StandInDeviceMonitor : Poller, IDeviceMonitor
    {
        private List<string> _readers;
        public event DeviceChangeEvent Initialized;
        public event DeviceChangeEvent StatusChanged;
        public event DeviceMonitorExceptionEvent MonitorException;

        public void Start() { StartPolling(); }

        protected override void Poll(bool first)
        {
            try
            {
                var now = StandInReaders.ReaderNames();
                if (first)
                {
                    _readers = now;
                    Initialized?.Invoke(this, new DeviceChangeEventArgs(now));
                }
                else if (!now.SequenceEqual(_readers))
                {
                    _readers = now;
                    StatusChanged?.Invoke(this, new DeviceChangeEventArgs(now));
                }
            }
            catch (Exception ex)
            {
                MonitorException?.Invoke(this, new DeviceMonitorExceptionEventArgs(ex));
            }
        }
    }

    internal class StandInCardMonitor : Poller, ISCardMonitor
    {
        private string[] _names = new string[0];
        private readonly Dictionary<string, SCRState> _states = new Dictionary<string, SCRState>();
        public event CardInsertedEvent CardInserted;
        public event CardRemovedEvent CardRemoved;
        public event CardInitializedEvent Initialized;
        public event StatusChangeEvent StatusChanged;
        public event MonitorExceptionEvent MonitorException;

        public void Start(string[] readerNames)
        {
            Cancel();
            _names = readerNames ?? new string[0];
            _states.Clear();
            StartPolling();
        }

        protected override void Poll(bool first)
        {
            foreach (var name in _names)
            {
                try
                {
                    var card = StandInReaders.GetCard(name);
                    var state = card != null ? SCRState.Present : SCRState.Empty;
                    var atr = card != null ? card.Atr : new byte[0];
                    SCRState last;
                    bool known = _states.TryGetValue(name, out last);
                    _states[name] = state;
                    if (first || !known)
                    {
                        Initialized?.Invoke(this, new CardStatusEventArgs(name, state, atr));
                    }
                    else if (last != state)
                    {
                        StatusChanged?.Invoke(this, new StatusChangeEventArgs(name, last, state, atr));
                        if (state == SCRState.Present) CardInserted?.Invoke(this, new CardStatusEventArgs(name, state, atr));
                        else CardRemoved?.Invoke(this, new CardStatusEventArgs(name, state, atr));
                    }
                }
                catch (Exception ex)
                {
                    MonitorException?.Invoke(this, ex as PCSCException ?? new PCSCException(SCardError.NoService));
                }
            }
        }
    }
}
