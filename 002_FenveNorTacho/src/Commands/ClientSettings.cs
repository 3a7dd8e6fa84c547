using System;
using System.Collections.Generic;

namespace FenveNor.Tacho.Commands {
	public struct ClientSettings {
        public ClientSettingsFlags OnOffSettings;
        public List<ClientReader> Readers;

        public ClientSettings(Byte[] Data, ref int Pointer) {
            OnOffSettings = ClientSettingsFlags.None;
            Readers = new List<ClientReader>();

            if (Data.Length >= Pointer + 1) {
                OnOffSettings = (ClientSettingsFlags)Data[Pointer];
                Pointer += 1;

                int c = DataConverter.BytesToUShort(Data, ref Pointer);
                if (c > 0) {
                    for (int i = 0; i < c; i++) {
                        Readers.Add(new ClientReader(Data, ref Pointer));
                    }
                }
            }
        }

        public Byte[] GetSendData() {
#if !PocketPC
            System.Diagnostics.Debug.Assert(Readers.Count <= ushort.MaxValue);
#endif
            Byte[] data = DataConverter.AppendArrays(new Byte[] {(byte) OnOffSettings}, DataConverter.UShortToBytes((ushort)Readers.Count));

            foreach (ClientReader r in Readers) {
                data = DataConverter.AppendArrays(data, r.GetSendData());
            }

            return data;
        }

        public string ToMinHumanReadableString() {
            string s = "OnOffSettings: [" + this.OnOffSettings + "] Readers: " + this.Readers.Count;

            int c = 0;
            foreach (ClientReader r in Readers) {
                s += " [Reader " + c + "] " + r.ToMinHumanReadableString();
                c++;
            }

            return s;
        }

        public string ToHumanReadableString() {
            return "[ClientSettings] " + ToMinHumanReadableString();
        }
    }
}
