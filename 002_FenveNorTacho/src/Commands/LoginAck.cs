/*
 * Decodes and encodes a login acknowledgement. The parts are one flag byte expanded into four
 * boolean rights, two uint ids, five strings read with BytesToMString, and two group lists each
 * preceded by a ushort count. The constructor reads these parts in that order. GetSendData writes
 * them back in the same order, rebuilding the flag byte from the booleans. Each GroupName reads
 * and writes its own bytes and moves the shared Pointer on.
 */
using System;
using System.Collections.Generic;

namespace FenveNor.Tacho.Commands {
	public struct LoginAck {
        public uint Mid;
        public uint Uid;
        public string MN;
        public string N1;
        public string N2;
        public string Email;
        public string RefNo;
        public bool AnyVehicle;
        public List<GroupName> VehicleGroups;
        public bool AnyAssistant;
        public List<GroupName> AssistantGroups;
        public bool AllowRMTacho;
        public bool AllowT2W;

        /// <summary>
        /// Defaults are set first, so fewer than four bytes left at Pointer yields an
        /// acknowledgement with no rights, zero ids, empty strings and empty group lists.
        /// </summary>
        public LoginAck(Byte[] Data, ref int Pointer) {
            this.AllowT2W = false;
            this.AllowRMTacho = false;
            this.AnyAssistant = false;
            this.AnyVehicle = false;
            this.Mid = 0;
            this.Uid = 0;
            this.MN = "";
            this.N1 = "";
            this.N2 = "";
            this.Email = "";
            this.RefNo = "";
            this.VehicleGroups = new List<GroupName>();
            this.AssistantGroups = new List<GroupName>();

            if (Data.Length >= Pointer + 4) {
                // Only the four known bits become booleans. Any other bit in this byte is dropped
                // and is not sent back by GetSendData.
                byte flags = Data[Pointer];
                Pointer += 1;

                if (FlagHelper.IsSet((TLoginAckFlags)flags, TLoginAckFlags.AnyVehicle))
                    this.AnyVehicle = true;

                if (FlagHelper.IsSet((TLoginAckFlags)flags, TLoginAckFlags.AnyAssistant))
                    this.AnyAssistant = true;

                if (FlagHelper.IsSet((TLoginAckFlags)flags, TLoginAckFlags.AllowRMTacho))
                    this.AllowRMTacho = true;

                if (FlagHelper.IsSet((TLoginAckFlags)flags, TLoginAckFlags.AllowT2W))
                    this.AllowT2W = true;

                // From here on, no length check is made before each read.
                this.Mid = DataConverter.BytesToUInt(Data, ref Pointer);
                this.Uid = DataConverter.BytesToUInt(Data, ref Pointer);
                this.MN = DataConverter.BytesToMString(Data, ref Pointer);
                this.N1 = DataConverter.BytesToMString(Data, ref Pointer);
                this.N2 = DataConverter.BytesToMString(Data, ref Pointer);
                this.Email = DataConverter.BytesToMString(Data, ref Pointer);
                this.RefNo = DataConverter.BytesToMString(Data, ref Pointer);

                // A count of 0 reads no entries. Each GroupName moves Pointer past its own bytes,
                // so the second count is found only after all vehicle groups are consumed.
                int groupcount = DataConverter.BytesToUShort(Data, ref Pointer);
                if (groupcount > 0) {
                    for (int i = 0; i < groupcount; i++) {
                        this.VehicleGroups.Add(new GroupName(Data, ref Pointer));
                    }
                }
                
                // The assistant group count follows directly after the last vehicle group.
                groupcount = DataConverter.BytesToUShort(Data,ref Pointer);
                
                if (groupcount > 0) {
                    for (int i = 0; i < groupcount; i++) {
                        AssistantGroups.Add(new GroupName(Data, ref Pointer));
                    }
                }
            }
        }

        public Byte[] GetSendData() {
            // The flag byte is built only from the four booleans. For example, AnyVehicle and
            // AllowT2W set to true give TLoginAckFlags.AnyVehicle | TLoginAckFlags.AllowT2W.
            TLoginAckFlags loginFlags = TLoginAckFlags.None;
            if (AnyVehicle)
                loginFlags |= TLoginAckFlags.AnyVehicle;

            if (AnyAssistant)
                loginFlags |= TLoginAckFlags.AnyAssistant;

            if (AllowRMTacho)
                loginFlags |= TLoginAckFlags.AllowRMTacho;

            if (AllowT2W)
                loginFlags |= TLoginAckFlags.AllowT2W;

            Byte[] data = new Byte[] { (byte)loginFlags };
            data = DataConverter.AppendArrays(data, DataConverter.UIntToBytes(Mid));
            data = DataConverter.AppendArrays(data, DataConverter.UIntToBytes(Uid));
            data = DataConverter.AppendArrays(data, DataConverter.MStringToBytes(MN));
            data = DataConverter.AppendArrays(data, DataConverter.MStringToBytes(N1));
            data = DataConverter.AppendArrays(data, DataConverter.MStringToBytes(N2));
            data = DataConverter.AppendArrays(data, DataConverter.MStringToBytes(Email));
            data = DataConverter.AppendArrays(data, DataConverter.MStringToBytes(RefNo));

            // Counts are written as ushort, so each list must hold at most 65535 groups for its
            // count to describe it. The entries follow their count directly, as the constructor
            // expects.
            data = DataConverter.AppendArrays(data, DataConverter.UShortToBytes((ushort)this.VehicleGroups.Count));

            foreach (GroupName g in this.VehicleGroups) {
                data = DataConverter.AppendArrays(data, g.GetSendData());
            }

            data = DataConverter.AppendArrays(data, DataConverter.UShortToBytes((ushort)this.AssistantGroups.Count));

            foreach (GroupName g in this.AssistantGroups) {
                data = DataConverter.AppendArrays(data, g.GetSendData());
            }

            return data;
        }

        public string ToHumanReadableString() {
            string s = "[LoginAck] Mid: " + Mid + ", Uid: " + Uid + ", ManName: " + MN + ", Name1: " + N1 + ", Name2: " + N2 + ", Email: " + Email + ", RefNo: " + RefNo;
            // Only rights that are true are listed, each surrounded by spaces.
            s += " Rights[" + (AnyVehicle ? " AnyVehicle " : "") + (AnyAssistant ? " AnyAssistant " : "") + (AllowRMTacho ? " AllowRMTacho " : "") + (AllowT2W ? " AllowT2W " : "") + "]";

            foreach (GroupName g in this.VehicleGroups) {
                s += " [VehicleGroup] " + g.ToMinHumanReadableString();
            }

            foreach (GroupName g in this.AssistantGroups) {
                s += " [AssistantGroup] " + g.ToMinHumanReadableString();
            }

            return s;
        }
    }
}
