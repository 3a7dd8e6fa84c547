/*
 * Pairs a UInt32 Id with an M-string name. Both are read in that order from a shared buffer at
 * Pointer and written in the same order by GetSendData.
 */
using FenveNor.Tacho;
using System;

namespace FenveNor.Tacho.Commands
{
    public struct GroupName
    {
        public UInt32 Id;
        public String Name;
        public GroupName(byte[] Data, ref int Pointer)
        {
            Id = 0;
            Name = "";
            // Only one remaining byte is checked before both fields are read. With none left, Id
            // stays 0, Name stays empty and Pointer is unchanged.
            if (Data.Length >= Pointer + 1)
            {
                Id = DataConverter.BytesToUInt(Data, ref Pointer);
                Name = DataConverter.BytesToMString(Data, ref Pointer);
            }
        }
        public string ToHumanReadableString()
        {
            return "[GroupName] Id: [" + Id + "] Name: " + Name;
        }
        public string ToMinHumanReadableString()
        {
            return "Id: [" + Id + "] Name: " + Name;
        }
        public byte[] GetSendData()
        {
            return DataConverter.AppendArrays(DataConverter.UIntToBytes(Id), DataConverter.MStringToBytes(Name));
        }
    }
}
