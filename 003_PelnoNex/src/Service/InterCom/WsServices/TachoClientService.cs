using FenveNor.Tacho.Commands;
using FenveNor.Tacho.Container;
using PelnoNex.Service.WebSockets;
using System;
using System.Collections.Generic;
using System.Text;
using WebSocketSharp;
using WebSocketSharp.Server;

namespace PelnoNex.Service.InterCom.WsServices
{
    public class TachoClientService : WebSocketBehavior
    {
        private byte[] _rd = null;
        private byte[] _br = null;
        private UInt32 _bslr = 0;
        private UInt32 _bsl = 0;
        private int _baseCommand = 0;

        protected override void OnClose(CloseEventArgs e)
        {
            Console.WriteLine("OnClose TachoClient id " + this.ID);
            RemoteServer.Host.iOnRemouteServerDisconnect(this.ID, e);
            base.OnClose(e);
        }

        private void AppendBinary(byte[] b, int Offset, int bytesReaded)
        {
            long needed = (long)_bslr + bytesReaded;
            if (_br != null && needed > _br.Length)
            {
                long size = Math.Max(needed, Math.Min((long)_br.Length * 2, (long)_bsl));
                Array.Resize(ref _br, (int)size);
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
            if (_bsl == 0 && DATA.Length >= 5)
            {
                _baseCommand = DATA[0];
                _bsl = FenveNor.DataConverter.getbytes_Uint(DATA, 1);
                if (_bsl < 0)
                {
                    BRCleanUp();
                    return false;
                }
                _br = new byte[Math.Min(_bsl, (uint)(DATA.Length - 5))];
                if (DATA.Length - 5 > 0)
                {
                    try
                    {
                        if (_bslr + (DATA.Length - 5) > _bsl)
                        {
                            byte[] n = new byte[(_bsl - _bslr)];
                            Array.Copy(DATA, 5, n, 0, n.Length);
                            _rd = new byte[DATA.Length - 5 - n.Length];
                            Array.Copy(DATA, n.Length + 5, _rd, 0, _rd.Length);
                            AppendBinary(n, 0, n.Length);
                            _bslr += ((uint)n.Length);

                        }
                        else
                        {
                            AppendBinary(DATA, 5, DATA.Length - 5);
                            _bslr += ((uint)(DATA.Length - 5));
                        }
                    }
                    catch (Exception ex)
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
                    if (_bslr + DATA.Length > _bsl)
                    {
                        byte[] n = new byte[(_bsl - _bslr)];
                        Array.Copy(DATA, 0, n, 0, n.Length);
                        _rd = new byte[DATA.Length - n.Length];
                        Array.Copy(DATA, n.Length, _rd, 0, _rd.Length);
                        AppendBinary(n, 0, n.Length);
                        _bslr += (uint)n.Length;
                    }
                    else
                    {
                        AppendBinary(DATA, 0, DATA.Length);
                        _bslr += (uint)DATA.Length;
                        _rd = null;
                    }
                }
                catch (Exception ex)
                {
                    BRCleanUp();
                    return false;
                }

            }
            if (_bsl == _bslr)
            {
                return _bslr != 0;
            }
            return false;
        }

        protected override void OnOpen()
        {
            Console.WriteLine("OnOpen TachoClient id " + this.ID);
            RemoteServer.Host.iOnRemouteServerConnect(this.ID, Sessions);
            base.OnOpen();
        }


        protected override void OnError(ErrorEventArgs e)
        {
            Console.WriteLine("OnError TachoClient id " + this.ID);
            base.OnError(e);
        }

        private void SendData(byte[] Data)
        {
            Sessions.SendTo(Data, this.ID);
        }
        private void SendData(FenveNor.Tacho.Container.TransferConainter Data)
        {
            SendData(Data.GetBytes());
        }
        private void SendData(TransferConainter Data)
        {
            SendData(Data.GetBytes());
        }
        protected override void OnMessage(MessageEventArgs e)
        {
            if (e.IsBinary)
            {
                if (HandleBinaryReader(e.RawData))
                {
                    TransferConainter t = new TransferConainter((FenveNor.Tacho.CommandCode)_baseCommand, _br);
                    byte[] rest = _rd;
                    BRCleanUp(); 

                    byte[] f = RemoteServer.Host.processInterComCommand(t, ID, false);
                    if (f != null && f.Length > 0) { SendData(f); }
                    if (rest != null && rest.Length > 0)
                    {
                        do
                        {
                            if (HandleBinaryReader(rest))
                            {
                                t = new TransferConainter((FenveNor.Tacho.CommandCode)_baseCommand, _br);
                                rest = _rd;
                                BRCleanUp();
                                f = RemoteServer.Host.processInterComCommand(t, ID, false);
                                if (f != null && f.Length > 0) { SendData(f); }
                            }
                            else
                            {
                                break;
                            }
                        } while (rest != null && rest.Length > 0);
                    }

                }
            }
            else if (e.IsText)
            {
                try
                {
                    string strData = e.Data;
                    if (strData.StartsWith("["))
                    {
                        var t = PusherHelper.Deserialize<List<Event>>(strData);
                        RemoteServer.Host.processInterComCommand(t, ID, false);
                    }
                    else
                    {
                        var t = PusherHelper.Deserialize<Event>(strData);
                        var l = new List<Event>();
                        l.Add(t);
                        RemoteServer.Host.processInterComCommand(l, ID, false);
                    }
                }
                catch (Exception ex)
                {
                    Internal.LogErrorMessage("OnMessage TachoClient id " + this.ID + " JSONContainer faild " + System.BitConverter.ToString(e.RawData), ex);
                }
            }
            else
            {
                Internal.LogDebugMessage("OnMessage TachoClient id " + this.ID + " Ping? " + e.IsPing.ToString() + " TXT(" + e.IsText.ToString() + "): " + e.Data + " RAW(" + e.IsBinary.ToString() + "): " + System.BitConverter.ToString(e.RawData), false);
            }
        }
    }
}
