/*
 * Extension methods that test whether every bit of a given flag is present in an enum value, with
 * one identical overload per flags enum so callers can write value.IsSet(flag). The test (value &
 * flag) == flag requires all bits of flag, not just one: for a combined flag such as A|B it
 * returns true only when both bits are set, and a zero flag always returns true.
 */
using FenveNor.Tacho.Commands;

namespace FenveNor.Tacho
{
    public static class FlagHelper
    {
        public static bool IsSet(this VehicleSetFlag value, VehicleSetFlag flag)
        {
            return (value & flag) == flag;
        }
        public static bool IsSet(this VehicleFlag value, VehicleFlag flag)
        {
            return (value & flag) == flag;
        }
        public static bool IsSet(this VehicleFlag1 value, VehicleFlag1 flag)
        {
            return (value & flag) == flag;
        }
        public static bool IsSet(this VehicleFlag2 value, VehicleFlag2 flag)
        {
            return (value & flag) == flag;
        }

        /// <summary>
        /// Overloads marked internal can be called only from inside this assembly; the public ones
        /// are also visible to outside callers.
        /// </summary>
        internal static bool IsSet(this ClientReaderFlags value, ClientReaderFlags flag)
        {
            return (value & flag) == flag;
        }

        internal static bool IsSet(this DriverFlag value, DriverFlag flag)
        {
            return (value & flag) == flag;
        }
        internal static bool IsSet(this DownloadMode value, DownloadMode flag)
        {
            return (value & flag) == flag;
        }
        public static bool IsSet(this LogMessageFlags value, LogMessageFlags flag)
        {
            return (value & flag) == flag;
        }
        internal static bool IsSet(this TReaderStateRowFlags value, TReaderStateRowFlags flag)
        {
            return (value & flag) == flag;
        }
        internal static bool IsSet(this TLoginAckFlags value, TLoginAckFlags flag)
        {
            return (value & flag) == flag;
        }
    }
}
