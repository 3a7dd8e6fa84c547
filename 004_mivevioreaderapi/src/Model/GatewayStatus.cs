namespace mivevio.reader.api.Model
{
    /// <summary>
    /// State of a reader gateway (one PC/SC instance). InstanceState.SetGatewayState names the
    /// first seven; the others come out as "unknow_state_" plus their name.
    /// </summary>
    public enum GatewayStatus
    {
        Failed,
        Restart,
        Started,
        Ready,
        Starting,
        Stopped,
        Stopping,
        FatalError,
        OnLinePCSCIdle,
        OnLineStarting,
        OfflineStopped,
        OfflineIdle
    }
}
