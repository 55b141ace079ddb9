/*
 * Copies the folder tree of each checked zip root folder into a ProjectWise project through the
 * PWWrappers calls. getPWFolderFilesLists walks the ProjectWise tree under each checked zip root's
 * chosen target root, breadth-first, and refills that root's subItems and subFolders with paths
 * relative to the selected project. It also records in PWDGNApps the application of each DGN
 * document it finds. importfolders then goes over the same zip roots and, for each zip subfolder,
 * either reuses a ProjectWise folder listed by the first method or creates one under a parent
 * found by path, writing the ID and status flags onto the zip's FolderItem. Its existing-folder
 * checks only see what getPWFolderFilesLists gathered, so that method must run first; both report
 * through UpdateProgressBar.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.DirectoryServices;
using System.IO;
using System.Linq;
using System.Runtime.CompilerServices;
using System.Text;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;
using BranoVex.Models;
using ODOTPWWrappers;
using System.Diagnostics;
using excelConnector;

namespace BranoVex.ViewModels
{
    public partial class MainWindowViewModel : INotifyPropertyChanged, INotifyDataErrorInfo
    {
        //  This populates the PWRootSubFolder list of files and subfolders
        public bool getPWFolderFilesLists()
        {
            // Always returns true, even after the catch has run. A failure shows only as the red
            // error entry sent to UpdateProgressBar, and the lists may then be only partly filled.
            try
            {
                // Every root is cleared, not just the ones targeted below, so a root that no
                // checked zip folder points at ends up with empty lists.
                foreach(var PWRootItem in PWRootSubFolders)      //  Clear all existing subfolders, and files for root items.
                {
                    PWRootItem.Value.subItems.Clear();
                    PWRootItem.Value.subFolders.Clear();
                }
                // Rebuilt on each call, so it holds only the applications of DGN documents found
                // in this scan.
                PWDGNApps.Clear();
                foreach (RootSubFolder x in ZipRootSubFolders)  //  These are the different zip root folders that need to be imported to the project
                {
                    if (x.ischecked)
                    {
                        // A "NEW FOLDER" target does not exist in ProjectWise yet, so there is
                        // nothing to list for it. The ToUpper comparison makes the match
                        // case-insensitive.
                        if ( x.selimporttoFolderOption.folderName.ToUpper() == "NEW FOLDER")
                        {
                        }
                        else                                                   //  Get the WIP Files and folders out of ProejctWise
                        {
                            // Works as a queue: index 0 is the folder being scanned, children are
                            // appended at the end, and the head is removed once scanned. For
                            // example, root R with children A and B, where A has child C, is
                            // visited as R, A, B, C.
                            System.Collections.Generic.List<Int32> curFolderIDsToProcess = new List<int>();
                            // The scan starts at the target root itself, so documents sitting
                            // directly in the root are listed too.
                            curFolderIDsToProcess.Add(PWRootSubFolders[x.selimporttoFolderOption.folderName.ToUpper()].PWFolderID);
                            do
                            {
                                // The getters below read entries 0 to count-1 of this selection by
                                // index; a count of zero or less skips the document loop.
                                int curDocCount = PWWrappers.aaApi_SelectDocumentsByProjectId(curFolderIDsToProcess[0]);
                                if (curDocCount > 0)
                                {
                                    for (int curDocPtID = 0; curDocPtID <= (curDocCount - 1); curDocPtID++)
                                    {
                                        int curDocNumber = PWWrappers.aaApi_GetDocumentNumericProperty((int)DocumentNumericProperties.DOCUMENTNUMBER, curDocPtID);
                                        string curDocName = PWWrappers.aaApi_GetDocumentStringProperty((int)DocumentStringProperties.FILENAME, curDocPtID);

                                        int curIsDeleted = PWWrappers.aaApi_GetDocumentNumericProperty((int)DocumentNumericProperties.DELETED, curDocPtID);
                                        // Deleted documents get no FileItem, so importing treats
                                        // them as absent.
                                        if (curIsDeleted == 0)
                                        {
                                            // With no file name, a name is built from the
                                            // extension and the document number, for example "dgn"
                                            // and 12 give "dgn_12.DOCNAME", so two such documents
                                            // in one folder get different names. Its extension is
                                            // then ".DOCNAME", so such documents never count as
                                            // DGN files.
                                            if (curDocName == "")
                                            {
                                                System.String curDocExt = PWWrappers.aaApi_GetDocumentStringProperty((int)DocumentStringProperties.FILEEXT, curDocPtID);
                                                curDocName = curDocExt + "_" + curDocNumber + ".DOCNAME";
                                            }
                                            // GetExtension keeps the leading dot and gives an
                                            // empty string for a name with no dot, hence the
                                            // ".DGN" comparison.
                                            string fileExtention = Path.GetExtension(curDocName);


                                            // Upper-casing makes "road.dgn" and "ROAD.DGN" both
                                            // count.
                                            if (fileExtention.ToUpper() == ".DGN")
                                            {
                                                int curappID = PWWrappers.aaApi_GetDocumentNumericProperty((int)DocumentNumericProperties.APPID, curDocPtID);
                                                // Only a return of 1 counts as selected; the name is
                                                // then read from entry 0 of that application
                                                // selection.
                                                if ( PWWrappers.aaApi_SelectApplication(curappID) == 1)
                                                {
                                                    string curappName = PWWrappers.aaApi_GetApplicationStringProperty((int)ApplicationStringProperties.NAME, 0);
                                                    // Checked first, so each application ID is stored
                                                    // once however many DGN files use it.
                                                    if (PWDGNApps.ContainsKey(curappID))
                                                    {

                                                    }
                                                    else
                                                    {
                                                        PWDGNApps.Add(curappID, curappName);
                                                    }

                                                }
                                                else
                                                {
                                                }
                                            }

                                            char delimiter = '\\';
                                            StringBuilder curPWFolderPath = new StringBuilder(1024);
                                            // If the path can't be read, the document is left out
                                            // of subItems even though its application may already
                                            // be recorded above.
                                            if (PWWrappers.aaApi_GetProjectNamePath2(curFolderIDsToProcess[0], false, delimiter, curPWFolderPath, 1024))
                                            {
                                                string PWFolderPath = curPWFolderPath.ToString();
                                                string PWFilePath = PWFolderPath + "\\" + curDocName;
                                                // Replace drops every occurrence of
                                                // selectedPIDFolder, leaving a path relative to the
                                                // selected project. For example, if
                                                // selectedPIDFolder were "Top\\Proj\\", "a.dgn" in
                                                // "Top\\Proj\\IMPORT TEST" would give "IMPORT
                                                // TEST\\a.dgn".
                                                PWFilePath = PWFilePath.Replace(selectedPIDFolder, "");
                                                // Keyed by the upper-cased relative path so that
                                                // path lookups ignore case, while RelPath keeps the
                                                // original case.
                                                PWRootSubFolders[x.selimporttoFolderOption.folderName.ToUpper()].subItems.Add(PWFilePath.ToUpper(), new FileItem()
                                                {
                                                    PWFolderID = curFolderIDsToProcess[0],
                                                    PWDocID = curDocNumber,
                                                    RelPath = PWFilePath,
                                                    Name = curDocName,
                                                    fileExtention = fileExtention,
                                                    PWRootFolderName = x.selimporttoFolderOption.folderName.ToUpper()
                                                });
                                            }
                                        }
                                        else //Deleted
                                        {
                                        }
                                    }
                                }

                                //getting subFolders and adding to ToProcess
                                // should be last, becasue adding will change To Process count. 
                                int curSubFolderCount = PWWrappers.aaApi_SelectChildProjects(curFolderIDsToProcess[0]);
                                if (curSubFolderCount > 0)
                                {
                                    for (int curSubFolderPtID = 0; curSubFolderPtID <= (curSubFolderCount - 1); curSubFolderPtID++)
                                    {
                                        int curSubFolderPWID = PWWrappers.aaApi_GetProjectNumericProperty((int)ProjectNumericProperties.PROJECTID, curSubFolderPtID);
                                        System.String curSubFolderName = PWWrappers.aaApi_GetProjectStringProperty((int)ProjectStringProperties.PROJECTNAME, curSubFolderPtID);
                                        char delimiter = '\\';
                                        StringBuilder curPWFolderPath = new StringBuilder(1024);
                                        if (PWWrappers.aaApi_GetProjectNamePath2(curSubFolderPWID, false, delimiter, curPWFolderPath, 1024))
                                        {
                                            string PWFolderPath = curPWFolderPath.ToString();
                                            string PWRelPath = PWFolderPath.Replace(selectedPIDFolder, "");

                                            PWRootSubFolders[x.selimporttoFolderOption.folderName.ToUpper()].subFolders.Add(           //  The selected Root Folder option for this zip folder. 
                                                new FolderItem()
                                                {
                                                    PWFolderID = curSubFolderPWID,        //  This is the PW folder ID
                                                    RelPath = PWRelPath,         //  This is the Relative path from ProjectWise selected root project   ("IMPORT TEST\\level1\\testing")
                                                    Name = curSubFolderName,               //  This is the current folder name with no path.  ("testing")
                                                    PWRootFolderName = x.selimporttoFolderOption.folderName.ToUpper()
                                                });
                                        }
                                        // The ID is queued even when its path lookup failed, so
                                        // that folder's documents and children are still scanned.
                                        curFolderIDsToProcess.Add(curSubFolderPWID);        //  Add folder to the Process Folders if more folders are within. To ensure we get it's subfolders in routine.
                                    }
                                }
                                // The head is removed only after its children are appended, so the
                                // loop keeps going while any folder waits.
                                curFolderIDsToProcess.RemoveAt(0);
                            } while (curFolderIDsToProcess.Count > 0);
                        }
                    }
                }
                string message = "Generated List of existing Folders/Files within selected ProjectWise Project...";
                UpdateProgressBar(message, new Logger() { Type = LogTypes.Message, message = message, BrushColor = Brushes.White },false, null);
            }
            catch (Exception e)
            {
                string message = "Unforeseen error accured while generating list of existing Folders/Files within selected ProjectWise Project \n    " + e.Message.ToString();
                UpdateProgressBar(message, new Logger() { Type = LogTypes.Error, message = message, BrushColor = Brushes.Red },true, Brushes.Red);
            }
            return true;
        }
        /// <summary>
        /// Returns the progress count after all folders are handled. That is the given count plus
        /// one per subfolder of each checked zip root, and plus one per new base folder; a failed
        /// base folder instead adds all of its root's files and folders. errors ends true if any
        /// folder can't be found or created, or if an exception stops the run.
        /// </summary>
        public int importfolders( int curItemCount, out Boolean errors)
        {
            int result = curItemCount;                              //  Starting count of updated files and folders

            try
            {
                // Only ever set back to true after this, so one failure anywhere stays reported.
                errors = false;                                  // declaire no errors
                foreach (RootSubFolder x in ZipRootSubFolders)                  // Loop through zip root folder items
                {
                    if (x.ischecked)                                                // If checked for processing
                    {
                        // Of the three cases, only this one changes folder names: imported folders
                        // get the owner's short name and "_IMP" added, apart from four listed
                        // names.
                        if (x.selimporttoFolderOption.folderName.ToUpper() == "990-WORKSETSTANDARDS")    //  Rename all well knonw folders with Owner short name added.
                        {
                            // Its subFolders are the ProjectWise folders listed by
                            // getPWFolderFilesLists, which the existence check below depends on.
                            RootSubFolder selectedExistingRootItem = PWRootSubFolders[x.selimporttoFolderOption.folderName.ToUpper()];   //  This is the PW root folder that is selected. 

                            foreach (var folderItem in x.subFolders)
                            {
                                // Swaps the leading zip root name for the PW root name, for
                                // example "ZIPROOT\\Cells" becomes "990-WorksetStandards\\Cells".
                                string newPath = selectedExistingRootItem.folderName + folderItem.RelPath.Substring(x.folderName.Length);   //   Add combo directory to path.
                                // The test is on the folder's own name, upper-cased. These four
                                // keep their plain names, so they can match and reuse an existing
                                // ProjectWise folder of the same path below.
                                if ((folderItem.Name.ToUpper() == "GCS") || (folderItem.Name.ToUpper() == "PLOTDRV") || (folderItem.Name.ToUpper() == "SEED") || (folderItem.Name.ToUpper() == "TEMPLATE LIBRARY"))
                                {

                                }
                                else
                                {
                                    // For example, owner short name "XY" turns
                                    // "990-WorksetStandards\\Cells" into
                                    // "990-WorksetStandards\\Cells_XY_IMP".
                                    newPath = newPath + "_" + x.owner.OwnerShortName + "_IMP";   //  add Ownername to end unless folder name is "GCS", "PLOTDRV", "SEED" or "TEMPLATE LIBRARY"
                                }
                                // A nested folder goes under the path its parent was given above,
                                // suffix included; parents come before their children in the list.
                                FolderItem parentFolder = x.subFolders.FirstOrDefault(subFolder => subFolder.RelPath.ToUpper() == Path.GetDirectoryName(folderItem.RelPath).ToUpper());
                                // A folder directly under the zip root finds no parent; for
                                // example, GetDirectoryName("ZIPROOT\\Cells") is "ZIPROOT", which
                                // is no subfolder's RelPath. A nested "ZIPROOT\\Cells\\Old" whose
                                // parent got "990-WorksetStandards\\Cells_XY_IMP" becomes
                                // "990-WorksetStandards\\Cells_XY_IMP\\Old_XY_IMP".
                                if (parentFolder != null)
                                {
                                    newPath = parentFolder.PWRelPath + "\\" + Path.GetFileName(newPath);
                                }
                                // The match ignores case and only checks folders listed by
                                // getPWFolderFilesLists for this root.
                                FolderItem pwFolder = selectedExistingRootItem.subFolders.FirstOrDefault(pwItem => pwItem.RelPath.ToUpper() == newPath.ToUpper());
                                if (pwFolder != null)              //  Folder Already Exists in Project Wise, Use Current Folder ID
                                {
                                    // The zip folder takes the existing ID, and both it and the
                                    // listed ProjectWise folder are flagged as created and already
                                    // existing.
                                    folderItem.PWFolderID = pwFolder.PWFolderID;
                                    folderItem.isCreated = true;
                                    folderItem.alreadyExists = true;

                                    pwFolder.isCreated = true;
                                    pwFolder.alreadyExists = true;
                                    string message = "     Folder already exists in PW: " + newPath;
                                    UpdateProgressBar(message, new Logger() { Type = LogTypes.Message, BrushColor = Brushes.White, message = message }, false, null);
                                }
                                else                                                        //  We need to create this nested Folder
                                {
                                    // The parent is found in ProjectWise by its full path, so a
                                    // parent created earlier in this loop is found as well. For
                                    // example, "Top\\Proj\\" +
                                    // "990-WorksetStandards\\Cells_XY_IMP" gives the parent path
                                    // "Top\\Proj\\990-WorksetStandards".
                                    string pwPath = Path.GetDirectoryName(selectedPIDFolder + newPath);
                                    int parentPWFolderID = PWWrappers.aaApi_GetProjectIdByNamePath(pwPath);

                                    // An ID of zero or less means no folder was found at that
                                    // path.
                                    if (parentPWFolderID > 0)
                                    {
                                        // The name passed is the last part of newPath, so it
                                        // carries the owner suffix. A returned ID of zero or less
                                        // means creation failed, and createPWFolder's log entry is
                                        // reported either way.
                                        folderItem.PWFolderID = createPWFolder(Path.GetFileName(newPath), parentPWFolderID, newPath, out Logger message);
                                        if (folderItem.PWFolderID > 0)
                                        {
                                            folderItem.isCreated = true;
                                        }
                                        else
                                        {
                                            folderItem.isCreated = false;
                                            errors = true;
                                        }
                                        UpdateProgressBar(message.message, message, false, null);
                                    }
                                    else
                                    {
                                        folderItem.isCreated = false;
                                        errors = true;

                                        // ProjectWise's last error text is added so the log shows
                                        // why the lookup failed.
                                        string PWEventError = PWWrappers.aaApi_GetLastErrorMessage() + ", " + PWWrappers.aaApi_GetLastErrorDetail();
                                        string errorMessage = "     Failed to create folder in PW, unable to get parent folder ID: " + newPath + "\n        " + PWEventError;
                                        UpdateProgressBar(errorMessage, new Logger() { Type = LogTypes.Error, BrushColor = Brushes.Red, message = errorMessage }, false, null);
                                    }
                                }
                                // Each folder counts once for progress, whether it was reused,
                                // created or failed.
                                curItemCount++;
                                incrementProgress(curItemCount);
                                // Set even when creation failed, so nested folders still build
                                // their paths from it.
                                folderItem.PWRelPath = newPath;
                            }
                        }
                        else if (x.selimporttoFolderOption.folderName.ToUpper() == "NEW FOLDER")    // Create new base folder then create folder structure starting with this new root, Process all subfolders
                        {
                            // The new base folder is made directly under the selected project,
                            // using its ID rather than a path lookup.
                            x.PWFolderID = createPWFolder(x.selimporttoFolderOption.newfolderName, selectedPIDFolderPWID, selectedPIDFolder + x.selimporttoFolderOption.newfolderName, out Logger message );
                            // The base folder counts as one item whether or not it was created.
                            curItemCount++;
                            UpdateProgressBar(message.message, message, false,null);
                            if (x.PWFolderID > 0)
                            {
                                incrementProgress(curItemCount);
                                // A parent's RelPath is a strict prefix of its child's, so it is
                                // always shorter, and this sort puts each parent before its
                                // children. Paths of equal length can't be parent and child, so
                                // their order doesn't matter.
                                x.subFolders = new List<FolderItem>(x.subFolders.OrderBy(subFolder => subFolder.RelPath.Length));      //  make sure shortest paths are on top.  Should create top project first and then children. 
                                foreach (var folderItem in x.subFolders)
                                {
                                    // No existing-folder check here, since the base folder is new.
                                    // For example, zip root "ZIPROOT", RelPath "ZIPROOT\\a\\b" and
                                    // new name "Imported" give "Imported\\a\\b", whose parent path
                                    // is selectedPIDFolder + "Imported\\a".
                                    string newPath = x.selimporttoFolderOption.newfolderName + folderItem.RelPath.Substring(x.folderName.Length);
                                    
                                    string pwPath = Path.GetDirectoryName(selectedPIDFolder + newPath);
                                    int parentPWFolderID = PWWrappers.aaApi_GetProjectIdByNamePath(pwPath);

                                    if (parentPWFolderID > 0)
                                    {
                                        // Uses the folder's own name, unchanged, as the new
                                        // ProjectWise folder name.
                                        folderItem.PWFolderID = createPWFolder(folderItem.Name, parentPWFolderID, newPath, out Logger logMessage);
                                        if (folderItem.PWFolderID > 0)
                                        {
                                            folderItem.isCreated = true;
                                        }
                                        else
                                        {
                                            folderItem.isCreated = false;
                                            errors = true;
                                        }
                                        UpdateProgressBar(logMessage.message, logMessage, false, null);
                                    }
                                    else
                                    {
                                        folderItem.isCreated = false;
                                        errors = true;
                                        string PWEventError = PWWrappers.aaApi_GetLastErrorMessage() + ", " + PWWrappers.aaApi_GetLastErrorDetail();
                                        string errorMessage = "     Failed to create folder in PW, unable to get parent folder ID: " + newPath + "\n        " + PWEventError;
                                        UpdateProgressBar(errorMessage, new Logger() { Type = LogTypes.Error, BrushColor = Brushes.Red, message = errorMessage }, false, null);
                                    }
                                    curItemCount++;
                                    incrementProgress(curItemCount);
                                    folderItem.PWRelPath = newPath;
                                }
                            }
                            else
                            {
                                errors = true;                                                               // Couldn't create base folder, do the rest will fail.
                                curItemCount = curItemCount + x.subItems.Count() + x.subFolders.Count();     //  Update incrementer to account for folders and files in list. 
                                incrementProgress(curItemCount);
                            }
                        }
                        else                                                                                //  Add to existing Root item.  
                        {
                            // Any other target is an existing ProjectWise root, and folder names
                            // are kept as they are.
                            RootSubFolder selectedExistingRootItem = PWRootSubFolders[x.selimporttoFolderOption.folderName.ToUpper()];   //  This is the PW root folder that is selected. 

                            foreach (var folderItem in x.subFolders)
                            {
                                // For example, "ZIPROOT\\Drawings\\Sheets" imported into root
                                // "200-Design" gives "200-Design\\Drawings\\Sheets".
                                string newPath = selectedExistingRootItem.folderName + folderItem.RelPath.Substring(x.folderName.Length);   //   Add combo directory to path.
                                FolderItem pwFolder = selectedExistingRootItem.subFolders.FirstOrDefault(pwItem => pwItem.RelPath.ToUpper() == newPath.ToUpper());
                                if (pwFolder != null)              //  Folder Already Exists in Project Wise, Use Current Folder ID
                                {
                                    folderItem.PWFolderID = pwFolder.PWFolderID;
                                    folderItem.isCreated = true;
                                    folderItem.alreadyExists = true;

                                    pwFolder.isCreated = true;
                                    pwFolder.alreadyExists = true;
                                    string message = "     Folder already exists in PW: " + newPath;
                                    UpdateProgressBar(message, new Logger() { Type = LogTypes.Message, BrushColor = Brushes.White, message = message }, false, null);
                                }
                                else                                                        //  We need to create this nested Folder
                                {
                                    // The parent must already exist in ProjectWise or have been
                                    // created earlier in this loop. The list isn't sorted here, so
                                    // a child listed before its parent fails with the error below.
                                    string pwPath = Path.GetDirectoryName(selectedPIDFolder + newPath);
                                    int parentPWFolderID = PWWrappers.aaApi_GetProjectIdByNamePath(pwPath);

                                    if (parentPWFolderID > 0)
                                    {
                                        folderItem.PWFolderID = createPWFolder(folderItem.Name, parentPWFolderID, newPath, out Logger message);
                                        if (folderItem.PWFolderID > 0)
                                        {
                                            folderItem.isCreated = true;
                                        }
                                        else
                                        {
                                            folderItem.isCreated = false;
                                            errors = true;
                                        }
                                        UpdateProgressBar(message.message, message, false, null);
                                    }
                                    else
                                    {
                                        folderItem.isCreated = false;
                                        errors = true;

                                        string PWEventError = PWWrappers.aaApi_GetLastErrorMessage() + ", " + PWWrappers.aaApi_GetLastErrorDetail();
                                        string errorMessage = "     Failed to create folder in PW, unable to get parent folder ID: " + newPath + "\n        " + PWEventError;
                                        UpdateProgressBar(errorMessage, new Logger() { Type = LogTypes.Error, BrushColor = Brushes.Red, message = errorMessage }, false, null);
                                    }
                                }
                                curItemCount++;
                                incrementProgress(curItemCount);
                                folderItem.PWRelPath = newPath;
                            }
                        }
                    }
                }
                // result takes the running count only when every root was processed without an
                // exception.
                result = curItemCount;
            }
            catch (Exception e)
            {
                string message = "Unforseen error accured while creating PW folders \n    " + e.Message.ToString();
                // An out parameter must be assigned on every exit path, and here it also marks the
                // run as failed.
                errors = true;
                UpdateProgressBar(message, new Logger() { Type = LogTypes.Error, BrushColor = Brushes.Red, message = message }, false, null);

                // Progress made inside the try is ignored. The count is rebuilt from the starting
                // value as if every folder had been handled, so the counter ends where a full run
                // would.
                int totalFoldersFiles = 0;

                foreach (RootSubFolder x in ZipRootSubFolders)                  // Loop through zip root folder items
                {
                    if (x.ischecked)
                    {
                        if (x.selimporttoFolderOption.folderName.ToUpper() == "NEW FOLDER")
                        {
                            totalFoldersFiles++;
                        }
                        // Only folders are counted here, not files. For example, start 10 with a
                        // checked "NEW FOLDER" root of 3 subfolders and an existing-root target of
                        // 4 subfolders gives 10 + 1 + 3 + 4 = 18.
                        totalFoldersFiles += x.subFolders.Count();
                    }
                }
                result = result + totalFoldersFiles;
            }
            return result;
        }


    }
}
