/*
 * Wraps a single S-string message; it is read at Pointer when at least two bytes remain and
 * written back in the same encoding.
 */
using System;
using System.Runtime.CompilerServices;

namespace FenveNor.Tacho.Commands
{
    public struct ExMessage
    {
        public String Message;

        public ExMessage(byte[] Data, ref int Pointer)
        {
            Message = "";
            // With fewer bytes left the message stays empty and Pointer is not advanced.
            if (Data.Length >= Pointer + 2)
            {
                Message = DataConverter.BytesToSString(Data, ref Pointer);
            }
        }
        public string ToHumanReadableString()
        {
            return "[ExMessage] Message: [" + Message + "]";
        }
        public byte[] GetSendData()
        {
            return DataConverter.SStringToBytes(Message);
        }
    }
}
