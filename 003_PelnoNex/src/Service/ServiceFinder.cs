/*
 * Finds other instances of the same service on the local network by UDP broadcast. Find sends a
 * FIND message to the .255 address of each local IPv4 address, on every port in PORT_NUMBER.
 * Receive handles each datagram on a listening client and calls StartListening again afterwards.
 * It answers FIND with a FINDRES reply to the sender, and turns each FINDRES reply into a
 * ServiceFinderResult that is cached by sender IP and raised through OnServiceEvent. Stop closes
 * the listening clients, which ends their receive loops.
 */
using System;
using System.Collections.Generic;
using System.Net.NetworkInformation;
using System.Net.Sockets;
using System.Net;
using System.Windows.Forms;
using System.Threading;


namespace PelnoNex.Service
{
	internal class ServiceFinder
    {
        /// <summary>
        /// Listening clients keyed by port number; the key doubles as the async state handed to
        /// Receive.
        /// </summary>
        private Dictionary<int, System.Net.Sockets.UdpClient> udp;
        private Thread t;

        internal delegate void OnServiceDelegate(ServiceFinderResult Entry);
        internal event OnServiceDelegate OnServiceEvent;

        /// <summary>
        /// Discovered services keyed by sender IP text, so a repeated reply from the same host
        /// replaces its entry.
        /// </summary>
        private Dictionary<string, ServiceFinderResult> _fServices = new Dictionary<string, ServiceFinderResult>();

        public void Start()
        {
        }

        /// <summary>
        /// Closing a client makes its pending EndReceive throw, which Receive catches before
        /// rearming; any exception raised here is swallowed.
        /// </summary>
        public void Stop()
        {
            try
            {
                foreach (UdpClient uc in udp.Values)
                {
                    uc.Close();
                } 
            }
            catch {}
        }

        private void StartListening(int idx)
        {
            udp[idx].BeginReceive(Receive, idx);
        }

        private void Receive(System.IAsyncResult ar)
        {
            var idx = (int)ar.AsyncState;
            // Placeholder endpoint; EndReceive overwrites it with the sender's address and port.
            var ip = new IPEndPoint(IPAddress.Any, idx);
            byte[] bytes;
            try
            {
                bytes = udp[idx].EndReceive(ar, ref ip);
            }
            catch (ObjectDisposedException)
            {
                // Either exception ends the loop for this port, because StartListening below is
                // never reached.
                return;
            }
            catch (SocketException)
            {
                return;
            }
            string message = System.Text.Encoding.ASCII.GetString(bytes);

            if (message.StartsWith("#NORVEZO#"))
            {
                // Removes the marker and splits on '#'. A FIND sent by Find gives four fields:
                // name, version, timestamp and command. A FINDRES reply adds the machine name as a
                // fifth field.
                var idf = message.Replace("#NORVEZO#", "").Split('#');
                

                if (idf.Length >= 4 && idf[0] == Program.SERVICE_NAME)
                {
                    var version = idf[1];
                    var timestamp = idf[2];
                    var cmd = idf[3];

                    if (cmd == "FIND")
                    {
                        // Return Device Info

                        var rm = "#NORVEZO#" + Program.SERVICE_NAME + "#" + Application.ProductVersion + "#" + DateTime.UtcNow.ToString("yyyyMMddHHmmss") + "#FINDRES#" + Environment.MachineName + "#IP:PORT#";


                        UdpClient res = new UdpClient();
                        // The reply goes to the sender's address but on the local listening port
                        // idx, not to the sender's source port.
                        IPEndPoint ep = new IPEndPoint(ip.Address, idx);

                        var srm = System.Text.Encoding.ASCII.GetBytes(rm);

                        res.Send(srm, srm.Length, ep);
                        res.Close();
                    }

                    if (cmd == "FINDRES" && idf.Length >= 5)
                    {
                        // IPandPort receives only the sender's address text, or an empty string
                        // when the address is null.
                        var s = new ServiceFinderResult() { IPandPort = ip.Address? .ToString() ?? "", Version = version, MachineName = idf[4]};
                        _fServices[ip.Address?.ToString() ?? ""] = s;
                        OnServiceEvent?.Invoke(_fServices[ip.Address? .ToString() ?? ""]);
                    }
                }

            }

            // Rearms the asynchronous receive so the port keeps listening after each datagram,
            // whether handled or ignored.
            StartListening(idx);
        }

        private int[] PORT_NUMBER = new int[]{15000, 15001, 15010, 15100, 17000};
        
        public void Find()
        {
            var rm = "#NORVEZO#" + Program.SERVICE_NAME + "#" + Application.ProductVersion + "#" + DateTime.UtcNow.ToString("yyyyMMddHHmmss") + "#FIND";

            foreach(var ipa in GetIpAddresses())
            {
                if (ipa.AddressFamily == System.Net.Sockets.AddressFamily.InterNetwork)
                {
                    var ipas = ipa.ToString();
                    var prefix = ipas.Remove(ipas.LastIndexOf('.'));

                    foreach (int port in PORT_NUMBER)
                    {
                        // A new client for each send, closed right after sending, so nothing is
                        // ever read from it.
                        UdpClient res = new UdpClient();
                        IPEndPoint ep = new IPEndPoint(IPAddress.Parse(prefix + ".255"), port);
                        var srm = System.Text.Encoding.ASCII.GetBytes(rm);

                        res.Send(srm, srm.Length, ep);
                        res.Close();
                    }
                }
            }

            
            
        }

        private static List<IPAddress> GetIpAddresses()
        {
            var ipAddressList = new List<IPAddress>();

            foreach (var ni in NetworkInterface.GetAllNetworkInterfaces())
            {
                foreach (var addr in ni.GetIPProperties().UnicastAddresses)
                {
                    if (addr.IsDnsEligible && addr.Address.AddressFamily != AddressFamily.InterNetworkV6)
                    {
                        ipAddressList.Add(addr.Address);
                    }
                }
            }

            return ipAddressList;
        }

        /// <summary>
        /// Value type: the entry passed to OnServiceEvent is a copy of the cached one.
        /// </summary>
        internal struct ServiceFinderResult
        {
            internal string Version { get; set; }
            
            internal string IPandPort { get; set; }
            internal string MachineName { get; set; }
        }
    }
}
