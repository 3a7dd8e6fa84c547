/*
 * Decodes and encodes one assistant record from a shared byte array, at a caller-owned position
 * that each read moves forward. The constructor first reads a fixed header: id, name, position
 * text, a salutation byte and a flag byte. The flag bits then select up to three optional blocks,
 * and four dates follow. GetSendData writes the same order, but it derives the flag bits from
 * which strings are filled. The text methods list only fields that hold a value, and ToNew hands
 * the record to the newer Assistant type.
 */
using System;

namespace FenveNor.Tacho.Commands {
	public struct Assistant {
        public uint Id;
        public string Name;
        public string Number;
        public DriverFlag Flags;
        public string DriverLicense;
        public string DriverLicenseTag;
        public int DriverLicenseTagInterval;
        public DateTime DriverLicenseTagLastRead;
        public string Pos;
        public Salut Salut;
        public DateTime LastRead;
        public DateTime NextRead;
        public DateTime Birthday;
        public DateTime Since;
        public DateTime cardExpiryDate;

        /// <summary>
        /// Every field gets a default first because a struct constructor must assign them all. If
        /// no byte remains at Pointer, the record keeps these defaults and Pointer does not move.
        /// </summary>
        public Assistant(Byte[] Data, ref int Pointer) {
            this.Id = 0;
            this.Name = "";
            this.Number = "";
            this.Flags = DriverFlag.None;
            this.DriverLicense = "";
            this.DriverLicenseTag = "";
            this.DriverLicenseTagInterval = 0;
            this.DriverLicenseTagLastRead = DateTime.MinValue;
            this.LastRead = DateTime.MinValue;
            this.NextRead = DateTime.MinValue;
            this.cardExpiryDate = DateTime.MinValue;
            this.Birthday = DateTime.MinValue;
            this.Since = DateTime.MinValue;
            this.Pos = "";
            this.Salut = Salut.None;

            // At least one byte must remain at Pointer. After this check, no further length test
            // is made before each read.
            if (Data.Length >= Pointer + 1) {
                Id = DataConverter.BytesToUInt(Data, ref Pointer);
                Name = DataConverter.BytesToSString(Data, ref Pointer);
                this.Pos = DataConverter.BytesToMString(Data, ref Pointer);
                this.Salut = (Salut)Data[Pointer];
                Pointer += 1;

                // The flag byte decides which optional blocks follow, so it is read before them.
                // The blocks must be read in this order to match GetSendData.
                this.Flags = (DriverFlag)Data[Pointer];
                Pointer += 1;

                if (FlagHelper.IsSet(Flags, DriverFlag.DriverCard)) {
                    Number = DataConverter.BytesToMString(Data, ref Pointer);
                    this.cardExpiryDate = DataConverter.BytesToDateTimeUtc(Data, ref Pointer);
                }

                if (FlagHelper.IsSet(Flags, DriverFlag.DriverLicense)) {
                    this.DriverLicense = DataConverter.BytesToMString(Data, ref Pointer);
                }

                if (FlagHelper.IsSet(Flags, DriverFlag.DriverLicenseTag)) {
                    // The interval takes a single byte, so it is always 0 to 255 when read.
                    this.DriverLicenseTagInterval = Data[Pointer];
                    Pointer += 1;
                    this.DriverLicenseTagLastRead = DataConverter.BytesToDateTimeUtc(Data, ref Pointer);
                    this.DriverLicenseTag = DataConverter.BytesToMString(Data, ref Pointer);
                }

                // Datum: Daten über Fahrer
                this.Since = DataConverter.BytesToDateTimeUtc(Data, ref Pointer);
                this.Birthday = DataConverter.BytesToDateTimeUtc(Data, ref Pointer);
                this.LastRead = DataConverter.BytesToDateTimeUtc(Data, ref Pointer);
                this.NextRead = DataConverter.BytesToDateTimeUtc(Data, ref Pointer);
            }
        }

        public string ToHumanReadableString() {
            return "[Assistant] " + ToMinHumanReadableString();
        }

        /// <summary>
        /// Empty strings and dates equal to DateTime.MinValue are left out. For example, a record
        /// holding only Id 5 and Name "A" prints as "Id: [5] Name(None): [A]".
        /// </summary>
        public string ToMinHumanReadableString() {
            return "Id: [" + Id + "] Name(" + this.Salut + "): [" + Name + "]"
                       + ((!string.IsNullOrEmpty(Pos)) ? " Pos: [" + Pos + "]" : "")
                       + ((!string.IsNullOrEmpty(Number)) ? " Number: [" + Number + "]" : "")
                       + ((!string.IsNullOrEmpty(DriverLicense)) ? " DriverLicense: [" + DriverLicense + "]" : "")
                       + ((!string.IsNullOrEmpty(DriverLicenseTag)) ? " DriverLicenseTag: [" + DriverLicenseTag + ", x" + DriverLicenseTagInterval + "d, " + DriverLicenseTagLastRead + "]" : "")
                       + ((Since > DateTime.MinValue) ? ", Since: " + Since : "")
                       + ((Birthday > DateTime.MinValue) ? ", Birthday: " + Birthday : "")
                       + ((LastRead > DateTime.MinValue) ? ", LastRead: " + LastRead : "")
                       + ((NextRead > DateTime.MinValue) ? ", NextRead: " + NextRead : "")
                       + ((cardExpiryDate > DateTime.MinValue) ? ", cardExpiryDate: " + cardExpiryDate : "");
        }

        /// <summary>
        /// The conversion is delegated entirely to NCommands.Assistant.From.
        /// </summary>
        public NCommands.Assistant ToNew() {
            return FenveNor.Tacho.NCommands.Assistant.From(this);
        }

        /// <summary>
        /// Writes the fields in exactly the order the constructor reads them, so the output can be
        /// decoded back by it.
        /// </summary>
        public Byte[] GetSendData() {
            // The flags sent are rebuilt from the string fields instead of taken from Flags, so a
            // block is written only when its string is non-empty. For example, an empty Number
            // drops both Number and cardExpiryDate, even if Flags has DriverCard set.
            DriverFlag rebuild = RebuildFlags();

            Byte[] data = DataConverter.UIntToBytes(Id);
            data = DataConverter.AppendArrays(data, DataConverter.SStringToBytes(Name));
            data = DataConverter.AppendArrays(data, DataConverter.MStringToBytes(Pos));
            data = DataConverter.AppendArrays(data, new Byte[] { (byte)Salut, (byte)rebuild });

            if (FlagHelper.IsSet(rebuild, DriverFlag.DriverCard)) {
                data = DataConverter.AppendArrays(data, DataConverter.MStringToBytes(Number));
                data = DataConverter.AppendArrays(data, DataConverter.DateTimeToBytes(this.cardExpiryDate));
            }

            if (FlagHelper.IsSet(rebuild, DriverFlag.DriverLicense)) {
                data = DataConverter.AppendArrays(data, DataConverter.MStringToBytes(DriverLicense));
            }

            if (FlagHelper.IsSet(rebuild, DriverFlag.DriverLicenseTag)) {
                // Values that do not fit in one byte are replaced with 0 and stored back in the
                // field. For example, an interval of 300 is sent as 0 rather than cut down to 44.
                if (DriverLicenseTagInterval < 0 || DriverLicenseTagInterval > 255)
                        DriverLicenseTagInterval = 0;

                data = DataConverter.AppendArrays(data, new Byte[] { (byte)DriverLicenseTagInterval });

                data = DataConverter.AppendArrays(data, DataConverter.DateTimeToBytes(DriverLicenseTagLastRead));
                data = DataConverter.AppendArrays(data, DataConverter.MStringToBytes(DriverLicenseTag));
            }

            data = DataConverter.AppendArrays(data, DataConverter.DateTimeToBytes(Since));
            data = DataConverter.AppendArrays(data, DataConverter.DateTimeToBytes(Birthday));
            data = DataConverter.AppendArrays(data, DataConverter.DateTimeToBytes(LastRead));
            data = DataConverter.AppendArrays(data, DataConverter.DateTimeToBytes(NextRead));
                        
            return data;
        }

        /// <summary>
        /// DriverCard is set when Number is non-empty, DriverLicense when DriverLicense is, and
        /// DriverLicenseTag when DriverLicenseTag is. Any other bits in Flags are not carried over.
        /// </summary>
        private DriverFlag RebuildFlags() {
            DriverFlag f = DriverFlag.None;

            if (!string.IsNullOrEmpty(Number)) f |= DriverFlag.DriverCard;
            if (!string.IsNullOrEmpty(DriverLicense)) f |= DriverFlag.DriverLicense;
            if (!string.IsNullOrEmpty(DriverLicenseTag)) f |= DriverFlag.DriverLicenseTag;

            return f;
        }

        /// <summary>
        /// Matching ignores case through ToUpper. Null, empty or unmatched text leaves Salut at
        /// None, because Salut is reset before the switch.
        /// </summary>
        public void FormatSalut(string salutstring) {
            this.Salut = Salut.None;

            if (!string.IsNullOrEmpty(salutstring)) {
                switch (salutstring.ToUpper()) {
                    case "MR":
                        this.Salut = Salut.Mr;
                        break;

                    case "MRS":
                        this.Salut = Salut.Mrs;
                        break;

                    case "MS":
                        this.Salut = Salut.Mrs;
                        break;
                }
            }
        }
    }
}
