/*
 * Verifies a selected zip file against its project index spreadsheet and fills the view model's
 * collections that describe it. populateZipFileRootSubFolders first empties every zip and index
 * collection, then opens the archive, records each file under its first path segment as a root
 * folder, tracks file names that occur more than once, and extracts any top-level spreadsheet
 * whose name contains PROJECTINDEX into a fresh temporary folder. The single extracted spreadsheet
 * is read through getIndexData, whose items, root folders and owners replace the index
 * collections. Root folders are then matched to owners and files compared both ways, with each
 * outcome written to log, resultText and resultBrushColor. ValidZipFile ends true only on success,
 * and most failures empty the collections again and return false.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.IO;
using System.IO.Compression;
using System.Linq;
using System.Windows.Media;
using BranoVex.Models;

namespace BranoVex.ViewModels
{
    /// <summary>
    /// MainWindowViewModel class, used as the default view model for the application.
    /// </summary>
    public partial class MainWindowViewModel : INotifyPropertyChanged , INotifyDataErrorInfo 
    {
        /// <summary>
        /// Returns true only when the zip holds a 990-WorkSetStandards root folder and exactly one
        /// readable index spreadsheet at its root; an empty selectedZipFile returns false at once
        /// without touching any state.
        /// </summary>
        public bool populateZipFileRootSubFolders()
        {
            if (selectedZipFile != "")
            {
                // Set false before any work so that a run which exits early leaves the zip marked
                // invalid.
                ValidZipFile = false;
                bool bFolderWorkSetStandardsExists = false;
                bool bIndexExists = false;
                //clear all zip collections
                List<string> tEntries = new List<string>();
                // Keys are gathered into tEntries before removal so the removing loop does not
                // change zipItems while it is being enumerated; the same two-loop pattern, with
                // tEntries cleared between uses, repeats for each keyed collection below.
                foreach (var item in zipItems)
                {
                    tEntries.Add(item.Key);
                }
                foreach (var t in tEntries)
                {
                    zipItems.Remove(t);
                }
                tEntries.Clear();

                foreach (var item in ZipRootSubFoldersByName)
                {
                    tEntries.Add(item.Key);
                    // Each old root folder's item, subfolder and import option lists are emptied
                    // before the folder itself is dropped from the dictionary.
                    item.Value.subItems.Clear();
                    item.Value.subFolders.Clear();

                    item.Value.importtoFolderOptions.Clear();
                }
                foreach (var t in tEntries)
                {
                    ZipRootSubFoldersByName.Remove(t);
                }
                // Removed first, so that verifying again does not run the handler twice for each
                // change to ZipRootSubFolders.
                ZipRootSubFolders.CollectionChanged -= OnCollectionChanged;
                ZipRootSubFolders.CollectionChanged += OnCollectionChanged;

                tEntries.Clear();

                //clears all Index collecitons
                foreach (var item in IndexItems)
                {
                    tEntries.Add(item.Key);
                }
                foreach (var t in tEntries)
                {
                    IndexItems.Remove(t);
                }

                tEntries.Clear();

                foreach (var item in IndexRootSubFolders)
                {
                    tEntries.Add(item.Key);
                }
                foreach (var t in tEntries)
                {
                    IndexRootSubFolders.Remove(t);
                }

                tEntries.Clear();

                foreach (var item in IndexRootSubFolderOwners)
                {
                    tEntries.Add(item.Key);
                }
                foreach (var t in tEntries)
                {
                    IndexRootSubFolderOwners.Remove(t);
                }

                // The missing-file lists and the duplicate-name map are plain collections and are
                // cleared directly.
                missingFilesinIndex.Clear();
                missingFilesinZip.Clear();
                _zipDuplicateNames.Clear();

                // The foreach below is wrapped in a using over this archive, and the branch that
                // skips that loop disposes it itself.
                ZipArchive zipArchive = ZipFile.OpenRead(selectedZipFile);
                // A new Guid makes the folder path unique per call, in the form temp path, guid,
                // then BranoVexTemp, so the index spreadsheet extracted here is the only kind of
                // file later found in it.
                TempFolder = Path.GetTempPath() + Guid.NewGuid().ToString() + "\\";

                TempFolder += "BranoVexTemp";
                // Any existing folder at that path is deleted with its contents; failures of the
                // delete and of the create are ignored, and the Exists check below decides whether
                // processing continues.
                if (Directory.Exists(TempFolder))
                {
                    try
                    {
                        Directory.Delete(TempFolder,true);
                    }
                    catch
                    {
                       
                    }
                }

                try
                {
                    Directory.CreateDirectory(TempFolder);
                }
                catch 
                {
                
                }

                if (Directory.Exists(TempFolder))
                {
                    // Maps each upper-cased file name to the first relative path seen for it, and
                    // is used only to detect names that repeat across folders.
                    Dictionary<string, string> nameRelPathDict = new Dictionary<string, string>();

                    //populate all files within zip; the archive is closed when the loop is left
                    using (zipArchive)
                    foreach (ZipArchiveEntry zipEntry in zipArchive.Entries)
                    {
                        //replace forwardslashes with backslashes
                        string correctedRelPath = zipEntry.FullName.Replace('/', '\\');
                        // A directory entry such as "Folder/" has an empty Name and is no file.
                        if (zipEntry.Name == "")
                        {
                            continue;
                        }
                        
                        //add filename and path to dict if it's not already in it
                        if (!nameRelPathDict.ContainsKey(zipEntry.Name.ToUpper()))
                        {
                            nameRelPathDict.Add(zipEntry.Name.ToUpper(), correctedRelPath);
                        }
                        else
                        {
                            //add other duplicated file names to duplicates dict
                            if (!_zipDuplicateNames.ContainsKey(zipEntry.Name.ToUpper()))
                            {
                                // On the first repeat of a name the list is created and seeded
                                // with the path stored earlier, so both paths are listed; e.g.
                                // "01-A\X.DWG" then "02-B\X.DWG" gives X.DWG a list of two
                                // entries.
                                _zipDuplicateNames.Add(zipEntry.Name.ToUpper(), new List<string>());
                                string tempStr;
                                //add original file path of duplicated file to list
                                if (nameRelPathDict.TryGetValue(zipEntry.Name.ToUpper(), out tempStr))
                                {
                                    _zipDuplicateNames[zipEntry.Name.ToUpper()].Add(tempStr);
                                }
                            }
                            // add the newly forund duplicate file path
                            _zipDuplicateNames[zipEntry.Name.ToUpper()].Add(correctedRelPath);

                        }

                        //checks if file is within a root folder
                        if (correctedRelPath.Count(f => f == '\\') > 0)
                        {
                            // Any entry containing a backslash is treated as lying inside a root
                            // folder; entries with none are top-level files and go to the index
                            // check in the else branch.
                            FileItem newItem = new FileItem();

                            //sets item RelPath, filename and file extn
                            newItem.RelPath = correctedRelPath;
                            // Name keeps its original case while the dictionary keys are
                            // upper-cased, so lookups in zipItems and subItems have to use
                            // RelPath.ToUpper().
                            newItem.Name = zipEntry.Name;
                            newItem.fileExtention = Path.GetExtension(zipEntry.Name);
                            //add item to ZipItems dict
                            zipItems.Add(newItem.RelPath.ToUpper(), newItem);

                            //split filepath on backslash to get rootfolder name
                            string[] rootSplit = correctedRelPath.Split('\\');
                            // add item to rootsub folder dic if it's not already in it
                            if (!ZipRootSubFoldersByName.ContainsKey(rootSplit[0].ToUpper()))
                            {
                                // A root folder record is built only the first time its first path
                                // segment is seen; later files in the same folder just join its
                                // subItems.
                                RootSubFolder nRootFolder = new RootSubFolder();
                                nRootFolder.folderName = rootSplit[0]; // sets rootfold name
                                nRootFolder.folderPath = ""; // sets root folder relative path
                                nRootFolder.ischecked = true; //checkes it (for copying)
                                nRootFolder.isEnabled = true; //enables it
                                nRootFolder.PWFolderID = -1;

                                //checks if folder is named correctly..(00-xxxxx...)
                                if (nRootFolder.folderName.Contains('-'))
                                {
                                    // Parses names of the form number-type or number-type_owner
                                    // using only the first two parts of each split:
                                    // "010-Civil_Owner" gives FolderNum 10, FolderType "Civil" and
                                    // FolderOwnerName "Owner", while "010-Civil" gives an empty
                                    // owner name. Text after a second '-' or '_' is dropped.
                                    string[] rootFolderNum = nRootFolder.folderName.Split('-');
                                    int folderNum = 0;
                                    if (int.TryParse(rootFolderNum[0], out folderNum))
                                    {
                                        nRootFolder.FolderNum = folderNum;
                                        if (rootFolderNum[1].Contains("_"))
                                        {
                                            string[] rootFolderOwner = rootFolderNum[1].Split('_');
                                            nRootFolder.FolderType = rootFolderOwner[0];
                                            nRootFolder.FolderOwnerName = rootFolderOwner[1];

                                        }
                                        else
                                        {
                                            nRootFolder.FolderType = rootFolderNum[1];
                                            nRootFolder.FolderOwnerName = "";
                                        }
                                    }
                                    else
                                    {
                                        // A non-numeric prefix such as "AB-Civil" leaves the
                                        // folder unchecked and disabled, as does a name with no
                                        // '-' at all.
                                        nRootFolder.ischecked = false;
                                        nRootFolder.isEnabled = false;
                                    }

                                }
                                else
                                {
                                    nRootFolder.ischecked = false;
                                    nRootFolder.isEnabled = false;
                                }


                                // 990-WorkSetStandards folder is disabled to allow users to verify the contents of the folder.
                                if (nRootFolder.folderName.ToUpper().Contains("990-WORKSETSTANDARDS"))
                                {
                                    // This flag is one of the two conditions for a verified zip.
                                    // The match is case-insensitive and may occur anywhere in the
                                    // name, so text around it still counts.
                                    bFolderWorkSetStandardsExists = true;
                                    nRootFolder.isEnabled = false;
                                }

                                // check if folder is an 'imp' folder
                                if (nRootFolder.folderName.ToUpper().EndsWith("_IMP"))
                                {
                                    // Only the _IMP suffix is tested, case-insensitively; it
                                    // leaves the checked and enabled state unchanged.
                                    nRootFolder.isImportFolder = true;
                                }
                                // add item to root folder dict
                                ZipRootSubFoldersByName.Add(rootSplit[0].ToUpper(), nRootFolder);
                            }

                            //add item to  rootsubfolder subitems
                            ZipRootSubFoldersByName[rootSplit[0].ToUpper()].subItems.Add(newItem.RelPath.ToUpper(), newItem);
                        }


                        // look for an index file within the root of the zip
                        else
                        {
                            // Both tests are substring checks on the upper-cased path, so .xls,
                            // .xlsx and .xlsm files with ProjectIndex anywhere in their name all
                            // qualify. Top-level files are never added to zipItems.
                            if (correctedRelPath.ToUpper().Contains(".XLS") && correctedRelPath.ToUpper().Contains("PROJECTINDEX"))
                            {
                                //extract data from index file
                                try

                                {
                                    // Extraction overwrites a same-named file in the temporary
                                    // folder; the count of files there decides below whether
                                    // exactly one index was found.
                                    zipEntry.ExtractToFile(TempFolder + "\\" +  zipEntry.Name, true);
                                }
                                catch (Exception)
                                {
                                    // On extraction failure the whole state is reset and the
                                    // method returns from inside the using block, which still
                                    // disposes the archive.
                                    resultText = "Unable to extract Index excel file from zip file for verificaiton, Process aborted!";
                                    resultBrushColor = Brushes.Red;
                                    log.Add(new Logger()
                                    {
                                        Type = LogTypes.Error,
                                        message = "Unable to extract Index excel file from zip file for verificaiton, Process aborted!",
                                        BrushColor = Brushes.Red
                                    });
                                    ValidZipFile = false;
                                    zipItems.Clear();
                                    ZipRootSubFoldersByName.Clear();

                                    IndexItems.Clear();
                                    IndexRootSubFolders.Clear();
                                    IndexRootSubFolderOwners.Clear();

                                    missingFilesinIndex.Clear();
                                    missingFilesinZip.Clear();
                                    _zipDuplicateNames.Clear();

                                    return false;
                                }
                            }

                        }


                    }

                    // Duplicates are only reported, never failing the check; totalCount sums the
                    // list lengths, so two names each found twice give duplicateCount 2 and
                    // totalCount 4.
                    int duplicateCount = _zipDuplicateNames.Count();
                    int totalCount = 0;
                    string duplicattextList = "";
                    if (duplicateCount > 0)
                    {
                        foreach (var name in _zipDuplicateNames)
                        {
                            duplicattextList += "\n  " + name.Key + " is duplicated " + name.Value.Count().ToString() + " times:";
                            foreach (var zipDuplicate in name.Value)
                            {
                                duplicattextList += "\n    " + zipDuplicate;
                            }
                            totalCount += name.Value.Count();
                        }
                        log.Add(new Logger()
                        {
                            Type = LogTypes.Warning,
                            message = "Warning! there are " + duplicateCount.ToString() + " file names duplicated within zip file totaling " + totalCount.ToString() + " files" + duplicattextList,
                            BrushColor = Brushes.Orange
                        });
                    }
                    else
                    {
                        log.Add(new Logger()
                        {
                            Type = LogTypes.Message,
                            message = "No duplicate file names found within zip!",
                            BrushColor = Brushes.White
                        });
                    }

                    // Only the top level of the temporary folder is listed, and it holds nothing
                    // but extracted index spreadsheets.
                    string[] allFilesInFolder = Directory.GetFiles(TempFolder,"*",SearchOption.TopDirectoryOnly);

                    // Exactly one file means exactly one index spreadsheet was extracted from the
                    // zip root.
                    if (allFilesInFolder.Count() == 1)
                    {
                        //read file for and populate index fields
                        Dictionary<string, FileItem> nData = getIndexData(allFilesInFolder[0],false, out Dictionary<string, FolderOwner> folderOwners, out Dictionary<string, RootSubFolder> rootSubFolders);

                        // A null result from getIndexData is treated as an unreadable index;
                        // otherwise its three dictionaries replace the index collections outright
                        // rather than being merged.
                        if (nData != null)
                        {
                            IndexItems = nData;
                            IndexRootSubFolders = rootSubFolders;
                            IndexRootSubFolderOwners = folderOwners;

                            bIndexExists = true;
                        }
                        else
                        {
                            bIndexExists = false;
                            ValidZipFile = false;
                            zipItems.Clear();
                            ZipRootSubFoldersByName.Clear();

                            IndexItems.Clear();
                            IndexRootSubFolders.Clear();
                            IndexRootSubFolderOwners.Clear();

                            missingFilesinIndex.Clear();
                            missingFilesinZip.Clear();
                            _zipDuplicateNames.Clear();

                            return false;
                        }
                    }
                    else if (allFilesInFolder.Count() > 0)
                    {
                        // Several extracted spreadsheets make the index ambiguous, so verification
                        // stops and all collections are reset.
                        resultText = "More then one Index excel file found within root of zip, Process aborted!";
                        resultBrushColor = Brushes.Red;
                        log.Add(new Logger()
                        {
                            Type = LogTypes.Error,
                            message = "More then one Index excel file found within root of zip, Process aborted!",
                            BrushColor = Brushes.Red
                        });
                        bIndexExists = false;
                        ValidZipFile = false;
                        zipItems.Clear();
                        ZipRootSubFoldersByName.Clear();

                        IndexItems.Clear();
                        IndexRootSubFolders.Clear();
                        IndexRootSubFolderOwners.Clear();

                        missingFilesinIndex.Clear();
                        missingFilesinZip.Clear();
                        _zipDuplicateNames.Clear();

                        return false;
                    }
                    else
                    {
                        // No top-level spreadsheet matched the ProjectIndex test, so there is
                        // nothing to verify against.
                        resultText = "Unable to find Index excel file within root of zip, Process aborted!";
                        resultBrushColor = Brushes.Red; 
                        log.Add(new Logger()
                        {
                            Type = LogTypes.Error,
                            message = "Unable to find Index excel file within root of zip, Process aborted!",
                            BrushColor = Brushes.Red
                        });
                        bIndexExists = false;
                        ValidZipFile = false;
                        zipItems.Clear();
                        ZipRootSubFoldersByName.Clear();

                        IndexItems.Clear();
                        IndexRootSubFolders.Clear();
                        IndexRootSubFolderOwners.Clear();

                        missingFilesinIndex.Clear();
                        missingFilesinZip.Clear();
                        _zipDuplicateNames.Clear();

                        return false;
                    }

                    // Each zip root folder takes its owner from the index by upper-cased folder
                    // name; folders with no owner entry are unchecked so they are not imported,
                    // but they stay enabled and verification continues.
                    bool bContainsInvalidZipFolder = false;
                    //compare RootFolder Owners with OwnerID within IndexRootFolders
                    foreach (var rtFolder in ZipRootSubFoldersByName)
                    {
                        if (IndexRootSubFolderOwners.ContainsKey(rtFolder.Value.folderName.ToUpper()))
                        {
                            rtFolder.Value.owner = IndexRootSubFolderOwners[rtFolder.Value.folderName.ToUpper()];
                        }
                        else
                        {
                            bContainsInvalidZipFolder = true;
                            rtFolder.Value.ischecked = false;
                        }
                    }

                    if (!bContainsInvalidZipFolder)
                    {

                    }
                    else
                    {
                        // This error does not fail verification on its own; resultText is
                        // overwritten by the final outcome below.
                        resultText = "Zip contains Root Folders not listed in Index's Root Folder Owners, These folders will not be imported!";
                        resultBrushColor = Brushes.Red;
                        log.Add(new Logger()
                        {
                            Type = LogTypes.Error,
                            message = "Zip contains Root Folders not listed in Index's Root Folder Owners, These folders will not be imported",
                            BrushColor = Brushes.Red
                        });
                    }

                    // Files are compared in both directions by upper-cased relative path, so the
                    // IndexItems lookup relies on its keys being upper-cased relative paths as
                    // well. Mismatches in either direction produce warnings only.
                    foreach (var file in zipItems)
                    {
                        if (!IndexItems.ContainsKey(file.Value.RelPath.ToUpper()))
                        {
                            missingFilesinIndex.Add(file.Value.RelPath);
                        }
                    }

                    if (missingFilesinIndex.Count > 0)
                    {
                        string missingtext = "Warning! The following files are in the zip but not listed in Index!";
                        foreach (var file in missingFilesinIndex)
                        {
                            missingtext += "\n  " + file;
                        }
                        log.Add(new Logger()
                        {
                            Type = LogTypes.Warning,
                            message = missingtext,
                            BrushColor = Brushes.Orange
                        });
                    }

                    // Since top-level zip files never enter zipItems, an index entry whose path
                    // has no backslash is reported as missing from the zip.
                    foreach (var file in IndexItems)
                    {
                        if (!zipItems.ContainsKey(file.Value.RelPath.ToUpper()))
                        {
                            missingFilesinZip.Add(file.Value.RelPath);
                        }
                    }

                    if (missingFilesinZip.Count > 0)
                    {
                        string missingtext = "Warning! The following files are listed in the Index but not found within the zip!";
                        foreach (var file in missingFilesinZip)
                        {
                            missingtext += "\n  " + file;
                        }
                        log.Add(new Logger()
                        {
                            Type = LogTypes.Warning,
                            message = missingtext,
                            BrushColor = Brushes.Orange
                        });
                    }


                    // Only these two flags decide the result; owner mismatches, duplicates and
                    // missing files above are warnings that still allow ValidZipFile to become
                    // true.
                    if (bFolderWorkSetStandardsExists && bIndexExists)
                    {
                        resultText = "Zip file verified!";
                        resultBrushColor = Brushes.Green;
                        log.Add(new Logger()
                        {
                            Type = LogTypes.Success,
                            message = "Zip file verified!",
                            BrushColor = Brushes.Green
                        });
                        ValidZipFile = true;
                        return true;
                    }
                    else
                    {
                        resultText = "Zip file verificaiton failed, See Log!";
                        resultBrushColor = Brushes.Red;
                        if (!bFolderWorkSetStandardsExists)
                        {
                            log.Add(new Logger()
                            {
                                Type = LogTypes.Error,
                                message = "Failed to find a 990-WorkSetStandards folder within selected zip file!",
                                BrushColor = Brushes.Red
                            });
                        }

                        if (!bIndexExists)
                        {
                            log.Add(new Logger()
                            {
                                Type = LogTypes.Error,
                                message = "Failed to find a valid ProjectIndex Excel file within selected zip!",
                                BrushColor = Brushes.Red
                            });
                        }

                        log.Add(new Logger()
                        {
                            Type = LogTypes.Error,
                            message = "Zip file verificaiton failed,see previous logs!",
                            BrushColor = Brushes.Red
                        });
                        // A failed verification clears every collection, including the folders and
                        // items built above, so nothing from this run remains available for
                        // import.
                        ValidZipFile = false;
                        zipItems.Clear();
                        ZipRootSubFoldersByName.Clear();

                        IndexItems.Clear();
                        IndexRootSubFolders.Clear();
                        IndexRootSubFolderOwners.Clear();

                        missingFilesinIndex.Clear();
                        missingFilesinZip.Clear();
                        _zipDuplicateNames.Clear();

                        return false;
                    }
                }
                else
                {
                    resultText = "Unable to create temporary location for zip file processing, Process aborted!";
                    resultBrushColor = Brushes.Red;
                    log.Add(new Logger()
                    {
                        Type = LogTypes.Error,
                        message = "Unable to create temporary location for zip file processing, Process aborted!",
                        BrushColor = Brushes.Red
                    });
                    ValidZipFile = false;
                    // This path never enters the using block, so the archive is disposed here
                    // before returning.
                    zipArchive.Dispose();
                    return false;

                }

            }
            // Reached only when selectedZipFile is empty; nothing is cleared or logged in that
            // case.
            return false;
        }
    }
}
