/*
 * Data contract answering a login, with a state string and the same application and host details
 * as Login, but without index, type or token. GetWithEnvoiments fills the eight details from
 * App.DataManager.Envoiments and leaves state for the caller.
 */
namespace mivevio.reader.api.Model
{
    using System.Runtime.Serialization;

    [DataContract]
    public class LoginResponse
    {
        public LoginResponse()
        { }

        /// <summary>
        /// Uses the same fields and source as Login.GetWithEnvoiments. state stays null and is
        /// omitted until the caller sets it.
        /// </summary>
        public static LoginResponse GetWithEnvoiments()
        {
            return new LoginResponse()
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

        [DataMember(Name = "state", EmitDefaultValue = false)]
        public string state { get; set; }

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

        /// <summary>
        /// A value of 0 is left out on serialization because of EmitDefaultValue = false.
        /// </summary>
        [DataMember(Name = "starttime", EmitDefaultValue = false)]
        public uint starttime { get; set; }
    }
}
