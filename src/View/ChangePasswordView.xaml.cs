using System;
using System.Data.SqlServerCe;
using System.Deployment.Application;
using System.Windows;
using PelvoRo.DataLogical;
using PelvoRo.Properties;

namespace PelvoRo.View
{
    /// <summary>
    /// Re-keys the diary with a new password. On success the dialog returns true and MainView
    /// shuts the program down.
    /// </summary>
    public partial class ChangePasswordView : Window
    {
        public ChangePasswordView()
        {
            InitializeComponent();
        }

        private void btnOK_Click(object sender, RoutedEventArgs e)
        {
            if (pwbOld.Password != Z_Connection.LoginPassword)
            {
                MessageBox.Show("原密码不正确！", Title, MessageBoxButton.OK, MessageBoxImage.Exclamation);
                pwbOld.Focus();
                return;
            }
            if (pwbNew.Password != pwbConfirm.Password)
            {
                MessageBox.Show("两次输入的新密码不一致！", Title, MessageBoxButton.OK, MessageBoxImage.Exclamation);
                pwbConfirm.Focus();
                return;
            }

            try
            {
                lock (Z_Connection.Entities) Z_Connection.Entities.SaveChanges();
                // Compacting in place, with an empty destination Data Source, writes the diary
                // again under the new password.
                SqlCeEngine engine = new SqlCeEngine(string.Format("Data Source={0}\\{1};Password={2}",
                    ApplicationDeployment.CurrentDeployment.DataDirectory, App.RAWDB, pwbOld.Password));
                engine.Compact(string.Format("Data Source=;Password={0}", pwbNew.Password));
                // The remembered password is the old one, so it no longer opens the diary.
                Settings.Default.loginPassword = string.Empty;
                // Reopened so that the saves made on shutdown use the new password.
                Z_Connection.Initialize(pwbNew.Password);
                DialogResult = true;
            }
            catch (Exception ex)
            {
                MessageBox.Show(ex.ToString(), Title, MessageBoxButton.OK, MessageBoxImage.Error);
            }
        }
    }
}
