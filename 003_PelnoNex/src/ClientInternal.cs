using System;
using System.IO;
using System.Xml.Serialization;
using PelnoNex.Service;
using PelnoNex.Service.InterCom;

namespace PelnoNex
{
    /// <summary>
    /// The settings of one Windows user for the tray program: the language, the list layouts, and
    /// the network connections to services (name, description, auth key, "host#port#active",
    /// who saved it last and when).
    /// </summary>
    public class UserSettings
    {
        public string set_l { get; set; }
        public DateTime set_date { get; set; }
        public SerializableStringDictionary StyleWidth { get; set; } = new SerializableStringDictionary();
        public SerializableStringDictionary StyleColums { get; set; } = new SerializableStringDictionary();
        public SerializableStringDictionary ConIndexer { get; set; } = new SerializableStringDictionary();
        public SerializableStringDictionary ConIndexerDesc { get; set; } = new SerializableStringDictionary();
        public SerializableStringDictionary ConIndexerAuth { get; set; } = new SerializableStringDictionary();
        public SerializableStringDictionary ConIndexerHosts { get; set; } = new SerializableStringDictionary();
        public SerializableStringDictionary ConIndexerLastSave { get; set; } = new SerializableStringDictionary();
        public SerializableStringDictionary ConIndexerLastSaveDate { get; set; } = new SerializableStringDictionary();
    }

    /// <summary>
    /// The tray program's state: its connections to services, the readers they report, and the
    /// user settings, kept in the user's application data folder.
    /// </summary>
    static class ClientInternal
    {
        internal static ClientInterpretor ClientInterpretor { get; set; }
        internal static ReaderFinder ClientReaderFinder { get; set; }
        internal static UserSettings myUserSettings = new UserSettings();

        internal delegate void ClientConfigUpdateDelegate();
        internal static event ClientConfigUpdateDelegate OnClientConfigUpdateEvent;

        internal static void OnClientConfigUpdate()
        {
            if (OnClientConfigUpdateEvent != null) OnClientConfigUpdateEvent();
        }

        internal static string SettingsFile
        {
            get { return Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.ApplicationData), "Norvezo", "PelnoNex", "usersettings.xml"); }
        }

        /// <summary>
        /// Settings that cannot be read are replaced by empty ones.
        /// </summary>
        internal static void LoadUserSettings()
        {
            try
            {
                if (File.Exists(SettingsFile))
                {
                    using (var stream = File.OpenRead(SettingsFile))
                        myUserSettings = (UserSettings)new XmlSerializer(typeof(UserSettings)).Deserialize(stream) ?? new UserSettings();
                    return;
                }
            }
            catch (Exception ex)
            {
                Internal.LogErrorMessage("user settings unreadable", ex, true);
            }
            myUserSettings = new UserSettings();
        }

        /// <summary>
        /// Stamps set_date, which tells at the next start that saved settings apply.
        /// </summary>
        internal static void SaveUserSettings()
        {
            try
            {
                myUserSettings.set_date = DateTime.Now;
                Directory.CreateDirectory(Path.GetDirectoryName(SettingsFile));
                using (var stream = File.Create(SettingsFile))
                    new XmlSerializer(typeof(UserSettings)).Serialize(stream, myUserSettings);
            }
            catch (Exception ex)
            {
                Internal.LogErrorMessage("user settings not saved", ex, true);
            }
        }
    }
}
