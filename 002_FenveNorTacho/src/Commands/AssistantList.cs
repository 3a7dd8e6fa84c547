/*
 * Holds a run of Assistant records that fills the rest of a byte buffer. The constructor keeps
 * decoding entries until no byte remains, and GetSendData joins their encodings with no count or
 * length prefix. Because nothing marks the end, this list has to be the last item in its buffer.
 * FromNew and ToNew convert to and from the newer Assistant type one entry at a time.
 */
using System;
using System.Collections.Generic;

namespace FenveNor.Tacho.Commands {
	public struct AssistantList {
        public List<Assistant> Data;
        
        public AssistantList(Byte[] Data, ref int Pointer) {
            this.Data = new List<Assistant>();

            if (Data.Length >= Pointer + 1) {
                do {
                    this.Data.Add(new Assistant(Data, ref Pointer));
                } while (Data.Length >= Pointer + 1);
            }
        }

        public Byte[] GetSendData() {
            Byte[] data = new Byte[0];

            foreach (Assistant v in Data) {
                data = DataConverter.AppendArrays(data, v.GetSendData());
            }

            return data;
        }

        public string ToHumanReadableString() {
            string r = "[AssistantList]";

            int c = 0;
            foreach (Assistant i in Data) {
                r += " [Assistant " + c + "] " + i.ToMinHumanReadableString();
                c++;
            }

            return r;
        }

        /// <summary>
        /// Replaces Data with a fresh list, so a null or empty argument yields an empty list rather
        /// than keeping old entries.
        /// </summary>
        public void FromNew(List<FenveNor.Tacho.NCommands.Assistant> vehicles) {
            Data = new List<Assistant>();

            if (vehicles != null && vehicles.Count > 0) {
                foreach (FenveNor.Tacho.NCommands.Assistant v in vehicles) {
                    Data.Add(v.ToOld());
                }
            }
        }

        public List<FenveNor.Tacho.NCommands.Assistant> ToNew() {
            List<FenveNor.Tacho.NCommands.Assistant> vehicles = new List<FenveNor.Tacho.NCommands.Assistant>();

            foreach (Assistant v in Data) {
                vehicles.Add(v.ToNew());
            }

            return vehicles;
        }
    }
}
