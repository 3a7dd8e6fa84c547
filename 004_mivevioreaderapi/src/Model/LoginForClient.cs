/*
 * Login subclass that adds eventtype, conhandle and contype. Login.GetLoginForClient fills every
 * inherited field except authtoken and leaves these three null.
 */
namespace mivevio.reader.api.Model
{
    using System.Runtime.Serialization;

    [DataContract]
    public class LoginForClient : Login
    {   
        public LoginForClient()
        {}

        [DataMember(Name = "eventtype", EmitDefaultValue = false)]
        public string eventtype { get; set; }

        [DataMember(Name = "conhandle", EmitDefaultValue = false)]
        public string conhandle { get; set; }

        [DataMember(Name = "contype", EmitDefaultValue = false)]
        public string contype { get; set; }
    }
}
