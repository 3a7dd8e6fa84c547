using FenveNor;
using FenveNor.Tacho;
using System;
using System.Collections.Generic;
using System.Linq;

namespace PelnoNex.Service.InterCom
{
    public class TransferConainter
    {
        public CommandCode Command;
        public InterComCommandCode InterComCommand;
        public byte[] Data;

        public TransferConainter()
        {
            Command = CommandCode.None;
            InterComCommand = InterComCommandCode.None;
            Data = new byte[0];
        }
        public TransferConainter(CommandCode Command, InterComCommandCode InterComCommand, byte[] Data)
        {
            this.Command = Command;
            this.InterComCommand = InterComCommand;

            if (Data != null)
                this.Data = Data;
            else
                this.Data = new byte[0];
        }
        public TransferConainter(InterComCommandCode InterComCommand, byte[] Data)
        {
            Command = CommandCode.InterComClient;
            this.InterComCommand = InterComCommand;
            if (Data != null)
                this.Data = Data;
            else
                this.Data = new byte[0];
        }
        public TransferConainter(byte[] RecivedData)
        {
            Command = (CommandCode)RecivedData[0];
            uint size = DataConverter.getbytes_Uint(RecivedData, 1);
            // An InterCom frame's length counts its sub-code byte too.
            Data = new byte[Command == CommandCode.InterComClient && size > 0 ? size - 1 : size];
            if (size > 0)
            { 
                if (Command == CommandCode.InterComClient)
                {
                    InterComCommand = (InterComCommandCode)RecivedData[5];
                    if (size > 1)
                        Array.Copy(RecivedData, 6, Data, 0, size - 1);
                }
                else
                    Array.Copy(RecivedData, 5, Data, 0, size);
            }
        }

        public TransferConainter(byte[] RecivedData, ref int Pointer)
        {
            Command = CommandCode.None;
            InterComCommand = InterComCommandCode.None;
            Data = new byte[0];
            if (RecivedData.Length >= Pointer + 1)
            {
                Command = (CommandCode)RecivedData[Pointer];
                Pointer += 1;
                uint size = DataConverter.BytesToUInt(RecivedData, ref Pointer);
                Data = new byte[Command == CommandCode.InterComClient && size > 0 ? size - 1 : size];
                if (size > 0)
                {
                    if (Command == CommandCode.InterComClient)
                    {
                        InterComCommand = (InterComCommandCode)RecivedData[Pointer];
                        Pointer += 1;
                        if (size > 1)
                        {
                            Array.Copy(RecivedData, Pointer, Data, 0, size - 1);
                            Pointer += ((int)size - 1);
                        }
                    }
                    else
                    { 
                        Array.Copy(RecivedData, Pointer, Data, 0, size);
                        Pointer += (int)size;
                    }
                }
            }
        }

        public TransferConainter(CommandCode Command, byte[] RecivedData)
        {
            this.Command = Command;
            Data = new byte[0];
            if (this.Command == CommandCode.InterComClient)
            {
                InterComCommand = (InterComCommandCode)RecivedData[0];
                if(RecivedData.Length > 1)
                { 
                    Data = new byte[(RecivedData.Length - 1)];
                    Array.Copy(RecivedData, 1, Data, 0, RecivedData.Length - 1);
                }
            }
            else
                Data = RecivedData;
        }
        public byte[] GetBytes()
        {
            List<byte> l = new List<byte>();
            l.AddRange(DataConverter.setbytes_1((byte)Command));
            if(Command == CommandCode.InterComClient)
            {
                l.AddRange(DataConverter.UIntToBytes((uint)Data.Length+1));
                l.AddRange(DataConverter.setbytes_1((byte)InterComCommand));
            }
            else
                l.AddRange(DataConverter.UIntToBytes((uint)Data.Length));

            if (Data.Length > 0)
                l.AddRange(Data);
            return l.ToArray();
        }

        public string ToMinHumanReadableString(bool OutData = false)
        {
            string ret = "Command: [" + Command.ToString() + "]";
            if(Command == CommandCode.InterComClient)
            { 
                ret += ", InterComCommand: [" + InterComCommand.ToString() + "]";
            }
            if (Data != null)
            {
                if (OutData)
                    ret += ", Data(" + Data.Length + "): [" + BitConverter.ToString(Data).Replace("-", "") + "]";
            }
            return ret;
        }
        public string ToHumanReadableString(bool OutData = false)
        {
            return "[InterComTransferConainter] " + ToMinHumanReadableString(OutData);
        }
    }
}
