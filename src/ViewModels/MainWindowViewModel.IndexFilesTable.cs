/*
 * Reads the "ProjectFiles" table on the "Files" worksheet of the open Excel workbook held in
 * GlobalVars and turns each data row into a FileItem keyed by its upper-cased relative path. At
 * the same time it groups those rows by top-level folder into RootSubFolder descriptors, which it
 * returns through the out parameter. Each folder name is parsed for a number, a type and an owner.
 * If no workbook is open, both dictionaries come back empty.
 */
using Microsoft.VisualBasic;
using BranoVex.Globals;
using BranoVex.Models;
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System.Runtime.InteropServices;
using System.Windows;


namespace BranoVex.ViewModels {
    public partial class MainWindowViewModel : INotifyPropertyChanged, INotifyDataErrorInfo {

		/// <summary>
		/// creates a dictionary index to store and quicjly replicate the original EXCEL postion of each file
		/// </summary>
		/// <param name="RootSubFoldersTemp">parent, top level, folder descriptors</param>
		public Dictionary<string, FileItem> readExistingIndexData(out Dictionary<string, RootSubFolder> RootSubFoldersTemp) {
            FileTypes dFiletype;
            Dictionary<string, FileItem> fitems = new Dictionary<string, FileItem>();
            // The out dictionary is assigned before the workbook check, so callers always receive
            // an empty dictionary rather than null.
            RootSubFoldersTemp = new Dictionary<string, RootSubFolder>();

            if (GlobalVars.xlWorkBook != null) {
                var wSheets = GlobalVars.xlWorkBook.Sheets["Files"];

                // Excel's ListObjects collection is 1-based, so the loop runs from 1 through Count
                // inclusive.
                for (int s = 1; s <= wSheets.ListObjects.Count; s++) {
                    var tbl = wSheets.ListObjects[s];
                    if (tbl.Name == "ProjectFiles") {
                        var files = wSheets.ListObjects[s];

                        // DataBodyRange is null when the table has no data rows, and then nothing
                        // is read.
                        if (!(files.DataBodyRange == null)) {
                            // For a multi-cell range, Value yields a 2-D array indexed from 1. Row
                            // i's columns 1 to 13 map onto the FileItem fields built below.
                            var dts = files.DataBodyRange.Value;

                            for (int i = 1; i <= dts.GetLength(0); i++) {
                                string strRootPath = dts[i, 1];
                                // The top-level folder is everything before the first backslash.
                                // A file at the project root has none and, as in the zip, belongs
                                // to no root folder, so its row is skipped.
                                if (!strRootPath.Contains("\\")) {
                                    continue;
                                }
                                // For example, "12-STR_ABC\plans\a.dwg" yields the folder
                                // "12-STR_ABC".
                                string relFolder = strRootPath.Substring(0, strRootPath.IndexOf("\\"));
                                // Folder keys are upper-cased, so "12-str_abc" and "12-STR_ABC"
                                // share one descriptor, which keeps the casing of the first row
                                // seen.
                                if (!RootSubFoldersTemp.ContainsKey(relFolder.ToUpper())) {
                                    RootSubFolder rsubfolder = new RootSubFolder();
                                    rsubfolder.folderName = relFolder;
                                    rsubfolder.folderPath = "";
                                    rsubfolder.ischecked = true;
                                    rsubfolder.isEnabled = true;
                                    rsubfolder.PWFolderID = -1;

                                    // Tracing "12-STR_ABC": FolderNum becomes 12, FolderType "STR"
                                    // and FolderOwnerName "ABC". For "12-STR" the owner is "". A
                                    // non-numeric prefix leaves FolderNum at 0, and only the first
                                    // part after the hyphen is used.
                                    if (relFolder.Contains('-')) {
                                        var strRootArr = relFolder.Split('-');
                                        int foldernum = 0;
                                        int.TryParse(strRootArr[0], out foldernum);
                                        rsubfolder.FolderNum = foldernum;
                                        if (strRootArr[1].Contains("_")) {
                                            var strRootArrDetail = strRootArr[1].Split('_');
                                            rsubfolder.FolderType = strRootArrDetail[0];
                                            rsubfolder.FolderOwnerName = strRootArrDetail[1];
                                        }
                                        else {
                                            rsubfolder.FolderType = strRootArr[1];
                                            rsubfolder.FolderOwnerName = "";
                                        }
                                    }
                                    else
                                    {
                                        // A name without a hyphen is kept, but it starts unchecked
                                        // and disabled, and its number and type are not set here.
                                        rsubfolder.ischecked = false;
                                        rsubfolder.isEnabled = false;
                                    }
                                    // The import flag is tested separately from the hyphen check,
                                    // so a folder can be both disabled and an import folder.
                                    if (rsubfolder.folderName.ToUpper().EndsWith("_IMP"))
                                    {
                                        rsubfolder.isImportFolder = true;
                                    }

                                    RootSubFoldersTemp.Add(relFolder.ToUpper(), rsubfolder);
                                }
                                // If column 6 is not a FileTypes name, TryParse leaves dFiletype
                                // at the enum's default value.
                                Enum.TryParse(dts[i, 6], out dFiletype);
                                FileItem fitem = new FileItem {
                                    RelPath = dts[i, 1],
                                    Category = dts[i, 2],
                                    Discipline = dts[i, 3],
                                    Name = dts[i, 4],
                                    fileExtention = dts[i, 5],
                                    fileType = dFiletype,
                                    Desc = dts[i, 7],
                                    xmlDesc = dts[i, 8],
                                    FileTitle = dts[i, 9],
                                    FileComments = dts[i, 10],
                                    SheetNum = dts[i, 11],
                                    SheetSubNum = dts[i, 12],
                                    SheetTitle = dts[i, 13],

                                };

                                // A repeated path, compared ignoring case, keeps its first row.
                                // The same FileItem object is shared by both dictionaries.
                                if (!fitems.ContainsKey(fitem.RelPath.ToUpper())) {
                                    fitems.Add(fitem.RelPath.ToUpper(), fitem);
                                }
                                if (!RootSubFoldersTemp[relFolder.ToUpper()].subItems.ContainsKey(fitem.RelPath.ToUpper())) {
                                    RootSubFoldersTemp[relFolder.ToUpper()].subItems.Add(fitem.RelPath.ToUpper(), fitem);

                                }
                            }
                            // The table reference is released only when it had data. The worksheet
                            // reference is released further down.
                            if (files != null) {
                                Marshal.ReleaseComObject(files);
                            }
                        }
                        // Only the first table named "ProjectFiles" is read, even when it has no
                        // data rows.
                        break;
                    }
                }
                if (wSheets != null) {
                    Marshal.ReleaseComObject(wSheets);
                }
            }
            return fitems;
        }


	}
}
