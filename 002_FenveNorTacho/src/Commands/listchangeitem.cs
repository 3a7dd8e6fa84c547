/*
 * Holds one change entry that is an Assistant, a Vehicle or a VehicleFastUpdate, chosen by a
 * leading type byte. The constructor reads the type and then only the matching payload, so the
 * other two fields keep their empty defaults. GetSendData writes the type byte followed by that
 * payload, and both text methods pick their output by the type.
 */
using System;

namespace FenveNor.Tacho.Commands {
    public struct  ListChangeItem {
        public ChangeItemType Type;
        public FenveNor.Tacho.Commands.Vehicle Vehicle;
        public FenveNor.Tacho.Commands.Assistant Assistant;
        public VehicleFastUpdate VehicleFast;

        public ListChangeItem(Byte[] Data, ref int Pointer) {
            this.Type = ChangeItemType.None;
            this.Vehicle = new Vehicle();
            this.Assistant = new Assistant();
            this.VehicleFast = new VehicleFastUpdate();

            // For a type byte with no matching case, only that one byte is consumed. This still
            // moves Pointer forward, so the read loop in ItemListChange keeps progressing.
            if (Data.Length >= Pointer + 1) {
                this.Type = (ChangeItemType)Data[Pointer];
                Pointer += 1;

                if (this.Type == ChangeItemType.Assistant) {
                    this.Assistant = new Assistant(Data, ref Pointer);
                }

                if (this.Type == ChangeItemType.Vehicle) {
                    this.Vehicle = new Vehicle(Data, ref Pointer);
                }

                if (this.Type == ChangeItemType.VehicleFast) {
                    this.VehicleFast = new VehicleFastUpdate(Data, ref Pointer);
                }
            }
        }

        public string ToHumanReadableString() {
            switch (this.Type) {
                case ChangeItemType.None:
                    return "NONE";

                case ChangeItemType.Vehicle:
                    return this.Vehicle.ToHumanReadableString();

                case ChangeItemType.VehicleFast:
                    return this.VehicleFast.ToHumanReadableString();

                case ChangeItemType.Assistant:
                    return this.Assistant.ToHumanReadableString();

                default:
                    // Any type value outside the four listed cases ends up here.
                    return "WTF?";
            }
        }

        public string ToMinHumanReadableString() {
            switch (this.Type) {
                case ChangeItemType.None:
                    return "NONE";

                case ChangeItemType.Vehicle:
                    return this.Vehicle.ToMinHumanReadableString();

                case ChangeItemType.VehicleFast:
                    return this.VehicleFast.ToMinHumanReadableString();

                case ChangeItemType.Assistant:
                    return this.Assistant.ToMinHumanReadableString();

                default:
                    return "WTF?";
            }
        }

        /// <summary>
        /// For None or any unlisted type, an empty array is returned. The entry is then left out of
        /// the sent data entirely, type byte included.
        /// </summary>
        public Byte[] GetSendData() {
            if (this.Type == ChangeItemType.Assistant) {
                return DataConverter.AppendArrays(new Byte[] { (byte)this.Type }, this.Assistant.GetSendData());
            } else if (this.Type == ChangeItemType.Vehicle) {
                return DataConverter.AppendArrays(new Byte[] { (byte)this.Type }, this.Vehicle.GetSendData());
            } else if (this.Type == ChangeItemType.VehicleFast) {
                return DataConverter.AppendArrays(new Byte[] { (byte)this.Type }, this.VehicleFast.GetSendData());
            }
            return new Byte[0];
        }
    }
}
