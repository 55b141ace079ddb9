/*
 * Checks that the workbook held in Globals.GlobalVars.xlWorkBook has the layout of an index: a
 * "Files" sheet with fifteen exact header cells and a "ProjectFiles" table, a "FolderOwners" sheet
 * with three header cells and a "ProjectFolders" table, and a "DGNInfo" sheet. One pass over the
 * worksheets sets flags, and each sheet's COM reference is released before the next sheet is
 * fetched. The method returns true only when every required piece is found and no header differs.
 * A missing workbook or any exception gives false.
 */
using System;
using System.ComponentModel;
using System.Windows;
using System.DirectoryServices;
using System.Windows.Controls;
using System.IO;
using System.Runtime.InteropServices;

namespace BranoVex.ViewModels
{
    public partial class MainWindowViewModel : INotifyPropertyChanged, INotifyDataErrorInfo
    {

        public bool validateExistingIndex()
        {
            // Any exception thrown by a late-bound COM call, such as a member that cannot be
            // resolved, ends in the catch and yields false instead of propagating.
            try
            {
                // With no open workbook there is nothing to check, so the result is false.
                if (Globals.GlobalVars.xlWorkBook != null)
                {
                    // Only this flag marks the Files sheet, and the final check does not read it.
                    // The Files sheet is still required, because foundProjectFilesTable can only
                    // be set inside the Files branch.
                    bool foundSheet = false;
                    bool headerMismatch = false;
                    bool foundProjectFilesTable = false;
                    bool foundProjectFoldersTable = false;
                    bool foundFolderOwnersSheet = false;
                    bool foundDGNInfoSheet = false;
                    // Excel COM collections are 1-based, so the loop starts at 1 and includes
                    // Count itself.
                    for (int i = 1; i <= Globals.GlobalVars.xlWorkBook.Worksheets.Count; i++)
                    {
                        // The sheet is late-bound through dynamic, so its member names are
                        // resolved only at runtime.
                        dynamic sheet = Globals.GlobalVars.xlWorkBook.Worksheets[i];
                        // Sheet names are compared exactly, so a sheet named "files" would not
                        // match.
                        if (sheet.Name == "Files")
                        {
                            foundSheet = true;
                            // A single differing header anywhere makes the whole index invalid.
                            if (sheet.Cells[1, 1].Value == "RelativePath") { }
                            else { headerMismatch = true; }
                            if (sheet.Cells[1, 2].Value == "Category") { }
                            else { headerMismatch = true; }
                            if (sheet.Cells[1, 3].Value == "Discipline") { }
                            else { headerMismatch = true; }
                            if (sheet.Cells[1, 4].Value == "Name") { }
                            else { headerMismatch = true; }
                            // The comparison is exact, so this header cell must carry this
                            // spelling letter for letter.
                            if (sheet.Cells[1, 5].Value == "Extention") { }
                            else { headerMismatch = true; }
                            if (sheet.Cells[1, 6].Value == "Type") { }
                            else { headerMismatch = true; }
                            if (sheet.Cells[1, 7].Value == "Desc") { }
                            else { headerMismatch = true; }
                            if (sheet.Cells[1, 8].Value == "XML Contents") { }
                            else { headerMismatch = true; }
                            if (sheet.Cells[1, 9].Value == "File Title") { }
                            else { headerMismatch = true; }
                            if (sheet.Cells[1, 10].Value == "File Comments") { }
                            else { headerMismatch = true; }
                            if (sheet.Cells[1, 11].Value == "Page Num") { }
                            else { headerMismatch = true; }
                            if (sheet.Cells[1, 12].Value == "SubPage Num") { }
                            else { headerMismatch = true; }
                            if (sheet.Cells[1, 13].Value == "Sheet Title") { }
                            else { headerMismatch = true; }
                            if (sheet.Cells[1, 14].Value == "# Missing Refs") { }
                            else { headerMismatch = true; }
                            if (sheet.Cells[1, 15].Value == "# Broken Refs") { }
                            else { headerMismatch = true; }
                            // Only the table name is checked. The loop stops at the first table
                            // named "ProjectFiles" and ignores its range and columns.
                            for (int j = 1; j <= sheet.ListObjects.Count; j++)
                            {
                                if (sheet.ListObjects[j].Name == "ProjectFiles")
                                {
                                    foundProjectFilesTable = true;
                                    break;
                                }
                            }
                        }
                        else if (sheet.Name == "FolderOwners")
                        {
                            foundFolderOwnersSheet = true;
                            // Only cells A1 to C1 are checked. Any further columns on this sheet
                            // are ignored.
                            if (sheet.Cells[1, 1].Value == "RootSubFolderName") { }
                            else { headerMismatch = true; }
                            if (sheet.Cells[1, 2].Value == "OwnerFullName") { }
                            else { headerMismatch = true; }
                            if (sheet.Cells[1, 3].Value == "OwnerShortName") { }
                            else { headerMismatch = true; }
                            for (int j = 1; j <= sheet.ListObjects.Count; j++)
                            {
                                if (sheet.ListObjects[j].Name == "ProjectFolders")
                                {
                                    foundProjectFoldersTable = true;
                                    break;
                                }
                            }
                        }
                        else if (sheet.Name == "DGNInfo")
                        {
                            // DGNInfo only has to exist. None of its cells or tables are
                            // inspected.
                            foundDGNInfoSheet = true;
                        }
                        // Disassociate Excel.
                        if (sheet != null)
                        {
                            // The release happens inside the loop, so every sheet fetched by index
                            // is released whether or not its name matched.
                            System.Runtime.InteropServices.Marshal.ReleaseComObject(sheet);
                        }
                    }

                    // foundSheet is reused here to mean "invalid": a required sheet or table is
                    // absent, or any header mismatched. For example, all four found flags set with
                    // headerMismatch still false gives false, so the method returns true.
                    foundSheet = !(foundProjectFilesTable && foundFolderOwnersSheet && foundProjectFoldersTable && foundDGNInfoSheet) || headerMismatch;
                    // foundSheet is true here when the index is invalid, so this branch returns
                    // false.
                    if (foundSheet)
                    {
                        return false;
                    }
                    else
                    {
                        // Reached only when all four found flags were set and no header differed.
                        return true;
                    }

                }
                else
                {
                    return false;
                }
            }
            catch (Exception)
            {
                // The exception is discarded, so a caller cannot tell a COM failure apart from a
                // workbook that failed validation.
                return false;
            }
        
        }
    }
}
