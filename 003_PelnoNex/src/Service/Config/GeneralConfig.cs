using FenveNor.Tacho.NCommands;
using System;
using System.Collections.Generic;

namespace PelnoNex.Service.Config
{
    [Serializable]
    public class GeneralConfig
    {
        public string set_v { get; set; }
        public string set_u { get; set; }
        public string set_m { get; set; }
        public DateTime set_date { get; set; }
        public string datadir { get; set; }
        public int LOGLEVEL { get; set; }
        public int MAXLOGDAYS { get; set; }
        public string LOGPATH { get; set; }
        public bool ENABLELOG { get; set; }
        public bool t2wscannall { get; set; }
        public int t2wafac { get; set; }
        public bool SmtpActiv { get; set; }
        public bool SmtpUseSSL { get; set; }
        public int SmtpPort { get; set; }
        public string SmtpHost { get; set; }
        public string SmtpUsername { get; set; }
        public string SmtpPassword { get; set; }
        public string SmtpSender { get; set; }
        public string SmtpRecipients { get; set; }
        public bool[] SmtpWarnings { get; set; }
        public Dictionary<string, ReaderConfig> readers { get; set; }
        public string rem_listen_ip { get; set; }
        public int rem_listen_port { get; set; }
        public bool extconfig { get; set; }
        public bool rem_listen { get; set; }
        public bool remreaders { get; set; }
        public string remreadersip { get; set; }
        public int remreadersport { get; set; }
        public bool rem_listen_auth { get; set; }
        public bool use_any_reader { get; set; }
    }

    [Serializable]
    public class ReaderConfig
    {
        public string name { get; set; }
        public string type { get; set; }
        public string idx { get; set; }
        public string serial { get; set; }
        public string ver { get; set; }
        public string vendor { get; set; }
        public string instanz { get; set; }
        public bool contactless { get; set; }
        public string ep_instance { get; set; }
        public string ep_index { get; set; }
        internal ClientReader ToClientReader()
        {
            return new ClientReader()
            {
                Contactless = contactless,
                Name = name,
                Serial = serial,
                Type = type,
                Vendor = vendor,
                Version = ver,
                Endpoint = ep_index,
                Instance = ep_instance
            };
        }
    }
    [Serializable]
    public class InstanzConfig
    {
        public string pid { get; set; }
        public string name { get; set; }
        public string desc { get; set; }
        public string set_v { get; set; }
        public string set_u { get; set; }
        public string set_m { get; set; }
        public DateTime set_date { get; set; }

        public string login_usr { get; set; }
        public string login_pw { get; set; }
        public string login_mno { get; set; }

        public bool Archiv { get; set; }

        public string SmtpRecipients { get; set; }
        public bool SmtpActiv { get; set; }
        public bool[] SmtpWarnings { get; set; }

        public string fcc_hash { get; set; }
        public string fcc_name { get; set; }
        public string fcc_number { get; set; }
        public string fcc_expirydate { get; set; }
        public string fcc_validitybegin { get; set; }
        public string fcc_issuedate { get; set; }

        internal void UpdateCardProfileInformations(string name, string number, string expirydate, string validitybegin, string issuedate)
        {
            fcc_name = name;
            fcc_number = number;
            fcc_expirydate = expirydate;
            fcc_validitybegin = validitybegin;
            fcc_issuedate = issuedate;
        }

        public string auth_token { get; set; }
        public string auth_mid { get; set; }
        public string auth_verifier { get; set; }

        public bool Inactive { get; set; }

    }

    class ConfigManagerInitResult
    {
        public Dictionary<string, ConfigManagerInitResultRow> Result { get; set; }
        public bool ov_state { get; set; }
    }
    class ConfigManagerInitResultRow
    {
        public bool state { get; set; }
        public string message { get; set; }
    }

    class ConfigManagerData
    {
        internal GeneralConfig GenCfg = new GeneralConfig();
        internal Dictionary<string, InstanzConfig> Instanzes = new Dictionary<string, InstanzConfig>();
        internal Dictionary<string, string> LocalData = new Dictionary<string, string>();
    }

    public class ConfigChangeset
    {
        public object oldvalue { get; set; }
        public object newvalue { get; set; }
        public string fieldname { get; set; }
        public bool NotWriteLog { get; set; }
    }

}
