/*
 * Links a RefItemListingViewModel, given once in the constructor, to a separate ReferenceFolders
 * collection that starts empty and raises PropertyChanged when it is replaced.
 */
using BranoVex.Commands;
using BranoVex.Models;
using BranoVex.Views;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Windows;

namespace BranoVex.ViewModels
{
    public class RefPriorityViewModel : INotifyPropertyChanged
    {
        public event PropertyChangedEventHandler PropertyChanged;
        public void OnPropertyChanged(string propertyName)
        {
            if (PropertyChanged != null)
                PropertyChanged(this, new PropertyChangedEventArgs(propertyName));
        }

        /// <summary>
        /// Get-only, so it is set only in the constructor.
        /// </summary>
        public RefItemListingViewModel RefitemListVM { get; }

        /// <summary>
        /// Starts as an empty collection so that bindings see a list before anything is assigned.
        /// </summary>
        private ObservableCollection<RootSubFolder> _ReferenceFolders = new ObservableCollection<RootSubFolder>();

        public ObservableCollection<RootSubFolder> ReferenceFolders
        {
            get
            {
                return _ReferenceFolders;
            }
            set { 
                _ReferenceFolders = value;
                OnPropertyChanged("ReferenceFolders");
            }
        }

        /// <summary>
        /// ReferenceFolders is not connected to the listing's RefItems, so the two collections
        /// change independently.
        /// </summary>
        public RefPriorityViewModel(RefItemListingViewModel refitemListVM)
        {
            this.RefitemListVM = refitemListVM;
        }

    }
}
