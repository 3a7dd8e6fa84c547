using System;

namespace PelnoNex.Service.InterCom
{
	/// <summary>
	/// The flag byte of an ExtReaderList entry: the two states, then which optional strings follow.
	/// </summary>
	[Flags]
	internal enum ExtReaderListFlags : byte
	{
		None = 0,
		Verified = 1,
		Contactless = 2,
		SerialAv = 4,
		VendorAv = 8,
		TypeAv = 16,
		VersionAv = 32,
		UnitAv = 64
	}
}
