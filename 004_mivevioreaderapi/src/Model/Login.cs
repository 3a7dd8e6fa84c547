/*
 * Data contract for a login: application and host details (names, versions, user, start time) plus
 * index, type and an auth token. GetWithEnvoiments fills the details from
 * App.DataManager.Envoiments, and GetLoginForClient copies them into a LoginForClient.
 */
namespace mivevio.reader.api.Model
{
    using System.Runtime.Serialization;

    [DataContract]
    public class Login
    {
        public Login()
        { }

        /// <summary>
        /// Sets eight fields from App.DataManager.Envoiments. index, type and authtoken stay null
        /// and are therefore omitted when serialized.
        /// </summary>
        public static Login GetWithEnvoiments()
        {
            return new Login()
            {
                appname = App.DataManager.Envoiments.AppName,
                appversion = App.DataManager.Envoiments.AppVersion,
                starttime = App.DataManager.Envoiments.AppStarttime,
                machinename = App.DataManager.Envoiments.MachineName,
                osplatform = App.DataManager.Envoiments.OSPlatform,
                osversion = App.DataManager.Envoiments.OSVersion,
                userdomainname = App.DataManager.Envoiments.UserDomainName,
                username = App.DataManager.Envoiments.UserName
            };
        }
        /// <summary>
        /// Copies ten fields into a new LoginForClient. authtoken is not copied, so the result
        /// never carries the token, and its own eventtype, conhandle and contype stay null for the
        /// caller to fill.
        /// </summary>
        public LoginForClient GetLoginForClient()
        {
            return new LoginForClient()
            {
                appname = appname,
                appversion = appversion,
                starttime = starttime,
                machinename = machinename,
                osplatform = osplatform,
                osversion = osversion,
                userdomainname = userdomainname,
                username = username,
                index = index,
                type = type
            };
        }

        [DataMember(Name = "index", EmitDefaultValue = false)]
        public string index { get; set; }

        [DataMember(Name = "type", EmitDefaultValue = false)]
        public string type { get; set; }

        [DataMember(Name = "appname", EmitDefaultValue = false)]
        public string appname { get; set; }

        [DataMember(Name = "machinename", EmitDefaultValue = false)]
        public string machinename { get; set; }

        [DataMember(Name = "username", EmitDefaultValue = false)]
        public string username { get; set; }

        [DataMember(Name = "userdomainname", EmitDefaultValue = false)]
        public string userdomainname { get; set; }

        [DataMember(Name = "osplatform", EmitDefaultValue = false)]
        public string osplatform { get; set; }

        [DataMember(Name = "osversion", EmitDefaultValue = false)]
        public string osversion { get; set; }

        [DataMember(Name = "appversion", EmitDefaultValue = false)]
        public string appversion { get; set; }

        [DataMember(Name = "authtoken", EmitDefaultValue = false)]
        public string authtoken { get; set; }

        /// <summary>
        /// A starttime of 0 is omitted on serialization because of EmitDefaultValue = false.
        /// </summary>
        [DataMember(Name = "starttime", EmitDefaultValue = false)]
        public uint starttime { get; set; }
    }
}
