namespace mivevio.reader.api.App.Helpers
{
    using System;
    using System.Collections;
    using System.Configuration.Install;
    using System.ServiceProcess;

    /// <summary>
    /// Installs a program as a Windows service for InstallUtil, which the programs start with
    /// /ServiceName= /DisplayName= /StartType= /AccountType= /user= /password=. Each program
    /// derives a [RunInstaller(true)] class from it with its default names.
    /// </summary>
    public class ServiceInstallerBase : Installer
    {
        private readonly ServiceProcessInstaller processInstaller = new ServiceProcessInstaller() { Account = ServiceAccount.LocalSystem };
        private readonly ServiceInstaller serviceInstaller = new ServiceInstaller() { StartType = ServiceStartMode.Automatic };

        public ServiceInstallerBase(string serviceName, string displayName)
        {
            serviceInstaller.ServiceName = serviceName;
            serviceInstaller.DisplayName = displayName;
            Installers.Add(processInstaller);
            Installers.Add(serviceInstaller);
        }

        protected override void OnBeforeInstall(IDictionary savedState)
        {
            ApplyParameters();
            base.OnBeforeInstall(savedState);
        }

        protected override void OnBeforeUninstall(IDictionary savedState)
        {
            ApplyParameters();
            base.OnBeforeUninstall(savedState);
        }

        /// <summary>
        /// A user name makes the service run under that account, unless AccountType names another.
        /// </summary>
        private void ApplyParameters()
        {
            var p = Context.Parameters;
            if (!string.IsNullOrWhiteSpace(p["ServiceName"])) serviceInstaller.ServiceName = p["ServiceName"].Trim('"');
            if (!string.IsNullOrWhiteSpace(p["DisplayName"])) serviceInstaller.DisplayName = p["DisplayName"].Trim('"');
            if (!string.IsNullOrWhiteSpace(p["StartType"])) serviceInstaller.StartType = (ServiceStartMode)Enum.Parse(typeof(ServiceStartMode), p["StartType"], true);
            if (!string.IsNullOrWhiteSpace(p["user"]))
            {
                processInstaller.Account = ServiceAccount.User;
                processInstaller.Username = p["user"];
                processInstaller.Password = p["password"];
            }
            if (!string.IsNullOrWhiteSpace(p["AccountType"])) processInstaller.Account = (ServiceAccount)Enum.Parse(typeof(ServiceAccount), p["AccountType"], true);
        }
    }
}
