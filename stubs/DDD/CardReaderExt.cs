// Stand-in for the outside tachograph file library nav.DDD: helpers for reading cards through a
// reader - the expected sizes of EF_Application_Identification, and the capture of a card's
// EF_Identification from the APDUs relayed to it.
using System.Collections.Generic;
using System.Linq;

namespace nav.DDD
{
    public static class CardReaderExt
    {
        /// <summary>
        /// Watches SELECT and READ BINARY exchanges: after EF_Identification (0520) is selected,
        /// the bytes read from it are collected until the identification of the card type is whole.
        /// A response is the data the card returned, without its status word.
        /// </summary>
        public class G1CardIdent
        {
            private readonly List<byte> _buffer = new List<byte>();
            public byte[] IdentData { get; private set; }

            public void Reset()
            {
                _buffer.Clear();
                IdentData = null;
            }

            public bool InsepectCardDataForG1Ident(byte[] request, byte[] response, short cardType, ref bool beginCardSpy)
            {
                if (request == null || request.Length < 4) return false;
                if (request[1] == 0xA4)
                {
                    beginCardSpy = request.Length >= 7 && request[request.Length - 2] == 0x05 && request[request.Length - 1] == 0x20;
                    _buffer.Clear();
                    return false;
                }
                if (!beginCardSpy || request[1] != 0xB0 || response == null) return false;
                int offset = ((request[2] & 0x7F) << 8) | request[3];
                while (_buffer.Count < offset + response.Length) _buffer.Add(0);
                for (int i = 0; i < response.Length; i++) _buffer[offset + i] = response[i];
                if (_buffer.Count < IdentificationSize(cardType)) return false;
                IdentData = _buffer.Take(IdentificationSize(cardType)).ToArray();
                beginCardSpy = false;
                return true;
            }

            /// <summary>
            /// CardIdentification (65 bytes) and the holder: 78 driver, 146 workshop or control,
            /// 74 company.
            /// </summary>
            private static int IdentificationSize(short cardType)
            {
                switch (cardType)
                {
                    case 1: return 143;
                    case 2: case 3: return 211;
                    default: return 139;
                }
            }
        }

        public static class SizeHelper
        {
            public class MinMax
            {
                public int Min { get; internal set; }
                public int Max { get; internal set; }
            }

            public class CardMinMaxSize
            {
                public MinMax Application_Identification { get; internal set; }
            }

            /// <summary>
            /// Zero for an unknown card type or generation.
            /// </summary>
            public static CardMinMaxSize GetMinMaxSizes(int cardType, int generation)
            {
                int size = 0;
                if (generation == 1) size = cardType == 1 ? 10 : cardType == 2 ? 11 : cardType == 3 || cardType == 4 ? 5 : 0;
                if (generation == 2) size = cardType == 1 ? 17 : cardType == 2 ? 18 : cardType == 3 || cardType == 4 ? 5 : 0;
                return new CardMinMaxSize { Application_Identification = new MinMax { Min = size, Max = size } };
            }
        }
    }

    public static class HexBytes
    {
        public static int convertIntoUnsigned1ByteInt(byte b) { return b; }
    }
}
