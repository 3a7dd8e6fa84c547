using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Security.Cryptography;
using System.Text;
using mivevio.reader.api.Model;
using Newtonsoft.Json;
using static PelnoNex.Service.InterCom.InterStructcs.JsonData;

namespace PelnoNex.Service.Config
{
    /// <summary>
    /// The service's configuration under the data folder's config/: the general settings
    /// (general.json), the profiles by pid (profiles.json), the auth tokens of remote readers and
    /// remote management (tokens.json, made once at random) and the company-card identification
    /// cache by card hash (cardidents.json). It converts them to and from the InterCom items a
    /// tray program edits: "main", "profile" (index pid), "removeprofile", "localdata" (index key).
    /// </summary>
    class ConfigManager
    {
        internal bool Init { get; private set; }
        internal GeneralConfig GenCfg { get; private set; } = new GeneralConfig() { readers = new Dictionary<string, ReaderConfig>() };
        internal Dictionary<string, InstanzConfig> Instanzes { get; private set; } = new Dictionary<string, InstanzConfig>();
        internal string ExtReaderAuthToken { get; private set; }
        internal string RemAuthToken { get; private set; }
        private Dictionary<string, CardIdentificationData> _cardIdents = new Dictionary<string, CardIdentificationData>();
        private readonly object _lock = new object();

        private static string Folder { get { return Program.APPDATAPATH + "config" + Program.DirectorySeparatorChar; } }

        internal void InitConfig()
        {
            lock (_lock)
            {
                GenCfg = General(File.Exists(Folder + "general.json") ? File.ReadAllText(Folder + "general.json") : null) ?? GetDefaultGenConfig();
                Instanzes = Read<Dictionary<string, InstanzConfig>>("profiles.json") ?? new Dictionary<string, InstanzConfig>();
                _cardIdents = Read<Dictionary<string, CardIdentificationData>>("cardidents.json") ?? new Dictionary<string, CardIdentificationData>();
                var tokens = Read<Dictionary<string, string>>("tokens.json") ?? new Dictionary<string, string>();
                if (!tokens.ContainsKey("remreadersauth")) tokens["remreadersauth"] = NewToken();
                if (!tokens.ContainsKey("remmanageauth")) tokens["remmanageauth"] = NewToken();
                ExtReaderAuthToken = tokens["remreadersauth"];
                RemAuthToken = tokens["remmanageauth"];
                Write("tokens.json", tokens);
                Init = true;
            }
        }

        internal GeneralConfig GetDefaultGenConfig()
        {
            // Texts start empty, not null, as the settings form reads them.
            return new GeneralConfig()
            {
                MAXLOGDAYS = 5,
                SmtpPort = 25,
                LOGPATH = "",
                datadir = "",
                set_u = "", set_m = "", set_v = "",
                SmtpHost = "", SmtpUsername = "", SmtpPassword = "", SmtpSender = "", SmtpRecipients = "",
                rem_listen_ip = "", remreadersip = "",
                readers = new Dictionary<string, ReaderConfig>()
            };
        }

        internal bool CheckUseAnyReader()
        {
            return GenCfg.use_any_reader || Internal.SConfigurator.useanyreader;
        }

        internal bool WriteBasicConfig(GeneralConfig config, ref ComparisonResult result)
        {
            lock (_lock)
            {
                if (config.readers == null) config.readers = new Dictionary<string, ReaderConfig>();
                result += Compare(GenCfg, config);
                if (!Write("general.json", config)) return false;
                GenCfg = config;
                return true;
            }
        }

        internal bool WriteConfigProfile(InstanzConfig config, ref ComparisonResult result)
        {
            lock (_lock)
            {
                if (string.IsNullOrWhiteSpace(config.pid)) return false;
                InstanzConfig old;
                Instanzes.TryGetValue(config.pid, out old);
                result += Compare(old ?? new InstanzConfig(), config);
                var profiles = new Dictionary<string, InstanzConfig>(Instanzes);
                profiles[config.pid] = config;
                if (!Write("profiles.json", profiles)) return false;
                Instanzes = profiles;
                return true;
            }
        }

        internal bool RemoveInstanz(string pid)
        {
            lock (_lock)
            {
                if (!Instanzes.ContainsKey(pid)) return false;
                var profiles = new Dictionary<string, InstanzConfig>(Instanzes);
                profiles.Remove(pid);
                if (!Write("profiles.json", profiles)) return false;
                Instanzes = profiles;
                return true;
            }
        }

        /// <summary>
        /// The pid of the profile bound to a company card by its hash; updated tells whether the
        /// card's details should be written to that profile again (they are not there yet).
        /// </summary>
        internal string FindInstanceByCardHash(string hash, ref bool updated)
        {
            foreach (var profile in Instanzes.Values)
            {
                if (!string.IsNullOrWhiteSpace(hash) && profile.fcc_hash == hash)
                {
                    updated = string.IsNullOrWhiteSpace(profile.fcc_number);
                    return profile.pid;
                }
            }
            return null;
        }

        internal void UpdateCardProfileInformations(string pid, string name, string number, string expirydate, string validitybegin, string issuedate)
        {
            InstanzConfig profile;
            if (!Instanzes.TryGetValue(pid, out profile)) return;
            profile.UpdateCardProfileInformations(name, number, expirydate, validitybegin, issuedate);
            var result = new ComparisonResult();
            WriteConfigProfile(profile, ref result);
        }

        internal CardIdentificationData TryGetAtrdata(string hash)
        {
            CardIdentificationData data;
            lock (_lock) return hash != null && _cardIdents.TryGetValue(hash, out data) ? data : null;
        }

        internal bool TrySaveAtrdata(string hash, CardIdentificationData data)
        {
            if (string.IsNullOrWhiteSpace(hash) || data == null) return false;
            lock (_lock)
            {
                _cardIdents[hash] = data;
                return Write("cardidents.json", _cardIdents);
            }
        }

        /// <summary>
        /// Applies one item a tray program sent.
        /// </summary>
        internal bool WriteInterComDataConfig(MivevioConfig item, ref ComparisonResult result)
        {
            switch (item.type)
            {
                case "main":
                    var general = General(Text(item));
                    return general != null && WriteBasicConfig(general, ref result);
                case "profile":
                    var profile = FromItem<InstanzConfig>(item);
                    if (profile == null) return false;
                    if (string.IsNullOrWhiteSpace(profile.pid)) profile.pid = item.index;
                    return profile.pid == item.index && WriteConfigProfile(profile, ref result);
                case "removeprofile":
                    return RemoveInstanz(item.index);
            }
            return false;
        }

        /// <summary>
        /// The "ntcconfig" payload; a local tray program also gets the tokens and options.
        /// </summary>
        internal List<MivevioConfig> ToInterComData(bool localServer)
        {
            var result = new List<MivevioConfig> { ToInterComDataItem(GenCfg) };
            result.AddRange(Instanzes.Values.Select(ToInterComDataItem));
            var options = new List<string>();
            if (CheckUseAnyReader()) options.Add("anyreader");
            if (Internal.SConfigurator.isSetuseanyreader) options.Add("anyreaderbyini");
            result.Add(new MivevioConfig() { type = "localdata", index = "options", sdata = JsonConvert.SerializeObject(options) });
            if (localServer)
            {
                result.Add(new MivevioConfig() { type = "localdata", index = "remreadersauth", sdata = ExtReaderAuthToken });
                result.Add(new MivevioConfig() { type = "localdata", index = "remmanageauth", sdata = RemAuthToken });
            }
            return result;
        }

        internal ConfigManagerData InterComDataToConfig(List<MivevioConfig> items)
        {
            var data = new ConfigManagerData();
            foreach (var item in items ?? new List<MivevioConfig>())
            {
                if (item == null) continue;
                switch (item.type)
                {
                    case "main":
                        data.GenCfg = General(Text(item)) ?? data.GenCfg;
                        break;
                    case "profile":
                        var profile = FromItem<InstanzConfig>(item);
                        if (profile != null) data.Instanzes[string.IsNullOrWhiteSpace(profile.pid) ? item.index : profile.pid] = profile;
                        break;
                    case "localdata":
                        data.LocalData[item.index] = Text(item);
                        break;
                }
            }
            if (data.GenCfg.readers == null) data.GenCfg.readers = new Dictionary<string, ReaderConfig>();
            return data;
        }

        internal MivevioConfig ToInterComDataItem(GeneralConfig config)
        {
            return new MivevioConfig() { type = "main", index = "main", sdata = JsonConvert.SerializeObject(config, Internal.MinimizedJsonSettings) };
        }

        internal MivevioConfig ToInterComDataItem(InstanzConfig config)
        {
            return new MivevioConfig() { type = "profile", index = config.pid, sdata = JsonConvert.SerializeObject(config, Internal.MinimizedJsonSettings) };
        }

        /// <summary>
        /// General settings over the defaults, so that a value the text leaves out keeps its
        /// default; null for no or unreadable text.
        /// </summary>
        private GeneralConfig General(string json)
        {
            if (string.IsNullOrWhiteSpace(json)) return null;
            var general = GetDefaultGenConfig();
            try { JsonConvert.PopulateObject(json, general, Internal.MinimizedJsonSettings); }
            catch (JsonException ex)
            {
                Internal.LogErrorMessage("general settings unreadable", ex, true);
                return null;
            }
            if (general.readers == null) general.readers = new Dictionary<string, ReaderConfig>();
            return general;
        }

        private static string Text(MivevioConfig item)
        {
            return item.sdata ?? (item.data != null ? Encoding.UTF8.GetString(item.data) : null);
        }

        private static T FromItem<T>(MivevioConfig item) where T : class
        {
            var text = Text(item);
            if (string.IsNullOrWhiteSpace(text)) return null;
            try { return JsonConvert.DeserializeObject<T>(text, Internal.MinimizedJsonSettings); }
            catch (JsonException) { return null; }
        }

        /// <summary>
        /// The properties whose values differ, for the log of what an edit changed.
        /// </summary>
        internal static ComparisonResult Compare(object oldValue, object newValue, CompareSettings settings = null)
        {
            settings = settings ?? new CompareSettings() { IgnoreProperties = new[] { "login_pw", "SmtpPassword" } };
            var result = new ComparisonResult();
            foreach (var property in newValue.GetType().GetProperties())
            {
                if (settings.IgnoreProperties.Contains(property.Name) || settings.IgnoreTypes.Contains(property.PropertyType)) continue;
                var a = property.GetValue(oldValue, null);
                var b = property.GetValue(newValue, null);
                if (JsonConvert.SerializeObject(a) != JsonConvert.SerializeObject(b))
                {
                    result.AreEqual = false;
                    result.Differences.Add(new Difference(property.Name, a, b, property.PropertyType));
                }
            }
            return result;
        }

        private static string NewToken()
        {
            var bytes = new byte[16];
            using (var rng = RandomNumberGenerator.Create()) rng.GetBytes(bytes);
            return BitConverter.ToString(bytes).Replace("-", "");
        }

        private static T Read<T>(string name) where T : class
        {
            try
            {
                var file = Folder + name;
                return File.Exists(file) ? JsonConvert.DeserializeObject<T>(File.ReadAllText(file), Internal.MinimizedJsonSettings) : null;
            }
            catch (Exception ex)
            {
                Internal.LogErrorMessage("config " + name + " unreadable", ex, true);
                return null;
            }
        }

        /// <summary>
        /// Writes to a temporary file first, so a failed write leaves the old file.
        /// </summary>
        private static bool Write(string name, object value)
        {
            try
            {
                Directory.CreateDirectory(Folder);
                var file = Folder + name;
                File.WriteAllText(file + ".tmp", JsonConvert.SerializeObject(value, Formatting.Indented));
                if (File.Exists(file)) File.Delete(file);
                File.Move(file + ".tmp", file);
                return true;
            }
            catch (Exception ex)
            {
                Internal.LogErrorMessage("config " + name + " not written", ex, true);
                return false;
            }
        }
    }
}
