using mivevio.reader.api.Data;
using mivevio.reader.api.Model;
using System;
using System.Collections.Generic;
using System.IO.Ports;
using System.Net.Sockets;
using System.Security.Principal;
using System.Threading;

namespace mivevio.reader.pcsc.Connections
{
    internal class MivevioTcpClient : IBaseClientConnection {
        TcpClient client;
        Thread TcpReaderThread;
        Thread OverwatchThread;
        int _port = 0;
        /// <summary>
        /// Written by Stop on the caller's thread and read by Overwatch in its loop, hence
        /// volatile.
        /// </summary>
        volatile bool _closedExplicitly;
        private readonly object syncLock = new object();
        bool _FirstTryToConnect = true;
        string _host = "";
        internal DateTime lastData { get; private set; }
        internal DateTime lastKeepAlive { get; private set; }

        bool AutoReconnect { get; set; }
        int AutoReconnectDelay { get; set; }
        
        internal override void Start(string connectionIndex, string Host, int Port) {
            base.Start(connectionIndex, Host, Port);
            ConnectionIndex = connectionIndex;
            _host = Host;
			_port = Port;

			AutoReconnect = true;
			// Restarting aborts any earlier watchdog so only one thread runs Connect and the
			// keep-alive checks.
			if (OverwatchThread != null) {
				OverwatchThread.Abort();
				OverwatchThread = null;
			}
			// Milliseconds, used with Thread.Sleep; with the 1000 ms loop wait, a retry follows
			// about 3 s after a failure.
			AutoReconnectDelay = 2000;
			_FirstTryToConnect = true;
			_closedExplicitly = false;
			OverwatchThread = new Thread(Overwatch) { IsBackground = true };
			OverwatchThread.Start();
		}
		void Overwatch() {
			do {
				if (TcpIsConnected) {
					// MinValue means nothing has been received since Connect, so no ping or
					// timeout applies until the server first sends something.
					if (lastData != DateTime.MinValue) {
						var time = DateTime.Now.Subtract(lastData);
						// Silence timeline: after 85 s a ping.server goes out, at most one per 85
						// s; at 125 s without any data the link is dropped and the next pass
						// reconnects.
						if (time.TotalSeconds >= 125) {
                            Disconnect();
                        }
						else if (time.TotalSeconds >= 85) {
							time = DateTime.Now.Subtract(lastKeepAlive);
							if(lastKeepAlive == DateTime.MinValue || time.TotalSeconds > 85) {
								lastKeepAlive = DateTime.Now;
                                Event keep_alive = new Event() { @event = "ping.server" };
								SendEvent(keep_alive);
							}
						}
					}
				}
				else {
					// The first connect happens at once; later tries wait AutoReconnectDelay and
					// stop once Stop has been called.
					if (_FirstTryToConnect) {
						_FirstTryToConnect = false;
						Connect(_host, _port);
					}
					else {
						if (AutoReconnect && !_closedExplicitly) {
							Thread.Sleep(AutoReconnectDelay);
							if (!_closedExplicitly) {
								Connect(_host, _port);
							}
						}
					}
				}
				Thread.Sleep(1000);
			} while (!_closedExplicitly);
		}
        internal override bool SendEvent(Event @event) {
            base.SendEvent(@event);
            return SendData(Transferdata.BuildFrame(GetEventData(@event)));
        }
        internal override bool SendEvent(List<Event> @event) {
            base.SendEvent(@event);
            return SendData(Transferdata.BuildFrame(GetEventData(@event)));
        }
        internal override void Stop() {
            // The flag is set before disconnecting so the watchdog does not reconnect the socket
            // that was just closed.
            _closedExplicitly = true;
            Disconnect();
        }
        /// <summary>
        /// send raw data (byte[])
        /// </summary>
        /// <param name="Data"></param>
        /// <returns></returns>
        internal override bool SendData(byte[] Data) {
            base.SendData(Data);
            try
            {
                bool OK = false;
                // Shares syncLock with Disconnect so a send never overlaps closing and nulling the
                // client; a null client falls into the catch and returns false.
                lock (syncLock)
                {
                    try
                    {
                        client.Client.Send(Data);
						OK = true;
                    }
                    catch
                    {
                    }
                }
                return OK;
            }
            catch
            {
                return false;
            }
        }
        /// <summary>
        /// connect to a remote host and port
        /// </summary>
        /// <param name="IP"></param>
        /// <param name="port"></param>
        /// <returns></returns>
        public bool Connect(string IP, int port)
        {
            try
            {
                bool OK = false;
                // Reset before connecting so the keep-alive timers of an earlier link do not cause
                // an immediate ping or drop.
                lastData = DateTime.MinValue;
                lastKeepAlive = DateTime.MinValue;
                try
                {
                    client = new TcpClient();
                    client.Connect(IP, port);
                    client.Client.SetSocketOption(SocketOptionLevel.Socket, SocketOptionName.KeepAlive, true);
                    // Any reader left over from the previous client is stopped before a new one
                    // starts on the new client.
                    if (TcpReaderThread != null)
                    {
                        TcpReaderThread.Abort();
                        TcpReaderThread = null;
                    }
                    TcpReaderThread = new Thread(ReadData) { IsBackground = true };
                    TcpReaderThread.Start();
					OK = true;
                }
                catch
                {
                }
                return OK;
            }
            catch
            {
                return false;
            }
        }
        /// <summary>
        /// read the incoming data (of server)
        /// </summary>
        private void ReadData()
        {
            try
            {
                int numberOfBytesRead = 0;

                while (true)
                {
                    if (TcpIsConnected == false)
                    {
                        break;
                    }

                    // Reads only what is already buffered; Available is zero while idle, so the
                    // loop polls every 50 ms without blocking.
                    if (client != null && client.Available > 0)
                    {
                        byte[] bytes = new byte[client.Available];
                        numberOfBytesRead = client.GetStream().Read(bytes, 0, bytes.Length);

                        if (numberOfBytesRead > 0)
                        {
                            lastData = DateTime.Now;
                            byte[] Data = new byte[numberOfBytesRead];
                            Array.Copy(bytes, 0, Data, 0, numberOfBytesRead);
                            if (HandleIncomingData(Data))
                            {
                                FireFrames();
                            }
                        }
                        // A zero-byte read means the remote closed the stream, so the reader stops
                        // and the watchdog notices the lost link.
                        if (numberOfBytesRead == 0)
                        {
                            break; //disconnect (maybe a reset at remote)
                        }
                    }
                    Thread.Sleep(50);
                }
            }
            catch
            {
            }
        }
        /// <summary>
        /// disconnect the tcp connection explicit
        /// </summary>
        /// <returns></returns>
        private bool Disconnect()
        {
            try
            {
                lock (syncLock) {
					try {
						if (TcpReaderThread != null) {
							TcpReaderThread.Abort();
							TcpReaderThread = null;
						}
						if (client != null) {
							// Closes the socket first, then the TcpClient, and nulls it so
							// TcpIsConnected reports false and Overwatch reconnects.
							client.Client.Close();
							client.Close();
							client = null;
						}
						ResetFrames();
					} catch {
                    }
				}
                return true;
            }
            catch
            {
                return false;
            }
        }
        /// <summary>
        /// check if still connected
        /// </summary>
        public Boolean TcpIsConnected
        {
            get
            {
                if (client != null)
                {
                    try
                    {
                        // Poll returning readable with nothing available means the peer has
                        // closed; Connected alone only shows the last operation's state.
                        return client.Connected && (!client.Client.Poll(1, SelectMode.SelectRead) || client.Client.Available != 0);
                    }
                    catch (SocketException)
                    {
                        return false;
                    }
                }
                else
                {
                    return false;
                }
            }
        }
    }
}
