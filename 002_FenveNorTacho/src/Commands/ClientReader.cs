/*
 * Decodes and encodes a card reader description as one flags byte followed by short strings. The
 * constructor reads the flags byte, then Name, then Serial, Vendor, Type and Version, each only
 * when its flag bit is set. It advances the shared Pointer so the caller can keep reading after
 * the record. GetSendData rebuilds the same layout and derives the flag bits from which strings
 * are non-empty, so an empty string and an absent field encode the same way.
 */
using System;
using System.Linq;

namespace FenveNor.Tacho.Commands
{
    /// <summary>
    /// ClientReader Struct
    /// </summary>
    public struct ClientReader
    {
        /// <summary>
        /// Mode: data flags
        /// </summary>
        public bool Contactless;
        /// <summary>
        /// Reader: Name
        /// </summary>
        public string Name;
        /// <summary>
        /// Reader: Type
        /// </summary>
        public string Type;
        /// <summary>
        /// Reader: Serial
        /// </summary>
        public string Serial;
        /// <summary>
        /// Reader: Version
        /// </summary>
        public string Version;
        /// <summary>
        /// Reader: Vendor
        /// </summary>
        public string Vendor;

        /// <summary>
        /// ClientReader from packed data.
        /// </summary>
        /// <param name="Data"></param>
        /// <param name="Pointer"></param>
        public ClientReader(byte[] Data, ref int Pointer)
        {
            // A struct constructor must assign every field, so all strings start empty and
            // Contactless false; with no byte left at Pointer the record keeps these values and
            // Pointer does not move.
            Contactless = false;
            Name = "";
            Vendor = "";
            Type = "";
            Serial = "";
            Version = "";

            // Only the flags byte is checked for here; each string read below advances Pointer by
            // whatever DataConverter consumes.
            if ((Data.Length) >= Pointer + 1)
            {
                // Reads the flags byte and moves Pointer past it, so the next read starts at the
                // Name string, which is always present.
                var tFlags = (ClientReaderFlags)Data[Pointer++];

                Contactless = tFlags.IsSet(ClientReaderFlags.Contactless);

                // Name
                Name = DataConverter.BytesToSString(Data, ref Pointer);

                // Serial
                if (tFlags.IsSet(ClientReaderFlags.SerialAv))
                {
                    // Fields follow in Serial, Vendor, Type, Version order, which is not their bit
                    // order (Vendor 0x02 comes before Serial 0x04); GetSendData writes this same
                    // order, and changing only one side would misalign every later field.
                    Serial = DataConverter.BytesToSString(Data, ref Pointer);
                }

                // Vendor
                if (tFlags.IsSet(ClientReaderFlags.VendorAv))
                {
                    Vendor = DataConverter.BytesToSString(Data, ref Pointer);
                }

                // TYPE
                if (tFlags.IsSet(ClientReaderFlags.TypeAv))
                {
                    Type = DataConverter.BytesToSString(Data, ref Pointer);
                }

                if (tFlags.IsSet(ClientReaderFlags.VersionAv))
                {
                    Version = DataConverter.BytesToSString(Data, ref Pointer);
                }
            }
        }

        /// <summary>
        /// Create a Human Readable Text from Content.
        /// </summary>
        /// <returns></returns>
        public string ToHumanReadableString()
        {
            return "[ClientReader] " + ToMinHumanReadableString();
        }

        /// <summary>
        /// Create a Human Readable Text from Content (Data is ommitted.)
        /// </summary>
        /// <returns></returns>
        public string ToMinHumanReadableString()
        {
            // Name is always listed, the other strings only when non-empty; for example
            // Contactless true, Name R1 and Serial 42 give "Contactless, Name: R1, Serial: 42".
            return
                (Contactless? "Contactless, " : "") +
                "Name: " + Name +
                (!string.IsNullOrEmpty(Serial) ? ", Serial: " + Serial : "") +
                (!string.IsNullOrEmpty(Vendor) ? ", Vendor: " + Vendor : "") +
                (!string.IsNullOrEmpty(Type) ? ", Type: " + Type : "") +
                (!string.IsNullOrEmpty(Version) ? ", Version: " + Version : "") +
                "";
        }

        /// <summary>
        /// Create Byte array from Content Data.
        /// </summary>
        /// <returns></returns>
        public byte[] GetSendData()
        {
            // A bit is set only for a non-empty string, so the constructor reading this output
            // gets back the same strings; for example Contactless true with only Serial filled
            // gives flags 0x05.
            var tFlags = ClientReaderFlags.None;
            if (Contactless)
            {
                tFlags |= ClientReaderFlags.Contactless;
            }

            if (!string.IsNullOrEmpty(Serial))
            {
                tFlags |= ClientReaderFlags.SerialAv;
            }

            if (!string.IsNullOrEmpty(Vendor))
            {
                tFlags |= ClientReaderFlags.VendorAv;
            }

            if (!string.IsNullOrEmpty(Type))
            {
                tFlags |= ClientReaderFlags.TypeAv;
            }

            if (!string.IsNullOrEmpty(Version))
            {
                tFlags |= ClientReaderFlags.VersionAv;
            }

            // Name is written unconditionally right after the flags, matching the constructor,
            // which always reads it.
            byte[] tData = DataConverter.AppendArrays(
                                new[] { (byte)tFlags },
                                DataConverter.SStringToBytes(Name)
                            );

            if (!string.IsNullOrEmpty(Serial))
            {
                tData = DataConverter.AppendArrays(
                                    tData,
                                    DataConverter.SStringToBytes(Serial)
                                    );
            }

            if (!string.IsNullOrEmpty(Vendor))
            {
                tData = DataConverter.AppendArrays(
                                tData,
                                DataConverter.SStringToBytes(Vendor)
                                );
            }

            if (!string.IsNullOrEmpty(Type))
            {
                tData = DataConverter.AppendArrays(
                                    tData,
                                    DataConverter.SStringToBytes(Type)
                                    );
            }

            if (!string.IsNullOrEmpty(Version))
            {
                tData = DataConverter.AppendArrays(
                                tData,
                                DataConverter.SStringToBytes(Version)
                                );
            }

            return tData;
        }
    }

    /// <summary>
    /// Bit layout of the first byte of a reader record; bits 0x20 to 0x80 have no field attached in
    /// this struct's read or write code.
    /// </summary>
    [Flags]
    internal enum ClientReaderFlags : int
    {
        None = 0x00,
        Contactless = 0x01,
        VendorAv = 0x02,
        SerialAv = 0x04,
        TypeAv = 0x08,
        VersionAv = 0x10,
        R5 = 0x20,
        R6 = 0x40,
        R7 = 0x80
    }
}
