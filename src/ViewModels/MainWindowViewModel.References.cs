/*
 * Repairs references for imported documents. runRefScan runs the external scanrefs tool over the
 * checked import folders. When duplicated reference file names exist and isFixDups is set, it runs
 * the tool again one DGN file at a time with narrowed priority folders. readScanRefsLog and
 * readScanRefsLogforDups parse the counts the tool writes to its log and report them through
 * UpdateProgressBar, and the log is imported as a timestamped item. fixPWReferences copies out
 * created zip items, points fixable references at the imported copies, and rebuilds each DGN
 * document's reference records and set. The methods share view-model state such as zipItems,
 * ZipRootSubFolders, ReferenceFolders, selectedPIDFolder and _refDuplicateNames.
 */
using Microsoft.Win32;
using System;
using System.IO;
using System.Windows;
using System.Windows.Input;
using System.ComponentModel;
using System.Collections.Generic;
using System.Diagnostics;
using BranoVex.Models;
using BranoVex.Globals;
using static BranoVex.Globals.GlobalVars;
using System.Windows.Media;
using System.Linq;
using System.Runtime.InteropServices;
using ODOTPWWrappers;
using static ODOTPWWrappers.PWWrappers;
using System.Text;
using System.Text.RegularExpressions;
using static ODOTPWWrappers.PWConstants;
using System.Security.AccessControl;
using System.DirectoryServices;
using excelConnector;
using System.Xml.XPath;
using System.Runtime.CompilerServices;
using System.IO.Compression;
using Application = System.Windows.Application;

namespace BranoVex.ViewModels
{
    public partial class MainWindowViewModel : INotifyPropertyChanged, INotifyDataErrorInfo
    {
        #region Methods

        #region Support Methods

        /// <summary>
        /// Quotes one command-line argument so that the program receives it unchanged, spaces,
        /// quotes and backslashes included.
        /// </summary>
        private static string quoteArgument(string arg)
        {
            // The inner Replace doubles any backslashes that come before a quote and escapes the
            // quote itself. The outer Replace doubles trailing backslashes so they do not escape
            // the closing quote. For example, a"b becomes "a\"b" and C:\dir\ becomes "C:\dir\\".
            return "\"" + Regex.Replace(Regex.Replace(arg, @"(\\*)""", @"$1$1\"""), @"(\\+)$", "$1$1") + "\"";
        }

        /// <summary>
        /// Returns true on every path, so callers learn nothing about failure from the result. dt
        /// is used only to build the file name under which the scan log is imported.
        /// </summary>
        public bool runRefScan(DateTime dt)
        {
            // The tool path is derived from PWInstalledPath by swapping the Program Files segment
            // for its (x86) form and appending bin\scanrefs.exe. For example, C:\Program Files\X\
            // gives C:\Program Files (x86)\X\bin\scanrefs.exe. The path is left unchanged if that
            // segment is missing. PWInstalledPath must end with a backslash, because nothing is
            // inserted before bin.
            string scanrefspath = PWInstalledPath.Replace(@"\Program Files\", @"\Program Files (x86)\") + @"bin\scanrefs.exe";
            Process pp = new Process();
            pp.StartInfo.FileName = scanrefspath;

            // appstring holds the application filter passed to scanrefs with -af. Each value is
            // followed by a semicolon, so two apps A and B give A;B;.
            string appstring = "";
            if(PWDGNApps.Count>0)
            {
                foreach (string app in PWDGNApps.Values)
                {
                    appstring += app + ";";
                }
            }
            else
            {
                // With no configured apps, the application registered for the .DGN extension is
                // looked up instead.
                StringBuilder sbFile = new StringBuilder();
                sbFile = sbFile.Append(@".DGN");

                int Dgnappid = PWWrappers.aaApi_GetFExtensionApplication(sbFile);

                // The name is read only when selecting that application returns 1; otherwise a
                // fixed default name is used.
                if (PWWrappers.aaApi_SelectApplication(Dgnappid) == 1)
                {
                   appstring = PWWrappers.aaApi_GetApplicationStringProperty((int)ApplicationStringProperties.NAME, 0);
                }
                else
                {
                    appstring = "MicroStation";
                }
            }
            
            // The log folder is deleted with its contents and recreated, so each run starts with
            // an empty ScanRefsLog folder and no stale log can be parsed.
            if (Directory.Exists(TempFolder + @"\ScanRefsLog"))
            {
                Directory.Delete(TempFolder + @"\ScanRefsLog", true);
            }
            Directory.CreateDirectory(TempFolder + @"\ScanRefsLog");

            // The tool writes to this path through -l, and every later step reads counts back from
            // it.
            string scanrefsLogFile = TempFolder + @"\ScanRefsLog\ScanRefsLog.txt";
            List<string> masterFolders = new List<string>();
            string masterFoldersArg = "";
            // Each checked root contributes its import target: newfolderName when the "New Folder"
            // option is chosen, folderName otherwise. The name is appended directly to
            // selectedPIDFolder with no separator added.
            foreach (RootSubFolder curRoot in ZipRootSubFolders)
            {
                if (curRoot.ischecked)
                {
                    if (curRoot.selimporttoFolderOption.folderName == "New Folder")
                    {
                        masterFolders.Add(selectedPIDFolder + curRoot.selimporttoFolderOption.newfolderName);
                    }
                    else
                    {
                        masterFolders.Add(selectedPIDFolder + curRoot.selimporttoFolderOption.folderName);
                    }
                }
            }
            // Each folder becomes an r:<folder>; entry, so folders F1 and F2 give r:F1;r:F2;.
            foreach (string folder in masterFolders)
            {
                masterFoldersArg += @"r:" + folder + ";";
            }

            // The priority folders come from the checked reference folders, and each one is
            // written to the progress log under a header line.
            List<string> priotyFolders = new List<string>();
            string priotyFoldersArg = "";

            UpdateProgressBar(null, new Logger() { BrushColor = Brushes.White, message = "  Folders to look for References:", Type = LogTypes.Message });
            foreach(RootSubFolder curRoot in ReferenceFolders)
            {
                if(curRoot.isRefChecked)
                {
                    priotyFolders.Add(selectedPIDFolder + curRoot.RefDisplayName);
                    UpdateProgressBar(null, new Logger() { BrushColor = Brushes.White, message = "    "+curRoot.RefDisplayName, Type = LogTypes.Message });
                }
            }
            foreach (string folder in priotyFolders)
            {
                priotyFoldersArg += @"r:" + folder + ";";
            }

            // External users run scanrefs with their own credentials, while every other user type
            // runs it with the admin account. Both branches build the same argument string apart
            // from -u and -p, whose values are quoted so that spaces in them do not split them.
            if (GlobalVars.UserType == UserTypes.ExternaltoNorleLor)
            {
                pp.StartInfo.Arguments = " -d " + quoteArgument(GlobalVars.PWDSName) + " -u " + quoteArgument(GlobalVars.PWUserName) + " -p " + quoteArgument(GlobalVars.PWPassword) + " -mode references;linksets -masterfolders " + '"' + masterFoldersArg + '"' + " -priority " + '"' + priotyFoldersArg + '"' + " -af "+'"'+appstring+'"'+" -l " + '"' + scanrefsLogFile + '"';
            }
            else
            {
                pp.StartInfo.Arguments = " -d " + quoteArgument(GlobalVars.PWDSName) + " -u " + quoteArgument(GlobalVars.SOLRIMEXAdminPWUserName) + " -p " + quoteArgument(GlobalVars.SOLRIMEXAdminPWPassword) + " -mode references;linksets -masterfolders " + '"' + masterFoldersArg + '"' + " -priority " + '"' + priotyFoldersArg + '"' + " -af " + '"' + appstring + '"' + " -l " + '"' + scanrefsLogFile + '"';
            }

            // Blocks the calling thread until scanrefs exits. The exit code is not read; results
            // come only from the log file.
            pp.Start();
            pp.WaitForExit();

            // With no duplicated names, the log is parsed and imported at once. With duplicates,
            // work continues only when isFixDups is set; otherwise the log is neither parsed nor
            // imported.
            if(_refDuplicateNames.Count()== 0)
            {
                readScanRefsLog(scanrefsLogFile, true, dt);
            }
            else
            {
                if (isFixDups)
                {
                    // The first run's log text is kept because every rerun below writes the same
                    // log path. This text is later joined with each rerun's output.
                    string origScanRefsFile = System.IO.File.ReadAllText(scanrefsLogFile);


                    // false defers the import until the reruns are done and the combined log has
                    // been written back.
                    readScanRefsLog(scanrefsLogFile, false, dt);

                    // run2 collects created .DGN files in checked roots that have at least one
                    // reference whose file name is a duplicated name.
                    List<FileItem> run2 = new List<FileItem>();
                    foreach (RootSubFolder curRootfolder in ZipRootSubFolders)
                    {
                        if (curRootfolder.ischecked)
                        {
                            foreach(FileItem curFile in curRootfolder.subItems.Values)
                            {
                                if (curFile.isCreated)
                                {
                                    if (curFile.fileExtention.ToUpper() == ".DGN")
                                    {
                                        foreach (Reference curRef in curFile.References)
                                        {
                                            // The name is upper-cased before the lookup, so it
                                            // matches only keys stored in upper case, unless the
                                            // dictionary's comparer ignores case.
                                            string curRefFile = Path.GetFileName(curRef.RefFileName).ToUpper();
                                            if (_refDuplicateNames.ContainsKey(curRefFile))
                                            {
                                                run2.Add(curFile);
                                                // Stops after the first matching reference so a file
                                                // is added once, however many of its references are
                                                // duplicates.
                                                break;
                                            }
                                        }
                                    }
                                }
                            }
                            
                        }
                    }

                    // These totals add up the per-file resolved and searched counts that
                    // readScanRefsLogforDups returns.
                    int refsFixed = 0;
                    int totalrefs = 0;
                    foreach (FileItem curFile in run2)
                    {
                        // The same message is logged once for each file in run2.
                        UpdateProgressBar("Running ScanRef again on files that have references to file names that are duplicated!!" , new Logger() { message = "Running ScanRef again on files that have references to file names that are duplicated!!", BrushColor = Brushes.White, Type = LogTypes.Message });
                        string prioritystr = "";
                        List<string> priorityfolders = new List<string>();
                        foreach (Reference curref in curFile.References)
                        {
                            #region Only take Same folder Structure as file and the relative path to local
                            string orgFileRelPath = Path.GetDirectoryName(curref.RefFullFileName); //get local file path on ref instead of just releative path on ref
                            // Keeps the directory part after the first Unzip\ marker, which is 6
                            // characters long. For example, C:\T\Unzip\Root1\Sub\a.dgn gives
                            // Root1\Sub, and its root segment is Root1.
                            string orgRelFileLoc = orgFileRelPath.Substring(orgFileRelPath.IndexOf(@"Unzip\") + 6);
                            string orgRootName = "";
                            if (orgRelFileLoc.Contains(@"\"))
                            {
                                orgRootName = orgRelFileLoc.Substring(0, orgRelFileLoc.IndexOf(@"\"));
                            }
                            else
                            {
                                orgRootName = orgRelFileLoc;
                            }

                            // The root is matched against ZipRootSubFolders without regard to
                            // case. A reference whose root has no match adds no priority folder.
                            RootSubFolder orgFile = ZipRootSubFolders.FirstOrDefault(x => x.folderName.ToUpper() == orgRootName.ToUpper());
                            if (orgFile != null)
                            {
                                if (orgFile.selimporttoFolderOption.folderName == "New Folder")
                                {
                                    // Renames the root segment, and only it, to its import target.
                                    orgRelFileLoc = orgFile.selimporttoFolderOption.newfolderName + orgRelFileLoc.Substring(orgRootName.Length);
                                }
                                else
                                {
                                    orgRelFileLoc = orgFile.selimporttoFolderOption.folderName + orgRelFileLoc.Substring(orgRootName.Length);
                                }
                                priorityfolders.Add(orgRelFileLoc);
                            }
                            #endregion
                        }

                        // Distinct compares exactly, so entries that differ only in case are both
                        // kept.
                        priorityfolders = priorityfolders.Distinct().ToList(); // removes dups, again

                        // Each priority folder is cut to its shortest leading run of segments that
                        // no longer contains two items of any one duplicate group. Segments are
                        // added one at a time and tested against every group in
                        // _refDuplicateNames. For example, with a group whose items have RelPaths
                        // P\A\x.dgn and P\C\x.dgn, the folder P\A\B tests P (2 matches, keep
                        // going) and then P\A (1 match, stop), so it becomes P\A. If every prefix
                        // stays ambiguous, the full path is kept.
                        for (int i = 0; i < priorityfolders.Count; i++)
                        {
                            string[] strarr = priorityfolders[i].Split('\\');
                            string strPiece = "";
                            bool isFullList = false;
                            for (int k = 0; k < strarr.Length; k++)
                            {
                                strPiece += @"\" + strarr[k];
                                // Strips the leading backslash added before the first segment, so
                                // the prefix reads P\A rather than \P\A.
                                strPiece = strPiece.TrimStart('\\');
                                int dupCount = 0;
                                foreach (KeyValuePair<string, List<FileItem>> dupList in _refDuplicateNames)
                                {
                                    // dupCount is reset for each group, so a group is judged only
                                    // by its own items.
                                    dupCount = 0;
                                    foreach (FileItem curItem in dupList.Value)
                                    {
                                        if (curItem.RelPath.ToUpper().Contains(strPiece.ToUpper()))
                                        {
                                            dupCount += 1;
                                        }
                                    }
                                    if (dupCount>1)
                                    {
                                        isFullList = true;
                                        break;
                                    }
                                    // isFullList is cleared after a group with at most one match.
                                    // It stays false only when no group had two matches, which is
                                    // what stops the loop below.
                                    isFullList = false;
                                }
                                if (!isFullList)
                                {
                                    break;
                                }
                            }
                            priorityfolders[i] = strPiece;
                        }

                        // Shortening can make different folders equal, so duplicates are removed
                        // again.
                        priorityfolders = priorityfolders.Distinct().ToList(); // removes dups, again

                        // Each checked reference folder is added unless some priority entry
                        // already contains its display name, compared without regard to case.
                        foreach (RootSubFolder rootFolder in ReferenceFolders) // if pw Root folder add to prioirty folder
                        {
                            if(rootFolder.isRefChecked)
                            {
                                if (priorityfolders.FirstOrDefault(z => z.ToUpper().Contains(rootFolder.RefDisplayName.ToUpper())) == null)
                                {
                                    priorityfolders.Add(rootFolder.RefDisplayName);
                                }
                            }
                        }

                        foreach (string curFolder in priorityfolders) //building priorty folder argument
                        {
                            // Unlike the first run, a backslash is inserted between
                            // selectedPIDFolder and the folder name here.
                            prioritystr += "r:" + selectedPIDFolder + @"\" + curFolder + ";";
                        }

                        // Each rerun gets a fresh Process; the previous one, including the first
                        // run's, is disposed first.
                        pp.Dispose();
                        pp = new Process();
                        pp.StartInfo.FileName = scanrefspath;

                        if (GlobalVars.UserType == UserTypes.ExternaltoNorleLor)
                        {
                            // Compared with the first run, this pass uses -mode references only
                            // and names a single master, the current file's path under
                            // selectedPIDFolder. It passes the priority list computed for that
                            // file and writes to the same log path.
                            pp.StartInfo.Arguments = " -d " + quoteArgument(GlobalVars.PWDSName) + " -u " + quoteArgument(GlobalVars.PWUserName) + " -p " + quoteArgument(GlobalVars.PWPassword) + " -mode references -masters " + '"' + selectedPIDFolder + curFile.PWRelPath + '"' + " -priority " + '"' + prioritystr + '"' + " -af " + '"' + appstring + '"' + " -l " + '"' + scanrefsLogFile + '"';
                        }
                        else
                        {
                            pp.StartInfo.Arguments = " -d " + quoteArgument(GlobalVars.PWDSName) + " -u " + quoteArgument(GlobalVars.SOLRIMEXAdminPWUserName) + " -p " + quoteArgument(GlobalVars.SOLRIMEXAdminPWPassword) + " -mode references -masters " + '"' + selectedPIDFolder + curFile.PWRelPath + '"' + " -priority " + '"' + prioritystr + '"' + " -af " + '"' + appstring + '"' + " -l " + '"' + scanrefsLogFile + '"';
                        }
                            

                        pp.Start();
                        pp.WaitForExit();

                        // The rerun's log text is appended to the kept text with a newline
                        // separator, so the combined log holds the first run and every rerun in
                        // order.
                        string curScanRes = System.IO.File.ReadAllText(scanrefsLogFile);
                        origScanRefsFile = origScanRefsFile + "\n" + curScanRes; //rewritting log file
                        // Only this rerun's reference counts are read here, and they are added to
                        // the running totals.
                        readScanRefsLogforDups(scanrefsLogFile, out int curfixedRef, out int curtotalRef);
                        refsFixed += curfixedRef;
                        totalrefs += curtotalRef;
                    }

                    // When run2 is empty, this reports 0 of 0, which takes the White message
                    // branch.
                    string resString = "Scan Refs run individually on " + run2.Count.ToString() + " files, Resovling " + refsFixed.ToString() + " of " + totalrefs.ToString() + " References";
                    Logger resLogger = new Logger() { message = resString };
                    if (refsFixed < totalrefs)
                    {
                        resLogger.BrushColor = Brushes.Orange;
                        resLogger.Type = LogTypes.Warning;
                    }
                    else
                    {
                        resLogger.BrushColor = Brushes.White;
                        resLogger.Type = LogTypes.Message;
                    }
                    UpdateProgressBar(resString, resLogger);


                    // The combined text overwrites the log file, so the imported log covers every
                    // run.
                    System.IO.File.WriteAllText(scanrefsLogFile, origScanRefsFile); //replacing log file with log file for run 2


                    // The imported name follows the pattern yyyy-MM-dd HH-mm-ss, then
                    // _ScanRefsLog_import, then importSuffix, then .txt, all built from dt and the
                    // log path.
                    string newScanLog = dt.ToString("yyyy-MM-dd HH-mm-ss") + "_" + Path.GetFileNameWithoutExtension(scanrefsLogFile) + "_import" + importSuffix + Path.GetExtension(scanrefsLogFile);
                    int logFileID;
                    bool logstatus;
                    Logger logresult;
                    // Success and failure report the same way, each passing logresult to
                    // UpdateProgressBar.
                    if (importPWItem(scanrefsLogFile, newScanLog, ImportfolderID, out logFileID, out logstatus, out logresult))
                    {
                        UpdateProgressBar(logresult.message, logresult);
                    }
                    else
                    {
                        UpdateProgressBar(logresult.message, logresult);
                    }
                }


            }

            return true;

        }

        /// <summary>
        /// Returns true in every case; problems are reported only as progress-log warnings.
        /// </summary>
        public bool fixPWReferences()
        {
            UpdateProgressBar("Running Backgroud process on imported PW dgns to fix references directly", new Logger() { BrushColor = Brushes.White, message = "Running Backgroud process on imported PW dgns to fix references directly", Type = LogTypes.Message }, false, Brushes.White);

            bool mychange = false;

            // The copy-out setting is switched to 1 only if it is 0, and only for the copy-out
            // step. The mychange flag makes sure a setting that was already on is left untouched.
            int savedoption = ODOTPWWrappers.PWWrappers.aaApi_GetUserNumericSetting(ItemProvider.UserSettingCopyOutForEdit);
            if (savedoption == 0)
            {
                mychange = true;
                ODOTPWWrappers.PWWrappers.aaApi_SetUserNumericSetting(ItemProvider.UserSettingCopyOutForEdit, 1);
            }
            // Every created zip item is copied out to a local path. The builder's capacity of 1024
            // is also passed as the buffer length.
            foreach(var x in zipItems)
            {
                if (x.Value.isCreated)
                {
                    StringBuilder builder = new StringBuilder(1024);
                    if (ODOTPWWrappers.PWWrappers.aaApi_CopyOutDocument(x.Value.PWFolderID, x.Value.PWDocID, null, builder, 1024))
                    {
                       x.Value.LocalPath = builder.ToString();
                    }
                    else
                    {
                        // A failed copy-out leaves LocalPath empty, which makes the .DGN filter
                        // below skip that item.
                        x.Value.LocalPath = "";
                    }
                }
            }
            if(mychange)
            {
                ODOTPWWrappers.PWWrappers.aaApi_SetUserNumericSetting(ItemProvider.UserSettingCopyOutForEdit, 0);
            }


            // Every reference whose isFixable text is "true", in any case, is pointed at the
            // imported item that came from its original relative path.
            foreach (var zip in zipItems)
            {
                foreach (Reference curRef in zip.Value.References)
                {
                    if (curRef.isFixable.ToLower()=="true")
                    {
                        try
                        {
                            // RelPath must equal OrgRefRelPath exactly, with case included. When
                            // nothing matches, FirstOrDefault yields a default pair whose Value is
                            // null.
                            FileItem orgFile = zipItems.FirstOrDefault(z => z.Value.RelPath == curRef.OrgRefRelPath).Value;

                            if (orgFile != null)
                            {
                                curRef.RefFullFileName = orgFile.LocalPath;
                                curRef.childFolderID = orgFile.PWFolderID.ToString();
                                curRef.childDocID = orgFile.PWDocID.ToString();
                            }
                            else
                            {
                                // -1 marks a fixable reference whose original item is not among
                                // zipItems.
                                curRef.childFolderID = "-1";
                                curRef.childDocID = "-1";
                            }
                        }
                        catch { }
                    }


                }
            }

            // Only items whose local path contains .DGN, ignoring case, get their references
            // rebuilt.
            foreach (var x in zipItems)
            {
                if (x.Value.LocalPath.ToUpper().Contains(".DGN"))
                {
                    if (ODOTPWWrappers.PWWrappers.aaApi_SelectDocument(x.Value.PWFolderID, x.Value.PWDocID) == 1)
                    {
                        int CurrentReferenceCount = 0;
                        // The master's GUID is read here, before the loop below selects each
                        // reference document and so changes the current selection.
                        Guid curGU = PWWrappers.aaApi_GetDocumentGuidProperty(ItemProvider.DocPropGuid, 0);
                        // The nested-reference buffer is used only for its count and is freed at
                        // once. Existing reference records are deleted only when that count is
                        // above zero.
                        IntPtr dmsDataBuff = PWWrappers.aaApi_GUIDSelectNestedReferencesDataBuffer(ref curGU, ReferenceListFlags.REFERENCELIST_ALLNESTED | ReferenceListFlags.REFERENCELIST_DIRECT | ReferenceListFlags.REFERENCELIST_INFO, 0);
                        int bufferCount = PWWrappers.aaApi_DmsDataBufferGetCount(dmsDataBuff);
                        PWWrappers.aaApi_DmsDataBufferFree(dmsDataBuff);
                        if(bufferCount>0)
                        {
                            PWWrappers.aaApi_DeleteReferenceInformation2(0, ref curGU, -1);
                        }
                        // If the document already belongs to a set, that set's number and master
                        // folder and document are read and the set is deleted, so a fresh set can
                        // be built below.
                        int SetResult = PWWrappers.aaApi_SelectSetReferences(x.Value.PWFolderID, x.Value.PWDocID);
                        int FixSetNumbers = 0;
                        int FixSetDocNumber = 0;
                        if (SetResult > 0)
                        {
                            FixSetNumbers = PWWrappers.aaApi_GetSetNumericProperty(SetProperty.SET_NUMBER, 0);
                            int SetFolderID = PWWrappers.aaApi_GetSetNumericProperty(SetProperty.SETMASTER_F_NUMBER, 0);
                            FixSetDocNumber = PWWrappers.aaApi_GetSetNumericProperty(SetProperty.SETMASTER_D_NUMBER, 0);
                            PWWrappers.aaApi_DeleteSet(SetFolderID, FixSetDocNumber, FixSetNumbers);
                        }


                        var now = DateTime.Now;
                        // The set name is <ticks>_<current user id>_set, which makes each call
                        // produce a new name.
                        string SetName = string.Format("{0}_{1}_set", now.Ticks, PWWrappers.aaApi_GetCurrentUserId());
                        int SetNumber = -1;
                        int MemberNumber = -1;
                        int SetFolderID2 = -1;
                        foreach (var model in x.Value.Models)
                        {
                            foreach (var curRef in model.References.References)
                            {
                                // An empty childFolderID means the reference was never mapped, so
                                // only a warning is logged for it.
                                if (curRef.childFolderID != "")
                                {

                                    if (PWWrappers.aaApi_SelectDocument(int.Parse(curRef.childFolderID), int.Parse(curRef.childDocID)) == 1)
                                    {
                                        Guid refGU = PWWrappers.aaApi_GetDocumentGuidProperty(ItemProvider.DocPropGuid, 0);
                                        string refDocType = PWWrappers.aaApi_GetDocumentStringProperty(ItemProvider.DocPropFilename, 0);

                                        // When RefType is empty, the reference type is taken from
                                        // the selected reference document's numeric property 8;
                                        // otherwise RefType is parsed.
                                        int specificRefType = 0;
                                        if (curRef.RefType == "")
                                        {
                                            specificRefType = PWWrappers.aaApi_GetDocumentNumericProperty(8, 0);
                                        }
                                        else
                                        {
                                            specificRefType = int.Parse(curRef.RefType);
                                        }


                                        // The first reference handled for this document creates
                                        // the set with itself as the first member, and later ones
                                        // are added through MemberNumber. If creation fails, break
                                        // leaves only this model's loop, and because the count is
                                        // still 0, the next model tries again.
                                        if (CurrentReferenceCount == 0)
                                        {
                                            if (!PWWrappers.aaApi_CreateSet(x.Value.PWFolderID, ref SetNumber, ref MemberNumber,
                                                3, 0, SetName, SetName,
                                                x.Value.PWFolderID, x.Value.PWDocID,
                                                int.Parse(curRef.childFolderID), int.Parse(curRef.childDocID),
                                                4, "CO", null, ref SetFolderID2))
                                            {
                                                break;
                                            }
                                        }
                                        else
                                        {
                                            PWWrappers.aaApi_AddSetMember(MemberNumber, 3,
                                            x.Value.PWFolderID, x.Value.PWDocID, int.Parse(curRef.childFolderID), int.Parse(curRef.childDocID),
                                                4, "CO", ref SetFolderID2);

                                        }


                                        // The bit with value 16 is always set, so flags 3 become
                                        // 19.
                                        int flags = int.Parse(curRef.RefFlags);
                                        flags = flags | 16;
                                        // Empty child model and nest depth values default to "0",
                                        // and those defaults are written back onto the reference
                                        // object.
                                        if (curRef.childModelID == "")
                                        {
                                            curRef.childModelID = "0";
                                        }
                                        if (curRef.masterRefNestDepth == "")
                                        {
                                            curRef.masterRefNestDepth = "0";
                                        }

                                        // Links the master's GUID, element and model to the
                                        // reference document's GUID and model, using the chosen
                                        // type, depth and flags.
                                        PWWrappers.aaApi_CreateReferenceInformation2(ulong.Parse(curRef.masterRefElementID), ref curGU,
                                        int.Parse(curRef.masterRefModelID), ref refGU, int.Parse(curRef.childModelID), specificRefType,
                                        int.Parse(curRef.masterRefNestDepth), flags);

                                        // CurrentReferenceCount counts across all models of the
                                        // document and is what switches later references from
                                        // creating the set to adding members.
                                        CurrentReferenceCount += 1;
                                        Logger LOG = new Logger() { Type = LogTypes.Message, message = "Fixed Reference " + curRef.OrgRefRelPath + " to " + curRef.ImpRefRelPath + " in " + x.Value.PWRelPath + " model " + model.Name, BrushColor = Brushes.White };
                                        UpdateProgressBar(null, LOG, false, Brushes.White);

                                    }
                                    else // if cannot fix, enter condition here.
                                    {
                                        // A reference whose document cannot be selected gets the
                                        // same warning as an unmapped one.
                                        Logger LOG = new Logger() { Type = LogTypes.Warning, message = "Unable to fix Reference to " + curRef.childFileName + " in " + x.Value.PWRelPath + " model " + model.Name + ", Reference file not found!", BrushColor = Brushes.Orange };
                                        UpdateProgressBar(null, LOG, false, Brushes.White);
                                    }
                                }
                                else
                                {
                                    Logger LOG = new Logger() { Type = LogTypes.Warning, message = "Unable to fix Reference to " + curRef.childFileName + " in " + x.Value.PWRelPath + " model " + model.Name + ", Reference file not found!", BrushColor = Brushes.Orange };
                                    UpdateProgressBar(null, LOG, false, Brushes.White);
                                }
                            }
                        }
                        
                        
                    }
                }
            }

            return true;
        }

        /// <summary>
        /// Returns true for every user type and performs no work in either branch.
        /// </summary>
        public bool setPermissions()
        {
            if (UserType == UserTypes.ExternaltoNorleLor)
            {
                return true;
            }
            else
            {
                // nothing assosiated with permissions
                return true;
            }
        }

        /// <summary>
        /// Reports the reference and link counts from a scanrefs log and, when importtoPW is set,
        /// imports the log under a name built from dt.
        /// </summary>
        public void readScanRefsLog(string path, bool importtoPW, DateTime dt)
        {
            string refsSearched = "";
            string refsResolved = "";
            string linksSearched = "";
            string linksResoloved = "";

            string[] refsLog = System.IO.File.ReadAllLines(path);
            foreach (string line in refsLog)
            {
                // Lines are matched without regard to case. Because of the else-if order, a line
                // mentioning both references and links counts as a references line. If several
                // lines match, the last one wins.
                if(line.ToUpper().Contains("SEARCHED")&& line.ToUpper().Contains("REFERENCES"))
                {
                    // Only the text after the first ']' is kept, trimmed.
                    refsSearched = line.Substring(line.IndexOf(']') + 1).Trim();
                }
                else if(line.ToUpper().Contains("RESOLVED") && line.ToUpper().Contains("REFERENCES"))
                {
                    refsResolved = line.Substring(line.IndexOf(']') + 1).Trim();
                }
                else if(line.ToUpper().Contains("SEARCHED") && line.ToUpper().Contains("LINKS"))
                {
                    linksSearched = line.Substring(line.IndexOf(']') + 1).Trim();
                }
                else if (line.ToUpper().Contains("RESOLVED") && line.ToUpper().Contains("LINKS"))
                {
                    linksResoloved = line.Substring(line.IndexOf(']') + 1).Trim();
                }
            }

            // Counts are reported only when both the searched and the resolved line were found.
            if(refsSearched!="" && refsResolved!="")
            {
                // The searched line must hold two integer tokens: the first is the reference count
                // and the second the document count. For example, "Searched 12 references in 4
                // documents" gives 12 and 4. Tokens that fail to parse, including empty ones from
                // repeated spaces, are skipped.
                string[] values = refsSearched.Split(' ');
                string value = "";
                int i = 0;
                int searchedrefs = -1;
                bool parsestatus = false;
                do
                {
                    value = values[i];
                    parsestatus = int.TryParse(value, out searchedrefs);
                    i++;
                } while (!parsestatus);

                parsestatus = false;
                
                int searcheddocs = -1;
                do
                {
                    value = values[i];
                    parsestatus = int.TryParse(value, out searcheddocs);
                    i++;
                } while (!parsestatus);

                // Only the first integer token of the resolved line is used.
                values = refsResolved.Split(' ');
                i = 0;
                int resovedrefs = -1;
                parsestatus = false;
                do
                {
                    value = values[i];
                    parsestatus = int.TryParse(value, out resovedrefs);
                    i++;
                } while (!parsestatus);

                string messageLog = "Resovled " + resovedrefs.ToString() + " of " + searchedrefs.ToString() + " References across " + searcheddocs.ToString() + " documents";
                Logger resLogger = new Logger() { message = messageLog };
                // Fewer resolved than searched makes the entry an orange warning; otherwise it is
                // a white message.
                if(resovedrefs<searchedrefs)
                {
                    resLogger.BrushColor = Brushes.Orange;
                    resLogger.Type = LogTypes.Warning;
                }
                else
                {
                    resLogger.BrushColor = Brushes.White;
                    resLogger.Type = LogTypes.Message;

                }
                UpdateProgressBar(messageLog , resLogger);
            }
            // Links are parsed and reported the same way as references.
            if (linksSearched != "" && linksResoloved != "")
            {
                string[] values = linksSearched.Split(' ');
                string value = "";
                int i = 0;
                int searchedlinks = -1;
                bool parsestatus = false;
                do
                {
                    value = values[i];
                    parsestatus = int.TryParse(value, out searchedlinks);
                    i++;
                } while (!parsestatus);

                parsestatus = false;

                int searcheddocs = -1;
                do
                {
                    value = values[i];
                    parsestatus = int.TryParse(value, out searcheddocs);
                    i++;
                } while (!parsestatus);

                values = linksResoloved.Split(' ');
                i = 0;
                int resovedlinks = -1;
                parsestatus = false;
                do
                {
                    value = values[i];
                    parsestatus = int.TryParse(value, out resovedlinks);
                    i++;
                } while (!parsestatus);

                string messageLog = "Resovled " + resovedlinks.ToString() + " of " + searchedlinks.ToString() + " Links across " + searcheddocs.ToString() + " documents";
                Logger resLogger = new Logger() { message = messageLog };
                if (resovedlinks < searchedlinks)
                {
                    resLogger.BrushColor = Brushes.Orange;
                    resLogger.Type = LogTypes.Warning;
                }
                else
                {
                    resLogger.BrushColor = Brushes.White;
                    resLogger.Type = LogTypes.Message;

                }
                UpdateProgressBar(messageLog , resLogger);
            }

            // The import name follows the same timestamped pattern used in runRefScan.
            if (importtoPW)
            {
                string newScanLog = dt.ToString("yyyy-MM-dd HH-mm-ss") + "_" + Path.GetFileNameWithoutExtension(path) + "_import" + importSuffix + Path.GetExtension(path);
                int logFileID;
                bool logstatus;
                Logger logresult;
                if (importPWItem(path, newScanLog, ImportfolderID, out logFileID, out logstatus, out logresult))
                {
                    UpdateProgressBar(logresult.message, logresult);
                }
                else
                {
                    UpdateProgressBar(logresult.message, logresult);
                }
            }
        }

        /// <summary>
        /// Outputs only the resolved and searched reference counts for one rerun. Both stay 0 when
        /// either line is missing, and the document count is parsed but discarded.
        /// </summary>
        public void readScanRefsLogforDups(string path, out int fixedRefs, out int totalRefs)
        {
            fixedRefs = 0;
            totalRefs = 0;
            string refsSearched = "";
            string refsResolved = "";

            string[] refsLog = System.IO.File.ReadAllLines(path);
            foreach (string line in refsLog)
            {
                // If several matching lines exist, the last one sets the counts.
                if (line.ToUpper().Contains("SEARCHED") && line.ToUpper().Contains("REFERENCES"))
                {
                    refsSearched = line.Substring(line.IndexOf(']') + 1).Trim();
                }
                else if (line.ToUpper().Contains("RESOLVED") && line.ToUpper().Contains("REFERENCES"))
                {
                    refsResolved = line.Substring(line.IndexOf(']') + 1).Trim();
                }
            }

            if (refsSearched != "" && refsResolved != "")
            {
                string[] values = refsSearched.Split(' ');
                string value = "";
                int i = 0;
                int searchedrefs = -1;
                bool parsestatus = false;
                do
                {
                    value = values[i];
                    parsestatus = int.TryParse(value, out searchedrefs);
                    i++;
                } while (!parsestatus);

                parsestatus = false;

                int searcheddocs = -1;
                do
                {
                    value = values[i];
                    parsestatus = int.TryParse(value, out searcheddocs);
                    i++;
                } while (!parsestatus);

                values = refsResolved.Split(' ');
                i = 0;
                int resovedrefs = -1;
                parsestatus = false;
                do
                {
                    value = values[i];
                    parsestatus = int.TryParse(value, out resovedrefs);
                    i++;
                } while (!parsestatus);

                // fixedRefs takes the resolved count and totalRefs the searched count, which
                // runRefScan adds to its totals.
                fixedRefs = resovedrefs;
                totalRefs = searchedrefs;
            }
        }

        #endregion

        #endregion

    }
}
