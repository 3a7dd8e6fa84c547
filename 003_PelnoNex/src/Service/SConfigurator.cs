/*
 * Holds the service's settings as mutable fields and properties, with no logic of its own. Many
 * settings pair a value with an isSet flag, but the class never links the two. Assigning a value
 * leaves its flag false, so whatever code fills the object must set both. MAXLOGDAYS starts at 5
 * and LOGPATH starts empty. Every other member starts at false, zero or null until it is assigned.
 */
using nav.reader.ini;
using System.Security;
using System.Security.Cryptography;
using System.Security.Policy;

namespace PelnoNex.Service
{
    /// <summary>
    /// The class has no access modifier, so it is internal. Its public properties can therefore
    /// only be reached from inside the assembly.
    /// </summary>
    class SConfigurator
    {
        internal int MAXLOGDAYS = 5;
        internal string LOGPATH = "";

        /// <summary>
        /// Flag for disableing local server
        /// </summary>
        internal bool isSetdisablelocalserver { get; set; }
        internal bool disablelocalserver { get; set; }

        /// <summary>
        /// Disablepcscstartup
        /// </summary>
        internal bool isSetdisablepcscstartup { get; set; }
        internal bool disablepcscstartup { get; set; }

        /// <summary>
        /// disableremoteserver, remoteserverport
        /// </summary>
        internal bool isSetdisableremoteserver { get; set; }
        internal bool disableremoteserver { get; set; }

        /// <summary>
        /// The port properties are uint, so a negative value cannot be stored. An unassigned port
        /// reads as 0.
        /// </summary>
        internal uint remoteserverport { get; set; }
        internal bool isSetremoteserverport { get; set; }

        /// <summary>
        /// APDU-Logging
        /// </summary>
        internal bool isSetlogccapdu { get; set; }
        internal bool logccapdu { get; set; }

        /// <summary>
        /// ReaderState-Logging
        /// </summary>
        internal bool isSetlogreaderstate { get; set; }
        internal bool logreaderstate { get; set; }

        /// <summary>
        /// ConnectionState-Logging
        /// </summary>
        internal bool isSetlogconnectionstate { get; set; }
        internal bool logconnectionstate { get; set; }

        /// <summary>
        /// Server-Reader-Config
        /// </summary>
        internal bool isSetuseanyreader { get; set; }
        internal bool useanyreader { get; set; }

        /// <summary>
        /// Server-Reader replace
        /// </summary>
        internal bool isSetdisablereaderremoteserver { get; set; }
        internal bool disablereaderremoteserver { get; set; }

        internal uint readerremoteserverport { get; set; }
        internal bool isSetreaderremoteserverport { get; set; }

        /// <summary>
        /// The IP is a plain string that the class does not parse or check.
        /// </summary>
        internal string readerremoteserverip { get; set; }
        internal bool isSetreaderremoteserverip { get; set; }

        /// <summary>
        /// This flag has no matching value property, so the flag is the whole setting.
        /// </summary>
        internal bool isSetDEBUGALL { get; set; }

        internal string appdatapath { get; set; }

        internal string inifile { get; set; }

        /// <summary>
        /// These three are plain fields without isSet flags, and LOGLEVEL has no range check.
        /// </summary>
        internal bool OVERWRITELOGGING;

        internal bool ENABLELOG;
        internal int LOGLEVEL;

        internal string ov_lng { get; set; }

        public string SOCKETENDPOINT { get; set; }
        public string CHECKSOCKETENDPOINT { get; set; }

        /// <summary>
        /// The endpoint flags are internal while the endpoint values are public.
        /// </summary>
        internal bool isSetCHECKSOCKETENDPOINT { get; set; }
        internal bool isSetSOCKETENDPOINT { get; set; }
    }
}
