/*
 * Starts one executable in one of four modes: an install/remove form, a service hosted by the
 * system, a console run of that same service, or a desktop app with a tray icon. Main first fills
 * Program's static fields with paths, version, build date and machine address, then copies
 * command-line options into the configuration and flags each as set, so the INI file read later in
 * desktop mode cannot override it. NavServiceContainer wraps a ServiceCore and builds a fresh one
 * on every start. The tray menu, language switch and helper windows share static state in Program.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.ServiceProcess;
using System.Configuration.Install;
using System.IO;
using System.Globalization;
using System.Windows.Forms;
using Microsoft.Win32;
using System.Reflection;
using FenveNor;
using nav.reader.ini;
using mivevio.reader.api;
using mivevio.reader.api.App.Helpers;
using mivevio.reader.api.App.Helpers.Win32;
using Newtonsoft.Json;
using PelnoNex.Service;
using PelnoNex.ConsoleOut;
using System.Drawing;
using PelnoNex.UI;
using System.Threading;

namespace PelnoNex
{
    /// <summary>
    /// Service wrapper around ServiceCore; the service host and the console mode in Main both drive
    /// the same OnStart/OnStop pair, the console mode through DoOnStart and DoOnStop.
    /// </summary>
    class NavServiceContainer : ServiceBase
    {
        private System.ComponentModel.IContainer components = null;

        /// <summary>
        /// Exposes the protected OnStart so Main can run the service inside a console process
        /// without a service host.
        /// </summary>
        internal void DoOnStart(string[] p)
        {
            this.OnStart(p);
        }

        internal void DoOnStop()
        {
            this.OnStop();
        }
        /// <summary>
        /// Marks whether OnStart has finished setting up the core; OnStop clears it again.
        /// </summary>
        static bool ServiceAcInit = false;
        /// <summary>
        /// OnStart throws this initial instance away and builds a new one. If OnStop runs without
        /// an earlier OnStart, it calls Stop on this initial instance.
        /// </summary>
        static ServiceCore SrvC = new ServiceCore();
        public NavServiceContainer()
        {
            // Initialisiert die Bausteinoberfläche
            InitializeComponent();
        }

        /// <summary>
        /// Forwards core notifications to the debug log as "[Title]: Body"; for example, title
        /// "Reader" and body "ready" are logged as "[Reader]: ready".
        /// </summary>
        static void SrvC_OnNotifyEvent(string Title, string Body)
        {
            Internal.LogDebugMessage("["+ Title + "]: " + Body, false);
        }

        /// <summary>
        /// On OS logoff or shutdown, logs a separator line and stops the core through the same
        /// OnStop path the service host uses.
        /// </summary>
        void SystemEvents_SessionEnding(object sender, SessionEndingEventArgs e)
        {
            Internal.LogInfoMessage("--------- os shutdown ----------", true);           
            OnStop();
        }

        /// <summary>
        /// Builds a new ServiceCore for each start, so no state carries over from an earlier run in
        /// the same process.
        /// </summary>
        protected override void OnStart(string[] args)
        {
            SrvC = null;
            SrvC = new ServiceCore();
            // The handler is attached before Init so that any notification raised from Init
            // onwards already reaches the log.
            SrvC.OnNotifyEvent += SrvC_OnNotifyEvent;
            SrvC.Init(true);
            SystemEvents.SessionEnding += SystemEvents_SessionEnding;

            // The flag is set before Start, so it is already true while Start is still running.
            ServiceAcInit = true;
            SrvC.Start();
        }
        
        /// <summary>
        /// Stops whichever core the last OnStart created, then clears the flag.
        /// </summary>
        protected override void OnStop()
        {
            SrvC.Stop();
            ServiceAcInit = false;
        }
        /// <summary>
        /// Räumt alle verwendeten Ressourcen auf.
        /// </summary>
        /// <param name="disposing">true, wenn verwaltete Ressourcen gelöscht werden sollen; andernfalls false.</param>
        protected override void Dispose(bool disposing)
        {
            // Only managed components are disposed, and only on an explicit Dispose, not from a
            // finalizer.
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        #region Vom Komponenten-Designer generierter Code

        /// <summary>
        /// Erforderliche Methode für die Designerunterstützung.
        /// Der Inhalt der Methode darf nicht mit dem Code-Editor geändert werden.
        /// </summary>
        private void InitializeComponent()
        {
            components = new System.ComponentModel.Container();
            this.ServiceName = "NavServiceContainer";
        }

        #endregion
    }
    /// <summary>
    /// Holds the entry point, the process-wide settings it derives, the global exception handlers
    /// and the tray-icon UI for desktop mode.
    /// </summary>
    static class Program
    {        
        internal static string SERVICE_NAME = "Norvezo Tachograph Client";
        internal static string DSPSERVICE_NAME = "Norvezo Tachograph Client by TelraTix";
        internal static string SERVERICE_DISPLAY_NAME = "Norvezo Tachograph Client";
        /// <summary>
        /// FULLEXEPATH, PATHTOEXE and EXENAME are filled at the start of Main from the assembly's
        /// code base.
        /// </summary>
        internal static string FULLEXEPATH = "";
        internal static string PATHTOEXE = "";
        internal static string EXENAME;
        internal static string BUILDDATESTRING = "";
        internal static string APPDATAPATH = "";
        /// <summary>
        /// Fixed numeric value, kept as given.
        /// </summary>
        internal static int APPCODE = 50025;
        internal static string APPNAME = "";
        /// <summary>
        /// Derived in Main from the version's Build and Revision numbers; it stays MinValue until
        /// then.
        /// </summary>
        internal static DateTime BUILDDATE = DateTime.MinValue;
        internal static string CryPtoString = "";
        internal static string MACHINEIP = "";
        /// <summary>
        /// True only in desktop and console modes, where a message box can reach a user; the
        /// exception handlers check it before showing one.
        /// </summary>
        internal static bool CanShowMessage = false;        
        /// <summary>
        /// True only when hosted by the service controller on a non-Unix platform; set in the
        /// non-desktop branch of Main.
        /// </summary>
        internal static bool RunAsWindowsService = false;
        internal static DateTime STARTTIME = DateTime.UtcNow;
        internal static Icon DefaultAppIcon = null;
        internal static uint BUILDDATEUNIX = 0;
        internal static string DirectorySeparatorChar = "";
        internal static Version APP_VERSION = new Version(0,0,0,0);
        /// <summary>
        /// Captured as UTC when the type is initialised; APP_STARTUNIX is computed from it in Main.
        /// </summary>
        internal static DateTime APP_START = DateTime.UtcNow;
        internal static uint APP_STARTUNIX = 0;
        #region Service_Magic
        //VERY IMPORTANT!
        //this is, how you have to switch between service or program mode out of the same binary        
        private static bool RunningAsService()
        {
            // Under Mono on Unix the service runner hosts the assembly itself, so the check uses
            // the current process's own name and not its parent's.
            if (Environment.OSVersion.Platform.Equals(PlatformID.Unix))
            {
                Process p = Process.GetCurrentProcess();
                return (p != null && (p.ProcessName == "services" || p.ProcessName == "service" || p.ProcessName == "mono-service"));
            }

            // On Windows a service is started by the service control process, whose process name,
            // without extension, is "services".
            Process parent = ParentProcessUtilities.GetParentProcess();
            return (parent != null && parent.ProcessName == "services");
        }
        #endregion Service_Magic
        /// <summary>
        /// Converts to UTC and counts whole seconds since 1970-01-01, dropping any fraction: 90.7
        /// seconds after that instant gives 90. A value whose Kind is Unspecified is treated as
        /// local time by ToUniversalTime.
        /// </summary>
        private static long DateToUnixTimestamp(DateTime value)
        {
            return (long)Math.Truncate((value.ToUniversalTime().Subtract(new DateTime(1970, 1, 1))).TotalSeconds);
        }
        [STAThread]
        static void Main(string[] args)
        {
            char dirsp = Path.DirectorySeparatorChar;
            DirectorySeparatorChar = dirsp.ToString();
            Internal.DebugRun = true;
            FULLEXEPATH = Assembly.GetExecutingAssembly().GetName().CodeBase.Replace("file:///", "");
            PATHTOEXE = GetApplicationsPath() + DirectorySeparatorChar;
            EXENAME = Path.GetFileNameWithoutExtension(FULLEXEPATH);
            APP_VERSION = Assembly.GetExecutingAssembly().GetName().Version;
            APP_STARTUNIX = (uint)DateToUnixTimestamp(APP_START);
            // The build date is read from the version number: Build counts days after 2000-01-01
            // and Revision counts two-second steps. Build 100 with Revision 3600 gives 100 days
            // after that start plus 7200 seconds, which is two hours into that day.
            DateTime bd = new DateTime(2000, 1, 1);
            bd = bd.AddDays(APP_VERSION.Build);
            BUILDDATE = bd.AddSeconds(APP_VERSION.Revision * 2);
            // BUILDDATE has Kind Unspecified, so this conversion treats it as local time.
            BUILDDATEUNIX = (uint)DateToUnixTimestamp(BUILDDATE);
            BUILDDATESTRING = BUILDDATE.ToString("ddMMyyyyHHmmss");
            APPNAME = DSPSERVICE_NAME + " (" + APP_VERSION + ")";
            // Both global handlers are registered before any further setup, so failures from here
            // on are logged.
            AppDomain.CurrentDomain.UnhandledException += new UnhandledExceptionEventHandler(CurrentDomain_UnhandledException);
            Application.ThreadException += Application_ThreadException;
            MACHINEIP = GetIP();
            DefaultAppIcon = Icon.ExtractAssociatedIcon(Assembly.GetExecutingAssembly().Location);
            bool isfixParams = false;
            // "-remove" counts only when it is the only argument, while "-install" counts as the
            // first of any number of arguments. A lone "-debug" does nothing here and falls
            // through to normal start-up, because isfixParams stays false.
            if (args!=null && ((args.Length == 1 && args[0].CompareTo("-debug") == 0) ||
                               (args.Length == 1 && args[0].CompareTo("-remove") == 0) ||
                               (args.Length > 0 && args[0].CompareTo("-install") == 0)))
            {
                if (args.Length == 1 && args[0].CompareTo("-debug") == 0)
                {
                    
                }
                else
                {
                    if (args.Length == 1 && args[0].CompareTo("-remove") == 0)
                    {
                        // isfixParams skips the whole normal start-up once the install/remove form
                        // closes, so that mode never starts the service or the tray app.
                        isfixParams = true;
                        Application.EnableVisualStyles();
                        Application.SetCompatibleTextRenderingDefault(false);
                        Application.Run(new ConsoleForm(args));
                    }
                    else
                    {
                        if ((args.Length > 0 && args[0].CompareTo("-install") == 0))
                        {
                            isfixParams = true;
                            Application.EnableVisualStyles();
                            Application.SetCompatibleTextRenderingDefault(false);
                            Application.Run(new ConsoleForm(args));

                        }
                    }
                }
            }
            if (!isfixParams)
            {
                // A parse failure is swallowed, and the lookups below then work on whatever cmds
                // holds after that failure.
                CLArguments cmds = new CLArguments();
                if (args != null)
                {
                    try
                    {
                        cmds.Extract(args);
                    }
                    catch
                    {

                    }
                }
                mivevio.reader.api.App.DataManager.Envoiments.Init(SERVICE_NAME, APP_VERSION.ToString(), APP_STARTUNIX);
                // Default INI path is next to the executable with the same base name; the
                // "inifile" option below replaces it.
                Internal.SConfigurator.inifile = PATHTOEXE + EXENAME + ".ini";
                // Any "useproxy" value marks the proxy as set, so the INI proxy section is
                // ignored. Only "1" enables it; "useproxy=0" leaves the proxy as it was and still
                // blocks the INI values.
                if (cmds["useproxy"] != null)
                {
                    Internal.ProxySetter.IsSet = true;
                    if (cmds["useproxy"] == "1")
                    {
                        Internal.ProxySetter.UseProxy = true;
                        Internal.ProxySetter.ProxyUrl = cmds["proxy"];
                        Internal.ProxySetter.ProxyUser = cmds["proxyu"];
                        Internal.ProxySetter.ProxyPassword = cmds["proxyp"];
                        Internal.ProxySetter.ProxyDomain = cmds["proxyd"];
                    }
                }
                if (cmds["clientwebsocket"] != null && !string.IsNullOrWhiteSpace(cmds["clientwebsocket"]))
                {
                    Internal.SConfigurator.isSetSOCKETENDPOINT = true;
                    Internal.SConfigurator.SOCKETENDPOINT = cmds["clientwebsocket"];
                }
                if (cmds["clientverifywebsocket"] != null && !string.IsNullOrWhiteSpace(cmds["clientverifywebsocket"]))
                {
                    Internal.SConfigurator.isSetCHECKSOCKETENDPOINT = true;
                    Internal.SConfigurator.CHECKSOCKETENDPOINT = cmds["clientverifywebsocket"];
                }
                if (cmds["inifile"] != null && !string.IsNullOrWhiteSpace(cmds["inifile"]))
                {
                    Internal.SConfigurator.inifile = cmds["inifile"];
                }
                if (cmds["appdatapath"] != null && !string.IsNullOrWhiteSpace(cmds["appdatapath"]))
                {
                    Internal.SConfigurator.appdatapath = cmds["appdatapath"];
                }
                bool runasserv = false;
                // For this and the on/off options below only the exact text "1" means true, so
                // "true" or "yes" count as false.
                if (cmds["runasservice"] != null && !string.IsNullOrWhiteSpace(cmds["runasservice"]) && cmds["runasservice"] == "1")
                {
                    runasserv = true;
                }
                if (cmds["consolelog"] != null && !string.IsNullOrWhiteSpace(cmds["consolelog"]) && cmds["consolelog"] == "1")
                {
                    Internal.ConsolenLog = true;
                }
                // Each isSet flag records that the command line gave the value, even when it
                // resolves to false, so later INI reading keeps the command-line value.
                if (cmds["disablelocalserver"] != null)
                {
                    Internal.SConfigurator.isSetdisablelocalserver = true;
                    Internal.SConfigurator.disablelocalserver = (cmds["disablelocalserver"] != null && cmds["disablelocalserver"] == "1") ? true : false;
                }
                if (cmds["disablepcscstartup"] != null)
                {
                    Internal.SConfigurator.isSetdisablepcscstartup = true;
                    Internal.SConfigurator.disablepcscstartup = (cmds["disablepcscstartup"] != null && cmds["disablepcscstartup"] == "1") ? true : false;
                }
                if (cmds["disableremoteserver"] != null)
                {
                    Internal.SConfigurator.isSetdisableremoteserver = true;
                    Internal.SConfigurator.disableremoteserver = (cmds["disableremoteserver"] != null && cmds["disableremoteserver"] == "1") ? true : false;
                }
                if (cmds["disableremotereaderserver"] != null)
                {
                    Internal.SConfigurator.isSetdisablereaderremoteserver = true;
                    Internal.SConfigurator.disablereaderremoteserver = (cmds["disableremotereaderserver"] != null && cmds["disableremotereaderserver"] == "1") ? true : false;
                }
                if (cmds["remoteserverport"] != null)
                {
                    Internal.SConfigurator.isSetremoteserverport = true;                    
                    Internal.SConfigurator.remoteserverport = Internal.TryGetNumber(cmds["remoteserverport"]);
                }
                if (cmds["logccapdu"] != null)
                {
                    Internal.SConfigurator.isSetlogccapdu = true;
                    Internal.SConfigurator.logccapdu = (cmds["logccapdu"] != null && cmds["logccapdu"] == "1") ? true : false;
                }
                if (cmds["logreaderstates"] != null)
                {
                    Internal.SConfigurator.isSetlogreaderstate = true;
                    Internal.SConfigurator.logreaderstate = (cmds["logreaderstates"] != null && cmds["logreaderstates"] == "1") ? true : false;
                }
                if (cmds["logconnectionstate"] != null)
                {
                    Internal.SConfigurator.isSetlogconnectionstate = true;
                    Internal.SConfigurator.logconnectionstate = (cmds["logconnectionstate"] != null && cmds["logconnectionstate"] == "1") ? true : false;
                }
                if (cmds["anyreaderforident"] != null)
                {
                    Internal.SConfigurator.isSetuseanyreader = true;
                    Internal.SConfigurator.useanyreader = (cmds["anyreaderforident"] != null && cmds["anyreaderforident"] == "1") ? true : false;
                }
                if (cmds["remotereaderserverport"] != null)
                {
                    Internal.SConfigurator.isSetreaderremoteserverport = true;
                    Internal.SConfigurator.readerremoteserverport = Internal.TryGetNumber(cmds["remotereaderserverport"]);
                }
                if (cmds["remotereaderserverip"] != null)
                {
                    Internal.SConfigurator.readerremoteserverip = cmds["remotereaderserverip"];// readerremoteserverip
                    Internal.SConfigurator.isSetreaderremoteserverip = true;
                }
                if (cmds["debugmessages"] != null)
                {
                    Internal.SConfigurator.isSetDEBUGALL = true;
                    Internal.WriteANYMessages = (cmds["debugmessages"] != null && cmds["debugmessages"] == "1") ? true : false;
                }
                if (cmds["lng"] != null)
                {
                    Internal.SConfigurator.ov_lng = cmds["lng"];
                }
                // Desktop mode is chosen only when the process is neither hosted by the service
                // controller nor asked to act as a service with "runasservice=1".
                bool isservice = RunningAsService();
                if (!isservice && !runasserv)
                {
                    CanShowMessage = true;
                    Application.EnableVisualStyles();
                    Application.SetCompatibleTextRenderingDefault(false);
                    
                    //read the ini file
                    if (File.Exists(Internal.SConfigurator.inifile))
                    { 
                        INIREADER INI = new INIREADER(Internal.SConfigurator.inifile);
                        if (!string.IsNullOrWhiteSpace(INI.getValue("SERVICE", "CLIENTWEBSOCKET", false)) && !Internal.SConfigurator.isSetSOCKETENDPOINT)
                        {
                            Internal.SConfigurator.SOCKETENDPOINT = INI.getValue("SERVICE", "CLIENTWEBSOCKET", false);
                        }                        
                        if (!string.IsNullOrWhiteSpace(INI.getValue("SERVICE", "CLIENTVERIFYWEBSOCKET", false)) && !Internal.SConfigurator.isSetCHECKSOCKETENDPOINT)
                        {
                            Internal.SConfigurator.CHECKSOCKETENDPOINT = INI.getValue("SERVICE", "CLIENTVERIFYWEBSOCKET", false);
                        }
                        if (!Internal.SConfigurator.isSetDEBUGALL)
                        {
                            Internal.WriteANYMessages = (INI.getValue("SERVICE", "DEBUGMESSAGES", false) == "1");
                        }
                        // Here precedence is decided by whether appdatapath is still empty, not by
                        // an isSet flag; a non-empty command-line value blocks the INI value
                        // either way.
                        if (!string.IsNullOrWhiteSpace(INI.getValue("SERVICE", "APPDATAPATH", false)) && string.IsNullOrWhiteSpace(Internal.SConfigurator.appdatapath))
                        {
                            Internal.SConfigurator.appdatapath = INI.getValue("SERVICE", "APPDATAPATH", false); 
                        }
                        if (!string.IsNullOrWhiteSpace(INI.getValue("PROXY", "USEPROXY", false)) && !Internal.ProxySetter.IsSet)
                        {
                            Internal.ProxySetter.UseProxy = (INI.getValue("PROXY", "USEPROXY", false) == "1") ? true : false;
                            if (Internal.ProxySetter.UseProxy)
                            {
                                if (!string.IsNullOrWhiteSpace(INI.getValue("PROXY", "URL", false)))
                                {
                                    Internal.ProxySetter.ProxyUrl = INI.getValue("PROXY", "URL", false);
                                }
                                if (!string.IsNullOrWhiteSpace(INI.getValue("PROXY", "USER", false)))
                                {
                                    Internal.ProxySetter.ProxyUser = INI.getValue("PROXY", "USER", false);
                                }
                                if (!string.IsNullOrWhiteSpace(INI.getValue("PROXY", "PASS", false)))
                                {
                                    Internal.ProxySetter.ProxyPassword = INI.getValue("PROXY", "PASS", false);
                                }
                                if (!string.IsNullOrWhiteSpace(INI.getValue("PROXY", "DOMAIN", false)))
                                {
                                    Internal.ProxySetter.ProxyDomain = INI.getValue("PROXY", "DOMAIN", false);
                                }
                            }
                        }
                    }
                    // The default data path is CommonApplicationData\Norvezo\<exe name>\, with a
                    // trailing separator. The folder is created before anything is written there.
                    if (string.IsNullOrWhiteSpace(Internal.SConfigurator.appdatapath))
                    {
                        Internal.SConfigurator.appdatapath = Environment.GetFolderPath(Environment.SpecialFolder.CommonApplicationData) + Path.DirectorySeparatorChar + "Norvezo" + Path.DirectorySeparatorChar + Program.EXENAME + Path.DirectorySeparatorChar;
                    }
                    if (!Directory.Exists(Internal.SConfigurator.appdatapath))
                    {
                        Directory.CreateDirectory(Internal.SConfigurator.appdatapath);
                    }
                    // APPDATAPATH is published only after the folder exists.
                    APPDATAPATH = Internal.SConfigurator.appdatapath;                       
                    if (Internal.ProxySetter.UseProxy)
                    {
                        Internal.ProxySetter.SetProxy();
                    }
                    // The culture list must exist before the language checks below, which look up
                    // keys in it.
                    THelper.CreateCultureList();
                    ClientInternal.LoadUserSettings();
                    // Language choice: a command-line "lng" wins if it names a known culture. If
                    // it is set but unknown, nothing is applied and the saved settings are not
                    // consulted.
                    if (!string.IsNullOrWhiteSpace(Internal.SConfigurator.ov_lng))
                    {
                        if (THelper.Cultures.ContainsKey(Internal.SConfigurator.ov_lng))
                        {
                            _currentlng = Internal.SConfigurator.ov_lng;
                            T.SetCultureInfo(THelper.Cultures[Internal.SConfigurator.ov_lng]);
                        }                            
                    }
                    else
                    {
                        ClientInternal.myUserSettings.set_date.ToString();
                        // A set_date above MinValue is taken to mean the settings were saved
                        // before; the saved language is used only if it is a known culture.
                        if (ClientInternal.myUserSettings.set_date > DateTime.MinValue)
                        {
                            if (!string.IsNullOrWhiteSpace(ClientInternal.myUserSettings.set_l))
                            {
                                if (THelper.Cultures.ContainsKey(ClientInternal.myUserSettings.set_l))
                                {
                                    _currentlng = ClientInternal.myUserSettings.set_l;
                                    T.SetCultureInfo(THelper.Cultures[ClientInternal.myUserSettings.set_l]);
                                }
                            }
                            else
                            {
                                //take the current culture when is in list otherwise take default                            
                                CultureInfo tc = CultureInfo.CurrentCulture;
                                if (THelper.Cultures.ContainsKey(tc.Name))
                                {
                                    T.SetCultureInfo(THelper.Cultures[tc.Name]);
                                    ClientInternal.myUserSettings.set_l = tc.Name;
                                    _currentlng = ClientInternal.myUserSettings.set_l;
                                    ClientInternal.SaveUserSettings();
                                }
                            }
                        }
                        else
                        {
                            //take the current culture when is in list otherwise take default                            
                            CultureInfo tc = CultureInfo.CurrentCulture;
                            if (THelper.Cultures.ContainsKey(tc.Name))
                            {                                
                                _currentlng = tc.Name;
                                T.SetCultureInfo(THelper.Cultures[tc.Name]);                                
                            }
                        }
                    }
                    MyForm = new UIMain(args);
                    // The tray menu is built only after _currentlng is decided, because it checks
                    // the entry for the current language.
                    BuildNotyIcon();
                    // Blocks until the main form closes; the tray icon is then disposed so it
                    // leaves the notification area.
                    Application.Run(MyForm);
                    try
                    {
                        notico.Dispose();
                    }
                    catch { }
                    if (ServiceAcInit)
                    {
                        SrvC.Stop();
                    }
                }
                else
                {
                    THelper.CreateCultureList();
                    // Even when hosted, the Windows-service flag stays false on Unix.
                    RunAsWindowsService = (isservice && !Environment.OSVersion.Platform.Equals(PlatformID.Unix));
                    if(isservice)
                    { 
                        NavServiceContainer ServiceContainer = new NavServiceContainer();
                        // ServiceBase.Run blocks while the service controller drives OnStart and
                        // OnStop.
                        ServiceBase.Run(ServiceContainer);
                    }            
                    else
                    {
                        CanShowMessage = true;
                        Console.WriteLine(SERVICE_NAME + " starting...");
                        Console.WriteLine("Type exit and press enter to close the application!");
                        // Console mode runs the same service code in the foreground until the user
                        // types "exit".
                        NavServiceContainer ServiceContainer = new NavServiceContainer();
                        Internal.DebugRun = true;
                        ServiceContainer.DoOnStart(args);
                        string consoleline;
                        // ReadLine returns null once standard input is closed; the thread then
                        // sleeps forever instead of looping without pause, so the service keeps
                        // running until the process is ended.
                        while ((consoleline = Console.ReadLine()) != "exit") { if (consoleline == null) Thread.Sleep(Timeout.Infinite); }
                        ServiceContainer.DoOnStop();
                    }
                }
            }
        }
        private static bool ClosingOutForm = false;
        private static void cff_FormClosing(object sender, FormClosingEventArgs e)
        {
            // Records that a form with this handler attached has begun closing.
            ClosingOutForm = true;            
        }        
        private static string GetApplicationsPath()
        {
            // Returns the executable's folder without a trailing separator; Main appends one.
            string codeBase = Assembly.GetExecutingAssembly().GetName().CodeBase;
            string FilePath = Path.GetDirectoryName(codeBase);
            return FilePath.Replace("file:///", "").Replace("file:\\", "").Replace("file:", "");
        }

        /// <summary>
        /// Runs a program with a hidden window, prints the command line and, if the program ends
        /// within five seconds, its standard output.
        /// </summary>
        private static void launchProcess(string binary, string argument)
        {
            ProcessStartInfo psi = new ProcessStartInfo(binary, argument);

            // Display exactly what is going to be launched
            Console.WriteLine();
            Console.WriteLine(psi.FileName + " " + psi.Arguments);
            Console.WriteLine();

            // Redirecting output requires UseShellExecute to be false, which is set below.
            psi.RedirectStandardOutput = true;

            // This will make the program be launched with no visible window
            psi.WindowStyle = ProcessWindowStyle.Hidden;

            psi.UseShellExecute = false;

            Process p = Process.Start(psi);

            // Capture the output
            // or at least whatever outputs to standard io
            StreamReader sr = p.StandardOutput;

            // Wait for a while while the program run
            p.WaitForExit(5000);

            // Write the output to the screen, 
            if (p.HasExited)
                Console.WriteLine(sr.ReadToEnd());
        }

        /// <summary>
        /// Reads the linker timestamp from the PE header of an executable file; it returns MinValue
        /// if the file can't be read or the offsets fall outside the first 2048 bytes.
        /// </summary>
        private static DateTime TryGetBuildDate(string filePath)
        {
            try
            {
                //Just some funky code to get the build date of the app
                int peHeaderOffset = 0x3c;
                int linkerTimestampOffset = 8;
                int headerLength = 2048;

                byte[] header = new byte[headerLength];

                Stream fileStream = null;
                try
                {
                    fileStream = new FileStream(filePath, FileMode.Open, FileAccess.Read);

                    fileStream.Read(header, 0, 2048);
                }
                finally
                {
                    if (fileStream != null) { fileStream.Close(); }
                }

                // Offset 0x3C of the DOS header holds the position of the PE header; its timestamp
                // sits 8 bytes further on, after the 4-byte signature, the 2-byte machine field
                // and the 2-byte section count.
                int timestampOffset = BitConverter.ToInt32(header, peHeaderOffset);
                int secondsSince1970 = BitConverter.ToInt32(header, timestampOffset + linkerTimestampOffset);
                // The timestamp counts seconds since 1970 in UTC, but the returned DateTime has
                // Kind Unspecified.
                DateTime dt = new DateTime(1970, 1, 1, 0, 0, 0);
                dt = dt.AddSeconds(secondsSince1970);

                return dt;
            }
            catch { } //If we can't get the build date, just give up...

            return DateTime.MinValue;
        }

        /// <summary>
        /// Returns the first address of the local host whose text has no colon, which excludes IPv6
        /// addresses, or an empty string if there is none or the lookup fails.
        /// </summary>
        internal static string GetIP()
        {
                string myIP = "";
                try
                {
                    string myHost = System.Net.Dns.GetHostName();
                    foreach (var ip in System.Net.Dns.GetHostEntry(myHost).AddressList)
                    {
                        if (!ip.ToString().Contains(":"))
                        {
                            myIP = ip.ToString(); 
                            break;
                        }
                    }
                    return myIP;
                }
                catch { }
                return myIP;
        }
        /// <summary>
        /// Handles exceptions thrown on Windows Forms UI threads.
        /// </summary>
        static void Application_ThreadException(object sender, ThreadExceptionEventArgs e)
        {
            Exception ex = e.Exception;
            if (ex != null)
            {
                // A failure while logging is swallowed, so the message and the exit still happen.
                try
                {
                    Internal.LogFatalMessage("[APP.THREAD.FAILD]", ex, true);
                }
                catch { }
                // A message box is shown only in interactive modes; a process hosted as a service
                // has no user to answer it.
                if (CanShowMessage)
                {
                    MessageBox.Show("[APP.THREAD.FAILD] " + Internal.ExceptionToString(ex));
                }
                Application.Exit();
                
            }
        }

        /// <summary>
        /// Handles exceptions that no code caught on any thread, logging them as fatal before the
        /// application exits.
        /// </summary>
        static void CurrentDomain_UnhandledException(object sender, UnhandledExceptionEventArgs e)
        {
            Exception ex = (Exception)e.ExceptionObject;
            if (ex != null)
            {
                try
                {
                    Internal.LogFatalMessage("[APP.FAILD]", ex, true);
                }
                catch { }
                if (CanShowMessage)
                {
                    MessageBox.Show("[APP.FAILD] " + Internal.ExceptionToString(ex));
                }
                Application.Exit();
            }
        }

        static bool ServiceAcInit = false;
        static ServiceCore SrvC = new ServiceCore();
        /// <summary>
        /// Application.Restart starts a new instance; Environment.Exit then ends this process with
        /// code 0, even if something would keep it alive.
        /// </summary>
        internal static void RestartApplication()
        {
            Application.Restart();            
            Environment.Exit(0);
        }
        /// <summary>
        /// Key of the active culture in THelper.Cultures; Main sets it at start-up and
        /// UpdateLanguageTo changes it.
        /// </summary>
        internal static string _currentlng = null;
        /// <summary>
        /// ToolStrip menu items keyed by culture name; they are checked and unchecked in step with
        /// the tray menu items in language_ui.
        /// </summary>
        internal static Dictionary<string, ToolStripMenuItem> language_ui_ext = new Dictionary<string, ToolStripMenuItem>();
        static Dictionary<string, MenuItem> language_ui = new Dictionary<string, MenuItem>();
        /// <summary>
        /// Ignores unknown keys and the current key. Otherwise it moves the check mark, saves the
        /// choice, sets the culture and offers a restart, because texts already built keep the old
        /// language until the next start.
        /// </summary>
        internal static void UpdateLanguageTo(string key)
        {
            if (THelper.Cultures.ContainsKey(key))
            {
                if (_currentlng != key)
                {
                    {
                        if (!string.IsNullOrWhiteSpace(_currentlng))
                        {
                            if (language_ui.ContainsKey(_currentlng))
                            {
                                language_ui[_currentlng].Checked = false;
                            }
                            if (language_ui_ext.ContainsKey(_currentlng))
                            {
                                language_ui_ext[_currentlng].Checked = false;
                            }
                        }
                        _currentlng = key;
                        // The choice is saved before the culture is applied, and the culture is
                        // read back from the saved setting.
                        ClientInternal.myUserSettings.set_l = key;
                        ClientInternal.SaveUserSettings();
                        T.SetCultureInfo(THelper.Cultures[ClientInternal.myUserSettings.set_l]);
                        if (language_ui.ContainsKey(_currentlng))
                        {
                            language_ui[_currentlng].Checked = true;
                        }
                        if (language_ui_ext.ContainsKey(_currentlng))
                        {
                            language_ui_ext[_currentlng].Checked = true;
                        }                        
                        if (MessageBox.Show(T._("Die Sprache wurde erfolgreich geändert.\nDamit die Sprache angewendet werden kann ist ein neustart der Anwendung erforderlich. Soll der Neustart jetzt durchgeführt werden?"),
                                          T._("Geänderte Sprache"),
                                          MessageBoxButtons.YesNo,
                                          MessageBoxIcon.Question)== DialogResult.Yes)
                        {
                            RestartApplication();
                        }
                        else
                        {
                            MessageBox.Show(T._("Die Sprache wurde erfolgreich geändert und wird nach einen neustart der Anwendung angewendet."),
                                          T._("Geänderte Sprache"),
                                          MessageBoxButtons.OK,
                                          MessageBoxIcon.Asterisk);
                        }
                    }
                }
            }
        }
        internal static void ActionChangeLngClick(object sender, EventArgs e)
        {
            // The culture key comes from the Tag that BuildNotyIcon stored on each language item.
            UpdateLanguageTo((sender as MenuItem).Tag as string);
        }
        static MenuItem InfoMi = null;
        static MenuItem OptRmMi = null;
        /// <summary>
        /// Builds the tray icon's menu: network connections, remote support, a language submenu
        /// only when cultures exist, info and exit. It must run after _currentlng is set so the
        /// right language is checked.
        /// </summary>
        static void BuildNotyIcon()
        {
            ContextMenu cm;
            MenuItem mi;
            cm = new ContextMenu();
            int Index = 0;
            OptRmMi = new MenuItem();
            OptRmMi.Index = Index++;
            OptRmMi.Text = "&" + T._("Netzwerkverbindungen");
            OptRmMi.Click += ActionRmConEditClick;
            cm.MenuItems.Add(OptRmMi);

            mi = new MenuItem();
            mi.Index = Index++;
            mi.Text = "&" + T._("Fernbetreuung durch Norvezo");
            mi.Click += ActionNavSupportClick;
            cm.MenuItems.Add(mi);
            if (THelper.Cultures != null && THelper.Cultures.Count > 0)
            {
                mi = new MenuItem();
                mi.Index = Index++;
                mi.Text = "&" + T._("Sprachauswahl");
                foreach (KeyValuePair<string, CultureInfo> lang in THelper.Cultures)
                {
                    // Each culture's item is kept in language_ui so UpdateLanguageTo can later
                    // move the check mark between items.
                    language_ui[lang.Key] = new MenuItem();
                    language_ui[lang.Key].Index = Index++;
                    language_ui[lang.Key].Tag = lang.Key;
                    if (lang.Key == _currentlng)
                    {
                        language_ui[lang.Key].Checked = true;
                    }
                    // Items show each culture's name in its own language.
                    language_ui[lang.Key].Text = lang.Value.NativeName;
                    language_ui[lang.Key].Click += ActionChangeLngClick;
                    mi.MenuItems.Add(language_ui[lang.Key]);
                }
                cm.MenuItems.Add(mi);
            }
            
            InfoMi = new MenuItem();
            InfoMi.Index = Index++;
            InfoMi.Text = "&" + T._("Info");
            InfoMi.Click += Action2Click;
            cm.MenuItems.Add(InfoMi);

            mi = new MenuItem();
            mi.Index = Index++;
            mi.Text = "&" + T._("Beenden");
            mi.Click += ExitClick;
            cm.MenuItems.Add(mi);

            notico = new System.Windows.Forms.NotifyIcon();
            notico.DoubleClick += notico_DoubleClick;
            notico.Icon = Icon.ExtractAssociatedIcon(Assembly.GetExecutingAssembly().Location);
            notico.Text = SERVICE_NAME;
            notico.Visible = true;
            notico.ContextMenu = cm;
        }
        #region UI
        internal static void Action2Click(object sender, EventArgs e)
        {
            // The Info item stays disabled while the info window is open, so only one window can
            // be open at a time; closing the window enables it again.
            InfoMi.Enabled = false;
            InfoForm info1 = new InfoForm();            
            info1.FormClosing += Info_FormClosing;
            info1.Show();
        }        

        private static void Info_FormClosing(object sender, FormClosingEventArgs e)
        {
            InfoMi.Enabled = true;
        }
        private static void notico_DoubleClick(object sender, EventArgs e)
        {
        }
        /// <summary>
        /// Each step's failure is ignored so that Application.Exit is always reached; the icon is
        /// disposed here because the process may end without going back through the cleanup in
        /// Main.
        /// </summary>
        private static void ExitClick(object sender, EventArgs e)
        {
            try
            {
                MyForm.Close();
            }
            catch { }
            
            try
            {
                notico.Dispose();
            }
            catch { }
            Application.Exit();
        }


        private static UIMain MyForm = null;
        private static NotifyIcon notico;
        internal static void ActionNavSupportClick(object sender, EventArgs e)
        {
            // und fernwartung von norvezo starten
            Process.Start("https://download.teamviewer.com/QS");
        }
        /// <summary>
        /// OptRmMi.Enabled also serves as "no connection window open". A disabled menu item raises
        /// no Click, so the else branch only runs when this handler is called while the window is
        /// open, and it brings that window to the front.
        /// </summary>
        internal static void ActionRmConEditClick(object sender, EventArgs e)
        {
            if (OptRmMi.Enabled)
            {
                OptRmMi.Enabled = false;
                RemCfgWin = new RemConfig();
                RemCfgWin.FormClosing += RemCfgWinFormClosing;
                RemCfgWin.Show();
            }
            else
            {
                RemCfgWin.ActivateMe();
            }
        }
        static RemConfig RemCfgWin = null;

        /// <summary>
        /// Enables the menu item again and drops the reference, so the next click creates a new
        /// window.
        /// </summary>
        private static void RemCfgWinFormClosing(object sender, FormClosingEventArgs e)
        {
            OptRmMi.Enabled = true;
            RemCfgWin = null;
        }
        #endregion UI
    }
}
