/*
 * Holds TransferConainter items that fill the rest of a buffer. The constructor decodes containers
 * until no byte is left, and GetSendData joins their GetBytes output with no count in front. The
 * text form numbers the items C0, C1 and so on, passing OutData on to each one. With no count or
 * end marker, this has to be the last element in its buffer.
 */
using System;
using System.Collections.Generic;
using FenveNor.Tacho.Container;

namespace FenveNor.Tacho.Commands {
	public struct MultiTransferContainer {
        public List<TransferConainter> Items;

        public MultiTransferContainer(Byte[] Data, ref int Pointer) {
            Items = new List<TransferConainter>();

            if (Data.Length >= Pointer + 1) {
                do {
                    Items.Add(new TransferConainter(Data, ref Pointer));
                } while (Data.Length >= Pointer + 1);
            }
        }

        public Byte[] GetSendData() {
            Byte[] data = new Byte[0];

            foreach (TransferConainter i in Items) {
                data = DataConverter.AppendArrays(data, i.GetBytes());
            }

            return data;
        }

        public string ToHumanReadableString(bool OutData = false) {
            string r = "[MultiTransferContainer]";

            int c = 0;
            foreach (TransferConainter i in Items) {
                r += " [C" + c + "] " + i.ToMinHumanReadableString(OutData);
                c++;
            }

            return r;
        }
    }
}
