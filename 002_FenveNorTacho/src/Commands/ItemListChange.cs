/*
 * Decodes and encodes a run of ListChangeItem entries that fills the rest of the buffer, with no
 * count prefix. The constructor loops until Pointer reaches the end, and GetSendData simply joins
 * each item's bytes. For that reason, this run has to be the last thing in its buffer.
 */
using System;
using System.Collections.Generic;

namespace FenveNor.Tacho.Commands {
	public struct ItemListChange {
        public List<ListChangeItem> Data;

        public ItemListChange(Byte[] Data, ref int Pointer) {
            this.Data = new List<ListChangeItem>();

            if (Data.Length >= Pointer + 1) {
                do {
                    this.Data.Add(new ListChangeItem(Data, ref Pointer));
                } while (Data.Length >= Pointer + 1);
            }
        }

        public Byte[] GetSendData() {
            Byte[] data = new Byte[0];

            foreach (ListChangeItem i in Data) {
                data = DataConverter.AppendArrays(data, i.GetSendData());
            }

            return data;
        }

        public string ToHumanReadableString() {
            string r = "[ItemListChange]";

            int c = 0;
            foreach (ListChangeItem i in Data) {
                r += " [Item " + c + "] " + i.ToMinHumanReadableString();
                c++;
            }

            return r;
        }
    }
}
