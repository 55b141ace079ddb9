/*
 * Moves files between local disk and PW folders through the PWWrappers calls, and reconciles the
 * outcome of importing a zip's folder trees into a workset. importPWItem uploads one file into a
 * folder by ID. It either creates a new document or replaces the file of an existing non-sender
 * document with the same name, and it reports through a Logger whose brush is red for errors and
 * white for messages. importzipfile uses it to place the selected zip in the 04-Reference Files
 * folder. getFailedFolders and getFailedFiles collect zip items whose isCreated is false, and as a
 * side effect they set alreadyExists on matching items in PWRootSubFolders, which
 * getremovedfolders and getremovedfiles then read to pick the PW items left unmarked. deletePWDoc
 * and deletePWFolder are static helpers that treat an item they cannot select as already deleted.
 */
using BranoVex.Models;
using excelConnector;
using ODOTPWWrappers;
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.IO;
using System.IO.Compression;
using System.Linq;
using System.Text;
using System.Windows;
using System.Windows.Media;

namespace BranoVex.ViewModels
{
    public partial class MainWindowViewModel : INotifyPropertyChanged, INotifyDataErrorInfo
    {
        /// <summary>
        /// Returns true on success. docid gets the new or replaced document's ID, or -1 when the
        /// folder path lookup fails or an exception is thrown, and alreadyExists tells whether an
        /// existing document was targeted. The first non-sender document whose file name equals
        /// passedFileName, ignoring case, decides the outcome inside the loop. With no such match,
        /// a new document is created from SourcePath under passedFileName, so sender documents with
        /// that name neither match nor block creation.
        /// </summary>
        public bool importPWItem(string SourcePath, string passedFileName, int PWFolderID, out int docid, out bool alreadyExists, out Logger resultLog, bool createVersion = false)// passedFileName needs to be there because source path could have been renamed
        {
            try
            {
                //get root folder path
                char pathdelimiter = '\\';
                StringBuilder sbPath = new StringBuilder(1024);
                string path = "";
                // Resolves the folder's full path with backslashes into a 1024-character buffer.
                // The path only feeds log messages, but a false result is treated as the folder
                // not existing and ends the import before any document query.
                bool bstatus = PWWrappers.aaApi_GetProjectNamePath2(PWFolderID, false, pathdelimiter, sbPath, 1024);

                if (bstatus)
                {
                    path = sbPath.ToString();
                    //check to see if a document already exists, also check to see if it isn't a sender
                    int retnrDocuments = PWWrappers.aaApi_SelectDocumentsByProjectId(PWFolderID);
                    bool alreadyExistsFlag = false; // becuase we still want to loop through to see if sender file already exists
                    if (retnrDocuments > 0)
                    {
                        for (int i = 0; i <= retnrDocuments - 1; i++)
                        {
                            string documentFileName = PWWrappers.aaApi_GetDocumentStringProperty((int)PWDocumentPropertyNames.DocumentFileName, i); //DocumentFileName				21
                            if (PWWrappers.aaApi_GetDocumentNumericProperty((int)PWDocumentPropertyNames.isSender, i) == 0)
                            {//we have a normal doc(not a sender doc)
                                // Both sides are upper-cased, so a passedFileName of "a.dgn"
                                // matches a document stored as "A.DGN".
                                if (documentFileName.ToUpper() == passedFileName.ToUpper())
                                {
                                    alreadyExistsFlag = true;
                                    int docId = PWWrappers.aaApi_GetDocumentNumericProperty((int)PWDocumentPropertyNames.DocumentID, i);
                                    // With createVersion, the current file is first kept as a new
                                    // version that takes the original properties, so the file
                                    // attached below becomes the latest content; if that call
                                    // fails, nothing is replaced and false is returned.
                                    if (createVersion)
                                    {
                                        //upload file with overwritting option
                                        string newVersionDescription = "Version Created via BranoVex, import" + importSuffix;
                                        int newversionDocid = 0;
                                        if (PWWrappers.aaApi_NewDocumentVersion(PWConstants.NewVersionCreationFlags.OriginalDocumentProperties | PWConstants.NewVersionCreationFlags.NewFile, PWFolderID, docId,
                                            null, newVersionDescription, ref newversionDocid))
                                        {//success
                                            // This log is always overwritten by a later step, so
                                            // the progress bar line is the only place the version
                                            // creation is reported.
                                            resultLog = new Logger { Type = LogTypes.Message, BrushColor = Brushes.White, message = "    Replaced file in PW: " + path + "\\" + passedFileName };
                                            UpdateProgressBar(null, new Logger { Type = LogTypes.Message, BrushColor = Brushes.White, message = "    Created new version for " + path + "\\" + passedFileName });
                                        }
                                        else
                                        {
                                            // docid and alreadyExists are still filled on this
                                            // failure so the caller can tell which document was
                                            // targeted.
                                            docid = docId;
                                            alreadyExists = true;
                                            // The API's last error message and detail are appended
                                            // so the log shows why the call failed.
                                            string errors = PWWrappers.aaApi_GetLastErrorMessage() + ", " + PWWrappers.aaApi_GetLastErrorDetail();
                                            resultLog = new Logger { Type = LogTypes.Error, BrushColor = Brushes.Red, message = "    Failed to import file to PW: " + path + "\\" + passedFileName + ", Failed to create new Version! \n        " + errors };
                                            return false;
                                        }
                                    }

                                    //copy file to filename given.
                                    //check to see if source path and passed file name check out
                                    if (Path.GetFileName(SourcePath).ToUpper() == passedFileName.ToUpper())
                                    {
                                        //no work to do File already exists in the correct path.
                                    }
                                    else
                                    {
                                        // The replace step must receive a file named
                                        // passedFileName, so a source with another name is renamed
                                        // in place first: C:\tmp\x_1.dgn becomes C:\tmp\a.dgn for
                                        // passedFileName a.dgn. Since the names were compared
                                        // upper-cased, a case-only difference skips the rename.
                                        try
                                        {
                                            System.IO.File.Move(SourcePath, Path.GetDirectoryName(SourcePath) + "\\" + passedFileName);
                                        }
                                        catch (Exception ex)
                                        {
                                            //File is likely being used, or a file of that name is already there: attaching either would replace the document with the wrong file
                                            docid = docId;
                                            // A failed rename returns before the document's file
                                            // is touched, though a version made above with
                                            // createVersion stays in place.
                                            alreadyExists = true;
                                            resultLog = new Logger { Type = LogTypes.Error, BrushColor = Brushes.Red, message = "    Failed to import file to PW: " + path + "\\" + passedFileName + ", unable to rename " + Path.GetFileName(SourcePath) + "! \n        " + ex.Message };
                                            return false;
                                        }
                                    }

                                    // SourcePath is rebuilt from the passed name, because the
                                    // document file has to carry passedFileName.
                                    SourcePath = Path.GetDirectoryName(SourcePath) + "\\" + passedFileName;
                                    //now that we have the file name passed correctly lets attach it to the file
                                    if (PWWrappers.aaApi_ChangeDocumentFile(PWFolderID, docId, SourcePath))
                                    {
                                        // Success reports the existing document ID, because the
                                        // file is swapped inside that document and no new document
                                        // is made.
                                        docid = docId;
                                        alreadyExists = true;
                                        resultLog = new Logger { Type = LogTypes.Message, BrushColor = Brushes.White, message = "    Replaced file in PW: " + path + "\\" + passedFileName };
                                        return true;
                                    }
                                    else
                                    {
                                        docid = docId;
                                        alreadyExists = true;
                                        string errors = PWWrappers.aaApi_GetLastErrorMessage() + ", " + PWWrappers.aaApi_GetLastErrorDetail();
                                        resultLog = new Logger { Type = LogTypes.Error, BrushColor = Brushes.Red, message = "    Failed to import file to PW: " + path + "\\" + passedFileName + ", Replace Document's file api call failed! \n        " + errors };
                                        return false;
                                    }
                                }
                            }
                        }
                    }
                    if (alreadyExistsFlag)
                    {
                        //We ran into a situation here it means that we are trying to upload a new file while a sender file has already been uploaded to that destination.
                        docid = -1;
                        alreadyExists = true;
                        resultLog = new Logger { Type = LogTypes.Error, BrushColor = Brushes.Red, message = "    Failed to upload file to PW: " + path + "\\" + passedFileName + " something went wrong" };
                        return false;
                    }
                    //file doesn't exists so lets add it
                    int returnId = -1;
                    int fileId = 0;//apparently has something to do with client id or something not sure so for now passing 0
                    StringBuilder appName = new StringBuilder();
                    string extension = Path.GetExtension(SourcePath);
                    appName.Append(extension);
                    // Looks up the application tied to the file's extension, e.g. ".zip" for
                    // C:\tmp\Bid.zip. On this path SourcePath is not renamed, so its extension,
                    // not that of passedFileName, decides the application ID.
                    int appId = PWWrappers.aaApi_GetFExtensionApplication(appName);
                    int fileBits32 = 0;
                    int docBits32 = 0;
                    string versionDescription = null;
                    // Fixed 2048-character buffer, passed together with its MaxCapacity as the
                    // size argument of the create call.
                    StringBuilder xmlWorksetSubscriptions = new StringBuilder(2048, 2048);
                    int status = 0;
                    // Creates the document from the file at SourcePath, with passedFileName for
                    // both name arguments and null descriptions; returnId receives the new
                    // document's ID.
                    bool bcreateDocStatus = PWWrappers.aaApi_CreateDocument(ref returnId, PWFolderID, fileId, 0, 0, appId, fileBits32, docBits32, SourcePath, passedFileName,
                                                                            passedFileName, versionDescription, versionDescription, false, 2, xmlWorksetSubscriptions, xmlWorksetSubscriptions.MaxCapacity, ref status);
                    if (bcreateDocStatus)
                    {
                        docid = returnId;
                        alreadyExists = false;
                        resultLog = new Logger { Type = LogTypes.Message, BrushColor = Brushes.White, message = "    Uploaded file in PW: " + path + "\\" + passedFileName };
                        return true;
                    }
                    else
                    {
                        // On failure, docid carries whatever returnId holds, which is the -1 set
                        // above unless the call changed it.
                        docid = returnId;
                        alreadyExists = false;
                        string errors = PWWrappers.aaApi_GetLastErrorMessage() + ", " + PWWrappers.aaApi_GetLastErrorDetail();
                        resultLog = new Logger { Type = LogTypes.Error, BrushColor = Brushes.Red, message = "    Failed to upload file to PW: " + path + "\\" + passedFileName + "\n        " + errors };
                        return false;
                    }
                }
                else
                {
                    //something went wrong couldn't find intended folder:
                    docid = -1;
                    alreadyExists = false;
                    string errors = PWWrappers.aaApi_GetLastErrorMessage() + ", " + PWWrappers.aaApi_GetLastErrorDetail();
                    resultLog = new Logger { Type = LogTypes.Error, BrushColor = Brushes.Red, message = "    Failed to upload file to PW: " + path + "\\" + passedFileName + ", couldn't find folder \n        " + errors };
                    return false;
                }

            }
            catch (Exception ex)
            {
                // Any exception from the wrapper calls lands here with docid -1. The message uses
                // the folder ID and the source file name because the path may not have been
                // resolved yet.
                docid = -1;
                alreadyExists = false;
                resultLog = new Logger { Type = LogTypes.Error, BrushColor = Brushes.Red, message = "    Failed to upload file to PW: , to Folder " + PWFolderID.ToString() + " File " + Path.GetFileName(SourcePath) + ", " + ex.Message.ToString() };
                return false;
            }
        }
        /// <summary>
        /// Lists, for each checked zip subfolder mapped to a PW root other than the standards root
        /// or "NEW FOLDER", the PW subfolders whose alreadyExists is still false. getFailedFolders
        /// is the method here that sets those flags for PW folders matched to zip folders, so the
        /// result reflects whether it ran over the same state first.
        /// </summary>
        public List<FolderItem> getremovedfolders()
        {
            List<FolderItem> folders = new List<FolderItem>();
            foreach (RootSubFolder zipSubFolder in ZipRootSubFolders)
            {
                if (zipSubFolder.ischecked)
                {
                    if (zipSubFolder.selimporttoFolderOption.folderName.ToUpper() == "990-WORKSETSTANDARDS")
                    {
                        RootSubFolder pwSubfolder = PWRootSubFolders[zipSubFolder.selimporttoFolderOption.folderName.ToUpper()];
                        //folders in the standards folder are never removed
                    }
                    else
                    {
                        // "NEW FOLDER" is skipped before the PWRootSubFolders lookup, which is
                        // keyed by the upper-cased target folder name.
                        if (zipSubFolder.selimporttoFolderOption.folderName.ToUpper() == "NEW FOLDER")
                        {
                            continue;
                        }
                        RootSubFolder pwSubfolder = PWRootSubFolders[zipSubFolder.selimporttoFolderOption.folderName.ToUpper()];
                        foreach (FolderItem folderitem in pwSubfolder.subFolders)
                        {
                            // Items flagged as already existing are left out, so only unmarked PW
                            // folders are returned.
                            if (folderitem.alreadyExists)
                            {
                                //was already there
                            }
                            else
                            {
                                folders.Add(folderitem);
                            }
                        }
                    }
                }
            }
            return folders;
        }
        /// <summary>
        /// Same walk as getremovedfolders, but over each PW root's subItems; it returns the files
        /// whose alreadyExists is still false after getFailedFiles has marked the matches.
        /// </summary>
        public List<FileItem> getremovedfiles()
        {
            List<FileItem> files = new List<FileItem>();
            foreach (RootSubFolder zipSubFolder in ZipRootSubFolders)
            {
                if (zipSubFolder.ischecked)
                {
                    if (zipSubFolder.selimporttoFolderOption.folderName.ToUpper() == "990-WORKSETSTANDARDS")
                    {
                        RootSubFolder pwSubfolder = PWRootSubFolders[zipSubFolder.selimporttoFolderOption.folderName.ToUpper()];
                        //files in the standards folder are never removed
                    }
                    else
                    {
                        if (zipSubFolder.selimporttoFolderOption.folderName.ToUpper() == "NEW FOLDER")
                        {
                            continue;
                        }
                        RootSubFolder pwSubfolder = PWRootSubFolders[zipSubFolder.selimporttoFolderOption.folderName.ToUpper()];
                        foreach (KeyValuePair<string, FileItem> fileitem in pwSubfolder.subItems)
                        {
                            if (fileitem.Value.alreadyExists)
                            {
                                //was already there
                            }
                            else
                            {
                                files.Add(fileitem.Value);
                            }
                        }
                    }
                }
            }
            return files;
        }
        /// <summary>
        /// Returns the zip subfolders of checked roots that were not created, and sets
        /// alreadyExists on the PW subfolders that correspond to zip subfolders so
        /// getremovedfolders leaves them out. For each checked root, the collecting pass runs
        /// before the marking pass.
        /// </summary>
        public List<FolderItem> getFailedFolders()
        {
            List<FolderItem> failedFolders = new List<FolderItem>();
            foreach (RootSubFolder zipSubFolder in ZipRootSubFolders)
            {
                if (zipSubFolder.ischecked)
                {
                    // Failed folders are taken from the zip tree, not the PW tree, using each zip
                    // item's isCreated flag.
                    foreach (FolderItem folderitem in zipSubFolder.subFolders)
                    {
                        //first figure out which are the failed ones
                        if (!folderitem.isCreated)
                        {
                            failedFolders.Add(folderitem);
                        }
                    }

                    //now mark the ones as already existing that do not get uploaded item will be marked already exist if its not failed
                    if (zipSubFolder.selimporttoFolderOption.folderName.ToUpper() == "990-WORKSETSTANDARDS")
                    {
                        RootSubFolder pwSubfolder = PWRootSubFolders[zipSubFolder.selimporttoFolderOption.folderName.ToUpper()];
                        //make sure to remove the _IMP because we are looking in the zip here
                        foreach (FolderItem folderitem in zipSubFolder.subFolders)
                        {
                            // Maps the zip folder's path onto the PW root by swapping its leading
                            // root name: zip root "Std" with RelPath "Std\CADD\Cells" under PW
                            // root "990-WorksetStandards" gives "990-WorksetStandards\CADD\Cells".
                            // Substring drops that many characters without checking, so RelPath
                            // has to start with the zip root name.
                            string newPath = pwSubfolder.folderName + folderitem.RelPath.Substring(zipSubFolder.folderName.Length);
                            if (folderitem.Name.ToUpper() == "GCS" || folderitem.Name.ToUpper() == "PLOTDRV" || folderitem.Name.ToUpper() == "SEED" ||
                                folderitem.Name.ToUpper() == "TEMPLATE LIBRARY")
                            {
                                //we really don't care about changing the name we just want to make sure every file is in the correct place.
                                //only purpose stright up removing everything is to avoid the GCS / PLOTDRV / and SEED changes that we are trying to avoid
                                //we want those seeds files to be replaced with the existing files in the worksets already out there not changed.
                            }
                            else
                            {
                                // Other standards folders are matched under an owner-tagged name,
                                // so with OwnerShortName "ABC" the path above becomes
                                // "990-WorksetStandards\CADD\Cells_ABC_IMP"; GCS, PLOTDRV, SEED
                                // and TEMPLATE LIBRARY keep their plain names.
                                newPath = newPath + "_" + zipSubFolder.owner.OwnerShortName + "_IMP";
                            }
                            // The match is on the full relative path, ignoring case; an unmatched
                            // zip folder leaves nothing marked.
                            FolderItem pwfolderitem = pwSubfolder.subFolders.FirstOrDefault(x => x.RelPath.ToUpper() == newPath.ToUpper());
                            if (pwfolderitem != null)
                            {
                                pwfolderitem.alreadyExists = true;
                            }
                            else
                            {
                                //hmm didn't get everything we wanted.
                            }
                        }
                        // Both branches set the flag, so after this pass every PW folder under the
                        // standards root is marked, whatever the first pass matched.
                        foreach (FolderItem pwfolderitem in pwSubfolder.subFolders)
                        {
                            if (pwfolderitem.Name.ToUpper().EndsWith("_IMP"))
                            {
                                pwfolderitem.alreadyExists = true;
                            }
                            else
                            {
                                //we don't want to remove standards folder just because if not _IMP we don't delete it
                                pwfolderitem.alreadyExists = true; //instead we want to mark it has existing for popup to say failed
                            }
                        }
                    }
                    else
                    {
                        if (zipSubFolder.selimporttoFolderOption.folderName.ToUpper() == "NEW FOLDER")
                        {
                            //we don't need to do anything here since were intentionally creating the folders insie of PW
                            //there currently isn't folders inside of PW anyway so no need to compare and check that
                            continue;
                        }
                        RootSubFolder pwSubfolder = PWRootSubFolders[zipSubFolder.selimporttoFolderOption.folderName.ToUpper()];
                        // Outside the standards root, the zip path maps onto the PW root with only
                        // the root name changed and no _IMP suffix.
                        foreach (FolderItem folderitem in zipSubFolder.subFolders)
                        {
                            string newPath = pwSubfolder.folderName + folderitem.RelPath.Substring(zipSubFolder.folderName.Length);
                            FolderItem pwfolderitem = pwSubfolder.subFolders.FirstOrDefault(x => x.RelPath.ToUpper() == newPath.ToUpper());
                            if (pwfolderitem != null)
                            {
                                pwfolderitem.alreadyExists = true;
                            }
                            else
                            {
                                //hmm didn't get everything we wanted.
                            }
                        }
                    }
                }
            }
            return failedFolders;
        }
        /// <summary>
        /// Collects the zip files of checked roots whose isCreated is false, then sets
        /// alreadyExists on the PW files of the same root that match, so getremovedfiles skips
        /// them. In the standards root the match is computed from the PW side through renaming
        /// rules for seed and GCS files; elsewhere each zip file's path is mapped onto the PW root.
        /// </summary>
        public List<FileItem> getFailedFiles()
        {
            List<FileItem> failedFiles = new List<FileItem>();
            foreach (RootSubFolder zipSubFolder in ZipRootSubFolders)
            {
                if (zipSubFolder.ischecked)
                {
                    foreach (KeyValuePair<string, FileItem> fileitem in zipSubFolder.subItems)
                    {
                        //first figure out which are the failed ones
                        if (!fileitem.Value.isCreated)
                        {
                            failedFiles.Add(fileitem.Value);
                        }
                    }
                    //now mark the ones as already existing that do not get uploaded item will be marked already exist if its not failed
                    if (zipSubFolder.selimporttoFolderOption.folderName.ToUpper() == "990-WORKSETSTANDARDS")
                    {
                        RootSubFolder pwSubfolder = PWRootSubFolders[zipSubFolder.selimporttoFolderOption.folderName.ToUpper()];
                        // Unlike the folder version, this pass walks the PW root's own items and
                        // rewrites their paths, not the zip's.
                        foreach (KeyValuePair<string, FileItem> fileitem in pwSubfolder.subItems)
                        {
                            // Replaces every occurrence of the zip root name plus backslash with
                            // the PW root name; if the PW path does not contain it, newPath is
                            // RelPath unchanged.
                            string newPath = fileitem.Value.RelPath.Replace(zipSubFolder.folderName + "\\", pwSubfolder.folderName + "\\");
                            //......600-Contracts\990-WorksetsStandards\CADDstandards\GCS\Custom.dty
                            string dirPath = Path.GetDirectoryName(this.selectedPIDFolder + newPath);//wen need to get rid of /CADDstanderds or wahtever the fodler would be named
                            // Only the last directory name matters below:
                            // "...\CADD\GCS\Old_Custom.dty" gives dirName "GCS".
                            string dirName = Path.GetFileName(dirPath);

                            string newFileName = "";
                            // Files directly in GCS, PLOTDRV, SEED, TEMPLATE LIBRARY or the
                            // standards root get a new file name for the lookup; files anywhere
                            // else keep their name.
                            if (dirName.ToUpper() == "GCS" || dirName.ToUpper() == "PLOTDRV" || dirName.ToUpper() == "SEED" || dirName.ToUpper() == "TEMPLATE LIBRARY" || dirName.ToUpper() == "990-WORKSETSTANDARDS")
                            {
                                //we don't want to copy the files just because there in SEED , GCS or PLOTDRV
                                //check to see if OverWriteSeedFiles is off, where if its false then we want to just get rid of the extra file
                                if (OverWriteSeedFiles)
                                {
                                    //lets replace our base contract file with all the files that we have in pw it will keep the token replacements we've done here
                                    if (dirName.ToUpper() == "GCS")
                                    {
                                        // A custom DTY is matched under the project's own name.
                                        // With selectedPIDFolder ending in "\12345\",
                                        // "Old_Custom.dty" maps to "12345_Custom.dty", and TrimEnd
                                        // removes the trailing backslash so GetFileName returns
                                        // the last folder.
                                        if (Path.GetFileName(fileitem.Value.RelPath).ToUpper().EndsWith("_CUSTOM.DTY"))
                                        {
                                            newFileName = Path.GetFileName(this.selectedPIDFolder.TrimEnd('\\')) + "_Custom.dty";
                                        }
                                        else
                                        {
                                            // Any other GCS file gets the owner tag before its
                                            // extension: "Units.dty" with owner "ABC" gives
                                            // "Units_ABC_IMP.dty".
                                            newFileName = Path.GetFileNameWithoutExtension(fileitem.Value.RelPath) + "_" + zipSubFolder.owner.OwnerShortName + "_IMP" + Path.GetExtension(fileitem.Value.RelPath);
                                        }
                                    }
                                    else if (dirName.ToUpper() == "SEED")
                                    {
                                        // The two shared seeds keep fixed names with set casing.
                                        // The design seeds take the project name like the custom
                                        // DTY, so "Old_DesignSeed3d.dgn" gives
                                        // "12345_DesignSeed3d.dgn", and other seeds get the owner
                                        // tag.
                                        if (Path.GetFileName(fileitem.Value.RelPath).ToUpper() == "SOLRIMEX_DRAWINGSEED2D.DGN")
                                        {
                                            newFileName = "SOLRIMEX_DrawingSeed2d.dgn";
                                        }
                                        else if (Path.GetFileName(fileitem.Value.RelPath).ToUpper() == "SOLRIMEX_SHEETSEED2D.DGN")
                                        {
                                            newFileName = "SOLRIMEX_SheetSeed2d.dgn";
                                        }
                                        else if (Path.GetFileName(fileitem.Value.RelPath).ToUpper().EndsWith("_DESIGNSEED2D.DGN"))
                                        {
                                            newFileName = Path.GetFileName(this.selectedPIDFolder.TrimEnd('\\')) + "_DesignSeed2d.dgn";
                                        }
                                        else if (Path.GetFileName(fileitem.Value.RelPath).ToUpper().EndsWith("_DESIGNSEED3D.DGN"))
                                        {
                                            newFileName = Path.GetFileName(this.selectedPIDFolder.TrimEnd('\\')) + "_DesignSeed3d.dgn";
                                        }
                                        else
                                        {
                                            newFileName = Path.GetFileNameWithoutExtension(fileitem.Value.RelPath) + "_" + zipSubFolder.owner.OwnerShortName + "_IMP" + Path.GetExtension(fileitem.Value.RelPath);
                                        }
                                    }
                                    else
                                    {
                                        newFileName = Path.GetFileNameWithoutExtension(fileitem.Value.RelPath) + "_" + zipSubFolder.owner.OwnerShortName + "_IMP" + Path.GetExtension(fileitem.Value.RelPath);
                                    }
                                }
                                else
                                {
                                    // With OverWriteSeedFiles off, every file in these folders is
                                    // matched under its owner-tagged name.
                                    newFileName = Path.GetFileNameWithoutExtension(fileitem.Value.RelPath) + "_" + zipSubFolder.owner.OwnerShortName + "_IMP" + Path.GetExtension(fileitem.Value.RelPath);
                                }
                            }
                            else
                            {
                                // Files outside the special folders keep their name, and the tag
                                // goes on their folder through dirPathFile below.
                                newFileName = Path.GetFileName(fileitem.Value.RelPath);
                                dirPath = dirPath + "_" + zipSubFolder.owner.OwnerShortName + "_IMP";
                            }
                            string dirPathFile = Path.GetDirectoryName(newPath);
                            // The owner tag is always added to the containing folder, so
                            // "990-WorksetStandards\CADD\GCS\Old_Custom.dty" is looked up as
                            // "990-WORKSETSTANDARDS\CADD\GCS_ABC_IMP\12345_CUSTOM.DTY" among the
                            // upper-cased keys of subItems.
                            dirPathFile = dirPathFile + "_" + zipSubFolder.owner.OwnerShortName + "_IMP\\" + newFileName;

                            if (pwSubfolder.subItems.ContainsKey(dirPathFile.ToUpper()))
                            {
                                pwSubfolder.subItems[dirPathFile.ToUpper()].alreadyExists = true;
                            }
                            else
                            {
                                //hmm didn't get everything we wanted.
                            }
                        }
                        // Both branches set the flag, whether the name or folder ends with _IMP
                        // (as in "GCS_ABC_IMP\x.dty" or "Units_ABC_IMP.dty") or not, so after this
                        // pass every file under the standards root is marked.
                        foreach (KeyValuePair<string, FileItem> fileitem in pwSubfolder.subItems)
                        {
                            string filename = Path.GetFileNameWithoutExtension(fileitem.Value.RelPath);
                            string dirPath = Path.GetDirectoryName(fileitem.Value.RelPath);
                            if (filename.ToUpper().EndsWith("_IMP") || dirPath.ToUpper().EndsWith("_IMP"))
                            {
                                fileitem.Value.alreadyExists = true;
                            }
                            else
                            {
                                //we don't want to remove standards folder just because if not _IMP we don't delete it
                                fileitem.Value.alreadyExists = true;//instead we want to mark it has existing for popup to say failed
                            }
                        }
                    }
                    else
                    {
                        //Mark as already existing what we have in zip already
                        if (zipSubFolder.selimporttoFolderOption.folderName.ToUpper() == "NEW FOLDER")
                        {
                            continue;
                        }
                        RootSubFolder pwSubfolder = PWRootSubFolders[zipSubFolder.selimporttoFolderOption.folderName.ToUpper()];
                        foreach (KeyValuePair<string, FileItem> fileitem in zipSubFolder.subItems)
                        {
                            // Maps the zip file path onto the PW root as in getFailedFolders;
                            // subItems keys are upper-cased relative paths, so the key is
                            // upper-cased before the lookup.
                            string newPath = pwSubfolder.folderName + fileitem.Value.RelPath.Substring(zipSubFolder.folderName.Length);
                            if (pwSubfolder.subItems.ContainsKey(newPath.ToUpper()))
                            {
                                pwSubfolder.subItems[newPath.ToUpper()].alreadyExists = true;
                            }
                            else
                            {
                                //hmm didn't get everything we wanted.
                            }
                        }
                    }
                }
            }
            return failedFiles;
        }

        /// <summary>
        /// Deletes one document and reports through resultLog. It returns true when the document is
        /// deleted or cannot be selected, and false on an API error or exception. Selecting first
        /// splits three cases: 0 means no matching document and counts as already deleted, -1 is an
        /// error, and any other value leads to the delete call.
        /// </summary>
        public static bool deletePWDoc(int PWFolderID, int PWDocID, string passedFileName, out Logger resultLog)
        {
            try
            {
                int retDocStatus = PWWrappers.aaApi_SelectDocument(PWFolderID, PWDocID);//have to make sure its already selected to modify versions
                if (retDocStatus == 0)
                {
                    resultLog = new Logger { Type = LogTypes.Message, BrushColor = Brushes.White, message = "    File already deleted with in folder ID " + PWFolderID.ToString() + " Named: " + passedFileName };
                    return true;
                }
                else if (retDocStatus == -1)
                {//-1 = error
                    string errors = PWWrappers.aaApi_GetLastErrorDetail() + ", " + PWWrappers.aaApi_GetLastErrorMessage();
                    resultLog = new Logger { Type = LogTypes.Error, BrushColor = Brushes.Red, message = "    Failed to delete file with in folder ID " + PWFolderID.ToString() + " Named: " + passedFileName + ", " + errors };
                    return false;
                }
                else
                {
                    bool retApiStatus = PWWrappers.aaApi_DeleteDocument(8u, PWFolderID, PWDocID);
                    if (retApiStatus)
                    {
                        resultLog = new Logger { Type = LogTypes.Message, BrushColor = Brushes.White, message = "    Deleted file with in folder ID " + PWFolderID.ToString() + " Named: " + passedFileName };
                        return true;
                    }
                    else
                    {
                        string errors = PWWrappers.aaApi_GetLastErrorDetail() + ", " + PWWrappers.aaApi_GetLastErrorMessage();
                        resultLog = new Logger { Type = LogTypes.Error, BrushColor = Brushes.Red, message = "    Failed to delete file with in folder ID " + PWFolderID.ToString() + " Named: " + passedFileName + ", " + errors };
                        return false;
                    }
                }
            }
            catch (Exception ex)
            {
                resultLog = new Logger { Type = LogTypes.Error, BrushColor = Brushes.Red, message = "    Failed to delete file with in folder ID " + PWFolderID.ToString() + " Named: " + passedFileName + ", Unforseen Error: " + ex.Message.ToString() };
                return false;
            }
        }
        /// <summary>
        /// Deletes a folder by ID. It returns true when the folder is deleted, or when selecting it
        /// gives anything other than 1, which is logged as a white message assuming the folder is
        /// gone. It returns false on a failed delete or an exception.
        /// </summary>
        public static bool deletePWFolder(int PWFolderID, out Logger resultLog)
        {
            try
            {
                //weird for delete folders it returns -1 for failure then returns 0 when succeeds , worst case work around select folder to see sucess 0
                int retSlctFldrApiStatus = PWWrappers.aaApi_SelectProject(PWFolderID);
                // Only 1 counts as found; 0, -1 or any other value falls to the not-found branch.
                if (retSlctFldrApiStatus == 1)
                {
                    //1 = success
                    //get root folder path
                    char pathdelimiter = '\\';
                    StringBuilder sbPath = new StringBuilder(1024);
                    string PWFolderPath = "";
                    bool bstatus1 = PWWrappers.aaApi_GetProjectNamePath2(PWFolderID, false, pathdelimiter, sbPath, 1024);

                    if (bstatus1)
                    {
                        PWFolderPath = sbPath.ToString();
                    }
                    else
                    {
                        // The path is fetched only for the log text, so a failed lookup falls back
                        // to the ID string rather than stopping the delete.
                        PWFolderPath = PWFolderID.ToString(); //something went wrong so just make path equal ID
                    }
                    int retErrFldr = 0;
                    // Zero and null pointers are passed for the remaining arguments; retErrFldr is
                    // filled by the call but not read afterward.
                    bool retApiStatus = PWWrappers.aaApi_DeleteProject(PWFolderID, 0, IntPtr.Zero, IntPtr.Zero, ref retErrFldr);
                    if (retApiStatus)
                    {
                        resultLog = new Logger { Type = LogTypes.Message, BrushColor = Brushes.White, message = "    Deleted Folder " + PWFolderPath };
                        return true;
                    }
                    else
                    {
                        string errors = PWWrappers.aaApi_GetLastErrorDetail() + ", " + PWWrappers.aaApi_GetLastErrorMessage();
                        resultLog = new Logger { Type = LogTypes.Error, BrushColor = Brushes.Red, message = "    Failed to delete Folder " + PWFolderPath + ", " + errors };
                        return false;
                    }
                }
                else
                {
                    //0 is failure meaning we can't find it also should never get -1 so treat it as a 0/false cant find it anyway
                    resultLog = new Logger { Type = LogTypes.Message, BrushColor = Brushes.White, message = "    Failed to find folder with ID " + PWFolderID.ToString() + ", Assuming folder is already deleted" };
                    return true;
                }
            }
            catch (Exception ex)
            {
                resultLog = new Logger { Type = LogTypes.Error, BrushColor = Brushes.Red, message = "    Failed to delete folder with ID " + PWFolderID.ToString() + ", Unforseen Error: " + ex.Message.ToString() };
                return false;
            }
        }

        /// <summary>
        /// Uploads selectedZipFile into the workset's 600-Contracts\04-Reference Files folder when
        /// addZiptoRefOnlyFolder is on. It returns true if the upload succeeds or the option is
        /// off. With OverwriteZipinRefOnlyFolder off, a name free among the folder's non-sender
        /// documents is chosen first; with it on, the plain name is used, so importPWItem replaces
        /// an existing document of that name.
        /// </summary>
        public bool importzipfile()
        {
            if (addZiptoRefOnlyFolder)
            {
                UpdateProgressBar(null, new Logger { BrushColor = Brushes.White, message = "Option to import zip file into worksets 04-Reference Files folder checked on!", Type = LogTypes.Message });
                // selectedPIDFolder is joined without a separator, so it has to end with a
                // backslash for this path to resolve; a result of 0 or less means the folder was
                // not found.
                int retProjId = PWWrappers.aaApi_GetProjectIdByNamePath(this.selectedPIDFolder + "600-Contracts\\04-Reference Files");

                if (retProjId > 0)//0 is not succeess in this command
                {
                    string extraName = "";
                    if (!OverwriteZipinRefOnlyFolder)
                    {
                        UpdateProgressBar(null, new Logger { BrushColor = Brushes.White, message = "Option to overwrite zip if already exists is checked off!", Type = LogTypes.Message });
                        // Only the file and master file names of non-sender documents count as
                        // conflicts.
                        int retnrDocuments = PWWrappers.aaApi_SelectDocumentsByProjectId(retProjId);
                        if (retnrDocuments > 0)
                        {
                            int index = 0;
                            int i = 0;
                            // Each conflict bumps the suffix and restarts the scan from row 0, so
                            // the final name is checked against every document. With Bid.zip and
                            // Bid_1.zip present, the candidates go "", "_1", "_2" and end at
                            // Bid_2.zip; the loop stops once a full pass finds no match.
                            while (i <= retnrDocuments - 1)
                            {
                                if (PWWrappers.aaApi_GetDocumentNumericProperty((int)PWDocumentPropertyNames.isSender, i) == 0)
                                {//we have a normal doc(not a sender doc)

                                    int docId = PWWrappers.aaApi_GetDocumentNumericProperty((int)PWDocumentPropertyNames.DocumentID, i);
                                    string docfileName = PWWrappers.aaApi_GetDocumentStringProperty((int)PWDocumentPropertyNames.DocumentFileName, i); //DocumentFileName				21
                                    string MasterfileName = PWWrappers.aaApi_GetDocumentStringProperty((int)PWDocumentPropertyNames.MasterFileName, i); //MasterFileName				20
                                    // Both names are compared upper-cased against the candidate
                                    // zip name, including the current suffix.
                                    if (docfileName.ToUpper() == Path.GetFileNameWithoutExtension(this.selectedZipFile).ToUpper() + extraName.ToUpper() + Path.GetExtension(this.selectedZipFile).ToUpper() ||
                                       MasterfileName.ToUpper() == Path.GetFileNameWithoutExtension(this.selectedZipFile).ToUpper() + extraName.ToUpper() + Path.GetExtension(this.selectedZipFile).ToUpper())
                                    {
                                        index++;
                                        extraName = "_" + index.ToString();
                                        i = 0;
                                        continue;//we found a conflicting file name so update extra name and check again
                                    }
                                }
                                i++;
                            }
                        }
                        else
                        {
                            //doesn't matter there is no files in this folder.
                        }
                    }
                    else
                    {
                        UpdateProgressBar(null, new Logger { BrushColor = Brushes.White, message = "Option to overwrite zip if already exists is checked on!", Type = LogTypes.Message });
                    }
                    // The base name is upper-cased but the suffix and extension are not, so
                    // Bid.zip with suffix "_2" is uploaded as "BID_2.zip". A name chosen free of
                    // conflicts matches no non-sender file name, so importPWItem creates a new
                    // document; createVersion is false, so in overwrite mode a same-named document
                    // is replaced without keeping a version.
                    if (importPWItem(this.selectedZipFile, Path.GetFileNameWithoutExtension(this.selectedZipFile).ToUpper() + extraName + Path.GetExtension(this.selectedZipFile), retProjId, out _, out _, out Logger loggerResult, false))
                    {
                        UpdateProgressBar(loggerResult.message, loggerResult);
                        return true;
                    }
                    else
                    {
                        UpdateProgressBar(loggerResult.message, loggerResult);
                        return false;
                    }
                }
                else
                {
                    Logger loggerResult = new Logger { Type = LogTypes.Error, BrushColor = Brushes.Red, message = "    Failed to upload zip file to PW: " + this.selectedPIDFolder + "600-Contracts\\04-Reference Files" + "\n        Folder does not exist!" }; 
                    UpdateProgressBar(loggerResult.message, loggerResult);
                    return false;
                }
            }
            else
            {
                // Leaving the option off is not a failure, so the method reports success without
                // touching PW.
                UpdateProgressBar(null, new Logger { BrushColor = Brushes.White, message = "Option to import zip file into worksets 04-Reference Files folder checked off!", Type = LogTypes.Message });
                return true;
            }
        }
    }
}
