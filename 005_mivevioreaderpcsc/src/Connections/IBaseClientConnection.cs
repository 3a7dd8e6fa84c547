using mivevio.reader.api;
using mivevio.reader.api.Data;
using mivevio.reader.api.Model;
using System;
using System.Collections.Generic;
using System.IO.Ports;
using System.Text;

namespace mivevio.reader.pcsc.Connections
{
    /// <summary>
    /// Shared base for the pipe and TCP connections: keeps the framing state and passes decoded
    /// events to Host, which must be set before data arrives.
    /// </summary>
    internal class IBaseClientConnection {
		Transferdata _Frame = new Transferdata();
		List<Transferdata> _Frames = new List<Transferdata>();

		internal SyrotorServiceCore Host { get; set; }
		internal delegate void NotifyDelegate(string Title, string Body);
		/// <summary>
		/// send notifies to connection-provider
		/// </summary>
		internal event NotifyDelegate OnNotifyEvent;
        internal void Notify(string Title, string Body) {
            if (OnNotifyEvent != null) OnNotifyEvent(Title, Body);
        }
        /// <summary>
        /// Gets or sets the connection index
        /// </summary>
        internal string ConnectionIndex { get; set; }
        /// <summary>
        /// the conenction is based on named pipe
        /// </summary>
        internal bool NamedPipe { get; set; }
        /// <summary>
        /// Gets or sets the connection status
        /// </summary>
        public bool IsConnected { get; set; }
		/// <summary>
		/// if the conenction is ready for sending and receiving
		/// </summary>
		public bool ReadyForData { get; set; }
		/// <summary>
		/// Gets state if connection is ready to send data
		/// </summary>
		internal virtual bool ReadyToSend { get { return false; } }
		internal virtual void TimedCall() { }
        /// <summary>
        /// open the whole connection
        /// </summary>
        public virtual void Open() {
        	}
		/// <summary>
		/// start the connection
		/// </summary>
		/// <param name="connectionIndex"></param>
		/// <param name="Host"></param>
		/// <param name="Port"></param>
		internal virtual void Start(string connectionIndex, string Host = null, int Port = 0) {
		}
		/// <summary>
		/// shut down the connection
		/// </summary>
		internal virtual void Stop() {
        }
		/// <summary>
		/// ev_data is serialized to minimal JSON inside the event, so the data field holds a JSON
		/// string; a null ev_data leaves data unset.
		/// </summary>
		internal void SendReaderEvent(string ev_index, object ev_data) {
			var ev = new Event() { @event = ev_index };
			if (ev_data != null)
				ev.data = JsonHelper.SerializeObjectAsMinJsonString(ev_data);
			SendEvent(ev);
		}
		/// <summary>
		/// send an event to the connected endpoint
		/// </summary>
		/// <param name="event"></param>
		/// <returns></returns>
		internal virtual bool SendEvent(Event @event) {
			return false;
		}
        internal virtual bool SendEvent(List<Event> @event) {
            return false;
        }
        /// <summary>
        /// send raw data to the connected endpoint
        /// </summary>
        /// <param name="p"></param>
        /// <returns></returns>
        internal virtual bool SendData(byte[] p) {
            return false;
        }
        /// <summary>
        /// get the raw data from event
        /// </summary>
        /// <param name="event"></param>
        /// <returns></returns>
        internal byte[] GetEventData(Event @event) {
			return Encoding.UTF8.GetBytes(JsonHelper.SerializeObjectAsMinJsonString(@event));
		}
        internal byte[] GetEventData(List<Event> @event) {
            return Encoding.UTF8.GetBytes(JsonHelper.SerializeObjectAsMinJsonString(@event));
        }
        /// <summary>
        /// reset the command frame, to get the next one (if a valid frame started)
        /// </summary>
        internal void ResetFrames() {
			// Drops any partial frame and pending complete frames, so bytes from an old connection
			// never join data from a new one.
			_Frame = new Transferdata();
			_Frames = new List<Transferdata>();
		}
        /// <summary>
        /// Receives a command to the reader.
        /// </summary>
        /// <param name="events">The command.</param>
        internal void ReciveEvent(List<Event> events) {
			Host.iOnReciveReaderServerEvent(NamedPipe, events, this);
        }
        /// <summary>
		/// fires all received data frames
		/// </summary>
		internal void FireFrames() {
			// Each frame is decoded on its own, so one bad frame is logged and skipped without
			// dropping the others.
			if (_Frames != null && _Frames.Count > 0) {
				foreach (var f in _Frames) {
                    try
                    {
                        var Data = Encoding.UTF8.GetString(f.GetRawData());
                        // A payload starting with "[" is an event array; anything else is read as
                        // a single event and wrapped in a one-item list so the host always gets a
                        // list.
                        if (Data.StartsWith("["))
                        {
                            var events = JsonHelper.DeserializeToClass<List<Event>>(Data);
                            ReciveEvent(events);
                        }
                        else {
                            var single_event = JsonHelper.DeserializeToClass<Event>(Data);
                            var events = new List<Event>();
                            events.Add(single_event);
                            ReciveEvent(events);
                        }
                    }
                    catch (Exception ex)
                    {
                        Internal.LogErrorMessage("events for " + ConnectionIndex + " faild, raw_data: " + BitConverter.ToString(f.GetRawData(), 0).Replace("-", ""), ex, false);
                    }
                }
				//we have fired all commands
				_Frames = new List<Transferdata>();
			}
		}
        /// <summary>
        /// process the incoming data stream
        /// </summary>
        /// <param name="message"></param>
        internal bool HandleIncomingData(byte[] message) {
			try {
				// AppendData returns true once the current frame is complete; bytes past its end
				// come back in overhang_data and must seed the next frame, or a second frame in
				// the same read would be lost.
				if (_Frame.AppendData(message)) {
					message = _Frame.overhang_data;
					_Frame.overhang_data = null;
					_Frames.Add(_Frame);
					_Frame = new Transferdata();
					//maybe we get multiple frames ... lets build them
					if (message != null && message.Length > 0) {
						// One read can carry several whole frames; keep splitting until the
						// leftover is empty or only a partial frame remains, which stays in _Frame
						// for the next call.
						do {
							if (!_Frame.AppendData(message)) break;
							message = _Frame.overhang_data;
							_Frame.overhang_data = null;
							_Frames.Add(_Frame);
							_Frame = new Transferdata();
						} while (message != null && message.Length > 0);
					}
				}
				return true;
			} catch (Exception ex) {
				// Logs the bytes still unhandled, not always the whole input, since message is
				// reassigned to the leftover while looping.
				Internal.LogErrorMessage(ConnectionIndex + "|frames error, " + BitConverter.ToString(message, 0).Replace("-", ""), ex, true);
				return false;
			}
		}
    }
}
