using FenveNor;
using FenveNor.Tacho;
using FenveNor.Tacho.Commands;
using FenveNor.Tacho.Container;
using System;
using System.Collections.Generic;

namespace PelnoNex.Service.InterCom
{
    internal class IBaseClientConnection
    {
        internal delegate void NotifyDelegate(String Title, String Body);

        internal event NotifyDelegate OnNotifyEvent;

        internal void Notify(String Title, String Body)
        {
            if (OnNotifyEvent != null)
                OnNotifyEvent(Title, Body);
        }
 

        internal String ConnectionIndex { get;set;}

        public Boolean IsConnected { get;set;}

        internal virtual Boolean ReadyToSend 
        {
            get
            {
                return false;
            }
        
        }

        internal virtual void TimedCall()
        {
            
        }

        public virtual void Open()
        {
            
        }

        internal void Update(String Host, Int32 Port, String PipeName = null, String serverName = ".")
        {
            if (InitValue_Host != Host || InitValue_Port != Port || InitValue_PipeName != PipeName || InitValue_ServerName != serverName)
            {

                Stop();
                Start(ConnectionIndex, Host, Port, PipeName, serverName);
            }
        
        }

        internal String InitValue_Host { get; set; }
        internal Int32 InitValue_Port { get; set; }
        internal String InitValue_PipeName { get; set; }
        internal String InitValue_ServerName { get; set; }


        internal String AuthToken { get; set; }
        internal virtual void Start(String connectionIndex, String Host, Int32 Port = 0, String PipeName = null, String serverName = ".")
        {
            InitValue_Host = Host;
            InitValue_Port = Port;
            InitValue_PipeName = PipeName;
            InitValue_ServerName = serverName;
        }

        internal virtual void Stop()
        {
            
        }

        internal virtual void SendData(TransferConainter transferConainter)
        {
            
        }

        internal virtual Boolean SendEvent(Event @event)
        {
            return false;
        }

        internal virtual Boolean SendEvent(List<Event> @event)
        {
            return false;
        }

        internal virtual Boolean SendData(FenveNor.Tacho.Container.TransferConainter p)
        {
            return false;
        }

        internal virtual Boolean SendData(byte[] p)
        {
            return false;
        }

        internal byte[] _rd = null;
        internal byte[] _br = null;
        internal UInt32 _bslr = 0;
        internal UInt32 _bsl = 0;
        internal int _baseCommand = 0;

        internal void AppendBinary(byte[] b, Int32 Offset, Int32 bytesReaded)
        {
            Buffer.BlockCopy(b, Offset, _br, (int)_bslr, bytesReaded);
        }

        internal void BRCleanUp()
        {
            _bslr = 0;
            _bsl = 0;
            _br = null;
            _baseCommand = 0;
            _rd = null;
        }

        internal Boolean HandleBinaryReader(byte[] DATA)
        {
            if (_bsl == 0 && DATA.Length >= 5) // if _bsl still not calculated, so build and build reader
            {

                _baseCommand = DATA[0];
                _bsl = DataConverter.getbytes_Uint(DATA, 1);
                _br = new byte[_bsl];
                if (DATA.Length - 5 > 0)
                {
                    try
                    {
                        
                        if((_bslr + (DATA.Length - 5)) > _bsl)
                        {
                            byte[] d = new byte[_bsl - _bslr];
                            Array.Copy(DATA, 5, d, 0, d.Length);
                            _rd = new byte[DATA.Length - 5 - d.Length];
                            Array.Copy(DATA, d.Length + 5, _rd, 0, _rd.Length);
                            AppendBinary(d, 0, d.Length);
                            _bslr += (UInt32)d.Length;

                        }
                        else
                        {
                            AppendBinary(DATA, 5, DATA.Length - 5);
                            _bslr += (UInt32)(DATA.Length - 5);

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
                        byte[] d = new byte[_bsl - _bslr];
                        Array.Copy(DATA, 0, d, 0, d.Length);
                        _rd = new byte[DATA.Length - d.Length];
                        Array.Copy(DATA, d.Length, _rd, 0, _rd.Length);
                        AppendBinary(d, 0, d.Length);
                        _bslr += (UInt32)d.Length;

                    }
                    else
                    {
                        AppendBinary(DATA, 0, DATA.Length);
                        _bslr += (UInt32)DATA.Length;
                        _rd = null;
                    }
                }
                catch (Exception)
                {
                    BRCleanUp();
                    return false;
                }
            }


            if (_bsl == _bslr ) // if total bytes readed == bsl , it's ready.
            {
                if (_baseCommand > 0)
                    return true;
                else
                    return false;
            }
            return false;
        }
    }
}
