/*
 * Holds the main window's state, builds its commands and reacts to changes in the zip root
 * folders. The properties fall into groups: the ProjectWise sign-in, the chosen project folder,
 * the chosen zip and its temporary folder, dictionaries of files and root folders from the zip,
 * its index and ProjectWise, the import options, and the progress and results shown in the view.
 * Each of the seven can-properties returns false while notinProgress is false, so clearing it
 * during an import disables every command. The data-error members always report no errors.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Collections.Specialized;
using System.ComponentModel;
using System.Linq;
using System.Windows;
using System.Windows.Media;
using BranoVex.Commands;
using BranoVex.Globals;
using BranoVex.Models;
using PropertyChanged;
using static ODOTPWWrappers.Resources.PWSettings;

namespace BranoVex.ViewModels
{
    /// <summary>
    /// The view model's state. Its auto-properties notify the view through the woven
    /// PropertyChanged.
    /// </summary>
    public partial class MainWindowViewModel : INotifyPropertyChanged, INotifyDataErrorInfo
    {
        public event PropertyChangedEventHandler PropertyChanged;

        #region Properties

        public bool PWDSLoggedIn { get; set; }
        public string DatasourceDisplay { get; set; } = "";
        public string PWInstalledPath { get; set; } = "";
        public bool isPWVersionGood { get; set; }

        public string selectedPIDFolder { get; set; } = "";
        /// <summary>
        /// A value of -1 means no project folder is chosen, and canImportZipCommand needs a value
        /// above 0.
        /// </summary>
        public int selectedPIDFolderPWID { get; set; } = -1;
        public bool ValidPIDFolder { get; set; }
        /// <summary>
        /// This holds the exact name of the project's 990-WorkSetStandards child, or is empty when
        /// none was found; ValidPIDFolder is derived from it.
        /// </summary>
        private string _selectedPIDStandardsFolderName = "";

        public string selectedZipFile { get; set; } = "";
        public bool ValidZipFile { get; set; }
        public string TempFolder { get; set; } = "";
        public string importSuffix { get; set; } = "";
        public int ImportfolderID { get; set; } = -1;

        public Dictionary<string, FileItem> zipItems { get; set; } = new Dictionary<string, FileItem>();
        public Dictionary<string, FileItem> IndexItems { get; set; } = new Dictionary<string, FileItem>();
        public Dictionary<string, RootSubFolder> ZipRootSubFoldersByName { get; set; } = new Dictionary<string, RootSubFolder>();
        public Dictionary<string, RootSubFolder> IndexRootSubFolders { get; set; } = new Dictionary<string, RootSubFolder>();
        /// <summary>
        /// It is keyed by upper-cased folder name, filled by SelectPIDFolderCommandMethod and
        /// emptied on sign-out.
        /// </summary>
        public Dictionary<string, RootSubFolder> PWRootSubFolders { get; set; } = new Dictionary<string, RootSubFolder>();
        public Dictionary<string, FolderOwner> IndexRootSubFolderOwners { get; set; } = new Dictionary<string, FolderOwner>();
        /// <summary>
        /// This is the observable list of zip root folders that the view shows, and
        /// OnCollectionChanged hooks each folder added to it.
        /// </summary>
        public ObservableCollection<RootSubFolder> ZipRootSubFolders { get; set; } = new ObservableCollection<RootSubFolder>();
        /// <summary>
        /// It holds every child of the project folder, including children whose names differ only
        /// in case.
        /// </summary>
        public ObservableCollection<RootSubFolder> ReferenceFolders { get; set; } = new ObservableCollection<RootSubFolder>();
        public List<string> missingFilesinIndex { get; set; } = new List<string>();
        public List<string> missingFilesinZip { get; set; } = new List<string>();
        private Dictionary<string, List<string>> _zipDuplicateNames = new Dictionary<string, List<string>>();
        private Dictionary<string, List<FileItem>> _refDuplicateNames = new Dictionary<string, List<FileItem>>();
        public Dictionary<int, string> PWDGNApps { get; set; } = new Dictionary<int, string>();
        public FilesList dgnData { get; set; } = new FilesList();

        public bool OverWriteSeedFiles { get; set; }
        public bool RemoveNonIncludedItems { get; set; }
        public bool addZiptoRefOnlyFolder { get; set; }
        public bool OverwriteZipinRefOnlyFolder { get; set; }
        public bool FixRefsDirect { get; set; }
        public bool FixRefs { get; set; }
        public bool isFixDups { get; set; }
        public List<ConnectPrograms> InstalledBentleyProducts { get; set; } = new List<ConnectPrograms>();
        public int selectedProgramIndex { get; set; }

        /// <summary>
        /// Command methods add to the log directly, while silentAdminPWLogin goes through
        /// UpdateProgressBar.
        /// </summary>
        public ObservableCollection<Logger> log { get; set; } = new ObservableCollection<Logger>();
        public string resultText { get; set; } = "";
        public SolidColorBrush resultBrushColor { get; set; } = Brushes.Transparent;
        public int ProgressValue { get; set; }
        public int ProgressMax { get; set; } = 100;
        public bool isIndeterminate { get; set; }
        public Visibility ProgressVis { get; set; } = Visibility.Collapsed;
        /// <summary>
        /// While this is false, every can-property returns false.
        /// </summary>
        public bool notinProgress { get; set; } = true;

        #endregion

        /// <summary>
        /// Creates the commands, takes what the installed programs tell, and signs in at once when
        /// the command line gave a datasource, user and password.
        /// </summary>
        public MainWindowViewModel()
        {
            // Each can-check is a lambda, so the property is read again each time WPF requeries
            // instead of being fixed at construction.
            LoginPWDSCommand = new RelayCommand(LoginPWDSCommandMethod, () => canLoginPWDSCommand);
            LogoutPWDSCommand = new RelayCommand(LogoutPWDSCommandMethod, () => canLogoutPWDSCommand);
            SelectPIDFolderCommand = new RelayCommand(SelectPIDFolderCommandMethod, () => canSelectPIDFolderCommand);
            SelectZipFileCommand = new RelayCommand(SelectZipFileCommandMethod, () => canSelectZipFileCommand);
            ImportZipCommand = new RelayCommand(ImportZipCommandMethod, () => canImportZipCommand);
            CopyResultsCommand = new RelayCommand(CopyResultsCommandMethod, () => canCopyResultsCommand);
            ClearResultsCommand = new RelayCommand(ClearResultsCommandMethod, () => canClearResultsCommand);

            // These values are read once, when the view model is built.
            InstalledBentleyProducts = getInstalledConnectPrograms();
            PWInstalledPath = getPWInstalledPath();
            isPWVersionGood = isPWVersionSupported();

            // This is the same test as in LoginPWDSCommandMethod, so only a full set of values
            // signs in at construction; otherwise the user signs in through the command.
            if (GlobalVars.PWDataSourceName != "" && GlobalVars.PWUserName != "" && GlobalVars.PWPassword != "")
            {
                LoginPWDSCommandMethod();
            }
        }

        #region INotifyDataErrorInfo

        // Nothing validates the view model's input, so it never reports an error.
        public event EventHandler<DataErrorsChangedEventArgs> ErrorsChanged { add { } remove { } }

        public bool HasErrors => false;

        public IEnumerable GetErrors(string propertyName)
        {
            return Enumerable.Empty<object>();
        }

        #endregion

        /// <summary>
        /// Folders added to ZipRootSubFolders get their changes handled, so that checking a folder
        /// or changing where it imports to generates the new folder names again.
        /// </summary>
        [SuppressPropertyChangedWarnings]
        public void OnCollectionChanged(object sender, NotifyCollectionChangedEventArgs e)
        {
            // Removals and resets have no NewItems, so their handlers stay as they were.
            if (e.NewItems != null)
            {
                foreach (RootSubFolder folder in e.NewItems)
                {
                    // Removed first, so a folder added again is still handled once.
                    folder.PropertyChanged -= ZipRootSubFolder_PropertyChanged;
                    folder.PropertyChanged += ZipRootSubFolder_PropertyChanged;
                }
            }
        }

        private void ZipRootSubFolder_PropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            // Other property changes, such as isEnabled, are ignored; only checking a folder or
            // choosing its import target generates the names again.
            if (e.PropertyName == nameof(RootSubFolder.ischecked) || e.PropertyName == nameof(RootSubFolder.selimporttoFolderOption))
            {
                generateNewFolderNames();
            }
        }
    }
}
