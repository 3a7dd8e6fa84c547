namespace mivevio.reader.api.App.Helpers
{
    using mivevio.reader.api.Model;

    /// <summary>
    /// SmartCardCommandTypes upper-cased, to compare with type.ToUpper().
    /// </summary>
    public static class ComparableSmartCardCommandTypes
    {
        public const string GetATR = "GETATR";
        public const string APDU = "APDU";
        public const string AuthAck = "AUTHOK";
        public const string AuthNack = "AUTHERROR";
        public const string GetRFID = "GETRFID";
        public const string Connect = "CONNECT";
        public const string Disconnect = "DISCONNECT";
        public const string ResetCard = "RESETCARD";
        public const string GetFile = "GETFILE";
        public const string GetSignedFile = "GETSIGNEDFILE";
        public const string UpdateBinary = "UPDATEBINARY";
    }
}
