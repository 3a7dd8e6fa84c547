/*
 * Describes a reader event: a key, the reader's settings, an event type byte, and then a payload
 * that depends on that type. The constructor and GetSendData handle the same layout. Only
 * ReaderState, RFIDTag and ReaderFileUpload carry a payload, and any other type ends the event
 * right after the type byte.
 */
using System;

namespace FenveNor.Tacho.Commands {
	[Serializable]
    public struct ReaderStateEvent {
        public string ReaderKey;
        public string RFIDTag;
        public ReaderStateEventType Type;
        public ClientReader Reader;
        public ReaderStateRow State;
        public bool FileState;
        public UploadFile File;

        /// <summary>
        /// Every field is set first, so an empty remainder leaves a None event and Pointer
        /// unchanged.
        /// </summary>
        public ReaderStateEvent(Byte[] Data, ref int Pointer) {
            this.RFIDTag = "";
            this.ReaderKey = "";
            this.Reader = new ClientReader();
            this.State = new ReaderStateRow();
            this.File = new UploadFile();
            this.FileState = false;
            this.Type = ReaderStateEventType.None;

            if (Data.Length >= Pointer + 1) {
                this.ReaderKey = DataConverter.BytesToSString(Data, ref Pointer);
                this.Reader = new ClientReader(Data, ref Pointer);

                // The type byte is read only after ClientReader has consumed its bytes, because it
                // selects which payload follows.
                this.Type = (ReaderStateEventType)Data[Pointer];
                Pointer += 1;

                if (this.Type == ReaderStateEventType.ReaderState) {
                    this.State = new ReaderStateRow(Data, ref Pointer);
                }

                if (this.Type == ReaderStateEventType.RFIDTag) {
                    this.RFIDTag = DataConverter.BytesToSString(Data, ref Pointer);
                }

                if (this.Type == ReaderStateEventType.ReaderFileUpload) {
                    // Only the value 1 counts as true, and any other byte reads as false.
                    // GetSendData writes back either 1 or 0.
                    this.FileState = (Data[Pointer] == 0x1);
                    Pointer += 1;
                    this.File = new UploadFile(Data, ref Pointer);
                }
            }
        }

        public string ToHumanReadableString() {
            return "[ReaderStateEvent] " + ToMinHumanReadableString();
        }

        /// <summary>
        /// The file upload state and file are not part of this text. The reader is shown after the
        /// type-specific part.
        /// </summary>
        public string ToMinHumanReadableString() {
            string s = "ReaderKey: " + ReaderKey + ", Type: " + Type;
            if (Type == ReaderStateEventType.ReaderState) s += ", ReaderState: " + State.ToMinHumanReadableString();
            if (Type == ReaderStateEventType.RFIDTag) s += ", RFIDTag: " + RFIDTag;

            s += ", Reader: " + Reader.ToMinHumanReadableString();

            return s;
        }

        public Byte[] GetSendData() {
            Byte[] data = DataConverter.SStringToBytes(ReaderKey);
            data = DataConverter.AppendArrays(data, Reader.GetSendData());
            data = DataConverter.AppendArrays(data, new Byte[] { (byte)Type });

            if (Type == ReaderStateEventType.ReaderState) {
                data = DataConverter.AppendArrays(data, State.GetSendData());
            }

            if (Type == ReaderStateEventType.RFIDTag) {
                data = DataConverter.AppendArrays(data, DataConverter.SStringToBytes(RFIDTag));
            }

            if (Type == ReaderStateEventType.ReaderFileUpload) {
                data = DataConverter.AppendArrays(data, new Byte[] {(byte)(FileState ? 0x1 : 0x0)});
                data = DataConverter.AppendArrays(data, File.GetSendData());
            }

            return data;
        }
    }
}
