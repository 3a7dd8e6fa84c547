using System;
using Newtonsoft.Json;
using PelnoNex.Service.Config;

namespace PelnoNex.Service
{
    /// <summary>
    /// The service's shared state: the settings holders, the data folders and flags, the JSON
    /// settings, and the log. Debug and verbose messages are written only with -debugmessages 1
    /// (ini DEBUGMESSAGES) or when the call forces them; everything goes to the console too while
    /// ConsolenLog is set.
    /// </summary>
    static class Internal
    {
        internal static SConfigurator SConfigurator = new SConfigurator();
        internal static mivevio.reader.api.App.Helpers.ProxySetter ProxySetter = mivevio.reader.api.App.DataManager.ProxySetter;
        internal static ConfigManager CfgMan = new ConfigManager();
        internal static ReaderFinder ReaderFinder { get; set; }
        internal static Worker.ConsumerDataImporter ConsumerDataImporter { get; set; }

        /// <summary>
        /// The data folder, ending in a directory separator.
        /// </summary>
        internal static string DataDir = "";
        internal static string DataDirSave = "";

        internal static bool ThreadsActive = true;
        internal static bool DebugRun;
        internal static bool WriteANYMessages;
        internal static bool ConsolenLog;

        /// <summary>
        /// For reading and for files: no white space, no nulls.
        /// </summary>
        internal static JsonSerializerSettings MinimizedJsonSettings = new JsonSerializerSettings { NullValueHandling = NullValueHandling.Ignore, Formatting = Formatting.None };

        /// <summary>
        /// For everything sent: also without default values.
        /// </summary>
        internal static JsonSerializerSettings RealMinimizedJsonSettings = new JsonSerializerSettings { NullValueHandling = NullValueHandling.Ignore, DefaultValueHandling = DefaultValueHandling.Ignore, Formatting = Formatting.None };

        internal delegate void ConfigUpdateDelegate();
        internal static event ConfigUpdateDelegate OnConfigUpdateEvent;

        internal static void OnConfigUpdate()
        {
            if (OnConfigUpdateEvent != null) OnConfigUpdateEvent();
        }

        /// <summary>
        /// The number in the text, or 0 when it is none.
        /// </summary>
        internal static uint TryGetNumber(string value)
        {
            uint result;
            return uint.TryParse((value ?? "").Trim(), out result) ? result : 0;
        }

        internal static string ExceptionToString(Exception ex)
        {
            return ex == null ? "" : ex.GetType().FullName + ": " + ex.Message + Environment.NewLine + ex.StackTrace + (ex.InnerException != null ? Environment.NewLine + "---> " + ExceptionToString(ex.InnerException) : "");
        }

        internal static void LogVerboseMessage(string message, bool force = false) { LogMessage(message, nav.logging.LogLevel.Verbose, null, force); }
        internal static void LogDebugMessage(string message, bool force = false) { LogMessage(message, nav.logging.LogLevel.Debug, null, force); }
        internal static void LogDebugMessage(string message, Exception ex, bool force = false) { LogMessage(message, nav.logging.LogLevel.Debug, ex, force); }
        internal static void LogInfoMessage(string message, bool force = false) { LogMessage(message, nav.logging.LogLevel.Info, null, force); }
        internal static void LogWarnMessage(string message, bool force = false) { LogMessage(message, nav.logging.LogLevel.Warn, null, force); }
        internal static void LogErrorMessage(string message, Exception ex = null, bool force = false) { LogMessage(message, nav.logging.LogLevel.Error, ex, force); }
        internal static void LogErrorMessage(string message, bool force) { LogMessage(message, nav.logging.LogLevel.Error, null, force); }
        internal static void LogFatalMessage(string message, Exception ex = null, bool force = false) { LogMessage(message, nav.logging.LogLevel.Fatal, ex, force); }
        internal static void LogFatalMessage(string message, bool force) { LogMessage(message, nav.logging.LogLevel.Fatal, null, force); }

        internal static void LogMessage(string message, nav.logging.LogLevel level, Exception ex, bool force = false)
        {
            if (level >= nav.logging.LogLevel.Verbose && !WriteANYMessages && !force) return;
            nav.logging.Logger.Write(level, message, ex);
            if (ConsolenLog)
                Console.WriteLine(DateTime.Now.ToString("HH:mm:ss.fff") + " [" + level + "] " + message + (ex != null ? Environment.NewLine + ex : ""));
        }
    }
}
