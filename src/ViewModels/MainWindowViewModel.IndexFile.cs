/*
 * Opens an Excel index workbook, checks its format, then reads its file items, folder owners, DGN
 * data and other data, attaching each root subfolder to its listed owner. openExcelFile fills
 * GlobalVars.xlWorkBook and the hidden flags that the rest of the method reads, and validation
 * must pass before any read runs. Any failure sets the red result text, logs an error and yields
 * null. Finally the workbook and Excel application are closed or just released, depending on
 * whether they were opened in the background.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.DirectoryServices;
using System.IO.Compression;
using System.Linq;
using System.Security.Principal;
using System.Windows;
using System.Windows.Media;
using BranoVex.Globals;
using BranoVex.Models;
using excelConnector;

namespace BranoVex.ViewModels
{
    public partial class MainWindowViewModel : INotifyPropertyChanged, INotifyDataErrorInfo
    {
        #region Methods

        /// <summary>
        /// Returns the file items read from the index, or null when no workbook opened, validation
        /// failed or a root subfolder has no owner entry.
        /// </summary>
        public Dictionary<string, FileItem> getIndexData(string LocalPath, bool visible,
            out Dictionary<string, FolderOwner> OwnersListedInIndex,
            out Dictionary<string, RootSubFolder> IndexRootSubFoldersTemp)
        {
            // Both out parameters are assigned here so they hold empty dictionaries even when the
            // method returns early below.
            var return_Data = new Dictionary<string, FileItem>();
            OwnersListedInIndex = new Dictionary<string, FolderOwner>();
            IndexRootSubFoldersTemp = new Dictionary<string, RootSubFolder>();

            //open 
            openExcelFile(LocalPath, visible);
            // Nothing is read or cleaned up when openExcelFile left no workbook.
            if (GlobalVars.xlWorkBook == null) return null;
            if (validateExistingIndex())
            {
                log.Add(new Logger()
                {
                    Type = LogTypes.Message,
                    message = "Index file within zip validated",
                    BrushColor = Brushes.White
                });
                Dictionary<string, RootSubFolder> IndexRootSubFolders;
                return_Data = readExistingIndexData(out IndexRootSubFolders);
                OwnersListedInIndex = readExistingIndexfolderOwners();
                // DGN data is kept on the view model rather than returned.
                dgnData = readExistingIndexDGNData();
                readExistingIndexMiscData();
                // Becomes true as soon as one root subfolder has no owner entry; the loop then
                // stops, so later folders are neither matched nor added to
                // IndexRootSubFoldersTemp.
                bool allOwnersListed = false;
                foreach (var rsf in IndexRootSubFolders)
                {
                    // Folder names are upper-cased before lookup, so "Design" is looked up as
                    // "DESIGN"; a match needs the owners dictionary to use upper-case keys.
                    if (OwnersListedInIndex.ContainsKey(rsf.Value.folderName.ToUpper()))
                    {
                        rsf.Value.owner = OwnersListedInIndex[rsf.Value.folderName.ToUpper()];
                    }
                    else
                    {
                        allOwnersListed = true;
                        break;
                    }
                    // Add throws if two folder names differ only in case, since both map to the
                    // same upper-case key.
                    IndexRootSubFoldersTemp.Add(rsf.Value.folderName.ToUpper(), rsf.Value);
                }
                if (!allOwnersListed)
                {
                    log.Add(new Logger()
                    {
                        Type = LogTypes.Message,
                        message = "Read in data from Index file within zip.",
                        BrushColor = Brushes.White
                    });
                }
                else
                {
                    resultText = "Index file within zip does not have all folder owners listed!, Process aborted!";
                    resultBrushColor = Brushes.Red;
                    log.Add(new Logger()
                    {
                        Type = LogTypes.Error,
                        message = "Index file within zip does not have all folder owners listed!, process aborted!",
                        BrushColor = Brushes.Red
                    });
                    // Entries already added to IndexRootSubFoldersTemp stay there even though the
                    // item data is discarded.
                    return_Data = null;
                }
            }
            else
            {
                resultText = "Index file within zip is not in correct format, Process aborted!";
                resultBrushColor = Brushes.Red;
                log.Add(new Logger()
                {
                    Type = LogTypes.Error,
                    message = "Index file within zip is not in correct format, process aborted!",
                    BrushColor = Brushes.Red
                });
                return_Data = null;
            }
            // Clean UP in ending
            if (GlobalVars.hiddenxlWorkBook)
            {
                // Close(false) closes without saving; the empty catch lets the COM release below
                // still run if closing fails.
                try
                {
                    GlobalVars.xlWorkBook.Close(false);
                }
                catch { }
                log.Add(new Logger()
                {
                    Type = LogTypes.Message,
                    message = "Closed index file within zip (was opened in the background)!",
                    BrushColor = Brushes.White
                });
                try
                {
                    if (GlobalVars.xlWorkBook != null) System.Runtime.InteropServices.Marshal.ReleaseComObject(GlobalVars.xlWorkBook);
                }
                catch { }
                GlobalVars.xlWorkBook = null;
            }
            // Only an Excel instance started in the background is quit; a user's own Excel keeps
            // running and just loses this process's COM reference.
            if (GlobalVars.hiddenxlApp)//Kill the application if it was created/opened by this macro
            {
                try
                {
                    GlobalVars.xlApp.Quit();
                }
                catch { }
                try
                {
                    if (GlobalVars.xlApp != null) System.Runtime.InteropServices.Marshal.ReleaseComObject(GlobalVars.xlApp);
                }
                catch { }
                // Clearing the global stops later calls from reusing a released COM object.
                GlobalVars.xlApp = null;
            }
            else
            {
                try
                {
                    if (GlobalVars.xlApp != null) System.Runtime.InteropServices.Marshal.ReleaseComObject(GlobalVars.xlApp);
                }
                catch { }
                GlobalVars.xlApp = null;
            }
            return return_Data;
        }
        #endregion
    }
}
