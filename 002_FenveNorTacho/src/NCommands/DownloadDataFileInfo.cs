/*
 * Describes a downloaded data file for serialization, built from the older Commands.UploadFile,
 * and can compute a SHA-1 hex digest of a file or a byte array. Besides the file fields it keeps
 * two independent string sets, features and states. Each set is created on its first add and kept
 * free of duplicates by the Add methods, and each is left out of output when null or empty.
 */
using System;
using System.Collections.Generic;
using System.Security.Cryptography;
using System.IO;

namespace FenveNor.Tacho.NCommands
{  public class DownloadDataFileInfo
    {
       public DownloadDataFileInfo() { }
        public string ident {set;get;}
        public string name {set;get;}
        public string crc {set;get;}
        public string filetype {set;get;}
        public string filename {set;get;}
        public string type { set; get; }
        public string src {set;get;}
        public string extdata { set; get; }
       public DateTime createt { set; get; }
        public DateTime readouttime { set; get; }
        public bool ShouldSerializecreatet() { return DataHelper.CheckSholdSerializeDateTime(createt); }
        public bool ShouldSerializereadouttime() { return DataHelper.CheckSholdSerializeDateTime(readouttime); }
        
        public List<string> features { set; get; }
        public bool ShouldSerializefeatures()
        {
            if (features != null && features.Count > 0) return true;
            return false;
        }
        public bool Checkfeature(string feature)
        {
            if (features == null) return false;
            return features.Contains(feature);
        }

        /// <summary>
        /// States work like features: a null or empty list is omitted from output, and Checkstate
        /// returns false when the list was never created.
        /// </summary>
        public List<string> states { set; get; }
        public bool ShouldSerializestates()
        {
            if (states != null && states.Count > 0) return true;
            return false;
        }
        public bool Checkstate(string state)
        {
            if (states == null) return false;
            return states.Contains(state);
        }
        public void RemoveFeature(string feature)
        {
            if (features == null) return;
            if (features.Contains(feature)) features.Remove(feature);

        }
        /// <summary>
        /// List.Remove drops only the first match, which is the only copy as long as entries were
        /// added through AddState.
        /// </summary>
        public void RemoveState(string state)
        {
            if (states == null) return;
            if (states.Contains(state)) states.Remove(state);

        }
        public void AddFeature(string feature)
        {
            if (features == null) features = new List<string>();
            if (!features.Contains(feature)) features.Add(feature);

        }
        public void AddState(string state)
        {
            if (states == null) states = new List<string>();
            if (!states.Contains(state)) states.Add(state);

        }
        /// <summary>
        /// Number becomes ident and Name becomes filename, while the Type and Source enums are
        /// stored as their name text in filetype and src. name, type and extdata are not set here,
        /// and dates are copied only when the DataHelper check accepts them.
        /// </summary>
        public static DownloadDataFileInfo From(Commands.UploadFile data)
        {
            DownloadDataFileInfo result = new DownloadDataFileInfo()
            {
                ident = DataHelper.GetSetStringValue( data.Number),
                filename = DataHelper.GetSetStringValue(data.Name),
                crc = DataHelper.GetSetStringValue(data.CRC),
               
            };
            result.filetype = "" + data.Type;
            result.src = "" + data.Source;
            if (DataHelper.CheckSholdSerializeDateTime(data.Createt)) result.createt = data.Createt;
            if (DataHelper.CheckSholdSerializeDateTime(data.ReadoutTime)) result.readouttime = data.ReadoutTime;

                    return result;
        }

        /// <summary>
        /// Opens the file read-only while still allowing other readers, hashes its whole content,
        /// and returns the 20-byte SHA-1 digest as 40 lowercase hex characters. A file that cannot
        /// be opened makes the FileStream constructor throw.
        /// </summary>
        public  string SHA1StringHash(string FileName)
        {
            SHA1CryptoServiceProvider SHA1Hasher = new SHA1CryptoServiceProvider();
            String hashString = String.Empty;

            // Compute hash value of file contents
            String TempHashValue = String.Empty;

            FileStream fileReader = new FileStream(FileName, FileMode.Open, FileAccess.Read, FileShare.Read, 8192);

            SHA1Hasher.ComputeHash(fileReader);
            fileReader.Close();
            // Return value in Hex as a String
            foreach (Byte b in SHA1Hasher.Hash)
            {
                // Convert each Byte to Hex
                TempHashValue = Convert.ToString(b, 16);
                // Convert.ToString(b, 16) writes no leading zero, so single-digit bytes are
                // padded: 0x0A gives a, which becomes 0a, while 0xFF gives ff unchanged.
                if (TempHashValue.Length == 1)
                    TempHashValue = "0" + TempHashValue;
                hashString = hashString + TempHashValue;
            }

            return hashString;
        }
        /// <summary>
        /// Same digest format for an in-memory array. UploadDataEvent.From uses it to fill in a
        /// missing crc.
        /// </summary>
        public  string SHA1StringHash(Byte[] Data)
        {
            SHA1CryptoServiceProvider SHA1Hasher = new SHA1CryptoServiceProvider();
            String hashString = String.Empty;

            // Compute hash value of data
            String TempHashValue = String.Empty;
            // The return value is not used; the loop reads the digest back from the Hash property,
            // which ComputeHash fills.
            SHA1Hasher.ComputeHash(Data);
            foreach (Byte b in SHA1Hasher.Hash)
            {
                // Convert each Byte to Hex
                TempHashValue = Convert.ToString(b, 16);
                if (TempHashValue.Length == 1)
                    TempHashValue = "0" + TempHashValue;
                hashString = hashString + TempHashValue;
            }

            return hashString;
        }

    }
}
