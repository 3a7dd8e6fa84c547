/*
 * Command message for smart card work. SmartCardCommandTypes lists command type names as string
 * constants. SmartCardCommand carries references, request bytes or a structured APDU, the response
 * with its status bytes, reader names, vehicle details and error text. ShouldSerialize methods
 * keep empty arrays and an unused APDU out of the output, and GetStatusWord and GetUpperType give
 * derived views of the status bytes and type.
 */
namespace mivevio.reader.api.Model
{
    using System.Runtime.Serialization;

    /// <summary>
    /// Values mix case ("GetATR" and "APDU" alongside lowercase ones), so compare them with
    /// GetUpperType only after upper-casing them as well.
    /// </summary>
    public class SmartCardCommandTypes
    {
        public const string GetATR = "GetATR";
        public const string APDU = "APDU";
        public const string AuthAck = "authok";
        public const string AuthNack = "autherror";
        public const string GetRFID = "getrfid";
        public const string Connect = "connect";
        public const string Disconnect = "disconnect";
        public const string ResetCard = "resetcard";
        public const string CardIdentification = "cardidentification";
        public const string GetFile = "getfile";
        public const string GetSignedFile = "getsignedfile";
        public const string UpdateBinary = "updatebinary";
    }

    [DataContract]
    public class SmartCardCommand
    {
        public SmartCardCommand()
        { }

        [DataMember(Name = "reference", EmitDefaultValue = false)]
        public string reference { get; set; }

        [DataMember(Name = "reader_reference", EmitDefaultValue = false)]
        public string reader_reference { get; set; }

        /// <summary>
        /// The serialized name "second_reference" differs from the property name, so renaming the
        /// property does not change the wire form.
        /// </summary>
        [DataMember(Name = "second_reference", EmitDefaultValue = false)]
        public string secondreference { get; set; }

        [DataMember(Name = "request", EmitDefaultValue = false)]
        public byte[] request { get; set; }

        public bool ShouldSerializerequest()
        {
            return request != null && request.Length > 0;
        }

        [DataMember(Name = "extra_request_data", EmitDefaultValue = false)]
        public byte[] extra_request_data { get; set; }

        public bool ShouldSerializeextra_request_data()
        {
            return extra_request_data != null && extra_request_data.Length > 0;
        }

        [DataMember(Name = "request_name", EmitDefaultValue = false)]
        public string request_name { get; set; }

        [DataMember(Name = "useapdu", EmitDefaultValue = false)]
        public bool UseApdu { get; set; }

        [DataMember(Name = "apdu", EmitDefaultValue = false)]
        public SmartCardApduCommand Apdu { get; set; }

        /// <summary>
        /// Requires UseApdu as well as a non-null Apdu, so an attached APDU is dropped from the
        /// output while UseApdu is false.
        /// </summary>
        public bool ShouldSerializeApdu()
        {
            return Apdu != null && UseApdu;
        }

        [DataMember(Name = "response", EmitDefaultValue = false)]
        public byte[] response { get; set; }
        public bool ShouldSerializeresponse()
        {
            return response != null && response.Length > 0;
        }

        [DataMember(Name = "response_signature", EmitDefaultValue = false)]
        public byte[] response_signature { get; set; }
        public bool ShouldSerializeresponse_signature()
        {
            return response_signature != null && response_signature.Length > 0;
        }

        [DataMember(Name = "fullapduresponse", EmitDefaultValue = false)]
        public byte[] fullapduresponse { get; set; }
        public bool ShouldSerializefullapduresponse()
        {
            return fullapduresponse != null && fullapduresponse.Length > 0;
        }

        /// <summary>
        /// Because of EmitDefaultValue = false, a status byte of 0 is omitted and reads back as 0.
        /// </summary>
        [DataMember(Name = "sw1", EmitDefaultValue = false)]
        public byte SW1 { get; set; }

        [DataMember(Name = "sw2", EmitDefaultValue = false)]
        public byte SW2 { get; set; }

        [DataMember(Name = "reader", EmitDefaultValue = false)]
        public string reader { get; set; }

        [DataMember(Name = "usereader", EmitDefaultValue = false)]
        public string usereader { get; set; }

        [DataMember(Name = "usedreader", EmitDefaultValue = false)]
        public string usedreader { get; set; }

        [DataMember(Name = "type", EmitDefaultValue = false)]
        public string type { get; set; }

        /// <summary>
        /// Combines the status bytes with SW1 as the high byte: 0x90 and 0x00 give 0x9000 (36864),
        /// and 0x6A and 0x82 give 0x6A82.
        /// </summary>
        public int GetStatusWord()
        {
            return SW1 * 0x100 + SW2;
        }

        /// <summary>
        /// A null type yields "", so callers can compare without a null check. ToUpper uses the
        /// current culture.
        /// </summary>
        public string GetUpperType()
        {
            if (type == null)
            {
                return "";
            }
            return type.ToUpper();
        }

        /// <summary>
        /// A vehicleid of 0 is omitted on serialization.
        /// </summary>
        [DataMember(Name = "vehicleid", EmitDefaultValue = false)]
        public uint vehicleid { get; set; }
        [DataMember(Name = "vehiclename", EmitDefaultValue = false)]
        public string vehiclename { get; set; }

        [DataMember(Name = "error", EmitDefaultValue = false)]
        public string error { get; set; }
        [DataMember(Name = "readerlog", EmitDefaultValue = false)]
        public string readerlog { get; set; }

        [DataMember(Name = "json_data", EmitDefaultValue = false)]
        public string json_data { get; set; }

    }
}
