// Stand-in for the outside PC/SC wrapper (namespaces syrotor.smartcard.api.*, also named
// nav.smartcard.api.* by the reader service). It replaces reader hardware: the readers are the
// subfolders of the folder named by the environment variable PCSC_STANDIN_DIR, and a card sits in
// a reader while its folder holds a tachograph card image (.DDD); see StandInReaders.
using System;
using System.Collections.Generic;
using syrotor.smartcard.api.Smartcard.Exceptions;

namespace syrotor.smartcard.api.Smartcard
{
    public enum SCardScope { System = 2 }
    public enum SCardShareMode { Shared = 2, Direct = 3 }
    [Flags] public enum SCardProtocol { Unset = 0, T0 = 1, T1 = 2, Any = T0 | T1 }
    public enum SCardReaderDisposition { Leave = 0, Unpower = 2 }
    public enum SCardAttribute { VendorName = 0x10100, VendorIFDType = 0x10101, VendorIFDVersion = 0x10102, VendorIFDSerialNo = 0x10103, DeviceUnit = 0x7FFF0001 }
    [Flags] public enum SCRState { Unknown = 0x4, Empty = 0x10, Present = 0x20, AtrMatch = 0x40, InUse = 0x100, Mute = 0x200 }
    public enum SCardError { InsufficientBuffer = 1, NoService, UnknownReader, NoSmartcard, RemovedCard, UnsupportedFeature }

    public interface IContextFactory { ISCardContext Establish(SCardScope scope); }

    public interface ISCardContext : IDisposable { ICardReader ConnectReader(string readerName, SCardShareMode mode, SCardProtocol preferredProtocol); }

    public interface ICardReader
    {
        SCardProtocol Protocol { get; }
        void Disconnect(SCardReaderDisposition disposition);
        byte[] GetAttrib(SCardAttribute attribute);
        int Transmit(byte[] sendBuffer, byte[] receiveBuffer);
        int Transmit(IntPtr sendPci, byte[] sendBuffer, int sendBufferLength, SCardPCI receivePci, byte[] receiveBuffer, int receiveBufferLength);
        IDisposable Transaction(SCardReaderDisposition disposition);
    }

    public class ContextFactory : IContextFactory
    {
        public static IContextFactory Instance { get; } = new ContextFactory();

        public ISCardContext Establish(SCardScope scope)
        {
            if (StandInReaders.Folder == null)
                throw new PCSCException(SCardError.NoService);
            return new StandInContext();
        }
    }

    internal class StandInContext : ISCardContext
    {
        /// <summary>
        /// Direct mode opens a reader with or without a card (for its attributes only); the other
        /// modes need a card and answer with T1 unless only T0 is asked for.
        /// </summary>
        public ICardReader ConnectReader(string readerName, SCardShareMode mode, SCardProtocol preferredProtocol)
        {
            if (!StandInReaders.Exists(readerName))
                throw new PCSCException(SCardError.UnknownReader);
            StandInCard card = null;
            if (mode != SCardShareMode.Direct)
            {
                card = StandInReaders.GetCard(readerName);
                if (card == null)
                    throw new PCSCException(SCardError.NoSmartcard);
            }
            var protocol = mode == SCardShareMode.Direct ? SCardProtocol.Unset : (preferredProtocol == SCardProtocol.T0 ? SCardProtocol.T0 : SCardProtocol.T1);
            return new StandInCardReader(readerName, card, protocol);
        }

        /// <summary>
        /// A stand-in context holds no handle, so there is nothing to release.
        /// </summary>
        public void Dispose() { }
    }

    internal class StandInCardReader : ICardReader
    {
        private readonly string _reader;
        private StandInCard _card;

        public StandInCardReader(string reader, StandInCard card, SCardProtocol protocol)
        {
            _reader = reader;
            _card = card;
            Protocol = protocol;
            if (_card != null) _card.Reset();
        }

        public SCardProtocol Protocol { get; private set; }

        public void Disconnect(SCardReaderDisposition disposition)
        {
            _card = null;
        }

        public byte[] GetAttrib(SCardAttribute attribute)
        {
            var attributes = StandInReaders.GetAttributes(_reader);
            switch (attribute)
            {
                case SCardAttribute.VendorName: return System.Text.Encoding.ASCII.GetBytes(attributes["vendor"]);
                case SCardAttribute.VendorIFDType: return System.Text.Encoding.ASCII.GetBytes(attributes["type"]);
                case SCardAttribute.VendorIFDSerialNo: return System.Text.Encoding.ASCII.GetBytes(attributes["serial"]);
                case SCardAttribute.VendorIFDVersion: return StandInCard.FromHex(attributes["version"]);
                case SCardAttribute.DeviceUnit: return new byte[] { 0, 0, 0, 0 };
            }
            throw new PCSCException(SCardError.UnsupportedFeature);
        }

        public int Transmit(byte[] sendBuffer, byte[] receiveBuffer)
        {
            return Transmit(IntPtr.Zero, sendBuffer, sendBuffer.Length, null, receiveBuffer, receiveBuffer.Length);
        }

        public int Transmit(IntPtr sendPci, byte[] sendBuffer, int sendBufferLength, SCardPCI receivePci, byte[] receiveBuffer, int receiveBufferLength)
        {
            // The card answers only while it is still in the reader.
            if (_card == null || StandInReaders.GetCard(_reader) != _card)
                throw new PCSCException(SCardError.RemovedCard);
            var command = new byte[sendBufferLength];
            Array.Copy(sendBuffer, command, sendBufferLength);
            var answer = _card.Process(command);
            if (answer.Length > receiveBufferLength)
                throw new PCSCException(SCardError.InsufficientBuffer);
            Array.Copy(answer, receiveBuffer, answer.Length);
            return answer.Length;
        }

        public IDisposable Transaction(SCardReaderDisposition disposition)
        {
            return new EndOfTransaction();
        }

        private class EndOfTransaction : IDisposable { public void Dispose() { } }
    }

    public class SCardPCI
    {
        public static IntPtr GetPci(SCardProtocol protocol) { return IntPtr.Zero; }
    }
}

namespace syrotor.smartcard.api.Smartcard.Utils
{
    public static class SCardHelper
    {
        public static string StringifyError(SCardError error) { return error.ToString(); }
    }
}

namespace syrotor.smartcard.api.Smartcard.Exceptions
{
    public class PCSCException : Exception
    {
        public PCSCException(SCardError error) : base("PC/SC: " + error) { SCardError = error; }
        public SCardError SCardError { get; private set; }
    }
}
