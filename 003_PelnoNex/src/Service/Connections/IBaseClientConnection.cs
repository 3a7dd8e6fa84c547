/*
 * Base class for reader connections. Open, Start, Stop, the SendEvent overloads, SendData and
 * CloseConnection are empty or return false here, and they act only where a subclass overrides
 * them. Received events and connect or disconnect notices are passed on to the InstanzManager in
 * Host, and received events carry this connection along. Raw bytes are fed, per handler name, into
 * a ReaderConTrameDataHandler that is kept in _FrameHandlers and created on first data; a blank
 * handler name maps to the key "*". FireFrames, ResetFrames and RemoveFrames later act on that
 * same entry, and a reader disconnect removes it.
 */
using nav.reader.ini;
using nav.logging;

using System;
using System.Collections.Generic;
using System.IO.Ports;
using System.Text;
using mivevio.reader.api;
using mivevio.reader.api.Model;
using Newtonsoft.Json;



namespace PelnoNex.Service.Connections
{
    class IBaseClientConnection
    {
        internal delegate void NotifyDelegate(string Title, string Body);

        public InstanzManager Host { get; set; }

        internal event NotifyDelegate OnNotifyEvent;

        /// <summary>
        /// Raises OnNotifyEvent only when at least one handler is subscribed; with none, the call
        /// does nothing.
        /// </summary>
        internal void Notify(string Title, string Body)
        {
            if(OnNotifyEvent != null)
            {
                OnNotifyEvent(Title, Body);
            }
        }

        internal virtual void TimedCall()
        {

        }

        public virtual void Open()
        {
            
        }

        internal virtual void Start(String Host = null, int Port = 0)
        {
            
        }

        internal virtual void Stop()
        {
            
        }


        /// <summary>
        /// Wraps ev_data as compact JSON text in the data field of an Event named ev_index; a null
        /// ev_data leaves data unset. The result of SendEvent is discarded, and on this base class
        /// that call sends nothing.
        /// </summary>
        internal void SendReaderEvent(String Handler, String ev_index, Object ev_data)
        {
            mivevio.reader.api.Model.Event newevent = new mivevio.reader.api.Model.Event();
            newevent.@event = ev_index;
            if (ev_data != null)
            {
                newevent.data = mivevio.reader.api.JsonHelper.SerializeObjectAsMinJsonString(ev_data);
            }
            SendEvent(newevent, Handler);
        }


        internal virtual Boolean SendEvent(mivevio.reader.api.Model.Event @event, String Handler = null)
        {
            return false;
        }

        internal virtual Boolean SendEvent(List<mivevio.reader.api.Model.Event> @event, String Handler = null)
        {
            return false;
        }

        internal virtual Boolean SendData(Byte[] p, string Handler = null)
        {
            return false;
        }
        
        internal virtual Boolean CloseConnection(string Handler = null)
        {
            return false;
        }


        /// <summary>
        /// Serializes the event as compact JSON via JsonHelper and encodes it as UTF-8, the byte
        /// form a subclass can hand to SendData.
        /// </summary>
        internal byte[] GetEventData(mivevio.reader.api.Model.Event @event)
        {
            return Encoding.UTF8.GetBytes(mivevio.reader.api.JsonHelper.SerializeObjectAsMinJsonString(@event));
        }

        internal byte[] GetEventData(List<mivevio.reader.api.Model.Event> @event)
        {
            return Encoding.UTF8.GetBytes(mivevio.reader.api.JsonHelper.SerializeObjectAsMinJsonString(@event));
        }


        /// <summary>
        /// Any exception the host throws while handling the events is caught and discarded, so it
        /// never reaches the code that received them.
        /// </summary>
        internal void ReciveEvent(String handler, Boolean namedpipe, List<mivevio.reader.api.Model.Event> events)
        {
            try
            {
                Host.iOnReciveReaderServerEvent(handler, namedpipe, events, this);
            }
            catch (Exception ex)
            {
            }
        }


        internal void OnReaderConnect(String Handler, Boolean namedpipe)
        {
            try
            {
                Host.iOnReaderConnect(Handler, namedpipe);
            }
            catch (Exception ex)
            {
            }
        }

        /// <summary>
        /// The handler's frame assembler is removed only after the host has been notified; the two
        /// calls share one try block, so if the host throws, the removal is skipped.
        /// </summary>
        internal void OnReaderDisconnect(String Handler, Boolean namedpipe)
        {
            try
            {
                Host.iOnReaderDisconnect(Handler, namedpipe);

                RemoveFrames(Handler, namedpipe);
            }
            catch (Exception ex)
            {
            }

        }

        /// <summary>
        /// This forwarder has no try block, so exceptions from the host reach the caller.
        /// </summary>
        internal void OnReaderServerError(Exception exception, Boolean namedpipe)
        {
            Host.iOnReaderServerError(exception, namedpipe);
        }


        /// <summary>
        /// Frame assemblers keyed by handler name, with "*" holding the one for data that arrives
        /// without a name. Adding and removing entries locks on the dictionary itself.
        /// </summary>
        Dictionary<String, ReaderConTrameDataHandler> _FrameHandlers = new Dictionary<string, ReaderConTrameDataHandler>();

        internal void RemoveFrames(String handler, Boolean namedpipe)
        {
            if (!String.IsNullOrWhiteSpace(handler))
            {
                if (_FrameHandlers.ContainsKey(handler))
                {
                    lock (_FrameHandlers)
                    {
                        _FrameHandlers.Remove(handler);
                    }
                }
            }
        }

        /// <summary>
        /// Three cases. "ANY" drops every assembler, so each handler gets a new one on its next
        /// data. Any other name resets only that assembler, and a blank name resets the "*" one.
        /// Names with no assembler are ignored.
        /// </summary>
        internal void ResetFrames(String handler, Boolean namedpipe)
        {
            if(!String.IsNullOrWhiteSpace(handler))
            {
                if(handler=="ANY")
                {
                    lock (_FrameHandlers)
                    {
                        _FrameHandlers.Clear();
                    }
                }
                else 
                {
                    if (_FrameHandlers.ContainsKey(handler))
                    {
                        _FrameHandlers[handler].ResetFrames();
                    }
                }
            }
            else
            {
                if (_FrameHandlers.ContainsKey("*"))
                {
                    _FrameHandlers["*"].ResetFrames();
                }
            }
        }

        internal void FireFrames(String handler, Boolean namedpipe)
        {
            ReaderConTrameDataHandler frameHandler;
            lock (_FrameHandlers)
            {
                // The lookup runs under the lock, but frames are fired outside it, so other
                // handlers' lookups are not blocked while frames are delivered.
                _FrameHandlers.TryGetValue(!String.IsNullOrWhiteSpace(handler) ? handler : "*", out frameHandler);
            }
            if (frameHandler != null)
            {
                frameHandler.FireFrames(handler, namedpipe, this);
            }
        }

        /// <summary>
        /// Creates the assembler for the handler the first time data arrives. The lookup and creation
        /// run inside the lock.
        /// </summary>
        internal Boolean HandleIncomingData(byte[] message, String handler, Boolean namedpipe)
        {
            // Blank names share the "*" assembler, the same key that FireFrames and ResetFrames
            // fall back to.
            if (String.IsNullOrWhiteSpace(handler)) handler = "*";
            ReaderConTrameDataHandler frameHandler;
            lock (_FrameHandlers)
            {
                if (!_FrameHandlers.TryGetValue(handler, out frameHandler))
                {
                    frameHandler = new ReaderConTrameDataHandler();
                    _FrameHandlers[handler] = frameHandler;
                }
            }
            return (frameHandler.HandleIncomingData(message, handler, namedpipe));
        }
    }
}
