/*
 * The main window's user commands. Each ICommand property is paired with a can-property that
 * returns false while an import runs, because notinProgress is false then, and with a method that
 * does the work; the constructor wraps each pair in a RelayCommand. Signing in stores the
 * datasource handle, name and session in GlobalVars and sets PWDSLoggedIn. Choosing a project
 * folder fills PWRootSubFolders and ReferenceFolders, and choosing a zip reads its root folders.
 * The import is enabled only once all of these are valid. Results go to resultText,
 * resultBrushColor and the log collection.
 */
using System;
using System.ComponentModel;
using System.IO;
using System.Linq;
using System.Text;
using System.Windows;
using System.Windows.Input;
using System.Windows.Media;
using BranoVex.Globals;
using BranoVex.Models;
using Microsoft.Win32;
using ODOTPWWrappers;

namespace BranoVex.ViewModels
{
    public partial class MainWindowViewModel : INotifyPropertyChanged, INotifyDataErrorInfo
    {
        #region User Command Methods

        #region PW Command Methods
        public ICommand LoginPWDSCommand { get; private set; }
        /// <summary>
        /// Enabled only when no import runs and no datasource is signed in yet.
        /// </summary>
        public bool canLoginPWDSCommand
        {
            get
            {
                if (!notinProgress)
                {
                    return false;
                }
                return !PWDSLoggedIn;
            }
        }
        /// <summary>
        /// Signs in with the datasource, user and password the command line gave, or else through
        /// ProjectWise's own sign-in dialog.
        /// </summary>
        public void LoginPWDSCommandMethod()
        {
            try
            {
                // The API is initialized until one attempt succeeds, so a failed attempt is tried
                // again at the next sign-in.
                if (!GlobalVars.isPWInitialized)
                {
                    GlobalVars.isPWInitialized = PWWrappers.aaApi_Initialize(0);
                }
                bool isLOGGEDIN;
                // All three values must be non-empty for a sign-in without the dialog; if any one
                // is empty, the dialog opens.
                if (GlobalVars.PWDataSourceName != "" && GlobalVars.PWUserName != "" && GlobalVars.PWPassword != "")
                {
                    isLOGGEDIN = PWWrappers.aaApi_Login(0, GlobalVars.PWDataSourceName, GlobalVars.PWUserName, GlobalVars.PWPassword, null);
                }
                else
                {
                    // The dialog starts on the default datasource name, and the builder's
                    // 1024-character capacity is passed as its buffer size.
                    StringBuilder datasource = new StringBuilder(GlobalVars.SOLRIMEXDefaultPWDataSourceName, 1024);
                    isLOGGEDIN = PWWrappers.aaApi_LoginDlg(0, datasource, datasource.Capacity, null, null, null);
                }
                if (isLOGGEDIN)
                {
                    // The admin flag is cleared on every new sign-in, so the next
                    // silentAdminPWLogin signs in as admin again instead of returning true from an
                    // earlier session.
                    GlobalVars.isPWLogedIn = true;
                    GlobalVars.isSOLRIMEXAdminPWLogedIn = false;
                    // The handle is kept because LogoutPWDSCommandMethod signs out by it.
                    GlobalVars.PWDSHandle = PWWrappers.aaApi_GetActiveDatasource();
                    GlobalVars.PWDSName = PWWrappers.aaApi_GetActiveDatasourceName();
                    GlobalVars.PWDSDisplayName = GlobalVars.PWDSName;
                    // gotSession records whether the call succeeded, and the session pointer
                    // itself is written back through ref.
                    GlobalVars.gotSession = PWWrappers.aaApi_GetCurrentSession(ref GlobalVars.SessionPointer);

                    PWDSLoggedIn = true;
                    DatasourceDisplay = GlobalVars.PWDSDisplayName;
                    resultText = "Logged into Datasource " + DatasourceDisplay;
                    resultBrushColor = Brushes.White;
                    log.Add(new Logger() { Type = LogTypes.Message, message = resultText, BrushColor = Brushes.White });
                }
                else
                {
                    // ProjectWise's last error message and its detail are joined with a semicolon
                    // for the result text and the log.
                    string strError = PWWrappers.aaApi_GetLastErrorMessage() + "; " + PWWrappers.aaApi_GetLastErrorDetail();
                    resultText = "Failed to Login to DataSource \n " + strError;
                    resultBrushColor = Brushes.Red;
                    log.Add(new Logger() { Type = LogTypes.Error, message = resultText, BrushColor = Brushes.Red });
                }
            }
            catch (Exception ex)
            {
                // Any exception is shown in the result text and the log instead of leaving the
                // command.
                resultText = "Unforeseen error accured while logging into DS\n" + ex.Message.ToString();
                resultBrushColor = Brushes.Red;
                log.Add(new Logger() { Type = LogTypes.Error, message = resultText, BrushColor = Brushes.Red });
            }
        }

        /// <summary>
        /// Signs in to the same datasource as the admin whose scrambled credentials (first line user,
        /// second password) are kept at NorleLorDefaultCredentialLocation, unless that was done
        /// already. Runs on the import's background thread, so it logs through UpdateProgressBar.
        /// </summary>
        public bool silentAdminPWLogin()
        {
            // LoginPWDSCommandMethod clears this flag on each user sign-in, so an earlier admin
            // session is reused only until then.
            if (GlobalVars.isSOLRIMEXAdminPWLogedIn)
            {
                return true;
            }
            try
            {
                // A missing file, or one with fewer than two lines, throws, and the catch below
                // reports it as unreadable credentials.
                string[] credentials = System.IO.File.ReadAllLines(GlobalVars.NorleLorDefaultCredentialLocation);
                GlobalVars.SOLRIMEXAdminPWUserName = GlobalMethods.unscramble(credentials[0]);
                GlobalVars.SOLRIMEXAdminPWPassword = GlobalMethods.unscramble(credentials[1]);
                // PWDSName is the datasource set by the user's sign-in, and the admin session
                // pointer is kept apart from the user's own.
                if (PWWrappers.aaApi_Login(0, GlobalVars.PWDSName, GlobalVars.SOLRIMEXAdminPWUserName, GlobalVars.SOLRIMEXAdminPWPassword, null))
                {
                    GlobalVars.isSOLRIMEXAdminPWLogedIn = true;
                    GlobalVars.gotSOLRIMEXAdminSession = PWWrappers.aaApi_GetCurrentSession(ref GlobalVars.SOLRIMEXAdminSessionPointer);
                    return true;
                }
                // A failed admin login is logged here and then falls through to return false.
                string message = "Failed to log into DataSource as admin \n  " + PWWrappers.aaApi_GetLastErrorMessage() + "; " + PWWrappers.aaApi_GetLastErrorDetail();
                UpdateProgressBar(message, new Logger() { Type = LogTypes.Error, message = message, BrushColor = Brushes.Red });
            }
            catch (Exception ex)
            {
                string message = "Unable to read admin credentials, " + ex.Message.ToString();
                UpdateProgressBar(message, new Logger() { Type = LogTypes.Error, message = message, BrushColor = Brushes.Red });
            }
            return false;
        }

        public ICommand LogoutPWDSCommand { get; private set; }
        /// <summary>
        /// Enabled whenever no import runs, even when nobody is signed in.
        /// </summary>
        public bool canLogoutPWDSCommand
        {
            get
            {
                if (!notinProgress)
                {
                    return false;
                }
                return true;
            }
        }
        public void LogoutPWDSCommandMethod()
        {
            try
            {
                // This is the handle the sign-in stored; after an earlier sign-out it is a zeroed
                // IntPtr.
                bool isLOGGEDOUT = PWWrappers.aaApi_LogoutByHandle(GlobalVars.PWDSHandle);
                if (isLOGGEDOUT)
                {
                    // The success branch, the failure branch and the catch all reset the same
                    // state, so the view shows nobody signed in after this command whatever the
                    // API returned.
                    GlobalVars.isPWLogedIn = false;
                    GlobalVars.PWDSHandle = new IntPtr();
                    GlobalVars.PWDSName = "";
                    GlobalVars.PWDSDisplayName = "";


                    PWDSLoggedIn = false;
                    DatasourceDisplay = "";
                    // A chosen project folder has a positive id, so its name is emptied and its id
                    // set back to -1, which canImportZipCommand rejects.
                    if (selectedPIDFolderPWID > 0)
                    {
                        selectedPIDFolder = "";
                        selectedPIDFolderPWID = -1;
                    }
                    // The folders read from the project folder by SelectPIDFolderCommandMethod are
                    // dropped.
                    PWRootSubFolders.Clear();
                    resultText = "Logged out of Datasource";
                    resultBrushColor = Brushes.White;
                    log.Add(new Logger() { Type = LogTypes.Message, message = resultText, BrushColor = Brushes.White });
                }
                else
                {
                    // A failed sign-out still resets the local state and then reports
                    // ProjectWise's error.
                    GlobalVars.isPWLogedIn = false;
                    GlobalVars.PWDSHandle = new IntPtr();
                    GlobalVars.PWDSName = "";
                    GlobalVars.PWDSDisplayName = "";

                    PWDSLoggedIn = false;
                    DatasourceDisplay = "";
                    if (selectedPIDFolderPWID > 0)
                    {
                        selectedPIDFolder = "";
                        selectedPIDFolderPWID = -1;
                    }
                    PWRootSubFolders.Clear();

                    string strError = PWWrappers.aaApi_GetLastErrorMessage() + "; " + PWWrappers.aaApi_GetLastErrorDetail();
                    resultText = "Failed to Logout of DataSource \n " + strError;
                    resultBrushColor = Brushes.Red;
                    log.Add(new Logger() { Type = LogTypes.Error, message = resultText, BrushColor = Brushes.Red });
                }
            }
            catch (Exception ex)
            {
                // This branch resets the state even when the API call itself throws.
                GlobalVars.isPWLogedIn = false;
                GlobalVars.PWDSHandle = new IntPtr();
                GlobalVars.PWDSName = "";
                GlobalVars.PWDSDisplayName = "";
                PWDSLoggedIn = false;
                DatasourceDisplay = "";
                PWRootSubFolders.Clear();

                if (selectedPIDFolderPWID > 0)
                {
                    selectedPIDFolder = "";
                    selectedPIDFolderPWID = -1;
                }

                resultText = "Unforeseen error accured while logged out of DS\n" + ex.Message.ToString();
                resultBrushColor = Brushes.Red;
                log.Add(new Logger() { Type = LogTypes.Error, message = resultText, BrushColor = Brushes.Red });
            }
        }

        public ICommand SelectPIDFolderCommand { get; private set; }
        public bool canSelectPIDFolderCommand
        {
            get
            {
                if (!notinProgress)
                {
                    return false;
                }
                return true;
            }
        }

        /// <summary>
        /// The chosen ProjectWise folder becomes the project: its child folders are the PW root
        /// folders and the reference folders, and it is valid when one of them is the
        /// 990-WorkSetStandards folder.
        /// </summary>
        public void SelectPIDFolderCommandMethod()
        {
            // The dialog opens on the previous choice, which is -1 when there is none.
            int folderID = PWWrappers.aaApi_SelectProjectDlg(IntPtr.Zero, "Select Project Folder", selectedPIDFolderPWID);
            StringBuilder folderPath = new StringBuilder(1024);
            // An id of 0 or less, or a path that can't be read, returns early and leaves the
            // previous project folder and its folders untouched.
            if (folderID <= 0 || !PWWrappers.aaApi_GetProjectNamePath2(folderID, false, '\\', folderPath, 1024))
            {
                log.Add(new Logger() { Type = LogTypes.Message, message = "No project folder selected", BrushColor = Brushes.White });
                return;
            }
            selectedPIDFolderPWID = folderID;
            // A trailing backslash is added, and OHDOTPIDVar takes the last path segment; for
            // example, a path of Projects\12345 gives Projects\12345\ and then 12345.
            selectedPIDFolder = folderPath.ToString() + "\\";
            OHDOTPIDVar = Path.GetFileName(selectedPIDFolder.TrimEnd('\\'));
            // When the zip index gave its own value, that value is kept; otherwise
            // zipIndexOHDOTPIDVar takes the folder's name as well.
            if (!gotzipIndexPIDVar) zipIndexOHDOTPIDVar = OHDOTPIDVar;
            // State from any earlier project folder is cleared before the children are read, so
            // nothing from two projects is mixed.
            _selectedPIDStandardsFolderName = "";
            PWRootSubFolders.Clear();
            ReferenceFolders.Clear();

            // The child count comes back first, and each child's name and id are then read by its
            // index i.
            int childCount = PWWrappers.aaApi_SelectChildProjects(folderID);
            for (int i = 0; i < childCount; i++)
            {
                RootSubFolder pwFolder = new RootSubFolder();
                pwFolder.folderName = PWWrappers.aaApi_GetProjectStringProperty((int)ProjectStringProperties.PROJECTNAME, i);
                pwFolder.folderPath = "";
                pwFolder.PWFolderID = PWWrappers.aaApi_GetProjectNumericProperty((int)ProjectNumericProperties.PROJECTID, i);
                pwFolder.RefDisplayName = pwFolder.folderName;
                pwFolder.isRefChecked = true;
                // Named as zip root folders are, e.g. "305-DGN_ABC_IMP" gives FolderNum 305,
                // FolderType "DGN" and FolderOwnerName "ABC".
                string[] nameParts = pwFolder.folderName.Split('-');
                // A name without a dash, or with a non-numeric first part, leaves FolderNum at 0
                // and both FolderType and FolderOwnerName empty.
                if (nameParts.Length > 1 && int.TryParse(nameParts[0], out int folderNum))
                {
                    pwFolder.FolderNum = folderNum;
                    string[] typeOwner = nameParts[1].Split('_');
                    pwFolder.FolderType = typeOwner[0];
                    pwFolder.FolderOwnerName = typeOwner.Length > 1 ? typeOwner[1] : "";
                }
                // An _IMP ending in any letter case marks an import folder.
                pwFolder.isImportFolder = pwFolder.folderName.ToUpper().EndsWith("_IMP");
                // The match ignores letter case, but the folder's exact name is kept for later
                // use.
                if (pwFolder.folderName.ToUpper() == "990-WORKSETSTANDARDS")
                {
                    _selectedPIDStandardsFolderName = pwFolder.folderName;
                }
                // The key is the upper-cased name, so a second child whose name differs only in
                // case replaces the first here; every child is still added to ReferenceFolders.
                PWRootSubFolders[pwFolder.folderName.ToUpper()] = pwFolder;
                ReferenceFolders.Add(pwFolder);
            }

            // canImportZipCommand requires this to be true.
            ValidPIDFolder = _selectedPIDStandardsFolderName != "";
            if (ValidPIDFolder)
            {
                resultText = "Project folder verified!";
                resultBrushColor = Brushes.Green;
                log.Add(new Logger() { Type = LogTypes.Success, message = "Project folder verified: " + selectedPIDFolder, BrushColor = Brushes.Green });
            }
            else
            {
                resultText = "Failed to find a 990-WorkSetStandards folder within selected project folder!";
                resultBrushColor = Brushes.Red;
                log.Add(new Logger() { Type = LogTypes.Error, message = resultText, BrushColor = Brushes.Red });
            }
            // This runs after every successful folder choice, valid or not, once PWRootSubFolders
            // and ReferenceFolders have been refilled.
            populateZipRootSubFolderOptions();
        }
        #endregion

        #region Zip Command Methods
        public ICommand SelectZipFileCommand { get; private set; }
        public bool canSelectZipFileCommand
        {
            get
            {
                if (!notinProgress)
                {
                    return false;
                }
                return true;
            }
        }
        public void SelectZipFileCommandMethod()
        {
            // Only .zip files are offered, and cancelling the dialog leaves the current zip and
            // its folders as they are.
            OpenFileDialog zipDialog = new OpenFileDialog() { Filter = "Zip files (*.zip)|*.zip", Title = "Select zip file to import" };
            if (zipDialog.ShowDialog() == true)
            {
                selectedZipFile = zipDialog.FileName;
                // The zip's root folders are read before populateZipRootSubFolderOptions runs, the
                // same call that ends SelectPIDFolderCommandMethod.
                populateZipFileRootSubFolders();
                populateZipRootSubFolderOptions();
            }
        }

        public ICommand ImportZipCommand { get; private set; }
        public bool canImportZipCommand
        {
            get
            {
                if (!notinProgress)
                {
                    return false;
                }
                // The import needs a signed-in datasource, a verified project folder with a
                // positive id, and a valid zip.
                return PWDSLoggedIn && ValidPIDFolder && selectedPIDFolderPWID > 0 && ValidZipFile;
            }
        }
        /// <summary>
        /// The method is async void so it fits RelayCommand's Action, and control returns to WPF at
        /// the await while ImportZipSetUpTask runs on.
        /// </summary>
        public async void ImportZipCommandMethod()
        {
            await ImportZipSetUpTask();
            // The import deleted TempFolder, so the zip must be chosen and verified again.
            ValidZipFile = false;
        }
        #endregion

        #region Results Command Methods
        public ICommand CopyResultsCommand { get; private set; }
        public bool canCopyResultsCommand
        {
            get
            {
                if (!notinProgress)
                {
                    return false;
                }
                return true;
            }
        }
        public void CopyResultsCommandMethod()
        {
            // Each log entry's ToString becomes one line of the clipboard text.
            Clipboard.SetText(string.Join(Environment.NewLine, log.Select(x => x.ToString())));
        }

        public ICommand ClearResultsCommand { get; private set; }
        public bool canClearResultsCommand
        {
            get
            {
                if (!notinProgress)
                {
                    return false;
                }
                return true;
            }
        }
        public void ClearResultsCommandMethod()
        {
            // Only the log is emptied, and resultText keeps its last message.
            log.Clear();
        }
        #endregion

        #endregion
    }
}
