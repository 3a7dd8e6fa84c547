// Stand-in for the outside tachograph file library nav.DDD: the root keys and the signature checks
// of the first generation (Annex 1B Appendix 11: RSA 1024 with ISO/IEC 9796-2 certificates and
// PKCS #1 v1.5 SHA-1 signatures). The European root key of the first generation is read from
// EC_PK.bin (key identifier 8 bytes, modulus 128, exponent 8) in the folder given. The
// elliptic-curve checks of the second generation are not made here: ECG2PublicKeyAvailable stays
// false, so those signatures are skipped as they are without a key.
using System;
using System.IO;
using System.Linq;
using System.Numerics;
using System.Security.Cryptography;

namespace nav.DDD.Security
{
    public static class ECPublicKeyHelper
    {
        internal static RsaKey RootKey { get; private set; }

        public static bool ECPublicKeyAvailable { get { return RootKey != null; } }
        public static bool ECG2PublicKeyAvailable { get { return false; } }

        public static void InitECPublicKey(string folder, bool reload)
        {
            if (!reload && RootKey != null) return;
            RootKey = null;
            var gen1 = Path.Combine(folder ?? "", "EC_PK.bin");
            if (File.Exists(gen1))
            {
                var key = File.ReadAllBytes(gen1);
                if (key.Length == 144)
                    RootKey = new RsaKey(key.Take(8).ToArray(), key.Skip(8).Take(128).ToArray(), key.Skip(136).ToArray());
            }
        }
    }

    internal class RsaKey
    {
        internal RsaKey(byte[] kid, byte[] modulus, byte[] exponent)
        {
            Kid = kid;
            N = ToInteger(modulus);
            E = ToInteger(exponent);
        }
        internal byte[] Kid { get; private set; }
        internal BigInteger N { get; private set; }
        internal BigInteger E { get; private set; }

        private static BigInteger ToInteger(byte[] bigEndian)
        {
            return new BigInteger(bigEndian.Reverse().Concat(new byte[] { 0 }).ToArray());
        }

        /// <summary>
        /// The 128 bytes of value^e mod n, big-endian.
        /// </summary>
        internal byte[] Open(byte[] value)
        {
            var bytes = BigInteger.ModPow(ToInteger(value), E, N).ToByteArray().Reverse().SkipWhile(b => b == 0).ToArray();
            return new byte[Math.Max(0, 128 - bytes.Length)].Concat(bytes).ToArray();
        }
    }

    internal static class SignatureCheck
    {
        private static readonly byte[] Sha1DigestInfo = { 0x30, 0x21, 0x30, 0x09, 0x06, 0x05, 0x2B, 0x0E, 0x03, 0x02, 0x1A, 0x05, 0x00, 0x04, 0x14 };

        /// <summary>
        /// The key a 194-byte certificate holds, if the authority's key recovers it with the right
        /// hash and it names that authority; else null.
        /// </summary>
        internal static RsaKey Certificate(byte[] certificate, RsaKey authority)
        {
            if (certificate == null || certificate.Length != 194 || authority == null) return null;
            var recovered = authority.Open(certificate.Take(128).ToArray());
            if (recovered[0] != 0x6A || recovered[127] != 0xBC) return null;
            var content = recovered.Skip(1).Take(106).Concat(certificate.Skip(128).Take(58)).ToArray();
            using (var sha1 = SHA1.Create())
            {
                if (!sha1.ComputeHash(content).SequenceEqual(recovered.Skip(107).Take(20))) return null;
            }
            // CPI, CAR, CHA, EOV, CHR, then the key.
            if (!content.Skip(1).Take(8).SequenceEqual(authority.Kid) || !certificate.Skip(186).SequenceEqual(authority.Kid)) return null;
            return new RsaKey(content.Skip(20).Take(8).ToArray(), content.Skip(28).Take(128).ToArray(), content.Skip(156).Take(8).ToArray());
        }

        internal static bool Signature(byte[] data, byte[] signature, RsaKey key)
        {
            if (signature == null || signature.Length != 128 || key == null) return false;
            var opened = key.Open(signature);
            int pad = 128 - 2 - 1 - Sha1DigestInfo.Length - 20;
            using (var sha1 = SHA1.Create())
            {
                var expected = new byte[] { 0x00, 0x01 }.Concat(Enumerable.Repeat((byte)0xFF, pad)).Concat(new byte[] { 0x00 }).Concat(Sha1DigestInfo).Concat(sha1.ComputeHash(data));
                return opened.SequenceEqual(expected);
            }
        }
    }
}
