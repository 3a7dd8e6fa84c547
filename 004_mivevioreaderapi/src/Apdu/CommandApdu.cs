namespace mivevio.reader.api.Apdu
{
    using System.Collections.Generic;
    using mivevio.reader.api.Model;

    /// <summary>
    /// A short command APDU (ISO 7816-4): CLA INS P1 P2, then Lc and the data when there is data,
    /// then Le when a length is expected (256 is written as 00).
    /// </summary>
    public class CommandApdu
    {
        public byte CLA { get; set; }
        public byte INS { get; set; }
        public byte P1 { get; set; }
        public byte P2 { get; set; }
        public byte[] Data { get; set; }
        public int Le { get; set; }
        public bool UseLe { get; set; }

        public CommandApdu(byte cla, byte ins, byte p1, byte p2)
        {
            CLA = cla;
            INS = ins;
            P1 = p1;
            P2 = p2;
        }

        public CommandApdu(byte cla, byte ins, byte p1, byte p2, int le) : this(cla, ins, p1, p2)
        {
            Le = le;
            UseLe = true;
        }

        public CommandApdu(byte cla, byte ins, byte p1, byte p2, int lc, byte[] data) : this(cla, ins, p1, p2)
        {
            if (lc > 0 && data != null)
            {
                Data = new byte[lc];
                System.Array.Copy(data, Data, lc);
            }
        }

        /// <summary>
        /// Takes the fields whose UseX flag is set; with UseP1P2, P1 and P2 are the high and low byte
        /// of P1P2. Under T=0 a command that sends data carries no Le: the card announces its answer
        /// with 61xx instead.
        /// </summary>
        public CommandApdu(SmartCardApduCommand cmd, bool useT0)
        {
            CLA = cmd.CLA;
            INS = cmd.INS;
            P1 = cmd.P1;
            P2 = cmd.P2;
            if (cmd.UseP1P2)
            {
                P1 = (byte)(cmd.P1P2 >> 8);
                P2 = (byte)cmd.P1P2;
            }
            if (cmd.UseData && cmd.Data != null && cmd.Data.Length > 0)
                Data = cmd.Data;
            Le = cmd.Le;
            UseLe = cmd.UseLe && !(useT0 && Data != null);
        }

        public virtual byte[] BinaryCommand
        {
            get
            {
                var result = new List<byte> { CLA, INS, P1, P2 };
                if (Data != null && Data.Length > 0)
                {
                    result.Add((byte)Data.Length);
                    result.AddRange(Data);
                }
                if (UseLe)
                    result.Add((byte)(Le & 0xFF));
                return result.ToArray();
            }
        }
    }
}
