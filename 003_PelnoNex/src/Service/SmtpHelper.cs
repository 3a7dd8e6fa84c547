/*
 * Checks that an SMTP server answers. It opens a TCP socket to the first address DNS returns,
 * expects a 220 greeting, sends HELO with the local host name and expects 250. A wrong code
 * returns false, and any exception also returns false with its message stored in Message.
 */
using System;
using System.Net;
using System.Net.Sockets;
using System.Text;
using System.Threading;


namespace PelnoNex.Service
{
    public static class SmtpHelper
    {
        public static bool TestConnection(string smtpServerAddress, int port, ref string Message)
        {
            try
            {
                // Only the first resolved address is tried.
                IPEndPoint endPoint = new IPEndPoint(Dns.GetHostEntry(smtpServerAddress).AddressList[0], port);
                using (Socket socket = new Socket(endPoint.AddressFamily, SocketType.Stream, ProtocolType.Tcp))
                {
                    socket.Connect(endPoint);
                    if (!CheckResponse(socket, 220))
                    {
                        return false;
                    }
                    SendData(socket, string.Format("HELO {0}\r\n", Dns.GetHostName()));
                    if (!CheckResponse(socket, 250))
                    {
                        return false;
                    }
                    return true;
                }
            }
            catch (Exception ex)
            {
                // Message is set only when an exception occurs; a wrong reply code leaves it
                // unchanged.
                Message = ex.Message;
            }
            return false;
        }

        private static void SendData(Socket socket, string data)
        {
            byte[] bytes = Encoding.ASCII.GetBytes(data);
            socket.Send(bytes, 0, bytes.Length, SocketFlags.None);
        }

        private static bool CheckResponse(Socket socket, int expectedCode)
        {
            // Poll waits up to 30 s for a reply; a socket that is readable with nothing to read
            // was closed by the server.
            if (!socket.Poll(30000000, SelectMode.SelectRead))
            {
                throw new SocketException((int)SocketError.TimedOut);
            }
            if (socket.Available == 0)
            {
                throw new SocketException((int)SocketError.ConnectionReset);
            }
            byte[] buffer = new byte[0x400];
            socket.Receive(buffer, 0, socket.Available, SocketFlags.None);
            // The reply code is read from the first three characters; for example, "250 ok" gives
            // 250.
            if (Convert.ToInt32(Encoding.ASCII.GetString(buffer).Substring(0, 3)) == expectedCode)
            {
                return true;
            }
            return false;
        }
    }

}
