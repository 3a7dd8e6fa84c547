using FenveNor.Tacho;
using PelnoNex.Service.WebSockets;
using nav.namedpipes.wrapper;
using System;
using System.Collections.Generic;
using System.Text;

namespace PelnoNex.Service.InterCom
{
    class LocalClient : IBaseClientConnection
    {
        NamedPipeClient<byte[]> _client;

        internal override void Start(string connectionIndex, string Host, int Port, string PipeName = null, string serverName = ".")
        {
            base.Start(connectionIndex, Host, Port, PipeName, serverName);

            ConnectionIndex = connectionIndex;
            BRCleanUp();


            if (string.IsNullOrWhiteSpace(PipeName))
                PipeName = "NavService" + Program.SERVICE_NAME;
            _client = new NamedPipeClient<byte[]>(PipeName, serverName);
            _client.AutoReconnect = true;
            _client.AutoReconnectDelay = 5;
            _client.ServerMessage += _client_ServerMessage;
            _client.Error += _client_Error;
            _client.Disconnected += _client_Disconnected;
            _client.Start();
        }


        private void AddLine(string p)
        {
            Notify("Client", p);
        }

        private void _client_Disconnected(NamedPipeConnection<byte[], byte[]> connection)
        {
            // A frame cut off by the drop must not join the bytes of the next connection.
            BRCleanUp();
            if(ClientInternal.ClientInterpretor != null)
                ClientInternal.ClientInterpretor.Disconnected(connection.Name, ConnectionIndex);
            AddLine("_client_Disconnected: " + connection.Name);
        }

        private void _client_Error(Exception exception)
        {
            AddLine("ERROR: " + exception);
        }
        private void _client_ServerMessage(NamedPipeConnection<byte[], byte[]> connection, byte[] message)
        {

                if (HandleBinaryReader(message))
                {
                TransferConainter tc = new TransferConainter((FenveNor.Tacho.CommandCode)_baseCommand, _br);
                    byte[] rest = _rd;
                    BRCleanUp();
                byte[] msg = ClientInternal.ClientInterpretor.processCommand(tc, ConnectionIndex);
                    if (msg != null && msg.Length > 0)
                    { 
                        connection.PushMessage(msg);
                    }
                    if (rest != null && rest.Length > 0)
                    { 
                        do
                        {
                            if (HandleBinaryReader(rest))
                            {

                            TransferConainter _tc = new TransferConainter((FenveNor.Tacho.CommandCode)_baseCommand, _br);
                                rest = _rd;
                                BRCleanUp();
                            byte[] _msg = ClientInternal.ClientInterpretor.processCommand(_tc, ConnectionIndex);
                                if (_msg != null && _msg.Length > 0)
                                {
                                    connection.PushMessage(_msg);
                                }

                            }
                            else
                                break;
                        } while (rest != null && rest.Length > 0);
                    }
                }

        }

        internal override void Stop()
        {
            _client.Stop();
        }

        internal byte[] GetEventData(FenveNor.Tacho.Commands.Event @event)
        {
            return Encoding.UTF8.GetBytes(PusherHelper.GetJsonFromObject(@event));
        }

        internal byte[] GetEventData(List<FenveNor.Tacho.Commands.Event> @event)
        {
            return Encoding.UTF8.GetBytes(PusherHelper.GetJsonFromObject(@event));
        }
        internal override bool SendEvent(FenveNor.Tacho.Commands.Event @event)
        {
            base.SendEvent(@event);

            return SendData(new TransferConainter(InterComCommandCode.JSONContainer, GetEventData(@event)).GetBytes());
        }

        internal override bool SendEvent(List<FenveNor.Tacho.Commands.Event> @event)
        {
            base.SendEvent(@event);

            return SendData(new TransferConainter(InterComCommandCode.JSONContainer, GetEventData(@event)).GetBytes());
        }
        internal override bool SendData(FenveNor.Tacho.Container.TransferConainter p)
        {
            base.SendData(p);
            return SendData(p.GetBytes());
        }

        internal override bool SendData(byte[] Data)
        {
            base.SendData(Data);
            _client.PushMessage(Data);
            return true;
        }
        internal override void SendData(TransferConainter transferConainter)
        {
            base.SendData(transferConainter);
            Notify("SendData", transferConainter.ToHumanReadableString(false));
            SendData(transferConainter.GetBytes());
        }
    }
}
