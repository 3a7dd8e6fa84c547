/*
 * Data contract for card identification results: two hash strings, a numeric type and four
 * optional raw byte blocks. Because of EmitDefaultValue = false, null strings and arrays and a
 * type of 0 are left out when serialized.
 */
namespace mivevio.reader.api.Model
{
    using System.Runtime.Serialization;

    [DataContract]
    public class CardIdentificationData
    {
        [DataMember(Name = "hash", EmitDefaultValue = false)]
        public string hash { get; set; }

        [DataMember(Name = "v1hash", EmitDefaultValue = false)]
        public string v1hash { get; set; }

        [DataMember(Name = "type", EmitDefaultValue = false)]
        public short type { get; set; }

        [DataMember(Name = "ef_application_identification_data", EmitDefaultValue = false)]
        public byte[] ef_application_identification_data { get; set; }
        /// <summary>
        /// True only for a non-empty array. EmitDefaultValue alone still writes an empty array,
        /// since only null is the default, whereas serializers honouring the ShouldSerialize naming
        /// pattern skip it too. The three methods below follow the same rule.
        /// </summary>
        public bool ShouldSerializeef_application_identification_data()
        {
            return ef_application_identification_data != null && ef_application_identification_data.Length > 0;
        }

        [DataMember(Name = "ef_identification_data", EmitDefaultValue = false)]
        public byte[] ef_identification_data { get; set; }
        public bool ShouldSerializeef_identification_data()
        {
            return ef_identification_data != null && ef_identification_data.Length > 0;
        }

        [DataMember(Name = "efic_data", EmitDefaultValue = false)]
        public byte[] efic_data { get; set; }
        public bool ShouldSerializeefic_data()
        {
            return efic_data != null && efic_data.Length > 0;
        }

        [DataMember(Name = "eficc_data", EmitDefaultValue = false)]
        public byte[] eficc_data { get; set; }
        public bool ShouldSerializeeficc_data()
        {
            return eficc_data != null && eficc_data.Length > 0;
        }
    }
}
