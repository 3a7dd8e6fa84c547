using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using NGettext;

namespace PelnoNex
{
    /// <summary>
    /// The languages there are: German, the language of the source texts, and each culture with a
    /// catalogue locale/&lt;culture&gt;/LC_MESSAGES/PelnoNex.mo beside the program. The keys are the
    /// culture names; the tray program sends its key to the service, whose TService translates
    /// with the same catalogues.
    /// </summary>
    static class THelper
    {
        internal const string Domain = "PelnoNex";
        internal const string SourceCulture = "de-DE";
        private static readonly Dictionary<string, ICatalog> _catalogs = new Dictionary<string, ICatalog>();

        internal static Dictionary<string, CultureInfo> Cultures { get; private set; } = new Dictionary<string, CultureInfo>();

        internal static string LocaleFolder { get { return Path.Combine(Program.PATHTOEXE, "locale"); } }

        internal static void CreateCultureList()
        {
            var cultures = new Dictionary<string, CultureInfo> { { SourceCulture, new CultureInfo(SourceCulture) } };
            if (Directory.Exists(LocaleFolder))
            {
                foreach (var folder in Directory.GetDirectories(LocaleFolder))
                {
                    var name = Path.GetFileName(folder);
                    if (!File.Exists(Path.Combine(folder, "LC_MESSAGES", Domain + ".mo"))) continue;
                    try { cultures[name] = new CultureInfo(name); }
                    catch (CultureNotFoundException) { }
                }
            }
            Cultures = cultures;
        }

        /// <summary>
        /// The catalogue of a culture, or null for the source language and cultures without one.
        /// </summary>
        internal static ICatalog GetCatalog(string cultureName)
        {
            if (string.IsNullOrWhiteSpace(cultureName) || cultureName == SourceCulture) return null;
            lock (_catalogs)
            {
                ICatalog catalog;
                if (!_catalogs.TryGetValue(cultureName, out catalog))
                {
                    var file = Path.Combine(LocaleFolder, cultureName, "LC_MESSAGES", Domain + ".mo");
                    catalog = null;
                    if (File.Exists(file))
                    {
                        using (var stream = File.OpenRead(file)) catalog = new Catalog(stream, new CultureInfo(cultureName));
                    }
                    _catalogs[cultureName] = catalog;
                }
                return catalog;
            }
        }
    }

    /// <summary>
    /// The tray program's texts. A text is formatted only when arguments are given, since some
    /// texts hold braces that are replaced by hand.
    /// </summary>
    static class T
    {
        private static ICatalog _catalog;

        internal static void SetCultureInfo(CultureInfo culture)
        {
            _catalog = culture == null ? null : THelper.GetCatalog(culture.Name);
        }

        internal static string _(string msgid, params object[] args)
        {
            var text = _catalog != null ? _catalog.GetString(msgid) : msgid;
            return args != null && args.Length > 0 ? string.Format(text, args) : text;
        }

        internal static string _n(string singular, string plural, int n)
        {
            return _catalog != null ? _catalog.GetPluralString(singular, plural, n) : (n == 1 ? singular : plural);
        }
    }

    /// <summary>
    /// The service's texts: kept untranslated, and translated per client language when sent.
    /// </summary>
    static class TService
    {
        internal static void Init()
        {
            THelper.CreateCultureList();
        }

        internal static string GetText(string msgid)
        {
            return msgid;
        }

        internal static string Trans_(string lang, string msgid)
        {
            var catalog = THelper.GetCatalog(lang);
            return catalog != null ? catalog.GetString(msgid) : msgid;
        }

        internal static string Trans_(string lang, string msgid, string parm1)
        {
            return string.Format(Trans_(lang, msgid), parm1);
        }
    }
}
