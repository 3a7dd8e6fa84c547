using System;
using System.Collections.Generic;
using System.IO.Pipes;
using System.Security;
using System.Security.Principal;
using System.Threading;
using FenveNor;
using nav.namedpipes.wrapper;
using mivevio.reader.api;
using mivevio.reader.api.Data;
using mivevio.reader.api.Model;
using Timer = System.Timers.Timer;

namespace PelnoNex.Service.Connections
{
	/// <summary>
	/// Serves local readers over a named pipe; each pipe client name is used as the reader handler.
	/// </summary>
	internal class MivevioReaderLocalServer : IBaseClientConnection
	{
		private readonly ISet<string> _clients = new HashSet<string>();
		private NamedPipeServer<byte[]> _server;


		internal override void Start(string host = null, int port = 0)
		{
			base.Start(host, port);

			// Builtin users may read and write; creator owner and local
			// system get full control.
			PipeSecurity ps = new PipeSecurity();
			ps.AddAccessRule(new PipeAccessRule(new SecurityIdentifier(WellKnownSidType.BuiltinUsersSid, null), PipeAccessRights.ReadWrite, System.Security.AccessControl.AccessControlType.Allow));
			ps.AddAccessRule(new PipeAccessRule(new SecurityIdentifier(WellKnownSidType.CreatorOwnerSid, null), PipeAccessRights.FullControl, System.Security.AccessControl.AccessControlType.Allow));
			ps.AddAccessRule(new PipeAccessRule(new SecurityIdentifier(WellKnownSidType.LocalSystemSid, null), PipeAccessRights.FullControl, System.Security.AccessControl.AccessControlType.Allow));

			_server = new NamedPipeServer<byte[]>("NorvezoTCReaders", ps);
			_server.ClientConnected += OnClientConnected;
			_server.ClientDisconnected += OnClientDisconnected;
			// Data is framed first and frames are only delivered when framing succeeded.
			_server.ClientMessage += delegate (NamedPipeConnection<byte[], byte[]> client, byte[] message)
			{
				if (HandleIncomingData(message, client.Name, true))
				{
					FireFrames(client.Name, true);
				}
			};
			_server.Error += _server_Error;
			_server.Start();
		}

		private void OnClientConnected(NamedPipeConnection<byte[], byte[]> connection)
		{
			_clients.Add(connection.Name);

			AddLine(connection.Name + " connected!");

			OnReaderConnect(connection.Name, true);
		}

		/// <summary>
		/// The disconnect is reported while the name is still in the client set.
		/// </summary>
		private void OnClientDisconnected(NamedPipeConnection<byte[], byte[]> connection)
		{
			OnReaderDisconnect(connection.Name, true);
			_clients.Remove(connection.Name);

			AddLine(connection.Name + " disconnected!");
		}

		private void _server_Error(Exception exception)
		{
			OnReaderServerError(exception, true);
			AddLine("ERROR: " + exception);
		}

		private void AddLine(string p)
		{
			Notify("Client", p);
		}

		private void _client_Error(Exception exception)
		{
			AddLine("ERROR: " + exception);
		}

		internal override void Stop()
		{
			// "ANY" is passed as the handler when clearing frames on shutdown.
			ResetFrames("ANY", true);
			_server.Stop();
		}

		/// <summary>
		/// Pipe links cannot be closed from here, so this always returns false.
		/// </summary>
		internal override bool CloseConnection(string handler = null)
		{
			return false;
		}

		internal override bool SendEvent(Event evnt, string handler = null)
		{
			// The base is given a null handler while the frame is sent to the handler passed in.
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
				// A null or empty handler pushes the data to every connected pipe client.
				if (!string.IsNullOrEmpty(handler))
				{
					_server.PushMessage(data, handler);
				}
				else
				{
					_server.PushMessage(data);
				}
				return true;
			}
			catch (Exception exception)
			{
				Internal.LogErrorMessage("LocalReadersserver PushMessage error (" + handler + ")", exception, true);
			}

			return false;
		}
	}
}
