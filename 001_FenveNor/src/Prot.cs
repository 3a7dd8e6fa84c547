/*
 * Reads and writes a compact tracking record made of a two-byte command, one flag byte, optional
 * fields whose presence each flag bit controls, and trailing payload bytes. The byte-array
 * constructor reads the optional fields in a fixed order: date, GPS coordinates with speed and
 * optional direction, id, user id, then item id. GetSendData writes them in that same order, so
 * the two methods must change together or records stop round-tripping. ToHumanReadableString
 * checks the same flags to build a log line, and DataConverter does every byte conversion.
 */
using System;

namespace FenveNor
{

    /// <summary>
    /// Each bit says whether one optional field follows the flag byte; for example Gps | Id is 4 |
    /// 8 = 12, so coordinates, speed and a four-byte id are present.
    /// </summary>
    [Flags]
    public enum ProtFlags : byte
    {
        /// <summary>
        /// None of the protocol flags are set
        /// </summary>
        None = 0,

        /// <summary>
        /// The DateTime is present in the Prot_datetime
        /// </summary>
        Date = (1 << 0),

        /// <summary>
        /// Gps direction is present in the Gps struct
        /// </summary>
        GpsDirection = (1 << 1),

        /// <summary>
        /// Gps Coordinates are present in the Gps struct
        /// </summary>
        Gps = (1 << 2),

        /// <summary>
        /// Id of the thing that was tracked
        /// </summary>
        Id = (1 << 3),

        /// <summary>
        /// Id of the user by which the track was committed
        /// </summary>
        UserId = (1 << 4),

        /// <summary>
        /// If this track relates to another Tracking database item (like a call)
        /// this ItemId will hold the Id of that item
        /// </summary>
        ItemId = (1 << 5),

        /// <summary>
        /// Data: More Flags
        /// </summary>
        ExDataFlag = (1 << 6),
    }

    [Serializable]
    public struct Prot
    {
        /// <summary>
        /// Fields whose flag bit is clear keep the defaults set by the constructor and are neither
        /// written nor printed.
        /// </summary>
        public ushort Command;
        public ProtFlags Flags;
        public DateTime Date;
        public double Lat;
        public double Lng;
        public ushort Speed;
        public ushort Direction;
        public uint Id;
        public uint Uid;
        public uint Iid;
        public byte[] Data;

        /// <summary>
        /// Input shorter than three bytes leaves every field at its default, with Data as an empty
        /// array.
        /// </summary>
        public Prot(byte[] Data)
        {
            Command = 0;
            Flags = ProtFlags.None;
            Date = DateTime.MinValue;
            Lat = 0;
            Lng = 0;
            Speed = 0;
            Direction = 0;
            Id = 0;
            Uid = 0;
            Iid = 0;
            this.Data = new byte[0];
            // Three bytes is the fixed header: the two-byte command plus the flag byte.
            if (Data.Length >= 3)
            {
                int offset = 0;
                Command = DataConverter.BytesToUShort(Data, ref offset);
                // The offset is advanced by hand here because this byte is read directly rather
                // than through a DataConverter call.
                Flags = (ProtFlags)Data[offset]; offset++;
                if ((Flags & ProtFlags.Date) != ProtFlags.None)
                {
                    Date = DataConverter.BytesToDateTimeUtc(Data, ref offset);
                }
                if ((Flags & ProtFlags.Gps) != ProtFlags.None)
                {
                    double[] tmp = DataConverter.BytesToDoubleWGSD2(Data, ref offset);
                    Lat = tmp[0];
                    Lng = tmp[1];
                    Speed = DataConverter.BytesToUShort(Data, ref offset);
                    // Direction is read only inside the Gps branch, so a GpsDirection bit without
                    // Gps adds no bytes to the layout.
                    if ((Flags & ProtFlags.GpsDirection) != ProtFlags.None)
                    {
                        Direction = DataConverter.BytesToUShort(Data, ref offset);
                    }
                }
                if ((Flags & ProtFlags.Id) != ProtFlags.None)
                {
                    Id = DataConverter.BytesToUInt(Data, ref offset);
                }
                if ((Flags & ProtFlags.UserId) != ProtFlags.None)
                {
                    Uid = DataConverter.BytesToUInt(Data, ref offset);
                }
                if ((Flags & ProtFlags.ItemId) != ProtFlags.None)
                {
                    Iid = DataConverter.BytesToUInt(Data, ref offset);
                }

                // Whatever follows the last optional field becomes the payload; for a 9-byte
                // record with only Id set, the offset ends at 7 (2 command, 1 flags, 4 id) and the
                // last 2 bytes are copied into Data.
                if (Data.Length > offset)
                {
                    this.Data = new byte[Data.Length - offset];
                    System.Array.Copy(Data, offset, this.Data, 0, Data.Length - offset);
                }
            }
        }

        /// <summary>
        /// Each AppendArrays call returns a longer array, which is why send is reassigned at every
        /// step.
        /// </summary>
        public byte[] GetSendData()
        {
            var send = new byte[0];

            send = DataConverter.AppendArrays(send, DataConverter.setUbytes_2(Command, true));
            send = DataConverter.AppendArrays(send, new[] { (byte)Flags });

            if ((Flags & ProtFlags.Date) != ProtFlags.None)
            {
                send = DataConverter.AppendArrays(send, DataConverter.DateTimeToBytes(Date));
            }

            if ((Flags & ProtFlags.Gps) != ProtFlags.None)
            {
                send = DataConverter.AppendArrays(send, DataConverter.Double2ToBytesWGSD(Lat, Lng));
                send = DataConverter.AppendArrays(send, DataConverter.setUbytes_2(Speed, true));
                // This nesting matches the constructor, so both sides agree on whether direction
                // bytes exist.
                if ((Flags & ProtFlags.GpsDirection) != ProtFlags.None)
                {
                    send = DataConverter.AppendArrays(send, DataConverter.setUbytes_2(Direction, true));
                }
            }

            if ((Flags & ProtFlags.Id) != ProtFlags.None)
            {
                send = DataConverter.AppendArrays(send, DataConverter.setUbytes_4(Id, true));
            }
            if ((Flags & ProtFlags.UserId) != ProtFlags.None)
            {
                send = DataConverter.AppendArrays(send, DataConverter.setUbytes_4(Uid, true));
            }
            if ((Flags & ProtFlags.ItemId) != ProtFlags.None)
            {
                send = DataConverter.AppendArrays(send, DataConverter.setUbytes_4(Iid, true));
            }

            // A null or empty payload writes nothing, so decoding the result yields an empty Data
            // array rather than null.
            if (!(Data == null || Data.Length == 0))
            {
                send = DataConverter.AppendArrays(send, Data);
            }

            return send;
        }

        public string ToHumanReadableString()
        {
            string str = "Command: " + Command
                + ", Flags: [" + Flags + "]";
            if ((Flags & ProtFlags.Date) != ProtFlags.None)
            {
                str += ", Date: " + Date;
            }
            if ((Flags & ProtFlags.Gps) != ProtFlags.None)
            {
                // Commas are replaced so coordinates print with a dot separator even in cultures
                // that use a decimal comma, leaving the single comma to separate latitude from
                // longitude.
                str += ", Gps: " + Lat.ToString().Replace(",", ".") + "," + Lng.ToString().Replace(",", ".") + " " + Speed + " km/h";
                if ((Flags & ProtFlags.GpsDirection) != ProtFlags.None)
                {
                    str += Direction + "°";
                }
            }
            if ((Flags & ProtFlags.Id) != ProtFlags.None)
            {
                str += ", Id: " + Id;
            }
            if ((Flags & ProtFlags.UserId) != ProtFlags.None)
            {
                str += ", Uid: " + Uid;
            }
            if ((Flags & ProtFlags.ItemId) != ProtFlags.None)
            {
                str += ", ItemId: " + Iid;
            }

            if (Data != null && Data.Length > 0)
            {
                // BitConverter.ToString writes each byte as two hex digits joined by hyphens, such
                // as 0A-FF.
                str += ", Data: " + BitConverter.ToString(Data);
            }

            return str;
        }
    }
}
