using FenveNor.Tacho;
using FenveNor.Tacho.Commands;
using FenveNor.Tacho.Container;
using PelnoNex.Service.WebSockets;
using Newtonsoft.Json;
using System;
using System.Collections.Generic;
using System.Text;
using WebSocketSharp;

namespace PelnoNex.Service.InterCom
{
    class RemoteClient : IBaseClientConnection
    {
        private bool _OpenIsCalled;

        WebSocket _client;
        string BaseAdress = "";

        internal override bool ReadyToSend
        {
            get => _client != null && IsConnected == true && _client.ReadyState == WebSocketState.Open ;
        }

        internal override void Start(string connectionIndex, string Host, int Port, string PipeName = null, string serverName = ".")
        {
            base.Start(connectionIndex, Host, Port, PipeName, serverName);
            BRCleanUp();
            BaseAdress = "ws://" + Host + ":" + Port.ToString() + "/TachoClientService/";
            ConnectionIndex = connectionIndex;
            _client = new WebSocket(BaseAdress);
            _client.OnMessage += _client_OnMessage;
            _client.OnError += _client_OnError;
            _client.OnClose += _client_OnClose;
            _client.OnOpen += _client_OnOpen;
            _client.Compression = CompressionMethod.Deflate;
            Open();
        }

        private void _client_OnOpen(object sender, EventArgs e)
        {
            IsConnected = true;
        }

        private void AddLine(string p)
        {
            Notify("Client", p);
        }

        internal override void TimedCall()
        {
            base.TimedCall();
            if (_client != null && _OpenIsCalled && _client.ReadyState == WebSocketState.Closed)
            {
                _closedConCounts++;
                if(_closedConCounts >= 20)
                {
                    _closedConCounts = 0;
                    _client.Connect();
                }
            }
        }
        private int _closedConCounts = 0;

        private void _client_OnMessage(object sender, MessageEventArgs e)
        {
            if(e.IsBinary)
            {
                if (HandleBinaryReader(e.RawData))
                {

                    TransferConainter tc = new TransferConainter((FenveNor.Tacho.CommandCode)_baseCommand, _br);
                    byte[] rest = _rd;
                    BRCleanUp();

                    if (ClientInternal.ClientInterpretor != null)
                    { 
                        byte[] msg = ClientInternal.ClientInterpretor.processCommand(tc, ConnectionIndex);
                        if (msg != null && msg.Length > 0)
                        {
                            _client.Send(msg);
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
                                        _client.Send(_msg);
                                    }

                                }
                                else
                                    break;
                            } while (rest != null && rest.Length > 0);
                        }
                    }
                }
            }
            if(e.IsText)
            { 
                if (ClientInternal.ClientInterpretor != null)
                { 
                    try
                    {
                        string JSON = e.Data;
                        if (JSON.StartsWith("["))
                        {
                            List<Event> Events = PusherHelper.Deserialize<List<Event>>(JSON);
                            ClientInternal.ClientInterpretor.HandleCommand(Events, ConnectionIndex);
                        }
                        else
                        { 
                            Event Events = PusherHelper.Deserialize<Event>(JSON);

                            List<Event> t = new List<Event>();
                            t.Add(Events);
                            ClientInternal.ClientInterpretor.HandleCommand(t, ConnectionIndex);
                        }

                    }catch(Exception ex) 
                    {
                        Internal.LogErrorMessage("JSONContainer faild", ex, false);
                    }
                }
            }
        }

        private void _client_OnClose(object sender, CloseEventArgs e)
        {
            IsConnected = false;
            if (ClientInternal.ClientInterpretor != null)
                ClientInternal.ClientInterpretor.Disconnected(ConnectionIndex, ConnectionIndex);
            AddLine("_client_Disconnected: " + ConnectionIndex);
        }

        private void _client_OnError(object sender, WebSocketSharp.ErrorEventArgs e)
        {

            AddLine("ERROR " + e.Message + ": " + e.Exception?.ToString());
            IsConnected = false;
        }

        public override void Open()
        {
            base.Open();
            if (_client != null)
            {
                _OpenIsCalled = true;
                _client.ConnectAsync();
            }
        }
        internal override void Stop()
        {
            base.Stop();
            if (_client != null)
            {
                _OpenIsCalled = false;
                if (_client.ReadyState != WebSocketState.Closing && _client.ReadyState != WebSocketState.Closed)
                    _client.CloseAsync();
            }
        }

        internal override bool SendEvent(FenveNor.Tacho.Commands.Event @event)
        {
            base.SendEvent(@event);
            return SendData(PusherHelper.GetJsonFromObject(@event));
        }

        internal override bool SendEvent(List<FenveNor.Tacho.Commands.Event> @event)
        {
            base.SendEvent(@event);
            return SendData(PusherHelper.GetJsonFromObject(@event));
        }

        public bool SendData(string Data)
        {
            if (_client != null && _client.ReadyState == WebSocketState.Open)
            {
                _client.Send(Data);
                return true;
            }
            return false;
        }
        internal override void SendData(TransferConainter transferConainter)
        {
            base.SendData(transferConainter);
            Notify("SendData", transferConainter.ToHumanReadableString(false));
            SendData(transferConainter.GetBytes());
        }

        internal override bool SendData(FenveNor.Tacho.Container.TransferConainter p)
        {
            base.SendData(p);
            return SendData(p.GetBytes());
        }

        internal override bool SendData(byte[] p)
        {
            base.SendData(p);
            if (_client != null && _client.ReadyState == WebSocketState.Open)
            {
                _client.Send(p);
                return true;
            }
            return false;
        }
    }
}
