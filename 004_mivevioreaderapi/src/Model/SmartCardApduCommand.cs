/*
 * Data contract for an APDU whose parts (case, CLA, INS, P1, P2, combined P1P2, data and Le) each
 * come with a Use flag. ToCommandApdu hands the whole object and the useT0 choice to CommandApdu.
 */
namespace mivevio.reader.api.Model
{
    using mivevio.reader.api.Apdu;
    using System.Runtime.Serialization;

    [DataContract]
    public class SmartCardApduCommand
    {
        public SmartCardApduCommand()
        {}

        /// <summary>
        /// Because of EmitDefaultValue = false, zero values and false flags are omitted on
        /// serialization and read back as 0 or false. An absent member and an explicit zero
        /// therefore look the same, which is why each part has its own Use flag.
        /// </summary>
        [DataMember(Name = "case", EmitDefaultValue = false)]
        public int IsoCase { get; set; }

        [DataMember(Name = "usecase", EmitDefaultValue = false)]
        public bool UseIsoCase { get; set; }

        [DataMember(Name = "cla", EmitDefaultValue = false)]
        public byte CLA { get; set; }

        [DataMember(Name = "usecla", EmitDefaultValue = false)]
        public bool UseCLA { get; set; }

        [DataMember(Name = "ins", EmitDefaultValue = false)]
        public byte INS { get; set; }

        [DataMember(Name = "useins", EmitDefaultValue = false)]
        public bool UseINS { get; set; }

        [DataMember(Name = "p1", EmitDefaultValue = false)]
        public byte P1 { get; set; }

        [DataMember(Name = "usep1", EmitDefaultValue = false)]
        public bool UseP1 { get; set; }

        [DataMember(Name = "p2", EmitDefaultValue = false)]
        public byte P2 { get; set; }

        [DataMember(Name = "usep2", EmitDefaultValue = false)]
        public bool UseP2 { get; set; }

        /// <summary>
        /// Kept separate from P1 and P2, with its own flag.
        /// </summary>
        [DataMember(Name = "p1p2", EmitDefaultValue = false)]
        public int P1P2 { get; set; }

        [DataMember(Name = "usep1p2", EmitDefaultValue = false)]
        public bool UseP1P2 { get; set; }

        [DataMember(Name = "data", EmitDefaultValue = false)]
        public byte[] Data { get; set; }

        /// <summary>
        /// Leaves out an empty data array, which EmitDefaultValue alone would still write.
        /// </summary>
        public bool ShouldSerializeData()
        {
            return Data != null && Data.Length > 0;
        }

        [DataMember(Name = "usedata", EmitDefaultValue = false)]
        public bool UseData { get; set; }

        [DataMember(Name = "le", EmitDefaultValue = false)]
        public int Le { get; set; }

        [DataMember(Name = "usele", EmitDefaultValue = false)]
        public bool UseLe { get; set; }

        /// <summary>
        /// useT0 defaults to false and is passed on unchanged together with this object.
        /// </summary>
        public CommandApdu ToCommandApdu(bool useT0 = false)
        {
            return new CommandApdu(this,useT0);
        }
    }
}
