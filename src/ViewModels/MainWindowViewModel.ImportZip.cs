/*
 * Runs a zip import into a PW workset as one background job. It sets a PW session, records the run
 * in the workset's 000-Admin\ImportsInfo folder, extracts the zip under TempFolder, builds folder
 * lists from the zip entries and from the workset, then imports folders and files and optionally
 * removes, re-references and scans. importZipBackGroundTask calls the other methods in a fixed
 * order: setupImportInfo goes first because it sets ImportfolderID and importSuffix, which the
 * final log upload reuses, and unzip must succeed before the zip's local paths and folder lists
 * are used. State is shared through view model members such as zipItems, ZipRootSubFolders,
 * PWRootSubFolders and TempFolder, and all user feedback goes through UpdateProgressBar.
 */
using BranoVex.Commands;
using BranoVex.Globals;
using BranoVex.Models;
using ODOTPWWrappers;
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Diagnostics;
using System.IO;
using System.IO.Compression;
using System.Linq;
using System.Runtime.CompilerServices;
using System.Text;
using System.Windows;
using System.Windows.Media;

namespace BranoVex.ViewModels
{
    public partial class MainWindowViewModel : INotifyPropertyChanged, INotifyDataErrorInfo
    {

        # region Methods

        /// <summary>
        /// 
        /// Main workhorse, processes the zip file import
        /// 
        /// </summary>
        /// <param name="dt">Time Process started</param>
        /// <returns>False if process aborted, otherwise true</returns>
        public bool importZipBackGroundTask(DateTime dt)
        {
            // Collects non-fatal failures from the later steps. It only picks the colour and
            // wording of the closing messages, because a run that gets past the folder and file
            // listing returns true whether or not this is set.
            bool hasErrors = false;
            // Gates the whole run. If no session could be made current, nothing is imported and
            // the method goes straight to the abort branch at the end.
            bool sessionSet = false;


            // Users other than ExternaltoNorleLor first log in silently as admin and work under
            // the admin session pointer. ExternaltoNorleLor users reuse the session pointer they
            // already hold.
            if(GlobalVars.UserType != UserTypes.ExternaltoNorleLor)
            {
                // A failed silent login leaves sessionSet false, so the run aborts with the
                // "Failed to get PW Session" message.
                if (silentAdminPWLogin())
                {
                    //Write session pointer to file to test ownership
                    sessionSet = PWWrappers.aaApi_SetCurrentSession(GlobalVars.SOLRIMEXAdminSessionPointer);

                    // Errors from the delete are swallowed, so a file that is missing or locked
                    // does not stop the run before the write below.
                    try
                    {
                        System.IO.File.Delete(TempFolder + "\\PWSession.txt");
                    }
                    catch { }
                    System.IO.File.WriteAllText(TempFolder + "\\PWSession.txt", GlobalVars.SOLRIMEXAdminSessionPointer.ToString());

                    string getPSession = TempFolder + "\\PWSession.txt";
                    if (System.IO.File.Exists(getPSession) == true)
                    {
                        string sessionText = System.IO.File.ReadAllText(getPSession);
                        sessionText = sessionText.Replace("\r", "");
                        sessionText = sessionText.Replace("\n", "");
                        sessionText = sessionText.Trim();

                        uint session;
                        if (uint.TryParse(sessionText, out session) == true)
                        {
                        }
                        else
                        {
                        }
                    }
                    else
                    {
                    }
                }
                else
                {
                    // Keeps the abort path explicit when the admin login fails.
                    sessionSet = false;
                }
            }
            else
            {
                // Uses the user's own session, so the import runs with that user's rights, not the
                // admin's.
                sessionSet = PWWrappers.aaApi_SetCurrentSession(GlobalVars.SessionPointer);


                try
                {
                    // Same delete-then-write step as in the admin branch, so PWSession.txt holds
                    // the pointer of the session that is current for this run.
                    System.IO.File.Delete(TempFolder + "\\PWSession.txt");
                }
                catch { }
                System.IO.File.WriteAllText(TempFolder + "\\PWSession.txt", GlobalVars.SessionPointer.ToString());
            }

            //If silent PW login is successful continue processing
            if (sessionSet == true)
            {

                // These opening log lines record the mode, the zip and the target workset, so the
                // saved log file identifies the run.
                UpdateProgressBar(null, new Logger() { message = dt.ToString("yyyy-MM-dd HH:mm:ss tt") + " Starting Import Zip Process", BrushColor = Brushes.White, Type = LogTypes.Message }, false, null);
                UpdateProgressBar(null, new Logger() { message = "Process running in " + GlobalVars.UserType.ToString() + " mode", BrushColor = Brushes.White, Type = LogTypes.Message }, false, null);
                UpdateProgressBar(null, new Logger() { message = "Zip File: " + selectedZipFile, BrushColor = Brushes.White, Type = LogTypes.Message}, false, null);
                UpdateProgressBar(null, new Logger() { message = "DataSource: " + DatasourceDisplay + " Workset: " + selectedPIDFolder, BrushColor = Brushes.White, Type = LogTypes.Message }, false, null);
                //Write import info to workset, including upload the zip file to workset/000-Admin/ImportsInfo folder
                if (setupImportInfo(dt))
                {
                    //Unzip imported file to temp location under user folder
                    bool unzipped = unzip();
                    foreach(KeyValuePair<string,FileItem> kvp in zipItems)
                    {
                        // Maps each zip entry to where unzip places it, TempFolder\Unzip plus the
                        // entry's relative path, so the import steps can read local copies. For
                        // example, RelPath "100-Survey\a.dgn" becomes
                        // TempFolder\Unzip\100-Survey\a.dgn.
                        kvp.Value.LocalPath = TempFolder + "\\Unzip\\" + kvp.Value.RelPath;
                    }

                    if (unzipped)
                    {
                        //Search zip files found and create lists of folders/files to import
                        UpdateProgressBar("Gathering required info...", null, false, null);
                        // Rebuilds the folder lists of each zip root from the entries' relative
                        // paths. A failure here aborts the run before anything is imported.
                        bool success = generateZipFoldersLists();


                        //Get folders and files lists inside of PW workset
                        UpdateProgressBar("Gathering required info...", null, false, null);
                        // Loads the workset's current folders and files. The removal lists and the
                        // reference steps later in the run compare against these lists.
                        bool success2 = getPWFolderFilesLists();


                        //If both operations were successful continue
                        if (success && success2)
                        {
                            // Import Folders/files
                            int totalitems = 0;
                            // Running count of processed items, passed into importfolders and back
                            // out of it, then into importfiles, so both steps advance one progress
                            // bar.
                            int progress = 0;

                            // Sizes the progress bar before any import starts. Only checked roots
                            // count, and each adds its subfolders plus its files.
                            foreach (RootSubFolder rt in this.ZipRootSubFolders)
                            {
                                //If Import check box is checked then partake in import of folder/files
                                if (rt.ischecked)
                                {
                                    string importto = "";

                                    // The comparison ignores case. Choosing "NEW FOLDER" counts
                                    // one extra item for creating the target folder and imports
                                    // into the user-typed newfolderName. Any other choice imports
                                    // into the existing folder of that name.
                                    if (rt.selimporttoFolderOption.folderName.ToUpper() == "NEW FOLDER")
                                    {
                                        // Example: a checked root going to a new folder, with 3
                                        // subfolders and 10 files, adds 1 + 3 + 10 = 14 to
                                        // ProgressMax.
                                        totalitems = totalitems + 1;
                                        importto = rt.selimporttoFolderOption.newfolderName;
                                    }
                                    else
                                    {
                                        importto = rt.selimporttoFolderOption.folderName;
                                    }

                                    totalitems = totalitems + rt.subFolders.Count() + rt.subItems.Count();
                                    UpdateProgressBar(null, new Logger() { message = rt.folderName + " set to import into " + importto, BrushColor = Brushes.White, Type = LogTypes.Message }, false, null);
                                }
                            }

                            //Reset progress bar
                            Application.Current.Dispatcher.Invoke(new Action(() =>
                            {
                                this.isIndeterminate = false;
                                this.ProgressValue = 0;
                                this.ProgressMax = totalitems;
                            }));

                            // Only logs the state of the overwrite option here. The option itself
                            // is read by the import steps.
                            if (this.OverWriteSeedFiles)
                            {
                                UpdateProgressBar(null, new Logger() { BrushColor = Brushes.White, message = "Option to Overwrite DGN Seed and dty files is checked on!", Type = LogTypes.Message }, false, null);
                            }
                            else
                            {
                                UpdateProgressBar(null, new Logger() { BrushColor = Brushes.White, message = "Option to Overwrite DGN Seed and dty files is checked off!", Type = LogTypes.Message }, false, null);
                            }


                            UpdateProgressBar("Importing Folders/Files...", null, false, null);
                            UpdateProgressBar(null, new Logger() { BrushColor = Brushes.White, message = "Imported the following Folders", Type = LogTypes.Message }, false, null);
                            // importfolders runs before importfiles so the target folders exist in
                            // the workset when the files are placed into them.
                            progress = importfolders(progress, out success);
                            if (success == true)
                            {
                                hasErrors = true;
                            }

                            UpdateProgressBar(null, new Logger() { BrushColor = Brushes.White, message = "Imported the following Files", Type = LogTypes.Message }, false, null);
                            progress = importfiles(progress, out success2);
                            if (success2 == true)
                            {
                                hasErrors = true;
                            }

                            //Reset progress bar, make it move back and forth to start first task
                            Application.Current.Dispatcher.Invoke(new Action(() =>
                            {
                                // Switches the bar to indeterminate because the removal, reference
                                // and scan steps that follow do not report item counts.
                                this.isIndeterminate = true;
                                this.ProgressValue = 100;
                                this.ProgressMax = 100;
                            }));

                            //Compile list of files/folders that were not included in imported file, remove files from workset if needed
                            List<FolderItem> failedfolders = getFailedFolders();
                            List<FileItem> failedfiles = getFailedFiles();

                            // Removed items are those present in the workset but absent from the
                            // zip, found by comparing the lists built by the two listing calls
                            // above.
                            UpdateProgressBar("Generating list of files/folders currently in workset that was not included in zip...", null, false, null);
                            List<FolderItem> removedfolders = getremovedfolders();
                            List<FileItem> removedfiles = getremovedfiles();
                            UpdateProgressBar(null, new Logger() { BrushColor = Brushes.White, message = "Generated list of files/folders currently in workset that were not included in zip", Type = LogTypes.Message }, false, null);
                            // When this option is checked the workset is changed: files are
                            // deleted first, then folders. When it is off, the same items are only
                            // listed in the log.
                            if (this.RemoveNonIncludedItems == true)
                            {
                                string msg = "Remove existing folders/files not included on a re-import is checked on";
                                UpdateProgressBar(null, new Logger() { message = msg, BrushColor = Brushes.White, Type = LogTypes.Message }, false, null);
                                //Remove non included items from workset

                                UpdateProgressBar(null, new Logger() { BrushColor = Brushes.White, message = "Removed the following Files that were not included in the imported zip file", Type = LogTypes.Message }, false, null);
                                foreach (FileItem fl in removedfiles)
                                {
                                    Logger log1;
                                    // On a successful delete the file is also dropped from the
                                    // in-memory workset list, so the later reference steps do not
                                    // work on a file that no longer exists. That list is keyed by
                                    // the upper-cased relative path.
                                    if (deletePWDoc(fl.PWFolderID, fl.PWDocID, fl.Name, out log1) == true)
                                    {
                                        //Remove from collection
                                        this.PWRootSubFolders[fl.PWRootFolderName].subItems.Remove(fl.RelPath.ToUpper());
                                    }
                                    else
                                    {
                                        // A failed delete is recorded but does not stop the loop,
                                        // so the remaining files are still tried.
                                        hasErrors = true;
                                    }

                                    // The out logger is used whether the delete succeeded or
                                    // failed, so every attempt appears in the log.
                                    UpdateProgressBar(log1.message, log1, false, null);
                                }

                                // Sorting by path length puts a nested folder ahead of its parent,
                                // because a child path is the parent path plus more. For example,
                                // "A\B\C" (5 characters) is deleted before "A\B" (3 characters),
                                // so each folder is already emptied of subfolders when it is
                                // deleted.
                                removedfolders = removedfolders.OrderByDescending(x => x.RelPath.Length).ToList();
                                UpdateProgressBar(null, new Logger() { BrushColor = Brushes.White, message = "Removed the following folders that were not included in the imported zip file", Type = LogTypes.Message }, false, null);
                                foreach (FolderItem fd in removedfolders)
                                {
                                    Logger log1;
                                    // A folder that is deleted is also removed from its root's
                                    // subFolders list. One that fails stays in the list and sets
                                    // the error flag.
                                    if (deletePWFolder(fd.PWFolderID, out log1) == true)
                                    {
                                        //Remove from collection
                                        this.PWRootSubFolders[fd.PWRootFolderName].subFolders.Remove(fd);
                                    }
                                    else
                                    {
                                        hasErrors = true;
                                    }

                                    UpdateProgressBar(log1.message, log1, false, null);
                                }

                            }
                            else
                            {

                                string msg = "Remove existing folders/files not included on a re-import is checked off!";
                                UpdateProgressBar(null, new Logger() { message = msg, BrushColor = Brushes.White, Type = LogTypes.Message }, false, null);

                                UpdateProgressBar(null, new Logger() { BrushColor = Brushes.White, message = "The following Folders were not included in the imported zip file but exist in the workset!", Type = LogTypes.Message }, false, null);
                                // The empty case gets its own message, so the log shows that the
                                // check ran rather than leaving an empty section.
                                if (removedfolders.Count > 0)
                                {
                                    foreach (FolderItem fd in removedfolders)
                                    {
                                        UpdateProgressBar(null, new Logger() { message = "    " + fd.RelPath, BrushColor = Brushes.White, Type = LogTypes.Message }, false, null);
                                    }
                                }
                                else
                                {
                                    UpdateProgressBar(null, new Logger() { message = "        All folders were included in zip!", BrushColor = Brushes.White, Type = LogTypes.Message }, false, null);
                                }

                                UpdateProgressBar(null, new Logger() { BrushColor = Brushes.White, message = "The following Files were not included in the imported zip file but exist in the workset!", Type = LogTypes.Message }, false, null);
                                if (removedfiles.Count > 0)
                                {
                                    foreach (FileItem fl in removedfiles)
                                    {
                                        UpdateProgressBar(null, new Logger() { message = "    " + fl.RelPath, BrushColor = Brushes.White, Type = LogTypes.Message }, false, null);
                                    }
                                }
                                else
                                {
                                    UpdateProgressBar(null, new Logger() { message = "        All files were included in zip!", BrushColor = Brushes.White, Type = LogTypes.Message }, false, null);
                                }
                            }

                            //Handle Zip File Import into 600-Contracts\04-Reference Only folder                        
                            if (addZiptoRefOnlyFolder)
                            {
                                UpdateProgressBar("Importing Zip file to 600-Contracts\\04-Reference Only folder...", null, false, null);
                                if (importzipfile() == false)
                                {
                                    hasErrors = true;
                                }
                            }

                            //Fix PW References Directly
                            if (FixRefsDirect)
                            {
                                // selectedProgramIndex must be a valid index into
                                // InstalledBentleyProducts, because the selected product's name is
                                // read here for the log line.
                                UpdateProgressBar(null, new Logger() { BrushColor = Brushes.White, message = "Option to Fix References Directly is checked on, " + this.InstalledBentleyProducts[selectedProgramIndex].Name + " selected to use for background process!", Type = LogTypes.Message }, false, null);

                                // In this call a true result is treated as failure: the direct fix
                                // runs only when getDGNRefData returns false.
                                bool hadErrors = getDGNRefData();
                                if(hadErrors == false)
                                {
                                    // A failed fix is an error; a successful one keeps the errors
                                    // met earlier in the run.
                                    bool directresult = fixPWReferences();
                                    if(directresult == false)
                                    {
                                        hasErrors = true;
                                    }
                                    else
                                    {
                                    }

                                }
                                else
                                {
                                    // The direct fix is skipped entirely when collecting DGN
                                    // reference data fails, and the run is marked as having
                                    // errors.
                                    hasErrors = true;
                                    Logger log1 = new Logger() { Type = LogTypes.Error, message = "Fix PW References directly not ran due to Get DGN Info process failing", BrushColor = Brushes.Red };
                                    UpdateProgressBar(log1.message, log1, false, Brushes.White);
                                }


                            }

                            // The Fix References option, the duplicate-name handling and the
                            // reference scan all run only when isPWVersionGood is true. Otherwise
                            // this whole block is skipped without a log line.
                            if (isPWVersionGood == true)
                            {
                                if (this.FixRefs)
                                {
                                    UpdateProgressBar(null, new Logger() { BrushColor = Brushes.White, message = "Option to Fix References is checked on!", Type = LogTypes.Message }, false, null);
                                    foreach (RootSubFolder rs in ReferenceFolders)
                                    {
                                        if (rs.isRefChecked)
                                        {
                                            // Refreshes the file lists of the checked reference
                                            // folders, so the duplicate search and the scan see
                                            // their current contents.
                                            refreshSubItems(rs);
                                        }
                                    }

                                    if (isFixDups)
                                    {
                                        UpdateProgressBar(null, new Logger() { BrushColor = Brushes.White, message = "Option to Attempt to resolve duplicate file name references is checked on, " + this.InstalledBentleyProducts[selectedProgramIndex].Name + " selected to use for background process!", Type = LogTypes.Message }, false, null);

                                        // getDuplicateNames fills _refDuplicateNames, with one
                                        // entry per duplicated name that maps to the files sharing
                                        // it.
                                        getDuplicateNames();

                                        int dupNumbers = 0;
                                        // dupNumbers ends up equal to the number of entries in
                                        // _refDuplicateNames, that is, the number of distinct
                                        // duplicated names.
                                        foreach (KeyValuePair<string, List<FileItem>> kvp in _refDuplicateNames)
                                        {
                                            dupNumbers++;
                                        }

                                        
                                        // With no duplicates, the slow step that opens the DGNs
                                        // through the background program is skipped.
                                        if (dupNumbers == 0)
                                        {
                                            UpdateProgressBar("No Duplicate DGN file names detected within selected Reference Folders, no need to get dgn reference info....", new Logger() { message = "No Duplicate DGN file names detected within selected Reference Folders, no need to get dgn reference info....", Type = LogTypes.Message, BrushColor = Brushes.White }, false, null);
                                        }
                                        else
                                        {
                                            //Duplicate files found, get DGN Info
                                            string msg = "Duplicate DGN file names detected within selected Reference folders, running backgroud process (" + this.InstalledBentleyProducts[selectedProgramIndex].Name + ") on DGNs to obtain reference info...";
                                            UpdateProgressBar(msg, new Logger() { message = msg, BrushColor = Brushes.White, Type = LogTypes.Message }, false, null);

                                            // The return value is not checked here, so this step
                                            // does not affect hasErrors.
                                            getDGNRefData();
                                        }

                                    }
                                    else
                                    {
                                        UpdateProgressBar(null, new Logger() { BrushColor = Brushes.White, message = "Option to Attempt to resolve duplicate file name references is checked off!", Type = LogTypes.Message }, false, null);
                                    }

                                    UpdateProgressBar("Running Scan ref on imported files...", new Logger() { message = "Running Scan ref on imported files...", BrushColor = Brushes.White, Type = LogTypes.Message }, false, null);
                                    // Receives the run's start time, the same value used to name
                                    // this run's other records.
                                    runRefScan(dt);

                                }
                                else
                                {
                                    UpdateProgressBar(null, new Logger() { BrushColor = Brushes.White, message = "Option to Fix References is checked off!", Type = LogTypes.Message }, false, null);
                                }

                            }
                            else
                            { 
                                
                            }

                            //Get run time and signal process is over
                            TimeSpan dur = DateTime.Now - dt;
                            // This closing line is added before the log is written out, so it is
                            // the last line of the saved log.
                            if (hasErrors == false)
                            {
                                string stop2 = "Successfully imported zip file! (Run Time: " + Math.Round(dur.TotalMinutes, 2).ToString() + " mins)";
                                UpdateProgressBar(null, new Logger() { message = stop2, BrushColor = Brushes.Green, Type = LogTypes.Success }, false, Brushes.Green);
                            }
                            else
                            {
                                string stop2 = "Imported zip file, but some errors accured during processing, see log for details! (Run Time: " + Math.Round(dur.TotalMinutes, 2).ToString() + " mins)";
                                UpdateProgressBar(null, new Logger() { message = stop2, BrushColor = Brushes.Orange, Type = LogTypes.Warning }, false, Brushes.Orange);
                            }


                            try
                            {
                                //write log to file
                                using (TextWriter tw = new StreamWriter(TempFolder + "\\ImportLog_import" + importSuffix + ".txt", false))
                                {
                                    StringBuilder log2 = new StringBuilder();
                                    // Each entry is written through its ToString, one per line.
                                    foreach (Logger lg in this.log)
                                    {
                                        log2.AppendLine(lg.ToString());
                                    }

                                    tw.WriteLine(log2.ToString());
                                }
                                int createuploadrevision;
                                bool createuploadresult;
                                Logger finallog;
                                // Uploads the log into the ImportsInfo folder as "<start
                                // time>_ImportLog_import<suffix>.txt". On the next run,
                                // setupImportInfo reads the digits of the last underscore part of
                                // this name to pick the next number. For example,
                                // "..._ImportLog_import03.txt" leads to import 04.
                                if (importPWItem(TempFolder + "\\ImportLog_import" + importSuffix + ".txt", dt.ToString("yyyy-MM-dd HH-mm-ss") + "_ImportLog_import" + importSuffix + ".txt", ImportfolderID, out createuploadrevision, out createuploadresult, out finallog, false) == true)
                                {
                                    //success, log file exists on workset
                                }
                                else
                                {

                                }

                                // Both lines are reported whether or not the upload succeeded.
                                // finallog carries that upload's own outcome.
                                UpdateProgressBar("Created log file ", new Logger() { Type = LogTypes.Message, BrushColor = Brushes.White, message = "Created log file " }, false, null);
                                UpdateProgressBar(finallog.message, finallog, false, null);


                            }
                            catch (Exception e)
                            {
                                // This failure comes after the saved log was written, so it is not
                                // in that file, but it does change the final status shown below.
                                UpdateProgressBar("Failed to save log file ", new Logger() { Type = LogTypes.Error, BrushColor = Brushes.Red, message = "Failed to save log file \n    " + e.Message.ToString() }, true, Brushes.Red);
                                hasErrors = true;
                            }

                            //Delete temp folder
                            try
                            {


                                // Deletes TempFolder recursively, which removes the extracted
                                // files, PWSession.txt and the local copy of the log.
                                Directory.Delete(TempFolder, true);
                                UpdateProgressBar("Removed temp folders/files", new Logger() { Type = LogTypes.Message, BrushColor = Brushes.White, message = "Removed temp folders/files" }, false, null);
                            }
                            catch (Exception e)
                            {
                                // A failed cleanup is reported but does not count as an error.
                                UpdateProgressBar("Failed to remove temp folders/files", new Logger() { Type = LogTypes.Error, BrushColor = Brushes.Red, message = "Failed to remove temp folders/files \n    " + e.Message.ToString() }, true, Brushes.Red);
                            }

                            // Repeats the closing message as the final status line, now taking
                            // into account any log-file failure recorded above.
                            if (hasErrors == false)
                            {
                                string stop2 = "Successfully imported zip file! (Run Time: " + Math.Round(dur.TotalMinutes, 2).ToString() + " mins)";
                                UpdateProgressBar(stop2, null, true, Brushes.Green);

                                return true;
                            }
                            else
                            {
                                string stop2 = "Imported zip file, but some errors accured during processing, see log for details! (Run Time: " + Math.Round(dur.TotalMinutes, 2).ToString() + " mins)";
                                UpdateProgressBar(stop2, null, true, Brushes.Orange);
                                // Errors met along the way still count as a completed import, so
                                // the method returns true.
                                return true;
                            }

                        }
                        else
                        {

                            // The folder or file listing failed. Nothing has been imported at this
                            // point, so the run is reported as aborted.
                            TimeSpan dur = DateTime.Now - dt;
                            string stop2 = "Failed to gather needed information, Process Aborted! See log for details! (Run Time: " + Math.Round(dur.TotalMinutes, 2).ToString() + " mins)";
                            UpdateProgressBar(stop2, new Logger() { message = stop2, BrushColor = Brushes.Red, Type = LogTypes.Error }, true, Brushes.Red);
                            return false;
                        }

                    }
                    else
                    {

                        TimeSpan dur = DateTime.Now - dt;
                        string stop = "Failed to Unzip file, Process Aborted! See log for details! (Run Time: " + Math.Round(dur.TotalMinutes, 2).ToString() + " mins)";
                        UpdateProgressBar(stop, new Logger() { message = stop, BrushColor = Brushes.Red, Type = LogTypes.Error }, true, Brushes.Red);
                        return false;
                    }

                }
                else
                {
                    // setupImportInfo has already logged why it stopped, so no further message is
                    // added here.
                    return false;
                }

            }
            else
            {

                TimeSpan dur = DateTime.Now - dt;
                string stop = "Failed to get PW Session in background thread, Process Aborted! (Run Time: " + Math.Round(dur.TotalMinutes, 2).ToString() + " mins)";
                UpdateProgressBar(stop, new Logger() { message = stop, BrushColor = Brushes.Red, Type = LogTypes.Error }, true, Brushes.Red);
                return false;
            }
        }

        /// <summary>
        /// 
        /// 
        /// Process to set up new folder to store import information (ImportsInfo folder in 000-Admin)
        /// 
        /// </summary>
        /// <param name="dt">Import start time</param>
        /// <returns>False if process aborted, otherwise true</returns>
        public bool setupImportInfo(DateTime dt)
        {
            // These are reset to their defaults first, so values from an earlier run are not
            // reused if the lookup below fails.
            this.ImportfolderID = -1;
            this.importSuffix = "01";
            //Check if 000-Admin\ImportsInfo folder exists, if not create it
            //Check what import number we should be        
            string importfolder = this.selectedPIDFolder + "000-Admin\\ImportsInfo";
            List<int> importnumbers = new List<int>();

            // Looks the folder up by its path in the workset, taking selectedPIDFolder as the
            // prefix the code uses for the workset path. An ID greater than zero means the folder
            // was found; anything else aborts the import at the last else branch.
            int adminFolderID = PWWrappers.aaApi_GetProjectIdByNamePath(this.selectedPIDFolder + "000-Admin");


            if (adminFolderID > 0)
            {
                // If ImportsInfo already exists it is reused; otherwise it is created under
                // 000-Admin.
                this.ImportfolderID = PWWrappers.aaApi_GetProjectIdByNamePath(importfolder);
                if (this.ImportfolderID > 0)
                {
                    //folder already exists, get listing of files in it
                    string successlogtxt = "Folder already exists in PW: " + importfolder;
                    UpdateProgressBar(successlogtxt, new Logger() { Type = LogTypes.Message, BrushColor = Brushes.White, message = successlogtxt }, false, null);
                }
                else
                {
                    //Folder does not exist, create it
                    Logger log1;
                    // The ID returned by createPWFolder is checked next. A result of zero or less
                    // aborts with the "ImportsInfo folder not found" message.
                    this.ImportfolderID = createPWFolder("ImportsInfo", adminFolderID, this.selectedPIDFolder + "000-Admin\\ImportsInfo\\", out log1);
                    UpdateProgressBar(log1.message, log1, false, null);
                }

                //Handle folder creatrion and documentation to folder
                if (this.ImportfolderID > 0)
                {
                    //select all files in folder and add to list
                    int count = PWWrappers.aaApi_SelectDocumentsByProjectId(this.ImportfolderID);
                    if (count > 0)
                    {
                        for (int j = 0; j <= count - 1; j++)
                        {

                            string name = PWWrappers.aaApi_GetDocumentStringProperty((int)VarSet.DocumentStringPropertyType.DocumentProp_DocumentName, j);
                            // Documents whose deleted flag is not 0 are skipped, so their numbers
                            // are not used when choosing the next import number.
                            if (PWWrappers.aaApi_GetDocumentNumericProperty((int)VarSet.DocumentNumericPropertyType.DocumentProp_isDeleted, j) == 0)
                            {
                                // The check ignores case. Both import logs and scan-ref logs count
                                // toward the numbering, so the next number is one above the
                                // highest number found in either kind of file.
                                if (name.ToUpper().Contains("IMPORTLOG"))
                                {
                                    string[] l = name.Split('_');
                                    // Keeps only the digits of the part after the last underscore.
                                    // For example, "..._ImportLog_import07.txt" gives last part
                                    // "import07.txt", digits "07", number 7.
                                    string importDigits = (new string(l[l.Count() - 1].Where(c => char.IsDigit(c)).ToArray()));
                                    importnumbers.Add(Int32.Parse(importDigits));

                                }
                                else if (name.ToUpper().Contains("SCANREFSLOG"))
                                {
                                    string[] l = name.Split('_');
                                    string importDigits = (new string(l[l.Count() - 1].Where(c => char.IsDigit(c)).ToArray()));
                                    importnumbers.Add(Int32.Parse(importDigits));
                                }
                            }
                            else
                            {
                                //No need to add deleted files
                            }
                        }
                    }

                    // With no earlier logs this stays 1, giving suffix "01". Otherwise it is the
                    // highest number found plus 1.
                    int import = 1;
                    if (importnumbers.Count() > 0)
                    {
                        import = importnumbers.Max() + 1;
                    }

                    // Pads single-digit numbers with a leading zero: 3 becomes "03", 12 stays
                    // "12", 100 stays "100".
                    if(import.ToString().Length > 1)
                    {
                        importSuffix = import.ToString();
                    }
                    else
                    {
                        importSuffix = "0" + import.ToString();
                    }

                    UpdateProgressBar(null, new Logger() { message = "Searched project for previous imports, started import " + importSuffix, BrushColor = Brushes.White, Type = LogTypes.Message }, false, null);


                    //Save zip file to ImportsInfo folder
                    string _import1 = dt.ToString("yyyy-MM-dd HH-mm-ss") + "_" + Path.GetFileNameWithoutExtension(this.selectedZipFile) + "_import" + importSuffix + Path.GetExtension(this.selectedZipFile);
                    int rev1;
                    bool hidden1;
                    Logger log;
                    // A failed upload of the zip is only logged through the out logger.
                    // setupImportInfo still returns true.
                    if (importPWItem(this.selectedZipFile, _import1, this.ImportfolderID, out rev1, out hidden1, out log, false) == true)
                    {
                        //success
                    }
                    else
                    {

                    }

                    UpdateProgressBar(log.message, log, false, null);
                }
                else
                {
                    UpdateProgressBar("ImportsInfo folder not found, process aborted!", new Logger() { message = "ImportsInfo folder not found, process aborted!", BrushColor = Brushes.Red, Type = LogTypes.Error }, true, Brushes.Red);
                    return false;
                }
            }
            else
            {
                UpdateProgressBar("000-Admin folder not found, process aborted!", new Logger() { message = "000-Admin folder not found, process aborted!", BrushColor = Brushes.Red, Type = LogTypes.Error }, true, Brushes.Red);
                return false;
            }

            return true;

        }

        /// <summary>
        /// Unzips file to temp location
        /// </summary>
        /// <returns>True on success, otherwise false</returns>
        public bool unzip()
        {
            try
            {
                UpdateProgressBar("Unzipping " + this.selectedZipFile + "...", null, false, null);

                // Clears any earlier extraction first, because ExtractToDirectory throws when a
                // file it would write already exists.
                if (Directory.Exists(this.TempFolder + "\\Unzip"))
                {
                    Directory.Delete(this.TempFolder + "\\Unzip", true);
                }

                // Any failure here, such as a missing file or an archive that cannot be read, is
                // caught below and makes the whole import abort.
                ZipFile.ExtractToDirectory(this.selectedZipFile, this.TempFolder + "\\Unzip");

                string msg = "Successfully unzipped file to temp location: " + this.TempFolder + "\\Unzip\\";
                UpdateProgressBar(msg, new Logger() { Type = LogTypes.Message, message = msg, BrushColor = Brushes.White }, false, null);
                return true;
            }
            catch(Exception e)
            {
                // The exception text is added to the message, so the log shows why the zip could
                // not be extracted.
                string msg = "Failed to unzip file, Process Aborted!\n    " + e.Message.ToString();
                UpdateProgressBar(msg, new Logger() { Type = LogTypes.Error, message = msg, BrushColor = Brushes.Red }, true, Brushes.Red);
                return false;
            }
            

        }

        /// <summary>
        /// Rebuilds each zip root's subFolders from the directory part of every entry's RelPath.
        /// Each nested folder is added once; the root folder itself is not added. It returns false
        /// after logging if any step throws.
        /// </summary>
        public bool generateZipFoldersLists()
        {
            try
            {

                foreach(KeyValuePair<string,RootSubFolder> kvp in this.ZipRootSubFoldersByName)
                {
                    // Clears the lists and resets the per-file flags, so a repeated run starts
                    // without results from an earlier one.
                    kvp.Value.subFolders.Clear();

                    foreach(KeyValuePair<string,FileItem> kvp2 in kvp.Value.subItems)
                    {
                        kvp2.Value.alreadyExists = false;
                        kvp2.Value.isCreated = false;
                    }
                }


                // Keys are upper-cased paths, so folders whose names differ only in case are added
                // once.
                Dictionary<string, string> addedPaths = new Dictionary<string, string>();
                foreach (KeyValuePair<string,FileItem> kvp in this.zipItems)
                {
                    // RelPath is split on backslashes. For "100-Survey\Base\Sub\a.dgn" the
                    // segments are 100-Survey, Base and Sub, and the loop adds "100-Survey\Base"
                    // and "100-Survey\Base\Sub" under the root 100-Survey. A file directly inside
                    // a root adds nothing.
                    string[] segments = Path.GetDirectoryName(kvp.Value.RelPath).Split('\\');

                    string path = "";

                    foreach (string n in segments)
                    {
                        // Only the first segment starts the path, even where a nested folder
                        // has the root's name.
                        if (path == "")
                        {
                            path = n;
                        }
                        else
                        {
                            path = path + "\\" + n;
                            if (addedPaths.ContainsKey(path.ToUpper()) == false)
                            {
                                addedPaths.Add(path.ToUpper(), path);
                                // The root key is looked up in upper case. A root segment without
                                // a matching entry in ZipRootSubFoldersByName throws here and is
                                // caught below.
                                this.ZipRootSubFoldersByName[segments[0].ToUpper()].subFolders.Add(new FolderItem() { RelPath = path, Name = n });
                            }
                        }
                    }
                }

                // Only reached when every entry was processed without an exception.
                string msg = "Generated List of Folders to import...";
                UpdateProgressBar(msg, new Logger() { Type = LogTypes.Message, message = msg, BrushColor = Brushes.White }, false, null);

            }
            catch (Exception e)
            {
                string msg = "Unforeseen error accured while generating list of Folders to import \n    " + e.Message.ToString();
                UpdateProgressBar(msg, new Logger() { Type = LogTypes.Error, message = msg, BrushColor = Brushes.Red }, true, Brushes.Red);
                // The lists are incomplete, so the import stops before anything is imported.
                return false;
            }

            return true;
        }

        #endregion

    }
}
