using nav.logging;
using nav.namedpipes.wrapper;
using FenveNor.Tacho;
using FenveNor.Tacho.Container;
using PelnoNex.Service;
using PelnoNex.Service.WebSockets;
using mivevio.reader.api;
using System;
using System.Collections.Generic;
using System.Text;

namespace PelnoNex.Service.InterCom
{
    class LocalServer
    {
        public InstanzManager Host { get; set; }
        NamedPipeServer<byte[]> _server;

        readonly ISet<string> _clients = new HashSet<string>();
        internal delegate void NotifyDelegate(string Title, string Body);
        internal event NotifyDelegate OnNotifyEvent;
        private void Notify(string Title, string Body)
        {
            if (OnNotifyEvent != null)
                OnNotifyEvent(Title, Body);
        }
        private byte[] _rd;
        private byte[] _br;
        private uint _bslr = 0;
        private uint _bsl = 0;

        private int _baseCommand = 0;
        private readonly object _brLock = new object();

        internal void Start(string PipeName = null)
        {
            if (string.IsNullOrWhiteSpace(PipeName))
                PipeName = "NavService" + Program.SERVICE_NAME;
            BRCleanUp();
            var ps = new System.IO.Pipes.PipeSecurity();
            ps.AddAccessRule(new System.IO.Pipes.PipeAccessRule(new System.Security.Principal.SecurityIdentifier(System.Security.Principal.WellKnownSidType.BuiltinUsersSid, null), System.IO.Pipes.PipeAccessRights.ReadWrite, System.Security.AccessControl.AccessControlType.Allow));
            ps.AddAccessRule(new System.IO.Pipes.PipeAccessRule(new System.Security.Principal.SecurityIdentifier(System.Security.Principal.WellKnownSidType.CreatorOwnerSid, null), System.IO.Pipes.PipeAccessRights.FullControl, System.Security.AccessControl.AccessControlType.Allow));
            ps.AddAccessRule(new System.IO.Pipes.PipeAccessRule(new System.Security.Principal.SecurityIdentifier(System.Security.Principal.WellKnownSidType.LocalSystemSid, null), System.IO.Pipes.PipeAccessRights.FullControl, System.Security.AccessControl.AccessControlType.Allow));


            _server = new NamedPipeServer<byte[]>(PipeName, ps);

            _server.ClientConnected += OnClientConnected;
            _server.ClientDisconnected += OnClientDisconnected;
            _server.ClientMessage += delegate (NamedPipeConnection<byte[], byte[]> client, byte[] message) {



                    lock (_brLock)
                    if (HandleBinaryReader(message))
                    {


                    TransferConainter tc = new TransferConainter((FenveNor.Tacho.CommandCode)_baseCommand, _br);
                        byte[] rest = _rd;
                        BRCleanUp();
                    byte[] msg = Host.processInterComCommand(tc, client.Name, true);
                        if (msg != null && msg.Length > 0)
                        {
                            client.PushMessage(msg);
                        }
                        if(rest != null && rest.Length > 0)
                        { 
                            do
                            {
                                if (HandleBinaryReader(rest))
                                {
                                TransferConainter _tc = new TransferConainter((FenveNor.Tacho.CommandCode)_baseCommand, _br);
                                    rest = _rd;
                                    BRCleanUp();
                                byte[] _msg = Host.processInterComCommand(_tc, client.Name, true);
                                    if (_msg != null && _msg.Length > 0)
                                    {
                                        client.PushMessage(_msg);
                                    }

                                }
                                else
                                    break;
                            } while (rest != null && rest.Length > 0);
                        }
                    }

            };
            _server.Error += _server_Error;
            _server.Start();
        }
        private void AppendBinary(byte[] b, int Offset, int bytesReaded)
        {
            int needed = (int)_bslr + bytesReaded;
            if (_br.Length < needed)
            {
                int capacity = (int)Math.Max((long)needed, Math.Min((long)_bsl, (long)_br.Length * 2));
                Array.Resize(ref _br, capacity);
            }
            Buffer.BlockCopy(b, Offset, _br, (int)_bslr, bytesReaded);
        }
        private void BRCleanUp()
        {
            _bslr = 0;
            _bsl = 0;
            _br = null;
            _baseCommand = 0;
            _rd = null;
        }
        private bool HandleBinaryReader(byte[] DATA)
        {
            if (_bsl == 0 && DATA.Length >= (1 + 4)) //Base CMD + UINT32
            {
                _baseCommand = (int)DATA[0];
                _bsl = FenveNor.DataConverter.getbytes_Uint(DATA, 1);
                if (_bsl < 0)
                {
                    BRCleanUp();
                    return false;
                }
                _br = new byte[0];
                if ((DATA.Length - (1 + 4)) > 0)
                {
                    try
                    {
                        if ((_bslr + (DATA.Length - 5)) > _bsl)
                        {
                            byte[] tmp = new byte[(_bsl - _bslr)];
                            Array.Copy(DATA, 5, tmp, 0, tmp.Length);
                            _rd = new byte[DATA.Length - 5 - tmp.Length];
                            Array.Copy(DATA, tmp.Length + 5, _rd, 0, _rd.Length);
                            AppendBinary(tmp, 0, tmp.Length);
                            _bslr += (uint)tmp.Length;

                        }
                        else
                        {
                            AppendBinary(DATA, 5, DATA.Length - 5);
                            _bslr += (uint)(DATA.Length - 5);
                        }
                    }
                    catch (Exception)
                    {
                        BRCleanUp();
                        return false;

                    }
                }
            }
            else
            {
                try
                {
                    if ((_bslr + DATA.Length) > _bsl)
                    {
                        byte[] tmp = new byte[(_bsl - _bslr)];
                        Array.Copy(DATA, 0, tmp, 0, tmp.Length);
                        _rd = new byte[DATA.Length - tmp.Length];
                        Array.Copy(DATA, tmp.Length, _rd, 0, _rd.Length);
                        AppendBinary(tmp, 0, tmp.Length);
                        _bslr += (uint)tmp.Length;

                    }
                    else
                    {
                        AppendBinary(DATA, 0, DATA.Length);
                        _bslr += (uint)DATA.Length;
                        _rd = null;
                    }
                }
                catch (Exception)
                {
                    BRCleanUp();
                    return false;
                }
            }


            if (_bsl == _bslr)
                return (_bslr != 0);

            return false;
        }
        internal void Stop()
        {
            BRCleanUp();
            _server.Stop();
        }


        private void _server_Error(Exception exception)
        {
            Host.iOnLocalServerError(exception);
            AddLine("ERROR: " + exception);
        }

        private void OnClientConnected(NamedPipeConnection<byte[], byte[]> connection)
        {
            _clients.Add(connection.Name);
            AddLine(connection.Name + " connected!");
            Host.iOnLocalServerConnect(connection.Name);
        }

        private void AddLine(string p)
        {
            Notify("Server", "[LocalServer] " + p);
        }

        private void OnClientDisconnected(NamedPipeConnection<byte[], byte[]> connection)
        {
            Host.iOnLocalServerDisconnect(connection.Name);
            _clients.Remove(connection.Name);
            AddLine(connection.Name + " disconnected!");
        }

        internal byte[] GetEventData(FenveNor.Tacho.Commands.Event @event)
        {
            return Encoding.UTF8.GetBytes(PusherHelper.GetJsonFromObject(@event));
        }

        internal byte[] GetEventData(List<FenveNor.Tacho.Commands.Event> @event)
        {
            return Encoding.UTF8.GetBytes(PusherHelper.GetJsonFromObject(@event));
        }

        internal void SendEvent(FenveNor.Tacho.Commands.Event @event, string Handler = null)
        {
            SendData(new TransferConainter(InterComCommandCode.JSONContainer, GetEventData(@event)).GetBytes(), Handler);
        }

        internal void SendEvent(List<FenveNor.Tacho.Commands.Event> @event, string Handler = null)
        {
            SendData(new TransferConainter(InterComCommandCode.JSONContainer, GetEventData(@event)).GetBytes(), Handler);
        }


        internal void SendData(byte[] Data, string Handler = null)
        {
            try
            {
                if (!string.IsNullOrEmpty(Handler))
                    _server.PushMessage(Data, Handler);
                else
                    _server.PushMessage(Data);
            }
            catch(Exception e)
            {
                Internal.LogErrorMessage("Localserver PushMessage error (" + Handler + ")", e, true);
            }
        }
        internal void SendData(TransferConainter transferConainter, string Handler = null)
        {
            Notify("SendData " + Handler, transferConainter.ToHumanReadableString(false));
            SendData(transferConainter.GetBytes(), Handler);
        }
    }
}
