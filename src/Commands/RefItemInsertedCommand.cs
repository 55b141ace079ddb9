using BranoVex.ViewModels;
using System;
using System.Windows.Input;

namespace BranoVex.Commands
{
    /// <summary>
    /// Moves the list's inserted item to the place of its target item, both set by the view before
    /// it executes this command.
    /// </summary>
    public class RefItemInsertedCommand : ICommand
    {
        private readonly RefItemListingViewModel _viewModel;

        public event EventHandler CanExecuteChanged { add { } remove { } }

        public RefItemInsertedCommand(RefItemListingViewModel viewModel)
        {
            _viewModel = viewModel;
        }

        public bool CanExecute(object parameter)
        {
            return true;
        }

        public void Execute(object parameter)
        {
            _viewModel.InsertRefItem(_viewModel.insertedRefItem, _viewModel.targetRefItem);
        }
    }
}
