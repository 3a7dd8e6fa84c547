using System;

namespace FenveNor.Tacho.Commands
{
    /// <summary>
    /// Severity levels
    /// </summary>
    public enum LogMessageLevel
    {
        /// <summary>
        /// Lower numbers are more severe; None (0) means no level.
        /// </summary>
        None = 0,
        /// <summary>
        /// Error that causes an abort.
        /// </summary>
        Fatal = 1,
        /// <summary>
        /// Runtime error that doesn't cause aborts.
        /// </summary>
        Error = 2,
        /// <summary>
        /// Deviations from normal behaviour.
        /// </summary>
        Warn = 3,
        /// <summary>
        /// Just informative messages.
        /// </summary>
        Info = 4,
        /// <summary>
        /// To track the progress
        /// </summary>
        Debug = 5,
        /// <summary>
        /// Finely-grained informational events.
        /// </summary>
        Trace = 6
    }

    /// <summary>
    /// Log Message Flags
    /// </summary>
    [Flags]
    public enum LogMessageFlags : byte
    {
        /// <summary>
        /// No Flags
        /// </summary>
        None = 0x00,

        /// <summary>
        /// Flags about function
        /// </summary>
        Function = 0x01,

        /// <summary>
        /// Has Message Source Line flag.
        /// </summary>
        Line = 0x02,

        /// <summary>
        /// Has Message Source location (asembly/:filename).
        /// </summary>
        Location = 0x04
    }
}
