/*
 * Reads and writes a command acknowledgment as a state code byte, a command code byte and, only
 * for states other than Ok and Unknown, a trailing S-string message. The constructor parses it
 * from a shared buffer at Pointer, and GetSendData emits the same layout.
 */
using System;
using System.Runtime.CompilerServices;

namespace FenveNor.Tacho.Commands
{
    public struct CommandAcknowledgment
    {
        public AcknowledgmentCode State;
        public CommandCode Command;
        public String Message;

        public CommandAcknowledgment(byte[] Data, ref int Pointer)
        {
            // These defaults stay when fewer than two bytes remain, for example Data.Length 5 with
            // Pointer 4, and Pointer is then not moved.
            State = AcknowledgmentCode.Unknown;
            Command = CommandCode.None;
            Message = "";
            if (Data.Length >= Pointer + 2)
            {
                State = (AcknowledgmentCode)Data[Pointer];
                Pointer++;
                Command = (CommandCode)Data[Pointer];
                Pointer++;
                // Ok and Unknown carry no message, so this condition must match the one in
                // GetSendData or the bytes that follow in the buffer would be misread.
                if (State != AcknowledgmentCode.Ok && State != AcknowledgmentCode.Unknown)
                {
                    Message = DataConverter.BytesToSString(Data, ref Pointer);
                }
            }
        }
        public string ToHumanReadableString()
        {
            return "[CommandAcknowledgment] State: " + State + ", Command: " + Command + ", Message: [" + Message + "]";
        }
        public byte[] GetSendData()
        {
            byte[] Ret = new byte[] { (byte)State, (byte)Command };
            if (State != AcknowledgmentCode.Ok && State != AcknowledgmentCode.Unknown)
            {
                Ret = DataConverter.AppendArrays(Ret, DataConverter.SStringToBytes(Message));
            }
            return Ret;
        }
    }
}
