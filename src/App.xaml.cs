/*
 * Holds app-wide constants and the lazily read license text, and drives startup. A modal login
 * dialog decides whether the main window opens or the application shuts down. Any unhandled
 * exception on the UI thread is shown in a message box.
 */
using System;
using System.IO;
using System.Text;
using System.Windows;
using System.Windows.Resources;
using System.Windows.Threading;

namespace PelvoRo
{
    public partial class App : Application
    {
        public const string DIRPREFIX = "WXLog - 附件";
        public const string POSTFIX = "zdf";
        public const string RAWDB = "我的日记本.sdf";
        public const string DATADIR = "H:\\编程\\C#\\工程\\Z Product\\WXLog\\";

        private static string _EULA;

        /// <summary>
        /// Reads the license text once from the relative resource and caches it. Encoding.Default
        /// decodes with the system's ANSI code page. On failure the exception is shown and an empty
        /// string is cached, so later calls neither retry nor show the box again.
        /// </summary>
        public static string EULA
        {
            get
            {
                if (_EULA == null)
                {
                    try
                    {
                        StreamResourceInfo info = Application.GetResourceStream(new Uri("./许可协议.txt", UriKind.Relative));
                        StreamReader reader = new StreamReader(info.Stream, Encoding.Default);
                        _EULA = reader.ReadToEnd();
                    }
                    catch (Exception ex)
                    {
                        MessageBox.Show(ex.ToString(), "EULA", MessageBoxButton.OK, MessageBoxImage.Hand);
                        _EULA = string.Empty;
                    }
                }
                return _EULA;
            }
        }

        private void Application_Startup(object sender, StartupEventArgs e)
        {
            View.LoginDialog loginDialog = new View.LoginDialog();
            // Only a true result opens the main window; false, or null from a dialog closed
            // without a result, shuts the application down.
            if (loginDialog.ShowDialog() == true)
            {
                View.MainView mainView = new View.MainView();
                mainView.Show();
                return;
            }
            Shutdown();
        }

        private void Application_DispatcherUnhandledException(object sender, DispatcherUnhandledExceptionEventArgs e)
        {
            MessageBox.Show(e.Exception.ToString(), System.Windows.Forms.Application.ProductName, MessageBoxButton.OK, MessageBoxImage.Hand);
        }
    }
}
