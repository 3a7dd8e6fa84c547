/*
 * Wraps one message exchanged with a unit: a command code, a length and a payload. It can be built
 * empty, from a payload, from a single byte, or by parsing a received buffer, and GetBytes writes
 * the command, length and payload back out. Every constructor leaves Data non-null.
 */
using FenveNor.Tacho.Units;
using System;
using System.Collections.Generic;

namespace FenveNor.Tacho.Units
{
    public class UnitTransferConainter
    {
        public UnitCommandCode Command;
        public Int16 DataLength;
        public Byte[] Data;
        
        public UnitTransferConainter()
        {
            Command = UnitCommandCode.None;
            DataLength = 0;
            Data = new byte[0];
        }
        public UnitTransferConainter(UnitCommandCode Command, Byte[] Data)
        {
            this.Command = Command;
            DataLength = 0;
            if (Data != null)
            {
                this.Data = Data;
                DataLength = (Int16)Data.Length;
                
            }
            else this.Data = new byte[0];
        }
        public UnitTransferConainter(UnitCommandCode Command,int SDATA)
        {
            this.Command = Command;
            DataLength = 0;
            // The int is cast to byte, which keeps only the low 8 bits, so 262 becomes 6.
            Data  = DataConverter.setbytes_1((byte)SDATA);
            DataLength = (Int16)Data.Length;
        }

        /// <summary>
        /// Reads the command from byte 0 and the length from offset 1, then copies the payload
        /// starting at offset 5. For example, an 8-byte buffer declaring length 3 passes the check
        /// (8 - 5 = 3) and takes bytes 5 to 7, while a declared length of 4 throws
        /// ArgumentException. An empty buffer throws IndexOutOfRangeException at byte 0.
        /// </summary>
        public UnitTransferConainter(byte[] RecivedData)
        {
            Command = (Units.UnitCommandCode)RecivedData[0];
            DataLength = FenveNor.DataConverter.getbytes_short(RecivedData, 1);
            if (DataLength < 0 || (DataLength > 0 && RecivedData.Length - 5 < DataLength))
                throw new ArgumentException("Declared data length does not match the received data.", "RecivedData");
            Data = new byte[DataLength];
            if (DataLength > 0)
            {
                Array.Copy(RecivedData, 5, Data, 0, DataLength);
            }

        }
        /// <summary>
        /// Writes the command byte, then the length taken from Data.Length through setbytes_2, then
        /// the payload when it has bytes.
        /// </summary>
        public byte[] GetBytes()
        {
            List<byte> result = new List<byte>();
            result.AddRange(DataConverter.setbytes_1((byte)Command));
            result.AddRange(DataConverter.setbytes_2((short)Data.Length, true));
            if (Data.Length > 0) result.AddRange(Data);
            return result.ToArray();
        }
        public string ToHumanReadableString()
        {
            string result = "[UnitTransferConainter] Command: [" + Command + "]";
            // The payload is shown as hex without dashes; for example, bytes 0A FF print as 0AFF.
            if (Data != null) result += ", Data(" + Data.Length + "): [" + BitConverter.ToString(Data,0).Replace("-","") + "]";

            return result;
        }
    }
}
