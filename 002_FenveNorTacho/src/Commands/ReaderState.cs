using FenveNor.Tacho.NCommands;
using System.Collections.Generic;

namespace FenveNor.Tacho.Commands
{
    /// <summary>
    /// ReaderState struct.
    /// <para>Describre reader states with data.</para>
    /// </summary>
    public struct ReaderState
    {
        /// <summary>
        /// Readers is null on a default struct; ToMinHumanReadableString, GetCompanyCardReader and
        /// GetSendData iterate it without a null check.
        /// </summary>
        public List<ReaderStateRow> Readers;

        /// <summary>
        /// ReaderState from packed data.
        /// </summary>
        /// <param name="Data"></param>
        /// <param name="Pointer"></param>
        public ReaderState(byte[] Data, ref int Pointer)
        {
            Readers = new List<ReaderStateRow>();
            // Two bytes are needed for the ushort reader count that opens the block.
            if ((Data.Length) >= Pointer + 2)
            {
                // The count is read as a ushort, so at most 65535 rows can be described.
                int tCount = DataConverter.BytesToUShort(Data, ref Pointer);
                if (tCount > 0)
                {
                    for (int tDummy = 0; tDummy < tCount; tDummy++)
                    {
                        Readers.Add(new ReaderStateRow(Data, ref Pointer));
                    }
                }
            }
        }

        /// <summary>
        /// Converts to the NCommands row type; a null list gives an empty result.
        /// </summary>
        public List<NCommands.ReaderStateRow> ToNew()
        {
            var ret = new List<NCommands.ReaderStateRow>();
            if (Readers != null)
            {
                foreach (var tRow in Readers)
                {
                    ret.Add(NCommands.ReaderStateRow.From(tRow));
                }
            }

            return ret;
        }

        /// <summary>
        /// A null input gives a state with an empty, non-null reader list.
        /// </summary>
        public static ReaderState From(List<NCommands.ReaderStateRow> data)
        {
            ReaderState ret = new ReaderState
            {
                Readers = new List<ReaderStateRow>()
            };
            if (data != null)
            {
                foreach (var tRow in data)
                {
                    ret.Readers.Add(ReaderStateRow.From(tRow));
                }
            }



            return ret;
        }

        /// <summary>
        /// Create a Human Readable text from Content Data.
        /// </summary>
        /// <returns></returns>
        public string ToMinHumanReadableString()
        {
            var s = "";
            foreach (var tRow in Readers)
            {
                // Rows are separated by single spaces, with none before the first.
                s += (s == "" ? "" : " ") + "[Reader] " + tRow.ToMinHumanReadableString();
            }

            return s;
        }

        /// <summary>
        /// Create a Human Readable text from Content Data.
        /// </summary>
        /// <returns></returns>
        public string ToHumanReadableString()
        {
            return "[ReaderState] " + ToMinHumanReadableString();
        }

        /// <summary>
        /// Get First Company Card Reader from State.
        /// </summary>
        /// <returns></returns>
        public ReaderStateRow GetCompanyCardReader()
        {
            // Only present readers count; the first present company card reader in list order
            // wins.
            foreach (var tRow in Readers)
            {
                if (tRow.IsPresent && tRow.Type == EquipmentType.CompanyCard)
                {
                    return tRow;
                }
            }

            // When none is found, a default row is returned, with Type None and IsPresent false,
            // which callers can test instead of null.
            return new ReaderStateRow();
        }

        /// <summary>
        /// Create Byte array from Content Data.
        /// </summary>
        /// <returns></returns>
        public byte[] GetSendData()
        {
            // The count is cast to ushort; a list longer than 65535 would send a wrong count.
            byte[] tRet = DataConverter.UShortToBytes((ushort)Readers.Count);
            foreach (var tRow in Readers)
            {
                tRet = DataConverter.AppendArrays(tRet, tRow.GetSendData());
            }
            return tRet;
        }
    }

    /// <summary>
    /// One reader entry: a type byte, a flags byte, then EquipmentInfo only when the InfoPresent
    /// flag is set.
    /// </summary>
    public struct ReaderStateRow
    {
        /// <summary>
        /// Type Flags
        /// </summary>
        public EquipmentType Type;

        /// <summary>
        /// Info on Type
        /// </summary>
        public EquipmentInfo Info;
        /// <summary>
        /// Info present
        /// </summary>
        public bool InfoAv;

        public bool IsPresent;
        public bool CurrentReading;

        /// <summary>
        /// ReaderState from packed data.
        /// </summary>
        /// <param name="Data"></param>
        /// <param name="Pointer"></param>
        public ReaderStateRow(byte[] Data, ref int Pointer)
        {
            Type = EquipmentType.None;
            InfoAv = false;
            CurrentReading = false;
            Info = new EquipmentInfo();
            IsPresent = false;
            // The check covers one byte, but two are read: type and flags.
            if ((Data.Length) >= Pointer + 1)
            {
                Type = (EquipmentType)Data[Pointer++];
                var tFlags = (TReaderStateRowFlags)Data[Pointer++];
                IsPresent = tFlags.IsSet(TReaderStateRowFlags.Present);
                CurrentReading = tFlags.IsSet((TReaderStateRowFlags.Reading));
                // Info is parsed only when flagged, and InfoAv records this so GetSendData sets
                // the flag again.
                if (tFlags.IsSet(TReaderStateRowFlags.InfoPresent))
                {
                    InfoAv = true;
                    Info = new EquipmentInfo(Data, ref Pointer);
                }
            }
        }

        /// <summary>
        /// Info is copied only when the source says it would be serialised; otherwise the defaults
        /// stay.
        /// </summary>
        public static ReaderStateRow From(NCommands.ReaderStateRow data)
        {
            var ret = new ReaderStateRow();
            ret.Type = data.Type;
            ret.IsPresent = data.IsPresent;
            ret.CurrentReading = data.CurrentReading;
            ret.Info = new EquipmentInfo();
            ret.InfoAv = false;
            if (data.ShouldSerializeInfo())
            {
                ret.Info = EquipmentInfo.From(data.Info);
                ret.InfoAv = true;
            }

            return ret;
        }

        /// <summary>
        /// Create a Human Readable text from Content Data.
        /// </summary>
        /// <returns></returns>
        public string ToHumanReadableString()
        {
            return "[ReaderStateRow] " + ToMinHumanReadableString();
        }

        /// <summary>
        /// Create a Human Readable text from Content Data.
        /// </summary>
        /// <returns></returns>
        public string ToMinHumanReadableString()
        {
            var tRet = "IsPresent: " + IsPresent + ", Type: " + Type + ", CurrentReading: " + CurrentReading;
            if (InfoAv)
            {
                tRet += ", Info: " + Info.ToHumanReadableString();
            }



            return tRet;
        }

        /// <summary>
        /// Create Byte array from Content Data.
        /// </summary>
        /// <returns></returns>
        public byte[] GetSendData()
        {
            var tFlags = TReaderStateRowFlags.None;
            if (CurrentReading)
            {
                tFlags |= TReaderStateRowFlags.Reading;
            }

            if (InfoAv)
            {
                tFlags |= TReaderStateRowFlags.InfoPresent;
            }

            if (IsPresent)
            {
                tFlags |= TReaderStateRowFlags.Present;
            }

            // Type is cast to a byte, so only values 0 to 255 survive the round trip.
            var tRet = new[] { (byte)Type, (byte)tFlags };
            if (InfoAv)
            {
                tRet = DataConverter.AppendArrays(tRet, Info.GetSendData());
            }
            return tRet;
        }
    }

    /// <summary>
    /// Equipment Info
    /// </summary>
    public struct EquipmentInfo
    {
        public string Name;

        public string Number;

        /// <summary>
        /// EquipmentInfo from packed data.
        /// </summary>
        /// <param name="Data"></param>
        /// <param name="Pointer"></param>
        public EquipmentInfo(byte[] Data, ref int Pointer)
        {
            Name = "";
            Number = "";
            // Number comes first and Name second, the reverse of the field order; GetSendData
            // keeps the same order.
            if ((Data.Length) >= Pointer + 1)
            {
                Number = DataConverter.BytesToMString(Data, ref Pointer);
                Name = DataConverter.BytesToMString(Data, ref Pointer);
            }
        }

        public static EquipmentInfo From(NCommands.EquipmentInfo data)
        {
            var ret = new EquipmentInfo()
            {
                Number = data.Number,
                Name = data.Name
            };

            return ret;
        }

        /// <summary>
        /// Create a Human Readable text from Content Data.
        /// </summary>
        /// <returns></returns>
        public string ToHumanReadableString()
        {
            return "[EquipmentInfo] " + ToMinHumanReadableString();
        }

        /// <summary>
        /// Create a Human Readable text from Content Data.
        /// </summary>
        /// <returns></returns>
        public string ToMinHumanReadableString()
        {
            return "Number: " + Number + ", Name: " + Name;
        }

        /// <summary>
        /// Create Byte array from Content Data.
        /// </summary>
        /// <returns></returns>
        public byte[] GetSendData()
        {
            // Number then Name, matching the parse order in the constructor.
            return DataConverter.AppendArrays(DataConverter.MStringToBytes(Number), DataConverter.MStringToBytes(Name));
        }
    }
}
