namespace PelnoNex.Service.InterCom
{
    /// <summary>
    /// The byte after CommandCode.InterComClient in a frame between the service and its tray
    /// programs. The names the service sends under are the names the tray program reads:
    /// DataSourcesEvent is RemClientRelatetEvent, ServerErrorWarnings is ServiceWarnings, and the
    /// vehicle and assistant lists of VehicleDownload travel as JSON events.
    /// </summary>
    public enum InterComCommandCode : byte
    {
        None = 0,
        JSONContainer = 1,
        WLogMessage = 2,
        LogMessage = 3,
        Config = 4,
        EditConfigItem = 5,
        ChangeProfil = 6,
        ClientChatEvent = 7,
        CommandAcknowledgment = 8,
        CommandRefAcknowledgment = 9,
        MultiTransferContainer = 10,
        DigiDeviceStateEvent = 11,
        OtherUploadStateEvent = 12,
        ReaderFindereEvent = 13,
        ReaderStateEvent = 14,
        RemClientRelatetEvent = 15,
        SendWSCommand = 16,
        ServiceWarnings = 17,
        DataSourcesEvent = RemClientRelatetEvent,
        ServerErrorWarnings = ServiceWarnings,
        VehicleDownload = JSONContainer
    }
}
