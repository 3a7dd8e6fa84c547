/*
 * Uses the same scheme as the plain acknowledgment but adds a UInt32 Id between the command byte
 * and the optional message. Parsing and GetSendData use the same field order: state byte, command
 * byte, Id, then the message only for states other than Ok and Unknown.
 */
using System;
using System.Runtime.CompilerServices;

namespace FenveNor.Tacho.Commands
{
    public struct CommandIdAcknowledgment
    {
        public AcknowledgmentCode State;
        public CommandCode Command;
        public UInt32 Id;
        public String Message;

        public CommandIdAcknowledgment(byte[] Data, ref int Pointer)
        {
            State = AcknowledgmentCode.Unknown;
            Command = CommandCode.None;
            Message = "";
            Id = 0;
            // Six bytes are required up front, the two code bytes plus four for the Id. With
            // fewer, all fields keep their defaults and Pointer is unchanged.
            if (Data.Length >= Pointer + 6)
            {
                State = (AcknowledgmentCode)Data[Pointer];
                Pointer++;
                Command = (CommandCode)Data[Pointer];
                Pointer++;
                Id = DataConverter.BytesToUInt(Data, ref Pointer);
                if (State != AcknowledgmentCode.Ok && State != AcknowledgmentCode.Unknown)
                {
                    Message = DataConverter.BytesToSString(Data, ref Pointer);
                }
            }
        }
        public string ToHumanReadableString()
        {
            // The message is shown only for states that carry one on the wire.
            return "[CommandAcknowledgment] State: " + State + ", Command: " + Command + ", Id: " + Id + (State != AcknowledgmentCode.Ok && State != AcknowledgmentCode.Unknown ? ", Message: [" + Message + "]" : "");
        }
        public byte[] GetSendData()
        {
            byte[] Ret = DataConverter.AppendArrays(new byte[] { (byte)State, (byte)Command }, DataConverter.UIntToBytes(Id));
            if (State != AcknowledgmentCode.Ok && State != AcknowledgmentCode.Unknown)
            {
                Ret = DataConverter.AppendArrays(Ret, DataConverter.SStringToBytes(Message));
            }
            return Ret;
        }
    }
}
