namespace mivevio.reader.api.Apdu.Commands
{
    /// <summary>
    /// READ BINARY of the selected file at an offset, asking for up to 256 bytes (Le 00).
    /// </summary>
    public class ReadBinaryCommand : CommandApdu
    {
        public ReadBinaryCommand(int offset) : base(0x00, 0xB0, 0x00, 0x00, 256)
        {
            P1P2 = offset;
        }

        public int P1P2
        {
            get { return (P1 << 8) | P2; }
            set { P1 = (byte)((value >> 8) & 0x7F); P2 = (byte)(value & 0xFF); }
        }
    }
}
