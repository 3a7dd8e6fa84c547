// Part of the PC/SC stand-in (see Smartcard.cs): the ISO 7816 helpers the reader service uses.
using System;
using System.Linq;

namespace syrotor.smartcard.api.Smartcard.Iso7816
{
    public enum IsoCase { Case2Short = 1 }
    public enum InstructionCode : byte { GetData = 0xCA }

    public class IsoReader : IDisposable
    {
        private ICardReader _reader;

        public IsoReader(ISCardContext context, string readerName, SCardShareMode mode, SCardProtocol protocol, bool releaseContextOnDispose)
        {
            _reader = context.ConnectReader(readerName, mode, protocol);
        }

        public void Disconnect(SCardReaderDisposition disposition)
        {
            if (_reader != null) _reader.Disconnect(disposition);
            _reader = null;
        }

        public void Dispose() { Disconnect(SCardReaderDisposition.Leave); }
    }

    /// <summary>
    /// Case 2 short: CLA INS P1 P2 Le.
    /// </summary>
    public class CommandApdu
    {
        public CommandApdu(IsoCase isoCase, SCardProtocol protocol) { }
        public byte CLA { get; set; }
        public InstructionCode Instruction { get; set; }
        public byte P1 { get; set; }
        public byte P2 { get; set; }
        public int Le { get; set; }
        public byte[] ToArray() { return new byte[] { CLA, (byte)Instruction, P1, P2, (byte)Le }; }
    }

    public class ResponseApdu
    {
        private readonly byte[] _apdu;

        public ResponseApdu(byte[] buffer, int length, IsoCase isoCase, SCardProtocol protocol)
        {
            _apdu = buffer.Take(length).ToArray();
        }

        public bool HasData { get { return _apdu.Length > 2; } }
        public byte[] GetData() { return _apdu.Take(Math.Max(0, _apdu.Length - 2)).ToArray(); }
        public byte[] FullApdu { get { return _apdu; } }
        public byte SW1 { get { return _apdu.Length >= 2 ? _apdu[_apdu.Length - 2] : (byte)0; } }
        public byte SW2 { get { return _apdu.Length >= 2 ? _apdu[_apdu.Length - 1] : (byte)0; } }
    }
}
