using System;

namespace FenveNor.Tacho.Commands
{
    /// <summary>
    /// Command Type
    /// </summary>
    public enum CompanyCardCommandType
    {
        None = 0x00,

        /// <summary>
        /// Request ATR from Company card reader
        /// </summary>
        GetATR = 0x01,

        /// <summary>
        /// User specific command.
        /// </summary>
        UserCommand = 0x02,

        /// <summary>
        /// Command for NaviKit server that authentication was Ok.
        /// </summary>
        TachoAuthOk = 0x03,

        /// <summary>
        /// Command for NaviKit server that authentication failed.
        /// </summary>
        TachoAuthError = 0x04,

        /// <summary>
        /// Reset (disconnect & connect) CompanyCard.
        /// </summary>
        ResetComanyCard = 0x05
    }

    /// <summary>
    /// Company Card Commandt
    /// </summary>
    public struct CompanyCardCommand
    {
        /// <summary>
        /// Type of data.
        /// </summary>
        public CompanyCardCommandType Type;

        /// <summary>
        /// AT Command.
        /// </summary>
        public byte[] Data;

        /// <summary>
        /// Car ID
        /// </summary>
        public uint Cid;
        
        /// <summary>
        /// Vehicle Name
        /// </summary>
        public string CarName;

        /// <summary>
        /// CompanyCardCommand from packed data.
        /// </summary>
        /// <param name="Data"></param>
        /// <param name="Pointer"></param>
        public CompanyCardCommand(byte[] Data, ref int Pointer)
        {
            // Defaults give Type None, Cid 0, no car name and an empty payload when the buffer is
            // too short.
            Type = CompanyCardCommandType.None;
            Cid = 0;
            this.Data = new byte[0];
            CarName = "";
            // Five bytes are the minimum: one type byte plus a four-byte Cid.
            if ((Data.Length) >= Pointer + 5)
            {
                Type = (CompanyCardCommandType)Data[Pointer++];

                Cid = DataConverter.BytesToUInt(Data, ref Pointer);
                // CarName is on the wire only when Cid is non-zero; GetSendData uses the same
                // rule, so a Cid of 0 means no name field.
                if (Cid > 0)
                {
                    CarName = DataConverter.BytesToMString(Data, ref Pointer);
                }
                // Everything left after the header is taken as the command payload, so this struct
                // must be the last item in its buffer.
                this.Data = new byte[Data.Length - Pointer];
                Array.Copy(Data, Pointer, this.Data, 0, Data.Length - Pointer);
            }
        }

        /// <summary>
        /// Create Byte array from Content Data.
        /// </summary>
        /// <returns></returns>
        public byte[] GetSendData()
        {
            // A null payload is replaced so that appending still works and an empty payload is
            // sent.
            if (Data == null)
            {
                Data = new byte[0];
            }

            byte[] tRet = new[] { (byte)Type };

            // Car Id
            tRet = DataConverter.AppendArrays(tRet, DataConverter.UIntToBytes(Cid));

            // The car name is left out for Cid 0, matching the parse rule in the constructor.
            if (Cid > 0)
            {
                // Car Name
                tRet = DataConverter.AppendArrays(tRet, DataConverter.MStringToBytes(CarName));
            }

            //Content Data.
            return DataConverter.AppendArrays(tRet, Data);
        }

        /// <summary>
        /// HUman Readable dsiplay for debug
        /// </summary>
        /// <returns></returns>
        public string ToHumanReadableString()
        {
            return
                "[CompanyCardCommand] Type: [" + Type + "]" +
                    (Cid > 0 ? ", Cid: " + Cid + ", CarName: " + CarName : "") +
                    ((Data != null) && (Data.Length > 0) ? ", Data: " + BitConverter.ToString(Data) : "");
        }
    }
}
