using System.ComponentModel;
using mivevio.reader.api.App.Helpers;

namespace PelnoNex
{
    /// <summary>
    /// What InstallUtil runs for -install and -remove.
    /// </summary>
    [RunInstaller(true)]
    public class ServiceInstaller : ServiceInstallerBase
    {
        public ServiceInstaller() : base(Program.SERVICE_NAME, Program.DSPSERVICE_NAME)
        {
        }
    }
}
