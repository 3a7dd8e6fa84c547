/*
 * Data contract holding a connection handle and a connection type string; null values are omitted
 * when serialized.
 */
namespace mivevio.reader.api.Model
{
    using System.Runtime.Serialization;

    [DataContract]
    public class LoginRequest
    {
        [DataMember(Name = "conhandle", EmitDefaultValue = false)]
        public string conhandle { get; set; }

        [DataMember(Name = "contype", EmitDefaultValue = false)]
        public string contype { get; set; }
    }
}
