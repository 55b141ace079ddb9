/*
 * Lets items be dragged within a ListView, out of it and back into it, and reports each move to
 * bound commands. Each handler passes data the same way. It first writes the dragged or target
 * object into a dependency property that binds two-way by default. It then runs the matching
 * command with a null parameter, so the bound owner reads the values from the properties it has
 * bound. A drag starts when the mouse moves over an item. Dragging over the list asks for an add,
 * dragging over an item asks for an insert at that item, and leaving the list's area asks for a
 * removal.
 */
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Media;

namespace BranoVex.Views
{
    public partial class RefItemListingView : UserControl
    {
        public RefItemListingView()
        {
            InitializeComponent();
        }

        #region Properties

        #region IncomingRefItem (Incoming)
        /// <summary>
        /// Holds the item being added by a drop. It is written just before RefItemDropCommand runs,
        /// and only when that command can execute.
        /// </summary>
        public static readonly DependencyProperty IncomingRefItemProperty =
                DependencyProperty.Register("IncomingRefItem", typeof(object),
                typeof(RefItemListingView),
                new FrameworkPropertyMetadata(null, FrameworkPropertyMetadataOptions.BindsTwoWayByDefault));

        public object IncomingRefItem
        {
            get => GetValue(IncomingRefItemProperty);
            set => SetValue(IncomingRefItemProperty, value);
        }
        #endregion

        #region RemovedRefItem (Outgoing)
        /// <summary>
        /// Holds the dragged item once it leaves the list. It is written just before
        /// RefItemRemovedCommand runs.
        /// </summary>
        public static readonly DependencyProperty RemovedRefItemProperty =
                DependencyProperty.Register("RemovedRefItem", typeof(object),
                typeof(RefItemListingView),
                new FrameworkPropertyMetadata(null, FrameworkPropertyMetadataOptions.BindsTwoWayByDefault));

        public object RemovedRefItem
        {
            get => GetValue(RemovedRefItemProperty);
            set => SetValue(RemovedRefItemProperty, value);
        }
        #endregion

        #region RefItemDropCommand
        /// <summary>
        /// Runs with a null parameter. Its CanExecute(null) also decides whether IncomingRefItem is
        /// written at all.
        /// </summary>
        public static readonly DependencyProperty RefItemDropCommandProperty =
            DependencyProperty.Register("RefItemDropCommand",
                typeof(ICommand),
                typeof(RefItemListingView),
                new PropertyMetadata(null));

        public ICommand RefItemDropCommand
        {
            get => (ICommand)GetValue(RefItemDropCommandProperty);
            set => SetValue(RefItemDropCommandProperty, value);
        }
        #endregion

        #region RefItemRemovedCommand
        /// <summary>
        /// Runs with a null parameter after RemovedRefItem has been set.
        /// </summary>
        public static readonly DependencyProperty RefItemRemovedCommandProperty =
            DependencyProperty.Register("RefItemRemovedCommand",
                typeof(ICommand),
                typeof(RefItemListingView),
                new PropertyMetadata(null));

        public ICommand RefItemRemovedCommand
        {
            get => (ICommand)GetValue(RefItemRemovedCommandProperty);
            set => SetValue(RefItemRemovedCommandProperty, value);
        }
        #endregion

        #region RefItemInsertedCommand
        /// <summary>
        /// When CanExecute(null) is false, neither TargetRefItem nor InsertedRefItem changes.
        /// </summary>
        public static readonly DependencyProperty RefItemInsertedCommandProperty =
            DependencyProperty.Register("RefItemInsertedCommand",
                typeof(ICommand),
                typeof(RefItemListingView),
                new PropertyMetadata(null));

        public ICommand RefItemInsertedCommand
        {
            get => (ICommand)GetValue(RefItemInsertedCommandProperty);
            set => SetValue(RefItemInsertedCommandProperty, value);
        }
        #endregion

        #region InsertedRefItem (Incoming)
        /// <summary>
        /// Holds the dragged item while it is over another item, paired with TargetRefItem.
        /// </summary>
        public static readonly DependencyProperty InsertedRefItemProperty =
                DependencyProperty.Register("InsertedRefItem", typeof(object),
                typeof(RefItemListingView),
                new FrameworkPropertyMetadata(null, FrameworkPropertyMetadataOptions.BindsTwoWayByDefault));

        public object InsertedRefItem
        {
            get => GetValue(InsertedRefItemProperty);
            set => SetValue(InsertedRefItemProperty, value);
        }
        #endregion

        #region TargetRefItem (Incoming)
        /// <summary>
        /// Holds the item under the pointer, taken from that item's DataContext.
        /// </summary>
        public static readonly DependencyProperty TargetRefItemProperty =
                DependencyProperty.Register("TargetRefItem", typeof(object),
                typeof(RefItemListingView),
                new FrameworkPropertyMetadata(null, FrameworkPropertyMetadataOptions.BindsTwoWayByDefault));

        public object TargetRefItem
        {
            get => GetValue(TargetRefItemProperty);
            set => SetValue(TargetRefItemProperty, value);
        }
        #endregion

        #endregion //Properties

        private void listView_DragLeave(object sender, DragEventArgs e)
        {
            // The event counts as leaving the list only when the hit test at the pointer finds
            // nothing of lvItems. Otherwise the event is ignored.
            HitTestResult hitTestResult = VisualTreeHelper.HitTest(lvItems, e.GetPosition(lvItems));
            if (hitTestResult is null)
            {
                if (RefItemRemovedCommand?.CanExecute(null) ?? false)
                {
                    // This is set before Execute so the command sees the item that left.
                    RemovedRefItem = e.Data.GetData(DataFormats.Serializable);
                    RefItemRemovedCommand?.Execute(null);
                }
            }
        }

        private void listView_DragOver(object sender, DragEventArgs e)
        {
            // DragOver fires repeatedly while the pointer moves, so the drop command may run many
            // times during one drag.
            var refItem = e.Data.GetData(DataFormats.Serializable);
            AddRefItem(refItem);
        }

        #region Support Methods

        /// <summary>
        /// Shared by the list's DragOver and by the fallback after a drag that ends with no effect.
        /// </summary>
        private void AddRefItem(object refItem)
        {
            if (RefItemDropCommand?.CanExecute(null) ?? false)
            {
                IncomingRefItem = refItem;
                RefItemDropCommand.Execute(null);
            }
        }
        #endregion

        #region ListViewItem events

        private void ListViewItem_MouseMove(object sender, MouseEventArgs e)
        {
            // Each mouse move with the left button held starts a drag. The drag carries the item's
            // DataContext under the Serializable format.
            if (e.LeftButton == MouseButtonState.Pressed && sender is FrameworkElement fe)
            {
                var refItem = fe.DataContext;
                // DoDragDrop blocks until the drag ends, then returns the effect the drop target
                // chose.
                var result = DragDrop.DoDragDrop(fe, new DataObject(DataFormats.Serializable, refItem), DragDropEffects.Move);
                // A result of None means no target accepted the Move. The item then goes through
                // AddRefItem, so the drop command is asked to add it back after a DragLeave may
                // have removed it.
                if (result == DragDropEffects.None)
                {
                    AddRefItem(refItem);
                }
            }
        }

        private void ListViewItem_DragOver(object sender, DragEventArgs e)
        {
            // The command runs even when sender is not a FrameworkElement. In that case both
            // properties keep their previous values.
            if (RefItemInsertedCommand?.CanExecute(null) ?? false)
            {
                if (sender is FrameworkElement fe)
                {
                    // Both values are set ahead of Execute so the command can read the target and
                    // the item being inserted.
                    TargetRefItem = fe.DataContext;
                    InsertedRefItem = e.Data.GetData(DataFormats.Serializable);
                }
                RefItemInsertedCommand.Execute(null);
            }
        }
        #endregion //ListViewItem events
    }
}
