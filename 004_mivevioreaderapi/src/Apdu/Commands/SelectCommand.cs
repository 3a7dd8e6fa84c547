namespace mivevio.reader.api.Apdu.Commands
{
    using System.Linq;
    using System.Text;

    /// <summary>
    /// SELECT by DF name. The tachograph applications are named FF followed by their name in
    /// ASCII ("TACHO", "SMRDT"), so the name is written with that FF in front.
    /// </summary>
    public class SelectCommand : CommandApdu
    {
        public enum SelectionMode : byte { SelectByDfName = 0x04 }
        public enum FileOccurrence : byte { First = 0x00 }
        public enum FileControlInformation : byte { NoResponseData = 0x0C }

        public SelectCommand(SelectionMode mode, FileOccurrence occurrence, FileControlInformation fci, string dfName)
            : base(0x00, 0xA4, (byte)mode, (byte)((byte)occurrence | (byte)fci))
        {
            Data = new byte[] { 0xFF }.Concat(Encoding.ASCII.GetBytes(dfName)).ToArray();
        }
    }
}
