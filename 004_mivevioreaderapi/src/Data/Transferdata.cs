/*
 * Builds and parses a length-prefixed frame made of two zero bytes, a four-byte payload length and
 * then the payload. BuildFrame writes such a frame in one step. An instance reads exactly one
 * frame incrementally: AppendData may be called with chunks of any size, and the private fields
 * keep the parse position between calls. When the frame is complete, AppendData returns true,
 * GetRawData yields the payload, and any bytes that followed the frame are left in overhang_data.
 * A completed instance is never reset, so further bytes cannot start a second frame.
 */
namespace mivevio.reader.api.Data
{
    using System;
    using System.IO;
    using System.Linq;

    public class Transferdata
    {
        public Transferdata()
        { }

        public static byte[] BuildFrame(byte[] Payload)
        {
            // On a little-endian machine BitConverter yields the low byte first, so reversing
            // gives big-endian order. A 300-byte payload gives 00 00 01 2C, and a null or empty
            // payload encodes length 0.
            var len = BitConverter.GetBytes(Payload != null && Payload.Length > 0 ? Payload.Length : 0).Reverse().ToArray();

            if (Payload != null && Payload.Length > 0)
            {
                // For a 2-byte payload xx yy the result is 00 00 00 00 00 02 xx yy.
                return AppendArrays(new byte[] { 0x0, 0x0, len[0], len[1], len[2], len[3] }, Payload);
            }
            else
            {
                // A null or empty payload yields only the 6-byte header, with length zero.
                return new byte[] { 0x0, 0x0, len[0], len[1], len[2], len[3] };
            }
        }
        private static byte[] AppendArrays(byte[] a, byte[] b)
        {
            byte[] c = new byte[a.Length + b.Length];
            Buffer.BlockCopy(a, 0, c, 0, a.Length);
            Buffer.BlockCopy(b, 0, c, a.Length, b.Length);
            return c;
        }

        private byte[] _data;
        private byte[] _length;
        private bool _lengthisset;
        private bool _headerisset;
        /// <summary>
        /// Position within the current stage (header, length or payload). It is reset to 0 each
        /// time a stage completes, so all three stages share it.
        /// </summary>
        private int _runcounter;
        private bool _dataisset;
        private byte[] _headerbytes;
        private MemoryStream _datamem;

        /// <summary>
        /// Bytes that arrived after the completed frame in the same AppendData call. It is only
        /// assigned when a frame completes.
        /// </summary>
        public byte[] overhang_data;

        /// <summary>
        /// Consumes one byte and advances the stage machine, returning true only on the byte that
        /// completes a frame. When a header pair is rejected it sets drop_noheaderbytes and leaves
        /// the reset to AppendData.
        /// </summary>
        private bool _AppendData(byte data, ref bool drop_noheaderbytes)
        {
            if (!_headerisset)
            {
                if (_headerbytes == null)
                {
                    _headerbytes = new byte[2];
                }
                _headerbytes[_runcounter] = data;
                _runcounter++;
                if (_runcounter == 2)
                {
                    // A pair is rejected only when both bytes are non-zero, so 00 05 or 05 00 is
                    // accepted as the header. Pairs do not overlap: FF FF 00 00 rejects FF FF,
                    // then accepts 00 00.
                    if (_headerbytes[0] != 0 && _headerbytes[1] != 0)
                    {
                        drop_noheaderbytes = true;
                        return false;
                    }
                    _runcounter = 0;
                    _headerisset = true;
                }
            }
            else if (!_lengthisset)
            {
                if (_length == null)
                {
                    _length = new byte[4];
                }
                _length[_runcounter] = data;
                _runcounter++;
                if (_runcounter == 4)
                {
                    // Reversal makes the four bytes read as big-endian on a little-endian machine,
                    // matching BuildFrame: 00 00 01 2C gives 300.
                    DataLength = BitConverter.ToInt32(_length.Reverse().ToArray(), 0);
                    _runcounter = 0;
                    _lengthisset = true;

                    // A zero length completes the frame here with _data left null, which
                    // GetRawData reports as an empty array. A negative length matches no later
                    // branch, so every further byte is ignored and no frame completes.
                    if (DataLength == 0)
                    {
                        _dataisset = true;
                        return true;
                    }
                }
            }
            else if (!_dataisset && DataLength > 0)
            {
                if (_datamem == null)
                {
                    _datamem = new MemoryStream();
                }
                _datamem.WriteByte(data);
                _runcounter++;
                // Completes when the payload byte count reaches DataLength. For example,
                // DataLength 3 completes on the third byte after the length.
                if (_runcounter == DataLength)
                {
                    _data = _datamem.ToArray();
                    _datamem.Close();
                    _datamem = null;
                    _runcounter = 0;
                    _dataisset = true;
                    return true;
                }
            }
            return false;
        }
        /// <summary>
        /// Feeds each byte to _AppendData until a frame completes, then collects the remaining
        /// bytes instead of parsing them. Returns true only if this call completed the frame; false
        /// means more bytes are needed.
        /// </summary>
        public bool AppendData(byte[] data)
        {
            bool done = false;
            MemoryStream restdata_mem = new MemoryStream();
            bool drop_noheaderbytes = false;

            foreach (byte db in data)
            {
                if (done)
                {
                    restdata_mem.WriteByte(db);
                }
                else
                {
                    if (_AppendData(db, ref drop_noheaderbytes))
                    {
                        done = true;
                    }
                    else
                    {
                        // Discard the rejected header pair so the next byte starts a fresh pair.
                        if (drop_noheaderbytes)
                        {
                            _headerbytes = null;
                            _runcounter = 0;
                            drop_noheaderbytes = false;
                        }
                    }
                }
            }
            // overhang_data is replaced only when the frame completes; otherwise it keeps its
            // previous value.
            if (done)
            {
                overhang_data = restdata_mem.ToArray();
                restdata_mem.Close();
            }
            return done;
        }

        public int DataLength { get; set; }

        /// <summary>
        /// Returns a copy of the payload, or an empty array when nothing is stored yet or the frame
        /// had zero length.
        /// </summary>
        public byte[] GetRawData()
        {
            if (_data == null || _data.Length == 0)
            {
                return new byte[0];
            }
            return _data.ToArray();
        }
    }
}
