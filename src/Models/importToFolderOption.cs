using System.ComponentModel;

namespace BranoVex.Models
{
    /// <summary>
    /// One choice of where a zip root folder is imported to. newfolderName is the generated name
    /// of a "New Folder" choice, and notifies the view when it is generated anew.
    /// </summary>
    public class importToFolderOption : INotifyPropertyChanged
    {
        public event PropertyChangedEventHandler PropertyChanged;

        public string folderName { get; set; }
        public string newfolderName { get; set; }
    }
}
