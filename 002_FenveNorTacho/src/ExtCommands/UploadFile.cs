/*
 * Composes an upload record from three parts read and written in a fixed order: a source type
 * byte, an UploadInfo block and a Commands.UploadFile. UploadInfo itself is three UInt32 values
 * followed by seven M-strings. The outer constructor hands the same Pointer to the inner
 * constructors, so each part resumes where the previous one ended. GetSendData concatenates the
 * parts' bytes in the same sequence, which keeps writer and parser aligned.
 */
using System;
using System.Runtime.CompilerServices;
using FenveNor.Tacho.Commands;
using FenveNor.Tacho.ExtCommands;

namespace FenveNor.Tacho.ExtCommands
{
    [Serializable]
    public struct UploadFile
    {
        public UploadSourceType Src;
        public UploadInfo SrcInfo;
        public FenveNor.Tacho.Commands.UploadFile File;
        public UploadFile(byte[] Data, ref int Pointer)
        {
            Src = UploadSourceType.None;
            // new UploadInfo() is the struct default here, so its strings are null rather than the
            // empty strings the parsing constructor assigns. That default is what remains when the
            // length check below fails.
            SrcInfo = new UploadInfo();
            File = new FenveNor.Tacho.Commands.UploadFile();
            // Only four remaining bytes are required before all three parts are parsed.
            if (Data.Length >= Pointer + 4)
            {
                Src = (UploadSourceType)Data[Pointer];
                Pointer++;
                SrcInfo = new UploadInfo(Data, ref Pointer);
                File = new FenveNor.Tacho.Commands.UploadFile(Data, ref Pointer);
            }
        }
        public string ToHumanReadableString()
        {
            return "[UploadFile] Src: " + Src + " [" + SrcInfo.ToHumanReadableString() + "] [" + File.ToHumanReadableString(false) + "]";
        }
        public byte[] GetSendData()
        {
            return DataConverter.AppendArrays(DataConverter.AppendArrays(new byte[] { (byte)Src }, SrcInfo.GetSendData()), File.GetSendData());
        }
    }
    [Serializable]
    public  struct UploadInfo
    {
        public UInt32 Mid;
        public UInt32 Uid;
        public UInt32 IId;
        public string Name1;
        public string Name2;
        public string MName;
        public string UserMaschineName;
        public string IP;
        public string App;
        public string AppVersion;
        public UploadInfo(byte[] Data, ref int Pointer)
        {
            Mid = 0;
            Uid = 0;
            IId = 0;
            Name1 = "";
            Name2 = "";
            App = "";
            AppVersion = "";
            MName = "";
            UserMaschineName = "";
            IP = "";
            // Four bytes must remain; otherwise all numbers are 0, all strings are empty and
            // Pointer is unchanged.
            if (Data.Length >= Pointer + 4)
            {
                Mid = DataConverter.BytesToUInt(Data, ref Pointer);
                Uid = DataConverter.BytesToUInt(Data, ref Pointer);
                IId = DataConverter.BytesToUInt(Data, ref Pointer);
                Name1 = DataConverter.BytesToMString(Data, ref Pointer);
                Name2 = DataConverter.BytesToMString(Data, ref Pointer);
                MName = DataConverter.BytesToMString(Data, ref Pointer);
                UserMaschineName = DataConverter.BytesToMString(Data, ref Pointer);
                IP = DataConverter.BytesToMString(Data, ref Pointer);
                App = DataConverter.BytesToMString(Data, ref Pointer);
                AppVersion = DataConverter.BytesToMString(Data, ref Pointer);
            }
        }
        public string ToHumanReadableString()
        {
            // MName is printed before Name1 and Name2, which differs from the wire order but has
            // no effect on encoding.
            return "[UploadInfo] Mid: " + Mid + ", Uid: " + Uid + ", IId: " + IId + ", MName: " + MName + ", Name1: " + Name1 + ", Name2: " + Name2 + ", UserMaschineName: " + UserMaschineName + ", IP: " + IP + ", App: " + App + ", AppVersion: " + AppVersion;
        }
        public byte[] GetSendData()
        {
            // The nested AppendArrays calls write Mid, Uid, IId, Name1, Name2, MName,
            // UserMaschineName, IP, App and AppVersion in exactly the order the constructor reads
            // them. Reordering either side would shift every later field.
            return DataConverter.AppendArrays(DataConverter.AppendArrays(DataConverter.AppendArrays(DataConverter.AppendArrays(DataConverter.AppendArrays(DataConverter.AppendArrays(DataConverter.AppendArrays(DataConverter.AppendArrays(DataConverter.AppendArrays(DataConverter.UIntToBytes(Mid), DataConverter.UIntToBytes(Uid)), DataConverter.UIntToBytes(IId)), DataConverter.MStringToBytes(Name1)), DataConverter.MStringToBytes(Name2)), DataConverter.MStringToBytes(MName)), DataConverter.MStringToBytes(UserMaschineName)), DataConverter.MStringToBytes(IP)), DataConverter.MStringToBytes(App)), DataConverter.MStringToBytes(AppVersion));
        }
    }
}
