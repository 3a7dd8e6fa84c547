/*
 * Defines typed settings, each kept separately for every user, on top of ApplicationSettingsBase:
 * login values, reader and data-directory values, logging options, t2w values and SMTP options.
 * Each property is a thin wrapper over the base class's string-keyed indexer. That indexer loads
 * the value through the settings provider on first access. When nothing is stored, it falls back
 * to the text in the property's default-value attribute. Setters change only the in-memory value,
 * so Save must be called on the instance for edits to persist.
 */
using System.Configuration;
namespace PelnoNex {
    /// <summary>
    /// The base class finds the properties below by reflecting over their setting attributes, so a
    /// property without UserScopedSettingAttribute would not be a setting at all.
    /// </summary>
    internal sealed class AppSettings : ApplicationSettingsBase {
        /// <summary>
        /// User scope gives each user a separate stored value, and the setter below may change it
        /// at run time.
        /// </summary>
        [UserScopedSettingAttribute()]
        [DefaultSettingValueAttribute("")]
        public string login_usr {
            get {
                // The indexer key must match the property name exactly. The base class looks the
                // setting up by that name and throws SettingsPropertyNotFoundException if a rename
                // changes one and not the other.
                return ((string)(this["login_usr"]));
            }
            set {
                // The base class raises SettingChanging, which a handler can cancel, and then
                // PropertyChanged before the new value is held. Nothing reaches storage until
                // Save.
                this["login_usr"] = value;
            }
        }
        
        [UserScopedSettingAttribute()]
        [DefaultSettingValueAttribute("")]
        public string login_pw {
            get {
                return ((string)(this["login_pw"]));
            }
            set {
                this["login_pw"] = value;
            }
        }
        
        [UserScopedSettingAttribute()]
        [DefaultSettingValueAttribute("")]
        public string login_mno {
            get {
                return ((string)(this["login_mno"]));
            }
            set {
                this["login_mno"] = value;
            }
        }
        
        [UserScopedSettingAttribute()]
        [DefaultSettingValueAttribute("")]
        public string set_v {
            get {
                return ((string)(this["set_v"]));
            }
            set {
                this["set_v"] = value;
            }
        }
        
        [UserScopedSettingAttribute()]
        public System.DateTime set_date {
            get {
                // The cast unboxes, so it throws if the indexer returns null or an object that is
                // not a DateTime.
                return ((System.DateTime)(this["set_date"]));
            }
            set {
                this["set_date"] = value;
            }
        }
        
        [UserScopedSettingAttribute()]
        [DefaultSettingValueAttribute("")]
        public string reader1 {
            get {
                return ((string)(this["reader1"]));
            }
            set {
                this["reader1"] = value;
            }
        }
        
        [UserScopedSettingAttribute()]
        [DefaultSettingValueAttribute("")]
        public string reader2 {
            get {
                return ((string)(this["reader2"]));
            }
            set {
                this["reader2"] = value;
            }
        }
        
        [UserScopedSettingAttribute()]
        [DefaultSettingValueAttribute("0")]
        public int clreader {
            get {
                // Unboxing needs an exact int. A stored long or other numeric type would throw
                // InvalidCastException and would not be converted.
                return ((int)(this["clreader"]));
            }
            set {
                this["clreader"] = value;
            }
        }
        
        [UserScopedSettingAttribute()]
        [DefaultSettingValueAttribute("")]
        public string reader3 {
            get {
                return ((string)(this["reader3"]));
            }
            set {
                this["reader3"] = value;
            }
        }
        
        [UserScopedSettingAttribute()]
        [DefaultSettingValueAttribute("")]
        public string datadir {
            get {
                return ((string)(this["datadir"]));
            }
            set {
                this["datadir"] = value;
            }
        }
        
        [UserScopedSettingAttribute()]
        [DefaultSettingValueAttribute("0")]
        public int LOGLEVEL {
            get {
                return ((int)(this["LOGLEVEL"]));
            }
            set {
                this["LOGLEVEL"] = value;
            }
        }
        
        [UserScopedSettingAttribute()]
        [DefaultSettingValueAttribute("5")]
        public int MAXLOGDAYS {
            get {
                return ((int)(this["MAXLOGDAYS"]));
            }
            set {
                this["MAXLOGDAYS"] = value;
            }
        }
        
        [UserScopedSettingAttribute()]
        [DefaultSettingValueAttribute("")]
        public string LOGPATH {
            get {
                return ((string)(this["LOGPATH"]));
            }
            set {
                this["LOGPATH"] = value;
            }
        }
        
        [UserScopedSettingAttribute()]
        [DefaultSettingValueAttribute("false")]
        public bool ENABLELOG {
            get {
                return ((bool)(this["ENABLELOG"]));
            }
            set {
                this["ENABLELOG"] = value;
            }
        }
        
        [UserScopedSettingAttribute()]
        [DefaultSettingValueAttribute("false")]
        public bool t2wscannall {
            get {
                return ((bool)(this["t2wscannall"]));
            }
            set {
                this["t2wscannall"] = value;
            }
        }
        
        [UserScopedSettingAttribute()]
        [DefaultSettingValueAttribute("0")]
        public int t2wafac {
            get {
                return ((int)(this["t2wafac"]));
            }
            set {
                this["t2wafac"] = value;
            }
        }
        
        [UserScopedSettingAttribute()]
        [DefaultSettingValueAttribute("false")]
        public bool SmtpActiv {
            get {
                return ((bool)(this["SmtpActiv"]));
            }
            set {
                this["SmtpActiv"] = value;
            }
        }
        
        [UserScopedSettingAttribute()]
        [DefaultSettingValueAttribute("false")]
        public bool SmtpUseSSL {
            get {
                return ((bool)(this["SmtpUseSSL"]));
            }
            set {
                this["SmtpUseSSL"] = value;
            }
        }
        
        [UserScopedSettingAttribute()]
        [DefaultSettingValueAttribute("25")]
        public int SmtpPort {
            get {
                return ((int)(this["SmtpPort"]));
            }
            set {
                this["SmtpPort"] = value;
            }
        }
        
        [UserScopedSettingAttribute()]
        [DefaultSettingValueAttribute("")]
        public string SmtpHost {
            get {
                return ((string)(this["SmtpHost"]));
            }
            set {
                this["SmtpHost"] = value;
            }
        }
        
        [UserScopedSettingAttribute()]
        [DefaultSettingValueAttribute("")]
        public string SmtpUsername {
            get {
                return ((string)(this["SmtpUsername"]));
            }
            set {
                this["SmtpUsername"] = value;
            }
        }
        
        [UserScopedSettingAttribute()]
        [DefaultSettingValueAttribute("")]
        public string SmtpPassword {
            get {
                return ((string)(this["SmtpPassword"]));
            }
            set {
                this["SmtpPassword"] = value;
            }
        }
        
        [UserScopedSettingAttribute()]
        [DefaultSettingValueAttribute("")]
        public string SmtpSender {
            get {
                return ((string)(this["SmtpSender"]));
            }
            set {
                this["SmtpSender"] = value;
            }
        }
        
        [UserScopedSettingAttribute()]
        [DefaultSettingValueAttribute("")]
        public string SmtpRecipients {
            get {
                return ((string)(this["SmtpRecipients"]));
            }
            set {
                this["SmtpRecipients"] = value;
            }
        }
    }
}
