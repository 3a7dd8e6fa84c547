using System;
using System.IO;
using System.Security.Cryptography;

namespace FenveNor.Tacho.Commands
{
    /// <summary>
    /// UploadFile struct
    /// <para>Capsulate information for Downloadfile.</para>
    /// </summary>
    [Serializable]
    public struct UploadFile
    {
        /// <summary>
        /// File content
        /// </summary>
        public byte[] Data;

        /// <summary>
        /// File name to generate on server.
        /// </summary>
        public string Name;

        /// <summary>
        /// File number.
        /// </summary>
        public string Number;

        /// <summary>
        /// CRC of File
        /// </summary>
        public string CRC;

        /// <summary>
        /// Timdstamp for create file.
        /// </summary>
        public DateTime Createt;


        /// <summary>
        /// Timdstamp for read time of card.
        /// </summary>
        public DateTime ReadoutTime;

        /// <summary>
        /// Equipment type the file comes from.
        /// </summary>
        public EquipmentType Type;

        /// <summary>
        /// Source of File
        /// </summary>
        public UploadFileSource Source;

        /// <summary>
        /// DownloadFile from packed data.
        /// </summary>
        /// <param name="Data"></param>
        /// <param name="Pointer"></param>
        public UploadFile(byte[] Data, ref int Pointer)
        {
            // Defaults use DateTime.MinValue for both timestamps and an empty payload when there
            // is nothing left to read.
            Name = "";
            Number = "";
            CRC = "";
            Createt = DateTime.MinValue;
            ReadoutTime = DateTime.MinValue;
            Type = EquipmentType.None;
            Source = UploadFileSource.None;
            this.Data = new byte[0];
            // Only one byte is checked, but the fixed header reads two bytes, then three strings
            // and two timestamps.
            if (Data.Length >= Pointer + 1)
            {
                Type = (EquipmentType)Data[Pointer++];
                // Header order is type, source, name, number, CRC, created, readout; GetSendData
                // writes the same order.
                Source = (UploadFileSource)Data[Pointer++];
                Name = DataConverter.BytesToMString(Data, ref Pointer);
                Number = DataConverter.BytesToMString(Data, ref Pointer);
                CRC = DataConverter.BytesToMString(Data, ref Pointer);
                Createt = DataConverter.BytesToDateTimeUtc(Data, ref Pointer);
                ReadoutTime = DataConverter.BytesToDateTimeUtc(Data, ref Pointer);
                // The file content is whatever follows the header, so an UploadFile must end its
                // buffer.
                this.Data = new byte[Data.Length - Pointer];
                Array.Copy(Data, Pointer, this.Data, 0, Data.Length - Pointer);
            }
        }

        /// <summary>
        /// Create a Human Readable text from Content Data.
        /// </summary>
        /// <param name="PrintData"></param>
        /// <returns></returns>
        public string ToMinHumanReadableString(bool PrintData = false)
        {
            // File bytes are printed only when asked, since the content can be large.
            return
                "Type: [" + Type + 
                "], Name: " + Name + ", Number: " + Number + ", CRC: " + CRC + ", Createt: " + Createt + ", ReadoutTime: " + ReadoutTime +
                ((Data != null) && (Data.Length > 0)  && PrintData ? ", Data: " + BitConverter.ToString(Data) : "");
        }

        /// <summary>
        /// Create a Human Readable text from Content Data.
        /// </summary>
        /// <param name="PrintData"></param>
        /// <returns></returns>
        public string ToHumanReadableString(bool PrintData = false)
        {
            return "[UploadFile] " + ToMinHumanReadableString(PrintData);
        }

        /// <summary>
        /// Create CRC for a given content data.
        /// </summary>
        /// <param name="FileName"></param>
        /// <returns></returns>
        public string SHA1StringHash(string FileName)
        {
            var tResult = String.Empty;
            var tAdditive = String.Empty;
            // SHA1CryptoServiceProvider is IDisposable and is not disposed here.
            var tSHA1 = new SHA1CryptoServiceProvider();

            // The file is opened read-only with FileShare.Read, so other readers are allowed
            // during hashing.
            var tFile = new FileStream(FileName, FileMode.Open, FileAccess.Read, FileShare.Read, 8192);
            tSHA1.ComputeHash(tFile);
            tFile.Close();

            // Each hash byte becomes two lowercase hex digits; for example 0x0A gives "0a" and
            // 0xFF gives "ff", so a 20-byte SHA-1 gives 40 characters.
            foreach (var tByte in tSHA1.Hash)
            {
                tAdditive = Convert.ToString(tByte, 16);
                if (tAdditive.Length == 1)
                {
                    tAdditive = "0" + tAdditive;
                }
                tResult += tAdditive;
            }

            return (tResult);
        }

        /// <summary>
        /// Create CRC for a given content data.
        /// </summary>
        /// <param name="Data"></param>
        /// <returns></returns>
        public string SHA1StringHash(byte[] Data)
        {
            var tResult = String.Empty;
            var additive = String.Empty;
            var tSHA1 = new SHA1CryptoServiceProvider();

            // Throws if Data is null; GetSendData replaces null with an empty array first.
            tSHA1.ComputeHash(Data);

            foreach (var tByte in tSHA1.Hash)
            {
                additive = Convert.ToString(tByte, 16);
                if (additive.Length == 1)
                {
                    additive = "0" + additive;
                }
                tResult += additive;
            }

            return (tResult);
        }

        /// <summary>
        /// Create Byte array from Content Data.
        /// </summary>
        /// <returns></returns>
        public byte[] GetSendData()
        {
            if (Data == null)
            {
                Data = new byte[0];
            }
            var tRet = DataConverter.AppendArrays(
                DataConverter.AppendArrays(
                    new[] {(byte) Type, (byte) Source},
                    DataConverter.MStringToBytes(Name)),
                DataConverter.MStringToBytes(Number)
            );

            //SHA-1
            if (string.IsNullOrEmpty(CRC))
            {
                CRC = SHA1StringHash(Data);
            }

            // Data goes last with no length prefix, because the reader takes the rest of the
            // buffer as file content.
            return DataConverter.AppendArrays(
                DataConverter.AppendArrays(
                    DataConverter.AppendArrays(
                        DataConverter.AppendArrays(
                            tRet,
                            DataConverter.MStringToBytes(CRC)),
                        DataConverter.DateTimeToBytes(Createt)),
                    DataConverter.DateTimeToBytes(ReadoutTime)),
                Data);
        }
    }

    /// <summary>
    /// UploadFile struct with Reference info
    /// <para>Capsulate information for Downloadfile.</para>
    /// <para>This structure is for PreDefined upload</para>
    /// </summary>
    [Serializable]
    public struct UploadFileRef
    {
        /// <summary>
        /// A reference string followed by a full UploadFile; the file must come last because its
        /// content runs to the end of the buffer.
        /// </summary>
        public UploadFile File;

        public string Ref;

        /// <summary>
        /// DownloadFile from packed data.
        /// </summary>
        /// <param name="Data"></param>
        /// <param name="Pointer"></param>
        public UploadFileRef(byte[] Data, ref int Pointer)
        {
            Ref ="";
            File = new UploadFile();
            if (Data.Length >= Pointer + 1)
            {
                // Ref uses the short-string encoding, while the UploadFile strings use the M
                // encoding.
                Ref = DataConverter.BytesToSString(Data, ref Pointer);
                File = new UploadFile(Data, ref Pointer);
            }
        }

        /// <summary>
        /// Create a Human Readable text from Content Data.
        /// </summary>
        /// <param name="PrintData"></param>
        /// <returns></returns>
        public string ToHumanReadableString(bool PrintData = false)
        {
            // File bytes are never printed here; the PrintData argument is ignored.
            return "[UploadFileRef] Ref: [" + Ref + "], " + File.ToMinHumanReadableString(false);
        }

        /// <summary>
        /// Create Byte array from Content Data.
        /// </summary>
        /// <returns></returns>
        public byte[] GetSendData()
        {
            return DataConverter.AppendArrays(
                DataConverter.SStringToBytes(Ref),
                File.GetSendData()
                );
        }
    }
}
