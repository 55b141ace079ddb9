/*
 * Builds the "import to" choices for each subfolder of a zip package, proposes numbered names for
 * folders to be created in ProjectWise, and runs the import's busy and progress display.
 * populateZipRootSubFolderOptions fills each entry of ZipRootSubFoldersByName with options drawn
 * from PWRootSubFolders. It then rebuilds the sorted ZipRootSubFolders list and calls
 * generateNewFolderNames, which reads that list. ImportZipSetUpTask sets a busy state, logs the
 * current ProjectWise user, runs importZipBackGroundTask on a worker thread and restores the state
 * afterwards. UpdateProgressBar and incrementProgress pass text, log entries, colour and progress
 * to the UI thread so that worker can call them.
 */
using ODOTPWWrappers;
using BranoVex.Models;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Linq;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Input;
using System.Windows.Media;

namespace BranoVex.ViewModels
{
    public partial class MainWindowViewModel : INotifyPropertyChanged, INotifyDataErrorInfo
    {
        #region Methods
        public void populateZipRootSubFolderOptions()
        {
            // populate subfolder import to options dropdownlist
            if (ValidPIDFolder && ValidZipFile)
            {
                foreach (KeyValuePair<string, RootSubFolder> curSubFolderDictionary in ZipRootSubFoldersByName)
                {
                    ObservableCollection<importToFolderOption> newFolderOptions = new ObservableCollection<importToFolderOption>();

                    //if workset is folder name "990-WorkSetStandards" then specify the Name of Folder/Project to import Standards to 
                    if (curSubFolderDictionary.Value.folderName.ToUpper() == "990-WorkSetStandards".ToUpper())
                    {
                        // The standards workset gets a single option, the chosen PID standards
                        // folder, which is selected outright with no "New Folder" choice; the name
                        // test ignores case.
                        newFolderOptions.Add(new importToFolderOption { folderName = _selectedPIDStandardsFolderName });
                        curSubFolderDictionary.Value.importtoFolderOptions = newFolderOptions;
                        curSubFolderDictionary.Value.selimporttoFolderOption = curSubFolderDictionary.Value.importtoFolderOptions[0];
                    }
                    else // handle all other folders
                    {

                        //add Add New Folder Option
                        newFolderOptions.Add(new importToFolderOption { folderName = "New Folder" });

                        // Existing import folders are offered only when the owner has a short
                        // name; when it is empty, the list built so far is not assigned, so the
                        // folder keeps its earlier options and selection.
                        if (curSubFolderDictionary.Value.owner.OwnerShortName != "")
                        {
                            //add scan PW for existing import folder Option
                            foreach (KeyValuePair<string, RootSubFolder> PWRootSubFolderDictionary in PWRootSubFolders)
                            {
                                // Every ProjectWise root subfolder flagged as an import folder is
                                // offered, whatever its type or owner; matching to this folder's
                                // type and owner happens when the default is picked below.
                                if (PWRootSubFolderDictionary.Value.isImportFolder)
                                {
                                    newFolderOptions.Add(new importToFolderOption { folderName = PWRootSubFolderDictionary.Value.folderName });
                                }
                            }
                            curSubFolderDictionary.Value.importtoFolderOptions = newFolderOptions;

                            // select 1st if only 1 option found
                            if (curSubFolderDictionary.Value.importtoFolderOptions.Count() == 1)
                            {
                                // A single option here is "New Folder", meaning ProjectWise has no
                                // import folder yet.
                                curSubFolderDictionary.Value.selimporttoFolderOption = curSubFolderDictionary.Value.importtoFolderOptions[0];
                            }
                            else  // select existing import folder for this type and owner
                            {
                                // Prefers an option whose upper-cased name contains
                                // "-TYPE_OWNER_IMP"; for type DWG and owner ABC that is
                                // "-DWG_ABC_IMP", which matches "205-DWG_ABC_IMP", the pattern
                                // generateNewFolderNames produces.
                                importToFolderOption initialFolderOption = curSubFolderDictionary.Value.importtoFolderOptions.FirstOrDefault(x => x.folderName.ToUpper().Contains("-" + curSubFolderDictionary.Value.FolderType.ToUpper() + "_" + curSubFolderDictionary.Value.owner.OwnerShortName.ToUpper() + "_IMP"));
                                if (initialFolderOption != null)
                                {
                                    curSubFolderDictionary.Value.selimporttoFolderOption = curSubFolderDictionary.Value.importtoFolderOptions[curSubFolderDictionary.Value.importtoFolderOptions.IndexOf(initialFolderOption)];
                                }
                                else
                                {
                                    // With no match the default is index 0, the "New Folder"
                                    // option, so generateNewFolderNames will propose a name for
                                    // it.
                                    curSubFolderDictionary.Value.selimporttoFolderOption = curSubFolderDictionary.Value.importtoFolderOptions[0];
                                }
                            }
                        }
                    }
                }

                //Clear object and refill
                ZipRootSubFolders.Clear();
                // Refilled from the dictionary so the list holds the same RootSubFolder objects
                // whose options were just set.
                foreach (KeyValuePair<string, RootSubFolder> curSubFolderDictionary in ZipRootSubFoldersByName)
                {
                    ZipRootSubFolders.Add(curSubFolderDictionary.Value);
                }

                // Replaces the collection with a new one ordered by folder name;
                // generateNewFolderNames must run after this, because it walks ZipRootSubFolders
                // and hands out numbers in this order.
                ZipRootSubFolders = new ObservableCollection<RootSubFolder>(ZipRootSubFolders.OrderBy(x => x.folderName));
                generateNewFolderNames();
                // Assigns the first folder's selection to itself so its setter runs again; with no
                // zip subfolders, indexing [0] throws ArgumentOutOfRangeException.
                ZipRootSubFolders[0].selimporttoFolderOption = ZipRootSubFolders[0].selimporttoFolderOption;
            }
            else
            {
                ZipRootSubFolders.Clear();
            }
        }

        /// <summary>
        /// Each number chosen is added to allFolderNumList, so two new folders in one pass never
        /// receive the same number.
        /// </summary>
        public void generateNewFolderNames() {
            List<int> allFolderNumList = new List<int>();

            // add existing folder numbers first 
            foreach (KeyValuePair<string, RootSubFolder> rootFolder in PWRootSubFolders)
            {
                // Seeded only from folders already in ProjectWise; a zip folder's own number is
                // used just for its first digit.
                allFolderNumList.Add(rootFolder.Value.FolderNum);
            }

            // sort existing folder numbers
            allFolderNumList.Sort();

            // generate folder name from "New Folder" option 
            foreach (RootSubFolder zipFolder in ZipRootSubFolders)
            {
                // if zip folder isn't checked skip
                if (zipFolder.ischecked)
                {
                    // only generate new folder names for "New Folder" options
                    if (zipFolder.selimporttoFolderOption.folderName.ToUpper() == "NEW FOLDER")
                    {
                        // get folder prefix number
                        string folderPrefix = zipFolder.FolderNum.ToString().Substring(0, 1);
                        // The leading digit picks a block of a hundred: FolderNum 350 gives prefix
                        // "3" and start 300.
                        int folderStartNum = Convert.ToInt32(folderPrefix + "00");

                        // Find Unused Number
                        List<int> prefixedFolderNumbers = new List<int>();
                        int prefixnum = 0;

                        // Collect exist folder numbers tha are prefixed
                        foreach (int curFolderNum in allFolderNumList)
                        {

                            // Matching is by first digit only, so 3, 30 and 3000 count in the 3
                            // block along with 300–399.
                            if (curFolderNum.ToString().Substring(0, 1) == folderPrefix)
                            {
                                prefixedFolderNumbers.Add(curFolderNum);
                            }
                        }


                        if (prefixedFolderNumbers.Count == 0) // if no prefixed numbers use start number +1
                        {
                            // A block with no existing numbers gets start + 1, e.g. 301.
                            prefixnum = folderStartNum + 1;
                            allFolderNumList.Add(prefixnum);
                        }
                        else
                        {
                            prefixedFolderNumbers.Sort();

                            // add start number if lower than prefixed numbers
                            if (prefixedFolderNumbers[0] != folderStartNum)
                            {
                                // Including the start number keeps the block's base from being
                                // chosen. With existing 300, 301 and 303, Range(300, 100) minus
                                // these gives 302.
                                prefixedFolderNumbers.Insert(0, folderStartNum);
                            }

                            // find next number
                            prefixnum = Enumerable.Range(folderStartNum, 100).Except(prefixedFolderNumbers).FirstOrDefault<int>();

                            // if no folder number found after the start number
                            if (prefixnum == 0)
                            {
                                // FirstOrDefault gives 0 when all of 300–399 are taken; the search
                                // then moves to ten times the start, 3000, and counts up past
                                // every number already in allFolderNumList.
                                bool isAvalFolderNumFound = false;
                                prefixnum = Convert.ToInt32(folderStartNum.ToString() + "0");

                                do
                                {
                                    if (allFolderNumList.Exists(z => z == prefixnum))
                                    {
                                        prefixnum = prefixnum + 1;
                                        continue;

                                    }
                                    else
                                    {
                                        isAvalFolderNumFound = true;
                                    }
                                } while (isAvalFolderNumFound == false);

                            }
                            // Recording the number keeps later folders in this pass from taking
                            // it.
                            allFolderNumList.Add(prefixnum);
                        }

                        // generate new Folder name                        
                        string newFolderName = prefixnum.ToString() + "-" + zipFolder.FolderType + "_" + zipFolder.owner.OwnerShortName + "_IMP";
                        // Index 0 is the "New Folder" option for non-standards folders, so the
                        // proposed name, e.g. "302-DWG_ABC_IMP", is stored on that option.
                        zipFolder.importtoFolderOptions[0].newfolderName = newFolderName;
                    }
                }
            }
        }


        #endregion


        #region BackgroundWorker

        // Results Info Update
        public void UpdateProgressBar(string updateProgressText, Logger logger, bool setColor = false, SolidColorBrush colortoSet = null)
        {
            // Dispatcher.Invoke runs this synchronously on the UI thread, so a background caller
            // waits until the bound properties and the log are updated.
            Application.Current.Dispatcher.Invoke(() =>
            {
                // A null text keeps the current result text and a null logger adds no log entry,
                // so callers can update just one of them.
                if (updateProgressText != null)
                {
                    resultText = updateProgressText;
                }
                if (logger != null)
                {
                    log.Add(logger);
                }

                // Any call without setColor resets the highlight to transparent, so a colour lasts
                // only until the next update.
                if (setColor)
                {
                    resultBrushColor = colortoSet;
                }
                else
                {
                    resultBrushColor = Brushes.Transparent;
                }

            });
        }

        // progressbar increment update
        public void incrementProgress(int newProgressValue)
        {
            // Set on the UI thread so the background import can report progress through this
            // method.
            Application.Current.Dispatcher.Invoke(() =>
            {
                ProgressValue = newProgressValue;
            });
        }

        public async Task<bool> ImportZipSetUpTask()
        {
            // Busy state is set before the background work starts, so the bound view shows the
            // indeterminate bar while it runs.
            notinProgress = false;
            isIndeterminate = true;
            ProgressVis = Visibility.Visible;

            // Set wait cursor
            Application.Current.Dispatcher.Invoke(() =>
            {
                Mouse.OverrideCursor = Cursors.Wait;
            });

            // The same start time appears in the first message and is passed to
            // importZipBackGroundTask.
            DateTime dt = System.DateTime.Now;

            // Clears the previous run's log before the first entry of this run is written.
            log.Clear();
            string UpdateProgressText = dt.ToString("yyyy-MM-dd HH:mm:ss tt") + " Import Zip Process Started...";
            UpdateProgressBar(UpdateProgressText, null, false, null);

            // Log PW User
            int UserId = PWWrappers.aaApi_GetCurrentUserId();
            // aaApi_SelectUser returns 1 on success; only then is the user name read from the
            // selected user.
            if (1 == PWWrappers.aaApi_SelectUser(UserId))
            {
                string username = PWWrappers.aaApi_GetUserStringProperty((int)aaIntegerPropertyType.aaStringProperty_UserName, 0);
                UpdateProgressBar("ProjectWise User = " + username, new Logger { message = "ProjectWise User = " + username, Type = LogTypes.Message, BrushColor = Brushes.White }, false, null);
            }
            else
            {
                // A failure to read the user is logged as an orange warning and the import still
                // continues.
                string PWerrorMSG = PWWrappers.aaApi_GetLastErrorMessage() + ", " + PWWrappers.aaApi_GetLastErrorDetail();
                UpdateProgressBar("Failed to get ProjectWise User name \n  " + PWerrorMSG, new Logger { message = "Failed to get ProjectWise User name \n  " + PWerrorMSG, Type = LogTypes.Warning, BrushColor = Brushes.Orange }, false, null);
            }

            // Task.Run moves the import off the UI thread; when called from the UI thread, the
            // await resumes there, which lets the lines below reset the cursor without the
            // dispatcher.
            bool ImportZipSetCompleted = await Task.Run(() => importZipBackGroundTask(dt));


            // Restores the idle state, then returns the background task's result.
            isIndeterminate = false;
            ProgressVis = Visibility.Collapsed;
            notinProgress = true;
            // Reset cursor
            Mouse.OverrideCursor = null;
            return ImportZipSetCompleted;
        }

        #endregion
    }
}
