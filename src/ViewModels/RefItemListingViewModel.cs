/*
 * Holds a bindable ObservableCollection of RootSubFolder items and offers methods to add, remove
 * and reorder items in it. Each property setter raises PropertyChanged with its own name so that
 * bound views refresh. The four item properties (insertedRefItem, targetRefItem, incomingRefItem
 * and RemovedRefItem) hold the items taking part in a drag, drop or removal. The constructor
 * creates the three commands and passes each one this instance.
 */
using BranoVex.Commands;
using BranoVex.Models;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Linq;
using System.Windows.Input;

namespace BranoVex.ViewModels
{
    public class RefItemListingViewModel : INotifyPropertyChanged
    {
        public event PropertyChangedEventHandler PropertyChanged;
        public void OnPropertyChanged(string propertyName)
        {
            // Subscribers are checked first because raising an event that has no handlers would
            // throw a NullReferenceException.
            if (PropertyChanged != null)
                PropertyChanged(this, new PropertyChangedEventArgs(propertyName));
        }

        private ObservableCollection<RootSubFolder> _RefItems;
        public ObservableCollection<RootSubFolder> RefItems
        {
            get
            {
                return _RefItems;
            }
            set
            {
                // Replacing the collection raises a change for RefItems; adds, removes and moves
                // inside the collection are reported by ObservableCollection itself.
                _RefItems = value;
                OnPropertyChanged("RefItems");
            }
        }
    
        private RootSubFolder _insertedRefItem;
        public RootSubFolder insertedRefItem
        {
            get { return _insertedRefItem; }
            set {
                _insertedRefItem = value;
                OnPropertyChanged("insertedRefItem");
            }

        }
        private RootSubFolder _targetRefItem;
        public RootSubFolder targetRefItem
        {
            get { return _targetRefItem; }
            set { 
                _targetRefItem = value; 
                OnPropertyChanged("targetRefItem");
            }

        }
        private RootSubFolder _incomingRefItem;
        public RootSubFolder incomingRefItem
        {
            get { return _incomingRefItem; }
            set { 
                _incomingRefItem = value;
                OnPropertyChanged("incomingRefItem");
            }

        }
        private RootSubFolder _RemovedRefItem;
        public RootSubFolder RemovedRefItem
        {
            get { return _RemovedRefItem; }
            set { 
                _RemovedRefItem = value;
                OnPropertyChanged("RemovedRefItem");
            }

        }
        public ICommand RefItemReceivedCommand
        {
            get;
        }
        public ICommand RefItemRemovedCommand
        {
            get;
        }

        public ICommand refItemInsertedCommand
        {
            get;
        }

        public RefItemListingViewModel(ObservableCollection<RootSubFolder> refitems)
        {
            // The property now holds the caller's own collection, so changes made here show up
            // wherever that collection is used.
            RefItems = refitems;
            RefItemReceivedCommand = new RefItemReceivedCommand(this);
            RefItemRemovedCommand = new RefItemRemovedCommand(this);
            refItemInsertedCommand = new RefItemInsertedCommand(this);
        }

        public void AddRefItem(RootSubFolder item)
        {
            // An item already in the list is skipped, so adding the same item twice through this
            // method leaves one copy.
            if(!RefItems.Contains(item))
            RefItems.Add(item);
        }
        public void RemoveRefItem(RootSubFolder removeditem)
        {
            // If the item is not in the list, Remove returns false and nothing changes.
            RefItems.Remove(removeditem);
        }
        public void InsertRefItem(RootSubFolder insertedRefitem, RootSubFolder targetRefitem)
        {
            // Dropping an item onto itself does nothing.
            if (insertedRefitem != targetRefitem)
            {
                int insertedRefFolderIdx = RefItems.IndexOf(insertedRefitem);
                int targettedRefFolderIdx = RefItems.IndexOf(targetRefitem);

                // If either item is missing, the list is left as it is. Move takes the item out
                // and puts it at the target's old index; for [A,B,C], moving A (0) to C (2) gives
                // [B,C,A].
                if (insertedRefFolderIdx != -1 && targettedRefFolderIdx != -1)
                    RefItems.Move(insertedRefFolderIdx, targettedRefFolderIdx);
            }
        }

    }
}
