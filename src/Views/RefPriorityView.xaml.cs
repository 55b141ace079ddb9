/*
 * Sets up the window's XAML-defined content and adds no behavior of its own.
 */
using System.Windows;

namespace BranoVex.Views
{
    public partial class RefPriorityView : Window
    {
        public RefPriorityView()
        {
            InitializeComponent();
        }
    }
}
