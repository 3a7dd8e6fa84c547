namespace mivevio.reader.api.Apdu
{
    using System;

    /// <summary>
    /// The first length bytes of a receive buffer: the data, then SW1 SW2.
    /// </summary>
    public class ResponseApdu
    {
        private readonly byte[] _buffer;
        private readonly int _length;

        public ResponseApdu(byte[] buffer, int length)
        {
            _buffer = buffer;
            _length = length;
        }

        public bool IsValid { get { return _buffer != null && _length >= 2 && _length <= _buffer.Length; } }
        public bool HasData { get { return IsValid && _length > 2; } }
        public byte SW1 { get { return IsValid ? _buffer[_length - 2] : (byte)0; } }
        public byte SW2 { get { return IsValid ? _buffer[_length - 1] : (byte)0; } }
        public int StatusWord { get { return (SW1 << 8) | SW2; } }

        public byte[] GetData()
        {
            if (!HasData) return new byte[0];
            var result = new byte[_length - 2];
            Array.Copy(_buffer, result, result.Length);
            return result;
        }

        public byte[] FullApdu
        {
            get
            {
                if (!IsValid) return new byte[0];
                var result = new byte[_length];
                Array.Copy(_buffer, result, _length);
                return result;
            }
        }
    }
}
