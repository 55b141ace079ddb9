/*
 * A folder of an import. It holds its child items in an observable collection, so a bound view
 * sees added or removed ones, and keeps its ProjectWise fields.
 */
using System.Collections.ObjectModel;

namespace BranoVex.Models
{
    public class FolderItem : Item
    {
        public ObservableCollection<Item> Items { get; set; } = new ObservableCollection<Item>();
        public int PWFolderID { get; set; }
        public string PWRootFolderName { get; set; }
        public string PWRelPath { get; set; }
        public bool isCreated { get; set; }
        public bool alreadyExists { get; set; }
    }
}
