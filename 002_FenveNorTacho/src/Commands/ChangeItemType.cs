namespace FenveNor.Tacho.Commands
{
    /// <summary>
    /// Kinds of item in a list change. The Fast variants carry quick updates, such as
    /// VehicleFastUpdate's driver fields.
    /// </summary>
    public enum ChangeItemType : int
    {
        /// <summary>
        /// Not Defined.
        /// </summary>
        None = 0x00,

        /// <summary>
        /// Vehicle, Full Update.
        /// </summary>
        Vehicle = 0x01,

        /// <summary>
        /// Assistant.
        /// </summary>
        Assistant = 0x02,

        /// <summary>
        /// Vehicle, Driver quick update only.
        /// </summary>
        VehicleFast = 0x03,

        /// <summary>
        /// Assistant, quick update.
        /// </summary>
        AssistantFast = 0x04
    }
}
