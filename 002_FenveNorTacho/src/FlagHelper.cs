using FenveNor.Tacho.Commands;

namespace FenveNor.Tacho
{
    /// <summary>
    /// Bit tests for the flag enums. IsSet is true only when every bit of flag is set in value, so
    /// a combined flag needs all of its bits, and a zero flag always gives true.
    /// </summary>
    public class FlagHelper
    {
        public static bool IsSet(VehicleSetFlag value, VehicleSetFlag flag)
        {
            return (value & flag) == flag;
        }
        public static bool IsSet(VehicleFlag value, VehicleFlag flag)
        {
            return (value & flag) == flag;
        }
        public static bool IsSet(VehicleFlag1 value, VehicleFlag1 flag)
        {
            return (value & flag) == flag;
        }
        public static bool IsSet(VehicleFlag2 value, VehicleFlag2 flag)
        {
            return (value & flag) == flag;
        }

        internal static bool IsSet(ClientReaderFlags value, ClientReaderFlags flag)
        {
            return (value & flag) == flag;
        }

        internal static bool IsSet(DriverFlag value, DriverFlag flag)
        {
            return (value & flag) == flag;
        }
        internal static bool IsSet(DownloadMode value, DownloadMode flag)
        {
            return (value & flag) == flag;
        }
        public static bool IsSet(LogMessageFlags value, LogMessageFlags flag)
        {
            return (value & flag) == flag;
        }
        internal static bool IsSet(TReaderStateRowFlags value, TReaderStateRowFlags flag)
        {
            return (value & flag) == flag;
        }
        internal static bool IsSet(TLoginAckFlags value, TLoginAckFlags flag)
        {
            return (value & flag) == flag;
        }
    }
}
