/*
 * Data contract for one card's state: index and instance strings, identification data, error and
 * state text, and a dictionary of named byte blocks. Null members and zero generation or proc_gen
 * values are omitted on serialization, so readers of the output must treat a missing number as 0.
 */
namespace mivevio.reader.api.Model
{
    using System.Collections.Generic;
    using System.Runtime.Serialization;

    [DataContract]
    public class CardIdentificationState
    {
        [DataMember(Name = "index", EmitDefaultValue = false)]
        public string index { get; set; }

        [DataMember(Name = "instance", EmitDefaultValue = false)]
        public string instance { get; set; }

        [DataMember(Name = "ident", EmitDefaultValue = false)]
        public CardIdentificationData ident { get; set; }

        [DataMember(Name = "error", EmitDefaultValue = false)]
        public string error { get; set; }

        [DataMember(Name = "state", EmitDefaultValue = false)]
        public string state { get; set; }

        [DataMember(Name = "data", EmitDefaultValue = false)]
        public Dictionary<string, byte[]> data { get; set; }

        [DataMember(Name = "generation", EmitDefaultValue = false)]
        public short generation { get; set; }

        [DataMember(Name = "proc_gen", EmitDefaultValue = false)]
        public short proc_gen { get; set; }
    }
}
