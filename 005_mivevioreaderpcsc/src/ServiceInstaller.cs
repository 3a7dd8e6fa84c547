namespace mivevio.reader.pcsc
{
    using System.ComponentModel;
    using mivevio.reader.api.App.Helpers;

    /// <summary>
    /// What InstallUtil runs for -install and -remove; the names are those Program.Main builds.
    /// </summary>
    [RunInstaller(true)]
    public class ServiceInstaller : ServiceInstallerBase
    {
        public ServiceInstaller() : base(Program.NAMED_APP_PART + Program.READERTYPE.ToUpper(), Program.NAMED_APP_PART + " (PCSC)")
        {
        }
    }
}
