/*
 * Frames a command as one command byte, a UInt32 payload length and the payload bytes. Outgoing
 * frames are built from a command plus data and turned into bytes by GetBytes. Incoming frames are
 * parsed either from a whole buffer starting at offset 0 or from a position inside a larger
 * buffer, with the ref Pointer moved past the frame so that frames can be read in sequence. Both
 * parsers reject a length that claims more payload than the buffer holds.
 */
using System;
using System.Collections.Generic;
using System.Linq;

namespace FenveNor.Tacho.Container
{
    public class TransferConainter
    {
        public CommandCode Command;
        public UInt32 DataLength;
        public byte[] Data;
        public TransferConainter()
        {
            this.Command = CommandCode.None;
            this.DataLength = 0;
            this.Data = new byte[0];
        }
        /// <summary>
        /// A null payload is replaced by an empty array, so Data is not null after this constructor
        /// and DataLength stays 0.
        /// </summary>
        public TransferConainter(CommandCode Command, byte[] Data)
        {
            this.Command = Command;
            this.DataLength = 0;
            if (Data != null)
            {
                this.Data = Data;
                this.DataLength = (UInt32)Data.Length;
            }
            else
            {
                this.Data = new byte[0];
            }
        }
        /// <summary>
        /// SDATA is cast to a single byte, so in the default unchecked context only its low eight
        /// bits survive; for example, 300 becomes 44.
        /// </summary>
        public TransferConainter(CommandCode Command, int SDATA)
        {
            this.Command = Command;
            this.DataLength = 0;
            this.Data = DataConverter.setbytes_1((byte)SDATA);
            this.DataLength = (UInt32)this.Data.Length;
        }
        /// <summary>
        /// Fixed layout: byte 0 is the command, bytes 1 to 4 hold the length, and the payload
        /// starts at offset 5.
        /// </summary>
        public TransferConainter(byte[] RecivedData)
        {
            this.Command = (CommandCode)RecivedData[0];
            this.DataLength = DataConverter.getbytes_Uint(RecivedData, 1);
            // Comparing as long avoids unsigned wraparound. With a 10-byte buffer a length of 5
            // passes and copies bytes 5 to 9, while 6 throws.
            if ((long)this.DataLength > (long)RecivedData.Length - 5L)
            {
                throw new ArgumentException("Data length exceeds received data.", "RecivedData");
            }
            this.Data = new byte[this.DataLength];
            if (this.DataLength > 0)
            {
                Array.Copy(RecivedData, 5, this.Data, 0, this.DataLength);
            }
        }
        public TransferConainter(byte[] RecivedData, ref int Pointer)
        {
            this.Command = CommandCode.None;
            this.Data = new byte[0];
            this.DataLength = 0;
            // With no byte left at Pointer, the frame stays empty with command None and Pointer is
            // not moved.
            if (RecivedData.Length >= Pointer + 1)
            {
                this.Command = (CommandCode)RecivedData[Pointer];
                Pointer++;
                this.DataLength = DataConverter.BytesToUInt(RecivedData, ref Pointer);
                if ((long)this.DataLength > (long)RecivedData.Length - (long)Pointer)
                {
                    throw new ArgumentException("Data length exceeds received data.", "RecivedData");
                }
                this.Data = new byte[this.DataLength];
                if (this.DataLength > 0)
                {
                    Array.Copy(RecivedData, (int)Pointer, this.Data, 0, this.DataLength);
                    // Moves Pointer past the payload so the caller can parse the next frame from
                    // the same buffer.
                    Pointer += (int)this.DataLength;
                }
            }
        }
        /// <summary>
        /// Erstellt einen Datenstrom mit Informationen anhand der Class (In diesem Format müssen die Daten an das Gerät gesendet werden
        /// </summary>
        /// <returns>Byte-Stream</returns>
        public byte[] GetBytes()
        {
            System.Collections.Generic.List<byte> Transfer = new System.Collections.Generic.List<byte>();
            Transfer.AddRange(FenveNor.DataConverter.setbytes_1((byte)this.Command));
            // The length written comes from Data.Length, not from the DataLength field.
            Transfer.AddRange(FenveNor.DataConverter.UIntToBytes((UInt32)this.Data.Length));
            if (this.Data.Length > 0)
            {
                Transfer.AddRange(this.Data);
            }
            return Transfer.ToArray();
        }
        #region Debug
        public String ToMinHumanReadableString(Boolean OutData = false)
        {
            String Ret = "Command: [" + this.Command + "]";
            if (this.Data != null)
            {
                if (OutData)
                {
                    // BitConverter gives dash-separated hex such as "0A-FF", which is shortened
                    // here to "0AFF".
                    Ret += ", Data(" + this.Data.Length + "): [" + BitConverter.ToString(this.Data, 0).Replace("-", "") + "]";
                }
            }
            return Ret;
        }
        public String ToHumanReadableString(Boolean OutData = false)
        {
            return "[TransferConainter] " + this.ToMinHumanReadableString(OutData);
        }
        #endregion
    }

}
