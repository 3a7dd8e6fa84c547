using System;
using System.Collections.Generic;

namespace FenveNor.Tacho.Commands {
	public struct ReadOutVehicleRow {
        public uint Id;
        public DownloadMode DownloadMode;

        public ReadOutVehicleRow(Byte[] Data, ref int Pointer) {
            this.Id = 0;
            this.DownloadMode = DownloadMode.None;

            if (Data.Length >= Pointer + 1) {
                this.Id = DataConverter.BytesToUInt(Data, ref Pointer);
                this.DownloadMode = (DownloadMode)Data[Pointer];
                Pointer += 1;
            }
        }

        public string ToHumanReadableString() {
            return "[VehicleRow] " + ToMinHumanReadableString();
        }

        public string ToMinHumanReadableString() {
            return "Id: [" + Id + "] Flags[" + DownloadMode + "]";
        }

        public Byte[] GetSendData() {
            return DataConverter.AppendArrays(DataConverter.UIntToBytes(Id), new Byte[] { (byte)DownloadMode });
        }

    }
    public struct ReadOutVehicle {
        public List<ReadOutVehicleRow> Vehicles;

        public ReadOutVehicle(Byte[] Data, ref int Pointer) {
            Vehicles = new List<ReadOutVehicleRow>();

            if (Data.Length >= Pointer + 1) {
                int count = DataConverter.BytesToUShort(Data, ref Pointer);
                if (count > 0) {
                    for (int i = 0; i < count; i++) {
                        Vehicles.Add(new ReadOutVehicleRow(Data, ref Pointer));
                    }
                }
            }
        }

        public Byte[] GetSendData() {
#if !PocketPC
            System.Diagnostics.Debug.Assert(Vehicles.Count <= ushort.MaxValue);
#endif

            Byte[] data = DataConverter.UShortToBytes((ushort)Vehicles.Count);

            foreach (ReadOutVehicleRow v in Vehicles) {
                data = DataConverter.AppendArrays(data, v.GetSendData());
            }

            return data;
        }

        public string ToMinHumanReadableString() {
            string s = "Vehicles: " + Vehicles.Count;

            int c = 0;
            foreach (ReadOutVehicleRow v in Vehicles) {
                s += " [Vehicle " + c + "] " + v.ToMinHumanReadableString();
                c++;
            }

            return s;
        }

        public string ToHumanReadableString() {
            return "[ReadOutVehicle] " + ToMinHumanReadableString();
        }
    }
}
