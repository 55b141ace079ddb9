using System;
using System.Windows;

namespace BranoVex.Views
{
    public partial class AboutView : Window
    {
        public AboutView()
        {
            InitializeComponent();
        }

        /// <summary>
        /// Filled on Initialized, before the first layout, so SizeToContent measures the final
        /// text.
        /// </summary>
        private void Window_Initialized(object sender, EventArgs e)
        {
            AssemblyInfo ai = new AssemblyInfo();

            lblName.Content = ai.Title;
            lblVersion.Content = "Version " + ai.AssemblyVersion;
            lblCopyright.Content = ai.Copyright;
            lblCompany.Content = ai.Company;
            txtBlockDesc.Text = ai.Description;
        }
    }
}
