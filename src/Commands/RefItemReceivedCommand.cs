using BranoVex.ViewModels;
using System;
using System.Windows.Input;

namespace BranoVex.Commands
{
    /// <summary>
    /// Adds the list's incoming item, which the view sets before it executes this command.
    /// </summary>
    public class RefItemReceivedCommand : ICommand
    {
        private readonly RefItemListingViewModel _viewModel;

        public event EventHandler CanExecuteChanged { add { } remove { } }

        public RefItemReceivedCommand(RefItemListingViewModel viewModel)
        {
            _viewModel = viewModel;
        }

        public bool CanExecute(object parameter)
        {
            return true;
        }

        public void Execute(object parameter)
        {
            _viewModel.AddRefItem(_viewModel.incomingRefItem);
        }
    }
}
