using System;
using System.Collections.Generic;
using System.Linq;
using mivevio.reader.api.Model;
using FenveNor;

namespace PelnoNex.Service.InterCom
{
	/// <summary>
	/// Describes one reader; can be built from a ReaderState or read from a byte buffer, and
	/// written back to bytes with GetSendData.
	/// </summary>
	public class ExtReaderList
	{
		public string name { get; set; }
		public string type { get; set; }
		public string serial { get; set; }
		public string ver{ get; set; }
		public string vendor { get; set; }
		public string unit { get; set; }
		public bool Verified { get; set; }
		public bool contactless { get; set; }
		public string virtual_index { get; set; }
		public string instance_handler { get; set; }
		public string connection_handler { get; set; }
		public List<string> features { get; set; }

		/// <summary>
		/// A null feature list counts as having no features.
		/// </summary>
		public bool Checkfeature(string feature)
		{
			if (features != null && features.Contains(feature))
			{
				return true;
			}
			return false;
		}

		internal ExtReaderList()
		{

		}

		/// <summary>
		/// Readers built from a ReaderState are always marked verified; blank fields stay as empty
		/// strings.
		/// </summary>
		internal ExtReaderList(ReaderState readerState)
		{
			contactless = false;
			Verified = true;
			name = "";
			virtual_index = "";
			serial = "";
			vendor = "";
			type = "";
			ver = "";
			unit = "";
			features = new List<string>();
			if (!string.IsNullOrWhiteSpace(readerState.index))
			{
				virtual_index = readerState.index;
			}
			if (!string.IsNullOrWhiteSpace(readerState.name))
			{
				name = readerState.name;
			}
			if (!string.IsNullOrWhiteSpace(readerState.serial))
			{
				serial = readerState.serial;
			}
			if (!string.IsNullOrWhiteSpace(readerState.vendor))
			{
				vendor = readerState.vendor;
			}
			if (!string.IsNullOrWhiteSpace(readerState.type))
			{
				type = readerState.type;
			}
			if (!string.IsNullOrWhiteSpace(readerState.version))
			{
				ver = readerState.version;
			}
			if (!string.IsNullOrWhiteSpace(readerState.instance))
			{
				instance_handler = readerState.instance;
			}
			if (readerState.features != null)
			{
				features = readerState.features;
			}
			//Appoint VIUs contactless state
			if (readerState.Checkfeature("contactless")) { contactless = true; }
		}

		/// <summary>
		/// Reads from Data at Pointer and moves Pointer past the fields read, so several entries
		/// can be read back to back.
		/// </summary>
		internal ExtReaderList(byte[] Data, ref int Pointer)
		{
			contactless = false;
			Verified = false;
			name = "";
			virtual_index = "";
			features = new List<string>();
			serial = "";
			vendor = "";
			type = "";
			ver = "";
			unit = "";
			// With no flag byte left every field keeps its empty default and Pointer does not
			// move.
			if (Data.Length >= Pointer + 1)
			{
				// The flag byte says which optional strings follow; name and virtual index are
				// always present.
				ExtReaderListFlags flags = (ExtReaderListFlags)Data[Pointer++];
				name = DataConverter.BytesToSString(Data, ref Pointer);
				virtual_index = DataConverter.BytesToSString(Data, ref Pointer);
				contactless = (flags & ExtReaderListFlags.Contactless) == ExtReaderListFlags.Contactless;
				Verified = (flags & ExtReaderListFlags.Verified) == ExtReaderListFlags.Verified;
				// The optional fields must be read in this order: serial, vendor, type, version,
				// unit.
				if ((flags & ExtReaderListFlags.SerialAv) == ExtReaderListFlags.SerialAv)
				{
					serial = DataConverter.BytesToSString(Data, ref Pointer);
				}
				if ((flags & ExtReaderListFlags.VendorAv) == ExtReaderListFlags.VendorAv)
				{
					vendor = DataConverter.BytesToSString(Data, ref Pointer);
				}
				if ((flags & ExtReaderListFlags.TypeAv) == ExtReaderListFlags.TypeAv)
				{
					type = DataConverter.BytesToSString(Data, ref Pointer);
				}
				if ((flags & ExtReaderListFlags.VersionAv) == ExtReaderListFlags.VersionAv)
				{
					ver = DataConverter.BytesToSString(Data, ref Pointer);
				}
				if ((flags & ExtReaderListFlags.UnitAv) == ExtReaderListFlags.UnitAv)
				{
					unit = DataConverter.BytesToSString(Data, ref Pointer);
				}
			}
		}

		/// <summary>
		/// Layout: flag byte, name, virtual index, then each non-empty optional string in the same
		/// order the reader expects. instance_handler, connection_handler and features are not
		/// written.
		/// </summary>
		public byte[] GetSendData()
		{
			ExtReaderListFlags flags = ExtReaderListFlags.None;
			if (Verified)
			{
				flags |= ExtReaderListFlags.Verified;
			}
			if (contactless)
			{
				flags |= ExtReaderListFlags.Contactless;
			}
			// An empty string and null both leave the field out, and the reader then fills it with
			// an empty string.
			if (!string.IsNullOrEmpty(serial))
			{
				flags |= ExtReaderListFlags.SerialAv;
			}
			if (!string.IsNullOrEmpty(vendor))
			{
				flags |= ExtReaderListFlags.VendorAv;
			}
			if (!string.IsNullOrEmpty(type))
			{
				flags |= ExtReaderListFlags.TypeAv;
			}
			if (!string.IsNullOrEmpty(ver))
			{
				flags |= ExtReaderListFlags.VersionAv;
			}
			if (!string.IsNullOrEmpty(unit))
			{
				flags |= ExtReaderListFlags.UnitAv;
			}
			byte[] sndData = DataConverter.AppendArrays(new byte[] { (byte)flags }, DataConverter.SStringToBytes(name));
			sndData = DataConverter.AppendArrays(sndData, DataConverter.SStringToBytes(virtual_index));
			if (!string.IsNullOrEmpty(serial))
			{
				sndData = DataConverter.AppendArrays(sndData, DataConverter.SStringToBytes(serial));
			}
			if (!string.IsNullOrEmpty(vendor))
			{
				sndData = DataConverter.AppendArrays(sndData, DataConverter.SStringToBytes(vendor));
			}
			if (!string.IsNullOrEmpty(type))
			{
				sndData = DataConverter.AppendArrays(sndData, DataConverter.SStringToBytes(type));
			}
			if (!string.IsNullOrEmpty(ver))
			{
				sndData = DataConverter.AppendArrays(sndData, DataConverter.SStringToBytes(ver));
			}
			if (!string.IsNullOrEmpty(unit))
			{
				sndData = DataConverter.AppendArrays(sndData, DataConverter.SStringToBytes(unit));
			}
			return sndData;
		}
	}
}
