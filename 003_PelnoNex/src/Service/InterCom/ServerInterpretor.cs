using FenveNor.Tacho.Commands;
using FenveNor.Tacho.Container;
using PelnoNex.Service.WebSockets;
using System;
using System.Collections.Generic;
using System.Text;

namespace PelnoNex.Service.InterCom
{
    class ServerInterpretor
    {
        internal InstanzManager Host { get; set; }
        internal byte[] processCommand(TransferConainter UC, string Client, bool LocalServer)
        {
            byte[] ret = new byte[] { };
            int offset = 0;
            switch (UC.Command)
            {
                case FenveNor.Tacho.CommandCode.InterComClient:
                    switch (UC.InterComCommand)
                    {
                        case InterComCommandCode.MultiTransferContainer:
                            HandleCommand(new InterStructcs.MultiTransferContainer(UC.Data, ref offset), Client, LocalServer);
                            break;
                        case InterComCommandCode.CommandAcknowledgment:
                            break;
                        case InterComCommandCode.Config:
                            ret = HandleCommand(new InterStructcs.Config(UC.Data, ref offset), Client, LocalServer);
                            break;
                        case InterComCommandCode.ChangeProfil:
                            ret = HandleChangeProfilCommand(Encoding.Default.GetString(UC.Data), Client, LocalServer);
                            break;
                        case InterComCommandCode.EditConfigItem:
                            ret = HandleCommand(new InterStructcs.ConfigItem(UC.Data, ref offset), Client, LocalServer);
                            break;
                        case InterComCommandCode.ClientChatEvent:
                            ret = HandleCommand(new InterStructcs.ClientChatEvent(UC.Data, ref offset), Client, LocalServer);
                            break;
                        case InterComCommandCode.JSONContainer:
                            try
                            {
                                string strData = Encoding.UTF8.GetString(UC.Data);
                                if (strData.StartsWith("["))
                                {
                                    var t = PusherHelper.Deserialize<List<Event>>(strData);

                                    HandleCommand(t, Client, LocalServer);
                                }
                                else
                                {
                                    var t = PusherHelper.Deserialize<Event>(strData);
                                    var l = new List<Event>();
                                    l.Add(t);
                                    HandleCommand(l, Client, LocalServer);
                                }
                            }
                            catch (Exception ex)
                            {
                                Internal.LogErrorMessage("Client JSONContainer for " + Client + " faild", ex);
                            }
                            break;
                        case InterComCommandCode.OtherUploadStateEvent:
                            ret = HandleRCommand(new InterStructcs.OtherUploadStateEvent(UC.Data, ref offset), Client, LocalServer);
                            break;
                        case InterComCommandCode.SendWSCommand:
                            ret = HandleWSCommand(new FenveNor.Tacho.Container.TransferConainter(UC.Data), Client, LocalServer);
                            break;
                        case InterComCommandCode.None:
                        default:
                            break;
                    }
                    break;
            }
            return ret;
        }
        internal void HandleCommand(List<Event> events, string Client, bool LocalServer)
        {
            Host.iHandleClientEvents(events, Client, LocalServer);
        }

        private byte[] HandleCommand(InterStructcs.ClientChatEvent clientChatEvent, string Client, bool LocalServer)
        {
            return Host.iHandleClientChat(clientChatEvent, Client, LocalServer);
        }

        private byte[] HandleRCommand(InterCom.InterStructcs.OtherUploadStateEvent otherUploadStateEvent, string Client, bool LocalServer)
        {
            var nue = otherUploadStateEvent.ToNew();
            return Host.iSendUploadDataCommand(nue, Client, LocalServer);
        }
        private byte[] HandleWSCommand(FenveNor.Tacho.Container.TransferConainter transferConainter, string Client, bool LocalServer)
        {
            return Host.iSendDataCommand(transferConainter, Client, LocalServer);
        }

        private byte[] HandleCommand(InterCom.InterStructcs.ConfigItem Data, string Client, bool LocalServer)
        {
            return Host.iHandleEditConfigItem(Data.ToNewInter(), Client, LocalServer);
        }

        private void HandleCommand(InterCom.InterStructcs.MultiTransferContainer Data, string Client, bool LocalServer)
        {
            foreach (var i in Data.Items)
            {
                var rB = processCommand(i, Client, LocalServer);
                if (rB != null && rB.Length > 0)
                {
                    Host.iSendData(rB, LocalServer, Client);
                }
            }
        }

        private byte[] HandleChangeProfilCommand(string Profil, string Client, bool LocalServer)
        {
            return Host.iHandleChangeProfilCommand(Profil, Client, LocalServer);
        }

        private byte[] HandleCommand(InterCom.InterStructcs.Config config, string Client, bool LocalServer)
        {
            return new byte[0];
        }


    }
}
