/*
 * Entry point of a PC/SC reader process that can act as an installer front end, an interactive
 * console app or a service. Main first derives names, paths and build stamps into the static
 * fields. It then either hands -install or -remove to InstallUtil and returns, or loads a local
 * configuration and an instance configuration from a fixed search order into DataManager.
 * Command-line switches then set the data path, proxy and logging, and the chosen run mode starts
 * a NavServiceContainer and stops it on exit. GetConfigurationWarnings checks the loaded instance
 * configuration, and SyrotorServiceCore.Init reuses it to log problems.
 */
using System;
using System.Diagnostics;
using System.IO;
using System.Reflection;
using System.Text;
using mivevio.reader.api.Model;
namespace mivevio.reader.pcsc
{
    using mivevio.reader.api.App;
    using mivevio.reader.api.App.Helpers;
    using mivevio.reader.api.App.Helpers.Win32;
    using mivevio.reader.pcsc.Connections;
    using System.Collections.Generic;
    using System.Net.NetworkInformation;
    using System.ServiceProcess;
    using System.Threading;

    class Program
    {
        /// <summary>
        /// Lower-case reader type: it is compared with the instance configuration's fortype,
        /// appended to the event name, and upper-cased for the service name and the default data
        /// folder.
        /// </summary>
        internal static string READERTYPE = "pcsc";
        /// <summary>
        /// Only a prefix here; Main appends READERTYPE, giving navtclreader_pcsc, the name the
        /// tcmode wait opens.
        /// </summary>
        internal static string EVENT_HANDLE = "navtclreader_";
        internal static string NAMED_APP_PART = "PelnoNexReaders";
        /// <summary>
        /// Filled by Main with the platform separator as a string so it can be concatenated into
        /// paths.
        /// </summary>
        internal static string DirectorySeparatorChar = "";

        internal static string SERVICE_NAME = "PelnoNexReaders";
        /// <summary>
        /// Holds only the suffix until Main prefixes it with NAMED_APP_PART.
        /// </summary>
        internal static string SERVERICE_DISPLAY_NAME = " (PCSC)";
        /// <summary>
        /// These three are derived from the assembly code base in Main; PATHTOEXE ends with a
        /// separator and is the folder searched for the configuration files.
        /// </summary>
        internal static string FULLEXEPATH = "";
        internal static string PATHTOEXE = "";
        internal static string EXENAME = "";

        /// <summary>
        /// Build stamps decoded from the assembly version in Main; they keep these defaults until
        /// then.
        /// </summary>
        internal static DateTime BUILDDATE = DateTime.MinValue;
        internal static uint BUILDDATEUNIX = 0;
        internal static Version APP_VERSION = new Version(0, 0, 0, 0);
        /// <summary>
        /// Set when Program's static fields initialize, so it marks process start in UTC; Main
        /// converts it to APP_STARTUNIX.
        /// </summary>
        internal static DateTime APP_START = DateTime.UtcNow;
        internal static uint APP_STARTUNIX = 0;

        /// <summary>
        /// Whole seconds since the Unix epoch: the value is converted to UTC, the epoch is
        /// subtracted and the fraction truncated, so 90.7 seconds after the epoch gives 90.
        /// </summary>
        private static long DateToUnixTimestamp(DateTime value)
        {
            return (long)Math.Truncate(value.ToUniversalTime().Subtract(new DateTime(1970, 1, 1)).TotalSeconds);
        }


        /// <summary>
        /// Order matters: names and paths first, then install/remove, then the local configuration
        /// (which may supply the data path), then the instance configuration read from that data
        /// path, and only then the run mode.
        /// </summary>
        private static void Main(string[] args)
        {

            // These statics are built by appending, so this block must run only once per process.
            // The display name becomes "PelnoNexReaders (PCSC)" and the service
            // name "PelnoNexReaders" + "PCSC", with no space.
            SERVERICE_DISPLAY_NAME = NAMED_APP_PART+SERVERICE_DISPLAY_NAME;
            SERVICE_NAME = NAMED_APP_PART + READERTYPE.ToUpper();
            DirectorySeparatorChar = System.IO.Path.DirectorySeparatorChar.ToString();

            // CodeBase is a file URI; stripping the scheme leaves a path that is used only to take
            // the file name for EXENAME.
            FULLEXEPATH = Assembly.GetExecutingAssembly().GetName().CodeBase.Replace("file:///", "");
            PATHTOEXE = GetApplicationsPath() + DirectorySeparatorChar;
            EXENAME = System.IO.Path.GetFileNameWithoutExtension(FULLEXEPATH);
            EVENT_HANDLE = EVENT_HANDLE + READERTYPE;

            APP_VERSION = Assembly.GetExecutingAssembly().GetName().Version;
            APP_STARTUNIX = (UInt32)DateToUnixTimestamp(APP_START);
            DateTime build_date = new DateTime(2000, 1, 1);
            // Build counts days from the fixed base date and Revision counts two-second steps:
            // Build 100 with Revision 1800 gives the base date plus 100 days and 3600 seconds, one
            // hour.
            build_date = build_date.AddDays(APP_VERSION.Build);
            BUILDDATE = build_date.AddSeconds(APP_VERSION.Revision * 2);
            BUILDDATEUNIX = (UInt32)DateToUnixTimestamp(BUILDDATE);

            var CONSOLE_MODE = false;

            // The installer switches are looked at unless the arguments are exactly the single
            // -debug switch; arguments that are neither -remove nor -install fall through to
            // normal start-up.
            if (args != null && !(args.Length == 1 && args[0].CompareTo("-debug") == 0))
            {
                // -remove works only as the sole argument and runs InstallUtil with -u on this
                // executable's module name.
                if (args.Length == 1 && args[0].CompareTo("-remove") == 0)
                {
                    CONSOLE_MODE = true;

                    Console.WriteLine("Remove service...");

                    string cmdline = "-u " + Process.GetCurrentProcess().MainModule.ModuleName;
                    launchProcess(System.Runtime.InteropServices.RuntimeEnvironment.GetRuntimeDirectory() + "InstallUtil.exe", cmdline);

                    return;
                }
                else if (args.Length != 0 && args[0].CompareTo("-install") == 0)
                {
                    CONSOLE_MODE = true;

                    Console.WriteLine("Installing service...");

                    // -install must come first; the remaining arguments are read as option/value
                    // pairs, matched case-insensitively, and turned into InstallUtil switches with
                    // values appended as given. For example, -install -st Automatic -user x gives
                    // " /StartType=Automatic /user=x". Unknown arguments are skipped one at a
                    // time.
                    StringBuilder sbCommand = new StringBuilder();
                    var nextarg = 1;
                    var mkservicenamedisplayname = false;
                    while (nextarg < args.Length)
                    {
                        if (args[nextarg].ToLower().CompareTo("-user") == 0)
                        {
                            sbCommand.Append(" /user=");
                            sbCommand.Append(args[nextarg + 1]);
                            nextarg += 2;
                        }
                        else if (args[nextarg].ToLower().CompareTo("-password") == 0)
                        {
                            sbCommand.Append(" /password=");
                            sbCommand.Append(args[nextarg + 1]);
                            nextarg += 2;
                        }
                        else if (args[nextarg].ToLower().CompareTo("-st") == 0)
                        {
                            sbCommand.Append(" /StartType=");
                            sbCommand.Append(args[nextarg + 1]);
                            nextarg += 2;
                        }
                        else if (args[nextarg].ToLower().CompareTo("-at") == 0)
                        {
                            sbCommand.Append(" /AccountType=");
                            sbCommand.Append(args[nextarg + 1]);
                            nextarg += 2;
                        }
                        else if (args[nextarg].ToLower().CompareTo("-servicename") == 0)
                        {
                            mkservicenamedisplayname = true;
                            sbCommand.Append(" /ServiceName=");
                            sbCommand.Append(args[nextarg + 1]);
                            nextarg += 2;
                        }
                        else if (args[nextarg].ToLower().CompareTo("-displayname") == 0)
                        {
                            sbCommand.Append(" /DisplayName=");
                            sbCommand.Append(args[nextarg + 1]);
                            nextarg += 2;
                        }
                        else
                        {
                            nextarg++;
                        }
                    }
               
                    // The defaults are added only when -servicename was not given; -displayname
                    // alone does not suppress them, so the default /DisplayName is then appended
                    // after the user's.
                    if (mkservicenamedisplayname==false)
                    {
                        sbCommand.Append(" /ServiceName=");
                        // The defaults are wrapped in quotes so the display name, which contains a
                        // space, stays one InstallUtil argument.
                        sbCommand.Append("\"" + SERVICE_NAME + "\"");

                        sbCommand.Append(" /DisplayName=");
                        sbCommand.Append("\"" + SERVERICE_DISPLAY_NAME + "\"");
                    }


                    // The assembly to install goes last, after all switches.
                    sbCommand.Append(" ");
                    sbCommand.Append(Process.GetCurrentProcess().MainModule.ModuleName);
                    launchProcess(System.Runtime.InteropServices.RuntimeEnvironment.GetRuntimeDirectory() + @"InstallUtil.exe", sbCommand.ToString());

                    return;
                }

            }

            // CONSOLE_MODE is set only on the install/remove paths, which return, so this block
            // runs for every other start.
            if (!CONSOLE_MODE)
            {
                CLArguments Arguments = new CLArguments();
                if (args != null)
                {
                    // A parse failure is swallowed so the process still starts with whatever
                    // Arguments holds.
                    try { Arguments.Extract(args); } catch { }
                }

                // Registers service name, version and start time with DataManager before any
                // configuration is loaded.
                mivevio.reader.api.App.DataManager.Envoiments.Init(SERVICE_NAME, APP_VERSION.ToString(), APP_STARTUNIX);

                // Applied first so the appdatapath argument wins over the local configuration's
                // path below.
                if (Arguments["appdatapath"] != null && !string.IsNullOrWhiteSpace(Arguments["appdatapath"]))
                {
                    mivevio.reader.api.App.DataManager.SConfigurator.ApplicationDataPath = Arguments["appdatapath"];
                }

                var sucess = false;
                // app.config.json beside the executable is preferred; the template is read only
                // when no local configuration was loaded from it, and LocalConfigurationBy records
                // which one was used.
                if (File.Exists(PATHTOEXE + "app.config.json"))
                {
                    var local_config = LocalConfiguration.ConfigFileDeSerialize(PATHTOEXE + "app.config.json", ref sucess);
                    if (sucess)
                    {
                        mivevio.reader.api.App.DataManager.LocalConfiguration = local_config;
                        mivevio.reader.api.App.DataManager.LocalConfigurationBy = "user";
                    }
                }

                if (mivevio.reader.api.App.DataManager.LocalConfiguration == null)
                {
                    if (File.Exists(PATHTOEXE + "app.config.template.json"))
                    {
                        var local_config = LocalConfiguration.ConfigFileDeSerialize(PATHTOEXE + "app.config.template.json", ref sucess);
                        if (sucess)
                        {
                            mivevio.reader.api.App.DataManager.LocalConfiguration = local_config;
                            mivevio.reader.api.App.DataManager.LocalConfigurationBy = "template";
                        }
                    }
                }

                // The local configuration's data path is used only when no argument supplied one.
                if (mivevio.reader.api.App.DataManager.LocalConfiguration != null && 
                    string.IsNullOrWhiteSpace(mivevio.reader.api.App.DataManager.SConfigurator.ApplicationDataPath) &&
                    !string.IsNullOrWhiteSpace(mivevio.reader.api.App.DataManager.LocalConfiguration.applicationdatapath)
                    )
                {
                    mivevio.reader.api.App.DataManager.SConfigurator.ApplicationDataPath = mivevio.reader.api.App.DataManager.LocalConfiguration.applicationdatapath;
                }

                // The default ends with a separator, e.g.
                // ...\Norvezo\PelnoNexReaders\PCSC\. File names are appended to
                // this path directly, so a path given by argument or by the local configuration
                // needs a trailing separator too.
                if (string.IsNullOrWhiteSpace(mivevio.reader.api.App.DataManager.SConfigurator.ApplicationDataPath))
                {
                    mivevio.reader.api.App.DataManager.SConfigurator.ApplicationDataPath = 
                        Environment.GetFolderPath(Environment.SpecialFolder.CommonApplicationData) +
                        DirectorySeparatorChar + "Norvezo" + DirectorySeparatorChar + NAMED_APP_PART + DirectorySeparatorChar + READERTYPE.ToUpper() + DirectorySeparatorChar;
                }

                // Instance configuration search order, where the first success wins: config.json
                // in the data path, then config.json, app.instance.config.default.json and
                // app.instance.config.template.json beside the executable. ConfigurationBy becomes
                // user, user, default or template; a template or unset value is treated as not
                // runnable by GetConfigurationWarnings and by the service core.
                if (Directory.Exists(mivevio.reader.api.App.DataManager.SConfigurator.ApplicationDataPath))
                {
                    if (File.Exists(mivevio.reader.api.App.DataManager.SConfigurator.ApplicationDataPath + "config.json"))
                    {
                        // Reset because sucess may still be true from the local configuration
                        // read.
                        sucess = false;
                        var configuration_ok = mivevio.reader.api.App.Configuration.ConfigFileDeSerialize(mivevio.reader.api.App.DataManager.SConfigurator.ApplicationDataPath + "config.json", ref sucess);
                        if (sucess)
                        {
                            mivevio.reader.api.App.DataManager.Configuration = configuration_ok;
                            mivevio.reader.api.App.DataManager.ConfigurationBy = "user";
                        }
                    }
                 
                }

          

                if (mivevio.reader.api.App.DataManager.Configuration == null)
                {
                    if (File.Exists(PATHTOEXE + "config.json"))
                    {
                        sucess = false;
                        var configuration_ok = mivevio.reader.api.App.Configuration.ConfigFileDeSerialize(PATHTOEXE + "config.json", ref sucess);
                        if (sucess)
                        {
                            mivevio.reader.api.App.DataManager.Configuration = configuration_ok;
                            mivevio.reader.api.App.DataManager.ConfigurationBy = "user";
                        }
                    }
                }

                if (mivevio.reader.api.App.DataManager.Configuration == null)
                {
                    if (File.Exists(PATHTOEXE + "app.instance.config.default.json"))
                    {
                        sucess = false;
                        var configuration_ok = mivevio.reader.api.App.Configuration.ConfigFileDeSerialize(PATHTOEXE + "app.instance.config.default.json", ref sucess);
                        if (sucess)
                        {
                            mivevio.reader.api.App.DataManager.Configuration = configuration_ok;
                            mivevio.reader.api.App.DataManager.ConfigurationBy = "default";
                        }
                    }
                }

                if (mivevio.reader.api.App.DataManager.Configuration == null)
                {
                    if (File.Exists(PATHTOEXE + "app.instance.config.template.json"))
                    {
                        sucess = false;
                        var configuration_ok = mivevio.reader.api.App.Configuration.ConfigFileDeSerialize(PATHTOEXE + "app.instance.config.template.json", ref sucess);
                        if (sucess)
                        {
                            mivevio.reader.api.App.DataManager.Configuration = configuration_ok;
                            mivevio.reader.api.App.DataManager.ConfigurationBy = "template";
                        }
                    }
                }

             
                // checkconfig prints any warnings and exits with code 1, or exits with 0 when
                // there are none, without starting the reader.
                if (Arguments["checkconfig"]!=null)
                {

                    var warnings = GetConfigurationWarnings();
                    if (warnings != "")
                    {
                        Console.WriteLine("### List of envoiment warnings:");
                        Console.WriteLine(warnings);
                        Environment.Exit(1);
                    }
                    else 
                    {
                        Console.WriteLine("no configuration errors found.");
                        Environment.Exit(0);
                    }
                    
                    return;
                }

                // displayconfig prints any warnings and waits for Enter before exiting with code
                // 0; the reader is not started either.
                if (Arguments["displayconfig"] != null)
                {
                    var warnings = GetConfigurationWarnings();
                    if (warnings != "")
                    {
                        Console.WriteLine("### List of envoiment warnings:");
                        Console.WriteLine(warnings);
                    }

                    var mode = Arguments["displayconfig"];
                    var b64_string = Arguments["othersparms"];


                    Console.WriteLine("press enter to close the application.");
                    Console.ReadLine();

                    Environment.Exit(0);
                    return;
                }

                // proxy setup 
                if (Arguments["useproxy"] != null)
                {
                    // Any useproxy value marks the proxy as set from the command line, and only 1
                    // turns it on with the proxy, proxyu, proxyp and proxyd values. So useproxy=0
                    // leaves UseProxy unchanged but still blocks the local configuration's proxy
                    // below.
                    mivevio.reader.api.App.DataManager.ProxySetter.IsSet = true;
                    if (Arguments["useproxy"] == "1")
                    {
                        mivevio.reader.api.App.DataManager.ProxySetter.UseProxy = true;
                        mivevio.reader.api.App.DataManager.ProxySetter.ProxyUrl = Arguments["proxy"];
                        mivevio.reader.api.App.DataManager.ProxySetter.ProxyUser = Arguments["proxyu"];
                        mivevio.reader.api.App.DataManager.ProxySetter.ProxyPassword = Arguments["proxyp"];
                        mivevio.reader.api.App.DataManager.ProxySetter.ProxyDomain = Arguments["proxyd"];
                    }
                }

                if (mivevio.reader.api.App.DataManager.LocalConfiguration != null)
                {
                    if (mivevio.reader.api.App.DataManager.LocalConfiguration.proxy != null)
                    {
                        // The local configuration's proxy applies only when no useproxy argument
                        // was given.
                        if (!mivevio.reader.api.App.DataManager.ProxySetter.IsSet)
                        {
                            mivevio.reader.api.App.DataManager.ProxySetter.UseProxy = mivevio.reader.api.App.DataManager.LocalConfiguration.proxy.use;
                            mivevio.reader.api.App.DataManager.ProxySetter.ProxyUrl = mivevio.reader.api.App.DataManager.LocalConfiguration.proxy.url;
                            mivevio.reader.api.App.DataManager.ProxySetter.ProxyUser = mivevio.reader.api.App.DataManager.LocalConfiguration.proxy.user;
                            mivevio.reader.api.App.DataManager.ProxySetter.ProxyPassword = mivevio.reader.api.App.DataManager.LocalConfiguration.proxy.pass;
                            mivevio.reader.api.App.DataManager.ProxySetter.ProxyDomain = mivevio.reader.api.App.DataManager.LocalConfiguration.proxy.domain;
                        }   
                    }
                }

                // runasservice=1 selects the non-interactive start path even when no service host
                // launched the process; only the exact value 1 counts.
                bool usersrunasservice = false;
                if (Arguments["runasservice"] != null && !string.IsNullOrWhiteSpace(Arguments["runasservice"]))
                {
                    if (Arguments["runasservice"] == "1")
                    {
                        usersrunasservice = true;
                    }
                }

                bool usertcmode = false;
                if (Arguments["tcmode"] != null && !string.IsNullOrWhiteSpace(Arguments["tcmode"]))
                {
                    if (Arguments["tcmode"] == "1")
                    {
                        // tcmode implies runasservice and replaces the wait on console input with
                        // a wait on the named event.
                        usertcmode = true;
                        usersrunasservice = true;
                    }
                }

                if (Arguments["consolelog"] != null && !string.IsNullOrWhiteSpace(Arguments["consolelog"]))
                {
                    if (Arguments["consolelog"] == "1")
                    {
                        mivevio.reader.api.App.DataManager.SConfigurator.DisplayMessagesToConsole = true;
                    }
                }

                // Three modes follow: a plain console run when a service host is neither detected
                // nor requested, ServiceBase.Run when a service host launched the process, and a
                // requested service-like run otherwise.
                var RunSAsService = RunningAsService();

                if (RunSAsService==false && usersrunasservice==false)
                {
                    Console.WriteLine(SERVICE_NAME + " starting...");
                    Console.WriteLine("Type exit and press enter to close the application!");

                    // Console mode always echoes messages, whatever consolelog says.
                    mivevio.reader.api.App.DataManager.SConfigurator.DisplayMessagesToConsole = true;
                    var syrotor_service_core = new NavServiceContainer(Arguments);
                     
                    syrotor_service_core.DoOnStart(args);

                    string consoleline;
                    // Blocks until the line exit is read; if stdin is closed, ReadLine returns
                    // null and the thread sleeps forever, so DoOnStop is then not reached from
                    // here.
                    while ((consoleline = Console.ReadLine()) != "exit") { if (consoleline == null) Thread.Sleep(Timeout.Infinite); }

                    syrotor_service_core.DoOnStop();
                }
                else
                {
                    if (RunSAsService)
                    {
                        // The service host drives start and stop through the ServiceBase
                        // container, so no wait loop is needed here.
                        ServiceBase.Run(new NavServiceContainer(Arguments));
                    }
                    else
                    {
                        Console.WriteLine(SERVICE_NAME + " starting...");
                        Console.WriteLine("Type exit and press enter to close the application!");

                        var syrotor_service_core = new NavServiceContainer(Arguments);

                        syrotor_service_core.DoOnStart(args);

                        if (usertcmode)
                        {
                            // A named manual-reset event that starts unsignalled; the process
                            // stays here until the event named navtclreader_pcsc is signalled,
                            // then stops the core.
                            EventWaitHandle wh = new EventWaitHandle(false, EventResetMode.ManualReset, EVENT_HANDLE);
                            wh.WaitOne();
                        }
                        else
                        {
                            string consoleline;
                            while ((consoleline = Console.ReadLine()) != "exit") { if (consoleline == null) Thread.Sleep(Timeout.Infinite); }
                        }

                        syrotor_service_core.DoOnStop();

                    }
                }
            }

        }

        /// <summary>
        /// Returns the problems of the loaded instance configuration as lines starting with "- ",
        /// joined by newlines; an empty string means none, and an inactive configuration yields
        /// none. With an empty id only the TCP rule is checked: a usable TCP entry needs an
        /// explicit id other than local, because Start fills an empty id with local only when TCP
        /// is unusable.
        /// </summary>
        internal static string GetConfigurationWarnings(bool sorfcheck=false)
        {
            string result = "";

            var dir_exists = System.IO.Directory.Exists(mivevio.reader.api.App.DataManager.SConfigurator.ApplicationDataPath);

            // A template or missing configuration is reported as not runnable;
            // SyrotorServiceCore.Start skips the reader in the same case.
            if (string.IsNullOrWhiteSpace(mivevio.reader.api.App.DataManager.ConfigurationBy) ||
                mivevio.reader.api.App.DataManager.ConfigurationBy == "template")
            {
                result = result + (!string.IsNullOrWhiteSpace(result) ? "\n" : "") +  "- no instance configuration found. The application can't run in normal mode";
            }
            else
            {
                var cfg = mivevio.reader.api.App.DataManager.Configuration;
                if (cfg.active == true)
                {
                    if (cfg.fortype != READERTYPE)
                    {
                        result = result + (!string.IsNullOrWhiteSpace(result) ? "\n" : "") + "- [FATAL] instance configuration invalid (wrong type)";
                    }
                    else
                    {
                        if (string.IsNullOrWhiteSpace(cfg.id))
                        {
                            if (cfg.connections != null)
                            {
                                if (cfg.connections.tcpsocket != null)
                                {
                                    if (cfg.connections.tcpsocket.CanUseThisEntry(true))
                                    {
                                        result = result + (!string.IsNullOrWhiteSpace(result) ? "\n" : "") + "- [FATAL] instance configuration invalid (using tcp mode but no id set!)";
                                    } 
                                }
                            }
                        } 
                        else if (cfg.id == "local" && cfg.connections != null && cfg.connections.tcpsocket != null && cfg.connections.tcpsocket.CanUseThisEntry(true))
                        {
                            result = result + (!string.IsNullOrWhiteSpace(result) ? "\n" : "") + "- [FATAL] instance configuration invalid (using tcp mode but default local id set!)";
                        }
                        else // has entry
                        {
                            // For any other id, at least one usable tunnel is required, using the
                            // same CanUseThisEntry checks as Start.
                            bool any_tunnel_has_sucess = false;
                            if (cfg.connections!=null)
                            {
                                if (cfg.connections.namedpipe!=null)
                                {
                                    if (cfg.connections.namedpipe.CanUseThisEntry())
                                    {
                                        // Named pipes count only off Unix; TCP counts everywhere,
                                        // as in the core's Start.
                                        if (System.Environment.OSVersion.Platform.Equals(PlatformID.Unix) == false)
                                        {
                                            any_tunnel_has_sucess = true;
                                        }
                                    }
                                }

                                if (cfg.connections.tcpsocket != null)
                                {
                                    if (cfg.connections.tcpsocket.CanUseThisEntry(true))
                                    {
                                        any_tunnel_has_sucess = true;
                                    }
                                }
                            }

                            if (any_tunnel_has_sucess == false)
                            {
                                result = result + (!string.IsNullOrWhiteSpace(result) ? "\n" : "") + "- [FATAL] no connection option configured!" ;
                            }

                        }
                    }
                }
            }

            return result;
        }

        /// <summary>
        /// On Unix the process itself is the service host (for example mono-service running this
        /// assembly), so its own name is checked; on Windows the parent must be the services
        /// process that launches services.
        /// </summary>
        private static bool RunningAsService()
        {
            if (System.Environment.OSVersion.Platform.Equals(PlatformID.Unix))
            {
                var myProcess = Process.GetCurrentProcess();

                if (myProcess != null)
                {
                    if (myProcess.ProcessName == "services" || myProcess.ProcessName == "service" || myProcess.ProcessName=="mono-service")
                    {
                        return true;
                    }
                }

                return false;
            }
            else
            {
                var parent = ParentProcessUtilities.GetParentProcess();
                if (parent != null)
                {
                    if (parent.ProcessName == "services")
                    {
                        return true;
                    }
                }

                return false;
            }
        }

        /// <summary>
        /// Directory of the executing assembly, without a trailing separator (Main adds one); the
        /// Replace calls strip whichever form of the file: prefix of the CodeBase URI remains after
        /// GetDirectoryName.
        /// </summary>
        private static string GetApplicationsPath()

        {
            //Gets the Fully Qualified Path of the Current Application Entry Point
            return System.IO.Path.GetDirectoryName(Assembly.GetExecutingAssembly().GetName().CodeBase).Replace("file:///", "").Replace("file:\\", "").Replace("file:", "");
        }

        /// <summary>
        /// Runs a tool with redirected output, echoing the command line first. It waits up to 5
        /// seconds, and output is printed only if the process exited within that time.
        /// </summary>
        private static void launchProcess(string binary, string argument)
        {

            ProcessStartInfo startInfo = new ProcessStartInfo(binary, argument);

            Console.WriteLine();
            Console.WriteLine(startInfo.FileName + " " + startInfo.Arguments);
            Console.WriteLine();


            startInfo.RedirectStandardOutput = true;
            startInfo.WindowStyle = ProcessWindowStyle.Hidden;
            startInfo.UseShellExecute = false;

            Process runCommand = Process.Start(startInfo);
            StreamReader outputStream = runCommand.StandardOutput;
            runCommand.WaitForExit(5000);

            if (runCommand.HasExited)
            {
                Console.WriteLine(outputStream.ReadToEnd());
            }

        }
    }
}
