namespace FenveNor.Tacho
{
    /// <summary>
    /// Navikit Protokoll v2 comands
    /// </summary>
    public enum CommandCode : int
    {
        /// <summary>
        /// Command codes are the numbers carried on the wire; changing any value breaks
        /// compatibility with peers.
        /// </summary>
        None = 0x00,

        /// <summary>
        /// He report some basic information to the software.
        /// </summary>
        ClientReport = 0x01,

        /// <summary>
        /// Report a state of reader
        /// </summary>
        ReaderState = 0x02,

        /// <summary>
        /// Setting the client (Reader device) to initial settings of readout process.
        /// </summary>
        ClientSetting = 0x03,

        /// <summary>
        /// Command for Company card
        /// </summary>
        CompanyCardCommand = 0x04,

        /// <summary>
        /// Logging Message for Remote Debugging
        /// </summary>
        LogMessage = 0x05,

        /// <summary>
        /// Acknowledgement for some command (e.g. if server want logging)
        /// </summary>
        CommandAcknowledgment = 0x06,

        /// <summary>
        /// Is the same as CommandAcknowledgment but with an additional Id information in the payload of the command.
        /// </summary>
        CommandAcknowledgmentWithId = 0x07,

        /// <summary>
        /// List of assistant names in format UINT32, STRING pair with zero terminator as commacdod
        /// </summary>
        AssistantList = 0x08,

        /// <summary>
        /// List of Vehicles.
        /// </summary>
        VehicleList = 0x09,

        /// <summary>
        /// ItemListChange carries items whose kinds are given by ChangeItemType.
        /// </summary>
        ItemListChange = 0x0A,

        /// <summary>
        /// Extended Message
        /// </summary>
        ExMessage = 0x14,

        /// <summary>
        /// Command for transfer Tacho file.
        /// </summary>
        UploadFile = 0x19,

        /// <summary>
        /// Command for transfer Tacho file.
        /// </summary>
        UploadFileRef = 0x1A,

        /// <summary>
        /// CommandRefAcknowledgment follows the UploadFileRef code and sits next to it.
        /// </summary>
        CommandRefAcknowledgment = 0x1B,
        
        /// <summary>
        /// Readout a vehicle
        /// </summary>
        ReadOutVehicle = 0x1C,

        /// <summary>
        /// Login acknowledgment.
        /// </summary>
        LoginAck = 50,

        /// <summary>
        /// Reader state event.
        /// </summary>
        ReaderStateEvent = 53,
        /// <summary>
        /// The top codes from 0xFC upward are wrappers and special cases; 0xFF marks a code not
        /// known to this enum.
        /// </summary>
        JSONContainer = 0xFC,

        /// <summary>
        /// Command for Container ofg multiple transactions. (It is devcribed without any payload).
        /// </summary>
        MultiTransferContainer = 0xFD,

        /// <summary>
        /// InterComClient sits between the container code and Unknown.
        /// </summary>
        InterComClient = 0xFE,

        /// <summary>
        /// Undefined Command came from Network.
        /// </summary>
        Unknown = 0xFF
    }
}
