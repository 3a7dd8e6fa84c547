using System;
using System.Collections.Generic;
using System.Text;
using mivevio.reader.api;
using mivevio.reader.api.Data;
using mivevio.reader.api.Model;

namespace PelnoNex.Service.Connections
{
	/// <summary>
	/// Collects complete frames from a byte stream that may split or merge frames across chunks;
	/// one instance holds the partial frame of one stream.
	/// </summary>
	internal class ReaderConTrameDataHandler
	{
		private Transferdata _Frame = new Transferdata();
		private List<Transferdata> _Frames = new List<Transferdata>();

		internal void ResetFrames()
		{
			_Frame = new Transferdata();
			_Frames = new List<Transferdata>();
		}

		/// <summary>
		/// Each buffered frame is decoded as JSON; a leading "[" means an array of events,
		/// otherwise a single event is wrapped in a one-item list so the receiver always gets a
		/// list.
		/// </summary>
		internal void FireFrames(string handler, bool namedpipe, IBaseClientConnection sender)
		{
			if (_Frames != null && _Frames.Count > 0)
			{
				foreach (Transferdata frame in _Frames)
				{
					try
					{
						string json = Encoding.UTF8.GetString(frame.GetRawData());
						if (json.StartsWith("["))
						{
							List<Event> events = JsonHelper.DeserializeToClass<List<Event>>(json);
							sender.ReciveEvent(handler, namedpipe, events);
						}
						else
						{
							Event evnt = JsonHelper.DeserializeToClass<Event>(json);
							List<Event> events = new List<Event>();
							events.Add(evnt);
							sender.ReciveEvent(handler, namedpipe, events);
						}
					}
					catch (Exception exception)
					{
						Internal.LogErrorMessage($"events for ReaderHandler.{(namedpipe ? "namedpipe" : "tcp")}.{handler} faild, raw_data: {BitConverter.ToString(frame.GetRawData()).Replace("-", "")}", exception, false);
					}
				}
				// The list is replaced only after every frame has been offered, so frames are
				// never delivered twice.
				_Frames = new List<Transferdata>();
			}
		}

		/// <summary>
		/// Returns true when the chunk was absorbed, even if no frame completed yet; false only
		/// when framing threw.
		/// </summary>
		internal bool HandleIncomingData(byte[] message, string handler, bool namedpipe)
		{
			try
			{
				if (_Frame.AppendData(message))
				{
					// Bytes past the end of the completed frame belong to the next frame and are
					// fed into a fresh one.
					message = _Frame.overhang_data;
					_Frame.overhang_data = null;
					_Frames.Add(_Frame);
					_Frame = new Transferdata();
					if (message != null && message.Length > 0)
					{
						// One chunk can hold several whole frames, so this keeps splitting until
						// the leftover no longer completes a frame.
						while (_Frame.AppendData(message))
						{
							message = _Frame.overhang_data;
							_Frame.overhang_data = null;
							_Frames.Add(_Frame);
							_Frame = new Transferdata();
							// With no leftover there is nothing to feed a new frame, so the loop
							// stops here.
							if (message == null || message.Length <= 0) break;
						}
					}
				}
				return true;
			}
			catch (Exception exception)
			{
				Internal.LogErrorMessage($"ReaderHandler.{(namedpipe ? "namedpipe" : "tcp")}.{handler}|frames error, {BitConverter.ToString(message).Replace("-", "")}", exception, true);
			}
			return false;
		}
	}
}
