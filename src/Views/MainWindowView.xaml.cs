using System;
using System.Collections;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.IO.Compression;
using System.Runtime.CompilerServices;
using System.Runtime.ConstrainedExecution;
using System.Runtime.ExceptionServices;
using System.Security;
using System.Security.Permissions;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using BranoVex.ViewModels;
using BranoVex.Models;
using System.Windows.Threading;

namespace BranoVex.Views
{
	/// <summary>
	/// Interaction logic for MainWindowView.xaml
	/// </summary>
	public partial class MainWindowView : Window
	{
		#region properties

		/// <summary>
		/// Replaced wholesale by the view model's ReferenceFolders each time the reference list
		/// drops down, so this initial collection only matters before the first open.
		/// </summary>
		IList<RootSubFolder> _items = new ObservableCollection<RootSubFolder>();
		#endregion

		#region constructors

		/// <summary>
		/// Default constructor
		/// </summary>
		public MainWindowView()
		{
			InitializeComponent();
		}
		#endregion

		#region methods

		/// <summary>
		/// Handles event when the refs are displayed/shown
		/// </summary>
		/// <param name="sender"></param>
		/// <param name="e"></param>
		private void comboRefs_DropDownOpened(object sender, EventArgs e)
		{
			// Requires the combo's DataContext to be a MainWindowViewModel; any other context
			// makes the cast yield null and this line throw.
			_items = (comboRefs.DataContext as MainWindowViewModel).ReferenceFolders;
		}

		/// <summary>
		/// Opens the reference priority dialog for the current reference folders
		/// </summary>
		/// <param name="sender"></param>
		/// <param name="e"></param>
		private void TextBlock_MouseRightButtonUp(object sender, MouseButtonEventArgs e)
		{
			// Direct cast, so a window DataContext that is not a MainWindowViewModel throws
			// InvalidCastException before the dialog opens.
			MainWindowViewModel viewModel = (MainWindowViewModel)this.DataContext;

			ObservableCollection<RootSubFolder> ListItems = viewModel.ReferenceFolders;

			RefPriorityView refWindow = new RefPriorityView();

			// The dialog gets the live ReferenceFolders collection rather than _items.
			RefItemListingViewModel refs = new RefItemListingViewModel(ListItems);
			RefPriorityViewModel priView = new RefPriorityViewModel(refs);

			refWindow.DataContext = priView;
			// Modal: blocks this window until the priority dialog closes.
			refWindow.ShowDialog();
		}

		/// <summary>
		/// Opens the About dialog
		/// </summary>
		/// <param name="sender"></param>
		/// <param name="e"></param>
		private void btnAbout_Click(object sender, RoutedEventArgs e)
		{
			AboutView about = new AboutView();
			about.Owner = this;
			about.ShowDialog();
		}
		#endregion
	}
}
