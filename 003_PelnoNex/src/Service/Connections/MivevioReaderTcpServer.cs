using System;
using System.Collections.Generic;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.Threading;
using mivevio.reader.api;
using mivevio.reader.api.Data;
using mivevio.reader.api.Model;
using Timer = System.Timers.Timer;

namespace PelnoNex.Service.Connections
{
	/// <summary>
	/// Serves remote readers over TCP; a single accept thread hands each client to one of
	/// c_maxThreads worker threads, which poll reads, send pings and drop dead links.
	/// </summary>
	internal class MivevioReaderTcpServer:IBaseClientConnection
	{
		private readonly object _syncRoot = new object();
		private bool _Running = true;
		
		// Multit. support
		private Dictionary<int, Thread> rwThreads = new Dictionary<int, Thread>();
		private List<string> _handlersOverview = new List<string>();
		// Thread Handlers
		Dictionary<int, List<string>> t2handlers = new Dictionary<int, List<string>>();
		/// <summary>
		/// The number of worker threads, fixed when receiving starts.
		/// </summary>
		private readonly int c_maxThreads = 5;
		/// <summary>
		/// When true, sends are queued and written by the worker thread; when false they are
		/// written straight on the caller's thread.
		/// </summary>
		private bool UseSendQuery = false;

		internal class ClientContext
		{
			string p_handler;
			TcpClient cl;
			internal Queue<byte[]> SENDQUERY = new Queue<byte[]>();
			internal ClientContext(string p_handler, TcpClient cl)
			{
				this.p_handler = p_handler;
				this.cl = cl;
			}

			/// <summary>
			/// A socket that polls readable with nothing available has been closed by the peer.
			/// </summary>
			bool CheckConnect()
			{
				try
				{
					if (cl.Client.Poll(1, SelectMode.SelectRead))
					{
						if (cl.Client.Available == 0)
						{
							// Client disconnected
							return false;
						}
					}
					return true;
				}
				catch (SocketException)
				{
					return false;
				}
			}

			internal bool SockConect => CheckConnect();

			internal bool AddData(byte[] arrayOfBytes)
			{
				SENDQUERY.Enqueue(arrayOfBytes);
				return true;
			}

			internal bool WriteData(byte[] arrayOfBytes)
			{
				// True only when every byte was accepted by the socket in one Send call.
				return cl.Client.Send(arrayOfBytes) == arrayOfBytes.Length;
			}

			internal DateTime lastData { get; private set; }
			internal DateTime lastKeepAlive { get; private set; }
			/// <summary>
			/// Reads whatever is buffered right now without blocking; returns an empty array when
			/// nothing is there.
			/// </summary>
			internal byte[] ReadData()
			{
				if (cl != null && cl.Available > 0)
				{
					byte[] backdata = new byte[cl.Available];
					int numbytes = cl.Client.Receive(backdata);
					if (numbytes > 0)
					{
						lastData = DateTime.Now;
						byte[] retdata = new byte[numbytes];
						Array.Copy(backdata, 0, retdata, 0, numbytes);
						return retdata;
					}
				}
				return new byte[0]; ;
			}

			internal void SetSocketClose()
			{
				if (cl != null)
				{
					cl.Client.Close();
					cl.Close();
				}
			}

			/// <summary>
			/// Set by Close; the worker thread removes the client on its next pass.
			/// </summary>
			internal bool RemClose { get; private set; }
			internal void Close()
			{
				RemClose = true;
			}

			/// <summary>
			/// With no data for 80 s a ping is due, repeated at most once per 80 s; after 120 s of
			/// silence the client is marked for closing. Returns true when a ping should be sent.
			/// </summary>
			internal bool HandleKeepAlive()
			{
				var t1 = new TimeSpan();
				t1 = DateTime.Now.Subtract(lastData);
				if (t1.TotalSeconds >= 120)
				{
					Close();
				}
				else if (t1.TotalSeconds >= 80)
				{
					t1 = DateTime.Now.Subtract(lastKeepAlive);
					if (lastKeepAlive == DateTime.MinValue || t1.TotalSeconds > 80)
					{
						lastKeepAlive = DateTime.Now;
						return true;
					}
				}
				return false;
			}
		}


		public bool TcpIsConnected { get; private set; }
		Dictionary<string, ClientContext> _clients = new Dictionary<string, ClientContext>(); 
		
		#region Threading
		private TcpListener _listener;
		private Thread _receiveThread;
		private volatile bool _threadRunningFlag;
		int c_ThreadHandler;

		internal override void Start(string host = null, int port = 0)
		{
			// The port from the service configurator overrides the general config when it is above
			// zero.
			int PORT = Internal.CfgMan.GenCfg.remreadersport;
			if (Internal.SConfigurator.readerremoteserverport > 0)
			{
				PORT = (int) Internal.SConfigurator.readerremoteserverport;
			}

			string host_ip = "*";
			if (!string.IsNullOrWhiteSpace(Internal.CfgMan.GenCfg.remreadersip)
			    && Internal.CfgMan.GenCfg.remreadersip != "*")
			{
				host_ip = Internal.CfgMan.GenCfg.remreadersip;
			}

			if (Internal.SConfigurator.isSetreaderremoteserverip &&
			    !string.IsNullOrWhiteSpace(Internal.SConfigurator.readerremoteserverip))
			{
				host_ip = Internal.SConfigurator.readerremoteserverip;
			}

			IPAddress ipAddress = null;
			// "*" or an empty value listens on all interfaces; a value that does not parse as an
			// IP falls back to loopback.
			if (!string.IsNullOrWhiteSpace(host_ip) && host_ip != "*")
			{
				if (!IPAddress.TryParse(host_ip, out ipAddress))
				{
					ipAddress = IPAddress.Loopback;
				}
			}
			else
			{
				ipAddress = IPAddress.Any;
			}
			_listener = new TcpListener(ipAddress, PORT);
			startReceiving();
		}

		internal override void Stop()
		{
			ResetFrames("ANY", false);
			try
			{
				// Errors while stopping are swallowed so shutdown always completes.
				stopReceiving(5000);
			}
			catch
			{
			}
		}

		#endregion

		#region Receiving
		private void stopReceiving(int millisecondsTimeout)
		{
			// Cleared before stopping the listener so the SocketException from the blocked accept
			// is taken as a normal stop.
			_Running = false;
			try
			{
				_listener.Stop(); //stop the listener from listening
			}
			catch (Exception e)
			{
				Internal.LogErrorMessage("MivevioReaderTcpServer: The underlying listener has failed to stop.", e, true);
			}

			if (_receiveThread != null)
			{
				// Waits at most the given time for the accept thread before the workers are
				// aborted.
				_receiveThread.Join(millisecondsTimeout);
			}

			for (int i = 0; i < c_maxThreads; i++)
			{
				if (rwThreads.ContainsKey(i))
				{
					try
					{
						if (rwThreads[i] != null)
						{
							rwThreads[i].Abort();
							rwThreads[i] = null;
						}
					}
					catch (Exception)
					{
					}
				}
			}
		}

		/// <summary>
		/// Only marks the client; the socket is closed later by its worker thread. Always returns
		/// false.
		/// </summary>
		internal override bool CloseConnection(string handler = null)
		{
			lock (_syncRoot)
			{
				if (!string.IsNullOrEmpty(handler) && _clients.ContainsKey(handler))
				{
					_clients[handler].Close();
				}
			}
			return false;
		}

		internal override bool SendEvent(Event evnt, string handler = null)
		{
			base.SendEvent(evnt, null);
			return SendData(Transferdata.BuildFrame(GetEventData(evnt)), handler);
		}

		internal override bool SendEvent(List<Event> evnts, string handler = null)
		{
			base.SendEvent(evnts, null);
			return SendData(Transferdata.BuildFrame(GetEventData(evnts)), handler);
		}

		internal override bool SendData(byte[] data, string handler = null)
		{
			try
			{
				base.SendData(data, handler);
				if (!string.IsNullOrEmpty(handler))
				{
					ClientContext ctx;
					lock (_syncRoot)
					{
						_clients.TryGetValue(handler, out ctx);
					}
					if (ctx != null)
					{
						if (UseSendQuery)
						{
							return ctx.AddData(data);
						}
						return ctx.WriteData(data);
					}
				}
				else
				{
					// Keys are copied because worker threads may remove clients during the loop.
					string[] keys;
					lock (_syncRoot)
					{
						keys = _clients.Keys.ToArray();
					}
					foreach (var hnd in keys)
					{
						ClientContext ctx;
						lock (_syncRoot)
						{
							_clients.TryGetValue(hnd, out ctx);
						}
						if (ctx != null)
						{
							if (UseSendQuery)
							{
								ctx.AddData(data);
							}
							else
							{
								ctx.WriteData(data);
							}
						}
					}
				}
				return true;
			}
			catch (Exception exception)
			{
				Internal.LogErrorMessage("MivevioReaderTcpServer PushMessage error (" + handler + ")", exception, true);
			}

			return false;
		}

		private void startReceiving()
		{
			_Running = true;

			bool stRun = false;
			try
			{
				_listener.Start();
				stRun = true;
			}
			catch (Exception exception)
			{
				Internal.LogErrorMessage("MivevioReaderTcpServer: The underlying listener has failed to start.", exception, true);
			}
			if (stRun)
			{
				this._receiveThread = new Thread(new ThreadStart(receiveRequest));
				this._receiveThread.IsBackground = true;
				this._receiveThread.Start();
			}
		}
		// This function receives each individual message from connected 
		// clients and fires an event so an application can process the data.
		// Handle reception of each client's message in a seperate thread.
		private void RequestHandlerThread(object thid)
		{
			// The thread index selects which handler list in t2handlers this thread serves.
			int cthid = (int) thid;
			do
			{
				if (!Internal.ThreadsActive || !_Running) break;
				// Copied so the list can be edited while iterating over it.
				string[] thandlers;
				lock (t2handlers)
				{
					thandlers = t2handlers[cthid].ToArray();
				}
				foreach (string hnd in thandlers)
				{
					ClientContext ctx;
					lock (_syncRoot)
					{
						_clients.TryGetValue(hnd, out ctx);
					}
					if (ctx != null)
					{
						bool sockclose = false;
						if (!ctx.RemClose)
						{
							if (UseSendQuery)
							{
								try
								{
									while (ctx.SENDQUERY.Count > 0)
									{
										var scq = ctx.SENDQUERY.Dequeue();
										if (!ctx.RemClose)
										{
											ctx.WriteData(scq);
										}
									}
								}
								catch (Exception s2sqe)
								{
									Internal.LogErrorMessage("Client " + hnd + " send query (1): ", s2sqe, true);
								}
							}

							try
							{
								var receivedata = ctx.ReadData();
								if (receivedata.Length > 0)
								{
									if (HandleIncomingData(receivedata, hnd, false))
									{
										FireFrames(hnd, false);
									}
								}
								// Keep-alive only runs once the client has sent data at least
								// once.
								if (ctx.lastData != DateTime.MinValue)
								{
									if (ctx.HandleKeepAlive())
									{
										Event ev = new Event()
										{
											@event = "ping.reader"
										};
										ctx.WriteData(Transferdata.BuildFrame(GetEventData(ev)));
									}

									if (ctx.RemClose)
									{
										sockclose = true;
									}
								}
							}
							catch (Exception c2e)
							{
								Internal.LogErrorMessage("Client " + hnd + " error: ", c2e, true);
								sockclose = true;
							}
						}
						else
						{
							sockclose = true;
						}

						// A client is dropped when marked for closing, when it threw, or when the
						// peer has gone.
						if (sockclose || !ctx.SockConect)
						{
							if (ctx.SockConect)
							{
								try
								{
									// An empty send is tried only while the socket still looks
									// connected; any failure is ignored.
									ctx.WriteData(new byte[0]);
								}
								catch
								{
								}
							}
							try
							{
								ctx.SetSocketClose();
							}
							catch
							{
							}
							lock (_syncRoot)
							{
								_clients.Remove(hnd);
								_handlersOverview.Remove(hnd);
							}
							lock (t2handlers)
							{
								t2handlers[cthid].Remove(hnd);
							}
							OnReaderDisconnect(hnd, false);
						}
						else
						{
							if (UseSendQuery)
							{
								try
								{
									while (ctx.SENDQUERY.Count > 0)
									{
										var scq = ctx.SENDQUERY.Dequeue();
										if (!ctx.RemClose)
										{
											ctx.WriteData(scq);
										}
									}
								}
								catch (Exception s2sqe)
								{
									Internal.LogErrorMessage("Client " + hnd + " send query (2): ", s2sqe, true);
								}
							}
						}
					}
				}

				if (!Internal.ThreadsActive || !_Running) break;
				Thread.Sleep(100);
			} while (Internal.ThreadsActive && _Running);
		}

		/// <summary>
		/// Starts the worker threads, then blocks accepting clients until stopped or a socket error
		/// ends the loop.
		/// </summary>
		private void receiveRequest()
		{
			for (int i = 0; i < c_maxThreads; i++)
			{
				t2handlers[i] = new List<string>();
				rwThreads[i] = new Thread(RequestHandlerThread);
				rwThreads[i].IsBackground = true;
				rwThreads[i].Start(i);
			}

			_clients = new Dictionary<string, ClientContext>();
			c_ThreadHandler = 0;
			_handlersOverview = new List<string>();

			while (_Running)
			{
				TcpClient client = null;
				try
				{
					client = _listener.AcceptTcpClient();
					// The handler is the current UTC tick count; on a clash a "-0", "-1" … suffix
					// is added until unused.
					string hnd = DateTime.UtcNow.Ticks.ToString() ?? "";
					lock (_syncRoot)
					{
						if (_handlersOverview.Contains(hnd))
						{
							string newhnd = hnd;
							int x = 0;
							do
							{
								newhnd = hnd + "-" + x.ToString();
								if (!_handlersOverview.Contains(newhnd))
								{
									hnd = newhnd;
									break;
								}
								x++;
							} while (_Running);
						}
						_handlersOverview.Add(hnd);
						_clients[hnd] = new ClientContext(hnd, client);
					}

					OnReaderConnect(hnd, false);

					lock (t2handlers)
					{
						// Clients are spread over the worker threads in turn: 0, 1, …,
						// c_maxThreads-1, then back to 0.
						t2handlers[c_ThreadHandler].Add(hnd);
					}
					c_ThreadHandler++;
					if (c_ThreadHandler >= c_maxThreads)
					{
						c_ThreadHandler = 0;
					}
				}
				catch (SocketException soex)
				{
					// Any socket error ends the accept loop; it is logged as fatal only when not
					// stopping.
					if (!_Running)
					{
						break;
					}
					else
					{
						Internal.LogFatalMessage("MivevioReaderTcpServer", soex, true);
						break;
					}
				}
				catch (Exception e)
				{
					Internal.LogFatalMessage("MivevioReaderTcpServer", e, true);
					if (client != null) client.Close();
					break;
				}
			}
		}
		#endregion
	}
}
