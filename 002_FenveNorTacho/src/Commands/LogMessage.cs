/*
 * Carries one log entry: a flag byte, a level byte and a date, then an optional function name,
 * line number and position block, and finally free message text. The flag bits choose which
 * optional parts are present. The constructor and GetSendData handle the parts in the same order
 * and test the same flags, so a field appears in the bytes only when its flag is set. The message
 * text has no length prefix and runs to the end of the buffer, so a LogMessage can only be the
 * last item.
 */
using System;

namespace FenveNor.Tacho.Commands {
	public struct LogMessage {
        public LogMessageFlags Flags;
        public LogMessageLevel Level;
        public DateTime Date;
        public string Function;
        public uint Line;
        public double Lat;
        public double Lng;
        public ushort Speed;
        public ushort Direction;
        public string Message;

        public LogMessage(Byte[] Data, ref int Pointer) {
            this.Flags = LogMessageFlags.None;
            this.Level = LogMessageLevel.None;
            this.Date = DateTime.MinValue;
            this.Line = 0;
            this.Lat = 0;
            this.Lng = 0;
            this.Speed = 0;
            this.Direction = 0;
            this.Message = "";
            this.Function = "";

            // At least four bytes must remain. Otherwise every field keeps its default and Pointer
            // does not move.
            if (Data.Length >= Pointer + 4) {
                this.Flags = (LogMessageFlags)Data[Pointer];
                Pointer += 1;
                
                this.Level = (LogMessageLevel)Data[Pointer];
                Pointer += 1;

                this.Date = DataConverter.ByteUnixTime2000ToDateTime(Data, ref Pointer);

                if (FlagHelper.IsSet(this.Flags, LogMessageFlags.Function)) {
                    this.Function = DataConverter.BytesToMString(Data, ref Pointer);
                }

                if (FlagHelper.IsSet(this.Flags, LogMessageFlags.Line)) {
                    this.Line = DataConverter.BytesToUInt(Data, ref Pointer);
                }

                if (FlagHelper.IsSet(this.Flags, LogMessageFlags.Location)) {
                    // The helper returns latitude at index 0 and longitude at index 1. The speed
                    // and direction values follow directly after them.
                    double[] i = DataConverter.BytesToDoubleWGSD2(Data, ref Pointer);
                    this.Lat = i[0];
                    this.Lng = i[1];

                    this.Speed = DataConverter.BytesToUShort(Data, ref Pointer);
                    this.Direction = DataConverter.BytesToUShort(Data, ref Pointer);
                }

                // All remaining bytes become the message, decoded with Encoding.Default, the same
                // encoding GetSendData uses. Pointer is not moved past the text, so nothing can
                // follow it.
                if (Data.Length > Pointer) {
                    this.Message = System.Text.Encoding.Default.GetString(Data, Pointer, Data.Length - Pointer);
                }
            }
        }

        public string ToHumanReadableString() {
            string s = "[LogMessage] Flags: [" + Flags + "] Level: " + Level + ", Date: " + Date;

            // Each optional part is printed only when its flag is set, even if the field itself
            // holds a value.
            if (FlagHelper.IsSet(Flags, LogMessageFlags.Function)) s += ", Function: " + Function;
            if (FlagHelper.IsSet(Flags, LogMessageFlags.Line)) s += ", Line: " + Line;

            if (FlagHelper.IsSet(Flags, LogMessageFlags.Location)) {
                // Commas are replaced with dots, so a culture with a decimal comma still prints
                // 52,5 as 52.5.
                s += ", Location: " +
                         "[Lat: " + Lat.ToString().Replace(",", ".") +
                         ",  Lng: " + Lng.ToString().Replace(",", ".") +
                         ", Speed: " + Speed +
                         ", Direction: " + Direction + "]";
            }

            s += ", Message: [" + Message + "]";

            return s;
        }

        /// <summary>
        /// Fields whose flag is not set are skipped even if filled, so Flags must be set before
        /// sending. The message goes last, with no length in front of it.
        /// </summary>
        public Byte[] GetSendData() {
            Byte[] data = new Byte[] {
                (Byte)Flags,
                (Byte)Level
            };

            data = DataConverter.AppendArrays(data, DataConverter.DateTime2000ByteToUnixTime(Date));

            if (FlagHelper.IsSet(Flags, LogMessageFlags.Function))
                data = DataConverter.AppendArrays(data, DataConverter.MStringToBytes(Function));

            if (FlagHelper.IsSet(Flags, LogMessageFlags.Line))
                data = DataConverter.AppendArrays(data, DataConverter.UIntToBytes(Line));

            if (FlagHelper.IsSet(Flags, LogMessageFlags.Location)) {
                data = DataConverter.AppendArrays(data, DataConverter.Double2ToBytesWGSD(Lat, Lng));
                data = DataConverter.AppendArrays(data, DataConverter.setUbytes_2(Speed, true));
                data = DataConverter.AppendArrays(data, DataConverter.setUbytes_2(Direction, true));
            }
                        
            data = DataConverter.AppendArrays(data, System.Text.Encoding.Default.GetBytes(Message));

            return data;
        }
    }
}
