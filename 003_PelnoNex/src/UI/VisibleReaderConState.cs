/*
 * Holds a flattened copy of a LoginForClient event as plain properties. The static FromEvent
 * factory is the only shown code that fills them: it copies ReaderKey from the event's index and
 * starttime unchanged, and turns each other null or empty string into "".
 */
using mivevio.reader.api.Model;

namespace PelnoNex.UI
{
    public class VisibleReaderConState
    {
        /// <summary>
        /// Copied from the event's index without the empty-string fallback, so unlike the other
        /// strings it can be null.
        /// </summary>
        public string ReaderKey { get; set; }

        /// <summary>
        /// Combined text built as contype, " - ", conhandle; for example contype "A" with an empty
        /// conhandle gives "A - ", and both empty give " - ".
        /// </summary>
        public string conview { get; set; }

        public string conhandle { get; set; }
        public string contype { get; set; }

        public string type { get; set; }
        public string appname { get; set; }
        public string machinename { get; set; }
        public string username { get; set; }

        public string userdomainname { get; set; }

        public string osplatform { get; set; }

        public string osversion { get; set; }

        public string appversion { get; set; }

        public uint starttime { get; set; }

        /// <summary>
        /// Event must not be null, since every property reads from it directly.
        /// </summary>
        internal static VisibleReaderConState FromEvent(LoginForClient Event)
        {
            return new VisibleReaderConState()
            {
                ReaderKey = Event.index,
                conhandle = !string.IsNullOrEmpty(Event.conhandle) ? Event.conhandle : "",
                contype = !string.IsNullOrEmpty(Event.contype) ? Event.contype : "",
                conview = (!string.IsNullOrEmpty(Event.contype) ? Event.contype : "")+" - "+(!string.IsNullOrEmpty(Event.conhandle) ? Event.conhandle : ""),
                type = !string.IsNullOrEmpty(Event.type) ? Event.type : "",
                appname = !string.IsNullOrEmpty(Event.appname) ? Event.appname : "",
                machinename = !string.IsNullOrEmpty(Event.machinename) ? Event.machinename : "",
                username = !string.IsNullOrEmpty(Event.username) ? Event.username : "",
                userdomainname = !string.IsNullOrEmpty(Event.userdomainname) ? Event.userdomainname : "",
                osplatform = !string.IsNullOrEmpty(Event.osplatform) ? Event.osplatform : "",
                osversion = !string.IsNullOrEmpty(Event.osversion) ? Event.osversion : "",
                appversion = !string.IsNullOrEmpty(Event.appversion) ? Event.appversion : "",
                starttime = Event.starttime
            };
        }
    }
}
