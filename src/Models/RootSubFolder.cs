using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.ComponentModel;
using PropertyChanged;

namespace BranoVex.Models
{
    /// <summary>
    /// A top-level folder of the zip, the index or the ProjectWise project. subItems is keyed by the
    /// upper-cased relative path of each file.
    /// </summary>
    public class RootSubFolder : INotifyPropertyChanged
    {
        public event PropertyChangedEventHandler PropertyChanged;

        public string folderName { get; set; }
        public string folderPath { get; set; }
        public bool ischecked { get; set; }
        public bool isEnabled { get; set; }
        public bool isImportFolder { get; set; }
        public int PWFolderID { get; set; }
        public int FolderNum { get; set; }
        public string FolderType { get; set; } = "";
        public string FolderOwnerName { get; set; } = "";
        public FolderOwner owner { get; set; } = new FolderOwner();

        public Dictionary<string, FileItem> subItems { get; set; } = new Dictionary<string, FileItem>();
        public List<FolderItem> subFolders { get; set; } = new List<FolderItem>();

        public ObservableCollection<importToFolderOption> importtoFolderOptions { get; set; } = new ObservableCollection<importToFolderOption>();

        /// <summary>
        /// Notifies even when the same option is assigned again, which is how the view is
        /// refreshed.
        /// </summary>
        [DoNotCheckEquality]
        public importToFolderOption selimporttoFolderOption { get; set; }

        public bool isRefChecked { get; set; }
        public string RefDisplayName { get; set; }
    }
}
