/*
 * Watches the machine's drives on a background thread and, on any that hold tachograph download
 * folders, hands each file to subscribers and then archives or deletes it. Start launches DoRd,
 * which loops every five seconds over all drives until Stop clears Aktiv or Internal.ThreadsActive
 * turns false. For each matching drive it raises OnDigiDeviceState with "start", runs every file
 * through DDDHelper.TryGet and OnDigiFileUpload, and raises "end" when done. A file leaves the
 * drive only after the upload step reports success, so a failed upload leaves it there to be seen
 * again on a later pass.
 */
using FenveNor.Tacho;
using FenveNor.Tacho.Commands;
using FenveNor.Tacho.NCommands;
using System;
using System.Collections.Generic;
using System.IO;
using System.Threading;

namespace PelnoNex.Service
{
    class DigiReader
    {
        DDDFileHelper DDDHelper = new DDDFileHelper();

        /// <summary>
        /// Returning false from a handler keeps the file on the drive. If no handler is attached,
        /// every file with PhaseState true counts as uploaded and is archived or deleted.
        /// </summary>
        internal delegate bool OnDigiFileUploadDelegate(FileReaderStateEvent Device,UploadHelperItem File);
        internal event OnDigiFileUploadDelegate OnDigiFileUpload;

        internal delegate void OnDigiDeviceStateDelegate(FileReaderStateEvent Device,string State);
        internal event OnDigiDeviceStateDelegate OnDigiDeviceState;

        bool Aktiv = false;
        /// <summary>
        /// Sets Aktiv even when a thread already exists, so a second call does not start a second
        /// scanner.
        /// </summary>
        public void Start()
        {
            Aktiv = true;
            if (_th == null)
            {
                _th = new Thread(DoRd);
                _th.Start();
            }
        }

        Thread _th = null;
        /// <summary>
        /// Waits up to three seconds for the loop to see Aktiv false, then aborts it. Clearing _th
        /// lets a later Start create a fresh thread.
        /// </summary>
        public void Stop()
        {
            Aktiv = false;
            if (_th != null)
            {
                try
                {
                    if (_th.Join(3000) == false) { _th.Abort(); }
                }
                catch { }
                _th = null;
            }
        }

        void DoRd()
        {
            do {
                
                try
                {
                    DriveInfo[] allDrives = DriveInfo.GetDrives();
                    foreach (DriveInfo d in allDrives)
                    {
                        // Checked before each drive so that Stop or a global shutdown ends the
                        // pass without waiting for the remaining drives.
                        if (Internal.ThreadsActive == false || Aktiv == false) { break; }
                        Thread.Sleep(100);
                        if (d.IsReady == true)
                        {
                            // Only removable drives are scanned unless GenCfg.t2wscannall is true,
                            // in which case fixed and network drives are searched too.
                            if (d.DriveType == DriveType.Removable || Internal.CfgMan.GenCfg.t2wscannall == true)
                            {
                                string Dir = "";

                                bool DigiDown = false;
                                // Exceptions from unreadable drives are swallowed, so such a drive
                                // simply counts as not matching.
                                try { if (Directory.Exists(Path.Combine(d.Name, "DIGIDOWN") + Program.DirectorySeparatorChar) == true) { DigiDown = true; } } catch { }
                                bool VDOSD = false;
                                // A "download" folder counts only when it holds at least one .DDD
                                // file, and it is checked only when no DIGIDOWN folder was found,
                                // so each drive is handled as exactly one layout.
                                if (DigiDown == false) { try { if (Directory.Exists(Path.Combine(d.Name, "download") + Program.DirectorySeparatorChar) == true) { if (Directory.GetFiles(Path.Combine(d.Name, "download") + Program.DirectorySeparatorChar, "*.DDD").Length > 0) { VDOSD = true; } } } catch { } }

                                if (DigiDown == true || VDOSD == true)
                                {
                                    FileReaderStateEvent st = new FileReaderStateEvent() { drivename = d.Name };
                                    // This label also names the archive subfolder below, so files
                                    // from the two layouts stay apart.
                                    st.detecteddrivetype = DigiDown ? "DigiDown" : "VDO";
                                    st.drivetype = d.DriveType.ToString() ?? "";

                                    if (OnDigiDeviceState != null) { OnDigiDeviceState(st,"start"); }
                                    Internal.LogDebugMessage("DigiReader: " + st.drivetype + " " + st.detecteddrivetype + " " + st.drivename);
                               
                                    List<string> ViableDir = new List<string>();
                                    // For the DIGIDOWN layout only the CARD and VU subfolders are
                                    // searched; files directly in DIGIDOWN are ignored.
                                    if (DigiDown)
                                    {
                                        Dir = Path.Combine(d.Name, "DIGIDOWN") + Program.DirectorySeparatorChar;
                                        if (Directory.Exists(Dir + "CARD" + Program.DirectorySeparatorChar) == true) { ViableDir.Add(Dir + "CARD" + Program.DirectorySeparatorChar); }
                                        if (Directory.Exists(Dir + "VU" + Program.DirectorySeparatorChar) == true) { ViableDir.Add(Dir + "VU" + Program.DirectorySeparatorChar); }
                                    }

                                    if (VDOSD)
                                    {
                                        Dir = Path.Combine(d.Name, "download") + Program.DirectorySeparatorChar;
                                        if (Directory.Exists(Dir) == true) { ViableDir.Add(Dir); }
                                    }

                                    // eingelegte Karten oder VUs sind immer in Unterordnern
                                    // ordner Download legen gesteckte Fahrzeugeinheiten direkt im Download Ordner ab 
                                    // suche nur am Download ordner langsamer
                                    foreach (string drD in (ViableDir))
                                    {
                                        try
                                        {
                                            // The "download" layout is filtered to *.DDD, while
                                            // every file in CARD or VU is passed to TryGet
                                            // whatever its extension.
                                            foreach (string DigiFile in (VDOSD ? Directory.GetFiles(drD, "*.DDD") : Directory.GetFiles(drD)))
                                            {
                                                if (Internal.ThreadsActive == false || Aktiv == false) { break; }
                                                try
                                                {
                                                    FileInfo fil = new FileInfo(DigiFile);


                                                    // Files whose PhaseState comes back false are left
                                                    // untouched on the drive.
                                                    UploadHelperItem uphi = DDDHelper.TryGet(DigiFile,false,true);

                                                    if (uphi.PhaseState == true)
                                                    {
                                                        //possible upload !!
                                                        bool uploaded = true;
                                              
                                                        if (OnDigiFileUpload != null )
                                                        {
                                                            if (OnDigiFileUpload(st,uphi) == false) { uploaded = false; }
                                                    
                                                        }

                                                        if (uploaded == true)
                                                        {
                                                            // With t2wafac 1 the file is moved into
                                                            // DataDir\Archiv\<CARD|VU>\<Number>\<DigiDown|VDO>\.
                                                            // With 0 it is deleted. Any other value leaves it on
                                                            // the drive.
                                                            if (Internal.CfgMan.GenCfg.t2wafac == 1)
                                                            {
                                                                if (Directory.Exists(Internal.DataDir + "Archiv" + Program.DirectorySeparatorChar + "CARD" + Program.DirectorySeparatorChar) == false) { Directory.CreateDirectory(Internal.DataDir + "Archiv" + Program.DirectorySeparatorChar + "CARD" + Program.DirectorySeparatorChar); }
                                                                if (Directory.Exists(Internal.DataDir + "Archiv" + Program.DirectorySeparatorChar + "VU" + Program.DirectorySeparatorChar) == false) { Directory.CreateDirectory(Internal.DataDir + "Archiv" + Program.DirectorySeparatorChar + "VU" + Program.DirectorySeparatorChar); }
                                                        
                                                                // Files go under CARD by default. Only a parsed file
                                                                // whose equipment type is VehicleUnit goes under VU.
                                                                string DT = "CARD" + Program.DirectorySeparatorChar + uphi.Number;
                                                                if (uphi.Uplf.File.Type == EquipmentType.VehicleUnit) { DT = "VU" + Program.DirectorySeparatorChar + uphi.Number; }
                                                        
                                                        
                                                                if (Directory.Exists(Internal.DataDir + "Archiv" + Program.DirectorySeparatorChar + DT + Program.DirectorySeparatorChar) == false) { Directory.CreateDirectory(Internal.DataDir + "Archiv" + Program.DirectorySeparatorChar + DT + Program.DirectorySeparatorChar); }

                                                                if (Directory.Exists(Internal.DataDir + "Archiv" + Program.DirectorySeparatorChar + DT + Program.DirectorySeparatorChar + st.detecteddrivetype + Program.DirectorySeparatorChar) == false) { Directory.CreateDirectory(Internal.DataDir + "Archiv" + Program.DirectorySeparatorChar + DT + Program.DirectorySeparatorChar + st.detecteddrivetype + Program.DirectorySeparatorChar); }

                                                                string Runt = Internal.DataDir + "Archiv" + Program.DirectorySeparatorChar + DT + Program.DirectorySeparatorChar + st.detecteddrivetype + Program.DirectorySeparatorChar;
                                                               // The placeholder marks where a duplicate counter is
                                                               // prefixed. With no collision it is replaced by
                                                               // nothing, so the name stays unchanged.
                                                               string Search = "{TRCNO}" + fil.Name;
                                                        
                                                                string Target = Runt + Search.Replace("{TRCNO}", "");
                                                                if (File.Exists(Target) == true) {

                                                                    // Example: if Runt already holds X.DDD and (1)X.DDD,
                                                                    // the loop tries (1) and then (2), and the file is
                                                                    // moved as (2)X.DDD.
                                                                    int Dpl = 1;
                                                                    do
                                                                    {
                                                                        Target = Runt + Search.Replace("{TRCNO}", "(" + Dpl.ToString() + ")");
                                                                        if (File.Exists(Target) == false) { break; }
                                                                        Dpl++;
                                                                    } while (Internal.ThreadsActive == true && File.Exists(Target) == true);
                                                                }

                                                                // Leaves the file loop on shutdown without moving,
                                                                // because the counter loop may have stopped on a
                                                                // name that still exists.
                                                                if (Internal.ThreadsActive == false) { break; }

                                                                fil.MoveTo(Target);

                                                            }


                                                            if (Internal.CfgMan.GenCfg.t2wafac == 0)
                                                            {
                                                                fil.Delete();
                                                            }

                                                        }
                                                    }
                                                }
                                                catch (IOException) { }
                                                catch (UnauthorizedAccessException) { }
                                            }
                                        }
                                        catch (IOException) { }
                                        catch (UnauthorizedAccessException) { }
                                    }

                                   // Sent for every drive that raised "start", even when no file
                                   // was processed or errors were swallowed.
                                   if (OnDigiDeviceState != null) { OnDigiDeviceState(st, "end"); }
                                   Internal.LogDebugMessage("DigiReader.FIN: " + st.drivetype + " " + st.detecteddrivetype + " " + st.drivename);
                               
                                }
                            }
                        }
                    }
                }
                catch (ThreadAbortException) {
                }
                catch (ThreadInterruptedException) {
                }

                // Skips the five-second pause when stopping, so Join in Stop can return quickly.
                if (Internal.ThreadsActive == true && Aktiv == true)
                {
                    Thread.Sleep(5000);
                }

            } while (Internal.ThreadsActive == true && Aktiv == true);
        }
    }
}
