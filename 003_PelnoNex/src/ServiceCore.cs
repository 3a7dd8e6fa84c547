using System;
using PelnoNex.Service;
using System.Threading;
using System.IO;
using System.Collections.Generic;
using FenveNor.Tacho;
using FenveNor.Tacho.NCommands;
using mivevio.reader.api.Model;
using System.Diagnostics;

namespace PelnoNex
{
	internal class ServiceCore
	{
		Boolean reader_sub_process_handled = false;
		Process reader_sub_process = null;
		EventWaitHandle reader_sub_process_handle = null;

		Exception fatalreaderex = null;

		Thread _th = null;

		bool _RequestStart = false;
		bool _UnlookStart = false;

		Dictionary<string, Service.InterCom.ExtReaderList> OvUsedReaders = new Dictionary<string, Service.InterCom.ExtReaderList>();
		string _LastLogPath = "";
		int _LastLogLevel = 0;
		int _LastLogCleanDay = 0;

		Service.DigiReader DigiMan = new Service.DigiReader();
		Service.InstanzManager Instanzer = new Service.InstanzManager();

		// local helper

		internal delegate void NotifyDelegate(string Title, string Body);
		internal event NotifyDelegate OnNotifyEvent = null;

		private void Notify(string Title, string Body)
		{
			if (OnNotifyEvent != null) OnNotifyEvent(Title, Body);
		}

		// Outside 
		internal void Init(bool RunFromService)
		{
			TService.Init();

			// Load and OVR first ini read

			if (File.Exists(Internal.SConfigurator.inifile))
			{
				nav.reader.ini.INIREADER ini = new nav.reader.ini.INIREADER(Internal.SConfigurator.inifile);
				if (string.IsNullOrWhiteSpace(ini.getValue("SERVICE", "CLIENTWEBSOCKET", false)) == false)
				{
					// The pattern below: an ini value is taken only when non-blank and when the
					// setting was not already set (isSet flags), so earlier settings outrank the
					// ini. Flags are true only for the exact string "1".
					if (Internal.SConfigurator.isSetSOCKETENDPOINT == false) Internal.SConfigurator.SOCKETENDPOINT = ini.getValue("SERVICE", "CLIENTWEBSOCKET", false);
				}

				if (string.IsNullOrWhiteSpace(ini.getValue("SERVICE", "CLIENTVERIFYWEBSOCKET", false)) == false)
				{
					if (Internal.SConfigurator.isSetCHECKSOCKETENDPOINT == false) Internal.SConfigurator.CHECKSOCKETENDPOINT = ini.getValue("SERVICE", "CLIENTVERIFYWEBSOCKET", false);
				}

				if (string.IsNullOrWhiteSpace(ini.getValue("SERVICE", "APPDATAPATH", false)) == false)
				{
					if (string.IsNullOrWhiteSpace(Internal.SConfigurator.appdatapath))
						Internal.SConfigurator.appdatapath = ini.getValue("SERVICE", "APPDATAPATH", false);
				}

				if (Internal.SConfigurator.isSetDEBUGALL == false)
				{
					Internal.WriteANYMessages = (ini.getValue("SERVICE", "DEBUGMESSAGES", false) == "1");
				}

				if (string.IsNullOrWhiteSpace(ini.getValue("SERVICE", "LOGCCAPDU", false)) == false)
				{
					if (Internal.SConfigurator.isSetlogccapdu == false) Internal.SConfigurator.logccapdu = (ini.getValue("SERVICE", "LOGCCAPDU", false) == "1");
				}

				if (string.IsNullOrWhiteSpace(ini.getValue("SERVICE", "USEANYREADERTOIDENTIFYCC", false)) == false)
				{
					if (Internal.SConfigurator.isSetuseanyreader == false) Internal.SConfigurator.useanyreader = (ini.getValue("SERVICE", "USEANYREADERTOIDENTIFYCC", false) == "1");
				}

				if (string.IsNullOrWhiteSpace(ini.getValue("SERVICE", "LOGREADERSTATE", false)) == false)
				{
					if (Internal.SConfigurator.isSetlogreaderstate == false) Internal.SConfigurator.logreaderstate = (ini.getValue("SERVICE", "LOGREADERSTATE", false) == "1");
				}

				if (string.IsNullOrWhiteSpace(ini.getValue("SERVICE", "LOGCONNECTIONSTATE", false)) == false)
				{
					if (Internal.SConfigurator.isSetlogconnectionstate == false) Internal.SConfigurator.logconnectionstate = (ini.getValue("SERVICE", "LOGCONNECTIONSTATE", false) == "1");
				}

				if (string.IsNullOrWhiteSpace(ini.getValue("SERVICE", "DISABLELOCALSERVER", false)) == false)
				{
					if (Internal.SConfigurator.isSetdisablelocalserver == false) Internal.SConfigurator.disablelocalserver = (ini.getValue("SERVICE", "DISABLELOCALSERVER", false) == "1");
				}

				if (string.IsNullOrWhiteSpace(ini.getValue("SERVICE", "DISABLEPCSCSTART", false)) == false)
				{
					if (Internal.SConfigurator.isSetdisablepcscstartup == false) Internal.SConfigurator.disablepcscstartup = (ini.getValue("SERVICE", "DISABLEPCSCSTART", false) == "1");
				}

				if (string.IsNullOrWhiteSpace(ini.getValue("SERVICE", "DISABLEREMOTESERVER", false)) == false)
				{
					if (Internal.SConfigurator.isSetdisableremoteserver == false) Internal.SConfigurator.disableremoteserver = (ini.getValue("SERVICE", "DISABLEREMOTESERVER", false) == "1");
				}

				if (string.IsNullOrWhiteSpace(ini.getValue("SERVICE", "REMOTESERVERPORT", false)) == false)
				{
					if (Internal.SConfigurator.isSetremoteserverport == false) Internal.SConfigurator.remoteserverport = Internal.TryGetNumber(ini.getValue("SERVICE", "REMOTESERVERPORT", false));
				}

				if (string.IsNullOrWhiteSpace(ini.getValue("SERVICE", "DISABLEREADERREMOTESERVER", false)) == false)
				{
					if (Internal.SConfigurator.isSetdisablereaderremoteserver == false) Internal.SConfigurator.disablereaderremoteserver = (ini.getValue("SERVICE", "DISABLEREADERREMOTESERVER", false) == "1");
				}

				if (string.IsNullOrWhiteSpace(ini.getValue("SERVICE", "REMOTEREADERSERVERPORT", false)) == false)
				{
					if (Internal.SConfigurator.isSetreaderremoteserverport == false)
					{
						Internal.SConfigurator.readerremoteserverport = Internal.TryGetNumber(ini.getValue("SERVICE", "REMOTEREADERSERVERPORT", false));
						// Only a positive port marks the setting as set; a value that gives 0
						// leaves it open for a later source.
						if (Internal.SConfigurator.readerremoteserverport > 0) Internal.SConfigurator.isSetreaderremoteserverport = true;
					}
				}

				if (string.IsNullOrWhiteSpace(ini.getValue("SERVICE", "REMOTEREADERSERVERIP", false)) == false)
				{
					if (Internal.SConfigurator.isSetreaderremoteserverip == false)
					{
						Internal.SConfigurator.readerremoteserverip = ini.getValue("SERVICE", "REMOTEREADERSERVERIP", false);
						Internal.SConfigurator.isSetreaderremoteserverip = true;
					}
				}

				if (string.IsNullOrWhiteSpace(ini.getValue("PROXY", "USEPROXY", false)) == false)
				{
					if (Internal.ProxySetter.IsSet == false)
					{
						Internal.ProxySetter.UseProxy = (ini.getValue("PROXY", "USEPROXY", false) == "1");
						if (Internal.ProxySetter.UseProxy)
						{
							if (string.IsNullOrWhiteSpace(ini.getValue("PROXY", "URL", false)) == false)
								Internal.ProxySetter.ProxyUrl = ini.getValue("PROXY", "URL", false);
							if (string.IsNullOrWhiteSpace(ini.getValue("PROXY", "USER", false)) == false)
								Internal.ProxySetter.ProxyUser = ini.getValue("PROXY", "USER", false);
							if (string.IsNullOrWhiteSpace(ini.getValue("PROXY", "PASS", false)) == false)
								Internal.ProxySetter.ProxyPassword = ini.getValue("PROXY", "PASS", false);
							if (string.IsNullOrWhiteSpace(ini.getValue("PROXY", "DOMAIN", false)) == false)
								Internal.ProxySetter.ProxyDomain = ini.getValue("PROXY", "DOMAIN", false);
						}
					}
				}

				// Any non-empty OVERWRITE value makes the ini logging settings replace the config
				// ones. ENABLELOG is only ever turned on here, never off, and int.Parse throws on
				// non-numeric MAXLOGDAYS or LOGLEVEL.
				if (ini.getValue("LOGGING", "OVERWRITE", false) != "")
				{
					Internal.SConfigurator.OVERWRITELOGGING = true;

					if (ini.getValue("LOGGING", "ENABLELOG", false) == "1") Internal.SConfigurator.ENABLELOG = true;
					if (ini.getValue("LOGGING", "LOGPATH", false) != "") Internal.SConfigurator.LOGPATH = ini.getValue("LOGGING", "LOGPATH", false);
					if (ini.getValue("LOGGING", "MAXLOGDAYS", false) != "") Internal.SConfigurator.MAXLOGDAYS = int.Parse(ini.getValue("LOGGING", "MAXLOGDAYS", false));
					if (ini.getValue("LOGGING", "LOGLEVEL", false) != "") Internal.SConfigurator.LOGLEVEL = int.Parse(ini.getValue("LOGGING", "LOGLEVEL", false));
				}
			}

			// Default data path under CommonApplicationData, always ending in a separator because
			// later code appends folder names directly.
			if (string.IsNullOrWhiteSpace(Internal.SConfigurator.appdatapath))
				Internal.SConfigurator.appdatapath = Environment.GetFolderPath(Environment.SpecialFolder.CommonApplicationData) + Program.DirectorySeparatorChar + @"Norvezo" + Program.DirectorySeparatorChar + Program.EXENAME + Program.DirectorySeparatorChar;

			if (Directory.Exists(Internal.SConfigurator.appdatapath) == false) Directory.CreateDirectory(Internal.SConfigurator.appdatapath);

			Program.APPDATAPATH = Internal.SConfigurator.appdatapath;
			if (Directory.Exists(Program.APPDATAPATH + "config" + Program.DirectorySeparatorChar) == false)
				Directory.CreateDirectory(Program.APPDATAPATH + "config" + Program.DirectorySeparatorChar);

			// load and Inii CFG
			if (Internal.CfgMan.Init == false) Internal.CfgMan.InitConfig();

			// correct Logging settings with INI / LOG SETUP
			if (Internal.SConfigurator.OVERWRITELOGGING)
			{
				// A trailing separator is added to LOGPATH before InitLog, which compares it with
				// PATHTOEXE and appends "Logs".
				if (Internal.SConfigurator.ENABLELOG == true)
				{
					if (Internal.SConfigurator.LOGPATH.EndsWith(Program.DirectorySeparatorChar) == false)
						Internal.SConfigurator.LOGPATH += Program.DirectorySeparatorChar;
				}
			}
			else
			{

				if (Internal.CfgMan.GenCfg.ENABLELOG == true)
				{
					if (Internal.CfgMan.GenCfg.LOGPATH.EndsWith(Program.DirectorySeparatorChar) == false)
						Internal.CfgMan.GenCfg.LOGPATH += Program.DirectorySeparatorChar;
				}
			}

			InitLog(true, false);

			if (Internal.ProxySetter.UseProxy) Internal.ProxySetter.SetProxy();

			if (RunFromService)
			{
				nav.DDD.Security.ECPublicKeyHelper.InitECPublicKey(Program.PATHTOEXE, true);
				if (nav.DDD.Security.ECPublicKeyHelper.ECPublicKeyAvailable)
				{
					Internal.LogInfoMessage("EC public key found. Generation 1 signatures will be checked.");
				}
				else
				{
					Internal.LogInfoMessage("EC public key not found. Will skip generation 1 signatures checks.");
				}

				if (nav.DDD.Security.ECPublicKeyHelper.ECG2PublicKeyAvailable)
				{
					Internal.LogInfoMessage("ECC for generation 2 found. Generation 2 signatures will be checked.");
				}
				else
				{
					Internal.LogInfoMessage("ECC for generation 2 not found. Will skip generation 2 signature checks.");
				}
			}

			Internal.ReaderFinder = new Service.ReaderFinder();

			Internal.ReaderFinder.OnAddReader += ReaderFinder_OnAddReader;
			Internal.ReaderFinder.OnFinderCompleted += ReaderFinder_OnFinderCompleted;
			Internal.ReaderFinder.OnRemoveReader += ReaderFinder_OnRemoveReader;
			Internal.ReaderFinder.OnReaderStatusChangeEvent += ReaderFinder_OnReaderStatusChangeEvent;

			Internal.OnConfigUpdateEvent += Internal_OnConfigUpdateEvent;
			Instanzer.OnNotifyEvent += Instanzer_OnNotifyEvent;

			Boolean succ = false;
			// The configured data directory is preferred; if it is not writable, "data" under the
			// app data path is used. If both fail, DataDir is left as before and the subfolders
			// are not created.
			succ = GetCheckSetDataDict(Internal.CfgMan.GenCfg.datadir);
			if (succ == false) succ = GetCheckSetDataDict(Program.APPDATAPATH + "data" + Program.DirectorySeparatorChar);

			if (succ)
			{
				if (Internal.DataDir.EndsWith(Program.DirectorySeparatorChar) == false) Internal.DataDir += Program.DirectorySeparatorChar;
				// build Folders
				if (Directory.Exists(Internal.DataDir + "Upload" + Program.DirectorySeparatorChar) == false)
					Directory.CreateDirectory(Internal.DataDir + "Upload" + Program.DirectorySeparatorChar);
				if (Directory.Exists(Internal.DataDir + "Error" + Program.DirectorySeparatorChar) == false)
					Directory.CreateDirectory(Internal.DataDir + "Error" + Program.DirectorySeparatorChar);
				if (Directory.Exists(Internal.DataDir + "Archiv" + Program.DirectorySeparatorChar) == false)
					Directory.CreateDirectory(Internal.DataDir + "Archiv" + Program.DirectorySeparatorChar);
				if (Directory.Exists(Internal.DataDir + "Import" + Program.DirectorySeparatorChar) == false)
					Directory.CreateDirectory(Internal.DataDir + "Import" + Program.DirectorySeparatorChar);
			}

			// If the reader finder has not loaded yet, start is unlocked here; otherwise it is
			// unlocked later by ReaderFinder_OnFinderCompleted. A Start() requested earlier is
			// replayed once and the request flag cleared.
			if (!Internal.ReaderFinder.Loaded)
			{
				// Start bevore init is ready
				_UnlookStart = true;
				if (_RequestStart == true)
				{
					_RequestStart = false;
					Start();
				}
			}
		}

		private void ReaderSubProcess_Exited(object sender, EventArgs e)
		{
			reader_sub_process = null;
		}

		private void StartReaderSubProcess(string exe)
		{
			// Named, manual-reset event shared with the helper process; Set() in
			// StopReaderSubProcess signals it to end.
			reader_sub_process_handle = new EventWaitHandle(false, EventResetMode.ManualReset, "navtclreader_pcsc");
			if (File.Exists(exe))
			{
				try
				{
					ProcessStartInfo si = new ProcessStartInfo();
					si.FileName = exe;
					si.Arguments = "-tcmode 1";
					si.RedirectStandardError = true;
					si.RedirectStandardOutput = true;
					si.RedirectStandardInput = true;
					si.UseShellExecute = false;
					si.CreateNoWindow = true;
					reader_sub_process = Process.Start(si);
					// Exited is subscribed after start without EnableRaisingEvents, so
					// reader_sub_process is cleared only if that event is raised;
					// StopReaderSubProcess therefore also guards with Kill.
					reader_sub_process.Exited += ReaderSubProcess_Exited;
				}
				catch
				{
				}
			}
		}

		private void StopReaderSubProcess()
		{
			if (reader_sub_process != null)
			{
				try
				{
					// Signal the helper first, give it up to 10 s to exit, then kill it; errors,
					// such as the process having already exited, are swallowed.
					reader_sub_process_handle.Set();
					if (reader_sub_process != null)
						reader_sub_process.WaitForExit(10000);
					if (reader_sub_process != null)
						reader_sub_process.Kill();
				}
				catch
				{
				}
			}
		}

		private void Internal_OnConfigUpdateEvent()
		{
			CheckLogConfigUpdate();
		}

		private void Instanzer_OnNotifyEvent(string Title, string Body)
		{
			Notify(Title, Body);
		}

		private void ReaderFinder_OnReaderStatusChangeEvent(string handler, string instance_index, ReaderState state)
		{
			Instanzer.iOnReaderStatusChangeEvent(handler, instance_index, state);
		}

		private void ReaderFinder_OnRemoveReader(Service.InterCom.ExtReaderList Entry, string ConnectionIndex)
		{
			// Send Remove to Profil Clienten
			Instanzer.iSendDataToProfil(null, new FenveNor.Tacho.Commands.Event()
			{
				@event = "ReaderFindereEvent",
				time = DateTime.UtcNow,
				data = Service.WebSockets.PusherHelper.GetJsonFromObject(new Service.InterCom.InterStructcs.JsonData.ReaderFinderEvent()
				{
					type = "remove",
					reader = Entry
				})
			});

			Notify("RemoveReader", Entry.name);

			// Send Logmessage
			Service.InterCom.InterStructcs.LogMessage lmsg = new Service.InterCom.InterStructcs.LogMessage()
			{
				Ident = Entry.name,
				Date = DateTime.UtcNow,
				Function = TService.GetText("Kartenleser"),
				Message = TService.GetText("Kartenleser getrennt"),
				Level = Service.InterCom.InterStructcs.LogMessageLevel.Info
			};
			lmsg.PreBuildFlags();
			Instanzer.SendLogMessage(lmsg);
		}

		private void ReaderFinder_OnFinderCompleted(int NewReaders, int RemoveReaders, int ReadersCount, string ConnectionIndex)
		{
			Instanzer.RecheckReaders();

			// Start enabled
			_UnlookStart = true;
			if (_RequestStart == true)
			{
				_RequestStart = false;
				Start();
			}

			// Send Remove Add to Profil Clienten
			Instanzer.iSendDataToProfil(null, new FenveNor.Tacho.Commands.Event()
			{
				@event = "ReaderFindereEvent",
				time = DateTime.UtcNow,
				data = Service.WebSockets.PusherHelper.GetJsonFromObject(new Service.InterCom.InterStructcs.JsonData.ReaderFinderEvent()
				{
					type = "list",
					readers = Internal.ReaderFinder.AvReaderList
				})
			});

			Notify("FinderCompleted", "New: " + NewReaders + ", Remove: " + RemoveReaders + ", Av: " + ReadersCount);
		}

		private void ReaderFinder_OnAddReader(Service.InterCom.ExtReaderList Entry, string ConnectionIndex)
		{
			// Send Add to Profil Clienten
			Instanzer.iSendDataToProfil(null, new FenveNor.Tacho.Commands.Event()
			{
				@event = "ReaderFindereEvent",
				time = DateTime.UtcNow,
				data = Service.WebSockets.PusherHelper.GetJsonFromObject(new Service.InterCom.InterStructcs.JsonData.ReaderFinderEvent()
				{
					type = "add",
					reader = Entry
				})
			});

			Notify("AddReader", Entry.name);

			// Send Logmessage
			Service.InterCom.InterStructcs.LogMessage lmsg = new Service.InterCom.InterStructcs.LogMessage()
			{
				Ident = Entry.name,
				Date = DateTime.UtcNow,
				Function = TService.GetText("Kartenleser"),
				Message = TService.GetText("Kartenleser verbunden"),
				Level = Service.InterCom.InterStructcs.LogMessageLevel.Info
			};
			lmsg.PreBuildFlags();
			Instanzer.SendLogMessage(lmsg);
		}

		/// <summary>
		/// Applies at most one kind of change per call: enable or disable first, then a changed
		/// MAXLOGDAYS, which needs a full logger restart, then path or level, which are set live.
		/// Does nothing while ini logging overrides the config.
		/// </summary>
		public void CheckLogConfigUpdate()
		{
			if (Internal.SConfigurator.OVERWRITELOGGING == false)
			{
				if (Internal.CfgMan.GenCfg.ENABLELOG != nav.logging.Logger.EnableLogSystem)
				{
					// log in this file logconfig is Disabeld i know :)
					if (Internal.CfgMan.GenCfg.ENABLELOG)
					{
						nav.logging.Logger.ThreadsActive = true;
						// use next time const settings
						InitLog(true, false);
					}
					else
					{
						nav.logging.Logger.ThreadsActive = false;
						nav.logging.LogManager.ShutDownLogSystem();
						nav.logging.Logger.EnableLogSystem = false;
					}
				}
				else if (_LastLogCleanDay != Internal.CfgMan.GenCfg.MAXLOGDAYS)
				{
					_LastLogCleanDay = Internal.CfgMan.GenCfg.MAXLOGDAYS;
					if (Internal.CfgMan.GenCfg.ENABLELOG)
					{
						nav.logging.Logger.ThreadsActive = false;
						nav.logging.LogManager.ShutDownLogSystem();
						nav.logging.Logger.EnableLogSystem = false;

						nav.logging.Logger.ThreadsActive = true;
						// use next time const settings
						InitLog(true, false);

						Internal.LogInfoMessage("ChangeMaxLogDays to " + Internal.CfgMan.GenCfg.MAXLOGDAYS);
					}
				}
				else if (_LastLogLevel != Internal.CfgMan.GenCfg.LOGLEVEL || _LastLogPath != Internal.CfgMan.GenCfg.LOGPATH)
				{
					if (_LastLogPath != Internal.CfgMan.GenCfg.LOGPATH)
					{
						_LastLogPath = Internal.CfgMan.GenCfg.LOGPATH;
						nav.logging.Logger.LogBasePath = Internal.CfgMan.GenCfg.LOGPATH;
						Internal.LogInfoMessage("ChangeLogBasePath to " + nav.logging.Logger.LogBasePath);
					}
					if (_LastLogLevel != Internal.CfgMan.GenCfg.LOGLEVEL)
					{
						_LastLogLevel = Internal.CfgMan.GenCfg.LOGLEVEL;
						nav.logging.Logger.LogLevel = nav.logging.LogManager.IntToLogLevel(Internal.CfgMan.GenCfg.LOGLEVEL);
						Internal.LogInfoMessage("ChangeLogLevel to " + nav.logging.Logger.LogLevel.ToString());
					}
				}
			}
		}

		/// <summary>
		/// When LOGPATH equals the exe folder, logs go to its "Logs" subfolder instead. The _Last*
		/// fields are refreshed here so CheckLogConfigUpdate only reacts to later changes.
		/// </summary>
		private void InitLog(bool WithFirstLine, bool Short)
		{
			if (Internal.SConfigurator.OVERWRITELOGGING)
			{
				if (Internal.SConfigurator.LOGPATH == Program.PATHTOEXE)
				{
					Internal.SConfigurator.LOGPATH = Internal.SConfigurator.LOGPATH + "Logs" + Program.DirectorySeparatorChar;
				}

				_LastLogPath = Internal.SConfigurator.LOGPATH;
				_LastLogLevel = Internal.SConfigurator.LOGLEVEL;
				_LastLogCleanDay = Internal.SConfigurator.MAXLOGDAYS;

				if (Internal.SConfigurator.ENABLELOG)
				{
					if (Short)
					{
						nav.logging.LogManager.EnableLogSystem("", Internal.SConfigurator.LOGPATH, nav.logging.LogManager.IntToLogLevel(Internal.SConfigurator.LOGLEVEL));
					}
					else
					{
						nav.logging.LogManager.EnableLogSystem("", Program.APPNAME, Internal.SConfigurator.LOGPATH, nav.logging.LogManager.IntToLogLevel(Internal.SConfigurator.LOGLEVEL), Internal.SConfigurator.MAXLOGDAYS);
					}

					if (WithFirstLine)
						Internal.LogDebugMessage("Log: " + Internal.SConfigurator.LOGPATH + " (" + nav.logging.LogManager.IntToLogLevel(Internal.SConfigurator.LOGLEVEL) + ")");
				}
			}
			else
			{
				if (Internal.CfgMan.GenCfg.LOGPATH == Program.PATHTOEXE)
				{
					Internal.CfgMan.GenCfg.LOGPATH = Internal.CfgMan.GenCfg.LOGPATH + "Logs" + Program.DirectorySeparatorChar;
				}

				_LastLogPath = Internal.CfgMan.GenCfg.LOGPATH;
				_LastLogLevel = Internal.CfgMan.GenCfg.LOGLEVEL;
				_LastLogCleanDay = Internal.CfgMan.GenCfg.MAXLOGDAYS;

				if (Internal.CfgMan.GenCfg.ENABLELOG)
				{
					if (Short)
					{
						nav.logging.LogManager.EnableLogSystem("", Internal.CfgMan.GenCfg.LOGPATH, nav.logging.LogManager.IntToLogLevel(Internal.CfgMan.GenCfg.LOGLEVEL));
					}
					else
					{
						nav.logging.LogManager.EnableLogSystem("", Program.APPNAME, Internal.CfgMan.GenCfg.LOGPATH, nav.logging.LogManager.IntToLogLevel(Internal.CfgMan.GenCfg.LOGLEVEL), Internal.CfgMan.GenCfg.MAXLOGDAYS);
					}

					if (WithFirstLine)
						Internal.LogDebugMessage("Log: " + Internal.CfgMan.GenCfg.LOGPATH + " (" + nav.logging.LogManager.IntToLogLevel(Internal.CfgMan.GenCfg.LOGLEVEL) + ")");
				}
			}
		}

		/// <summary>
		/// Creates the directory if needed and checks that it is writable by writing and deleting a
		/// probe file. On success DataDirSave keeps the path as given and DataDir gets it with a
		/// trailing separator; on failure both stay unchanged.
		/// </summary>
		private bool GetCheckSetDataDict(string p)
		{
			string Org = p;
			bool suc = false;
			// No folder set means none: "" must not become the root folder.
			if (string.IsNullOrWhiteSpace(p)) return false;
			try
			{
				if (p.EndsWith(Program.DirectorySeparatorChar) == false) p += Program.DirectorySeparatorChar;
				Directory.CreateDirectory(p);
				File.WriteAllText(p + "test.file", "testcontext");
				File.Delete(p + "test.file");
				suc = true;
			}
			catch(Exception e)
			{
				Internal.LogMessage("TryCanWrite Exception", nav.logging.LogLevel.Error, e);
			}

			if (suc)
			{
				Internal.DataDirSave = Org;
				Internal.DataDir = p;
			}
			return suc;
		}

		// Internal stuff
		internal void Start()
		{

			// Until _UnlookStart is set, Start only records the request; Init or the finder
			// completion calls it again. Repeated calls are guarded: the timer thread and DigiMan
			// handlers are added only while _th is null.
			if (_UnlookStart)
			{

				if (_th == null)
				{
					_th = new Thread(CoreTimer);
					_th.Start();

					DigiMan.OnDigiFileUpload += DigiMan_OnDigiFileUpload;
					DigiMan.OnDigiDeviceState += DigiMan_OnDigiDeviceState;
					DigiMan.Start();
				}

				// The helper reader process is tried at most once per service run;
				// reader_sub_process_handled stays true even if the exe is missing or fails to
				// start.
				if ((Program.RunAsWindowsService && reader_sub_process_handled == false && Internal.SConfigurator.disablepcscstartup == false))
				{
					if (reader_sub_process == null)
					{
						reader_sub_process_handled = true;

						// A helper already running under this process name, started by anyone, is
						// not started a second time and is then not stopped by this class.
						if (Process.GetProcessesByName("mivevio.reader.pcsc").Length == 0)
						{
							string exedir = Program.PATHTOEXE + @"readers" + Program.DirectorySeparatorChar + @"pcsc" + Program.DirectorySeparatorChar;
							if (Directory.Exists(exedir))
							{
								string exe = exedir + "mivevio.reader.pcsc.exe";
								if (File.Exists(exe))
								{
									StartReaderSubProcess(exe);
								}
							}
						}
					}
				}

				Instanzer.Start(fatalreaderex);
			}
			else
			{
				_RequestStart = true;
			}
		}

		private void DigiMan_OnDigiDeviceState(FileReaderStateEvent Device, string State)
		{
			Instanzer.iOnDigiDeviceState(Device, State);
		}

		private bool DigiMan_OnDigiFileUpload(FileReaderStateEvent Device, Service.UploadHelperItem File)
		{
			// empty files ignored!
			if (File.Uplf.File.Data == null || File.Uplf.File.Data.Length < 1) return true;

			DownloadDataFileInfo FileInfo = DownloadDataFileInfo.From(File.Uplf.File);
			FileInfo.src = "Digidown";

			// well known issue with non cyclical output on karterbeta generation1
			// from file checksum
			if (string.IsNullOrWhiteSpace(FileInfo.crc) && File.Uplf.File.Data != null && File.Uplf.File.Data.Length > 0)
				FileInfo.crc = FileInfo.SHA1StringHash(File.Uplf.File.Data);

			Service.InterCom.InterStructcs.JsonData.UploadDataEvent datapath = new Service.InterCom.InterStructcs.JsonData.UploadDataEvent()
			{
				datainfo = FileInfo,
				filedata = File.Uplf.File.Data
			};

			try
			{
				if (Directory.Exists(Internal.DataDir + "Upload" + Program.DirectorySeparatorChar + "Digidown" + Program.DirectorySeparatorChar) == false)
					Directory.CreateDirectory(Internal.DataDir + "Upload" + Program.DirectorySeparatorChar + "Digidown" + Program.DirectorySeparatorChar);

				string FileName = @"{TRCNO}" + @"comp_" + DateTime.Now.Ticks.ToString() + @"_" + FileInfo.filename + ".json";
				// The {TRCNO} placeholder is removed for the first try; on a name clash it becomes
				// "(1)", "(2)" and so on in front of "comp_", e.g. "(1)comp_638..._x.json".
				string NewFile = Internal.DataDir + "Upload" + Program.DirectorySeparatorChar + "Digidown" + Program.DirectorySeparatorChar + FileName.Replace("{TRCNO}", "");
				if (System.IO.File.Exists(NewFile))
				{
					int i = 1;
					do
					{
						NewFile = Internal.DataDir + "Upload" + Program.DirectorySeparatorChar + "Digidown" + Program.DirectorySeparatorChar + FileName.Replace("{TRCNO}", "(" + i + ")");
						if (System.IO.File.Exists(NewFile) == false) break;
						i++;
					} while (Internal.ThreadsActive == true && System.IO.File.Exists(NewFile));
				}

				if (Internal.ThreadsActive)
				{
					if (datapath.SerializeFile(NewFile))
					{
						// relevant for external services
						Internal.LogInfoMessage("write Digidown uploadfile " + NewFile);
						Instanzer.iOnDigiFileUpload(true, Device, FileInfo);
						return true;
					}
				}
				// Returning false without notifying Instanzer happens when threads are stopping or
				// SerializeFile fails; only the exception path below reports a failed upload.
				return false;
			}
			catch (Exception e)
			{
				Internal.LogErrorMessage("cant write uploadfile " + File.Name, e);
			}

			Instanzer.iOnDigiFileUpload(false, Device, FileInfo);
			return false;
		}

		private void CoreTimer()
		{
			// each sec call
			int Secs = 1;
			DateTime LastCall = DateTime.MinValue;

			do
			{
				// CoreTimer ticks every 700 ms but calls TimedCall only when more than one second
				// has passed, so the effective rate is about once per 1.4 s (two sleeps); the
				// first pass always runs because LastCall starts at MinValue.
				TimeSpan sp = DateTime.Now.Subtract(LastCall);
				if (sp.TotalSeconds > Secs || LastCall == DateTime.MinValue)
				{
					LastCall = DateTime.Now;
					Instanzer.TimedCall();
				}

				Thread.Sleep(700);

			} while (Internal.ThreadsActive);
		}

		internal void Stop()
		{
			// ThreadsActive is cleared first so CoreTimer and the upload name loop end before the
			// threads are joined below.
			Internal.ThreadsActive = false;

			if (Internal.ReaderFinder != null)
			{
				Internal.ReaderFinder.ShutdownReaderFinder();
			}

			StopReaderSubProcess();
			DigiMan.Stop();

			if (_th != null)
			{
				try
				{
					// The timer thread sleeps 700 ms per pass, so a 3 s join normally suffices;
					// otherwise it is aborted.
					if (_th.Join(3000) == false) _th.Abort();
				}
				catch { }
				_th = null;
			}


			Instanzer.Stop();

			if (Internal.ReaderFinder != null)
				Internal.ReaderFinder = null;

			// Logger threads are stopped before the last debug line and the log shutdown so that
			// line is the final entry.
			nav.logging.Logger.ThreadsActive = false;
			Internal.LogDebugMessage("OnStop End.");

			nav.logging.LogManager.ShutDownLogSystem();

			Internal.DebugRun = false;
		}
	}
}
