using BranoVex.ViewModels;
using System;
using System.Windows.Input;

namespace BranoVex.Commands
{
    /// <summary>
    /// Removes the list's removed item, which the view sets before it executes this command.
    /// </summary>
    public class RefItemRemovedCommand : ICommand
    {
        private readonly RefItemListingViewModel _viewModel;

        public event EventHandler CanExecuteChanged { add { } remove { } }

        public RefItemRemovedCommand(RefItemListingViewModel viewModel)
        {
            _viewModel = viewModel;
        }

        public bool CanExecute(object parameter)
        {
            return true;
        }

        public void Execute(object parameter)
        {
            _viewModel.RemoveRefItem(_viewModel.RemovedRefItem);
        }
    }
}
