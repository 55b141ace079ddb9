using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.IO;
using System.Linq;
using System.Runtime.InteropServices;
using System.Text;
using System.Xml.Serialization;
using BranoVex.Globals;
using BranoVex.Models;
using ODOTPWWrappers;

namespace BranoVex.ViewModels
{
    public partial class MainWindowViewModel : INotifyPropertyChanged, INotifyDataErrorInfo
    {
        #region Index Methods

        /// <summary>
        /// Reads the "ProjectFolders" table on the "FolderOwners" sheet into owners keyed by the
        /// upper-cased RootSubFolderName; a name listed twice keeps its first row. Empty when no
        /// workbook is open.
        /// </summary>
        public Dictionary<string, FolderOwner> readExistingIndexfolderOwners()
        {
            Dictionary<string, FolderOwner> owners = new Dictionary<string, FolderOwner>();
            if (GlobalVars.xlWorkBook != null)
            {
                var wSheet = GlobalVars.xlWorkBook.Sheets["FolderOwners"];
                for (int s = 1; s <= wSheet.ListObjects.Count; s++)
                {
                    var tbl = wSheet.ListObjects[s];
                    if (tbl.Name == "ProjectFolders")
                    {
                        if (!(tbl.DataBodyRange == null))
                        {
                            // Columns: RootSubFolderName, OwnerFullName, OwnerShortName.
                            var dts = tbl.DataBodyRange.Value;
                            for (int i = 1; i <= dts.GetLength(0); i++)
                            {
                                string folderName = Convert.ToString((object)dts[i, 1]);
                                if (owners.ContainsKey(folderName.ToUpper())) continue;
                                owners[folderName.ToUpper()] = new FolderOwner { OwnerShortName = Convert.ToString((object)dts[i, 3]) };
                            }
                        }
                        Marshal.ReleaseComObject(tbl);
                        break;
                    }
                }
                Marshal.ReleaseComObject(wSheet);
            }
            return owners;
        }

        /// <summary>
        /// The "DGNInfo" sheet holds the DGN info document (as DGNInfo.xml) as text in column A,
        /// split over as many rows as it needs. An empty or unreadable sheet gives an empty list.
        /// </summary>
        public FilesList readExistingIndexDGNData()
        {
            try
            {
                if (GlobalVars.xlWorkBook != null)
                {
                    var wSheet = GlobalVars.xlWorkBook.Sheets["DGNInfo"];
                    StringBuilder dgnXml = new StringBuilder();
                    for (int row = 1; wSheet.Cells[row, 1].Value != null; row++)
                    {
                        dgnXml.Append(Convert.ToString((object)wSheet.Cells[row, 1].Value));
                    }
                    Marshal.ReleaseComObject(wSheet);
                    if (dgnXml.Length > 0)
                    {
                        using (StringReader reader = new StringReader(dgnXml.ToString()))
                        {
                            return (FilesList)new XmlSerializer(typeof(FilesList)).Deserialize(reader);
                        }
                    }
                }
            }
            catch
            { }
            return new FilesList();
        }

        /// <summary>
        /// Reads the DGNInfo.xml the background process filled into dgnData and hands it on to the
        /// zip items. An empty file, written when the zip holds no drawings, is read as no DGN data.
        /// Returns false when read, true when the file is missing or unreadable.
        /// </summary>
        public bool readinDGNDataXML(string folder)
        {
            try
            {
                using (FileStream dgnXml = System.IO.File.OpenRead(folder + "DGNInfo.xml"))
                {
                    dgnData = dgnXml.Length == 0 ? new FilesList() : (FilesList)new XmlSerializer(typeof(FilesList)).Deserialize(dgnXml);
                }
            }
            catch
            {
                return true;
            }
            transferDGNDatatoZipFileData();
            return false;
        }

        #endregion

        #region Reference Folder Methods

        /// <summary>
        /// Re-reads from ProjectWise the documents of the folder and all its subfolders into its
        /// subItems, keyed by upper-cased relative path as getPWFolderFilesLists keys them.
        /// </summary>
        public void refreshSubItems(RootSubFolder refFolder)
        {
            refFolder.subItems.Clear();
            List<int> curFolderIDsToProcess = new List<int>() { refFolder.PWFolderID };
            do
            {
                int curDocCount = PWWrappers.aaApi_SelectDocumentsByProjectId(curFolderIDsToProcess[0]);
                for (int curDocPtID = 0; curDocPtID < curDocCount; curDocPtID++)
                {
                    if (PWWrappers.aaApi_GetDocumentNumericProperty((int)DocumentNumericProperties.DELETED, curDocPtID) != 0)
                    {
                        continue;
                    }
                    int curDocNumber = PWWrappers.aaApi_GetDocumentNumericProperty((int)DocumentNumericProperties.DOCUMENTNUMBER, curDocPtID);
                    string curDocName = PWWrappers.aaApi_GetDocumentStringProperty((int)DocumentStringProperties.FILENAME, curDocPtID);
                    if (curDocName == "")
                    {
                        curDocName = PWWrappers.aaApi_GetDocumentStringProperty((int)DocumentStringProperties.FILEEXT, curDocPtID) + ".DOCNAME";
                    }
                    StringBuilder curPWFolderPath = new StringBuilder(1024);
                    if (PWWrappers.aaApi_GetProjectNamePath2(curFolderIDsToProcess[0], false, '\\', curPWFolderPath, 1024))
                    {
                        string PWFilePath = (curPWFolderPath.ToString() + "\\" + curDocName).Replace(selectedPIDFolder, "");
                        refFolder.subItems[PWFilePath.ToUpper()] = new FileItem()
                        {
                            PWFolderID = curFolderIDsToProcess[0],
                            PWDocID = curDocNumber,
                            RelPath = PWFilePath,
                            Name = curDocName,
                            fileExtention = Path.GetExtension(curDocName),
                            PWRootFolderName = refFolder.folderName.ToUpper()
                        };
                    }
                }
                // Selecting the children replaces the document buffer, so it comes after the
                // documents have been read.
                int curSubFolderCount = PWWrappers.aaApi_SelectChildProjects(curFolderIDsToProcess[0]);
                for (int curSubFolderPtID = 0; curSubFolderPtID < curSubFolderCount; curSubFolderPtID++)
                {
                    curFolderIDsToProcess.Add(PWWrappers.aaApi_GetProjectNumericProperty((int)ProjectNumericProperties.PROJECTID, curSubFolderPtID));
                }
                curFolderIDsToProcess.RemoveAt(0);
            } while (curFolderIDsToProcess.Count > 0);
        }

        /// <summary>
        /// The .dgn file names held more than once in the checked reference folders, upper-cased,
        /// each with every item that holds it.
        /// </summary>
        public void getDuplicateNames()
        {
            _refDuplicateNames = ReferenceFolders.Where(folder => folder.isRefChecked)
                .SelectMany(folder => folder.subItems.Values)
                .Where(item => item.fileExtention.ToUpper() == ".DGN")
                .GroupBy(item => item.Name.ToUpper())
                .Where(sameName => sameName.Count() > 1)
                .ToDictionary(sameName => sameName.Key, sameName => sameName.ToList());
        }

        #endregion
    }
}
