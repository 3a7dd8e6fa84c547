namespace mivevio.reader.api.App.Helpers
{
    using System;

    /// <summary>
    /// The program's name, version and start time, and the machine it runs on, as Login and
    /// LoginResponse report them.
    /// </summary>
    public class Envoiments
    {
        public void Init(string appName, string appVersion, uint appStartUnix)
        {
            AppName = appName;
            AppVersion = appVersion;
            AppStarttime = appStartUnix;
        }

        public string AppName { get; private set; }
        public string AppVersion { get; private set; }
        public uint AppStarttime { get; private set; }
        public string MachineName { get { return Environment.MachineName; } }
        public string OSPlatform { get { return Environment.OSVersion.Platform.ToString(); } }
        public string OSVersion { get { return Environment.OSVersion.VersionString; } }
        public string UserDomainName { get { return Environment.UserDomainName; } }
        public string UserName { get { return Environment.UserName; } }
    }
}
