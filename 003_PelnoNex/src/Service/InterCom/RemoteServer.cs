using FenveNor.Tacho;
using FenveNor.Tacho.Commands;
using FenveNor.Tacho.Container;
using PelnoNex.Service.InterCom.WsServices;
using PelnoNex.Service.WebSockets;
using nav.logging;
using mivevio.reader.api;
using System.Collections.Generic;
using System.Text;
using WebSocketSharp.Server;

namespace PelnoNex.Service.InterCom
{
    class RemoteServer
    {

        WebSocketServer server;

        internal delegate void NotifyDelegate(string Title, string Body);
        internal event NotifyDelegate OnNotifyEvent;
        private void Notify(string Title, string Body)
        {
            if (OnNotifyEvent != null)
                OnNotifyEvent(Title, Body);
        }
        internal static InstanzManager Host { get; set; }
        internal byte[] GetEventData(FenveNor.Tacho.Commands.Event @event)
        {
            return Encoding.UTF8.GetBytes(PusherHelper.GetJsonFromObject(@event));
        }

        internal byte[] GetEventData(List<FenveNor.Tacho.Commands.Event> @event)
        {
            return Encoding.UTF8.GetBytes(PusherHelper.GetJsonFromObject(@event));
        }

        internal void SendEvent(FenveNor.Tacho.Commands.Event @event, string Handler = null, bool ignoreloggedin = false)
        {
            SendData(PusherHelper.GetJsonFromObject(@event), Handler, ignoreloggedin);
        }

        internal void SendEvent(List<FenveNor.Tacho.Commands.Event> @event, string Handler = null, bool ignoreloggedin = false)
        {
            SendData(PusherHelper.GetJsonFromObject(@event), Handler, ignoreloggedin);
        }


        public void SendData(string Data, string Handler = null, bool ignoreloggedin = false)
        {
            Host.RemSendData(Data, Handler, ignoreloggedin);
        }

        internal void SendData(byte[] Data, string Handler = null, bool ignoreloggedin = false)
        {
            Host.RemSendData(Data, Handler, ignoreloggedin);
        }
        internal void SendData(TransferConainter transferConainter, string Handler = null, bool ignoreloggedin = false)
        {
            Notify("SendData " + Handler, transferConainter.ToHumanReadableString(false));
            SendData(transferConainter.GetBytes(), Handler, ignoreloggedin);
        }

        internal void Stop()
        {
            server.Stop();
            server = null;
        }
        internal void Start()
        {

            int port = Internal.CfgMan.GenCfg.rem_listen_port;

            if (Internal.SConfigurator.remoteserverport > 0) //Port In CMD // prio 1
                port = (int)Internal.SConfigurator.remoteserverport;


            if (!string.IsNullOrWhiteSpace(Internal.CfgMan.GenCfg.rem_listen_ip) && Internal.CfgMan.GenCfg.rem_listen_ip != "*")
                server = new WebSocketServer(System.Net.IPAddress.Parse(Internal.CfgMan.GenCfg.rem_listen_ip), port, false);
            else
                server = new WebSocketServer(port, false);
            if (Internal.DebugRun)
            {
                server.Log.Level = WebSocketSharp.LogLevel.Error;
                server.Log.Output = LogOutput;
            }


            server.AddWebSocketService<TachoClientService>("/TachoClientService");
            server.Start();
            if (server.IsListening)
            {
                Internal.LogInfoMessage($"RemoteServer listening on port {server.Port}", true);
                foreach (var path in server.WebSocketServices.Paths)
                    Internal.LogInfoMessage($"[RemoteServer] Service: {path}", true);
            }
        }

        private void LogOutput(WebSocketSharp.LogData data, string path)
        {
            string s = data.ToString();
            switch (data.Level)
            {
                case WebSocketSharp.LogLevel.Debug:
                    Internal.LogDebugMessage("[RemoteServer]" + s, true);
                    break;
                case WebSocketSharp.LogLevel.Fatal:
                    Internal.LogFatalMessage("[RemoteServer]" + s, true);
                    break;
                case WebSocketSharp.LogLevel.Error:
                    Internal.LogErrorMessage("[RemoteServer]" + s, true);
                    break;
                case WebSocketSharp.LogLevel.Info:
                    Internal.LogInfoMessage("[RemoteServer]" + s, true);
                    break;
                case WebSocketSharp.LogLevel.Trace:
                    Internal.LogVerboseMessage("[RemoteServer]" + s, true);
                    break;
                case WebSocketSharp.LogLevel.Warn:
                    Internal.LogWarnMessage("[RemoteServer]" + s, true);
                    break;
            }
        }
    }
}
