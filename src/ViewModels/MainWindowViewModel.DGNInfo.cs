/*
 * Gathers reference and sheet data for the DGN files in zipItems by running an external program,
 * then copies the results back onto zipItems. getDGNRefData writes the list of unzipped DGN files
 * to DGNInfo.xml in TempFolder and extracts the assembly's embedded resources into the same
 * folder. It then runs the selected installed program on that XML and waits for it to exit.
 * Afterwards it reads the status file DGNInfoCurFile.txt and the log DGNInfoLog.txt, and calls
 * readinDGNDataXML. transferDGNDatatoZipFileData works from dgnData and zipItems alone: it
 * resolves reference paths, rebuilds each item's models, references and sheets, sorts references
 * into broken or missing, and builds sheet number and title ranges.
 */
using Microsoft.Win32;
using BranoVex.ViewModels;
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;
using ODOTPWWrappers;
using System.Xml.Serialization;
using BranoVex.Models;
using System.Reflection;
using System.Security.Principal;
using System.Diagnostics;
using System.ComponentModel;
using static ODOTPWWrappers.Resources.PWSettings;

namespace BranoVex.ViewModels
{
    /// <summary> 
    /// The ViewModel for our MainWindow
    /// </summary>
    public partial class MainWindowViewModel : INotifyPropertyChanged, INotifyDataErrorInfo
    {
        /// <summary>
        /// Returns true when something failed and false on success. If the status file is absent
        /// after the run, no error is raised and the log and XML are still read.
        /// </summary>
        public bool getDGNRefData()
        {
            UpdateProgressBar("Running Background process on dgns to obtain original reference data (Get DGNInfo process)", new Logger { BrushColor = Brushes.White, message = "Running Background process on dgns to obtain original reference data", Type = LogTypes.Message }, false, Brushes.White);
            // Each DGN entry is recorded with its name, its relative path and the path it should
            // have under TempFolder\Unzip.
            FilesList dgnInitialData = new FilesList();
            foreach (KeyValuePair<string, FileItem> curItem in zipItems)
            {
                // The test ignores case and looks for the text anywhere in the path. So
                // "Plans/A.DGN" matches, and so does any path that merely contains ".dgn", such as
                // a ".dgnlib" file.
                if (curItem.Value.RelPath.ToUpper().Contains(".DGN"))
                {
                    Models.File curFile = new Models.File();
                    curFile.Name = curItem.Value.Name;
                    curFile.RelPath = curItem.Value.RelPath;
                    curFile.OrgLocalPath = TempFolder + "\\Unzip\\" + curItem.Value.RelPath;
                    dgnInitialData.Files.Add(curFile);
                }
                else
                {}
            }
            string embeddedFilesFolder = TempFolder + "\\";
            // The return value is ignored here. An empty list produces a zero-length file, and a
            // failed save leaves the exception text in the file.
            savexmlFile(dgnInitialData, embeddedFilesFolder + "DGNInfo.xml");
            string[] names = Assembly.GetExecutingAssembly().GetManifestResourceNames();
            foreach (string name in names)
            {
                if(name.ToUpper().Contains("EmbeddedFiles".ToUpper()))
                {
                    // Only this exact-case prefix is stripped, while the match above ignores case.
                    // Example: "BranoVex.EmbeddedFiles.SOLRIMEXGetDGNInfo.dll" is written as
                    // "SOLRIMEXGetDGNInfo.dll". FileMode.Create overwrites a copy left by an
                    // earlier run.
                    string newName = name.Replace("BranoVex.EmbeddedFiles.", "");
                    // Any exception while copying a resource is swallowed. A missing or partial
                    // copy is caught only by the dll existence check further down, and only for
                    // that one file.
                    try
                    {
                        using (Stream source = Assembly.GetExecutingAssembly().
                                               GetManifestResourceStream(name))
                        {
                            FileStream destination = new FileStream(embeddedFilesFolder + newName, FileMode.Create);
                            // Copies one byte at a time for source.Length bytes, so the output is
                            // exactly as long as the resource.
                            for (int i = 0; i < source.Length; i++)
                            {
                                destination.WriteByte((byte)source.ReadByte());
                            }
                            destination.Close();
                        }
                    }
                    catch (Exception)
                    { }
                }
                else
                { }
            }

            bool encounteredError = false;
            // Only this dll is checked. If it is missing, the method reports the extraction
            // failure and returns without launching anything.
            if (System.IO.File.Exists(embeddedFilesFolder + "SOLRIMEXGetDGNInfo.dll"))
            {

                // Writes "START" before the launch. Afterwards the text is read as a status:
                // "DONE" means success, "START" means the process never got going, and anything
                // else is shown as the file being processed when it crashed.
                System.IO.File.WriteAllText(embeddedFilesFolder + "DGNInfoCurFile.txt", "START");
                try
                {
                    // Removes files left by an earlier run so stale output is not read. Failures
                    // to delete are ignored.
                    System.IO.File.Delete(embeddedFilesFolder + "DGNInfoProcessID.txt");
                }
                catch
                {}
                try
                {
                    System.IO.File.Delete(embeddedFilesFolder + "DGNInfoLog.txt");
                }
                catch
                {}
                // selectedProgramIndex must be a valid index into the installed program list, or
                // the indexer throws here.
                ConnectPrograms curProgram = InstalledBentleyProducts[selectedProgramIndex];
                Process embryScriptProcess = new Process();
                embryScriptProcess.StartInfo.FileName = curProgram.apppath;
                // Passes the temp folder as the add-in path, where the dll was just extracted, and
                // DGNInfo.xml as the input file.
                embryScriptProcess.StartInfo.Arguments = " \"-WSMS_ADDINPATH=" + embeddedFilesFolder + "\" -WAOHDOTGetDGNInfo -IMETHODTYPEGETREFS \"-IXMLFILE" + embeddedFilesFolder + "DGNInfo.xml\"";
                embryScriptProcess.Start();
                // Blocks the calling thread with no timeout until the program exits, so the status
                // and log files below are read only after it has finished.
                embryScriptProcess.WaitForExit();

                if (System.IO.File.Exists(embeddedFilesFolder + "DGNInfoCurFile.txt"))
                {
                    string curText = System.IO.File.ReadAllText(embeddedFilesFolder + "DGNInfoCurFile.txt");
                    if (curText == "DONE")
                    {
                        // In the "DONE" case, the run counts as failed only if DGNInfo.xml is no
                        // longer present.
                        if (!System.IO.File.Exists(embeddedFilesFolder + "DGNInfo.xml"))
                        {
                            Logger newLog2 = new Logger { Type = LogTypes.Error, message = "Unable to get DGN Info", BrushColor = Brushes.Red };
                            UpdateProgressBar(newLog2.message, newLog2, false, Brushes.White);
                            encounteredError = true;
                        }
                    }
                    else if (curText == "START")
                    {
                        Logger newLog2 = new Logger { Type = LogTypes.Error, message = "Unable to get DGN Info, background process failed!", BrushColor = Brushes.Red };
                        UpdateProgressBar(newLog2.message, newLog2, false, Brushes.White);
                        encounteredError = true;
                    }
                    else
                    {
                        // The unrecognised status text is placed in the message as the name of the
                        // file that was being processed.
                        Logger newLog2 = new Logger { Type = LogTypes.Error, message = "Unable to get DGN Info, Background Process to get DGN Info crashed while trying to process file, " + curText + " Please Verify DGN file is not currupt and able to be opened and then try again!", BrushColor = Brushes.Red };
                        UpdateProgressBar(newLog2.message, newLog2, false, Brushes.White);
                        encounteredError = true;
                    }
                }
                else
                { }
                // Once an error is set, the log is not read, readinDGNDataXML is not called, and
                // the method returns true.
                if (!encounteredError)
                {
                    Logger newLog2 = new Logger { Type = LogTypes.Message, message = "Finished Background (Get DGN Info) process, details on process results are below", BrushColor = Brushes.White };
                    UpdateProgressBar(newLog2.message, newLog2, false, Brushes.White);

                    if (System.IO.File.Exists(embeddedFilesFolder + "DGNInfoLog.txt"))
                    {
                        string splitByNL = System.IO.File.ReadAllText(embeddedFilesFolder + "DGNInfoLog.txt");
                        // Splits on '\n' only. Each piece has its '\r' removed later, so files
                        // with CRLF line endings print cleanly.
                        string[] debugItems = splitByNL.Split('\n');
                        for (int i = 0; i < debugItems.Length; i++)
                        {
                            string curMessage = "";
                            SolidColorBrush curColor = Brushes.White;
                            LogTypes curType = LogTypes.Message;

                            if (debugItems[i].Trim() == "")
                            {
                                continue;
                            }
                            
                            // Lines starting with either prefix, in any case, become orange
                            // warnings. Example: "Failed to open X" followed by "   locked" gives
                            // "  Failed to open X\n     locked", and i++ skips the joined line.
                            // Only one following line is merged, and it must start with three
                            // spaces.
                            if (debugItems[i].ToUpper().StartsWith("Failed".ToUpper()) || debugItems[i].ToUpper().StartsWith("Unforseen error accured".ToUpper()))
                            {
                                curType = LogTypes.Warning;
                                curColor = Brushes.Orange;
                                curMessage = "  " + debugItems[i].Replace("\r", "");
                                if (i + 1 < debugItems.Length && debugItems[i + 1].StartsWith("   "))
                                {
                                    curMessage += "\n  " + debugItems[i + 1].Replace("\r", "");
                                    i++;
                                }
                                else
                                { }
                            }
                            else
                            {
                                curType = LogTypes.Message;
                                curColor = Brushes.White;
                                // Every other non-blank line is logged as a plain message indented
                                // by two spaces.
                                curMessage = "  " + debugItems[i].Replace("\r", "");
                            }

                            Logger newLog = new Logger { Type = curType, BrushColor = curColor, message = curMessage };
                            UpdateProgressBar(newLog.message, newLog, false, Brushes.White);
                        }
                    }

                    // The result of readinDGNDataXML replaces encounteredError and is read the
                    // same way: true means failure.
                    encounteredError = readinDGNDataXML(embeddedFilesFolder);
                    if (!encounteredError)
                    {
                        Logger newLog = new Logger { Type = LogTypes.Message, message = "Successfully obtained data from Background (Get DGN Info) process", BrushColor = Brushes.White };
                        UpdateProgressBar(newLog.message, newLog, false, Brushes.White);
                    }
                    else
                    {
                        Logger newLog = new Logger { Type = LogTypes.Error, message = "Unable to get DGN Info from background process!", BrushColor = Brushes.Red };
                        UpdateProgressBar(newLog.message, newLog, false, Brushes.White);
                    }
                }
                else
                { }
            }
            else
            {
                Logger newLog = new Logger { Type = LogTypes.Error, message = "Unable to obtain original reference data, failed to extract dlls for background process", BrushColor = Brushes.Red };
                UpdateProgressBar(newLog.message, newLog, true, Brushes.Red);
                // True means an error, as encounteredError below.
                return true;
            }

            return encounteredError;
        }
        /// <summary>
        /// Deletes any existing file first, then writes the serialized list. Returns false only
        /// when serialization throws; in that case the file holds the exception message instead of
        /// XML.
        /// </summary>
        public bool savexmlFile(Models.FilesList files, string saveFullPath)
        {
            try
            {
                System.IO.File.Delete(saveFullPath);
            }
            catch
            { }
            // An empty list is written as a zero-length file rather than as XML for an empty
            // FilesList, and the method still returns true.
            if (files.Files.Count == 0)
            {
                System.IO.File.WriteAllText(saveFullPath, "");
                return true;
            }
            else
            {
                try
                {
                    System.IO.FileStream saveToFolder = System.IO.File.Create(saveFullPath);
                    XmlSerializer x = new XmlSerializer(typeof(Models.FilesList));
                    x.Serialize(saveToFolder, files);
                    saveToFolder.Close();
                    return true;
                }
                catch (Exception ex)
                {
                    try
                    {
                        System.IO.File.Delete(saveFullPath);
                    }
                    catch
                    { }
                    // Overwrites the partial output with the error text, so a reader of this path
                    // finds the message and no XML.
                    System.IO.File.WriteAllText(saveFullPath, ex.Message.ToString());
                    return false;
                }
            }
        }
        /// <summary>
        /// Makes three passes over the data: resolve reference paths in dgnData, rebuild each zip
        /// item from its matching dgnData file, then classify references and build sheet ranges.
        /// Later passes read the fields filled in by earlier ones.
        /// </summary>
        public void transferDGNDatatoZipFileData()
        {
            // dgnData is replaced by the result of removeNulls before its nested Files, Models and
            // References collections are walked.
            dgnData = removeNulls(dgnData);
            foreach (Models.File curFile in dgnData.Files)
            {
                foreach (Models.Model curModel in curFile.Models.Models)
                {
                    foreach (Reference currentRef in curModel.References.References)
                    {
                        // These flags are strings. Only a value equal to "FALSE" in any case gets
                        // path resolution; "TRUE" or any other text is skipped.
                        if (currentRef.missingFile.ToUpper() != "FALSE")
                        {
                            continue;
                        }
                        try
                        {
                            // Matches the reference's full file name against each item's
                            // LocalPath, ignoring case. With no match, FirstOrDefault yields a
                            // default pair whose Value is null, which the check below handles.
                            FileItem foundRefrence = zipItems.FirstOrDefault(x => x.Value.LocalPath.ToUpper() == currentRef.RefFullFileName.ToUpper()).Value;
                            if (foundRefrence != null)
                            {
                                // Stores both the original relative path and the PWRelPath of the
                                // zip item that was found.
                                currentRef.OrgRefRelPath = foundRefrence.RelPath;
                                currentRef.ImpRefRelPath = foundRefrence.PWRelPath;
                            }
                            else
                            {}
                        }
                        catch
                        {}
                    }
                }
            }
            foreach (KeyValuePair<string, FileItem> curFile in zipItems)
            {
                // Every item is cleared first. Items with no dgnData file of the same RelPath,
                // compared without case, end up with empty lists and fullyLoaded false.
                curFile.Value.References.Clear();
                curFile.Value.SheetsInfo.Clear();
                curFile.Value.Models.Clear();
                curFile.Value.fullyLoaded = false;
                Models.File foundReferencedFile = dgnData.Files.FirstOrDefault(x => x.RelPath.ToUpper() == curFile.Value.RelPath.ToUpper());
                if (foundReferencedFile != null)
                {
                    foreach (Models.Model curModel in foundReferencedFile.Models.Models)
                    {
                        // References from all models of a file are flattened into one list on the
                        // item, in model order.
                        curFile.Value.Models.Add(curModel);
                        foreach (Reference currentRef in curModel.References.References)
                        {
                            curFile.Value.References.Add(currentRef);
                        }
                        foreach (Sheet currentSheet in curModel.Sheets.Sheets)
                        {
                            SheetInfo curSheet = new SheetInfo { CellName = currentSheet.CellName, ElementID = currentSheet.ElementID, ItemTypeInstanceID = currentSheet.ItemTypeInstanceID, ModelID = currentSheet.ModelID, ModelName = currentSheet.ModelName, SheetNumber = currentSheet.SheetNumber, SheetSubNumber = currentSheet.SheetSubNumber, SheetTitle1 = currentSheet.SheetTitle1, SheetTitle2 = currentSheet.SheetTitle2, SheetTitle3 = currentSheet.SheetTitle3 };
                            string tempStr = "";
                            int tempMainSheetNum = 0;
                            // Keeps the text after the first dot, then keeps only numeric
                            // characters, then parses. Example: "C.12a" becomes "12a", then "12",
                            // then 12; "A-3" gives 3. With "ABC", or a digit run too long for
                            // Int32, TryParse fails and SheetNumberINT is left unset.
                            if (!String.IsNullOrEmpty(curSheet.SheetNumber))
                            {
                                tempStr = curSheet.SheetNumber;
                                if (curSheet.SheetNumber.Contains('.'))
                                {
                                    tempStr = tempStr.Substring(tempStr.IndexOf('.') + 1);
                                }
                                tempStr = new string(tempStr.Where(c => Char.IsNumber(c)).ToArray());
                                if (Int32.TryParse(tempStr, out tempMainSheetNum))
                                {
                                    curSheet.SheetNumberINT = tempMainSheetNum;
                                }
                                else
                                { }
                            }
                            string tempStr2 = "";
                            int tempMainSheetNum2 = 0;
                            // The sub number goes through the same parsing steps into
                            // SheetSubNumberINT.
                            if (!String.IsNullOrEmpty(curSheet.SheetSubNumber))
                            {
                                tempStr2 = curSheet.SheetSubNumber;
                                if (curSheet.SheetSubNumber.Contains('.'))
                                {
                                    tempStr2 = tempStr2.Substring(tempStr2.IndexOf('.') + 1);
                                }
                                tempStr2 = new string(tempStr2.Where(c => Char.IsNumber(c)).ToArray());
                                if (Int32.TryParse(tempStr2, out tempMainSheetNum2))
                                {
                                    curSheet.SheetSubNumberINT = tempMainSheetNum2;
                                }
                                else
                                { }
                            }
                            curFile.Value.SheetsInfo.Add(curSheet);
                        }
                    }
                    // Set whenever a matching file exists, even if it has no models.
                    curFile.Value.fullyLoaded = true;
                }
                else
                { }
            }
            foreach (KeyValuePair<string, FileItem> curItem in zipItems)
            {
                // Both lists are rebuilt from scratch, so results from earlier calls do not pile
                // up.
                curItem.Value.BrokenReferences.Clear();
                curItem.Value.MissingReferences.Clear();
                if (curItem.Value.References.Count > 0)
                {
                    foreach (Reference curRef in curItem.Value.References)
                    {
                        // A reference is broken when its file or its model is flagged "TRUE".
                        // Otherwise it is fixable only if its OrgRefRelPath matches some item's
                        // RelPath, ignoring case.
                        if (curRef.missingFile.ToUpper() == "TRUE" || curRef.missingModel.ToUpper() == "TRUE")
                        {
                            curItem.Value.BrokenReferences.Add(curRef);
                        }
                        else
                        {
                            try
                            {
                                FileItem foundRefrence = zipItems.FirstOrDefault(x => x.Value.RelPath.ToUpper() == curRef.OrgRefRelPath.ToUpper()).Value;
                                if (foundRefrence != null)
                                {
                                    curRef.isFixable = "true";
                                }
                                else
                                {
                                    curRef.isFixable = "false";
                                    curItem.Value.MissingReferences.Add(curRef);
                                }
                            }
                            catch
                            {
                                // An exception in the lookup, for example from a null
                                // OrgRefRelPath, gets the same result as no match.
                                curRef.isFixable = "false";
                                curItem.Value.MissingReferences.Add(curRef);
                            }
                        }
                    }
                }
                else
                { }

                if (curItem.Value.SheetsInfo.Count > 0)
                {
                    if (curItem.Value.SheetsInfo.Count == 1)
                    {
                        // With one sheet, its number and sub number are copied as they are. The
                        // title joins Title1, Title2 and Title3 with "-", leaving out any that
                        // equal "".
                        curItem.Value.SheetNum = curItem.Value.SheetsInfo[0].SheetNumber;
                        string tempTitle = curItem.Value.SheetsInfo[0].SheetTitle1;
                        if (curItem.Value.SheetsInfo[0].SheetTitle2 != "")
                        {
                            tempTitle += "-" + curItem.Value.SheetsInfo[0].SheetTitle2;
                        }
                        if (curItem.Value.SheetsInfo[0].SheetTitle3 != "")
                        {
                            tempTitle += "-" + curItem.Value.SheetsInfo[0].SheetTitle3;
                        }
                        curItem.Value.SheetTitle = tempTitle;
                        curItem.Value.SheetSubNum = curItem.Value.SheetsInfo[0].SheetSubNumber;
                    }
                    else
                    {
                        // Orders sheets by their parsed number; OrderBy is stable, so ties keep
                        // their original order. Example: "C.12", "C.3" and "C.7" parse to 12, 3
                        // and 7, giving SheetNum "C.3-C.12" and the titles of those two sheets
                        // joined by " | ".
                        List<SheetInfo> tempList = curItem.Value.SheetsInfo.OrderBy(o => o.SheetNumberINT).ToList();
                        curItem.Value.SheetNum = tempList[0].SheetNumber + "-" + tempList[tempList.Count - 1].SheetNumber;
                        string tempTitle = tempList[0].SheetTitle1;
                        if (tempList[0].SheetTitle2 != "")
                        {
                            tempTitle += "-" + tempList[0].SheetTitle2;
                        }
                        if (tempList[0].SheetTitle3 != "")
                        {
                            tempTitle += "-" + tempList[0].SheetTitle3;
                        }
                        string tempTitle1 = tempList[tempList.Count - 1].SheetTitle1;
                        if (tempList[tempList.Count - 1].SheetTitle2 != "")
                        {
                            tempTitle1 += "-" + tempList[tempList.Count - 1].SheetTitle2;
                        }
                        if (tempList[tempList.Count - 1].SheetTitle3 != "")
                        {
                            tempTitle1 += "-" + tempList[tempList.Count - 1].SheetTitle3;
                        }
                        curItem.Value.SheetTitle = tempTitle + " | " + tempTitle1;
                        List<SheetInfo> tempList1 = curItem.Value.SheetsInfo.OrderBy(o => o.SheetSubNumberINT).ToList();
                        // When the lowest-ordered sheet has an empty number, the sub-number
                        // ordering is used instead. It gives both the sub-number range and the
                        // title pair, replacing the title set above.
                        if (tempList[0].SheetNumber == "")
                        {
                            curItem.Value.SheetSubNum = tempList1[0].SheetSubNumber + "-" + tempList1[tempList1.Count - 1].SheetSubNumber;
                            string tempTitle2 = tempList1[0].SheetTitle1;
                            if (tempList1[0].SheetTitle2 != "")
                            {
                                tempTitle2 += "-" + tempList1[0].SheetTitle2;
                            }
                            if (tempList1[0].SheetTitle3 != "")
                            {
                                tempTitle2 += "-" + tempList1[0].SheetTitle3;
                            }
                            string tempTitle3 = tempList1[tempList1.Count - 1].SheetTitle1;
                            if (tempList1[tempList1.Count - 1].SheetTitle2 != "")
                            {
                                tempTitle3 += "-" + tempList1[tempList1.Count - 1].SheetTitle2;
                            }
                            if (tempList1[tempList1.Count - 1].SheetTitle3 != "")
                            {
                                tempTitle3 += "-" + tempList1[tempList1.Count - 1].SheetTitle3;
                            }
                            curItem.Value.SheetTitle = tempTitle2 + " | " + tempTitle3;
                        }
                        else
                        {
                            // Otherwise the sub numbers are taken from the first and last sheets
                            // in number order, which need not be the lowest and highest sub
                            // numbers.
                            curItem.Value.SheetSubNum = tempList[0].SheetSubNumber + "-" + tempList[tempList.Count - 1].SheetSubNumber;
                        }
                    }
                }
                else
                { }
            }
        }
    }
}
