/*
 * Fills the About window on load with the product name, the assembly version and the licence text,
 * and opens two links in the system's default handler.
 */
using System.Diagnostics;
using System.Reflection;
using System.Windows;

namespace PelvoRo.View
{
    /// <summary>
    /// Product name and version, the licence, and the download links that the expiry message
    /// refers to.
    /// </summary>
    public partial class AboutBox : Window
    {
        public AboutBox()
        {
            InitializeComponent();
        }

        private void Window_Loaded(object sender, RoutedEventArgs e)
        {
            AssemblyName assemblyName = Assembly.GetExecutingAssembly().GetName();
            txbProduct.Text = System.Windows.Forms.Application.ProductName + " " + string.Format("v{0}.{1}.{2}.{3}", assemblyName.Version.Major, assemblyName.Version.Minor, assemblyName.Version.Build, assemblyName.Version.Revision);
            txtEULA.Text = App.EULA;
        }

        private void lnkProductPage_Click(object sender, RoutedEventArgs e)
        {
            Process.Start(LoginDialog.ProductPageUrl);
        }

        private void lnkDisk_Click(object sender, RoutedEventArgs e)
        {
            Process.Start(LoginDialog.DiskUrl);
        }
    }
}
