/*
 * Defines the JSON data contracts for the reader service settings and loads them from disk.
 * Configuration is the root: it holds general settings, a list of reader entries and a
 * ConnectionConfiguration with one named-pipe entry and one TCP-socket entry.
 * Configuration.ConfigFileDeSerialize and LocalConfiguration.ConfigFileDeSerialize read a whole
 * file and pass the text to JsonHelper. They report success through the ref flag instead of
 * throwing. ConnectionDetailsConfiguration.CanUseThisEntry decides whether a single connection
 * entry is complete enough to use.
 */
using System;
using System.Collections.Generic;
using System.Runtime.Serialization;

namespace mivevio.reader.api.App
{
    [DataContract]
    public class ReadersConfiguration
    {
        public ReadersConfiguration()
        { }
        [DataMember]
        public bool active { get; set; }
        [DataMember]
        public string id { get; set; }
        [DataMember]
        public string port { get; set; }
        [DataMember]
        public List<string> features { get; set; }
    }
    [DataContract]
    public class ConnectionConfiguration
    {
        public ConnectionConfiguration()
        { }
        [DataMember]
        public ConnectionDetailsConfiguration namedpipe { get; set; }
        [DataMember]
        public ConnectionDetailsConfiguration tcpsocket { get; set; }
    }
    [DataContract]
    public class ConnectionDetailsConfiguration
    {
        public ConnectionDetailsConfiguration()
        { }
        [DataMember]
        public bool active { get; set; }
        [DataMember]
        public string iporhostname { get; set; }
        [DataMember]
        public uint port { get; set; }
        [DataMember]
        public string auth_token { get; set; }

        /// <summary>
        /// An inactive entry is always rejected. An active non-TCP entry needs nothing else. A TCP
        /// entry also needs a non-blank auth_token, a host that Uri.CheckHostName classifies as Dns
        /// or IPv4, and a port from 1 to 65535. For example, an active entry with a token, host
        /// "localhost" and port 8080 gives true, while host "::1" is classified as IPv6 and gives
        /// false.
        /// </summary>
        public bool CanUseThisEntry(bool isTcp = false)
        {
            if (active == true)
            {
                if (isTcp == true)
                {
                    if (String.IsNullOrWhiteSpace(auth_token) == true)
                        return false;

                    if (String.IsNullOrWhiteSpace(iporhostname) == false)
                    {
                        var htype = Uri.CheckHostName(iporhostname);

                        // Only DNS names and IPv4 literals pass; IPv6, Basic and Unknown
                        // classifications reject the entry.
                        if (htype != UriHostNameType.Dns && htype != UriHostNameType.IPv4)
                            return false;
                    }
                    else
                        return false;

                    // port is unsigned, so this test excludes only 0 and values above the TCP port
                    // range.
                    if (port > 0 && port < 65536)
                    {
                        return true;
                    }
                    else
                        return false;
                }
                else
                    return true;
            }
            else
                return false;
        }
    }
    [DataContract]
    public class Configuration
    {
        public Configuration()
        { }
        [DataMember]
        public bool active { get; set; }
        [DataMember]
        public string fortype { get; set; }
        [DataMember]
        public string id { get; set; }
        [DataMember]
        public int maxthreads { get; set; }
        [DataMember]
        public List<ReadersConfiguration> readers { get; set; }
        [DataMember]
        public ConnectionConfiguration connections { get; set; }
        /// <summary>
        /// Read or parse failures do not escape this method: any exception is caught, and the
        /// caller gets a freshly constructed Configuration with OK false. Callers must test OK
        /// before trusting the fields.
        /// </summary>
        public static Configuration ConfigFileDeSerialize(string file, ref bool OK)
        {
            OK = false;
            // This default object is what gets returned whenever reading or deserializing does not
            // succeed.
            Configuration result = new Configuration();

            try
            {
                var buf = System.IO.File.ReadAllText(file);
                if (buf != null)
                {
                    var res2 = JsonHelper.DeserializeToClass<Configuration>(buf);
                    if (res2 != null)
                    {
                        result = (Configuration)res2;
                        OK = true;
                    }
                }
            }
            catch (Exception)
            {
                OK = false;
            }

            return result;
        }
    }
    [DataContract]
    public class LocalProxyConfiguration
    {
        public LocalProxyConfiguration()
        { }
        [DataMember]
        public bool use { get; set; }
        [DataMember]
        public string url { get; set; }
        [DataMember]
        public string user { get; set; }
        [DataMember]
        public string pass { get; set; }
        [DataMember]
        public string domain { get; set; }
    }
    [DataContract]
    public class LocalConfiguration
    {
        public LocalConfiguration()
        { }
        [DataMember]
        public string applicationdatapath { get; set; }
        [DataMember]
        public LocalProxyConfiguration proxy { get; set; }

        /// <summary>
        /// Follows the same contract as Configuration.ConfigFileDeSerialize, applied to the local
        /// settings file.
        /// </summary>
        public static LocalConfiguration ConfigFileDeSerialize(string file, ref bool OK)
        {
            OK = false;
            LocalConfiguration result = new LocalConfiguration();

            try
            {
                var buf = System.IO.File.ReadAllText(file);
                if (buf != null)
                {
                    var res2 = JsonHelper.DeserializeToClass<LocalConfiguration>(buf);
                    if (res2 != null)
                    {
                        result = (LocalConfiguration)res2;
                        OK = true;
                    }
                }
            }
            catch (Exception)
            {
                OK = false;
            }

            return result;
        }
    }
}
