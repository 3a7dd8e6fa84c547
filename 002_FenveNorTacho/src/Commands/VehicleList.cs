/*
 * Carries vehicle records between the byte protocol and the NCommands vehicle model. VehicleList
 * reads Vehicle records back to back until the buffer ends and writes them concatenated with no
 * count, so a serialized list must fill the whole payload it is read from. Vehicle and
 * VehicleFastUpdate share a flags chain: a VehicleFlag byte whose Extended bit brings a
 * VehicleFlag1 byte, whose own Extended bit brings a VehicleFlag2 byte, and whose DriverAv and
 * CoDriverAv bits decide which driver numbers follow. Each constructor and its GetSendData must
 * keep the same field order, and ToNew and FromNew convert to and from the NCommands types.
 */
using FenveNor.Tacho.NCommands;
using System;
using System.Collections.Generic;

namespace FenveNor.Tacho.Commands
{
    /// <summary>
    /// List of Vehicles 
    /// </summary>
    public struct VehicleList
    {
        /// <summary>
        /// Vehicles in wire order; the constructor fills it and GetSendData writes it back in the
        /// same order.
        /// </summary>
        public List<Vehicle> Data;

        /// <summary>
        /// Vehicle List from packed data.
        /// </summary>
        /// <param name="Data"></param>
        /// <param name="Pointer"></param>
        public VehicleList(byte[] Data, ref int Pointer)
        {
            // With no byte left at Pointer the list stays empty and Pointer is unchanged.
            this.Data = new List<Vehicle>();
            if ((Data.Length) >= Pointer + 1)
            {
                // There is no count prefix: each pass parses one Vehicle at Pointer and the loop
                // repeats while any byte remains, so any trailing bytes are taken as the start of
                // another vehicle.
                do
                {
                    this.Data.Add(new Vehicle(Data, ref Pointer));
                } while ((Data.Length) >= Pointer + 1);
            }
        }

        /// <summary>
        /// VehicleList to Normalised data.
        /// </summary>
        /// <returns></returns>
        public List<NCommands.Vehicle> ToNew()
        {
            // Converts each vehicle in list order through Vehicle.ToNew, so positions in the
            // result match positions in Data.
            var tRet = new List<NCommands.Vehicle>();
            foreach (var tRow in Data)
            {
                tRet.Add(tRow.ToNew());
            }

            return tRet;
        }

        /// <summary>
        /// Set from normalised data
        /// </summary>
        /// <param name="vehicles"></param>
        public void FromNew(List<NCommands.Vehicle> vehicles)
        {
            // Replaces the whole list rather than appending to it; a null input leaves an empty
            // list.
            Data = new List<Vehicle>();
            if (vehicles != null)
            {
                foreach (var tRow in vehicles)
                {
                    Data.Add(tRow.ToOld());
                }
            }
        }

        /// <summary>
        /// Create Byte array from Content Data.
        /// </summary>
        /// <returns></returns>
        public byte[] GetSendData()
        {
            // Records are concatenated without count or separator, matching the constructor's
            // read-until-end loop; a null list encodes as zero bytes, which the constructor reads
            // back as an empty list.
            var ret = new byte[0];
            if (Data != null)
            {
                foreach (var tRow in Data)
                {
                    ret = DataConverter.AppendArrays(ret, tRow.GetSendData());
                }
            }

            return ret;
        }

        /// <summary>
        /// Create a Human Readable text from Content Data.
        /// </summary>
        /// <returns></returns>
        public string ToHumanReadableString()
        {
            var tRet = "[VehicleList]";

            if (Data != null)
            {
                // Zero-based position label; two vehicles give "[VehicleList] [Vehicle 0] ...
                // [Vehicle 1] ...".
                int tCount = 0;
                foreach (var tRow in Data)
                {
                    tRet += " [Vehicle " + tCount + "] " + tRow.ToMinHumanReadableString();
                    tCount++;
                }
            }

            return tRet;
        }
    }

    /// <summary>
    /// Vehicle (MultiDrive unit).
    /// </summary>
    public struct Vehicle
    {
        /// <summary>
        /// Vehicle Id
        /// </summary>
        public uint Id;

        /// <summary>
        /// Vehicle name
        /// </summary>
        public string Name;

        /// <summary>
        /// Vehicle registration number
        /// </summary>
        public string Number;

        /// <summary>
        /// 1 byte of flags (driver, co-driver, extension)
        /// </summary>
        public VehicleFlag VFlags;

        /// <summary>
        /// Extension byte of flags, present when VFlags is extended.
        /// </summary>
        public VehicleFlag1 VFlags1;

        /// <summary>
        /// Extension byte of flags, present when VFlags1 is extended.
        /// </summary>
        public VehicleFlag2 VFlags2;

        /// <summary>
        /// 1 byte of set flags
        /// </summary>
        public VehicleSetFlag VSetFlags;

        /// <summary>
        /// The four timestamps are always on the wire in LastRead, NextRead, TachoAuth, TachoDown
        /// order and are decoded as UTC; DateTime.MinValue counts as unset when the record is
        /// displayed.
        /// </summary>
        public DateTime LastRead;

        public DateTime NextRead;

        public DateTime TachoAuth;

        public DateTime TachoDown;
        
        /// <summary>
        /// Filled only when VFlags has DriverAv; without that bit it is neither read nor written.
        /// </summary>
        public string DriverNumber;

        /// <summary>
        /// Filled only when VFlags has CoDriverAv, and read after the driver number.
        /// </summary>
        public string CoDriverNumber;

        /// <summary>
        /// The conversion is done by NCommands.Vehicle.From, which receives this record.
        /// </summary>
        public NCommands.Vehicle ToNew()
        {
            return NCommands.Vehicle.From(this);
        }

        /// <summary>
        /// Vehicle from packed data.
        /// </summary>
        /// <param name="Data"></param>
        /// <param name="Pointer"></param>
        public Vehicle(byte[] Data, ref int Pointer)
        {
            // Every field gets a default first because a struct constructor must assign all of
            // them; with no byte left at Pointer the record keeps these defaults.
            Id = 0;
            Name = "";
            Number = "";
            DriverNumber = "";
            CoDriverNumber = "";
            VFlags = VehicleFlag.None;
            LastRead = DateTime.MinValue;
            NextRead = DateTime.MinValue;
            TachoAuth = DateTime.MinValue;
            TachoDown = DateTime.MinValue;

            VSetFlags = VehicleSetFlag.None;
            VFlags1 = VehicleFlag1.None;
            VFlags2 = VehicleFlag2.None;

            // Only one remaining byte is checked; the reads below advance Pointer through Id,
            // Name, Number, the flag chain, the optional numbers and the timestamps.
            if ((Data.Length) >= Pointer + 1)
            {
                Id = DataConverter.BytesToUInt(Data, ref Pointer);
                Name = DataConverter.BytesToSString(Data, ref Pointer);
                Number = DataConverter.BytesToMString(Data, ref Pointer);
                // Flag bytes are read by direct index and Pointer is stepped by one after each, so
                // it always points at the next unread byte.
                VFlags = (VehicleFlag)Data[Pointer];
                Pointer = Pointer + 1;

                // Extension bytes are chained: VFlags1 is present only with VehicleFlag.Extended,
                // and VFlags2 only when VFlags1 also has its Extended bit; otherwise both keep
                // None. Without Extended in VFlags, the very next byte is VSetFlags.
                if (VFlags.IsSet(VehicleFlag.Extended))
                {
                    VFlags1 = (VehicleFlag1)Data[Pointer];
                    Pointer = Pointer + 1;
                    if (VFlags1.IsSet(VehicleFlag1.Extended))
                    {
                        VFlags2 = (VehicleFlag2)Data[Pointer];
                        Pointer = Pointer + 1;
                    }
                }

                // The set-flags byte follows the flag chain in every case, whether zero, one or
                // two extension bytes came before it.
                VSetFlags = (VehicleSetFlag)Data[Pointer];
                Pointer = Pointer + 1;

                // The driver number comes before the co-driver number, each read only if its bit
                // in VFlags is set.
                if (VFlags.IsSet(VehicleFlag.DriverAv))
                {
                    DriverNumber = DataConverter.BytesToMString(Data, ref Pointer);
                }
                if (VFlags.IsSet(VehicleFlag.CoDriverAv))
                {
                    CoDriverNumber = DataConverter.BytesToMString(Data, ref Pointer);
                }
                // Timestamps come last and are read whatever the flags say.
                LastRead = DataConverter.BytesToDateTimeUtc(Data, ref Pointer);
                NextRead = DataConverter.BytesToDateTimeUtc(Data, ref Pointer);
                TachoAuth = DataConverter.BytesToDateTimeUtc(Data, ref Pointer);
                TachoDown = DataConverter.BytesToDateTimeUtc(Data, ref Pointer);
            }
        }

        /// <summary>
        /// Create a Human Readable text from Content Data.
        /// </summary>
        /// <returns></returns>
        public string ToHumanReadableString()
        {
            return "[Vehicle] " + ToMinHumanReadableString();
        }

        /// <summary>
        /// Process index out of best driver.
        /// </summary>
        /// <returns></returns>
        public string GetDriverIndex()
        {
            // Builds a lookup key from the driver number: a 14-character number is returned
            // uppercased, a 16-character one loses its last two characters and is uppercased, and
            // any other length or a missing DriverAv bit gives an empty string. Example:
            // abcd123456789012 becomes ABCD1234567890.
            if (VFlags.IsSet(VehicleFlag.DriverAv))
            {
                if ((DriverNumber != "") && (DriverNumber.Length == 16 || DriverNumber.Length == 14))
                {
                    if (DriverNumber.Length == 14)
                    {
                        return DriverNumber.ToUpper();
                    }
                    return DriverNumber.Substring(0, DriverNumber.Length - 2).ToUpper();
                }
            }
            return "";
        }

        /// <summary>
        /// Process index out of best driver.
        /// </summary>
        /// <returns></returns>
        public string GetCoDriverIndex()
        {
            // Same 14/16-character rule as GetDriverIndex, applied to the co-driver number and the
            // CoDriverAv bit.
            if (VFlags.IsSet(VehicleFlag.CoDriverAv))
            {
                if ((CoDriverNumber != "") && (CoDriverNumber.Length == 16 || CoDriverNumber.Length == 14))
                {
                    if (CoDriverNumber.Length == 14)
                    {
                        return CoDriverNumber.ToUpper();
                    }
                    return CoDriverNumber.Substring(0, CoDriverNumber.Length - 2).ToUpper();
                }
            }
            return "";
        }

        /// <summary>
        /// Create a Human Readable text from Content Data.
        /// </summary>
        /// <returns></returns>
        public string ToMinHumanReadableString()
        {
            // Extension flags are printed only where the chain bits say they exist, mirroring the
            // wire layout; driver numbers follow their bits, and each timestamp is shown only when
            // later than DateTime.MinValue.
            var tRet = "Id: [" + Id + "] Name: [" + Name + "] Number: [" + Number + "] Flags[" + VFlags + "]";
            if (VFlags.IsSet(VehicleFlag.Extended))
            {
                tRet += " Flags1[" + VFlags1 + "]";
                if (VFlags1.IsSet(VehicleFlag1.Extended))
                {
                    tRet += " Flags2[" + VFlags2 + "]";
                }
            }

            tRet += " SetFlags[" + VSetFlags + "]";

            if (VFlags.IsSet(VehicleFlag.DriverAv))
            {
                tRet += ", Driver: " + DriverNumber;
            }
            if (VFlags.IsSet(VehicleFlag.CoDriverAv))
            {
                tRet += ", CoDriver: " + CoDriverNumber;
            }

            if (LastRead > DateTime.MinValue)
            {
                tRet += ", LastRead: " + LastRead;
            }

            if (NextRead > DateTime.MinValue)
            {
                tRet += ", NextRead: " + NextRead;
            }

            if (TachoAuth > DateTime.MinValue)
            {
                tRet += ", TachoAuth: " + TachoAuth;
            }

            if (TachoDown > DateTime.MinValue)
            {
                tRet += ", TachoDown: " + TachoDown;
            }

            return tRet;
        }

        /// <summary>
        /// Create Byte array from Content Data.
        /// </summary>
        /// <returns></returns>
        public byte[] GetSendData()
        {
            // Writes the fields in the constructor's order. The flag bits, not the strings, decide
            // what is written: with DriverAv set the driver number is written even if empty, and
            // without it a filled DriverNumber is dropped, so VFlags must agree with the fields
            // for the record to read back the same.
            var tRet = DataConverter.UIntToBytes(Id);
            tRet = DataConverter.AppendArrays(tRet, DataConverter.SStringToBytes(Name));
            tRet = DataConverter.AppendArrays(tRet, DataConverter.MStringToBytes(Number));
            tRet = DataConverter.AppendArrays(tRet, new[] { (byte)VFlags });
            if (VFlags.IsSet(VehicleFlag.Extended))
            {
                tRet = DataConverter.AppendArrays(tRet, new[] { (byte)VFlags1 });
                if (VFlags1.IsSet(VehicleFlag1.Extended))
                {
                    tRet = DataConverter.AppendArrays(tRet, new[] { (byte)VFlags2 });
                }
            }
            // The set-flags byte is written after the flag chain in every case, as the constructor
            // expects.
            tRet = DataConverter.AppendArrays(tRet, new[] { (byte)VSetFlags });
            if (VFlags.IsSet(VehicleFlag.DriverAv))
            {
                tRet = DataConverter.AppendArrays(tRet, DataConverter.MStringToBytes(DriverNumber));
            }

            if (VFlags.IsSet(VehicleFlag.CoDriverAv))
            {
                tRet = DataConverter.AppendArrays(tRet, DataConverter.MStringToBytes(CoDriverNumber));
            }
            // All four timestamps are always appended, unset DateTime.MinValue values included.
            tRet = DataConverter.AppendArrays(tRet, DataConverter.DateTimeToBytes(LastRead));
            tRet = DataConverter.AppendArrays(tRet, DataConverter.DateTimeToBytes(NextRead));
            tRet = DataConverter.AppendArrays(tRet, DataConverter.DateTimeToBytes(TachoAuth));
            tRet = DataConverter.AppendArrays(tRet, DataConverter.DateTimeToBytes(TachoDown));
            
            return tRet;
        }
    }

    /// <summary>
    /// Vehicle fast Update struct.
    /// </summary>
    public struct VehicleFastUpdate
    {
        /// <summary>
        /// A fast update carries only the Id, the flag chain and the driver numbers; it has no
        /// name, registration number, set flags or timestamps.
        /// </summary>
        public uint Id;

        public string DriverNumber;

        public string CoDriverNumber;

        /// <summary>
        /// 1 byte of flags (driver, co-driver, extension)
        /// </summary>
        public VehicleFlag VFlags;

        /// <summary>
        /// Extension byte of flags, present when VFlags is extended.
        /// </summary>
        public VehicleFlag1 VFlags1;

        /// <summary>
        /// Extension byte of flags, present when VFlags1 is extended.
        /// </summary>
        public VehicleFlag2 VFlags2;

        /// <summary>
        /// Uses the NCommands.Vehicle.From overload that takes a fast update.
        /// </summary>
        public NCommands.Vehicle ToNew()
        {
            return NCommands.Vehicle.From(this);
        }

        /// <summary>
        /// Vehicle from packed data.
        /// </summary>
        /// <param name="Data"></param>
        /// <param name="Pointer"></param>
        public VehicleFastUpdate(byte[] Data, ref int Pointer)
        {
            // These defaults stay in place when no byte remains at Pointer.
            Id = 0;
            DriverNumber = "";
            CoDriverNumber = "";
            VFlags = VehicleFlag.None;
            VFlags1 = VehicleFlag1.None;
            VFlags2 = VehicleFlag2.None;

            if ((Data.Length) >= Pointer + 1)
            {
                // Unlike Vehicle, the flags byte follows the Id directly, with no Name or Number
                // between them.
                Id = DataConverter.BytesToUInt(Data, ref Pointer);
                VFlags = (VehicleFlag)Data[Pointer];
                Pointer = Pointer + 1;

                // Same extension chain as Vehicle: VFlags1 only with VehicleFlag.Extended, VFlags2
                // only when VFlags1 is extended too.
                if (VFlags.IsSet(VehicleFlag.Extended))
                {
                    VFlags1 = (VehicleFlag1)Data[Pointer];
                    Pointer = Pointer + 1;
                    if (VFlags1.IsSet(VehicleFlag1.Extended))
                    {
                        VFlags2 = (VehicleFlag2)Data[Pointer];
                        Pointer = Pointer + 1;
                    }
                }

                // No set-flags byte follows the chain here; the driver numbers come next, each
                // only when its bit is set.
                if (VFlags.IsSet(VehicleFlag.DriverAv))
                {
                    DriverNumber = DataConverter.BytesToMString(Data, ref Pointer);
                }

                if (VFlags.IsSet(VehicleFlag.CoDriverAv))
                {
                    CoDriverNumber = DataConverter.BytesToMString(Data, ref Pointer);
                }
            }
        }

        /// <summary>
        /// Create a Human Readable text from Content Data.
        /// </summary>
        /// <returns></returns>
        public string ToHumanReadableString()
        {
            // Uses the same [Vehicle] tag as Vehicle, so log lines of the two record kinds share a
            // prefix.
            return "[Vehicle] " + ToMinHumanReadableString();
        }

        /// <summary>
        /// Process index out of best driver.
        /// </summary>
        /// <returns></returns>
        public string GetDriverIndex()
        {
            // Same key rule as Vehicle.GetDriverIndex: 14 characters kept, 16 trimmed by two, both
            // uppercased; any other case gives an empty string.
            if (VFlags.IsSet(VehicleFlag.DriverAv))
            {
                if ((DriverNumber != "") && (DriverNumber.Length == 16 || DriverNumber.Length == 14))
                {
                    if (DriverNumber.Length == 14)
                    {
                        return DriverNumber.ToUpper();
                    }
                    return DriverNumber.Substring(0, DriverNumber.Length - 2).ToUpper();
                }
            }
            return "";
        }

        /// <summary>
        /// Process index out of best driver.
        /// </summary>
        /// <returns></returns>
        public string GetCoDriverIndex()
        {
            // The co-driver form of that rule, gated by CoDriverAv.
            if (VFlags.IsSet(VehicleFlag.CoDriverAv))
            {
                if ((CoDriverNumber != "") && (CoDriverNumber.Length == 16 || CoDriverNumber.Length == 14))
                {
                    if (CoDriverNumber.Length == 14)
                    {
                        return CoDriverNumber.ToUpper();
                    }
                    return CoDriverNumber.Substring(0, CoDriverNumber.Length - 2).ToUpper();
                }
            }
            return "";
        }

        /// <summary>
        /// Create a Human Readable text from Content Data.
        /// </summary>
        /// <returns></returns>
        public string ToMinHumanReadableString()
        {
            // Shows Id and the flag chain, then the driver numbers whose bits are set; this record
            // has no timestamps to print.
            var tRet = "Id: [" + Id + "] Flags[" + VFlags + "]";
            if (VFlags.IsSet(VehicleFlag.Extended))
            {
                tRet += " Flags1[" + VFlags1 + "]";
                if (VFlags1.IsSet(VehicleFlag1.Extended))
                {
                    tRet += " Flags2[" + VFlags2 + "]";
                }
            }

            if (VFlags.IsSet(VehicleFlag.DriverAv))
            {
                tRet += ", Driver: " + DriverNumber;
            }
            if (VFlags.IsSet(VehicleFlag.CoDriverAv))
            {
                tRet += ", CoDriver: " + CoDriverNumber;
            }


            return tRet;
        }

        /// <summary>
        /// Create Byte array from Content Data.
        /// </summary>
        /// <returns></returns>
        public byte[] GetSendData()
        {
            // Mirrors the constructor: Id, flag chain, then driver and co-driver numbers as the
            // VFlags bits dictate, with no set-flags byte.
            var tRet = DataConverter.UIntToBytes(Id);
            tRet = DataConverter.AppendArrays(tRet, new[] { (byte)VFlags });
            if (VFlags.IsSet(VehicleFlag.Extended))
            {
                tRet = DataConverter.AppendArrays(tRet, new[] { (byte)VFlags1 });
                if (VFlags1.IsSet(VehicleFlag1.Extended))
                {
                    tRet = DataConverter.AppendArrays(tRet, new[] { (byte)VFlags2 });
                }
            }

            if (VFlags.IsSet(VehicleFlag.DriverAv))
            {
                tRet = DataConverter.AppendArrays(tRet, DataConverter.MStringToBytes(DriverNumber));
            }

            if (VFlags.IsSet(VehicleFlag.CoDriverAv))
            {
                tRet = DataConverter.AppendArrays(tRet, DataConverter.MStringToBytes(CoDriverNumber));
            }
            return tRet;
        }
    }
}
