/*
 * Converts values to and from a compact byte format. Writers (named …ToBytes) return byte arrays
 * and readers (named BytesTo…) decode them. Multi-byte numbers are reversed relative to
 * BitConverter's native order, both when written through the setbytes helpers and when read
 * through readbytesandcount, so writers and readers agree. On a little-endian host this makes the
 * stored form big-endian. Readers that take a ref START cursor read at that position and advance
 * it by the bytes they consume, so a record written by a sequence of writers is decoded by calling
 * the matching readers in the same order; overloads without START begin at index 0. Text goes
 * through the shared TextEncoding field, and some doubles are stored as integers scaled by 1000 or
 * 100000, which readers divide back and round to five decimals.
 */
using System;
using System.Collections.Generic;
using System.Text;

namespace FenveNor
{
    /// <summary>
    /// Every member except DateTime2ToBytes is static, and the only field is the read-only
    /// TextEncoding, so calls share no mutable state.
    /// </summary>
    public class DataConverter
    {
        /// <summary>
        /// The text encoding of the records: Windows-1252, one byte a character on every platform,
        /// so the character counts written before the strings match their bytes.
        /// </summary>
        private static readonly Encoding TextEncoding = Encoding.GetEncoding(1252);



        //#################################################################################
        // HEX TO BYTES
        //#################################################################################

        public static byte[] StringToByteArrayFastest(string hex)
        {
            // Each output byte needs two hex digits, so an input such as "ABC" throws before any
            // byte is built.
            if (hex.Length % 2 == 1)
                throw new Exception("The binary key cannot have an odd number of digits");

            // Halving the digit count gives the byte count, so "1AFF" yields a two-byte array.
            byte[] arr = new byte[hex.Length >> 1];

            for (int i = 0; i < hex.Length >> 1; ++i)
            {
                // Character i<<1 gives the high nibble and the next character gives the low
                // nibble, so "1A" becomes (1 << 4) + 10 = 26.
                arr[i] = (byte)((GetHexVal(hex[i << 1]) << 4) + (GetHexVal(hex[(i << 1) + 1])));
            }

            return arr;
        }

        /// <summary>
        /// Character codes 48 to 57 ('0' to '9') lose 48 and give 0 to 9, while codes from 58 up
        /// lose 55, so 'A' (65) gives 10 and 'F' (70) gives 15. Nothing is validated, so any other
        /// character yields a value outside 0 to 15.
        /// </summary>
        public static int GetHexVal(char hex)
        {
            int val = (int)hex;
            //For uppercase A-F letters:
            return val - (val < 58 ? 48 : 55);
        }



        //#################################################################################
        // DATA TYPE CONVERTER BYTES
        //#################################################################################
        public static bool[] BytesToBool30(byte[] IN)
        {
            int START = 0;
            return BytesToBool30(IN, ref START);
        }
        /// <summary>
        /// Consumes four bytes as one Int32 and turns its low 30 bits into flags, reversing the
        /// layout that Bool30ToBytes writes.
        /// </summary>
        public static bool[] BytesToBool30(byte[] IN, ref int START)
        {
            bool[] ret = new bool[30];
            // Padding to 30 binary digits puts bit 29 at index 0 and bit 0 at index 29. For
            // example, the value 5 becomes 27 zeros followed by "101", so only ret[27] and ret[29]
            // are true.
            string BIN = decToBinLen(getbytes_int(IN, START), 30);
            START = START + 4;
            for (int i = 0; i < ret.Length; i++)
            {
                ret[i] = CheckIoStrB(BIN[i]);
            }

            return ret;
        }

        /// <summary>
        /// The first flag becomes the most significant binary digit, which matches the reader's
        /// index order. Thirty flags give a value below 2^30, so it fits the Int32 that setbytes_4
        /// writes. For example, true followed by 29 false flags gives 536870912, written as the
        /// bytes 20 00 00 00 in hex.
        /// </summary>
        public static byte[] Bool30ToBytes(bool[] p)
        {
            List<byte> ret = new List<byte>();
            StringBuilder sb = new StringBuilder();

            foreach (bool b in p)
            {
                if (b)
                    sb.Append("1");
                else
                    sb.Append("0");

            }
            return setbytes_4(binToDec(sb.ToString()),true);
        }
        //#############################################################################
        // Bin convert stuff
        public static string decToBin(int number)
        {
            string temp = "";

            int rem = number % 2;
            number /= 2;

            while (number != 0)
            {
                temp = rem.ToString() + temp;
                rem = number % 2;
                number = number / 2;
            }

            if (number == 0)
                temp = rem.ToString() + temp;

            return temp;
        }

        /// <summary>
        /// Left-pads with zeros up to len characters. A string that is already longer is returned
        /// unchanged rather than cut.
        /// </summary>
        public static string decToBinLen(int number, int len)
        {
            String s = decToBin(number);
            while (s.Length < len)
                s = "0" + s;
            return s;
        }

        /// <summary>
        /// Walks from the last character, weighting each digit by 2 raised to its position, so
        /// "110" gives 0*1 + 1*2 + 1*4 = 6. Each character goes through int.Parse, so a non-digit
        /// throws FormatException.
        /// </summary>
        public static int binToDec(String binNumber)
        {

            int dec = 0;
            int exp = 0;
            int binDigit = 0;

            for (int i = binNumber.Length - 1; i >= 0; i--)
            {
                binDigit = int.Parse(binNumber[i].ToString());
                dec += binDigit * (int)Math.Pow(2, exp++);
            }
            return dec;
        }
        //#############################################################################
        private static bool CheckIoStrB(char p)
        {
            if (p == '1')
                return true;
            return false;
        } 

        //32 bit translatation
        public static byte[] IntB3ToBytes(Int32 i1)
        {
            byte[] RET = setbytes_4(i1,true);
            List<byte> LIST = new List<byte>();
            LIST.Add(RET[1]);
            LIST.Add(RET[2]);
            LIST.Add(RET[3]);
            return LIST.ToArray();
        }

        public static Int32 BytesToIntB3(byte[] IN)
        {
            int START = 0;
            return BytesToIntB3(IN, ref START);
        }

        /// <summary>
        /// Reads four bytes as a signed Int32 and reinterprets them as unsigned, so FF FF FF FF
        /// means 4294967295 seconds. Those seconds are added to the UTC epoch built below, and the
        /// result has Kind Utc.
        /// </summary>
        public static DateTime ByteUnixTime2000ToDateTime(byte[] IN, ref int START)
        {
            uint ut2 = (uint)getbytes_int(IN, START);
            START = START + 4;

            var converted = new System.DateTime(2000, 1, 1, 0, 0, 0, System.DateTimeKind.Utc);
            converted = converted.AddSeconds(ut2);

            return converted;
        }
        
      
        /// <summary>
        /// TotalSeconds is truncated by the uint cast, so sub-second parts are lost. DateTime
        /// subtraction compares ticks without converting Kind, so dt1 must already be in UTC to
        /// match the UTC epoch. The result is four bytes that ByteUnixTime2000ToDateTime reads
        /// back.
        /// </summary>
        public static byte[] DateTime2000ByteToUnixTime(DateTime dt1)
        {
            List<byte> bl = new List<byte>();

            uint unixTimestamp = (uint)(dt1.Subtract(new DateTime(2000, 1, 1, 0, 0, 0, System.DateTimeKind.Utc))).TotalSeconds;
            bl.AddRange(UIntToBytes((uint)unixTimestamp));
            return bl.ToArray();
        }


        /// <summary>
        /// Reads three big-endian bytes as an unsigned value from 0 to 16777215 and advances the
        /// cursor by exactly three.
        /// </summary>
        public static Int32 BytesToIntB3(byte[] IN, ref int START)
        {

            Int32 ret = 0;
            

            ret = get3bytes_int(IN, START);
            START = START + 3;
            return ret;
        }

        //16bit => is this only for Integer2bytes?
        public static byte[] IntB2ToBytes(Int32 i1, Int32 i2)
        {
            List<byte> RET = new List<byte>();
            RET.Add((byte)i1);
            RET.Add((byte)i2);
            return RET.ToArray();
        }

        public static Int32[] BytesToIntB2(byte[] IN)
        {
            int START = 0;
            return BytesToIntB2(IN, ref START);
        }

        /// <summary>
        /// Each of the two bytes is read as an unsigned value from 0 to 255, and the cursor
        /// advances by two.
        /// </summary>
        public static Int32[] BytesToIntB2(byte[] IN, ref int START)
        {

            Int32[] ret = new Int32[2];

            ret[0] = (Int32)IN[START];
            START = START + 1;
            ret[1] = (Int32)IN[START];
            START = START + 1;
            return ret;
        }


        //16bit translatation
        public static byte[] IntS2ToBytes(Int32 i1, Int32 i2)
        {
            List<byte> RET = new List<byte>();
            RET.AddRange(setbytes_2((Int16)i1,true));
            RET.AddRange(setbytes_2((Int16)i2,true));
            return RET.ToArray();
        }

        public static UInt32[] BytesToUIntX(byte[] IN)
        {
            int START = 0;
            return BytesToUIntX(IN, ref START);
        }

        /// <summary>
        /// Layout: a one-byte count n, then n four-byte values, for 1 + 4n bytes in all. A count of
        /// 0 yields an empty array after consuming a single byte.
        /// </summary>
        public static UInt32[] BytesToUIntX(byte[] IN, ref int START)
        {

            UInt32[] ret = new UInt32[IN[START]];
            START = START + 1;
            for (int i = 0; i < ret.Length; i++)
            {
                ret[i] = getbytes_Uint(IN, START);
                START = START + 4;
            }
            return ret;
        }


        public static UInt16[] BytesToUShortX(byte[] IN)
        {
            int START = 0;
            return BytesToUShortX(IN, ref START);
        }

        /// <summary>
        /// Same layout as BytesToUIntX, but each value is two bytes, for 1 + 2n bytes in all.
        /// </summary>
        public static UInt16[] BytesToUShortX(byte[] IN, ref int START)
        {

            UInt16[] ret = new UInt16[IN[START]];
            START = START + 1;
            for (int i = 0; i < ret.Length; i++)
            {
                ret[i] = getbytes_Ushort(IN, START);
                START = START + 2;
            }
            return ret;
        }


        public static UInt64[] BytesToULongX(byte[] IN)
        {
            int START = 0;
            return BytesToULongX(IN, ref START);
        }

        /// <summary>
        /// Same layout as BytesToUIntX, but each value is eight bytes, for 1 + 8n bytes in all.
        /// </summary>
        public static UInt64[] BytesToULongX(byte[] IN, ref int START)
        {

            UInt64[] ret = new UInt64[IN[START]];
            START = START + 1;
            for (int i = 0; i < ret.Length; i++)
            {
                ret[i] = getbytes_Ulong(IN, START);
                START = START + 8;
            }
            return ret;
        }

        public static Int32[] BytesToIntS2(byte[] IN)
        {
            int START = 0;
            return BytesToIntS2(IN, ref START);
        }

        /// <summary>
        /// Two signed big-endian shorts are widened to Int32, so FF FE reads as -2.
        /// </summary>
        public static Int32[] BytesToIntS2(byte[] IN, ref int START)
        {

            Int32[] ret = new Int32[2];
            ret[0] = getbytes_short(IN, START);
            START = START + 2;
            ret[1] = getbytes_short(IN, START);
            START = START + 2;
            return ret;
        }

        


        //2xshort3 e5 5432
        public static byte[] Double2ToBytesShortD_0(double i1, double i2)
        {
            List<byte> RET = new List<byte>();
            double d1 = i1;
            double d2 = i2;
            Int16 iret = 0;
            Int16 iret2 = 0;

            // ToString uses the current culture, so both '.' and ',' are mapped to one separator
            // before splitting. Taking part [0] keeps the digits in front of the decimal
            // separator.
            shortTryParse(d1.ToString().Replace('.', ',').Split(',')[0], out  iret);
            shortTryParse(d2.ToString().Replace('.', ',').Split(',')[0], out  iret2);


            RET.AddRange(setbytes_2(iret,true));
            RET.AddRange(setbytes_2(iret2,true));
            return RET.ToArray();
        }

        //2xshort6 543 543
        public static byte[] Double2ToBytesShortD(double i1, double i2)
        {
            List<byte> RET = new List<byte>();
            double d1 = i1 * 1000;
            double d2 = i2 * 1000;
            Int16 iret = 0;
            Int16 iret2 = 0;


            shortTryParse(d1.ToString().Replace('.', ',').Split(',')[0], out  iret);
            shortTryParse(d2.ToString().Replace('.', ',').Split(',')[0], out  iret2);


            RET.AddRange(setbytes_2(iret, true));
            RET.AddRange(setbytes_2(iret2, true));
            return RET.ToArray();
        }

        /// <summary>
        /// Any parse failure leaves t21 at 0, whether from overflow, an exponent form such as
        /// "1E+20" or a culture-specific sign. Callers therefore never see an exception.
        /// </summary>
        public static void shortTryParse(string p, out Int16 t21)
        {
            t21 = 0;
            try
            {
                t21 = Int16.Parse(p);
            }
            catch (Exception ex)
            {
             
            }
        }

        //2xshort3 e5 54
        public static double[] BytesToDoubleShortD2(byte[] IN, ref int START)
        {
            double[] ret = new double[2];

            ret[0] = ddround_1((double)getbytes_short(IN, START) / 1000);
            START = START + 2;
            ret[1] = ddround_1((double)getbytes_short(IN, START) / 1000);
            START = START + 2;
            return ret;
        }

        public static double[] BytesToDoubleShortD2(byte[] IN)
        {
            int START = 0;
            return BytesToDoubleShortD2(IN, ref START);
        }

        //2xshort3 e5 543
        public static double[] BytesToDoubleShortD2_0(byte[] IN, ref int START)
        {
            double[] ret = new double[2];

            ret[0] = ddround_1((double)getbytes_short(IN, START));
            START = START + 2;
            ret[1] = ddround_1((double)getbytes_short(IN, START));
            START = START + 2;
            return ret;
        }

        public static double[] BytesToDoubleShortD2_0(byte[] IN)
        {
            int START = 0;
            return BytesToDoubleShortD2_0(IN, ref START);
        }



        //2xshort6 543 543
        public static double[] BytesToDoubleShortDANZ2(byte[] IN, ref int START)
        {
            int itemcount = (int)IN[START];   
            double[] ret = new double[itemcount];
            START = START + 1;
            for (int i = 0; i < ret.Length; i++)
            {
                ret[i] = ddround_1((double)getbytes_short(IN, START) / 1000);
                START = START + 2;
            }
            return ret;
        }

        public static double[] BytesToDoubleShortDANZ2(byte[] IN)
        {
            int START = 0;
            return BytesToDoubleShortDANZ2(IN, ref START);
        }


        //2x byte itemcount  2xshort6 val1, val2 ... valn
        public static byte[] Double2ToBytesShortDANZ(List<double> p)
        {
            // Only the low byte of the count is written, so a list of 256 values gets the count 0
            // while still writing all 512 value bytes.
            int itemcount = p.Count;   

            List<byte> RET = new List<byte>();
            RET.Add((byte)itemcount);
            foreach (double d in p)
            {
                double d2 = (double)d * 1000;

                Int16 iret = 0;
                shortTryParse(d2.ToString().Replace('.', ',').Split(',')[0], out  iret);
                RET.AddRange(setbytes_2(iret, true));
            }
            
            return RET.ToArray();
        }
        //4xint8 exp 6
        public static byte[] Double2ToBytesWGSD(double i1, double i2)
        {
            List<byte> RET = new List<byte>();
            double d1 = ddround_1(i1) * 100000;
            double d2 = ddround_1(i2) * 100000;
            Int32 iret = 0;
            Int32 iret2 = 0;


            intTryParse(d1.ToString().Replace('.', ',').Split(',')[0], out  iret);
            intTryParse(d2.ToString().Replace('.', ',').Split(',')[0], out  iret2);


            RET.AddRange(setbytes_4(iret, true));
            RET.AddRange(setbytes_4(iret2, true));
            return RET.ToArray();
        }
        //4xint8 exp 0
        public static byte[] Double2ToBytesLCCD(double i1, double i2)
        {
            List<byte> RET = new List<byte>();
            double d1 = ddround_1(i1);
            double d2 = ddround_1(i2);
            Int32 iret = 0;
            Int32 iret2 = 0;


            intTryParse(d1.ToString().Replace('.', ',').Split(',')[0], out  iret);
            intTryParse(d2.ToString().Replace('.', ',').Split(',')[0], out  iret2);


            RET.AddRange(setbytes_4(iret, true));
            RET.AddRange(setbytes_4(iret2, true));
            return RET.ToArray();
        }

        /// <summary>
        /// Same fallback as shortTryParse: a string that int.Parse rejects yields 0 instead of an
        /// exception.
        /// </summary>
        public static void intTryParse(string p, out int t21)
        {
            t21 = 0;
            try
            {
                t21 = int.Parse(p);
            }
            catch (Exception ex)
            {

            }
        }

        //2xInt32
        public static double[] BytesToDoubleLCCD2(byte[] IN, ref int START)
        {
            double[] ret = new double[2];

            ret[0] = ddround_1((double)getbytes_int(IN, START));
            START = START + 4;
            ret[1] = ddround_1((double)getbytes_int(IN, START));
            START = START + 4;
            return ret;
        }

        public static double[] BytesToDoubleLCCD2(byte[] IN)
        {
            int START = 0;
            return BytesToDoubleLCCD2(IN, ref START);
        }

        //2xInt32 exp6
        public static double[] BytesToDoubleWGSD2(byte[] IN, ref int START)
        {
            double[] ret = new double[2];

            ret[0] = ddround_1((double)getbytes_int(IN, START) / 100000);
            START = START + 4;
            ret[1] = ddround_1((double)getbytes_int(IN, START) / 100000);
            START = START + 4;
            return ret;
        }

        public static double[] BytesToDoubleWGSD2(byte[] IN)
        {
            int START = 0;
            return BytesToDoubleWGSD2(IN, ref START);
        }

        //8bytes
        public static byte[] Double2ToBytes(double i1, double i2)
        {
            List<byte> RET = new List<byte>();
            RET.AddRange(setbytes_8D(i1,true));
            RET.AddRange(setbytes_8D(i2,true));
            return RET.ToArray();
        }

        public static double[] BytesToDouble2(byte[] IN, ref int START)
        {
            double[] ret = new double[2];

            ret[0] = getbytes_double(IN, START);
            START = START + 8;
            ret[1] = getbytes_double(IN, START);
            START = START + 8;
            return ret;
        }

        public static double[] BytesToDouble2(byte[] IN)
        {
            int START = 0;
            return BytesToDouble2(IN, ref START);
        }


        //DateTime
        public byte[] DateTime2ToBytes(DateTime dt1, DateTime dt2)
        {
            List<byte> RET = new List<byte>();
            RET.AddRange(DateTimeToBytes(dt1));
            RET.AddRange(DateTimeToBytes(dt2));
            return RET.ToArray();
        }

        /// <summary>
        /// Consumes 14 bytes as two seven-byte dates in the DateTimeToBytes layout, and both
        /// results have Kind Unspecified.
        /// </summary>
        public static DateTime[] BytesToDateTime2(byte[] IN, ref int START)
        {
            DateTime[] ret = new DateTime[2];

            ret[0] = BytesToDateTime(IN, ref START);
            ret[1] = BytesToDateTime(IN, ref START);
            return ret;
        }

        public static DateTime[] BytesToDateTime2(byte[] IN)
        {
            int START = 0;
            return BytesToDateTime2(IN, ref START);
        }

        //int
        public static byte[] Int2ToBytes(int i1, int i2)
        {
            // Writes the two values as eight bytes, which BytesToInt2 reads in the same order.
            List<byte> RET = new List<byte>();

            RET.AddRange(setbytes_4(i1,true));
            RET.AddRange(setbytes_4(i2,true));
            return RET.ToArray();
        }

        /// <summary>
        /// params lets callers pass the values directly. The count is a single byte written before
        /// the values, so arrays longer than 255 lose the high bits of their count.
        /// </summary>
        public static byte[] UIntXToBytes(params UInt32[] p)
        {
            List<byte> RET = new List<byte>();
            RET.Add((byte)p.Length);
            foreach(UInt32 i in p)
            {
                RET.AddRange(setUbytes_4(i, true));
            }

            return RET.ToArray();
        }

        public static byte[] UShortXToBytes(params UInt16[] p)
        {
            List<byte> RET = new List<byte>();
            RET.Add((byte)p.Length);
            foreach (UInt16 i in p)
            {
                RET.AddRange(setUbytes_2(i, true));
            }

            return RET.ToArray();
        }

        public static byte[] ULongXToBytes(params UInt64[] p)
        {
            List<byte> RET = new List<byte>();
            RET.Add((byte)p.Length);
            foreach (UInt64 i in p)
            {
                RET.AddRange(setUbytes_8(i, true));
            }

            return RET.ToArray();
        }

        /// <summary>
        /// Reads two signed Int32 values and advances the cursor by eight.
        /// </summary>
        public static int[] BytesToInt2(byte[] IN, ref int START)
        {
            int[] ret = new int[2];

            ret[0] = getbytes_int(IN, START);
            START = START + 4;
            ret[1] = getbytes_int(IN, START);
            START = START + 4;
            return ret;
        }

        public static int[] BytesToInt2(byte[] IN)
        {
            int START = 0;
            return BytesToInt2(IN, ref START);
        }

        /// <summary>
        /// Two strings, each written as a four-byte big-endian length followed by that many bytes
        /// in TextEncoding. A negative or oversized length makes GetString throw.
        /// </summary>
        public static string[] Bytes2ToString(byte[] IN, ref int START)
        {
            string[] ret = new string[2];

            int len = getbytes_int(IN, START);
            START = START + 4;
            ret[0] = TextEncoding.GetString(IN, START, len);
            START = START + len;
            len = getbytes_int(IN, START);
            START = START + 4;
            ret[1] = TextEncoding.GetString(IN, START, len);
            START = START + len;
            return ret;
        }

        public static string[] Bytes2ToString(byte[] IN)
        {
            int START = 0;
            return Bytes2ToString(IN, ref START);
        }

        /// <summary>
        /// The prefix holds the character count, which is the byte count in TextEncoding.
        /// </summary>
        public static byte[] StringToBytes2(string s1, string s2)
        {
            // A null string is written as a zero length with no following bytes, so it reads back
            // as an empty string.
            if (s1 == null) s1 = "";
            if (s2 == null) s2 = "";


            List<byte> ret = new List<byte>();
            ret.AddRange(setbytes_4(s1.Length,true));
            ret.AddRange(TextEncoding.GetBytes(s1));
            ret.AddRange(setbytes_4(s2.Length,true));
            ret.AddRange(TextEncoding.GetBytes(s2));

            return ret.ToArray();
        }

        //1xshort
        public static byte[] DoubleToBytesShortD_0(double i1)
        {
            List<byte> RET = new List<byte>();
            double d1 = i1;
            Int16 iret = 0;

            shortTryParse(d1.ToString().Replace('.', ',').Split(',')[0], out  iret);

            RET.AddRange(setbytes_2(iret,true));
            return RET.ToArray();
        }

        //1xshort
        public static byte[] DoubleToBytesShortD(double i1)
        {
            // Single-value form of Double2ToBytesShortD: the value is scaled by 1000 and
            // truncated, so 2.5 is written as 2500.
            List<byte> RET = new List<byte>();
            double d1 = i1 * 1000;
            Int16 iret = 0;


            shortTryParse(d1.ToString().Replace('.', ',').Split(',')[0], out  iret);


            RET.AddRange(setbytes_2(iret,true));
            return RET.ToArray();
        }


        //1xshort e5 543
        public static double BytesToDoubleShortD_0(byte[] IN, ref int START)
        {
            // Reads one signed short as a whole-number double; this pairs with
            // DoubleToBytesShortD_0.
            double ret = 0;

            ret = ddround_1((double)getbytes_short(IN, START));
            START = START + 2;            
            return ret;
        }

        public static double BytesToDoubleShortD_0(byte[] IN)
        {
            int START = 0;
            return BytesToDoubleShortD_0(IN, ref START);
        }

        //1xshort e5 54
        public static double BytesToDoubleShortD(byte[] IN, ref int START)
        {
            // Reads one signed short divided by 1000, so 2500 gives 2.5; this pairs with
            // DoubleToBytesShortD.
            double ret = 0;

            ret = ddround_1((double)getbytes_short(IN, START) / 1000);
            START = START + 2;
            return ret;
        }

        public static double BytesToDoubleShortD(byte[] IN)
        {
            int START = 0;
            return BytesToDoubleShortD(IN, ref START);
        }












        //bit byte size
        public static bool BytesToBool1(byte[] IN)
        {
            int START = 0;
            return BytesToBool1(IN, ref START);
        }
        /// <summary>
        /// Only the byte value 1 reads as true; 0 and every value from 2 to 255 read as false.
        /// </summary>
        public static bool BytesToBool1(byte[] IN, ref int START)
        {
            bool ret = false;
            if (IN[START] == 1)
                ret = true;
            START = START + 1;
            return ret;
        }

        public static bool ByteToBool1(byte IN)
        {
            int START = 0;
            return ByteToBool1(IN, ref START);
        }
        /// <summary>
        /// The cursor advances by one even though the byte is passed by value, so a caller that
        /// walks a buffer byte by byte stays in step.
        /// </summary>
        public static bool ByteToBool1(byte IN, ref int START)
        {
            bool ret = false;
            if (IN == 1)
                ret = true;
            START = START + 1;
            return ret;
        }

        public static byte Bool1ToByte(bool p)
        {
            if (p)
                return 1;
            return 0;
        }

        /// <summary>
        /// A new byte array starts zeroed, so the false branch already holds 0.
        /// </summary>
        public static byte[] Bool1ToBytes(bool p)
        {
            if (p)
            {
                byte[] ret = new byte[1];
                ret[0] = 1;
                return ret;
            }
            else
            {
                byte[] ret = new byte[1];
                return ret;
            }
        }

        //8bit translatation
        public static byte[] IntB1ToBytes(Int32 i1)
        {
           
            // Only the low byte is kept, so 300 is written as 44 and BytesToIntB1 returns it as an
            // unsigned value from 0 to 255.
            List<byte> RET = new List<byte>();
            RET.Add((byte)i1);
            return RET.ToArray();
        }

        public static Int32 BytesToIntB1(byte[] IN)
        {
            int START = 0;
            return BytesToIntB1(IN, ref START);
        }

        public static Int32 BytesToIntB1(byte[] IN, ref int START)
        {
            
            Int32 ret = 0;
            ret = IN[START];
            START = START + 1;
            return ret;
        }

        //8bit size first
        public static string BytesToMString(byte[] IN)
        {
            int START = 0;
            return BytesToMString(IN, ref START);
        }
        /// <summary>
        /// Layout: a one-byte length followed by that many bytes decoded with TextEncoding. The
        /// longest string this reader can return has 255 bytes.
        /// </summary>
        public static string BytesToMString(byte[] IN, ref int START)
        {
            // The one-byte length is read as unsigned, and GetString throws if fewer than that
            // many bytes remain after the prefix.
            int elra = (int)IN[START];
            START = START + 1;
            string ret = TextEncoding.GetString(IN, START, elra);
            START = START + elra;
            return ret;
        }
        /// <summary>
        /// Strings are cut to 255 characters so the length fits in one byte.
        /// </summary>
        public static byte[] MStringToBytes(string s)
        {
            // A null string becomes a single zero length byte. A 300-character string keeps only
            // its first 255 characters.
            if (s == null) s = "";

            if (s.Length > 255)
                s = s.Substring(0, 255);

            List<byte> ret = new List<byte>();
            
            ret.Add((byte)s.Length);
            ret.AddRange(TextEncoding.GetBytes(s));

            return ret.ToArray();
        }

        //fixed size adaption
        public static string BytesToFString(byte[] IN, int FixedL)
        {
            int START = 0;
            return BytesToFString(IN, FixedL, ref START);
        }
        public static string BytesToFString(byte[] IN, int FixedL, ref int START)
        {
            // No length is stored, so the reader must be told the exact byte count with FixedL,
            // and the cursor advances by that amount.
            string ret = TextEncoding.GetString(IN, START, FixedL);
            START = START + FixedL;
            return ret;
        }

        /// <summary>
        /// No prefix or padding is written, and the output length equals the character count, so
        /// the matching BytesToFString call must use that same length.
        /// </summary>
        public static byte[] FStringToBytes(string s)
        {
            if (s == null) s = "";

            return TextEncoding.GetBytes(s);
        }



        //16 bit size first
        public static string BytesToSString(byte[] IN)
        {
            int START = 0;
            return BytesToSString(IN, ref START);
        }
        /// <summary>
        /// Layout: a two-byte big-endian unsigned length followed by that many bytes in
        /// TextEncoding.
        /// </summary>
        public static string BytesToSString(byte[] IN, ref int START)
        {
            // The two-byte length is read as unsigned, which allows lengths up to 65535.
            int elra = (int)getbytes_Ushort(IN, START);
            START = START + 2;
            string ret = TextEncoding.GetString(IN, START, elra);
            START = START + elra;
            return ret;
        }
        /// <summary>
        /// Strings are cut to 65535 characters so the length fits in the UInt16 prefix.
        /// </summary>
        public static byte[] SStringToBytes(string s)
        {
            // A null string becomes the two-byte length 00 00 with no text bytes.
            if (s == null) s = "";

            if (s.Length > 65535)
                s = s.Substring(0, 65535);

            List<byte> ret = new List<byte>();

            ret.AddRange(setUbytes_2((UInt16)s.Length,true));
            ret.AddRange(TextEncoding.GetBytes(s));


            return ret.ToArray();
        }





        //64bit size
        public static byte[] ULongToBytes(UInt64 i1)
        {
            // Writes all eight bytes in the reversed order used throughout the class, which
            // BytesToULong reads back.
            var b = setUbytes_8(i1,true);



            return b;
        }

      
        public static byte[] UIntToBytes(UInt32 i1)
        {
            // Four-byte form of ULongToBytes; BytesToUInt reads it back.
            var b = setUbytes_4(i1,true);

            return b;
        }

        //16bit size
        public static byte[] UShortToBytes(UInt16 i1)
        {
            // Two-byte unsigned form; BytesToUShort reads it back.
            var b = setUbytes_2(i1,true);



            return b;
        }


        //16bit size
        public static byte[] ShortToBytes(Int16 i1)
        {
            // Two-byte signed form; BytesToShort reads it back.
            var b = setbytes_2(i1,true);
           

            return b;
        }

        //16bit size put first
        public static byte[] IntS1ToBytes(Int32 i1)
        {
            // Casting to Int16 keeps the low 16 bits, so 70000 is written as 4464, and
            // BytesToIntS1 returns it sign-extended.
            List<byte> RET = new List<byte>();
            RET.AddRange(setbytes_2((Int16)i1,true));
            return RET.ToArray();
        }

        public static UInt16 BytesToUShort(byte[] IN)
        {
            int START = 0;
            return BytesToUShort(IN, ref START);
        }

        public static UInt16 BytesToUShort(byte[] IN, ref int START)
        {

            UInt16 ret = 0;
            ret = getbytes_Ushort(IN, START);
            START = START + 2;
            return ret;
        }

        public static UInt32 BytesToUInt(byte[] IN)
        {
            int START = 0;
            return BytesToUInt(IN, ref START);
        }

        public static UInt32 BytesToUInt(byte[] IN, ref int START)
        {

            UInt32 ret = 0;
            ret = getbytes_Uint(IN, START);
            START = START + 4;
            return ret;
        }

        public static UInt64 BytesToULong(byte[] IN)
        {
            int START = 0;
            return BytesToULong(IN, ref START);
        }

        public static UInt64 BytesToULong(byte[] IN, ref int START)
        {

            UInt64 ret = 0;
            ret = getbytes_Ulong(IN, START);
            START = START + 8;
            return ret;
        }
        //8bit size first
        public static byte[] BytesToMBytes(byte[] IN)
        {
            int START = 0;
            return BytesToMBytes(IN, ref START);
        }
        public static byte[] BytesToMBytes(byte[] IN, ref int START)
        {
            // The one-byte length is unsigned. Array.Copy throws ArgumentException if fewer than
            // that many bytes remain, and the copy is a new array independent of IN.
            int elra = (int)IN[START];
            START = START + 1;
            byte[] ret = new byte[elra];
            Array.Copy(IN, START, ret, 0, elra);
            START = START + elra;
            return ret;
        }

        public static byte[] MBytesToBytes(byte[] s)
        {
            // A null array is written as a single zero length byte. Unlike MStringToBytes, an
            // oversized input throws instead of being cut.
            if (s == null) s = new byte[0];

            if (s.Length > 255)
                throw new Exception("too long");

            var l1 = setbytes_1((byte)s.Length);
            return AppendArrays(l1, s);
        }
        
        //16bit size first
        public static byte[] BytesToSBytes(byte[] IN)
        {
            int START = 0;
            return BytesToSBytes(IN, ref START);
        }
        public static byte[] BytesToSBytes(byte[] IN, ref int START)
        {
            // Reads the two-byte unsigned length, then copies that many bytes into a new array,
            // consuming 2 + length bytes.
            int elra = (int)getbytes_Ushort(IN, START);
            START = START + 2;
            byte[] ret = new byte[elra];
            Array.Copy(IN, START, ret, 0, elra);
            START = START + elra;
            return ret;
        }

        public static byte[] SBytesToBytes(byte[] s)
        {
            // A null array becomes the prefix 00 00. Inputs over 65535 bytes throw because the
            // length would not fit in a UInt16.
            if (s == null) s = new byte[0];

            if (s.Length > 65535)
                throw new Exception("too long");
            return AppendArrays(setUbytes_2((UInt16)s.Length, true), s);
        }




        //16bit
        public static short BytesToShort(byte[] IN)
        {
            int START = 0;
            return BytesToShort(IN, ref START);
        }

        public static Int16 BytesToShort(byte[] IN, ref int START)
        {

            Int16 ret = 0;
            ret = getbytes_short(IN, START);
            START = START + 2;
            return ret;
        }

        //fixed size
        public static byte[] BytesToBytes(byte[] IN)
        {
            int START = 0;
            // Copies the whole input, so this overload only returns a duplicate of IN.
            int L = IN.Length;
            return BytesToBytes(IN, ref START, L);
        }

        public static byte[] BytesToBytes(byte[] IN, ref int START, int L)
        {
            // The length is supplied by the caller and not stored in the data; the cursor advances
            // by L.
            byte[] ret = new byte[L];
            Array.Copy(IN, START, ret, 0, L);
            START = START + L;
            return ret;
        }

        
        //int16 size to send! tricky
        public static Int32 BytesToIntS1(byte[] IN)
        {
            int START = 0;
            return BytesToIntS1(IN, ref START);
        }

        public static Int32 BytesToIntS1(byte[] IN, ref int START)
        {

            Int32 ret = 0;
            // Sign-extends the short into an Int32, so FF FE reads as -2.
            ret = getbytes_short(IN, START);
            START = START + 2;
            return ret;
        }

        //4 bytes exp 0 LCD..
        public static byte[] Double1ToBytesWGSD(Double i1)
        {
            // Single-value form of Double2ToBytesWGSD: 1.5 is written as 150000 in four bytes.
            List<byte> RET = new List<byte>();
            double d1 = ddround_1(i1) * 100000;
            Int32 iret = 0;

            intTryParse(d1.ToString().Replace('.', ',').Split(',')[0], out  iret);

            RET.AddRange(setbytes_4(iret,true));
            return RET.ToArray();
        }

        public static double BytesToDoubleWGSD1(byte[] IN)
        {
            int START = 0;
            return BytesToDoubleWGSD1(IN, ref START);
        }

        public static double BytesToDoubleWGSD1(byte[] IN, ref int START)
        {

            double ret = 0;
            // Divides by 100000 and rounds to five decimals, so 150000 reads as 1.5, consuming
            // four bytes.
            ret = ddround_1((double)getbytes_int(IN, START) / 100000);
            START = START + 4;
            return ret;
        }

        //8byte
        public static byte[] Double1ToBytes(Double i1)
        {
            // Stores the full eight-byte IEEE 754 pattern, which BytesToDouble1 reads back
            // exactly.
            List<byte> RET = new List<byte>();
            RET.AddRange(setbytes_8D(i1, true));
            return RET.ToArray();
        }

        public static double BytesToDouble1(byte[] IN)
        {
            int START = 0;
            return BytesToDouble1(IN, ref START);
        }

        public static double BytesToDouble1(byte[] IN, ref int START)
        {
            double ret = 0;
            ret = getbytes_double(IN, START);
            START = START + 8;
            return ret;
        }




        public static byte[] Long1ToBytes(Int64 i1)
        {
            var b = setbytes_8(i1,true);
            return b;
        }


        /// <summary>
        /// START is passed by value here, so the caller's position is not advanced; use the ref
        /// overload to walk a buffer.
        /// </summary>
        public static Int32 BytesToInt1(byte[] IN, Int32 START)
        {

            Int32 ret = 0;
            ret = getbytes_int(IN, START);
            return ret;
        }


        public static byte[] Int1ToBytes(Int32 i1)
        {
            var b = setbytes_4(i1,true);
            return b;
        }


        public static Int64 BytesToLong1(byte[] IN)
        {
            int START = 0;
            return BytesToLong1(IN, ref START);
        }

        /// <summary>
        /// Reads eight bytes as a signed Int64 and advances the cursor by eight; this pairs with
        /// Long1ToBytes.
        /// </summary>
        public static Int64 BytesToLong1(byte[] IN, ref int START)
        {

            Int64 ret = 0;
            ret = getbytes_long(IN, START);
            START = START + 8;
            return ret;
        }

        public static Int32 BytesToInt1(byte[] IN)
        {
            int START = 0;
            return BytesToInt1(IN, ref START);
        }

        public static Int32 BytesToInt1(byte[] IN, ref int START)
        {
            
            Int32 ret = 0;
            ret = getbytes_int(IN, START);
            START = START + 4;
            return ret;
        }





        //32bit size first
        public static string BytesToString(byte[] IN)
        {
            int START = 0;
            return BytesToString(IN, ref START);
        }
        /// <summary>
        /// Layout: a four-byte big-endian signed length followed by that many bytes in
        /// TextEncoding.
        /// </summary>
        public static string BytesToString(byte[] IN, ref int START)
        {
            int elra = (int)getbytes_int(IN, START);
            START = START + 4;
            string ret = TextEncoding.GetString(IN, START, elra);
            START = START + elra;
            return ret;
        }
        public static byte[] StringToBytes(string s)
        {
            // A null string is written as a zero four-byte length. The prefix is the character
            // count, which BytesToString then uses as the byte count.
            if (s == null) s = "";

            List<byte> ret = new List<byte>();

            ret.AddRange(setbytes_4(s.Length,true));
            ret.AddRange(TextEncoding.GetBytes(s));


            return ret.ToArray();
        }

       

        /// <summary>
        /// Ticks keep full 100-nanosecond precision, but Kind is not stored.
        /// </summary>
        public static byte[] DateTimeTicksToBytes(DateTime dt)
        {
            return setbytes_8(dt.Ticks,true);
        }

        public static DateTime BytesToDateTimeTicks(byte[] IN)
        {
            int START = 0;
            return BytesToDateTimeTicks(IN, ref START);
        }

        public static DateTime BytesToDateTimeTicks(byte[] IN, ref int START)
        {
            // The rebuilt DateTime has Kind Unspecified whatever Kind was written.
            DateTime ret = new DateTime(getbytes_long(IN, START));
            START = START + 8;
            return ret;
        }

        //7byte time: 2 byte year, then one byte each
        public static byte[] DateTimeToBytes(DateTime dt)
        {
            List<byte> ret = new List<byte>();
            ret.AddRange(setbytes_2((Int16)dt.Year,true));
            ret.Add((byte)dt.Month);
            ret.Add((byte)dt.Day);
            ret.Add((byte)dt.Hour);
            ret.Add((byte)dt.Minute);
            ret.Add((byte)dt.Second);
            return ret.ToArray();
        }

        public static DateTime BytesToDateTime(byte[] IN)
        {
            int START = 0;
            return BytesToDateTime(IN, ref START);
        }

        /// <summary>
        /// Reverses DateTimeToBytes and gives Kind Unspecified. Field values that form no valid
        /// date, such as month 13, make the DateTime constructor throw ArgumentOutOfRangeException.
        /// </summary>
        public static DateTime BytesToDateTime(byte[] IN, ref int START)
        {
            Int16 aa = getbytes_short(IN, START);
            START = START + 2;
            int b = IN[START];
            START = START + 1;
            int c = IN[START];
            START = START + 1;
            int d = IN[START];
            START = START + 1;
            int e = IN[START];
            START = START + 1;
            int f = IN[START];
            START = START + 1;

            DateTime ret = new DateTime(aa, b, c, d, e, f);
            return ret;
        }

        public static DateTime BytesToDateTimeUtc(byte[] IN)
        {
            int START = 0;
            return BytesToDateTimeUtc(IN, ref START);
        }
        /// <summary>
        /// Same seven-byte layout as BytesToDateTime, but the result is marked UTC without any
        /// conversion of its fields.
        /// </summary>
        public static DateTime BytesToDateTimeUtc(byte[] IN, ref int START)
        {
            Int16 aa = getbytes_short(IN, START);
            START = START + 2;
            int b = IN[START];
            START = START + 1;
            int c = IN[START];
            START = START + 1;
            int d = IN[START];
            START = START + 1;
            int e = IN[START];
            START = START + 1;
            int f = IN[START];
            START = START + 1;

            DateTime ret = new DateTime(aa, b, c, d, e, f, DateTimeKind.Utc);
            return ret;
        }
        #region aushilfsmethoden

        public static double ddround_1(double org)
        {
            // Math.Round uses round-half-to-even here and keeps five decimals, so 0.123456 becomes
            // 0.12346. This trims binary noise left by the divisions in the readers.
            return Math.Round(org, 5);
        }

        //###################################
        public static short getbytes_short(byte[] input,int startat)
        {
            // The two bytes are reversed by readbytesandcount before BitConverter sees them,
            // matching the order setbytes_2 writes.
            return BitConverter.ToInt16(readbytesandcount(startat, 2, input), 0);
        }

        public static Int32 get3bytes_int(byte[] input, int startat)
        {
            // Builds a big-endian value by shifting each byte left eight bits before adding the
            // next, so 01 02 03 gives 0x010203 = 66051. The top byte stays 0, so the result is
            // never negative.
            Int32 ret = 0;
            ret = input[startat];
            ret <<= 8;
            ret += input[startat+1];
            ret <<= 8;
            ret += input[startat+2];

            return ret;
        }

        public static Int32 getbytes_int(byte[] input, int startat)
        {
            return BitConverter.ToInt32(readbytesandcount(startat, 4, input), 0);
            

        }
        public static Int64 getbytes_long(byte[] input, int startat)
        {
            return BitConverter.ToInt64(readbytesandcount(startat, 8, input), 0);
        }

        public static double getbytes_double(byte[] input, int startat)
        {
            double d = BitConverter.ToDouble(readbytesandcount(startat, 8, input), 0);

            return d;
        }

        /// <summary>
        /// Returns the raw encoded bytes with no length prefix.
        /// </summary>
        public static byte[] StringToByteArray(string str)
        {
            return TextEncoding.GetBytes(str);
        }

        public static byte[] AppendArrays(byte[] a, byte[] b)
        {
            // Builds a new array holding a followed by b; neither input is modified.
            var z = new byte[a.Length + b.Length];
            Buffer.BlockCopy(a, 0, z, 0, a.Length);
            Buffer.BlockCopy(b, 0, z, a.Length, b.Length);
            return z;
        }

        public static UInt16 getbytes_Ushort(byte[] input, int startat)
        {
            return BitConverter.ToUInt16(readbytesandcount(startat, 2, input), 0);
        }

        public static UInt32 getbytes_Uint(byte[] input, int startat)
        {
            return BitConverter.ToUInt32(readbytesandcount(startat, 4, input), 0);


        }
        public static UInt64 getbytes_Ulong(byte[] input, int startat)
        {
            return BitConverter.ToUInt64(readbytesandcount(startat, 8, input), 0);
        }

        /// <summary>
        /// Copies p bytes from startat in reverse order. With startat 10 and p 4, byte 10 lands in
        /// slot 3 and byte 13 in slot 0. Indexing past the buffer end throws
        /// IndexOutOfRangeException.
        /// </summary>
        public static byte[] readbytesandcount(int startat, int p, byte[] REPUFFER)
        {
            byte[] toconvert = new byte[p];

            for (int i = startat; i < startat + p; i++)
            {
                toconvert[startat + p-1-i] = REPUFFER[i];
            }
            return toconvert;
        }

       

        public static byte[] setbytes_1(byte input)
        {
            byte[] setbytex;
            // Wraps a single byte in a one-element array so it can be joined with AppendArrays.
            byte[] setbyte = new byte[1];
            setbyte[0] = input;
            setbytex = setbyte;
            return setbytex;
        }

        public static byte[] setbytes_2(Int16 input, bool reverstosend)
        {
            byte[] setbytex;
            // When reverstosend is true the native BitConverter order is reversed; every call in
            // this class passes true, and the same holds for the other setbytes helpers below.
            byte[] setbyte = BitConverter.GetBytes(input);
            if (reverstosend)
                Array.Reverse(setbyte);
            setbytex = setbyte;

            return setbytex;
        }

        public static byte[] setUbytes_2(UInt16 input, bool reverstosend)
        {
            byte[] setbytex;
            byte[] setbyte = BitConverter.GetBytes(input);
            if (reverstosend)
                Array.Reverse(setbyte);
            setbytex = setbyte;

            return setbytex;
        }

        public static byte[] setbytes_4(Int32 input, bool reverstosend)
        {
            byte[] setbytex;
            byte[] setbyte = BitConverter.GetBytes(input);
            if (reverstosend)
                Array.Reverse(setbyte);
            setbytex = setbyte;
            return setbytex;
        }

        public static byte[] setUbytes_4(UInt32 input, bool reverstosend)
        {
            byte[] setbytex;
            byte[] setbyte = BitConverter.GetBytes(input);
            if (reverstosend)
                Array.Reverse(setbyte);
            setbytex = setbyte;
            return setbytex;
        }

        public static byte[] setbytes_8(Int64 input, bool reverstosend)
        {
            byte[] setbytex;
            byte[] setbyte = BitConverter.GetBytes(input);
            if (reverstosend)
                Array.Reverse(setbyte);
            setbytex = setbyte;
            return setbytex;
        }

        public static byte[] setUbytes_8(UInt64 input, bool reverstosend)
        {
            byte[] setbytex;
            byte[] setbyte = BitConverter.GetBytes(input);
            if (reverstosend)
                Array.Reverse(setbyte);
            setbytex = setbyte;
            return setbytex;
        }

        public static byte[] setbytes_8D(double input, bool reverstosend)
        {
            byte[] setbytex;
            byte[] setbyte = BitConverter.GetBytes(input);
            if (reverstosend)
                Array.Reverse(setbyte);
            setbytex = setbyte;
            return setbytex;
        }

        /// <summary>
        /// Decodes bytesRead bytes starting at readfrom using TextEncoding.
        /// </summary>
        public static string ByteArrayToString(byte[] ArrayToConvert, int bytesRead, int readfrom)
        {
            // Copies bytesRead bytes starting at readfrom into a separate buffer, and an index
            // past the end of the source throws before any decoding.
            byte[] cac = new byte[bytesRead];
            for (int i = readfrom; i < (readfrom + bytesRead); i++)
            {
                cac[i - readfrom] = ArrayToConvert[i];
            }

            return TextEncoding.GetString(cac, 0, cac.Length);
        }

        #endregion aushilfsmethoden

    }
}
