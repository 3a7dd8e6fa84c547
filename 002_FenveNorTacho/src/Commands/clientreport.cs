/*
 * Represents a client status report: application name, version and machine name, then build and
 * start dates, then the nested ClientSettings and ReaderState blocks. The constructor reads these
 * parts in that order from a shared buffer. Each nested struct reads its own bytes and moves
 * Pointer on. GetSendData writes the parts back in the same order.
 */
using System;

namespace FenveNor.Tacho.Commands {
	public struct ClientReport {
        public string AppName;
        public string AppVersion;
        public string MachineName;
        public DateTime AppStartTime;
        public DateTime AppBuildDate;
        public FenveNor.Tacho.Commands.ReaderState ReaderState;
        public FenveNor.Tacho.Commands.ClientSettings ClientSettings;

        /// <summary>
        /// With no byte left at Pointer, all fields keep their defaults, including the empty nested
        /// structs.
        /// </summary>
        public ClientReport(Byte[] Data, ref int Pointer) {
            this.MachineName = "";
            this.AppName = "";
            this.AppVersion = "";
            this.AppStartTime = DateTime.MinValue;
            this.AppBuildDate = DateTime.MinValue;
            this.ClientSettings = new ClientSettings();
            this.ReaderState = new ReaderState();

            if (Data.Length >= Pointer + 1) {                
                this.AppName = DataConverter.BytesToMString(Data, ref Pointer);
                this.AppVersion = DataConverter.BytesToMString(Data, ref Pointer);
                this.MachineName = DataConverter.BytesToMString(Data, ref Pointer);
                
                this.AppBuildDate = DataConverter.BytesToDateTimeUtc(Data, ref Pointer);

                this.AppStartTime = DataConverter.BytesToDateTimeUtc(Data,ref Pointer);

                // The settings must be read before the reader state, because each block follows
                // the bytes of the previous one with no separator.
                this.ClientSettings = new ClientSettings(Data, ref Pointer);

                this.ReaderState = new ReaderState(Data, ref Pointer);
            }
        }

        public string ToMinHumanReadableString() {
            return "AppName: [" + this.AppName + "] AppVersion: [" + this.AppVersion
                   + "] AppBuildDate: [" + this.AppBuildDate + "] MachineName: [" + this.MachineName + "] AppStartTime: [" + this.AppStartTime + "],"
                   + " ClientSettings: " + this.ClientSettings.ToMinHumanReadableString()
                   + ", ReaderState: " + this.ReaderState.ToMinHumanReadableString();
        }

        public string ToHumanReadableString() {
            return "[ClientReport] " + ToMinHumanReadableString();
        }

        /// <summary>
        /// The nested AppendArrays calls join the parts from the innermost outward. This gives
        /// AppName, AppVersion, MachineName, AppBuildDate, AppStartTime, ClientSettings and then
        /// ReaderState, the same order the constructor reads them.
        /// </summary>
        public Byte[] GetSendData() {
            return DataConverter.AppendArrays(DataConverter.AppendArrays(DataConverter.AppendArrays(DataConverter.AppendArrays(DataConverter.AppendArrays(DataConverter.AppendArrays(
                    DataConverter.MStringToBytes(AppName),
                    DataConverter.MStringToBytes(AppVersion)),
                    DataConverter.MStringToBytes(MachineName)),
                    DataConverter.DateTimeToBytes(AppBuildDate)),
                    DataConverter.DateTimeToBytes(AppStartTime)),
                    ClientSettings.GetSendData()),
                    ReaderState.GetSendData());
        }
    }
}
