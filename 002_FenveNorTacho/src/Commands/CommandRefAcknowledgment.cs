/*
 * Handles an acknowledgment that carries a reference string: state byte, command byte, Ref as an
 * S-string, then a message only when the state is neither Ok nor Unknown. The constructor advances
 * the shared Pointer in that order, and GetSendData writes the same order.
 */
using System;
using System.Runtime.CompilerServices;

namespace FenveNor.Tacho.Commands
{
    public struct CommandRefAcknowledgment
    {
        public AcknowledgmentCode State;
        public CommandCode Command;
        public String Message;
        public String Ref;

        public CommandRefAcknowledgment(byte[] Data, ref int Pointer)
        {
            State = AcknowledgmentCode.Unknown;
            Command = CommandCode.None;
            Message = "";
            Ref = "";
            // At least six bytes must remain before anything is read. Otherwise State is Unknown,
            // Command is None, both strings are empty and Pointer is untouched.
            if (Data.Length >= Pointer + 6)
            {
                State = (AcknowledgmentCode)Data[Pointer];
                Pointer++;
                Command = (CommandCode)Data[Pointer];
                Pointer++;
                // Ref is present after the two code bytes whatever the state, unlike Message, so
                // it is read before the state check.
                Ref = DataConverter.BytesToSString(Data, ref Pointer);
                if (State != AcknowledgmentCode.Ok && State != AcknowledgmentCode.Unknown)
                {
                    Message = DataConverter.BytesToSString(Data, ref Pointer);
                }
            }
        }
        public string ToHumanReadableString()
        {
            return "[CommandRefAcknowledgment] State: " + State + ", Command: " + Command + ", Ref: " + Ref + (State != AcknowledgmentCode.Ok && State != AcknowledgmentCode.Unknown ? ", Message: [" + Message + "]" : "");
        }
        public byte[] GetSendData()
        {
            byte[] Ret = DataConverter.AppendArrays(new byte[] { (byte)State, (byte)Command }, DataConverter.SStringToBytes(Ref));
            if (State != AcknowledgmentCode.Ok && State != AcknowledgmentCode.Unknown)
            {
                Ret = DataConverter.AppendArrays(Ret, DataConverter.SStringToBytes(Message));
            }
            return Ret;
        }
    }
}
