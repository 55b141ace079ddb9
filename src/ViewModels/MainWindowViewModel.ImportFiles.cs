/*
 * Imports the files of each checked zip package folder into ProjectWise and records the outcome on
 * that package's FileItem entries. The selected target folder option decides the route.
 * "990-WORKSETSTANDARDS" may first delete stale design seeds, then renames files per folder. "NEW
 * FOLDER" maps files under a user-supplied folder name. Any other option maps them under an
 * existing PW root folder. The target folders must already exist, because a folder-id lookup that
 * returns zero or less is logged as an error. removeNulls fills empty defaults into an imported
 * files list, and createPWFolder makes one PW folder and returns its id or -1.
 */
using System;
using System.Linq;
using System.Collections.Generic;
using BranoVex.Models;
using System.Xml.Serialization;
using System.IO;
using System.IO.Compression;
using excelConnector;
using System.ComponentModel;
using Microsoft.Win32;
using System.Runtime.CompilerServices;
using System.Windows.Media;
using System.Windows;
using ODOTPWWrappers;

namespace BranoVex.ViewModels
{
    public partial class MainWindowViewModel : INotifyPropertyChanged, INotifyDataErrorInfo
    {
        /// <summary>
        /// Walks every checked package folder and imports its files, returning the running item
        /// count and setting errors if any file failed. curItemCount is a value copy that is bumped
        /// once per file, whether the import worked or not. The final value reaches the caller only
        /// through the return value. Example: called with 10 and two checked folders of 3 and 5
        /// files, it returns 18 even if some files failed.
        /// </summary>
        public int importfiles(int curItemCount, out bool errors)
        {
            // Holds the starting count, so the catch block below can add the full file total to it
            // if the loop is cut short.
            int curCount = curItemCount;
            try
            {
                // Set inside the try so that the out parameter is assigned on the normal path; the
                // catch block assigns it again on the exception path.
                errors = false;
                foreach (RootSubFolder RSubFolder in ZipRootSubFolders)
                {
                    // Determine which root folders are selected
                    if (RSubFolder.ischecked == true)
                    {
                        // The option's folder name is upper-cased before comparison, so
                        // "990-WorkSetStandards" in any case picks this branch.
                        if (RSubFolder.selimporttoFolderOption.folderName.ToUpper() == "990-WORKSETSTANDARDS")//gets added to WorkSet Standards
                        {
                            // The dictionary values are copied and ordered by RelPath length, so
                            // shorter paths are imported first. OrderBy is stable, so entries with
                            // equal lengths keep their dictionary order.
                            List<FileItem> fileItems = RSubFolder.subItems.Values.ToList();
                            fileItems = new List<FileItem>(fileItems.OrderBy(x => x.RelPath.Length));
                            // The PW-side tree entry for the work set standards folder. The
                            // indexer throws if the upper-cased name is not a key, which drops
                            // into the outer catch.
                            RootSubFolder RworksetstandardFolder = PWRootSubFolders[RSubFolder.selimporttoFolderOption.folderName.ToUpper()];
                            // Collects package files whose upper-cased path contains
                            // "990-WORKSETSTANDARDS\SEED\". Only their count is used, as the gate
                            // for the delete pass below.
                            List<FileItem> rtnSeedDocs = new List<FileItem>(fileItems.Where(z => z.RelPath.ToUpper().Contains("990-WORKSETSTANDARDS\\SEED\\")).Select(x => x).ToList());
                            // The existing design seeds in PW are deleted only when more than four
                            // seed files come in and OverWriteSeedFiles is true. Otherwise the
                            // import below runs against whatever is already there.
                            if (rtnSeedDocs.Count > 4)
                            {
                                if (OverWriteSeedFiles == true)
                                {
                                    // The Seed folder path is built from the package's own folder
                                    // name, not from the PW-side folder name used for the imports
                                    // below.
                                    int PWFolderID = ODOTPWWrappers.PWWrappers.aaApi_GetProjectIdByNamePath(this.selectedPIDFolder + RSubFolder.folderName + @"\Seed\");
                                    if (PWFolderID > 0)
                                    {
                                        bool restartSearch;
                                        // Re-runs the document selection after each successful
                                        // delete and restarts the scan from index 0. A failed
                                        // delete is only logged and the scan moves on, so a
                                        // document that cannot be deleted does not cause an
                                        // endless restart.
                                        do
                                        {
                                            restartSearch = false;
                                            int foundCount = ODOTPWWrappers.PWWrappers.aaApi_SelectDocumentsByProjectId(PWFolderID);
                                            if (foundCount > 0)
                                            {
                                                // Indexes 0 to foundCount-1 read name, id and
                                                // attached-file count from the selection just made
                                                // by aaApi_SelectDocumentsByProjectId.
                                                for (int i = 0; i <= foundCount - 1; i++)
                                                {
                                                    string doc_name = ODOTPWWrappers.PWWrappers.aaApi_GetDocumentStringProperty(ODOTPWWrappers.PWWrappers.PWStrProperties.pwDMSPROP_STR_DOC_NAME, i);
                                                    int doc_id = ODOTPWWrappers.PWWrappers.aaApi_GetDocumentNumericProperty(ODOTPWWrappers.PWWrappers.PWNumProperties.pwDMSPROP_NUM_DOC_ID, i);
                                                    // Only documents with no attached file are
                                                    // candidates for deletion.
                                                    if (ODOTPWWrappers.PWWrappers.aaApi_GetDocumentNumericProperty(ODOTPWWrappers.PWWrappers.PWNumProperties.pwDMSPROP_NUM_DOC_ATTACHED_FILE_COUNT, i) == 0)
                                                    {
                                                        // Matches against the current PID (OHDOTPIDVar), not
                                                        // the PID in the zip. Example: with PID "P2", only
                                                        // "P2_DesignSeed2d.dgn" and "P2_DesignSeed3d.dgn"
                                                        // are removed, in any letter case.
                                                        if (doc_name.ToUpper() == this.OHDOTPIDVar.ToUpper() + "_DESIGNSEED2D.DGN" ||
                                                                doc_name.ToUpper() == this.OHDOTPIDVar.ToUpper() + "_DESIGNSEED3D.DGN")
                                                        {
                                                            // deletePWDoc reports through its out Logger, and
                                                            // the log is passed to the progress bar whichever
                                                            // way the delete goes.
                                                            if (deletePWDoc(PWFolderID, doc_id, doc_name, out Logger logger2))
                                                            {
                                                                UpdateProgressBar(logger2.message, logger2);
                                                                restartSearch = true;
                                                                // Leaves the for loop because the selection it
                                                                // indexes is stale after a delete; restartSearch
                                                                // makes the do-while select again.
                                                                break;
                                                            }
                                                            else
                                                            {
                                                                UpdateProgressBar(logger2.message, logger2);
                                                            }
                                                        }
                                                    }
                                                }
                                            }
                                        } while (restartSearch);
                                    }
                                }
                            }
                            // loop through each file and import the file
                            foreach (FileItem item in fileItems)
                            {
                                //create new path with selected folder
                                string newRelPath = RworksetstandardFolder.folderName + item.RelPath.Substring(RSubFolder.folderName.Length);
                                // newRelPath swaps only the leading package folder name.
                                // fullPWFolderPath is the file's target PW folder.
                                string fullPWFolderPath = Path.GetDirectoryName(this.selectedPIDFolder + newRelPath);
                                // This area is for places that we have created but we want to import into the original folder. this falls into any items that are level 990-WORKSETSTANDARDS
                                string importDocFilename = Path.GetFileName(fullPWFolderPath);
                                // Target PW document name for this file, chosen below from the
                                // name of the file's immediate PW folder.
                                string docFileName = "";
                                // These folder names get special naming. importDocFilename is the
                                // last segment of the target folder path. Example:
                                // "...\990-WorkSetStandards\Seed\x.dgn" gives "Seed", and a file
                                // directly in the root gives "990-WorkSetStandards".
                                if (importDocFilename.ToUpper() == "GCS" || importDocFilename.ToUpper() == "PLOTDRV" || importDocFilename.ToUpper() == "SEED" || importDocFilename.ToUpper() == "TEMPLATE LIBRARY" ||
                                    importDocFilename.ToUpper() == "990-WORKSETSTANDARDS")//gets added to WorkSet Standards
                                {
                                    // When seed overwriting is off, every file in these folders
                                    // gets the owner suffix, so none replaces an existing PW
                                    // document of the same plain name.
                                    if (OverWriteSeedFiles == true)
                                    {
                                        if (importDocFilename.ToUpper() == "GCS")
                                        {
                                            // The custom .dty named after the zip's PID is renamed
                                            // to the current PID. Example: zip PID "P1" and
                                            // current PID "P2" turn "P1_Custom.dty" into
                                            // "P2_Custom.dty".
                                            if (Path.GetFileName(item.RelPath).ToUpper() == this.zipIndexOHDOTPIDVar.ToUpper() + "_CUSTOM.DTY")
                                            {
                                                docFileName = this.OHDOTPIDVar + "_Custom.dty";
                                            }
                                            else
                                            {
                                                // Other GCS files keep their stem and extension with
                                                // "_" + owner short name + "_IMP" inserted. Example:
                                                // owner "ABC" turns "Grid.dty" into
                                                // "Grid_ABC_IMP.dty".
                                                docFileName = Path.GetFileNameWithoutExtension(item.RelPath) + "_" + RSubFolder.owner.OwnerShortName + "_IMP" + Path.GetExtension(item.RelPath);
                                            }
                                        }
                                        else if (importDocFilename.ToUpper() == "SEED")
                                        {
                                            // These two shared seed names are matched in any case
                                            // and written with a fixed spelling, so they land on
                                            // the same PW name as the existing seeds.
                                            if (Path.GetFileName(item.RelPath).ToUpper() == "SOLRIMEX_DRAWINGSEED2D.DGN")
                                            {
                                                docFileName = "SOLRIMEX_DrawingSeed2d.dgn";
                                            }
                                            else if (Path.GetFileName(item.RelPath).ToUpper() == "SOLRIMEX_SHEETSEED2D.DGN")
                                            {
                                                docFileName = "SOLRIMEX_SheetSeed2d.dgn";
                                            }
                                            else if (Path.GetFileName(item.RelPath).ToUpper() == this.zipIndexOHDOTPIDVar.ToUpper() + "_DESIGNSEED2D.DGN")
                                            {
                                                // The design seeds are renamed from the zip's PID to
                                                // the current PID. These are the same names the
                                                // delete pass above removed, so the imported seeds
                                                // take their place.
                                                docFileName = this.OHDOTPIDVar + "_DesignSeed2d.dgn";
                                            }
                                            else if (Path.GetFileName(item.RelPath).ToUpper() == this.zipIndexOHDOTPIDVar.ToUpper() + "_DESIGNSEED3D.DGN")
                                            {
                                                docFileName = this.OHDOTPIDVar + "_DesignSeed3d.dgn";
                                            }
                                            else
                                            {
                                                // Any other file in Seed keeps its name as it is
                                                // when overwriting is on.
                                                docFileName = Path.GetFileName(item.RelPath);
                                            }
                                        }
                                        else
                                        {
                                            // PLOTDRV, TEMPLATE LIBRARY and files directly in the
                                            // 990-WORKSETSTANDARDS root get the owner suffix even
                                            // when overwriting is on; only GCS and SEED have
                                            // exact-name cases.
                                            docFileName = Path.GetFileNameWithoutExtension(item.RelPath) + "_" + RSubFolder.owner.OwnerShortName + "_IMP" + Path.GetExtension(item.RelPath);
                                        }
                                    }
                                    else
                                    {
                                        // Same suffix rule as above, applied to all five special
                                        // folders when overwriting is off.
                                        docFileName = Path.GetFileNameWithoutExtension(item.RelPath) + "_" + RSubFolder.owner.OwnerShortName + "_IMP" + Path.GetExtension(item.RelPath);
                                    }

                                }
                                else
                                {
                                    docFileName = Path.GetFileName(item.RelPath);
                                    // The file name is kept but the file goes into the folder that
                                    // importfolders made for its package folder, with the suffix,
                                    // e.g. "...\990-WorkSetStandards\Cells" becomes
                                    // "...\990-WorkSetStandards\Cells_ABC_IMP" and its subfolder
                                    // "Cells\Sub" becomes "Cells_ABC_IMP\Sub_ABC_IMP". This method
                                    // does not create that folder; if it is missing, the lookup below
                                    // fails and the file is logged as an error.
                                    FolderItem zipFolder = RSubFolder.subFolders.First(subFolder => subFolder.RelPath.ToUpper() == Path.GetDirectoryName(item.RelPath).ToUpper());
                                    // The folder path is replaced here, so only this branch takes
                                    // its folder from the package subfolder's PWRelPath rather
                                    // than from newRelPath.
                                    fullPWFolderPath = this.selectedPIDFolder + zipFolder.PWRelPath;
                                }
                                // A value of zero or less means the folder path could not be
                                // resolved. The file is then logged with the PW last-error text
                                // and not imported.
                                int parentProjectID = ODOTPWWrappers.PWWrappers.aaApi_GetProjectIdByNamePath(fullPWFolderPath);
                                if (parentProjectID > 0)
                                {
                                    // Source file path is TempFolder + "\Unzip\" + the
                                    // package-relative path. The extracted files must sit there
                                    // before this method runs. The final true argument is passed
                                    // through to importPWItem unchanged.
                                    if (importPWItem(this.TempFolder + @"\Unzip\" + item.RelPath, docFileName, parentProjectID, out int newDocID, out bool allreadyExists, out Logger InternalLogger, true))
                                    {
                                        item.isCreated = true;
                                        // The dictionary entry is keyed by the upper-cased
                                        // RelPath. It is updated along with the list element, and
                                        // the indexer throws into the outer catch if the key is
                                        // missing.
                                        RSubFolder.subItems[item.RelPath.ToUpper()].isCreated = true;
                                        item.PWDocID = newDocID;
                                        item.PWFolderID = parentProjectID;
                                        RSubFolder.subItems[item.RelPath.ToUpper()].PWDocID = newDocID;
                                        item.alreadyExists = allreadyExists;
                                        RSubFolder.subItems[item.RelPath.ToUpper()].alreadyExists = allreadyExists;
                                        // Builds the PW-relative path with the adjusted document
                                        // name. The work set standards tree can then be marked as
                                        // well, but only if it already holds an entry under that
                                        // upper-cased path.
                                        string FileRelPathinPW = Path.GetDirectoryName(newRelPath) + @"\" + docFileName;
                                        if (RworksetstandardFolder.subItems.ContainsKey(FileRelPathinPW.ToUpper()))
                                        {
                                            RworksetstandardFolder.subItems[FileRelPathinPW.ToUpper()].isCreated = true;
                                            RworksetstandardFolder.subItems[FileRelPathinPW.ToUpper()].alreadyExists = allreadyExists;
                                        }
                                    }
                                    else
                                    {
                                        item.isCreated = false;
                                        // Any single failed file sets errors, and the loop still
                                        // goes on to the next file.
                                        errors = true;
                                        RSubFolder.subItems[item.RelPath.ToUpper()].isCreated = false;
                                        item.alreadyExists = allreadyExists;
                                        RSubFolder.subItems[item.RelPath.ToUpper()].alreadyExists = allreadyExists;
                                        // On failure the PW-side entry is looked up by the same
                                        // adjusted name as on success.
                                        string FileRelPathinPW = Path.GetDirectoryName(newRelPath) + @"\" + docFileName;
                                        if (RworksetstandardFolder.subItems.ContainsKey(FileRelPathinPW.ToUpper()))
                                        {
                                            RworksetstandardFolder.subItems[FileRelPathinPW.ToUpper()].isCreated = false;
                                            RworksetstandardFolder.subItems[FileRelPathinPW.ToUpper()].alreadyExists = allreadyExists;
                                        }
                                    }
                                    // importPWItem's log is shown whichever way the import went.
                                    UpdateProgressBar(InternalLogger.message, InternalLogger);
                                }
                                else
                                {
                                    item.isCreated = false;
                                    errors = true;
                                    RSubFolder.subItems[item.RelPath.ToUpper()].isCreated = false;
                                    // The PW last error message and detail are joined with ", "
                                    // and appended on an indented second line of the logged
                                    // message.
                                    string ExceptMessage = ODOTPWWrappers.PWWrappers.aaApi_GetLastErrorMessage() + ", " + ODOTPWWrappers.PWWrappers.aaApi_GetLastErrorDetail();
                                    string message = "     Failed to import file, unable to get parent folder ID: " + newRelPath + "\n        " + ExceptMessage;
                                    UpdateProgressBar(message, logger: new Logger { Type = LogTypes.Error, BrushColor = Brushes.Red, message = message });
                                }
                                // Counted for every file, including failed ones, so the progress
                                // total always reaches the number of files in the package.
                                curItemCount += 1;
                                this.incrementProgress(curItemCount);
                                // Recorded even when the import failed. The result is the target
                                // folder with the selectedPIDFolder prefix removed, plus the
                                // chosen document name, e.g.
                                // "\990-WorkSetStandards\Cells_ABC_IMP\Sub_ABC_IMP\a.cel".
                                item.PWRelPath = fullPWFolderPath.Replace(this.selectedPIDFolder, "") + @"\" + docFileName;
                                RSubFolder.subItems[item.RelPath.ToUpper()].PWRelPath = fullPWFolderPath.Replace(this.selectedPIDFolder, "") + @"\" + docFileName; 
                            }
                        }
                        else if (RSubFolder.selimporttoFolderOption.folderName.ToUpper() == "NEW FOLDER")
                        {
                            // Files go under a folder named by the user. Only the leading package
                            // folder name is swapped, e.g. "PkgA\Sub\a.dgn" with new name
                            // "Imported" becomes "Imported\Sub\a.dgn".
                            List<FileItem> fileItems = RSubFolder.subItems.Values.ToList();
                            fileItems = new List<FileItem>(fileItems.OrderBy(x => x.RelPath.Length));
                            // loop through each file and import the file
                            foreach (FileItem item in fileItems)
                            {
                                //create new path with selected folder
                                string newRelPath = RSubFolder.selimporttoFolderOption.newfolderName + item.RelPath.Substring(RSubFolder.folderName.Length);
                                // The folder must already exist in PW under selectedPIDFolder;
                                // this method does not create it.
                                string fullPWFolderPath = Path.GetDirectoryName(this.selectedPIDFolder + newRelPath);
                                // A value of zero or less falls through to the error log below and
                                // the file is not imported.
                                int parentProjectID = ODOTPWWrappers.PWWrappers.aaApi_GetProjectIdByNamePath(fullPWFolderPath);
                                if (parentProjectID > 0)
                                {
                                    
                                    // File names are kept as they are in this branch; no owner
                                    // suffix or PID rename is applied.
                                    if (importPWItem(this.TempFolder + @"\Unzip\" + item.RelPath, Path.GetFileName(item.RelPath), parentProjectID, out int newDocID, out bool allreadyExists, out Logger InternalLogger, true))
                                    {
                                        item.isCreated = true;
                                        RSubFolder.subItems[item.RelPath.ToUpper()].isCreated = true;
                                        item.PWDocID = newDocID;
                                        item.PWFolderID = parentProjectID;
                                        // This branch records no alreadyExists flag and marks no
                                        // PW-side tree entry; only the package's own entry is
                                        // updated.
                                        RSubFolder.subItems[item.RelPath.ToUpper()].PWDocID = newDocID;
                                    }
                                    else
                                    {
                                        item.isCreated = false;
                                        errors = true;
                                        RSubFolder.subItems[item.RelPath.ToUpper()].isCreated = false;
                                    }
                                    // importPWItem's log is shown whichever way the import went.
                                    UpdateProgressBar(InternalLogger.message, InternalLogger);
                                }
                                else
                                {
                                    item.isCreated = false;
                                    errors = true;
                                    RSubFolder.subItems[item.RelPath.ToUpper()].isCreated = false;
                                    string ExceptMessage = ODOTPWWrappers.PWWrappers.aaApi_GetLastErrorMessage() + ", " + ODOTPWWrappers.PWWrappers.aaApi_GetLastErrorDetail();
                                    string message = "     Failed to import file, unable to get parent folder ID: " + newRelPath + "\n        " + ExceptMessage;
                                    UpdateProgressBar(message, logger: new Logger { Type = LogTypes.Error, BrushColor = Brushes.Red, message = message });
                                }
                                curItemCount += 1;
                                this.incrementProgress(curItemCount);
                                // Stored even on failure. Here it is the whole new relative path
                                // including the file name, and it has no leading separator, unlike
                                // the 990 branch.
                                item.PWRelPath = newRelPath;
                                RSubFolder.subItems[item.RelPath.ToUpper()].PWRelPath = newRelPath;
                            }
                        }
                        else
                        {
                            // Existing PW root folder chosen as the target, looked up by
                            // upper-cased name. A missing key throws into the outer catch and ends
                            // the whole run.
                            List<FileItem> fileItems = RSubFolder.subItems.Values.ToList();
                            fileItems = new List<FileItem>(fileItems.OrderBy(x => x.RelPath.Length));
                            // Entry in the PW-side folder tree for the chosen root. Its subItems
                            // are keyed by upper-cased relative path, and that key lets imported
                            // files be marked there.
                            RootSubFolder RworksetFolder = PWRootSubFolders[RSubFolder.selimporttoFolderOption.folderName.ToUpper()];
                            // loop through each file and import the file
                            foreach (FileItem item in fileItems)
                            {
                                //create new path with selected folder
                                string newRelPath = RworksetFolder.folderName + item.RelPath.Substring(RSubFolder.folderName.Length);
                                string fullPWFolderPath = Path.GetDirectoryName(this.selectedPIDFolder + newRelPath);
                                // Target folder resolved from the mapped path. Example:
                                // "PkgA\Sub\a.dgn" into root "200-Design" gives
                                // "...\200-Design\Sub". A value of zero or less means the path
                                // could not be resolved.
                                int parentProjectID = ODOTPWWrappers.PWWrappers.aaApi_GetProjectIdByNamePath(fullPWFolderPath);
                                if (parentProjectID > 0)
                                {
                                    
                                    // Names are kept as they are; a clash with an existing PW
                                    // document is reported back through allreadyExists.
                                    if (importPWItem(this.TempFolder + @"\Unzip\" + item.RelPath, Path.GetFileName(item.RelPath), parentProjectID, out int newDocID, out bool allreadyExists, out Logger InternalLogger, true))
                                    {
                                        item.isCreated = true;
                                        RSubFolder.subItems[item.RelPath.ToUpper()].isCreated = true;
                                        item.PWDocID = newDocID;
                                        item.PWFolderID = parentProjectID;
                                        RSubFolder.subItems[item.RelPath.ToUpper()].PWDocID = newDocID;
                                        item.alreadyExists = allreadyExists;
                                        RSubFolder.subItems[item.RelPath.ToUpper()].alreadyExists = allreadyExists;
                                        // The PW-side entry is keyed by the mapped path itself,
                                        // because names are not adjusted in this branch. It is
                                        // marked only if that tree already lists it.
                                        if (RworksetFolder.subItems.ContainsKey(newRelPath.ToUpper()))
                                        {
                                            RworksetFolder.subItems[newRelPath.ToUpper()].isCreated = true;
                                            RworksetFolder.subItems[newRelPath.ToUpper()].alreadyExists = allreadyExists;
                                        }
                                        
                                    }
                                    else
                                    {
                                        // A failed import still copies allreadyExists onto both
                                        // the package entry and any matching PW-side entry.
                                        item.isCreated = false;
                                        errors = true;
                                        RSubFolder.subItems[item.RelPath.ToUpper()].isCreated = false;
                                        item.alreadyExists = allreadyExists;
                                        RSubFolder.subItems[item.RelPath.ToUpper()].alreadyExists = allreadyExists;
                                        if (RworksetFolder.subItems.ContainsKey(newRelPath.ToUpper()))
                                        {
                                            RworksetFolder.subItems[newRelPath.ToUpper()].isCreated = false;
                                            RworksetFolder.subItems[newRelPath.ToUpper()].alreadyExists = allreadyExists;
                                        }
                                    }
                                    // importPWItem's log is shown whichever way the import went.
                                    UpdateProgressBar(InternalLogger.message, InternalLogger);
                                }
                                else
                                {
                                    // The folder id could not be resolved. The file is marked not
                                    // created and errors is set, and the loop still moves on to
                                    // the next file.
                                    item.isCreated = false;
                                    errors = true;
                                    RSubFolder.subItems[item.RelPath.ToUpper()].isCreated = false;
                                    string ExceptMessage = ODOTPWWrappers.PWWrappers.aaApi_GetLastErrorMessage() + ", " + ODOTPWWrappers.PWWrappers.aaApi_GetLastErrorDetail();
                                    string message = "     Failed to import file, unable to get parent folder ID: " + newRelPath + "\n        " + ExceptMessage;
                                    UpdateProgressBar(message, logger:new Logger { Type = LogTypes.Error, BrushColor = Brushes.Red, message = message });
                                }
                                // Counted for every file, including failed ones.
                                curItemCount += 1;
                                this.incrementProgress(curItemCount);
                                // Stored even when the import failed, as in the other two
                                // branches.
                                item.PWRelPath = newRelPath;
                                RSubFolder.subItems[item.RelPath.ToUpper()].PWRelPath = newRelPath;
                            }
                        }
                    }
                }
                // Reached only when every checked folder was processed without an exception.
                curCount = curItemCount;
            }
            catch (Exception ex)
            {
                // Any exception ends processing of all remaining files and folders, including a
                // failed First lookup or a missing dictionary key.
                errors = true;
                string message = "Unforseen error accured while importing files \n    " + ex.Message.ToString();
                UpdateProgressBar(message, logger: new Logger { Type = LogTypes.Error, BrushColor = Brushes.Red, message = message });
                // Adds up the files of every checked folder, including those already handled
                // before the exception, so the progress count jumps as if every file had been
                // processed.
                int numFiles = 0;
                foreach (RootSubFolder RSubFolder in ZipRootSubFolders)
                {
                    if (RSubFolder.ischecked == true)
                    {
                        numFiles += RSubFolder.subItems.Count();
                    }
                }
                // Starting count plus all checked files. Example: start 10 with checked folders of
                // 3 and 5 files gives 18, however far the loop got.
                curCount = curCount + numFiles;
            }
            return curCount;

        }
        /// <summary>
        /// Replaces nulls in a files list with empty defaults at every level: files, their models,
        /// each model's references and sheets. It mutates and returns the given instance, or
        /// returns a new empty FilesList if the argument is null. Existing non-null values are
        /// never changed.
        /// </summary>
        public FilesList removeNulls(FilesList filesToProcess)
        {
            if(filesToProcess == null)
            {
                // A null argument yields a new list with an empty Files collection rather than an
                // exception.
                filesToProcess = new FilesList();
            }
            if(filesToProcess.Files == null)
            {
                // An empty list is created so that the foreach below always has something to walk.
                filesToProcess.Files = new List<Models.File>();
            }
            foreach(Models.File f in filesToProcess.Files)
            {
                if(f.ExpLocalPath == null)
                {
                    // Every null string property of a file becomes "", so later code can call
                    // string methods on it without null checks.
                    f.ExpLocalPath = "";
                }
                if (f.ImpLocalPath == null)
                {
                    f.ImpLocalPath = "";
                }
                if (f.ImpPWDocID == null)
                {
                    f.ImpPWDocID = "";
                }
                if (f.ImpPWFolderID == null)
                {
                    f.ImpPWFolderID = "";
                }
                if (f.ImpPWPath == null)
                {
                    f.ImpPWPath = "";
                }
                if (f.Name == null)
                {
                    f.Name = "";
                }
                if (f.OrgLocalPath == null)
                {
                    f.OrgLocalPath = "";
                }
                if (f.OrgPath == null)
                {
                    f.OrgPath = "";
                }
                if (f.OrgPWDocID == null)
                {
                    f.OrgPWDocID = "";
                }
                if (f.OrgPWFolderID == null)
                {
                    f.OrgPWFolderID = "";
                }
                if (f.RelPath == null)
                {
                    f.RelPath = "";
                }
                // Nested containers are created empty before they are walked, so the inner loops
                // never see a null list.
                if(f.Models == null)
                {
                    f.Models = new ModelsList();
                }
                if (f.Models.Models == null)
                {
                    f.Models.Models = new List<Model>();
                }
                // Each model's ID, Name and Type get "" when null, before its references and
                // sheets are filled in.
                foreach (Model m in f.Models.Models)
                {
                    if (m.ID == null)
                    {
                        m.ID = "";
                    }
                    if (m.Name == null)
                    {
                        m.Name = "";
                    }
                    if (m.Type == null)
                    {
                        m.Type = "";
                    }
                    // The same two-step guard as for models: the wrapper object is created first,
                    // then its inner list.
                    if(m.References == null)
                    {
                        m.References = new ReferencesList();
                    }
                    if (m.References.References == null)
                    {
                        m.References.References = new List<Reference>();
                    }
                    // Every null string on a reference becomes "", with one exception: isFixable,
                    // which gets "false".
                    foreach (Reference r in m.References.References)
                    {
                        if (r.ExpParentRelPath == null)
                        {
                            r.ExpParentRelPath = "";
                        }
                        if (r.ExpPortableName == null)
                        {
                            r.ExpPortableName = "";
                        }
                        if(r.ExpRefRelPath == null)
                        {
                            r.ExpRefRelPath = "";
                        }
                        if (r.ImpParentRelPath == null)
                        {
                            r.ImpParentRelPath = "";
                        }
                        if (r.ImpPortableName == null)
                        {
                            r.ImpPortableName = "";
                        }
                        if (r.ImpRefRelPath == null)
                        {
                            r.ImpRefRelPath = "";
                        }
                        // The only property given a non-empty default; a null isFixable becomes
                        // "false".
                        if (r.isFixable == null)
                        {
                            r.isFixable = "false";
                        }
                        if (r.LogicalName == null)
                        {
                            r.LogicalName = "";
                        }
                        if (r.missingFile == null)
                        {
                            r.missingFile = "";
                        }
                        if (r.missingModel == null)
                        {
                            r.missingModel = "";
                        }
                        if (r.OrgParentRelPath == null)
                        {
                            r.OrgParentRelPath = "";
                        }
                        if (r.OrgPortableName == null)
                        {
                            r.OrgPortableName = "";
                        }
                        if (r.OrgRefRelPath == null)
                        {
                            r.OrgRefRelPath = "";
                        }
                        if (r.ParentModelID == null)
                        {
                            r.ParentModelID = "";
                        }
                        if (r.ParentModelName == null)
                        {
                            r.ParentModelName = "";
                        }
                        if (r.ParentModelType == null)
                        {
                            r.ParentModelType = "";
                        }
                        if (r.RefFileName == null)
                        {
                            r.RefFileName = "";
                        }
                        if (r.RefFullFileName == null)
                        {
                            r.RefFullFileName = "";
                        }
                        if (r.RefModelID == null)
                        {
                            r.RefModelID = "";
                        }
                        if (r.RefModelName == null)
                        {
                            r.RefModelName = "";
                        }
                        if (r.masterRefModelID == null)
                        {
                            r.masterRefModelID = "";
                        }
                        if (r.masterRefElementID == null)
                        {
                            r.masterRefElementID = "";
                        }
                        if (r.masterRefNestDepth == null)
                        {
                            r.masterRefNestDepth = "";
                        }
                        if (r.childRelPath == null)
                        {
                            r.childRelPath = "";
                        }
                        if (r.childFolderID == null)
                        {
                            r.childFolderID = "";
                        }
                        if (r.childDocID == null)
                        {
                            r.childDocID = "";
                        }
                        if (r.childFileName == null)
                        {
                            r.childFileName = "";
                        }
                        if (r.childModelID == null)
                        {
                            r.childModelID = "";
                        }
                        if (r.RefType == null)
                        {
                            r.RefType = "";
                        }
                        if(r.RefFlags == null)
                        {
                            r.RefFlags = "";
                        }
                    }
                    // Sheets are handled after the model's references, with the same
                    // wrapper-then-list order.
                    if(m.Sheets == null)
                    {
                        m.Sheets = new SheetsList();
                    }
                    if (m.Sheets.Sheets == null)
                    {
                        m.Sheets.Sheets = new List<Sheet>();
                    }
                    // Every null string on a sheet becomes "".
                    foreach (Sheet s in m.Sheets.Sheets)
                    {
                        if (s.CellName == null)
                        {
                            s.CellName = "";
                        }
                        if (s.ElementID == null)
                        {
                            s.ElementID = "";
                        }
                        if (s.ItemTypeInstanceID == null)
                        {
                            s.ItemTypeInstanceID = "";
                        }
                        if (s.ModelID == null)
                        {
                            s.ModelID = "";
                        }
                        if (s.ModelName == null)
                        {
                            s.ModelName = "";
                        }
                        if (s.SheetNumber == null)
                        {
                            s.SheetNumber = "";
                        }
                        if (s.SheetSubNumber == null)
                        {
                            s.SheetSubNumber = "";
                        }
                        if (s.SheetTitle1 == null)
                        {
                            s.SheetTitle1 = "";
                        }
                        if (s.SheetTitle2 == null)
                        {
                            s.SheetTitle2 = "";
                        }
                        if (s.SheetTitle3 == null)
                        {
                            s.SheetTitle3 = "";
                        }
                    }
                }
            }
            return filesToProcess;
        }
        /// <summary>
        /// Creates a PW folder named newFolderName under parentFolderID and returns its id, or -1
        /// on failure or exception. resultLog is always set: a white message on success or a red
        /// error. newFoldernamePath is used only in the success message, and the failure messages
        /// use newFolderName.
        /// </summary>
        public int createPWFolder(string newFolderName, int parentFolderID, string newFoldernamePath, out Logger resultLog)
        {
            int newFolderID;
            try
            {
                // The storage comes from the parent folder: its storages are selected and the
                // first one (index 0) is used.
                ODOTPWWrappers.PWWrappers.aaApi_SelectStoragesForProject(parentFolderID);
                int lStorageId = ODOTPWWrappers.PWWrappers.aaApi_GetStorageId(0);
                // Taken from index 0 of the current project selection buffer, so it depends on
                // what was last selected there.
                int lEnvironmentId = ODOTPWWrappers.PWWrappers.aaApi_GetProjectNumericProperty(ODOTPWWrappers.PWWrappers.PWNumProperties.pwPROJPROP_NUM_ENVIRONMENT_ID, 0); //Environment Id
                // The current user becomes the folder's manager.
                int lManagerId = ODOTPWWrappers.PWWrappers.aaApi_GetCurrentUserId();
                // lProjectId is passed in the struct, and after aaApi_CreateProject2 returns true
                // the new folder's id is read back from that same field.
                var newRootFolder = new ODOTPWWrappers.PWWrappers.AADMSPROJITEM
                {
                    lptstrName = newFolderName,
                    lStorageId = lStorageId,
                    lTypeId = 0,
                    lEnvironmentId = lEnvironmentId,
                    lManagerId = lManagerId,
                    lParentId = parentFolderID,
                    lProjectId = 1,
                    lptstrDesc = "",
                    lWorkflowId = 0,
                    ulFlags = 0x01ff,
                };
                // Passed by ref so the wrapper can write the created folder's data back into
                // newRootFolder.
                if (ODOTPWWrappers.PWWrappers.aaApi_CreateProject2(ref newRootFolder, 0))
                {
                    resultLog = new Logger { Type = LogTypes.Message, BrushColor = Brushes.White, message = "    Created folder in PW: " + newFoldernamePath };
                    newFolderID = newRootFolder.lProjectId;
                }
                else
                {
                    // The PW last error message and detail are appended on an indented second line
                    // of the log.
                    string ExceptMessage = ODOTPWWrappers.PWWrappers.aaApi_GetLastErrorMessage() + ", " + ODOTPWWrappers.PWWrappers.aaApi_GetLastErrorDetail();
                    resultLog = new Logger { Type = LogTypes.Error, BrushColor = Brushes.Red, message = "    Failed to create folder in PW: " + newFolderName + "\n        "+ ExceptMessage };
                    // -1 marks failure; callers can test for it instead of checking the log type.
                    newFolderID = -1;
                }
            }
            catch (Exception ex)
            {
                // Any exception from the wrapper calls is turned into an error log and a -1
                // return, so it never reaches the caller.
                resultLog = new Logger { Type = LogTypes.Error, BrushColor = Brushes.Red, message = "    Unforeseen error while creating folder in PW: " + newFolderName + "\n        " + ex.Message.ToString()};
                newFolderID = -1;
            }
            return newFolderID;
        }
    }
}
