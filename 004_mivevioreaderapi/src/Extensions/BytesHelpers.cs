/*
 * Extension methods that convert between hex text and byte arrays. FromHexString parses text into
 * bytes. All ToHexString overloads end in the four-argument version, which writes each byte as two
 * uppercase hex digits joined by a separator.
 */
using System;
using System.Text;

namespace mivevio.reader.api.Extensions
{
    public static class BytesHelpers
    {
        /// <summary>
        /// Public and mutable: changing it alters the output of every overload called without a
        /// separator.
        /// </summary>
        public static char DefaultSeparator = ' ';

        /// <summary>
        /// Spaces and dashes are removed first, so "01-AB CD" and "01ABCD" parse alike. With an odd
        /// length the first digit alone forms the first byte: "ABC" gives 0A BC. Any other non-hex
        /// character makes byte.Parse throw FormatException, and an empty string gives an empty
        /// array.
        /// </summary>
        public static byte[] FromHexString(this string hexa)
        {
            hexa = hexa.Replace(" ", "");
            hexa = hexa.Replace("-", "");
            byte[] data;
            if (hexa.Length % 2 == 0)
            {
                data = new byte[hexa.Length / 2];
                for (int i = 0; i < hexa.Length / 2; i++)
                {
                    data[i] = byte.Parse(hexa.Substring(2 * i, 2), System.Globalization.NumberStyles.HexNumber);
                }
            }
            else
            {
                data = new byte[hexa.Length / 2 + 1];
                data[0] = byte.Parse(hexa.Substring(0, 1), System.Globalization.NumberStyles.HexNumber);
                for (int i = 1; i < hexa.Length / 2 + 1; i++)
                {
                    data[i] = byte.Parse(hexa.Substring(2 * i - 1, 2), System.Globalization.NumberStyles.HexNumber);
                }
            }
            return data;
        }

        public static string ToHexString(this byte[] buffer)
        {
            if (buffer != null)
            {
                return ToHexString(buffer, buffer.Length, DefaultSeparator);
            }
            else return "";
        }
        public static string ToHexString(this byte[] buffer, char separator)
        {
            if (buffer != null)
            {
                return ToHexString(buffer, buffer.Length, separator);
            }
            else return "";
        }
        public static string ToHexString(this byte[] buffer, int size)
        {
            if (buffer != null)
            {
                return ToHexString(buffer, size, DefaultSeparator);
            }
            else return "";
        }
        /// <summary>
        /// size is clamped to the buffer length, and a size of 0 or less yields "". The first byte
        /// has no separator and each later one is prefixed by it, so {0x01, 0xAB} with ' ' gives
        /// "01 AB", while '\0' gives "01AB". Unlike the other overloads, this one does not check
        /// buffer for null.
        /// </summary>
        public static string ToHexString(this byte[] buffer, int size, char separator)
        {
            var bob = new StringBuilder();
            if (size > buffer.Length)
            {
                size = buffer.Length;
            }
            if (size > 0)
            {
                bob.AppendFormat("{0:X2}", buffer[0]);
            }
            if (separator == '\0')
            {
                for (int n = 1; n < size; n++)
                {
                    bob.AppendFormat("{0:X2}", buffer[n]);
                }
            }
            else
            {
                for (int n = 1; n < size; n++)
                {
                    bob.AppendFormat("{1}{0:X2}", buffer[n], separator);
                }
            }
            return bob.ToString();
        }
    }
}
