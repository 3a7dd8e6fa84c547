/*
 * Runs one background worker per consumer number that watches the folder
 * Internal.DataDir/Import/<consumerno>/ and uploads the data files placed there through registered
 * instances. Each pass unpacks ZIP archives into _unpack and moves the DDD files inside them back
 * into the import folder. Other accepted files are parsed by DDDFileHelper and sent as an
 * UploadDataEvent to one connected instance listed in instance_processes. The sent event is kept
 * and resent every two minutes until CommandState reports the file name with state "finish", and
 * the file then moves to finish. Files that keep failing or have other extensions end up in error,
 * and the error and finish folders are purged of old files every two hours.
 */
using System;
using NCommands = FenveNor.Tacho.NCommands;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using System.IO;
using System.IO.Ports;

using nav.logging;

using nav.reader.ini;

using nav.DDD;
using Ionic.Zip;
using nav.namedpipes;

using FenveNor.Tacho;
using FenveNor.Tacho.Commands;
using static PelnoNex.Service.InterCom.InterStructcs.JsonData;
using PelnoNex.Service.WebSockets;
using DataHelper = FenveNor.Tacho.DataHelper;


namespace PelnoNex.Service.Worker
{
    class ConsumerDataImporter_Instance
    {
        /// <summary>
        /// Parser used for every non-ZIP file in TryHandleProduce.
        /// </summary>
        DDDFileHelper DDDHelper = new DDDFileHelper();
        /// <summary>
        /// Process ids added by RegisterInstance. Uploads go to one connected member of this list,
        /// and no import scan runs while none of them is connected.
        /// </summary>
        List<String> instance_processes = new List<string>();

        /// <summary>
        /// Start appends the consumer number to this prefix, so the log lines of several workers
        /// can be told apart.
        /// </summary>
        String logprefix = "ConsumerDataImporter";

        Thread CoreWorkerThread;


        /// <summary>
        /// Time of the last send or resend per file name; CheckSendNotSendResend resends entries
        /// older than two minutes.
        /// </summary>
        Dictionary<String,DateTime> _LastFileSend = new Dictionary<string, DateTime>();
        /// <summary>
        /// File names that CommandState reported with state "finish". Both this list and
        /// _LastFileNotSended are guarded by locking this list.
        /// </summary>
        List<String> _LastFileSended = new List<string>();
        /// <summary>
        /// File names that CommandState reported with any state other than "finish".
        /// </summary>
        List<String> _LastFileNotSended = new List<string>();
        /// <summary>
        /// The sent Event per file name, kept for resends. While an entry is present,
        /// TryHandleProduce skips that file, so it is not parsed and sent a second time.
        /// </summary>
        Dictionary<String, Event> _LastFileSendData = new Dictionary<string, Event>();

        /// <summary>
        /// Selects the subfolder of Import that this worker reads; set by Start.
        /// </summary>
        uint consumerno = 0;


        /// <summary>
        /// Cleared by Stop. Every loop in the worker checks this flag together with
        /// Internal.ThreadsActive and winds down when either is false.
        /// </summary>
        Boolean Active = true;


        /// <summary>
        /// A pid is added only once; a duplicate registration changes nothing.
        /// </summary>
        public void RegisterInstance(String pid)
        {
            if(!instance_processes.Contains(pid))
            {
                lock (instance_processes)
                {
                    instance_processes.Add(pid);
                }
            }
        }

        /// <summary>
        /// Removing a pid that is not registered does nothing.
        /// </summary>
        public void UnregisterInstance(String pid)
        {
            if (instance_processes.Contains(pid))
            {
                lock (instance_processes)
                {
                    instance_processes.Remove(pid);
                }
            }
        }

        /// <summary>
        /// Records the reported result of an upload, where reference is the file name the upload
        /// was sent with. The lists are only acted on later, by CheckSendNotSendResend on the
        /// worker thread.
        /// </summary>
        public void CommandState(String pid, NCommands.CommandState Data)
        {
            lock (_LastFileSended)
            {
                if(Data.state=="finish")
                {
                    if (!_LastFileSended.Contains(Data.reference))
                    {
                        _LastFileSended.Add(Data.reference);
                    }
                }
                else
                {
                    if (!_LastFileNotSended.Contains(Data.reference))
                    {
                        _LastFileNotSended.Add(Data.reference);
                    }
                }
            }
        }

        /// <summary>
        /// Copies a list under the same lock that CommandState takes, so the worker can iterate the
        /// copy while new results are still being added.
        /// </summary>
        private String[] SnapshotList(List<String> list)
        {
            lock (_LastFileSended)
            {
                return list.ToArray();
            }
        }


        /// <summary>
        /// Finds a free name in folder for filename plus an optional extension, appending (1), (2)
        /// and so on until no file has that name. Example: with folder "F/", filename "abc" and
        /// extension "DDD", it tries F/abc.DDD, then F/abc(1).DDD, F/abc(2).DDD and so on. It
        /// returns the full path and puts the bare name in final_filename. folder must end with a
        /// separator, because the two are simply joined. If the worker is stopping, it returns null
        /// even when a free name was found.
        /// </summary>
        public String FindBestFilename(String folder,String filename,String newextension,ref String final_filename)
        {
            // {TRCNO} marks where the counter goes, just before the extension; an empty extension
            // adds no dot.
            String test_filename = filename + "{TRCNO}";
            if (!String.IsNullOrWhiteSpace(newextension))
            {
                test_filename = test_filename + "." + newextension;
            }
            String test_filepath = folder + test_filename.Replace("{TRCNO}", "");
            if (File.Exists(test_filepath))
            {
                int filecount = 1;
                do
                {
                    final_filename = test_filename.Replace("{TRCNO}", "(" + filecount.ToString() + ")");
                    test_filepath = folder + final_filename;
                    if (!File.Exists(test_filepath))
                    {
                        break;
                    }
                    else
                    {
                        filecount++ ;
                    }
                    // Stopping ends the search early, and the null return below then tells callers
                    // not to write anything.
                    if ((!Internal.ThreadsActive)||(!Active))
                    {
                        break;
                    }
                } while (File.Exists(test_filepath) );
            }
            else
            {
                final_filename = test_filename.Replace("{TRCNO}", "");
            }
            if ((Internal.ThreadsActive) && (Active))
            {
                return test_filepath;
            }
            return null;
        }


        /// <summary>
        /// Deletes each file in Folder whose last write is more than LimitDays days ago. Example:
        /// with LimitDays 2, a file written 2.5 days ago is deleted and one written 1.9 days ago
        /// stays. A failed delete is logged and the scan goes on; false is returned only when the
        /// folder itself cannot be listed.
        /// </summary>
        private Boolean TryHandleArchiv(String Folder, int LimitDays)
        {
            try
            {
                foreach (String file in Directory.GetFiles(Folder, "*.*"))
                {
                    if ((!Internal.ThreadsActive) || (!Active))
                    {
                        break;
                    }
                    FileInfo info = new FileInfo(file);
                    TimeSpan spanechanged = DateTime.Now.Subtract(info.LastWriteTime);
                    if(spanechanged.TotalDays>LimitDays)
                    {
                        try
                        {
                            Internal.LogInfoMessage(logprefix + "|File " + file + " try delete", true);
                            if (File.Exists(file))
                            {
                                File.Delete(file);
                            }
                        }
                        catch (Exception exx)
                        {
                            Internal.LogErrorMessage(logprefix + "|File " + file + " delete", exx, true);
                        }
                    }
                }
                return true;
            }
            catch(Exception eg)
            {
                Internal.LogErrorMessage(logprefix + "| error", eg, true);
            }
            return false;
        }

        /// <summary>
        /// Main loop of the worker thread, sleeping 700 ms between passes. Both timestamps start at
        /// DateTime.MinValue, so the first pass cleans the archives and scans at once. After that,
        /// cleaning repeats every 120 minutes and scanning every 15 seconds.
        /// </summary>
        private void CoreWorker()
        {
            int extractsecs = 15;
            DateTime lastextractcheck = DateTime.MinValue;

            Active = true;

            int cleanarchivminutes = 2 * 60;
            DateTime lastcleancheck = DateTime.MinValue;

            if ((Internal.ThreadsActive) && (Active))
            {
                // Program.DirectorySeparatorChar is appended after each part, so every folder
                // string ends with a separator, the form that FindBestFilename and
                // ProduceUploadResult need when they join file names to it.
                String foldername = Internal.DataDir + "Import" + Program.DirectorySeparatorChar + consumerno.ToString() + Program.DirectorySeparatorChar;
                try
                {
                    if (!Directory.Exists(foldername))
                    {
                        Directory.CreateDirectory(foldername);
                    }
                }
                catch
                {
                }

                // _unpack is the scratch folder for ZIP contents; error and finish collect the
                // files that failed and the files that were acknowledged.
                String extractionfoldername = foldername + "_unpack" + Program.DirectorySeparatorChar;
                Boolean extractionfolderexists = false;

                String errorfoldername = foldername + "error" + Program.DirectorySeparatorChar;
                Boolean errorfolderexists = false;

                String finishfoldername = foldername + "finish" + Program.DirectorySeparatorChar;
                Boolean finishfolderexists = false;

                // Failure count per full file path, kept by this thread across passes. The value
                // 1000 marks a file that cannot be processed, and a count of 60 or more sends a
                // file to the error folder.
                Dictionary<String, int> ErrCounts = new Dictionary<string, int>();

                do
                {
                    TimeSpan archivspan = DateTime.Now.Subtract(lastcleancheck);
                    if ((archivspan.TotalMinutes > cleanarchivminutes) || (lastcleancheck == DateTime.MinValue))
                    {
                        lastcleancheck = DateTime.Now;

                        if (Directory.Exists(errorfoldername))
                        {
                            if ((Active))
                            {
                                // Error files are kept 5 days and finished files 2 days, counted
                                // from their last write time.
                                TryHandleArchiv(errorfoldername, 5);
                            }
                        }
                        if (Directory.Exists(finishfoldername))
                        {
                            if ((Active))
                            {
                                TryHandleArchiv(finishfoldername, 2);
                            }
                        }
                    }
                    TimeSpan extractspan = DateTime.Now.Subtract(lastextractcheck);
                    if ((extractspan.TotalSeconds > extractsecs) || (lastextractcheck == DateTime.MinValue))
                    {
                        lastextractcheck = DateTime.Now;
                        if (Directory.Exists(foldername))
                        {
                            Boolean istodo = true;
                                                        
                            // On the first scan, _unpack is wiped of whatever it still holds. If
                            // that fails, this pass does nothing, and the wipe is tried again 15
                            // seconds later.
                            if (!extractionfolderexists)
                            {
                                istodo = false;
                                try
                                {
                                    if (Directory.Exists(extractionfoldername))
                                    {
                                        Directory.Delete(extractionfoldername, true);
                                    }
                                    extractionfolderexists = true;
                                    istodo = true;
                                }
                                catch (Exception ex)
                                {
                                    Internal.LogErrorMessage(logprefix + "|" + extractionfoldername + " error", ex, true);
                                }
                            }

                            // The error and finish folders are each created once. A failure here
                            // is swallowed and the flag stays false, so creation is tried again on
                            // the next pass.
                            if ((istodo)&&(!errorfolderexists))
                            {
                                try
                                {
                                    if (!Directory.Exists(errorfoldername))
                                    {
                                        Directory.CreateDirectory(errorfoldername);
                                    }
                                    errorfolderexists = true;
                                    istodo = true;
                                }
                                catch
                                {
                                }
                            }
                            
                            if ((istodo) && (!finishfolderexists))
                            {
                                try
                                {
                                    if (!Directory.Exists(finishfoldername))
                                    {
                                        Directory.CreateDirectory(finishfoldername);
                                    }
                                    finishfolderexists = true;
                                    istodo = true;
                                }
                                catch
                                {
                                }
                            }
                            
                            if (istodo)
                            {
                                // Acknowledgements and due resends are handled before the
                                // connection check, and the scan goes on only while at least one
                                // registered instance is connected.
                                CheckSendNotSendResend(foldername, errorfoldername, finishfoldername);
                                istodo = Internal.ConsumerDataImporter.instanzManager.IsOneConnected(instance_processes);
                            }
                            if (istodo)
                            {
                                istodo = TryHandleProduce(foldername, extractionfoldername, finishfoldername, ErrCounts);

                                // Called again after the scan, so results that arrived while files
                                // were being processed are applied in the same pass.
                                CheckSendNotSendResend(foldername, errorfoldername, finishfoldername);

                                if (istodo)
                                {
                                    if (Directory.Exists(errorfoldername))
                                    {
                                        List<String> foridelet = new List<string>();

                                        // A file leaves ErrCounts when it has 60 or more failures
                                        // (which includes the 1000 flag) or no longer exists.
                                        // Example: a DDD file that fails to parse gains one count
                                        // per scan and is moved after 60 scans, which is at least
                                        // 15 minutes of connected time.
                                        foreach(String checkfilename in ErrCounts.Keys)
                                        {
                                            if ((ErrCounts[checkfilename] >= 60) || (!File.Exists(checkfilename)))
                                            {
                                                Internal.LogErrorMessage(logprefix + "|ForceRemove|" + checkfilename + "|" + ErrCounts[checkfilename] + "|" + File.Exists(checkfilename), true);
                                                foridelet.Add(checkfilename);
                                                
                                            }
                                        }

                                        if (foridelet.Count > 0)
                                        {
                                            foreach(String checkfilename in foridelet)
                                            {
                                                // Files that still exist are moved into error under
                                                // a unique name. The ErrCounts entry is dropped
                                                // either way, so a file that could not be moved
                                                // starts counting again from zero.
                                                if (File.Exists(checkfilename))
                                                {
                                                    FileInfo fileinfo = new FileInfo(checkfilename);
                                                    String final_filename = fileinfo.Name;
                                                    String extension = "";
                                                    if (!String.IsNullOrWhiteSpace(fileinfo.Extension))
                                                    {
                                                        // Name and extension are split so the moved file
                                                        // keeps its extension. Example: "X.ZIP" is tried as
                                                        // error/X.ZIP, then error/X(1).ZIP.
                                                        final_filename = fileinfo.Name.Replace(fileinfo.Extension, "");
                                                        extension = fileinfo.Extension.Replace(".", "");
                                                    }
                                                    String return_filename = "";
                                                    String filename = FindBestFilename(errorfoldername, final_filename, extension, ref return_filename);
                                                    
                                                    if (!String.IsNullOrWhiteSpace(filename))
                                                    {
                                                        try
                                                        {
                                                            if (!File.Exists(filename))
                                                            {
                                                                // The move happens only if the target is still free;
                                                                // otherwise the file stays where it is.
                                                                fileinfo.MoveTo(filename);
                                                            }
                                                            Internal.LogDebugMessage(logprefix + " File " + fileinfo.Name + " move to error", true);
                                                        }
                                                        catch (Exception eg)
                                                        {
                                                            Internal.LogErrorMessage(logprefix + " File " + checkfilename + "move to error", eg, true);
                                                        }
                                                    }
                                                }

                                                if (ErrCounts.ContainsKey(checkfilename))
                                                {
                                                    ErrCounts.Remove(checkfilename);
                                                }
                                            }   
                                        }
                                    }
                                    else
                                    {
                                        // Without an error folder, the force-removal step is
                                        // skipped and the folder is created again on the next
                                        // pass.
                                        errorfolderexists = false;
                                    }
                                }
                            }
                            
                        }
                    }
                    Thread.Sleep(700);

                } while ((Internal.ThreadsActive) && (Active));
            }
            Internal.LogInfoMessage(logprefix + "|END", true);

        }

        /// <summary>
        /// Applies upload results and resends pending uploads. Each finished name has its file
        /// moved to finish and all of its tracking dropped. Pending uploads whose last send is more
        /// than two minutes old are sent again to one instance. The timestamp is renewed only when
        /// that send succeeds, so a failed resend is tried again on the next pass.
        /// </summary>
        private void CheckSendNotSendResend(String basefoldername, String errorfoldername, String finishfoldername)
        {
            if (_LastFileSended.Count > 0)
            {
                foreach (String filename in SnapshotList(_LastFileSended))
                {
                    ProduceUploadResult(filename, true, basefoldername, errorfoldername, finishfoldername);
                }
            }
            if (_LastFileNotSended.Count > 0)
            {
                foreach (String filename in SnapshotList(_LastFileNotSended))
                {
                    ProduceUploadResult(filename, false, basefoldername, errorfoldername, finishfoldername);
                }
            }
            if (_LastFileSend.Count > 0)
            {
                // The keys are copied first, because the loop writes back into the same
                // dictionary.
                foreach (String filename in _LastFileSend.Keys.ToArray())
                {
                    if (DateTime.Now.Subtract(_LastFileSend[filename]).TotalMinutes > 2)
                    {
                        if (Internal.ConsumerDataImporter.instanzManager.SendEventToOne(instance_processes, _LastFileSendData[filename]))
                        {
                            _LastFileSend[filename] = DateTime.Now;
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Only State true has an effect. The file basefoldername + File, if still there, moves to
        /// finish under a unique name, and File is then removed from the timestamps, the stored
        /// events and both result lists, even when the file is missing or the move failed. Example:
        /// a "finish" reply for "A.DDD" moves Import/&lt;no&gt;/A.DDD to finish/A.DDD, or to
        /// finish/A(1).DDD if that name is taken.
        /// </summary>
        private void ProduceUploadResult(String File, Boolean State,String basefoldername, String errorfoldername, String finishfoldername)
        {
            if (State)
            {
                if (System.IO.File.Exists(basefoldername + File))
                {
                    FileInfo fileinfo = new FileInfo(basefoldername + File);
                    String final_filename = "";
                    String filename = FindBestFilename(finishfoldername, fileinfo.Name.Replace(fileinfo.Extension, ""), fileinfo.Extension.Replace(".",""), ref final_filename);
                    if (!String.IsNullOrWhiteSpace(filename))
                    {
                        try
                        {
                            if (!System.IO.File.Exists(filename))
                            {
                                fileinfo.MoveTo(filename);
                            }
                            Internal.LogDebugMessage(logprefix + "|File " + fileinfo.Name + " move to finish", true);
                        }
                        catch (Exception eg)
                        {
                            Internal.LogErrorMessage(logprefix + "|File " + File + " move to finish", eg, true);
                        }

                    }
                }
                if (_LastFileSend.ContainsKey(File))
                {
                    _LastFileSend.Remove(File);
                }
                if (_LastFileSendData.ContainsKey(File))
                {
                    _LastFileSendData.Remove(File);
                }
                // This is the same lock that CommandState takes when it adds to these lists.
                lock (_LastFileSended)
                {
                    if (_LastFileSended.Contains(File))
                    {
                        _LastFileSended.Remove(File);
                    }
                    if (_LastFileNotSended.Contains(File))
                    {
                        _LastFileNotSended.Remove(File);
                    }
                }
            }
        }


        /// <summary>
        /// Turns a ZIP entry name into a relative path with forward slashes: a rooted prefix is cut
        /// off, backslashes become '/', and leading slashes are trimmed. Example: "/data\a.DDD"
        /// becomes "data/a.DDD". A null name gives an empty string.
        /// </summary>
        public String CleanZipFileName(String name)
        {
            if (name == null)
            {
                return String.Empty;
            }

            if (Path.IsPathRooted(name) == true)
            {
                name = name.Substring(Path.GetPathRoot(name).Length);
            }

            name = name.Replace("\\", "/");
            while (name.Length > 0 && name[0] == '/')
            {
                name = name.Remove(0, 1);
            }
            return name;
        }

        /// <summary>
        /// Shifts a non-UTC time by one hour when its daylight saving state differs from the
        /// current one; UTC times are returned unchanged. Example: with summer time active now, a
        /// winter time of 10:00 becomes 09:00; with winter time now, a summer time of 10:00 becomes
        /// 11:00.
        /// </summary>
        internal DateTime AdjustTime_Reverse(DateTime time)
        {
            DateTime adjTime = time;
            if (time.Kind == DateTimeKind.Utc)
            {
                return time;
            }

            if (DateTime.Now.IsDaylightSavingTime() && !time.IsDaylightSavingTime())
            {
                adjTime = time - new TimeSpan(1, 0, 0);
            }
            else if (!DateTime.Now.IsDaylightSavingTime() && time.IsDaylightSavingTime())
            {
                adjTime = time + new TimeSpan(1, 0, 0);
            }
            return adjTime;
        }

        /// <summary>
        /// One scan of the import folder. ZIP archives are unpacked and their DDD files put back
        /// into Folder for later scans, while other accepted files are parsed and uploaded. It
        /// returns true when the scan completes or is stopped, and false only when an exception
        /// escapes, in which case CoreWorker skips moving failed files to error.
        /// </summary>
        private Boolean TryHandleProduce(String Folder, String ExtractFolder, String finishfoldername, Dictionary<String, int> ErrCounts)
        {
            try
            {
                List<FileInfo> fileinfolist = new List<FileInfo>();
                foreach (String file in Directory.GetFiles(Folder, "*.*"))
                {
                    if ((!Internal.ThreadsActive) || (!Active))
                    {
                        break;
                    }
                    FileInfo info = new FileInfo(file);
                    // Accepted extensions, compared in lower case. Any other file gets the count
                    // 1000, so CoreWorker moves it to error after this scan.
                    if ((info.Extension.ToLower() == ".zip") ||
                        (info.Extension.ToLower() == ".ddd") ||
                        (info.Extension.ToLower() == ".v1b") ||
                        (info.Extension.ToLower() == ".c1b") ||
                        (info.Extension.ToLower() == ".a1b") ||
                        (info.Extension.ToLower() == ".tgd") ||
                        (info.Extension.ToLower() == ".c1c") ||
                        (info.Extension.ToLower() == ".esm")
                        )
                    {
                        // A file with a pending upload is skipped until its result arrives.
                        if (_LastFileSendData.ContainsKey(info.Name))
                        {
                            continue;
                        }
                        fileinfolist.Add(info);
                    }
                    else
                    {
                        ErrCounts[file] = 1000;
                    }
                }
                if ((!Internal.ThreadsActive) || (!Active))
                {
                    return true;
                }
                if (fileinfolist.Count > 0)
                {
                    FileInfo[] infos = fileinfolist.ToArray();
                    // Files are processed in the reverse of DateCompareFileInfo order.
                    Array.Sort(infos, new DateCompareFileInfo());
                    Array.Reverse(infos);
                    foreach (FileInfo info in infos)
                    {
                        if ((!Internal.ThreadsActive) || (!Active))
                        {
                            break;
                        }
                        TimeSpan span = DateTime.Now.Subtract(info.LastWriteTime);
                        // Only files not written for more than 20 seconds are taken; newer ones
                        // wait for a later scan.
                        if (span.TotalSeconds > 20)
                        {
                            String filename = info.FullName;
                            if (info.Extension.ToLower() == ".zip")
                            {
                                Boolean directorycreated = false;
                                try
                                {
                                    // _unpack is emptied before each archive, so files from an
                                    // earlier archive are not moved back a second time.
                                    if (Directory.Exists(ExtractFolder))
                                    {
                                        Directory.Delete(ExtractFolder, true);
                                    }
                                    Directory.CreateDirectory(ExtractFolder);
                                    directorycreated = true;
                                }
                                catch (Exception ex)
                                {
                                    Internal.LogErrorMessage(logprefix + "|" + ExtractFolder + " error", ex, true);
                                }

                                if (directorycreated)
                                {
                                    try
                                    {
                                        // A file with a .zip extension that is not a ZIP archive
                                        // is flagged 1000, which skips the later steps and sends
                                        // it to error.
                                        if (!ZipFile.IsZipFile(filename))
                                        {
                                            ErrCounts[filename] = 1000;
                                        }
                                        else
                                        {
                                            using (ZipFile zipfile = ZipFile.Read(filename))
                                            {
                                                foreach (ZipEntry entry in zipfile.Entries)
                                                {
                                                    if ((!Internal.ThreadsActive) || (!Active))
                                                    {
                                                        break;
                                                    }
                                                    if (!entry.IsDirectory)
                                                    {
                                                        // Folders inside the archive are dropped and only
                                                        // the bare file name is kept. The base name is
                                                        // uppercased and the extension written as DDD or
                                                        // ZIP, the form the later *.DDD and *.ZIP listings
                                                        // look for. Example: entry "x/abc.ddd" becomes
                                                        // _unpack/ABC.DDD, or _unpack/ABC(1).DDD when two
                                                        // entries share a name.
                                                        String name = CleanZipFileName(entry.FileName);
                                                        String innername = System.IO.Path.GetFileName(name);

                                                        
                                                        if (innername.EndsWith(".DDD", StringComparison.OrdinalIgnoreCase))
                                                        {
                                                            String final_filename = "";
                                                            String tempfile = FindBestFilename(ExtractFolder, innername.ToUpper().Replace(".DDD", ""), "DDD", ref final_filename);
                                                            if (!String.IsNullOrWhiteSpace(tempfile))
                                                            {
                                                                String completefile = tempfile;
                                                                using (FileStream fs = File.Create(completefile))
                                                                {
                                                                    entry.Extract(fs);
                                                                }
                                                                // The entry's timestamp, after the daylight saving
                                                                // adjustment, is set on the extracted file, so the
                                                                // 20-second age check later sees the archive time
                                                                // rather than the extraction time.
                                                                if ((File.Exists(completefile)) && (entry.LastModified > DateTime.MinValue))
                                                                {
                                                                    DateTime adjustedtime = AdjustTime_Reverse(entry.LastModified);
                                                                    File.SetLastWriteTime(completefile, adjustedtime);
                                                                }
                                                            }
                                                        }
                                                        // Nested archives are written to _unpack as well and
                                                        // opened in the second level below.
                                                        if (innername.EndsWith(".ZIP", StringComparison.OrdinalIgnoreCase))
                                                        {
                                                            String final_filename = "";
                                                            String tempfile = FindBestFilename(ExtractFolder, innername.ToUpper().Replace(".ZIP", ""), "ZIP", ref final_filename);
                                                            if (!String.IsNullOrWhiteSpace(tempfile))
                                                            {
                                                                String completefile = tempfile;
                                                                using (FileStream fs = File.Create(completefile))
                                                                {
                                                                    entry.Extract(fs);
                                                                }
                                                                if ((File.Exists(completefile)) && (entry.LastModified > DateTime.MinValue))
                                                                {
                                                                    DateTime adjustedtime = AdjustTime_Reverse(entry.LastModified);
                                                                    File.SetLastWriteTime(completefile, adjustedtime);
                                                                }
                                                            }
                                                        }
                                                    }
                                                }
                                            }
                                        }


                                        if ((!Internal.ThreadsActive) || (!Active))
                                        {
                                            return true;
                                        }

                                        // Second level: the DDD entries of nested ZIPs are
                                        // extracted too, but ZIP entries inside them are not, so
                                        // nesting is followed one level deep. A nested archive
                                        // that cannot be read is skipped.
                                        List<FileInfo> fileinfolist_inzip = new List<FileInfo>();
                                        foreach (String file in Directory.GetFiles(ExtractFolder, "*.ZIP"))
                                        {
                                            if ((!Internal.ThreadsActive) || (!Active))
                                            {
                                                break;
                                            }
                                            FileInfo info_inzip = new FileInfo(file);
                                            fileinfolist_inzip.Add(info_inzip);
                                        }
                                        if ((!Internal.ThreadsActive) || (!Active))
                                        {
                                            return true;
                                        }
                                        if (fileinfolist_inzip.Count > 0)
                                        {
                                            FileInfo[] infos_inzip = fileinfolist_inzip.ToArray();
                                            Array.Sort(infos_inzip, new DateCompareFileInfo());
                                            Array.Reverse(infos_inzip);
                                            foreach (FileInfo info_inzip in infos_inzip)
                                            {
                                                if ((!Internal.ThreadsActive) || (!Active))
                                                {
                                                    return true;
                                                }
                                                try
                                                {
                                                    if (!ZipFile.IsZipFile(info_inzip.FullName))
                                                    {
                                                        continue;
                                                    }

                                                    using (ZipFile zipfile = ZipFile.Read(info_inzip.FullName))
                                                    {
                                                        foreach (ZipEntry entry in zipfile.Entries)
                                                        {
                                                            if ((!Internal.ThreadsActive) || (!Active))
                                                            {
                                                                break;
                                                            }
                                                            if (!entry.IsDirectory)
                                                            {
                                                                String name = CleanZipFileName(entry.FileName);
                                                                String innername = System.IO.Path.GetFileName(name);


                                                                if (innername.EndsWith(".DDD", StringComparison.OrdinalIgnoreCase))
                                                                {
                                                                    String final_filename = "";
                                                                    String tempfile = FindBestFilename(ExtractFolder, innername.ToUpper().Replace(".DDD", ""), "DDD", ref final_filename);
                                                                    if (!String.IsNullOrWhiteSpace(tempfile))
                                                                    {
                                                                        String completefile = tempfile;
                                                                        using (FileStream fs = File.Create(completefile))
                                                                        {
                                                                            entry.Extract(fs);
                                                                        }
                                                                        if ((File.Exists(completefile)) && (entry.LastModified > DateTime.MinValue))
                                                                        {
                                                                            DateTime adjustedtime = AdjustTime_Reverse(entry.LastModified);
                                                                            File.SetLastWriteTime(completefile, adjustedtime);
                                                                        }
                                                                    }
                                                                }
                                                            }
                                                        }
                                                    }
                                                }
                                                catch
                                                {
                                                    continue;
                                                }
                                            }
                                        }



                                        // The extraction counts as a success unless the archive
                                        // was flagged 1000 above.
                                        directorycreated = !ErrCounts.ContainsKey(filename) || ErrCounts[filename] < 1000;

                                    }
                                    catch (Exception ex)
                                    {
                                        // A failed extraction adds one to the archive's count, so
                                        // it is tried again on later scans until the count reaches
                                        // 60.
                                        Internal.LogErrorMessage(logprefix + "|extract " + filename + " error", ex, true);
                                        directorycreated = false;
                                        if (!ErrCounts.ContainsKey(filename))
                                        {
                                            ErrCounts[filename] = 1;
                                        }
                                        else
                                        {
                                            ErrCounts[filename] = ErrCounts[filename] + 1;
                                        }
                                    }
                                    if (directorycreated)
                                    {
                                        if ((!Internal.ThreadsActive) || (!Active))
                                        {
                                            return true;
                                        }
                                        List<FileInfo> fileinfolist_unzip = new List<FileInfo>();
                                        foreach (String file in Directory.GetFiles(ExtractFolder, "*.DDD"))
                                        {
                                            if ((!Internal.ThreadsActive) || (!Active))
                                            {
                                                break;
                                            }
                                            FileInfo info_unzip = new FileInfo(file);
                                            fileinfolist_unzip.Add(info_unzip);
                                        }

                                        if ((!Internal.ThreadsActive) || (!Active))
                                        {
                                            return true;
                                        }
                                        if (fileinfolist_unzip.Count > 0)
                                        {
                                            FileInfo[] infos_unzip = fileinfolist_unzip.ToArray();
                                            Array.Sort(infos_unzip, new DateCompareFileInfo());
                                            Array.Reverse(infos_unzip);
                                            foreach (FileInfo unzipinfo in infos_unzip)
                                            {
                                                if ((!Internal.ThreadsActive) || (!Active))
                                                {
                                                    return true;
                                                }
                                                try
                                                {
                                                    String final_filename = "";
                                                    // Each extracted DDD file moves into the import
                                                    // folder under a unique name, where a later scan
                                                    // uploads it as a standalone file.
                                                    String filename_unzipinfo = FindBestFilename(Folder, unzipinfo.Name.Replace(unzipinfo.Extension, ""), unzipinfo.Extension.Replace(".", ""), ref final_filename);
                                                    if((!String.IsNullOrWhiteSpace(filename_unzipinfo)) && (!File.Exists(filename_unzipinfo)))
                                                    {
                                                        unzipinfo.MoveTo(filename_unzipinfo);
                                                    }
                                                }
                                                catch
                                                {
                                                    continue;
                                                }
                                            }
                                        }

                                        if ((!Internal.ThreadsActive) || (!Active))
                                        {
                                            return true;
                                        }

                                        // _unpack is deleted and the archive itself moves to
                                        // finish; the archive is not uploaded, only the DDD files
                                        // it contained.
                                        try
                                        {
                                            if (Directory.Exists(ExtractFolder))
                                            {
                                                Directory.Delete(ExtractFolder, true);
                                            }
                                            directorycreated = true;
                                        }
                                        catch (Exception ex)
                                        {
                                            Internal.LogErrorMessage(logprefix + "|" + ExtractFolder + " error", ex, true);
                                        }

                                        String final_filename_3 = "";
                                        String filename_file_3 = FindBestFilename(finishfoldername, info.Name.Replace(info.Extension, ""), info.Extension.Replace(".", ""), ref final_filename_3);
                                        if ((!String.IsNullOrWhiteSpace(filename_file_3)) && (!File.Exists(filename_file_3)))
                                        {
                                            info.MoveTo(filename_file_3);
                                        }
                                    }
                                }
                            }
                            else
                            {
                                // Non-ZIP files are parsed by DDDHelper. A null result or a false
                                // PhaseState counts as one failure, and a good parse clears any
                                // earlier count.
                                DDDFileHelper.ExUploadHelperItem Fileitem =  DDDHelper.TryGetOnlyDDD(filename, true);
                                if (Fileitem != null)
                                {
                                    if (Fileitem.PhaseState)
                                    {
                                        if (ErrCounts.ContainsKey(filename))
                                        {
                                            ErrCounts.Remove(filename);
                                        }

                                        FenveNor.Tacho.NCommands.DownloadDataFileInfo filelistinfo = new NCommands.DownloadDataFileInfo();
                                        filelistinfo.ident = DataHelper.GetSetStringValue(Fileitem.Number);
                                        filelistinfo.filename = DataHelper.GetSetStringValue(Fileitem.File);
                                        filelistinfo.crc = DataHelper.GetSetStringValue(Fileitem.FileCRC);
                                        filelistinfo.filetype = ((Fileitem.Type!=null) ? Fileitem.Type : "");
                                        filelistinfo.src = "Import";

                                        // The creation and readout times are set only when
                                        // DataHelper accepts them; otherwise they keep their
                                        // defaults.
                                        if (DataHelper.CheckSholdSerializeDateTime(Fileitem.FileCreatet))
                                        {
                                            filelistinfo.createt = Fileitem.FileCreatet;
                                        }

                                        if (DataHelper.CheckSholdSerializeDateTime(Fileitem.ReadoutTime))
                                        {
                                            filelistinfo.readouttime = Fileitem.ReadoutTime;
                                        }

                                        UploadDataEvent uploe = new UploadDataEvent();
                                        uploe.datainfo = filelistinfo;

                                        uploe.uploadtype = "consumer_import";
                                        // The reference is the bare file name, the same key that
                                        // _LastFileSendData uses and that ProduceUploadResult uses
                                        // to find the file in the import folder.
                                        uploe.reference = info.Name;

                                        Event eve = new Event();
                                        eve.@event = "UploadDataEvent";
                                        eve.time = DateTime.UtcNow;
                                        eve.data = PusherHelper.GetJsonFromObject(uploe);
                                        // The file content travels with the event in base64data,
                                        // as returned by the parser.
                                        eve.base64data = Fileitem.FileData;
                                        // The event is recorded before it is sent. If no instance
                                        // accepts it, the records are undone and the scan stops,
                                        // so the remaining files wait for the next pass.
                                        _LastFileSendData[info.Name] = eve;
                                        _LastFileSend[info.Name] = DateTime.Now;
                                        if (!Internal.ConsumerDataImporter.instanzManager.SendEventToOne(instance_processes, eve))
                                        {
                                            _LastFileSendData.Remove(info.Name);
                                            _LastFileSend.Remove(info.Name);
                                            break;
                                        }
                                    }
                                    else
                                    {
                                        if (!ErrCounts.ContainsKey(filename))
                                        {
                                            ErrCounts[filename] = 1;
                                        }
                                        else
                                        {
                                            ErrCounts[filename] = ErrCounts[filename] + 1;
                                        }
                                    }
                                }
                                else
                                {
                                    if (!ErrCounts.ContainsKey(filename))
                                    {
                                        ErrCounts[filename] = 1;
                                    }
                                    else
                                    {
                                        ErrCounts[filename] = ErrCounts[filename] + 1;
                                    }

                                }
                            }
                        }
                    }
                }
                return true;
            }
            catch (Exception eg)
            {
                Internal.LogErrorMessage(logprefix + "| error", eg, true);
            }
            return false;
        }

        /// <summary>
        /// Signals the worker to end and waits up to 10 seconds for its thread before aborting it;
        /// any exception from Join or Abort is ignored.
        /// </summary>
        public void Stop()
        {
            Active = false;
            if (CoreWorkerThread != null)
            {
                try
                {
                    if(!CoreWorkerThread.Join(10000))
                    {
                        CoreWorkerThread.Abort();
                    }
                }catch{
                }
            }
        }

        /// <summary>
        /// Sets the consumer number, which selects Import/&lt;consumerno&gt;/, appends it to the
        /// log prefix, and starts CoreWorker on a thread named after it.
        /// </summary>
        public void Start(uint consumerno)
        {
            this.consumerno = consumerno;
            logprefix = logprefix + "|" + consumerno.ToString();

            CoreWorkerThread = new System.Threading.Thread(new ThreadStart(CoreWorker));
            CoreWorkerThread.Name = "ConsumerDataImporter_Instance_"+ consumerno.ToString();
            CoreWorkerThread.Start();
        }
    }
}
