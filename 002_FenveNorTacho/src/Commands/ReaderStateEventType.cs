namespace FenveNor.Tacho.Commands
{
    /// <summary>
    /// Event kinds carried with ReaderStateEvent; None is 0.
    /// </summary>
    public enum ReaderStateEventType
    {
        /// <summary>
        /// Unknown.
        /// </summary>
        None = 0x00,
        /// <summary>
        /// Reader State.
        /// </summary>
        ReaderState = 0x01,
        /// <summary>
        /// RFIDTag
        /// </summary>
        RFIDTag = 0x02,
        /// <summary>
        /// ReaderFileUpload
        /// </summary>
        ReaderFileUpload = 0x03
    }
}
