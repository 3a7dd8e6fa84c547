/*
 * Frames and validates the separate files of a card image. CardFileData holds one CardFileDataSet
 * per card file, and its two check methods decide, by card generation, whether each required file
 * is present. Each CardFileDataSet keeps raw data and signature bytes. BuildFile prefixes each
 * part with a five-byte header, and WriteTo then appends the framed data and then the framed
 * signature to a stream, so BuildFile has to run before WriteTo.
 */
using System;
using System.IO;

namespace PelnoNex.Service
{
	internal class TachoCardHelpers
	{
		/// <summary>
		/// Every set that a check method reads must be assigned before the call, since the checks
		/// call methods on the sets without testing them for null.
		/// </summary>
		internal class CardFileData {

			public CardFileDataSet ef_icc { set; get; }
			public CardFileDataSet ef_ic { set; get; }
			public CardFileDataSet ef_application_identification { set; get; }
			public CardFileDataSet ef_card_certificate { set; get; }
			public CardFileDataSet ef_ca_certificate { set; get; }
			public CardFileDataSet ef_cardma_certificate { set; get; }
			public CardFileDataSet ef_cardsign_certificate { set; get; }
			public CardFileDataSet ef_link_certificate { set; get; }
			public CardFileDataSet ef_identification { set; get; }
			public CardFileDataSet ef_driving_licence_info { set; get; }
			public CardFileDataSet ef_events_data { set; get; }
			public CardFileDataSet ef_faults_data { set; get; }
			public CardFileDataSet ef_driver_activity_data { set; get; }
			public CardFileDataSet ef_vehicles_used { set; get; }
			public CardFileDataSet ef_places { set; get; }
			public CardFileDataSet ef_control_activity_data { set; get; }
			public CardFileDataSet ef_specific_conditions { set; get; }
			public CardFileDataSet ef_current_usage { set; get; }
			public CardFileDataSet ef_sensor_installation_data { set; get; }
			public CardFileDataSet ef_calibration { set; get; }
			public CardFileDataSet ef_card_download { set; get; }


			/// <summary>
			/// For generation 2 the three certificate sets must have data; for any other value the
			/// single card certificate must. After that, each listed file must have data, and most
			/// must also have a signature. The check stops at the first empty part because of
			/// short-circuit evaluation. The driving licence, IC and sensor installation sets are
			/// not examined here.
			/// </summary>
			public bool CheckWorkshopFile(int Gen) => (Gen == 2 ? ef_cardma_certificate.CheckData() && ef_cardsign_certificate.CheckData() && ef_link_certificate.CheckData() : ef_card_certificate.CheckData()) &&
				ef_ca_certificate.CheckData() &&
				ef_application_identification.CheckData() &&
				ef_application_identification.CheckSign() &&
				ef_identification.CheckData() &&
				ef_identification.CheckSign() &&

				ef_events_data.CheckData() && ef_events_data.CheckSign() &&
				ef_faults_data.CheckData() && ef_faults_data.CheckSign() &&
				ef_driver_activity_data.CheckData() && ef_driver_activity_data.CheckSign() &&
				ef_vehicles_used.CheckData() && ef_vehicles_used.CheckSign() &&
				ef_places.CheckData() && ef_places.CheckSign() &&
				ef_control_activity_data.CheckData() && ef_control_activity_data.CheckSign() &&
				ef_current_usage.CheckSign() && ef_current_usage.CheckData() &&
				ef_calibration.CheckSign() && ef_calibration.CheckData() &&
				ef_card_download.CheckSign() && ef_card_download.CheckData() &&
				ef_specific_conditions.CheckData() && ef_specific_conditions.CheckSign();

			/// <summary>
			/// Both branches check the same data and signature files, including the driving
			/// licence. They differ only in the certificates: one card certificate for generation
			/// 1, and three certificates for generation 2. Current usage, calibration and card
			/// download are not examined.
			/// </summary>
			public bool CheckDriverFile(int Gen)
			{
				if (Gen == 1)
					return ef_card_certificate.CheckData() &&
						ef_ca_certificate.CheckData() &&
						ef_application_identification.CheckData() &&
						ef_application_identification.CheckSign() &&
						ef_identification.CheckData() &&
						ef_identification.CheckSign() &&
						ef_events_data.CheckData() && ef_events_data.CheckSign() &&
						ef_faults_data.CheckData() && ef_faults_data.CheckSign() &&
						ef_driver_activity_data.CheckData() && ef_driver_activity_data.CheckSign() &&
						ef_vehicles_used.CheckData() && ef_vehicles_used.CheckSign() &&
						ef_places.CheckData() && ef_places.CheckSign() &&
						ef_control_activity_data.CheckData() && ef_control_activity_data.CheckSign() &&
						ef_driving_licence_info.CheckSign() && ef_driving_licence_info.CheckData() &&
						ef_specific_conditions.CheckData() && ef_specific_conditions.CheckSign();
				else if (Gen == 2)
					return
						ef_cardma_certificate.CheckData() &&
						ef_cardsign_certificate.CheckData() &&
						ef_ca_certificate.CheckData() &&
						ef_link_certificate.CheckData() &&
						ef_application_identification.CheckData() &&
						ef_application_identification.CheckSign() &&
						ef_identification.CheckData() &&
						ef_identification.CheckSign() &&
						ef_events_data.CheckData() && ef_events_data.CheckSign() &&
						ef_faults_data.CheckData() && ef_faults_data.CheckSign() &&
						ef_driver_activity_data.CheckData() && ef_driver_activity_data.CheckSign() &&
						ef_vehicles_used.CheckData() && ef_vehicles_used.CheckSign() &&
						ef_places.CheckData() && ef_places.CheckSign() &&
						ef_control_activity_data.CheckData() && ef_control_activity_data.CheckSign() &&
						ef_driving_licence_info.CheckSign() && ef_driving_licence_info.CheckData() &&
						ef_specific_conditions.CheckData() && ef_specific_conditions.CheckSign();
				// Any generation other than 1 or 2 is treated as an incomplete file.
				return false;
			}
		}

		/// <summary>
		/// Holds one file's payload and optional signature, plus their framed copies ready to
		/// write.
		/// </summary>
		internal class CardFileDataSet
		{
			internal CardFileDataSet(byte[] Data, byte[] Sign = null)
			{
				this.Sign = Sign;
				this.Data = Data;
			}
			internal void BuildFile(string FileID)
			{
				// The signature part gets type byte 0x01 and the data part 0x00. A part that is
				// null gets no framed copy, but an empty array still gets a header with length 0.
				if (Sign != null) SignWrite = AppendArrays(getbytesforfileflag(FileID, Sign.Length, 0x01), Sign);
				if (Data != null) DataWrite = AppendArrays(getbytesforfileflag(FileID, Data.Length, 0x00), Data);
			}
			private byte[] setbytes_2(Int16 input, bool reverstosend)
			{
				Byte[] b = BitConverter.GetBytes(input);
				if (reverstosend) Array.Reverse(b);
				return b;
			}
			private byte[] getbytesforfileflag(string FILEID, int LNG, Byte TYPED)
			{
				// FILEID must be at least four hex characters. For example "0501" with a 300-byte
				// payload gives 05 01 TYPE 01 2C.
				byte[] flagfile = new byte[5] { byte.Parse(FILEID.Substring(0, 2), System.Globalization.NumberStyles.AllowHexSpecifier), byte.Parse(FILEID.Substring(2, 2), System.Globalization.NumberStyles.AllowHexSpecifier), TYPED, 0x00, 0x00 }; // FILEID (2), TYPE (1), LNG (2) 
				// On a little-endian machine, BitConverter yields low byte first, and the reversal
				// stores the length high byte first. Only the low 16 bits of the length are kept.
				byte[] LNG_16B = setbytes_2((Int16)LNG, true);
				flagfile[3] = LNG_16B[0];
				flagfile[4] = LNG_16B[1];
				return flagfile;
			}
			private byte[] AppendArrays(byte[] a, byte[] b)
			{
				byte[] c = new byte[a.Length + b.Length];
				Buffer.BlockCopy(a, 0, c, 0, a.Length);
				Buffer.BlockCopy(b, 0, c, a.Length, b.Length);
				return c;
			}
			public byte[] SignWrite { set; get; }
			public byte[] DataWrite { set; get; }
			public byte[] Sign { set; get; }
			public byte[] Data { set; get; }

			internal bool CheckSign()
			{
				// A zero-length signature counts the same as a missing one.
				return Sign != null && Sign.Length > 0;
			}
			internal bool CheckData()
			{
				return Data != null && Data.Length > 0;
			}

			internal void WriteTo(MemoryStream FS)
			{
				// Data is written before its signature. Parts that were never built are skipped
				// silently.
				if(DataWrite!=null) FS.Write(DataWrite, 0, DataWrite.Length);
				if (SignWrite != null) FS.Write(SignWrite, 0, SignWrite.Length);
			}
		}
	}
}
