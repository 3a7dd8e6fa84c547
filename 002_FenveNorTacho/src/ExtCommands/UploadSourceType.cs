/*
 * Int-backed enum whose catch-all OTH is byte.MaxValue, 255.
 */
namespace FenveNor.Tacho.ExtCommands
{
    public enum UploadSourceType
    {
        None = 0,
        TCL = 1,
        T2W = 2,
        UNIT = 3,
        DSPW = 4,
        DSPX = 5,
        OTH = byte.MaxValue
    }
}
