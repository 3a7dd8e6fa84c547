namespace FenveNor.Tacho.Commands
{
    /// <summary>
    /// Result code of acknowledged command.
    /// </summary>
    public enum AcknowledgmentCode : int
    {
        /// <summary>
        /// Error at process command.
        /// </summary>
        Error = 0x00,

        /// <summary>
        /// Command was successful processes.
        /// </summary>
        Ok = 0x01,

        /// <summary>
        /// Not processed caiuse of Error in the NaviKit Server
        /// </summary>
        ServiceError = 0x02,

        /// <summary>
        /// Not processed cause of Authorization error.
        /// </summary>
        AuthorizationError = 0x03,

        /// <summary>
        /// Unknown result code.
        /// </summary>
        Unknown = 0xFF
    }
}
