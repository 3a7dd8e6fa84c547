// Stand-in for the outside library nav.namedpipes.wrapper: local connections over named pipes
// (System.IO.Pipes, byte mode). A server takes several clients at once, each under a unique name;
// a client reconnects by itself. Messages are the byte chunks as read: the callers put their own
// frames together.
using System;
using System.Collections.Generic;
using System.IO.Pipes;
using System.Threading;

namespace nav.namedpipes.wrapper
{
    public delegate void ConnectionEventHandler<TRead, TWrite>(NamedPipeConnection<TRead, TWrite> connection) where TRead : class where TWrite : class;
    public delegate void ConnectionMessageEventHandler<TRead, TWrite>(NamedPipeConnection<TRead, TWrite> connection, TRead message) where TRead : class where TWrite : class;
    public delegate void PipeExceptionEventHandler(Exception exception);

    public class NamedPipeConnection<TRead, TWrite> where TRead : class where TWrite : class
    {
        private readonly PipeStream _stream;
        internal event ConnectionMessageEventHandler<TRead, TWrite> ReceiveMessage;
        internal event ConnectionEventHandler<TRead, TWrite> Closed;
        internal event PipeExceptionEventHandler Error;

        internal NamedPipeConnection(string name, PipeStream stream)
        {
            Name = name;
            _stream = stream;
        }

        public string Name { get; private set; }

        internal void Open()
        {
            new Thread(ReadLoop) { IsBackground = true, Name = Name }.Start();
        }

        private void ReadLoop()
        {
            var buffer = new byte[65536];
            try
            {
                int read;
                while ((read = _stream.Read(buffer, 0, buffer.Length)) > 0)
                {
                    var message = new byte[read];
                    Array.Copy(buffer, message, read);
                    ReceiveMessage?.Invoke(this, message as TRead);
                }
            }
            catch (Exception ex)
            {
                if (_stream.IsConnected) Error?.Invoke(ex);
            }
            Close();
        }

        public void PushMessage(TWrite message)
        {
            var data = message as byte[];
            if (data == null) return;
            try
            {
                lock (_stream)
                {
                    _stream.Write(data, 0, data.Length);
                    _stream.Flush();
                }
            }
            catch (Exception ex)
            {
                Error?.Invoke(ex);
                Close();
            }
        }

        internal void Close()
        {
            ConnectionEventHandler<TRead, TWrite> closed;
            lock (this)
            {
                closed = Closed;
                Closed = null;
            }
            try { _stream.Dispose(); } catch (Exception) { }
            closed?.Invoke(this);
        }
    }

    public class NamedPipeServer<T> where T : class
    {
        private readonly string _pipeName;
        private readonly PipeSecurity _security;
        private readonly Dictionary<string, NamedPipeConnection<T, T>> _connections = new Dictionary<string, NamedPipeConnection<T, T>>();
        private volatile bool _running;
        private int _next;
        private NamedPipeServerStream _waiting;

        public event ConnectionEventHandler<T, T> ClientConnected;
        public event ConnectionEventHandler<T, T> ClientDisconnected;
        public event ConnectionMessageEventHandler<T, T> ClientMessage;
        public event PipeExceptionEventHandler Error;

        public NamedPipeServer(string pipeName, PipeSecurity security)
        {
            _pipeName = pipeName;
            _security = security;
        }

        public void Start()
        {
            _running = true;
            new Thread(AcceptLoop) { IsBackground = true }.Start();
        }

        private void AcceptLoop()
        {
            while (_running)
            {
                try
                {
                    // The access rules apply on Windows; elsewhere the pipe is the user's own.
                    var stream = Environment.OSVersion.Platform == PlatformID.Win32NT && _security != null
                        ? new NamedPipeServerStream(_pipeName, PipeDirection.InOut, NamedPipeServerStream.MaxAllowedServerInstances, PipeTransmissionMode.Byte, PipeOptions.Asynchronous, 0, 0, _security)
                        : new NamedPipeServerStream(_pipeName, PipeDirection.InOut, NamedPipeServerStream.MaxAllowedServerInstances, PipeTransmissionMode.Byte, PipeOptions.Asynchronous);
                    _waiting = stream;
                    stream.WaitForConnection();
                    _waiting = null;
                    if (!_running)
                    {
                        stream.Dispose();
                        break;
                    }
                    var connection = new NamedPipeConnection<T, T>("Client " + Interlocked.Increment(ref _next), stream);
                    connection.ReceiveMessage += (c, m) => ClientMessage?.Invoke(c, m);
                    connection.Error += e => Error?.Invoke(e);
                    connection.Closed += c =>
                    {
                        lock (_connections) _connections.Remove(c.Name);
                        ClientDisconnected?.Invoke(c);
                    };
                    lock (_connections) _connections[connection.Name] = connection;
                    ClientConnected?.Invoke(connection);
                    connection.Open();
                }
                catch (Exception ex)
                {
                    if (!_running) break;
                    Error?.Invoke(ex);
                    Thread.Sleep(1000);
                }
            }
        }

        public void Stop()
        {
            _running = false;
            try { _waiting?.Dispose(); } catch (Exception) { }
            List<NamedPipeConnection<T, T>> all;
            lock (_connections) all = new List<NamedPipeConnection<T, T>>(_connections.Values);
            foreach (var c in all) c.Close();
        }

        /// <summary>
        /// To every connected client.
        /// </summary>
        public void PushMessage(T message)
        {
            List<NamedPipeConnection<T, T>> all;
            lock (_connections) all = new List<NamedPipeConnection<T, T>>(_connections.Values);
            foreach (var c in all) c.PushMessage(message);
        }

        public void PushMessage(T message, string clientName)
        {
            NamedPipeConnection<T, T> connection;
            lock (_connections) _connections.TryGetValue(clientName, out connection);
            if (connection != null) connection.PushMessage(message);
        }
    }

    public class NamedPipeClient<T> where T : class
    {
        private readonly string _pipeName;
        private readonly string _serverName;
        private NamedPipeConnection<T, T> _connection;
        private volatile bool _running;

        public event ConnectionMessageEventHandler<T, T> ServerMessage;
        public event ConnectionEventHandler<T, T> Disconnected;
        public event PipeExceptionEventHandler Error;

        public NamedPipeClient(string pipeName, string serverName = ".")
        {
            _pipeName = pipeName;
            _serverName = serverName;
        }

        public bool AutoReconnect { get; set; }

        /// <summary>
        /// Seconds between two connection attempts.
        /// </summary>
        public int AutoReconnectDelay { get; set; }

        /// <summary>
        /// Connects in the background; the call does not wait for the connection.
        /// </summary>
        public void Start(bool waitForConnection = false)
        {
            _running = true;
            new Thread(ConnectLoop) { IsBackground = true }.Start();
        }

        private void ConnectLoop()
        {
            while (_running)
            {
                var closed = new ManualResetEvent(false);
                try
                {
                    var stream = new NamedPipeClientStream(_serverName, _pipeName, PipeDirection.InOut, PipeOptions.Asynchronous);
                    stream.Connect(2000);
                    var connection = new NamedPipeConnection<T, T>(_pipeName, stream);
                    connection.ReceiveMessage += (c, m) => ServerMessage?.Invoke(c, m);
                    connection.Error += e => Error?.Invoke(e);
                    connection.Closed += c =>
                    {
                        _connection = null;
                        if (_running) Disconnected?.Invoke(c);
                        closed.Set();
                    };
                    _connection = connection;
                    connection.Open();
                    closed.WaitOne();
                }
                catch (Exception ex)
                {
                    if (_running) Error?.Invoke(ex);
                }
                if (!AutoReconnect) break;
                for (int i = 0; i < Math.Max(1, AutoReconnectDelay) * 10 && _running; i++) Thread.Sleep(100);
            }
        }

        public void Stop()
        {
            _running = false;
            _connection?.Close();
        }

        public void PushMessage(T message)
        {
            _connection?.PushMessage(message);
        }
    }
}
