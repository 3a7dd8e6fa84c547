using nav.namedpipes.wrapper;
using mivevio.reader.api.Data;
using mivevio.reader.api.Model;
using System;
using System.Collections.Generic;
using System.Security.Principal;

namespace mivevio.reader.pcsc.Connections
{
    /// <summary>
    /// the class of the local client connection
    /// </summary>
    internal class MivevioLocalClient : IBaseClientConnection {
        private NamedPipeClient<byte[]> _client;
        internal override void Start(string connectionIndex, string Host = null, int Port = 0) {
            base.Start(connectionIndex, Host, Port);
            ConnectionIndex = connectionIndex;
            // Connects to the named pipe on the local machine; every connection of this type uses
            // the same pipe name.
            _client = new NamedPipeClient<byte[]>("NorvezoTCReaders", ".");
            _client.AutoReconnect = true;
            // The pipe library handles reconnects itself, so this class has no watchdog thread.
            _client.AutoReconnectDelay = 5;
            _client.ServerMessage += _client_ServerMessage;
            _client.Error += _client_Error;
            _client.Disconnected += _client_Disconnected;
            _client.Start(false);       
        }
        void AddLine(string p) {
            Notify("Client", p);
        }
        void _client_Disconnected(NamedPipeConnection<byte[], byte[]> connection) {
            // Only the disconnect clears ReadyForData; nothing here sets it back, so the host is
            // expected to do that. A frame cut off by the drop is dropped with it.
            this.ReadyForData = false;
            ResetFrames();
            AddLine("_client_Disconnected: " + connection.Name);
        }
        void _client_Error(Exception exception) {
            AddLine("ERROR: " + exception?.ToString());
        }
        void _client_ServerMessage(NamedPipeConnection<byte[], byte[]> connection, byte[] message) {
            // Frames are fired only when splitting succeeded; after a framing error the partial
            // state is kept as it is.
            if (HandleIncomingData(message))
            {
                FireFrames();
            }
        }
        internal override void Stop() {
            _client.Stop();
        }
        internal override bool SendEvent(Event @event) {
            base.SendEvent(@event);
            return SendData(Transferdata.BuildFrame(GetEventData(@event)));
        }
        internal override bool SendEvent(List<Event> @event) {
            base.SendEvent(@event);
            return SendData(Transferdata.BuildFrame(GetEventData(@event)));
        }
        internal override bool SendData(byte[] Data) {
            base.SendData(Data);
            _client.PushMessage(Data);
            // Always reports success because PushMessage gives no result here.
            return true;
        }
    }
}
