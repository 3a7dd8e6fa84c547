/*
 * Runs one configured profile. It owns a WebSocket Client that logs in with the profile's
 * credentials, passes that client's events and local card-reader activity to the InstanzManager
 * Host, and keeps per-profile state such as the company-card reader and the vehicle and assistant
 * lists. Card downloads are written as JSON files into the Upload folder named by the profile's
 * pid. TimedCall is called repeatedly after Start: it sends those files as UploadDataEvent events,
 * resends them after two minutes, and deletes each one once iHandleRefCommandAck has recorded a
 * CommandState with state finish for it. Server smart-card commands are run on a local reader
 * through Host.PerformCardCommand, and the answers are sent back.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using FenveNor.Tacho.Commands;
using PelnoNex.Service.Config;
using static PelnoNex.Service.InterCom.InterStructcs;
using PelnoNex.Service.WebSockets;
using nav.DDD;
using FenveNor.Tacho.NCommands;
using mivevio.reader.api.Model;
using Newtonsoft.Json;
using ReaderState = mivevio.reader.api.Model.ReaderState;
using SmartCardCommand = mivevio.reader.api.Model.SmartCardCommand;
using LogMessage = PelnoNex.Service.InterCom.InterStructcs.LogMessage;
using UploadDataEvent = PelnoNex.Service.InterCom.InterStructcs.JsonData.UploadDataEvent;
using ProfileEvent = PelnoNex.Service.InterCom.InterStructcs.JsonData.ProfileEvent;
using mivevio.reader.api.Extensions;
using Assistant = FenveNor.Tacho.NCommands.Assistant;
using ClientReader = FenveNor.Tacho.NCommands.ClientReader;
using Event = FenveNor.Tacho.Commands.Event;
using FileInfo = System.IO.FileInfo;
using ReaderStateRow = FenveNor.Tacho.NCommands.ReaderStateRow;
using Vehicle = FenveNor.Tacho.NCommands.Vehicle;
using ClientReport = FenveNor.Tacho.NCommands.ClientReport;
using ClientSettings = FenveNor.Tacho.NCommands.ClientSettings;
using LogMessageLevel = PelnoNex.Service.InterCom.InterStructcs.LogMessageLevel;
using LogMessageFlags = PelnoNex.Service.InterCom.InterStructcs.LogMessageFlags;

namespace PelnoNex.Service
{
	/// <summary>
	/// Holds one profile between Start and Stop. Host must be set before Start, because Start and
	/// the handlers it hooks call into it.
	/// </summary>
	internal class InstanzClass
	{
		/// <summary>
		/// Profile configuration: null until Start, replaced by Update. Its pid names this
		/// profile's Upload and Error folders and tags everything passed to Host.
		/// </summary>
		private InstanzConfig cfg;
		/// <summary>
		/// Connection used for every send. It is created in Start and set to null in Stop, so
		/// members that use it need a new Start after Stop.
		/// </summary>
		private Client WSClient;
		/// <summary>
		/// The known and unknown reader lists are the caller's list objects, assigned by reference,
		/// so changes made here show on both sides.
		/// </summary>
		private List<string> _knowReaders = new List<string>();
		private List<string> _unknowReaders = new List<string>();
		/// <summary>
		/// Reader configurations keyed by reader index. Update compares them with new ones to
		/// choose between an in-place update and a full restart.
		/// </summary>
		private Dictionary<string, ReaderConfig> _CfgReader = new Dictionary<string, ReaderConfig>();
		/// <summary>
		/// Set by SetDigiDown. When true, TimedCall also sends the shared Upload/Digidown folder,
		/// and acks are also matched against the Digidown collections.
		/// </summary>
		private bool IsDigiDownInstanz = false;
		/// <summary>
		/// Start of the last TimedCall pass that got past the 20-second throttle; MinValue lets the
		/// first pass run at once.
		/// </summary>
		private DateTime LastFolderScan = DateTime.MinValue;
		/// <summary>
		/// Set after an upload file is written, so the next TimedCall skips the 20-second wait;
		/// TimedCall clears it.
		/// </summary>
		public bool _TriggerUploadChecker = false;

		private DateTime LastFileSend = DateTime.MinValue;
		private DateTime LastFileAck = DateTime.MinValue;
		/// <summary>
		/// Event last sent for each file name in the profile's Upload folder, kept so TimedCall can
		/// resend it unchanged.
		/// </summary>
		private Dictionary<string, Event> _LastFileSendData = new Dictionary<string, Event>();
		/// <summary>
		/// Send time per file name. A key here means the file is in flight, and TimedCall adds no
		/// new file while five are in flight.
		/// </summary>
		private Dictionary<string, DateTime> _LastFileSend = new Dictionary<string, DateTime>();
		/// <summary>
		/// File names acknowledged with state finish, waiting for TimedCall to delete them through
		/// ProduceUploadResult.
		/// </summary>
		private List<string> _LastFileSended = new List<string>();
		/// <summary>
		/// File names acknowledged with any other state, handed to ProduceUploadResult with false
		/// on the next pass.
		/// </summary>
		private List<string> _LastFileNotSended = new List<string>();
		/// <summary>
		/// The same four kinds of bookkeeping as above, kept for files in the Upload/Digidown
		/// folder.
		/// </summary>
		private Dictionary<string, Event> _DigiDownLastFileSendData = new Dictionary<string, Event>();
		private Dictionary<string, DateTime> _DigiDownLastFileSend = new Dictionary<string, DateTime>();
		private List<string> _DigiDownLastFileSended = new List<string>();
		private List<string> _DigiDownLastFileNotSended = new List<string>();
		/// <summary>
		/// Parser TimedCall uses for every upload file whose extension is not .json.
		/// </summary>
		private DDDFileHelper DDDHelper = new DDDFileHelper();

		/// <summary>
		/// Last reader and state row per reader index. ReadersOnReaderState writes them, and they
		/// are removed when a reader is unlinked or becomes unknown.
		/// </summary>
		internal Dictionary<string,Client.PrefToState> PrefStates = new Dictionary<string, Client.PrefToState>();
		/// <summary>
		/// Vehicle id taken from the last company-card command. 0 means none, and then vehid is
		/// left out of the profile event.
		/// </summary>
		private uint veh_id = 0;
		/// <summary>
		/// Set while a G1 company card is present without Info. HandleSmartCardReponse then passes
		/// APDU frames to Host.InsepectSmartCardFrameForG1Ident.
		/// </summary>
		private bool _CheckCompanyCardreaderInfo = false;
		/// <summary>
		/// Index of the reader holding the company card, or empty. Company-card commands from the
		/// server run only while it is set.
		/// </summary>
		public string CompanyCardreader = "";
		/// <summary>
		/// Details of the company-card reader, the card and the current vehicle, sent in profile
		/// events. ResetCompanyCardReader clears all of them.
		/// </summary>
		private string cc_reader_name = "";
		private string cc_reader_sn = "";
		private string cc_reader_inst = "";
		private string cc_name = "";
		private string cc_no = "";
		private string cc_gen = "";
		private string cc_exp = "";
		private string cc_issu = "";
		private string cc_vdat = "";
		private string veh_name = "";

		/// <summary>
		/// Last RFID tag passed to Host and when it was passed. Used to drop repeats of the same
		/// tag within two minutes.
		/// </summary>
		private string LastRfidTag = "";
		private DateTime LastRfidTagTime = DateTime.MinValue;

		/// <summary>
		/// Vehicles by Id. A VehicleList replaces the whole map, and ItemListChange events patch
		/// single entries.
		/// </summary>
		private Dictionary<uint, Vehicle> _Vehicles = new Dictionary<uint, Vehicle>();
		private Dictionary<uint, Assistant> _Assistants = new Dictionary<uint, Assistant>();

		/// <summary>
		/// Handler names added by RegisterInterComClient, kept without duplicates.
		/// </summary>
		private List<string> _InterComClients = new List<string>();

		/// <summary>
		/// Stamps the profile's pid and name on a log message. The OR keeps flags that are already
		/// set and adds Profil.
		/// </summary>
		public void FillLogMessage(ref LogMessage msg)
		{
			msg.ProfilPID = this.cfg.pid;
			msg.ProfilName = this.cfg.name;
			msg.Flags |= LogMessageFlags.Profil;
		}

		public InstanzConfig InstConfig
		{
			get
			{
				return cfg;
			}
		}

		public Client ConClient
		{
			get
			{
				return WSClient;
			}
		}

		/// <summary>
		/// Records the outcome of an upload acknowledgement, matched by its reference, which is the
		/// file name sent in the UploadDataEvent. TimedCall acts on what is recorded here on its
		/// next pass.
		/// </summary>
		private void iHandleRefCommandAck(CommandState Data)
		{
			// Only acks for UploadFileRef or UploadDataEvent are handled. Acks of type
			// consumer_import go to the importer, and only when the importer exists and the
			// profile has a login_mno.
			if (Data.command == "UploadFileRef" || Data.command == "UploadDataEvent")
			{
				if (!string.IsNullOrWhiteSpace(Data.commandtype) && Data.commandtype == "consumer_import")
				{
					if (Internal.ConsumerDataImporter != null && cfg != null && !string.IsNullOrWhiteSpace(cfg.login_mno))
					{
						Internal.ConsumerDataImporter.CommandState(cfg.pid, cfg.login_mno, Data);
					}
				}
				else
				{
					// A reference is checked against the Digidown and the profile sets
					// independently, so a name tracked in both is recorded in both.
					if (IsDigiDownInstanz && _DigiDownLastFileSend.ContainsKey(Data.reference))
					{
						// Only state finish counts as delivered. Every other state goes to the
						// not-sent list. The Contains checks keep each name in a list once.
						if (Data.state == "finish")
						{
							// File OK
							if (!_DigiDownLastFileSended.Contains(Data.reference))
								this._DigiDownLastFileSended.Add(Data.reference);
						}
						else
						{
							if (!_DigiDownLastFileNotSended.Contains(Data.reference))
								_DigiDownLastFileNotSended.Add(Data.reference);
						}
					}
					if (_LastFileSend.ContainsKey(Data.reference))
					{
						if (Data.state == "finish")
						{
							// File OK
							if (!_LastFileSended.Contains(Data.reference))
								_LastFileSended.Add(Data.reference);
						}
						else
						{
							if (!_LastFileNotSended.Contains(Data.reference))
								_LastFileNotSended.Add(Data.reference);
						}
					}
				}
			}
		}

		/// <summary>
		/// One upload pass, meant to be called repeatedly. It does nothing more than CompChanges
		/// when there is no client, when the client is not ReadyToSend, or while the importer's
		/// UnlockUploader is false. Unless _TriggerUploadChecker is set, it also returns when the
		/// last pass was 20 seconds ago or less: passes at 0 s and 15 s stop after the check, and
		/// one at 25 s runs.
		/// </summary>
		internal void TimedCall()
		{
			if (WSClient != null)
			{
				// CompChanges runs on every call, before any readiness or throttle check.
				WSClient.CompChanges();

				if (WSClient.ReadyToSend && Internal.ConsumerDataImporter.UnlockUploader)
				{
					if (_TriggerUploadChecker == false && LastFolderScan != DateTime.MinValue)
					{
						DateTime NOW = DateTime.Now;
						TimeSpan ts = NOW.Subtract(LastFolderScan);

						if (ts.TotalSeconds <= 20)
						{
							return;
						}
					}
					// The time is stamped before the work, so the next 20 seconds count from the
					// start of this pass.
					LastFolderScan = DateTime.Now;
					_TriggerUploadChecker = false;

					// Acks are applied first, so delivered files are deleted and their in-flight
					// slots freed before the resend and the scan below count them. ToArray copies
					// each list because ProduceUploadResult removes entries from it during the
					// loop.
					if (_LastFileSended.Count > 0)
					{
						foreach (string s in _LastFileSended.ToArray())
						{
							ProduceUploadResult(s, true);
						}
					}

					if (_LastFileNotSended.Count > 0)
					{
						foreach (string s in _LastFileNotSended.ToArray())
						{
							ProduceUploadResult(s, false);
						}
					}

					// A file still waiting for an ack after more than two minutes is resent with
					// its stored event. The time moves forward only on a successful send, so a
					// failed resend is tried again on the next pass. Example: a file sent at
					// minute 0 is resent by a pass at minute 3, and not by one at minute 1.
					if (_LastFileSend.Count > 0)
					{
						foreach (string file in _LastFileSend.Keys.ToArray())
						{
							DateTime NOW = DateTime.Now;
							TimeSpan ts = NOW.Subtract(_LastFileSend[file]);
							if (ts.TotalMinutes > 2)
							{
								if (WSClient.SendEvent(_LastFileSendData[file]))
								{
									_LastFileSend[file] = DateTime.Now;
								}
							}
						}
					}

					// The same ack handling and resend for the Digidown folder, with DigiFile set
					// so the right folder and collections are used.
					if (IsDigiDownInstanz)
					{
						if (_DigiDownLastFileSended.Count > 0)
						{
							foreach (string s in _DigiDownLastFileSended.ToArray())
							{
								ProduceUploadResult(s, true, true);
							}
						}

						if (_DigiDownLastFileNotSended.Count > 0)
						{
							foreach (string s in _DigiDownLastFileNotSended.ToArray())
							{
								ProduceUploadResult(s, false, true);
							}
						}

						if (_DigiDownLastFileSend.Count > 0)
						{
							foreach (string file in _DigiDownLastFileSend.Keys.ToArray())
							{
								DateTime NOW = DateTime.Now;
								TimeSpan ts = NOW.Subtract(_DigiDownLastFileSend[file]);
								if (ts.TotalMinutes > 2)
								{
									if (WSClient.SendEvent(_DigiDownLastFileSendData[file]))
									{
										_DigiDownLastFileSend[file] = DateTime.Now;
									}
								}
							}
						}
					}

					if (IsDigiDownInstanz)
					{
						// The shared Digidown folder is scanned only while fewer than five of its
						// files are in flight.
						if (Directory.Exists(Internal.DataDir + "Upload" + Program.DirectorySeparatorChar + "Digidown" +
						                     Program.DirectorySeparatorChar) && _DigiDownLastFileSend.Count < 5)
						{
							string[] Files = Directory.GetFiles(Internal.DataDir + "Upload" +
							                                    Program.DirectorySeparatorChar + "Digidown"
							                                    + Program.DirectorySeparatorChar);

							List<FileInfo> Send = new List<FileInfo>();

							// Collects files that are not already in flight. The scan stops early
							// if threads are stopping or the connection is no longer ready.
							foreach (string s in Files)
							{
								if (!Internal.ThreadsActive || !WSClient.ReadyToSend)
									break;

								FileInfo FI = new FileInfo(s);

								if (!_DigiDownLastFileSend.ContainsKey(FI.Name))
								{
									Send.Add(FI);
								}
							}

							if (Internal.ThreadsActive && WSClient.ReadyToSend && Send.Count > 0)
							{
								// Sorted with DateCompareFileInfo and then reversed, which sends
								// the files in the opposite of that comparer's order.
								FileInfo[] ar = Send.ToArray();
								Array.Sort(ar, new DateCompareFileInfo());
								Array.Reverse(ar);

								foreach (FileInfo FI in ar)
								{
									// The cap is checked for each file and counts files added in
									// this loop. With three in flight, at most two more are sent.
									if (!Internal.ThreadsActive || !WSClient.ReadyToSend || _DigiDownLastFileSend.Count >= 5)
										break;

									if (!_DigiDownLastFileSend.ContainsKey(FI.Name))
									{
										bool isvalid = false;
										bool fileisvalid = false;
										string errmsg = "";

										UploadDataEvent updata = new UploadDataEvent();
										// A .json file is read back as a serialized
										// UploadDataEvent. Any other file is parsed by
										// DDDHelper.TryGet and wrapped in a new UploadDataEvent,
										// with a DownloadDataFileInfo built from the parsed file.
										if (FI.Extension == ".json")
										{
											updata = UploadDataEvent.FileDeSerialize(FI.FullName, ref isvalid);
											if (isvalid && updata != null)
											{
												fileisvalid = true;
											}
										}
										else
										{
											UploadHelperItem hi = DDDHelper.TryGet(FI.FullName, true, true);
											if (hi.PhaseState)
											{
												isvalid = true;
												if (hi.Uplf.File.Type != EquipmentType.None)
												{
													fileisvalid = true;

													if (hi.Uplf.File.Data == null || hi.Uplf.File.Data.Length < 1)
													{
														fileisvalid = true;
													}
													else
													{
														DownloadDataFileInfo DFI = DownloadDataFileInfo.From(hi.Uplf.File);
														// A missing source is set to Folder, and a missing
														// crc is filled with SHA1StringHash of the file
														// data.
														if (string.IsNullOrWhiteSpace(DFI.src))
														{
															DFI.src = "Folder";
														}
														if (string.IsNullOrWhiteSpace(DFI.crc))
														{
															if (hi.Uplf.File.Data != null && hi.Uplf.File.Data.Length > 0)
															{
																DFI.crc = DFI.SHA1StringHash(hi.Uplf.File.Data);
															}
														}

														updata = new UploadDataEvent()
														{
															datainfo = DFI,
															filedata = hi.Uplf.File.Data,
														};
													}
												}
											}
											else
											{
												errmsg = hi.PhaseMessage;
											}
										}

										// isvalid false means the file could not be read or
										// parsed, and the parser's message is appended.
										// fileisvalid false means it parsed but gave no usable
										// content. In both cases the file goes to the Error folder
										// and is not sent.
										if (!isvalid)
										{
											MoveFIToError(FI, "Invalid file (can't phase the file) " + errmsg);
										}
										else
										{
											if (!fileisvalid)
											{
												MoveFIToError(FI, "Invalid fileformat");
											}
											else
											{
												// ccount carries the importer's instance count as
												// text.
												updata.ccount = Internal.ConsumerDataImporter.InstanceCount()
													.ToString() ?? "";

												// The file name is the reference. The CommandState
												// that answers this event carries it back, and
												// iHandleRefCommandAck matches it against the
												// in-flight keys.
												updata.reference = FI.Name;

												// The bytes are taken out before serializing, so the
												// JSON in data carries no file content. They travel
												// in base64data instead and are put back afterwards.
												byte[] bdata = updata.filedata;
												updata.filedata = null;

												Event ev = new Event()
												{
													@event = "UploadDataEvent",
													time = DateTime.UtcNow,
													data = PusherHelper.GetJsonFromObject(updata),
													base64data = bdata
												};

												updata.filedata = bdata;

												// The file is recorded as in flight before it is
												// sent. If the send fails, both entries are removed
												// so a later scan picks the file up again, and this
												// pass sends nothing more.
												this._DigiDownLastFileSendData[FI.Name] = ev;
												this._DigiDownLastFileSend[FI.Name] = DateTime.Now;

												if (!WSClient.SendEvent(ev))
												{
													_DigiDownLastFileSendData.Remove(FI.Name);
													_DigiDownLastFileSend.Remove(FI.Name);
													break;
												}
											}
										}
									}
								}

							}
						}

					}

					// The profile's own Upload/pid folder goes through the same scan, parse, error
					// and send steps as the Digidown folder, with its own cap of five in flight.
					if (Directory.Exists(Internal.DataDir + "Upload" + Program.DirectorySeparatorChar + this.cfg.pid +
					                     Program.DirectorySeparatorChar) && _LastFileSend.Count < 5
					)
					{
						string[] Files = Directory.GetFiles(Internal.DataDir + "Upload" + Program.DirectorySeparatorChar +
						                                    this.cfg.pid + Program.DirectorySeparatorChar);

						List<FileInfo> Send = new List<FileInfo>();

						foreach (string s in Files)
						{
							if (!Internal.ThreadsActive || !WSClient.ReadyToSend)
								break;

							FileInfo FI = new FileInfo(s);

							if (!_LastFileSend.ContainsKey(FI.Name))
							{
								Send.Add(FI);
							}
						}

						if (Internal.ThreadsActive && WSClient.ReadyToSend && Send.Count > 0)
						{
							FileInfo[] ar = Send.ToArray();
							Array.Sort(ar, new DateCompareFileInfo());
							Array.Reverse(ar);

							foreach (FileInfo FI in ar)
							{
								// The cap of five counts files sent earlier in this loop as well.
								if (!Internal.ThreadsActive || !WSClient.ReadyToSend || _LastFileSend.Count >= 5)
									break;

								if (!_LastFileSend.ContainsKey(FI.Name))
								{
									bool isvalid = false;
									bool fileisvalid = false;
									string errmsg = "";

									UploadDataEvent updata = new UploadDataEvent();
									// A .json file is read back whole; other files are parsed and
									// wrapped the same way as in the Digidown section.
									if (FI.Extension == ".json")
									{
										updata = UploadDataEvent.FileDeSerialize(FI.FullName, ref isvalid);
										if (isvalid && updata != null)
										{
											fileisvalid = true;
										}
									}
									else
									{
										UploadHelperItem hi = DDDHelper.TryGet(FI.FullName, true, true);
										if (hi.PhaseState)
										{
											isvalid = true;
											if (hi.Uplf.File.Type != EquipmentType.None)
											{
												fileisvalid = true;

												if (hi.Uplf.File.Data == null || hi.Uplf.File.Data.Length < 1)
												{
													fileisvalid = true;
												}
												else
												{
													DownloadDataFileInfo DFI = DownloadDataFileInfo.From(hi.Uplf.File);
													if (string.IsNullOrWhiteSpace(DFI.src))
													{
														DFI.src = "Folder";
													}
													if (string.IsNullOrWhiteSpace(DFI.crc))
													{
														if (hi.Uplf.File.Data != null && hi.Uplf.File.Data.Length > 0)
														{
															DFI.crc = DFI.SHA1StringHash(hi.Uplf.File.Data);
														}
													}

													updata = new UploadDataEvent()
													{
														datainfo = DFI,
														filedata = hi.Uplf.File.Data,
													};
												}
											}
										}
										else
										{
											errmsg = hi.PhaseMessage;
										}
									}

									// Unreadable or empty files are moved to Error/pid and are
									// dropped from the tracking collections there.
									if (!isvalid)
									{
										MoveFIToError(FI, "Invalid file (can't phase the file) " + errmsg);
									}
									else
									{
										if (!fileisvalid)
										{
											MoveFIToError(FI, "Invalid fileformat");
										}
										else
										{
											updata.ccount = Internal.ConsumerDataImporter.InstanceCount().ToString() ??
											                "";

											updata.reference = FI.Name;

											// The bytes move from filedata into base64data so the
											// JSON text stays free of file content.
											byte[] bdata = updata.filedata;
											updata.filedata = null;

											Event ev = new Event()
											{
												@event = "UploadDataEvent",
												time = DateTime.UtcNow,
												data = PusherHelper.GetJsonFromObject(updata),
												base64data = bdata
											};

											updata.filedata = bdata;

											// Marked in flight before sending. A failed send
											// clears the marks and stops this pass.
											this._LastFileSendData[FI.Name] = ev;
											this._LastFileSend[FI.Name] = DateTime.Now;

											if (!WSClient.SendEvent(ev))
											{
												_LastFileSendData.Remove(FI.Name);
												_LastFileSend.Remove(FI.Name);
												break;
											}
										}
									}
								}
							}
						}

					}
				}
			}
		}

		/// <summary>
		/// Logs the message on one line, with CR and LF removed, and moves the file into Error/pid.
		/// If that name is taken, a counter in brackets is put in front: for a.ddd it tries
		/// (1)a.ddd, then (2)a.ddd, and so on, and the search stops early if threads are stopping.
		/// Afterwards the name is removed from the four collections of the profile's Upload folder.
		/// </summary>
		private void MoveFIToError(FileInfo FI, string Message)
		{
			Internal.LogErrorMessage("FileError on " + FI.Name + ": " + Message.Replace("\r", "").Replace("\n", ""),
				true);

			string fn = "{TRCNO}" + FI.Name;
			string df = Internal.DataDir + "Error" + Program.DirectorySeparatorChar + cfg.pid +
			            Program.DirectorySeparatorChar +
			            fn.Replace("{TRCNO}", "");
			if (File.Exists(df))
			{
				int ct = 1;
				do
				{
					df = Internal.DataDir + "Error" + Program.DirectorySeparatorChar +
					     cfg.pid +
					     Program.DirectorySeparatorChar +
					     fn.Replace("{TRCNO}", "(" + ct.ToString() + ")");
					if (!File.Exists(df))
						break;

					ct++;
				} while (Internal.ThreadsActive && File.Exists(df));
			}

			FI.MoveTo(df);

			if (this._LastFileSend.ContainsKey(FI.Name))
			{
				_LastFileSend.Remove(FI.Name);
			}

			if (this._LastFileSendData.ContainsKey(FI.Name))
			{
				_LastFileSendData.Remove(FI.Name);
			}

			if (this._LastFileSended.Contains(FI.Name))
			{
				_LastFileSended.Remove(FI.Name);
			}

			if (this._LastFileNotSended.Contains(FI.Name))
			{
				_LastFileNotSended.Remove(FI.Name);
			}
		}

		/// <summary>
		/// For a delivered file (State true), deletes it from the Digidown folder or from
		/// Upload/pid, chosen by DigiFile, and removes its name from all four collections of that
		/// folder. This frees its in-flight slot for the next scan.
		/// </summary>
		private void ProduceUploadResult(string File, bool State, bool DigiFile = false)
		{
			if (State)
			{
				if (DigiFile)
				{
					if (System.IO.File.Exists(Internal.DataDir + "Upload" + Program.DirectorySeparatorChar + "Digidown" +
					                          Program.DirectorySeparatorChar + File))
					{
						System.IO.File.Delete(Internal.DataDir + "Upload" + Program.DirectorySeparatorChar +
						                      "Digidown" +
						                      Program.DirectorySeparatorChar + File);
					}

					if (this._DigiDownLastFileSend.ContainsKey(File))
					{
						_DigiDownLastFileSend.Remove(File);
					}

					if (this._DigiDownLastFileSendData.ContainsKey(File))
					{
						_DigiDownLastFileSendData.Remove(File);
					}

					if (this._DigiDownLastFileSended.Contains(File))
					{
						_DigiDownLastFileSended.Remove(File);
					}

					if (this._DigiDownLastFileNotSended.Contains(File))
					{
						_DigiDownLastFileNotSended.Remove(File);
					}
				}
				else
				{
					if (System.IO.File.Exists(Internal.DataDir + "Upload" + Program.DirectorySeparatorChar + cfg.pid +
					                          Program.DirectorySeparatorChar + File))
					{
						System.IO.File.Delete(Internal.DataDir + "Upload" + Program.DirectorySeparatorChar + cfg.pid +
						                      Program.DirectorySeparatorChar + File);
					}

					if (this._LastFileSend.ContainsKey(File))
					{
						_LastFileSend.Remove(File);
					}

					if (this._LastFileSendData.ContainsKey(File))
					{
						_LastFileSendData.Remove(File);
					}

					if (this._LastFileSended.Contains(File))
					{
						_LastFileSended.Remove(File);
					}

					if (this._LastFileNotSended.Contains(File))
					{
						_LastFileNotSended.Remove(File);
					}
				}
			}
		}

		/// <summary>
		/// Must run before any other member that uses cfg or WSClient; Update also calls it after
		/// Stop. It creates the Upload/pid and Error/pid folders if they are missing, and an Import
		/// folder named by Internal.TryGetNumber of login_mno. It hooks every client event to the
		/// handlers below and sets the credentials as login_usr@login_mno; for example, user a and
		/// mno 12 give a@12.
		/// </summary>
		internal void Start(InstanzConfig cfg, List<string> BekannteReader, List<string> UnbekannteReader,
			Dictionary<string, ReaderConfig> ReaderConfig)
		{
			this._unknowReaders = UnbekannteReader;
			this._knowReaders = BekannteReader;

			this.cfg = cfg;

			// A new Client on every call. The restart path in Update depends on this, because Stop
			// sets WSClient to null.
			WSClient = new Client();

			if (!Directory.Exists(Internal.DataDir + "Upload" + Program.DirectorySeparatorChar + this.cfg.pid +
			                      Program.DirectorySeparatorChar))
			{
				Directory.CreateDirectory(Internal.DataDir + "Upload" + Program.DirectorySeparatorChar + this.cfg.pid +
				                          Program.DirectorySeparatorChar);
			}

			if (!Directory.Exists(Internal.DataDir + "Error" + Program.DirectorySeparatorChar + this.cfg.pid +
			                      Program.DirectorySeparatorChar))
			{
				Directory.CreateDirectory(Internal.DataDir + "Error" + Program.DirectorySeparatorChar + this.cfg.pid +
				                          Program.DirectorySeparatorChar);
			}

			if (!string.IsNullOrWhiteSpace(this.cfg.login_mno))
			{
				// The importer watches the folder of the mandant's number, as ConsumerDataImporter
				// reads it.
				if (!Directory.Exists(Internal.DataDir + "Import" + Program.DirectorySeparatorChar + Internal.TryGetNumber(this.cfg.login_mno) +
				                      Program.DirectorySeparatorChar))
				{
					Directory.CreateDirectory(Internal.DataDir + "Import" + Program.DirectorySeparatorChar +
					                          Internal.TryGetNumber(this.cfg.login_mno) +
					                          Program.DirectorySeparatorChar);
				}
			}

			_CfgReader = ReaderConfig;

			WSClient.OnCloseEvent += new Client.OnCloseDelegate(this.WSClient_OnCloseEvent);
			WSClient.OnErrorEvent += new Client.OnErrorDelegate(this.WSClient_OnErrorEvent);
			WSClient.OnOpenEvent += new Client.OnOpenDelegate(this.WSClient_OnOpenEvent);
			WSClient.OnReciveAssistantListEvent +=
				new Client.OnReciveAssistantListDelegate(this.WSClient_OnReciveAssistantListEvent);
			WSClient.OnReciveEventDataEvent += new Client.OnReciveEventDataDelegate(this.WSClient_OnReciveEventDataEvent);
			WSClient.OnReciveSingelEventDataEvent +=
				new Client.OnReciveSingelEventDataDelegate(this.WSClient_OnReciveSingelEventDataEvent);
			WSClient.OnReciveVehicleListEvent += new Client.OnReciveVehicleListDelegate(this.WSClient_OnReciveVehicleListEvent);
			WSClient.OnReciveLoginAckEvent += new Client.OnReciveLoginAckDelegate(this.WSClient_OnReciveLoginAckEvent);
			WSClient.OnReciveLogMessageEvent += new Client.OnReciveLogMessageDelegate(this.WSClient_OnReciveLogMessageEvent);
			WSClient.OnReciveExMessageEvent += new Client.OnReciveExMessageDelegate(this.WSClient_OnReciveExMessageEvent);
			WSClient.OnReciveItemListChangeEvent +=
				new Client.OnReciveItemListChangeDelegate(this.WSClient_OnReciveItemListChangeEvent);
			WSClient.SetCredentials(cfg.login_usr + "@" + cfg.login_mno, cfg.login_pw);
			WSClient.SetupConnection(false);

			// An inactive profile keeps a configured client that is not allowed to connect. Update
			// can switch it on later.
			if (!cfg.Inactive)
			{
				WSClient.SetAllowCOnnection(true);
				WSClient.Open();
			}

			// Registration with the importer, matched by UnregisterInstance in Stop or in Update
			// when login_mno changes.
			if (this.cfg != null && !string.IsNullOrWhiteSpace(this.cfg.login_mno))
			{
				Internal.ConsumerDataImporter.RegisterInstance(this.cfg.pid, this.cfg.login_mno);
			}

			RecheckDynamicReaderBinding();
		}

		/// <summary>
		/// With an fcc_hash set, asks Host to activate the dynamic profile, passing true as the
		/// last argument when fcc_number is empty. Without a hash, asks Host to unlink it.
		/// </summary>
		private void RecheckDynamicReaderBinding()
		{
			if (!string.IsNullOrWhiteSpace(cfg.fcc_hash))
			{
				Host.CheckAndActiveDynamicProfile(cfg.pid, cfg.fcc_hash, string.IsNullOrWhiteSpace(cfg.fcc_number));
			}
			else
			{
				Host.CheckAndUnlinkDynamicProfile(cfg.pid);
			}
		}

		internal string GetCompanyCardReader()
		{
			return this.CompanyCardreader;
		}

		/// <summary>
		/// Builds the profile event sent to profile listeners. Company-card fields are filled only
		/// while CompanyCardreader is set, and vehid only when veh_id is above 0. With fillstate,
		/// the state is online when logged in; otherwise it is offline for an active profile and
		/// deactivated for an inactive one.
		/// </summary>
		internal ProfileEvent CreateProfileEvent(bool fillstate)
		{
			ProfileEvent pev = new ProfileEvent();

			pev.ccreader = this.CompanyCardreader;
			if (!string.IsNullOrWhiteSpace(CompanyCardreader))
			{
				pev.ccreadername = this.cc_reader_name;
				pev.ccreadersn = this.cc_reader_sn;
				pev.ccreaderep = this.cc_reader_inst;
				pev.ccname = cc_name;
				pev.ccno = cc_no;
				pev.ccgen = cc_gen;
				pev.ccexp = cc_exp;
				pev.ccissu = cc_issu;
				pev.ccvaldate = cc_vdat;
				pev.vehname = this.veh_name;
				if (this.veh_id > 0)
				{
					pev.vehid = this.veh_id.ToString() ?? "";
				}
			}

			pev.profile = this.cfg.pid;
			pev.name = this.cfg.name;

			if (fillstate)
			{
				// IsConnected reads WSClient directly, so fillstate true needs a client, that is,
				// a call between Start and Stop.
				if (this.IsConnected())
				{
					pev.state = "online";
				}
				else
				{
					if (this.IsActivated())
					{
						pev.state = "offline";
					}
					else
					{
						pev.state = "deactivated";
					}
				}
			}

			if (this.WSClient != null)
			{
				if (this.WSClient.IsLoggedIn)
				{
					// Joined as N2, comma, N1 when N2 is set; for example, N2 X and N1 Y give "X,
					// Y". Otherwise it is N1 alone.
					pev.loginname = ((!string.IsNullOrWhiteSpace(this.WSClient.LastLoginAck.N2))
						? this.WSClient.LastLoginAck.N2 + ", "
						: "") + this.WSClient.LastLoginAck.N1;
					pev.loginmail = ((!string.IsNullOrWhiteSpace(this.WSClient.LastLoginAck.Email))
						? this.WSClient.LastLoginAck.Email
						: "");
				}
			}

			return pev;
		}

		/// <summary>
		/// Callback for card exchanges reported by a reader. It passes the command to
		/// HandleSmartCardReponse and always returns null, leaving finalized unchanged.
		/// </summary>
		internal SmartCardCommand ReadersOnSmartCardCommandExchange(string ReaderIndex, SmartCardCommand command,
			ref bool finalized)
		{
			HandleSmartCardReponse(command);
			return null;
		}

		/// <summary>
		/// Clears every company-card and vehicle field, including veh_id, so later profile events
		/// leave them out.
		/// </summary>
		private void ResetCompanyCardReader()
		{
			CompanyCardreader = "";
			cc_reader_name = "";
			cc_reader_sn = "";
			cc_reader_inst = "";
			cc_name = "";
			cc_no = "";
			cc_gen = "";
			cc_exp = "";
			cc_issu = "";
			cc_vdat = "";
			veh_name = "";
			veh_id = 0;
		}

		/// <summary>
		/// Tracks which reader holds a company card and keeps its details, then passes every state
		/// on to WSClient, PrefStates and Host. dirty_info collects whether any field of the
		/// profile event changed. Only then is a profile event of type ccreader broadcast, so
		/// repeated identical states send none.
		/// </summary>
		internal void ReadersOnReaderState(string ReaderIndex, ClientReader Reader, ReaderStateRow State, ReaderState readerState)
		{
			bool dirty_info = false;

			// A present company card makes this reader the company-card reader. A change of reader
			// alone marks the info dirty.
			if (State.IsPresent && State.Type == EquipmentType.CompanyCard)
			{
				dirty_info = CompanyCardreader != ReaderIndex;

				CompanyCardreader = ReaderIndex;

				// Reset on every company-card state and set again only for a G1 card whose Info is
				// missing.
				this._CheckCompanyCardreaderInfo = false;
				if (!string.IsNullOrWhiteSpace(State.generation))
				{
					if (State.generation == "G1")
					{
						if (State.Info == null)
						{
							_CheckCompanyCardreaderInfo = true;
						}
					}
				}

				if (Reader != null)
				{
					if (this.cc_reader_name != Reader.Name)
					{
						cc_reader_name = Reader.Name;
						dirty_info = true;
					}

					if (this.cc_reader_sn != Reader.Serial)
					{
						cc_reader_sn = Reader.Serial;
						dirty_info = true;
					}

					if (this.cc_reader_inst != Reader.Instance)
					{
						cc_reader_inst = Reader.Instance;
						dirty_info = true;
					}
				}
				else
				{
					if (!string.IsNullOrWhiteSpace(this.cc_reader_name))
					{
						cc_reader_name = "";
						dirty_info = true;
					}

					if (!string.IsNullOrWhiteSpace(this.cc_reader_sn))
					{
						cc_reader_sn = "";
						dirty_info = true;
					}

					if (!string.IsNullOrWhiteSpace(this.cc_reader_inst))
					{
						cc_reader_inst = "";
						dirty_info = true;
					}
				}

				// A missing or empty generation is stored as an empty string.
				string ccgen = (State != null && !string.IsNullOrEmpty(State.generation)) ? State.generation : "";
				if (this.cc_gen != ccgen)
				{
					cc_gen = ccgen;
					dirty_info = true;
				}

				// ccgen is reused as scratch for each card field. The details are copied only when
				// Info is set and has a Number; otherwise any stored details are cleared.
				if (State != null && State.ShouldSerializeInfo() && !string.IsNullOrEmpty(State.Info.Number))
				{
					ccgen = (!string.IsNullOrEmpty(State.Info.Name)) ? State.Info.Name : "";
					if (this.cc_name != ccgen)
					{
						cc_name = ccgen;
						dirty_info = true;
					}

					ccgen = (!string.IsNullOrEmpty(State.Info.Number)) ? State.Info.Number : "";
					if (this.cc_no != ccgen)
					{
						cc_no = ccgen;
						dirty_info = true;
					}

					ccgen = (!string.IsNullOrEmpty(State.Info.ExpiryDate)) ? State.Info.ExpiryDate : "";
					if (this.cc_exp != ccgen)
					{
						cc_exp = ccgen;
						dirty_info = true;
					}

					ccgen = (!string.IsNullOrEmpty(State.Info.IssueDate)) ? State.Info.IssueDate : "";
					if (this.cc_issu != ccgen)
					{
						cc_issu = ccgen;
						dirty_info = true;
					}

					ccgen = (!string.IsNullOrEmpty(State.Info.ValidityBegin)) ? State.Info.ValidityBegin : "";
					if (this.cc_vdat != ccgen)
					{
						cc_vdat = ccgen;
						dirty_info = true;
					}
				}
				else
				{
					if (!string.IsNullOrWhiteSpace(this.cc_name))
					{
						cc_name = "";
						dirty_info = true;
					}

					if (!string.IsNullOrWhiteSpace(this.cc_no))
					{
						cc_no = "";
						dirty_info = true;
					}

					if (!string.IsNullOrWhiteSpace(this.cc_exp))
					{
						cc_exp = "";
						dirty_info = true;
					}

					if (!string.IsNullOrWhiteSpace(this.cc_issu))
					{
						cc_issu = "";
						dirty_info = true;
					}

					if (!string.IsNullOrWhiteSpace(this.cc_vdat))
					{
						cc_vdat = "";
						dirty_info = true;
					}
				}
			}
			else
			{
				// Any other state on the current company-card reader, such as a removed card or a
				// different card type, drops all company-card and vehicle details.
				if (CompanyCardreader == ReaderIndex)
				{
					ResetCompanyCardReader();
					dirty_info = true;
				}
			}

			if (dirty_info)
			{
				ProfileEvent pev = CreateProfileEvent(true);
				pev.type = "ccreader";
				Host.iSendDataToProfil(null, new Event()
				{
					@event = "profileevent",
					time = DateTime.UtcNow,
					data = PusherHelper.GetJsonFromObject(pev)
				});
			}

			// Every state is passed on, whether or not the profile event changed.
			this.WSClient.UpdateReaderState(ReaderIndex, Reader, State, this.cfg.name);
			this.PrefStates[ReaderIndex] = new Client.PrefToState()
			{
				PrefNo = ReaderIndex,
				Reader = Reader,
				profile = this.cfg.name,
				State = State
			};
			this.Host.iOnReaderState(cfg.pid, ReaderIndex, Reader, State, this.cfg.name);
		}

		/// <summary>
		/// Writes a card download into the upload queue and reports the outcome to Host. Any
		/// exception from WriteUploadFile, including the IOException from EnsurePathInside, is
		/// logged and reported as false.
		/// </summary>
		internal bool ReadersOnFileUpload(string ReaderIndex, ClientReader Reader,
			SmartCardManager.MiniCardInfo CurCInfo, DownloadDataFileInfo File, byte[] FileData)
		{
			try
			{
				this.WriteUploadFile(File, "CARDREADER", FileData);
				Internal.LogInfoMessage("write uploadfile " + File.filename, true);
				// Lets the next TimedCall send the new file at once instead of waiting out the
				// 20-second throttle.
				this._TriggerUploadChecker = true;

				Host.iOnFileUpload(cfg.pid, ReaderIndex, Reader, true, CurCInfo, File, FileData);

				return true;
			}
			catch (Exception e)
			{
				Internal.LogErrorMessage("cant write uploadfile " + File.filename, e, true);
			}

			Host.iOnFileUpload(cfg.pid, ReaderIndex, Reader, false, CurCInfo, File, FileData);
			return false;
		}

		/// <summary>
		/// Empty or null data writes nothing and throws nothing, so callers still report success.
		/// Otherwise the UploadDataEvent is written as comp_&lt;ticks&gt;_&lt;filename&gt;.json
		/// into Upload/pid. For example, ticks 5 and filename x.ddd give comp_5_x.ddd.json, and
		/// (1)comp_5_x.ddd.json if that file exists. With Archiv on, the raw bytes are also copied
		/// under Archiv after the JSON is written.
		/// </summary>
		private void WriteUploadFile(DownloadDataFileInfo File, string ArchivType, byte[] data)
		{
			if (data == null || data.Length < 1)
				return;

			if (string.IsNullOrWhiteSpace(File.crc))
			{
				if (data != null && data.Length > 0)
				{
					File.crc = File.SHA1StringHash(data);
				}
			}

			UploadDataEvent uplevent = new UploadDataEvent()
			{
				datainfo = File,
				filedata = data,
				uploadtype = ArchivType
			};


			string df = Internal.DataDir + "Upload" + Program.DirectorySeparatorChar + cfg.pid +
			            Program.DirectorySeparatorChar;
			string fn = "{TRCNO}comp_" + DateTime.Now.Ticks + "_" + File.filename;
			string df_nn = df + fn.Replace("{TRCNO}", "") + ".json";
			// Both target paths are checked before anything is written, so a filename or ident
			// that leads out of its base folder throws and no file is created.
			EnsurePathInside(df, df_nn);
			if (this.cfg.Archiv)
			{
				string archivBase = Internal.DataDir + "Archiv" + Program.DirectorySeparatorChar +
				                    (File.filetype == "VehicleUnit" ? "VU" : "CARD") + Program.DirectorySeparatorChar;
				EnsurePathInside(archivBase, archivBase + File.ident + Program.DirectorySeparatorChar +
				                             ArchivType + Program.DirectorySeparatorChar + File.filename);
			}
			if (System.IO.File.Exists(df_nn))
			{
				int ct = 1;
				do
				{
					df_nn = df + fn.Replace("{TRCNO}", "(" + ct.ToString() + ")") + ".json";
					if (!System.IO.File.Exists(df_nn))
						break;

					ct++;
				} while (Internal.ThreadsActive && System.IO.File.Exists(df_nn));
			}

			// The archive copy is made only when the JSON file was written.
			if (uplevent.SerializeFile(df_nn))
			{
				if (this.cfg.Archiv)
				{
					// Each level of Archiv/<CARD or VU>/<ident>/<ArchivType>/ is created if
					// missing.
					if (!Directory.Exists(Internal.DataDir + "Archiv" + Program.DirectorySeparatorChar + "CARD" +
					                      Program.DirectorySeparatorChar))
					{
						Directory.CreateDirectory(Internal.DataDir + "Archiv" + Program.DirectorySeparatorChar + "CARD" +
						                          Program.DirectorySeparatorChar);
					}

					if (!Directory.Exists(Internal.DataDir + "Archiv" + Program.DirectorySeparatorChar + "VU" +
					                      Program.DirectorySeparatorChar))
					{
						Directory.CreateDirectory(Internal.DataDir + "Archiv" + Program.DirectorySeparatorChar + "VU" +
						                          Program.DirectorySeparatorChar);
					}

					string tmp = "CARD" + Program.DirectorySeparatorChar + File.ident;
					if (File.filetype == "VehicleUnit")
					{
						tmp = "VU" + Program.DirectorySeparatorChar + File.ident;
					}

					if (!Directory.Exists(Internal.DataDir + "Archiv" + Program.DirectorySeparatorChar + tmp +
					                      Program.DirectorySeparatorChar))
					{
						Directory.CreateDirectory(Internal.DataDir + "Archiv" + Program.DirectorySeparatorChar + tmp +
						                          Program.DirectorySeparatorChar);
					}

					if (!Directory.Exists(Internal.DataDir + "Archiv" + Program.DirectorySeparatorChar + tmp +
					                      Program.DirectorySeparatorChar + ArchivType + Program.DirectorySeparatorChar))
					{
						Directory.CreateDirectory(Internal.DataDir + "Archiv" + Program.DirectorySeparatorChar + tmp +
						                          Program.DirectorySeparatorChar
						                          + ArchivType + Program.DirectorySeparatorChar);
					}

					df = Internal.DataDir + "Archiv" + Program.DirectorySeparatorChar + tmp + Program.DirectorySeparatorChar +
					     ArchivType + Program.DirectorySeparatorChar;
					// The archive copy keeps the plain file name, with the same bracketed counter
					// in front when the name is taken.
					fn = "{TRCNO}" + File.filename;
					string df_n = df + fn.Replace("{TRCNO}", "");
					if (System.IO.File.Exists(df_n))
					{
						int ct = 1;
						do
						{
							df_n = df + fn.Replace("{TRCNO}", "(" + ct.ToString() + ")");
							if (!System.IO.File.Exists(df_n))
								break;

							ct++;
						} while (Internal.ThreadsActive && System.IO.File.Exists(df_n));
					}

					// The bytes are not written if threads are stopping.
					if(Internal.ThreadsActive)
						System.IO.File.WriteAllBytes(df_n, data);
				}
			}
		}

		/// <summary>
		/// Resolves both paths to full form and throws an IOException unless path lies strictly
		/// below baseDir, compared without regard to case. A separator is appended to the root so
		/// that a sibling such as Upload\p10 does not count as inside Upload\p1, and a path equal
		/// to the root also throws. Example: base Upload\p1\ with path Upload\p1\..\x.json resolves
		/// to Upload\x.json and throws.
		/// </summary>
		private static void EnsurePathInside(string baseDir, string path)
		{
			string root = Path.GetFullPath(baseDir);
			if (!root.EndsWith(Path.DirectorySeparatorChar.ToString()))
				root += Path.DirectorySeparatorChar;
			string full = Path.GetFullPath(path);
			if (!full.StartsWith(root, StringComparison.OrdinalIgnoreCase) || full.Length <= root.Length)
				throw new IOException("Path is outside of the base directory: " + path);
		}

		internal void ReadersOnLogEntry(string ReaderIndex, string line, Exception e)
		{
		}

		/// <summary>
		/// Every card event goes to Host. An RFID tag is passed on only when it differs from the
		/// last one or more than two minutes have passed: tag A at minute 0 is sent, A at minute 1
		/// is dropped, A at minute 3 is sent. If Host returns false, the time is reset to MinValue,
		/// so the same tag is passed again the next time it is reported.
		/// </summary>
		internal void ReadersOnCardEvent(string ReaderIndex, bool IsIn, ClientReader Reader, string rfIdTag,
			nav.DDD.DDDClass.CardEquipmentType CurCType, SmartCardManager.MiniCardInfo CurCInfo,
			ReaderState readerState)
		{
			Host.iOnCardEvent(cfg.pid, ReaderIndex, IsIn, Reader, rfIdTag, CurCType, CurCInfo);

			if (!string.IsNullOrEmpty(rfIdTag))
			{
				if (LastRfidTag != rfIdTag || DateTime.Now.Subtract(LastRfidTagTime).TotalMinutes > 2)
				{
					LastRfidTagTime = DateTime.Now;
					LastRfidTag = rfIdTag;

					if (!Host.iOnRfidTag(cfg.pid, ReaderIndex, LastRfidTag, Reader))
					{
						LastRfidTagTime = DateTime.MinValue;
					}
				}
			}
		}

		/// <summary>
		/// Serializes the event to JSON and returns its UTF-8 bytes.
		/// </summary>
		internal byte[] GetEventData(FenveNor.Tacho.Commands.Event @event)
		{
			return System.Text.Encoding.UTF8.GetBytes(PusherHelper.GetJsonFromObject(@event));
		}

		/// <summary>
		/// Passes every login ack to Host. On success it sends a ClientReport with the application,
		/// machine, enabled features and readers, and only after that report was sent does it push
		/// reader events with SendReaderEvents(true).
		/// </summary>
		private void WSClient_OnReciveLoginAckEvent(bool State, string Message, LoginAck Data)
		{
			Host.iOnReciveLoginAckEvent(cfg.pid, State, Message, Data);

			if (State)
			{
				ClientReport cr = new ClientReport();
				cr.AppBuildDate = Program.BUILDDATE;
				cr.AppName = Program.SERVICE_NAME;
				cr.AppStartTime = Program.STARTTIME;
				cr.MachineName = Environment.UserName + "@" + Environment.MachineName;
				cr.UserDomainName = PelnoNex.Service.InterCom.InterStructcs.JsonData.DataHelper.GetSetStringValue(Environment.UserDomainName);
				cr.OS = PelnoNex.Service.InterCom.InterStructcs.JsonData.DataHelper.GetSetStringValue(Environment.OSVersion.ToString());
				cr.AppVersion = System.Windows.Forms.Application.ProductVersion;

				cr.ClientSettings = new ClientSettings();
				// t2wafac 0 adds digidown.files.remove and 1 adds digidown.files.archiv; any other
				// value adds neither.
				if (Internal.CfgMan.GenCfg.t2wafac == 0)
					cr.ClientSettings.AddFeature("digidown.files.remove");
				if (Internal.CfgMan.GenCfg.t2wafac == 1)
					cr.ClientSettings.AddFeature("digidown.files.archiv");

				if (Internal.CfgMan.GenCfg.SmtpActiv)
					cr.ClientSettings.AddFeature("smtp");

				if (Internal.CfgMan.GenCfg.rem_listen)
					cr.ClientSettings.AddFeature("remote");

				if (Internal.CfgMan.GenCfg.rem_listen_auth)
					cr.ClientSettings.AddFeature("remote.auth");

				if (Internal.CfgMan.GenCfg.remreaders)
					cr.ClientSettings.AddFeature("remote.readers");

				if (Internal.CfgMan.GenCfg.use_any_reader)
					cr.ClientSettings.AddFeature("any.readers");

				// Readers come from WSClient.PrefStates, not from this class's PrefStates. Both
				// loops walk the same keys, so the reader list and the state list line up by
				// position.
				cr.ClientSettings.Readers = new List<ClientReader>();
				foreach (string s in this.WSClient.PrefStates.Keys)
				{
					cr.ClientSettings.Readers.Add(this.WSClient.PrefStates[s].Reader);
				}

				cr.Readers = new List<ReaderStateRow>();
				foreach (string s in this.WSClient.PrefStates.Keys)
				{
					cr.Readers.Add(this.WSClient.PrefStates[s].State);
				}

				if (this.WSClient.SendEvent(new FenveNor.Tacho.Commands.Event() { @event = "ClientReport", time = DateTime.UtcNow, data = PusherHelper.GetJsonFromObject(cr) }))
				{
					this.WSClient.SendReaderEvents(true);
				}
			}
		}

		/// <summary>
		/// Returns the live dictionary. A VehicleList replaces it with a new one, so a reference
		/// kept from before that event no longer sees later changes.
		/// </summary>
		internal Dictionary<uint, FenveNor.Tacho.NCommands.Vehicle> Vehicles
		{
			get
			{
				return _Vehicles;
			}
		}

		/// <summary>
		/// Live dictionary, replaced as a whole by an AssistantList.
		/// </summary>
		internal Dictionary<uint, Assistant> Assistants
		{
			get
			{
				return _Assistants;
			}
		}

		/// <summary>
		/// VehicleUpdate and AssistantUpdate replace the entry for itemid. VehicleFastUpdate
		/// entries are gathered and merged after the loop into vehicles that are already known,
		/// copying only the unit.tacho.online feature, the ignition, driver.warn and codriver.warn
		/// states, and both driver numbers. Fast updates for unknown Ids are dropped. Because the
		/// merge runs after the loop, a VehicleUpdate and a fast update in the same batch end as
		/// the full record with the fast fields on top.
		/// </summary>
		private void WSClient_OnReciveItemListChangeEvent(Event Data)
		{
			List<FenveNor.Tacho.NCommands.Vehicle> lfup = new List<FenveNor.Tacho.NCommands.Vehicle>();
			// Sub-events are read only when ShouldSerializeevents reports that the list is
			// present.
			if (Data.ShouldSerializeevents())
			{
				foreach (Event ev in Data.events)
				{
					if (ev.@event == "VehicleFastUpdate")
					{
						lfup.Add(PusherHelper.Deserialize<FenveNor.Tacho.NCommands.Vehicle>(ev.data));
					}

					if (ev.@event == "VehicleUpdate")
					{
						_Vehicles[ev.itemid] = PusherHelper.Deserialize<FenveNor.Tacho.NCommands.Vehicle>(ev.data);
					}

					if (ev.@event == "AssistantUpdate")
					{
						_Assistants[ev.itemid] = PusherHelper.Deserialize<FenveNor.Tacho.NCommands.Assistant>(ev.data);
					}
				}
			}

			foreach (FenveNor.Tacho.NCommands.Vehicle ev in lfup)
			{
				if (_Vehicles.ContainsKey(ev.Id))
				{
					FenveNor.Tacho.NCommands.Vehicle cv = _Vehicles[ev.Id];

					if (cv.Checkfeature("unit.tacho.online") != ev.Checkfeature("unit.tacho.online"))
					{
						if (ev.Checkfeature("unit.tacho.online"))
						{
							cv.AddFeature("unit.tacho.online");
						}
						else
						{
							cv.RemoveFeature("unit.tacho.online");
						}
					}

					if (cv.Checkstate("ignition") != ev.Checkstate("ignition"))
					{
						if (ev.Checkstate("ignition"))
						{
							cv.AddState("ignition");
						}
						else
						{
							cv.RemoveState("ignition");
						}
					}

					if (cv.Checkstate("driver.warn") != ev.Checkstate("driver.warn"))
					{
						if (ev.Checkstate("driver.warn"))
						{
							cv.AddState("driver.warn");
						}
						else
						{
							cv.RemoveState("driver.warn");
						}
					}

					if (cv.Checkstate("codriver.warn") != ev.Checkstate("codriver.warn"))
					{
						if (ev.Checkstate("codriver.warn"))
						{
							cv.AddState("codriver.warn");
						}
						else
						{
							cv.RemoveState("codriver.warn");
						}
					}

					cv.DriverNumber = ev.DriverNumber;
					cv.CoDriverNumber = ev.CoDriverNumber;

					_Vehicles[ev.Id] = cv;
				}
			}

			// Host is told after the local maps have changed.
			Host.iOnReciveItemListChangeEvent(cfg.pid, Data);
		}

		/// <summary>
		/// Wraps a single event in a list so it takes the same dispatch path as a batch.
		/// </summary>
		private void WSClient_OnReciveSingelEventDataEvent(Event Data)
		{
			List<Event> ltmp = new List<Event>();
			ltmp.Add(Data);
			WSClient_OnReciveEventDataEvent(ltmp);
		}

		/// <summary>
		/// Dispatches each event by its name. Names not listed here are ignored.
		/// </summary>
		private void WSClient_OnReciveEventDataEvent(List<Event> Data)
		{
			foreach (Event @event in Data)
			{
				if (@event.@event == "VehicleAssistantList")
				{
					WSClient_OnReciveVehicleAssistantListEvent(@event);
				}
				if (@event.@event == "VehicleList")
				{
					WSClient_OnReciveVehicleListEvent(PusherHelper.Deserialize<List<FenveNor.Tacho.NCommands.Vehicle>>(@event.data));
				}
				if (@event.@event == "AssistantList")
				{
					WSClient_OnReciveAssistantListEvent(PusherHelper.Deserialize<List<Assistant>>(@event.data));
				}
				if (@event.@event == "CommandState")
				{
					WSClient_OnReciveCommandState(PusherHelper.Deserialize<CommandState>(@event.data));
				}
				if (@event.@event == "ItemListChange")
				{
					WSClient_OnReciveItemListChangeEvent(@event);
				}

				if (@event.@event == "SmartCardCommand")
				{
					// Data starting with an opening bracket is a JSON array of commands, each
					// handled in turn; anything else is a single command.
					if (@event.data.StartsWith("["))
					{
						foreach (FenveNor.Tacho.NCommands.SmartCardCommand data in PusherHelper.Deserialize<List<FenveNor.Tacho.NCommands.SmartCardCommand>>(@event.data))
						{
							WSClient_OnReciveCompanyCardCommandEvent(data);
						}
					}
					else
					{
						WSClient_OnReciveCompanyCardCommandEvent(PusherHelper.Deserialize<FenveNor.Tacho.NCommands.SmartCardCommand>(@event.data));
					}
				}
			}
		}

		/// <summary>
		/// Unpacks nested VehicleList and AssistantList events and hands them to the same handlers
		/// as top-level ones.
		/// </summary>
		private void WSClient_OnReciveVehicleAssistantListEvent(Event Data)
		{
			if (Data.ShouldSerializeevents())
			{
				foreach (Event event2 in Data.events)
				{
					if (event2.@event == "VehicleList")
					{
						WSClient_OnReciveVehicleListEvent(PusherHelper.Deserialize<List<FenveNor.Tacho.NCommands.Vehicle>>(event2.data));
					}
					if (event2.@event == "AssistantList")
					{
						WSClient_OnReciveAssistantListEvent(PusherHelper.Deserialize<List<Assistant>>(event2.data));
					}
				}
			}
		}

		/// <summary>
		/// Replaces the whole assistant map. Entries missing from the new list are dropped, and for
		/// a duplicate Id the later entry wins.
		/// </summary>
		private void WSClient_OnReciveAssistantListEvent(List<Assistant> Data)
		{
			_Assistants = new Dictionary<uint, Assistant>();
			foreach (Assistant assi in Data)
			{
				_Assistants[assi.Id] = assi;
			}
			Host.iOnReciveAssistantListEvent(cfg.pid, Data);
		}

		/// <summary>
		/// Replaces the whole vehicle map, with the same rules as the assistant list.
		/// </summary>
		private void WSClient_OnReciveVehicleListEvent(List<FenveNor.Tacho.NCommands.Vehicle> Data)
		{
			_Vehicles = new Dictionary<uint, FenveNor.Tacho.NCommands.Vehicle>();
			foreach (FenveNor.Tacho.NCommands.Vehicle assi in Data)
			{
				_Vehicles[assi.Id] = assi;
			}
			Host.iOnReciveVehicleListEvent(cfg.pid, Data);
		}

		/// <summary>
		/// For the CompanyCardReader, GetATR and APDU answers go back to the server, and GetATR is
		/// also sent to the profile and logged as the start of a Remote-Download authentication.
		/// resetcard, authok and autherror go only to the profile, with an info log for authok and
		/// a warning log for autherror. Answers for any other reader are sent to the server.
		/// </summary>
		private void HandleSmartCardReponse(SmartCardCommand real_response)
		{
			FenveNor.Tacho.NCommands.SmartCardCommand response = BuildReaderResponse(real_response);
			if (response.reader == "CompanyCardReader")
			{
				if (response.type == "GetATR" || response.type == "APDU")
				{
					WSClient.SendEvent(new FenveNor.Tacho.Commands.Event() { @event = "SmartCardCommand", time = DateTime.UtcNow, data = PusherHelper.GetJsonFromObject(response) });
					if (response.type == "GetATR")
					{
						Host.iSendDataToProfil(cfg.pid, new FenveNor.Tacho.Commands.Event() { @event = "SmartCardCommand", time = DateTime.UtcNow, data = PusherHelper.GetJsonFromObject(response) });

						LogMessage msg = new LogMessage();
						msg.Ident = response.vehiclename;
						msg.Date = DateTime.UtcNow;
						msg.Function = TService.GetText("Remote-Download");
						msg.Message = TService.GetText("beginne authentifizierung ...");
						msg.Level = LogMessageLevel.Info;
						FillLogMessage(ref msg);
						msg.PreBuildFlags();

						Host.SendLogMessage(msg);
					}
					// With logccapdu on, each APDU is logged with vehicle, reader, request and
					// response as hex, plus the reader's own log text when there is one.
					if (response.type == "APDU" && Internal.SConfigurator.logccapdu)
					{
						if (!string.IsNullOrWhiteSpace(real_response.readerlog))
						{
							Internal.LogDebugMessage("CCAPDU[" + real_response.vehicleid + "/" + real_response.vehiclename + "/" + real_response.usedreader + "]: " + (real_response.ShouldSerializerequest() ? real_response.request.ToHexString('\0') : "") + " >> " + (real_response.ShouldSerializefullapduresponse() ? real_response.fullapduresponse.ToHexString('\0') : "") + "\r\n-- " + real_response.readerlog, true);
						}
						else
						{
							Internal.LogDebugMessage("CCAPDU[" + real_response.vehicleid + "/" + real_response.vehiclename + "/" + real_response.usedreader + "]: " + (real_response.ShouldSerializerequest() ? real_response.request.ToHexString('\0') : "") + " >> " + (real_response.ShouldSerializefullapduresponse() ? real_response.fullapduresponse.ToHexString('\0') : ""), true);
						}
					}
					// Frames are inspected only while a G1 card lacks Info and both request and
					// full response are present.
					if (response.type == "APDU" && _CheckCompanyCardreaderInfo && real_response.ShouldSerializerequest() && real_response.ShouldSerializefullapduresponse())
					{
						this.Host.InsepectSmartCardFrameForG1Ident(this.CompanyCardreader, real_response);
					}
				}
				if (response.type == "resetcard" || response.type == "authok" || response.type == "autherror")
				{
					Host.iSendDataToProfil(cfg.pid, new FenveNor.Tacho.Commands.Event() { @event = "SmartCardCommand", time = DateTime.UtcNow, data = PusherHelper.GetJsonFromObject(response) });

					if (response.type == "authok")
					{
						LogMessage msg = new LogMessage();
						msg.Ident = response.vehiclename;
						msg.Date = DateTime.UtcNow;
						msg.Function = TService.GetText("Remote-Download");
						msg.Message = TService.GetText("authentifizierung erfolgreich");
						msg.Level = LogMessageLevel.Info;
						FillLogMessage(ref msg);
						msg.PreBuildFlags();

						Host.SendLogMessage(msg);
					}

					if (response.type == "autherror")
					{
						LogMessage msg = new LogMessage();
						msg.Ident = response.vehiclename;
						msg.Date = DateTime.UtcNow;
						msg.Function = TService.GetText("Remote-Download");
						msg.Message = TService.GetText("authentifizierung fehlgeschlagen");
						msg.Level = LogMessageLevel.Warn;
						FillLogMessage(ref msg);
						msg.PreBuildFlags();

						Host.SendLogMessage(msg);
					}
				}
			}
			else
			{
				WSClient.SendEvent(new FenveNor.Tacho.Commands.Event() { @event = "SmartCardCommand", time = DateTime.UtcNow, data = PusherHelper.GetJsonFromObject(response) });
			}
		}

		/// <summary>
		/// Takes the type from secondreference when it is set. BuildReaderCommand stores the
		/// server's type there, so the answer carries the type of the command it replies to.
		/// fullapduresponse is preferred over response; with neither, response stays unset.
		/// </summary>
		private FenveNor.Tacho.NCommands.SmartCardCommand BuildReaderResponse(SmartCardCommand Data)
		{
			FenveNor.Tacho.NCommands.SmartCardCommand real_response = new FenveNor.Tacho.NCommands.SmartCardCommand()
			{
				request = Data.request,
				reader = Data.reader,
				error = Data.error,
				usedreader = Data.usedreader,
				vehicleid = Data.vehicleid,
				vehiclename = Data.vehiclename,
				type = (!string.IsNullOrWhiteSpace(Data.secondreference) ? Data.secondreference : Data.type)
			};
			if (Data.ShouldSerializefullapduresponse())
			{
				real_response.response = Data.fullapduresponse;
			}
			else
			{
				if (Data.ShouldSerializeresponse())
				{
					real_response.response = Data.response;
				}
			}
			return real_response;
		}

		/// <summary>
		/// usereader selects the local reader. secondreference keeps the server's type so
		/// BuildReaderResponse can restore it.
		/// </summary>
		private SmartCardCommand BuildReaderCommand(FenveNor.Tacho.NCommands.SmartCardCommand Data, string usereader = null)
		{
			mivevio.reader.api.Model.SmartCardCommand ret = new SmartCardCommand()
			{
				request = Data.request,
				reader = Data.reader,
				usereader = usereader,
				reference = "wscexchange",
				secondreference = Data.type,
				vehicleid = Data.vehicleid,
				vehiclename = Data.vehiclename,
				type = Data.type
			};

			return ret;
		}

		/// <summary>
		/// Routes a server card command to a local reader. Without a reader name, or when the named
		/// reader does not exist, the command is sent back with error readernotfound. Commands for
		/// CompanyCardReader go to the reader in CompanyCardreader and only for the five listed
		/// types; with no company-card reader set, they are dropped without a reply.
		/// </summary>
		private void WSClient_OnReciveCompanyCardCommandEvent(FenveNor.Tacho.NCommands.SmartCardCommand Data)
		{
			if (!string.IsNullOrWhiteSpace(Data.reader))
			{
				if (Data.reader == "CompanyCardReader")
				{
					if (!string.IsNullOrWhiteSpace(CompanyCardreader))
					{
						if (
							Data.type == "GetATR"
							|| Data.type == "APDU"
							|| Data.type == "resetcard"
							|| Data.type == "authok"
							|| Data.type == "autherror"
							)
						{
							if (Host.CheckReaderExists(CompanyCardreader))
							{
								// The vehicle is taken from the command. Example: veh_id is 7 and
								// authok arrives with vehicleid 7. The first check leaves 7, the
								// reset below then clears id and name, and DirtyVeh makes a
								// profile event of type scc go out.
								bool DirtyVeh = false;
								if (!string.IsNullOrWhiteSpace(Data.vehiclename))
								{
									if (veh_name != Data.vehiclename)
									{
										veh_name = Data.vehiclename;
										DirtyVeh = true;
									}
								}
								else
								{
									if (!string.IsNullOrWhiteSpace(veh_name))
									{
										veh_name = "";
										DirtyVeh = true;
									}
								}
								if (Data.vehicleid > 0)
								{
									if (veh_id != Data.vehicleid)
									{
										veh_id = Data.vehicleid;
										DirtyVeh = true;
									}
								}
								else
								{
									if (veh_id > 0)
									{
										veh_id = 0;
										DirtyVeh = true;
									}
								}
								// These three types end the vehicle binding after it was set
								// above.
								if (
									Data.type == "resetcard"
									|| Data.type == "authok"
									|| Data.type == "autherror"
									)
								{
									if (veh_id > 0)
									{
										veh_id = 0;
										veh_name = "";
										DirtyVeh = true;
									}
								}

								if (DirtyVeh)
								{
									ProfileEvent pev = CreateProfileEvent(true);
									pev.type = "scc";
									Host.iSendDataToProfil(null, new Event()
									{
										@event = "profileevent",
										time = DateTime.UtcNow,
										data = PusherHelper.GetJsonFromObject(pev)
									});
								}

								mivevio.reader.api.Model.SmartCardCommand cmd = BuildReaderCommand(Data, CompanyCardreader);
								bool realexc = false;
								// When realexc is true the answer is handled here at once;
								// otherwise this method handles no answer.
								mivevio.reader.api.Model.SmartCardCommand res = Host.PerformCardCommand(cmd, null, ref realexc);
								if (realexc)
									HandleSmartCardReponse(res);
							}
							else
							{
								Data.error = "readernotfound";
								WSClient.SendEvent(new FenveNor.Tacho.Commands.Event() { @event = "SmartCardCommand", time = DateTime.UtcNow, data = PusherHelper.GetJsonFromObject(Data) });
							}
						}
					}
				}
				else
				{
					if (Host.CheckReaderExists(Data.reader))
					{
						mivevio.reader.api.Model.SmartCardCommand cmd = BuildReaderCommand(Data, Data.reader);
						bool realexc = false;
						mivevio.reader.api.Model.SmartCardCommand res = Host.PerformCardCommand(cmd, null, ref realexc);
						if (realexc)
							HandleSmartCardReponse(res);
					}
					else
					{
						Data.error = "readernotfound";
						WSClient.SendEvent(new FenveNor.Tacho.Commands.Event() { @event = "SmartCardCommand", time = DateTime.UtcNow, data = PusherHelper.GetJsonFromObject(Data) });
					}
				}
			}
			else
			{
				Data.error = "readernotfound";
				WSClient.SendEvent(new FenveNor.Tacho.Commands.Event() { @event = "SmartCardCommand", time = DateTime.UtcNow, data = PusherHelper.GetJsonFromObject(Data) });
			}
		}

		/// <summary>
		/// Only acks that carry a reference and have itemid 0 are treated as upload acks.
		/// </summary>
		private void WSClient_OnReciveCommandState(CommandState Data)
		{
			if (!string.IsNullOrWhiteSpace(Data.reference) && Data.itemid == 0)
			{
				iHandleRefCommandAck(Data);
			}
		}

		/// <summary>
		/// These handlers pass client events to Host, tagged with the profile's pid.
		/// </summary>
		private void WSClient_OnReciveExMessageEvent(ExMessage Data)
		{
			Host.iOnReciveExMessageEvent(cfg.pid, Data);
		}

		private void WSClient_OnReciveLogMessageEvent(FenveNor.Tacho.Commands.LogMessage Data)
		{
			Host.iOnReciveLogMessageEvent(cfg.pid, Data);
		}

		private void WSClient_OnOpenEvent()
		{
			Host.iOnOpenEvent(cfg.pid);
		}

		private void WSClient_OnErrorEvent(Exception Exception, string Message)
		{
			Host.iOnErrorEvent(cfg.pid, Exception, Message);
		}

		/// <summary>
		/// The close also passes the profile's Inactive flag.
		/// </summary>
		private void WSClient_OnCloseEvent(ushort Code, string Reason)
		{
			Host.iOnCloseEvent(cfg.pid, Code, Reason, cfg.Inactive);
		}

		/// <summary>
		/// Unregisters from the importer when the profile has a login_mno, then closes and drops
		/// the client. Start can be called again afterwards.
		/// </summary>
		internal void Stop()
		{
			if (cfg != null && !string.IsNullOrWhiteSpace(cfg.login_mno) && Internal.ConsumerDataImporter != null)
			{
				Internal.ConsumerDataImporter.UnregisterInstance(this.cfg.pid, cfg.login_mno);
			}

			if (this.WSClient != null)
			{
				this.WSClient.Close();
				this.WSClient = null;
			}
		}

		/// <summary>
		/// Joins the reader config fields with spaces and a leading and trailing space. Two configs
		/// count as equal in Update only when all these fields give the same text.
		/// </summary>
		private string GetHash(ReaderConfig c)
		{
			return " " + c.name + " " + c.type + " " + c.idx + " " + c.serial + " " + c.ver + " " + c.vendor + " " +
			       c.ep_instance + " " + c.instanz + " " + c.contactless + " ";
		}

		/// <summary>
		/// Builds key-plus-hash lists of the old and new reader configs and compares them in
		/// enumeration order, so a different order also counts as a change. With no change, the
		/// profile is updated in place. Otherwise the instance restarts through Stop and Start,
		/// which also creates a new client and a new registration.
		/// </summary>
		internal void Update(InstanzConfig cfg, List<string> BekannteReader, List<string> UnbekannteReader,
			Dictionary<string, ReaderConfig> ReaderConfig)
		{
			List<string> oReader = new List<string>();
			foreach (KeyValuePair<string, ReaderConfig> cfgReader in _CfgReader)
			{
				oReader.Add(cfgReader.Key + " " + GetHash(cfgReader.Value));
			}

			List<string> nReader = new List<string>();
			foreach (KeyValuePair<string, ReaderConfig> cfgReader in ReaderConfig)
			{
				nReader.Add(cfgReader.Key + " " + GetHash(cfgReader.Value));
			}

			if (oReader.SequenceEqual(nReader) && nReader.SequenceEqual(oReader))
			{
				string osam = "";
				string nsam = "";
				if (this.cfg != null)
					osam = this.cfg.login_mno;
				if (cfg != null)
					nsam = cfg.login_mno;

				// The old login_mno is unregistered while this.cfg still holds the old pid; the
				// new one is registered further down, after cfg is replaced.
				if (osam != nsam)
				{
					if (!string.IsNullOrWhiteSpace(osam) && Internal.ConsumerDataImporter != null)
					{
						Internal.ConsumerDataImporter.UnregisterInstance(this.cfg.pid, osam);
					}
				}

				// On a change of the Inactive flag, going inactive forbids and closes the
				// connection, and going active sets the credentials, allows the connection and
				// opens it. Without a change, only the credentials are set.
				bool activedirty = false;
				if (cfg.Inactive != this.cfg.Inactive)
				{
					activedirty = true;
				}

				this.cfg = cfg;

				if (this.WSClient != null)
				{
					if (activedirty)
					{
						if (this.cfg.Inactive)
						{
							this.WSClient.SetAllowCOnnection(false);
							this.WSClient.Close();
						}
						this.WSClient.SetCredentials(cfg.login_usr + "@" + cfg.login_mno, cfg.login_pw);
						if (!this.cfg.Inactive)
						{
							this.WSClient.SetAllowCOnnection(true);
							this.WSClient.Open();
						}
					}
					else
					{
						this.WSClient.SetCredentials(cfg.login_usr + "@" + cfg.login_mno, cfg.login_pw);
					}
				}

				if (osam != nsam)
				{
					if (!string.IsNullOrWhiteSpace(nsam) && Internal.ConsumerDataImporter != null)
					{
						Internal.ConsumerDataImporter.RegisterInstance(this.cfg.pid, nsam);
					}
				}

				RecheckDynamicReaderBinding();
			}
			else
			{
				Stop();
				Start(cfg, BekannteReader, UnbekannteReader, ReaderConfig);
			}
		}

		/// <summary>
		/// Detaches a reader from this profile. If it held the company card, the details are reset
		/// and a ccreader profile event is sent. Its state is then cleared in WSClient and Host
		/// with null reader and state, it is removed from PrefStates, and the index moves from the
		/// known list to the unknown list.
		/// </summary>
		internal void UnlinkDynamicReader(string ReaderIndex)
		{
			if (!string.IsNullOrWhiteSpace(CompanyCardreader))
			{
				if (ReaderIndex == CompanyCardreader)
				{
					this.ResetCompanyCardReader();

					ProfileEvent pev = CreateProfileEvent(true);
					pev.type = "ccreader";
					Host.iSendDataToProfil(null, new Event()
					{
						@event = "profileevent",
						time = DateTime.UtcNow,
						data = PusherHelper.GetJsonFromObject(pev)
					});
				}
			}

			this.WSClient.UpdateReaderState(ReaderIndex, null, null, cfg.name);

			if (this.PrefStates.ContainsKey(ReaderIndex))
			{
				this.PrefStates.Remove(ReaderIndex);
			}

			Host.iOnReaderState(cfg.pid, ReaderIndex, null, null, cfg.name);

			if (!_unknowReaders.Contains(ReaderIndex))
			{
				_unknowReaders.Add(ReaderIndex);
			}

			if (_knowReaders.Contains(ReaderIndex))
			{
				_knowReaders.Remove(ReaderIndex);
			}
		}

		/// <summary>
		/// Clears the state of every listed index the same way as UnlinkDynamicReader, resetting
		/// the company-card details once if CompanyCardreader is in the list. The list then
		/// replaces _unknowReaders by reference.
		/// </summary>
		internal void UpdateUnknowReader(List<string> list)
		{
			if (!string.IsNullOrWhiteSpace(CompanyCardreader))
			{
				if (list.Contains(CompanyCardreader))
				{
					this.ResetCompanyCardReader();

					ProfileEvent pev = CreateProfileEvent(true);
					pev.type = "ccreader";
					Host.iSendDataToProfil(null, new Event()
					{
						@event = "profileevent",
						time = DateTime.UtcNow,
						data = PusherHelper.GetJsonFromObject(pev)
					});
				}
			}

			foreach (string s in list)
			{
				this.WSClient.UpdateReaderState(s, null, null, cfg.name);

				if (this.PrefStates.ContainsKey(s))
				{
					this.PrefStates.Remove(s);
				}

				Host.iOnReaderState(cfg.pid, s, null, null, cfg.name);
			}

			_unknowReaders = list;
		}

		/// <summary>
		/// Replaces the known list by reference.
		/// </summary>
		internal void UpdateKnowReader(List<string> list)
		{
			_knowReaders = list;
		}

		/// <summary>
		/// Returns false without sending while threads are stopping or the client is not
		/// ReadyToSend, and true only when WSClient.SendEvent succeeds. The list overload and
		/// SendData follow the same rule.
		/// </summary>
		public bool SendEvent(FenveNor.Tacho.Commands.Event @event)
		{
			if (Internal.ThreadsActive && WSClient.ReadyToSend && WSClient.SendEvent(@event))
			{
				return true;
			}
			return false;
		}

		public bool SendEvent(List<FenveNor.Tacho.Commands.Event> @event)
		{
			if (Internal.ThreadsActive && WSClient.ReadyToSend && WSClient.SendEvent(@event))
			{
				return true;
			}
			return false;
		}

		internal bool SendData(FenveNor.Tacho.Container.TransferConainter Container)
		{
			if (Internal.ThreadsActive && WSClient.ReadyToSend && WSClient.SendData(Container))
			{
				return true;
			}
			return false;
		}

		/// <summary>
		/// The manager this instance reports to. It must be set before Start.
		/// </summary>
		internal InstanzManager Host { get; set; }

		/// <summary>
		/// Switches on handling of the Upload/Digidown folder in TimedCall and in the ack handling.
		/// </summary>
		internal void SetDigiDown(bool IsDigi)
		{
			IsDigiDownInstanz = IsDigi;
		}

		public List<string> InterComClients
		{
			get
			{
				return _InterComClients;
			}
		}

		internal void UnregisterInterComClient(string Handler)
		{
			if (_InterComClients.Contains(Handler))
			{
				_InterComClients.Remove(Handler);
			}
		}

		internal void RegisterInterComClient(string Handler)
		{
			if (!_InterComClients.Contains(Handler))
			{
				_InterComClients.Add(Handler);
			}
		}

		internal bool IsActivated()
		{
			return !cfg.Inactive;
		}

		internal LoginAck GetLastLoginAck()
		{
			return WSClient.LastLoginAck;
		}

		/// <summary>
		/// Checks only the login. IsRealConnected also needs a client that is not null and is
		/// ReadyToSend.
		/// </summary>
		internal bool IsConnected()
		{
			return WSClient.IsLoggedIn;
		}

		public bool IsRealConnected()
		{
			if (WSClient != null && WSClient.ReadyToSend && WSClient.IsLoggedIn)
			{
				return true;
			}
			return false;
		}

		/// <summary>
		/// Does the same as ReadersOnFileUpload for files from other sources. The event's
		/// uploadtype is used as the archive folder name, and the result is reported through
		/// Host.iOnOtherFileUpload.
		/// </summary>
		private bool int_OnFileUpload(FenveNor.Tacho.NCommands.UploadDataEvent File)
		{
			try
			{
				this.WriteUploadFile(File.datainfo, File.uploadtype, File.filedata);
				Internal.LogInfoMessage("write " + File.uploadtype + " uploadfile " + File.datainfo.filename, true);
				this._TriggerUploadChecker = true;

				this.Host.iOnOtherFileUpload(cfg.pid, File.uploadtype, true, File.datainfo);

				return true;
			}
			catch (Exception e)
			{
				Internal.LogErrorMessage("cant write " + File.uploadtype + " uploadfile " + File.datainfo.filename, e,
					true);
			}

			Host.iOnOtherFileUpload(cfg.pid, File.uploadtype, false, File.datainfo);
			return false;
		}

		/// <summary>
		/// Writes every file even after a failure. Returns false if any write failed, and true for
		/// an empty list.
		/// </summary>
		internal bool UploadData(List<FenveNor.Tacho.NCommands.UploadDataEvent> UploadStateEvent)
		{
			bool ret = true;

			foreach (FenveNor.Tacho.NCommands.UploadDataEvent File in UploadStateEvent)
			{
				if (!int_OnFileUpload(File))
					ret = false;
			}

			return ret;
		}
		
	}
}
