// Part of the PC/SC stand-in (see Smartcard.cs): a tachograph card that answers from its card
// image. The image is a card download file: blocks of file id (2 bytes), type (1 byte: 0 data and
// 1 signature of the first generation, under DF "TACHO"; 2 and 3 the same of the second, under
// DF "SMRDT"), length (2 bytes) and content. EF_ICC (0002) and EF_IC (0005) lie in the MF.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text;

namespace syrotor.smartcard.api.Smartcard
{
    internal class StandInCard
    {
        private const string MF = "";
        private readonly Dictionary<string, byte[]> _files = new Dictionary<string, byte[]>();
        private readonly Dictionary<string, byte[]> _signatures = new Dictionary<string, byte[]>();
        private readonly Dictionary<string, int> _offsets = new Dictionary<string, int>();
        private readonly byte[] _image;
        private string _df = MF;
        private string _ef;
        private string _hashed;

        internal string ImagePath { get; private set; }

        internal StandInCard(string imagePath, byte[] image)
        {
            ImagePath = imagePath;
            _image = image;
            int p = 0;
            while (p + 5 <= image.Length)
            {
                int fid = (image[p] << 8) | image[p + 1];
                byte type = image[p + 2];
                int length = (image[p + 3] << 8) | image[p + 4];
                p += 5;
                if (p + length > image.Length || type > 3)
                    throw new ArgumentException("not a card image: " + imagePath);
                var content = new byte[length];
                Array.Copy(image, p, content, 0, length);
                string df = (fid == 0x0002 || fid == 0x0005) ? MF : (type < 2 ? "TACHO" : "SMRDT");
                if (type % 2 == 0) { _files[Key(df, fid)] = content; _offsets[Key(df, fid)] = p; }
                else _signatures[Key(df, fid)] = content;
                p += length;
            }
        }

        private static string Key(string df, int fid) { return df + "/" + fid.ToString("X4"); }

        /// <summary>
        /// A tachograph-card-like answer to reset: 3B, T0 with 8 historical bytes, TD1 and TD2
        /// offering T=1, the bytes "STANDIN " and the check byte.
        /// </summary>
        internal byte[] Atr
        {
            get
            {
                var atr = new List<byte> { 0x3B, 0x88, 0x80, 0x01 };
                atr.AddRange(Encoding.ASCII.GetBytes("STANDIN "));
                byte tck = 0;
                foreach (var b in atr.Skip(1)) tck ^= b;
                atr.Add(tck);
                return atr.ToArray();
            }
        }

        /// <summary>
        /// The card's identifier for GET DATA: the extended serial number in EF_ICC, else the first
        /// bytes of the image's first file.
        /// </summary>
        private byte[] Uid
        {
            get
            {
                byte[] icc;
                if (_files.TryGetValue(Key(MF, 0x0002), out icc) && icc.Length >= 9)
                    return icc.Skip(1).Take(8).ToArray();
                return _files.Values.Select(v => v.Take(8).ToArray()).FirstOrDefault() ?? new byte[4];
            }
        }

        internal void Reset()
        {
            _df = MF;
            _ef = null;
            _hashed = null;
        }

        internal byte[] Process(byte[] apdu)
        {
            if (apdu.Length < 4) return Status(0x6700);
            byte cla = apdu[0], ins = apdu[1], p1 = apdu[2], p2 = apdu[3];
            byte[] data = apdu.Length > 5 ? apdu.Skip(5).Take(apdu[4]).ToArray() : new byte[0];
            int le = apdu.Length == 5 ? (apdu[4] == 0 ? 256 : apdu[4]) : 256;

            if (cla == 0xFF && ins == 0xCA) return Status(0x9000, Uid);
            if (cla != 0x00 && cla != 0x80) return Status(0x6E00);
            switch (ins)
            {
                case 0xA4: return Select(p1, data);
                case 0xB0:
                    {
                        if (_ef == null) return Status(0x6986);
                        var file = _files[_ef];
                        int offset = ((p1 & 0x7F) << 8) | p2;
                        if (offset > file.Length) return Status(0x6B00);
                        return Status(0x9000, file.Skip(offset).Take(le).ToArray());
                    }
                case 0xD6:
                    {
                        if (_ef == null) return Status(0x6986);
                        var file = _files[_ef];
                        int offset = ((p1 & 0x7F) << 8) | p2;
                        if (offset + data.Length > file.Length) return Status(0x6B00);
                        // Written through to the card image, as a card keeps what is written to it.
                        Array.Copy(data, 0, file, offset, data.Length);
                        Array.Copy(data, 0, _image, _offsets[_ef] + offset, data.Length);
                        File.WriteAllBytes(ImagePath, _image);
                        return Status(0x9000);
                    }
                case 0x2A:
                    if (cla == 0x80 && p1 == 0x90 && p2 == 0x00)
                    {
                        // PERFORM HASH OF FILE: the selected file is the one signed next.
                        if (_ef == null) return Status(0x6985);
                        _hashed = _ef;
                        return Status(0x9000);
                    }
                    if (p1 == 0x9E && p2 == 0x9A)
                    {
                        // COMPUTE DIGITAL SIGNATURE: the signature the image stores for that file.
                        byte[] signature;
                        if (_hashed == null || !_signatures.TryGetValue(_hashed, out signature)) return Status(0x6985);
                        return Status(0x9000, signature);
                    }
                    return Status(0x6A86);
            }
            return Status(0x6D00);
        }

        private byte[] Select(byte p1, byte[] data)
        {
            if (p1 == 0x04)
            {
                // The applications are named FF followed by "TACHO" or "SMRDT".
                string name = data.Length > 1 && data[0] == 0xFF ? Encoding.ASCII.GetString(data, 1, data.Length - 1) : "";
                if ((name == "TACHO" || name == "SMRDT") && _files.Keys.Any(k => k.StartsWith(name + "/")))
                {
                    _df = name;
                    _ef = null;
                    return Status(0x9000);
                }
                return Status(0x6A82);
            }
            if ((p1 == 0x02 || p1 == 0x00 || p1 == 0x08) && data.Length >= 2)
            {
                int fid = (data[data.Length - 2] << 8) | data[data.Length - 1];
                string df = _df;
                if (p1 == 0x08)
                    df = data.Length == 2 ? MF : ((data[0] << 8 | data[1]) == 0x0500 ? "TACHO" : "SMRDT");
                foreach (var key in new[] { Key(df, fid), Key(MF, fid) })
                {
                    if (_files.ContainsKey(key))
                    {
                        _ef = key;
                        return Status(0x9000);
                    }
                }
                return Status(0x6A82);
            }
            return Status(0x6A86);
        }

        private static byte[] Status(int sw, byte[] data = null)
        {
            var result = new List<byte>(data ?? new byte[0]);
            result.Add((byte)(sw >> 8));
            result.Add((byte)sw);
            return result.ToArray();
        }

        internal static byte[] FromHex(string hex)
        {
            hex = hex.Replace(" ", "");
            var result = new byte[hex.Length / 2];
            for (int i = 0; i < result.Length; i++)
                result[i] = Convert.ToByte(hex.Substring(2 * i, 2), 16);
            return result;
        }
    }
}
