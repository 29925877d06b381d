/*
 * Gates the application behind a password: the dialog first tries a password saved in user
 * settings, then manual entries, and closes with DialogResult true once Z_Connection.Initialize
 * accepts one. Before a manual login, a date check compares today with a fixed expiry date and
 * with the last login date stored in settings. Saved passwords are encrypted per Windows user with
 * DPAPI and stored as Base64. The dialog can also copy a chosen diary file over the local database
 * and load a configuration file.
 */
using System;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Security.Cryptography;
using System.Text;
using System.Windows;
using System.Windows.Input;
using System.Windows.Media;
using System.Windows.Threading;
using PelvoRo.Component;
using PelvoRo.DataLogical;
using PelvoRo.Properties;

namespace PelvoRo.View
{
    public partial class LoginDialog : Window
    {
        private const string HomePageUrl = "http://www.diarysoft.example";
        internal const string ProductPageUrl = "http://www.diarysoft.example/pd.jsp?id=7";
        internal const string DiskUrl = "http://diarysoft-disk.example";

        /// <summary>
        /// Failed manual attempts since the last lockout; the third one disables the login button.
        /// </summary>
        private int m_times;
        /// <summary>
        /// Seconds left in the lockout countdown; restored to 10 when the countdown ends.
        /// </summary>
        private int m_secondCount = 10;
        /// <summary>
        /// Ticks once a second while the login button is locked.
        /// </summary>
        private DispatcherTimer m_counter = new DispatcherTimer();

        public string LoginPassword { get; private set; }

        public LoginDialog()
        {
            InitializeComponent();
            m_counter.Interval = new TimeSpan(0, 0, 1);
            m_counter.Tick += new EventHandler(dispatcherCounter_Tick);
        }

        /// <summary>
        /// Clearing the saved password comes first, so a suppressed or date-suspect setting never
        /// reaches the auto-login below.
        /// </summary>
        private void Window_Loaded(object sender, RoutedEventArgs e)
        {
            SuppressRememberPassword();
            // On Windows Vista and later the frame is extended into glass; if that reports
            // failure, a plain white background is used instead.
            if (Environment.OSVersion.Version.Major >= 6 && !VistaGlassHelper.ExtendGlass(this, -1, -1, -1, -1))
            {
                Background = Brushes.White;
            }

            AssemblyName assemblyName = Assembly.GetExecutingAssembly().GetName();
            Title = Title + string.Format("v{0}.{1}.{2}.{3}", assemblyName.Version.Major, assemblyName.Version.Minor, assemblyName.Version.Build, assemblyName.Version.Revision);

            string savedPassword = Settings.Default.loginPassword;
            if (!string.IsNullOrEmpty(savedPassword))
            {
                savedPassword = UnprotectPassword(savedPassword);
            }
            // A value that fails to decrypt comes back null and skips auto-login; a successful
            // Initialize closes the dialog at once.
            if (!string.IsNullOrEmpty(savedPassword) && Z_Connection.Initialize(savedPassword))
            {
                DialogResult = true;
                return;
            }
            pwbPassword.Focus();
        }

        private void btnLogin_Click(object sender, RoutedEventArgs e)
        {
            // A failed date check closes the dialog with false, which makes App shut down.
            if (!CheckLoginDate())
            {
                DialogResult = false;
                return;
            }

            if (Z_Connection.Initialize(pwbPassword.Password))
            {
                // Only a non-empty password with the box checked is stored; otherwise any earlier
                // saved password is wiped. The setting is saved either way.
                if (ckbRemember.IsChecked == true && !string.IsNullOrEmpty(pwbPassword.Password))
                {
                    Settings.Default.loginPassword = ProtectPassword(pwbPassword.Password);
                }
                else
                {
                    Settings.Default.loginPassword = string.Empty;
                }
                Settings.Default.Save();
                DialogResult = true;
                return;
            }

            pwbPassword.Password = "";
            pwbPassword.Focus();
            // Only the third consecutive failure triggers the lockout; the counter resets when the
            // countdown ends.
            m_times++;
            if (m_times == 3)
            {
                btnLogin.IsEnabled = false;
                m_counter.Start();
            }
        }

        /// <summary>
        /// Encrypts with DPAPI in CurrentUser scope, so only the same Windows user can decrypt it,
        /// and Base64-encodes the bytes for the string setting.
        /// </summary>
        internal static string ProtectPassword(string password)
        {
            byte[] data = ProtectedData.Protect(Encoding.UTF8.GetBytes(password), null, DataProtectionScope.CurrentUser);
            return Convert.ToBase64String(data);
        }

        /// <summary>
        /// Returns null instead of throwing when the stored text is not valid Base64 or cannot be
        /// decrypted, e.g. settings copied from another user account.
        /// </summary>
        private static string UnprotectPassword(string stored)
        {
            try
            {
                byte[] data = ProtectedData.Unprotect(Convert.FromBase64String(stored), null, DataProtectionScope.CurrentUser);
                return Encoding.UTF8.GetString(data);
            }
            catch (FormatException)
            {
                return null;
            }
            catch (CryptographicException)
            {
                return null;
            }
        }

        /// <summary>
        /// The predecrement shows 9, 8, ... down to 0 on the button. At 0, after ten ticks, the
        /// button is re-enabled, both counters reset and the original caption is restored.
        /// </summary>
        private void dispatcherCounter_Tick(object sender, EventArgs e)
        {
            btnLogin.Content = string.Format("登录({0})", --m_secondCount);
            if (m_secondCount == 0)
            {
                btnLogin.IsEnabled = true;
                m_times = 0;
                m_secondCount = 10;
                m_counter.Stop();
                btnLogin.Content = "登录(_L)";
            }
        }

        private void txbIxnoLio_MouseUp(object sender, MouseButtonEventArgs e)
        {
            Process.Start(HomePageUrl);
        }

        private void btnLoadDB_Click(object sender, RoutedEventArgs e)
        {
            System.Windows.Forms.OpenFileDialog dialog = new System.Windows.Forms.OpenFileDialog();
            dialog.Filter = string.Format("日记本和程序配置文件|*.{0};*.ini", App.POSTFIX);
            dialog.InitialDirectory = Settings.Default.AttachmentFolder;
            dialog.Title = "载入电子日记本或程序配置";
            dialog.Multiselect = true;
            if (dialog.ShowDialog() != System.Windows.Forms.DialogResult.OK)
                return;

            string dbFile;
            string configFile;
            try
            {
                // SingleOrDefault throws if two selected files share an extension, which the catch
                // reports before returning; a missing file type yields null.
                dbFile = dialog.FileNames.SingleOrDefault(x => x.EndsWith("." + App.POSTFIX, StringComparison.OrdinalIgnoreCase));
                configFile = dialog.FileNames.SingleOrDefault(x => x.EndsWith(".ini", StringComparison.OrdinalIgnoreCase));
            }
            catch (Exception ex)
            {
                MessageBox.Show(ex.Message, "选择文件有误", MessageBoxButton.OK, MessageBoxImage.Hand);
                return;
            }

            // loadMode encodes the selection: 0 nothing usable, 1 diary only, 2 configuration
            // only, 3 both.
            int loadMode;
            string question;
            if (string.IsNullOrEmpty(dbFile) && string.IsNullOrEmpty(configFile))
            {
                loadMode = 0;
                question = "";
            }
            else if (!string.IsNullOrEmpty(dbFile) && string.IsNullOrEmpty(configFile))
            {
                loadMode = 1;
                question = "即将覆盖当前的日记本，确定继续？";
            }
            else if (string.IsNullOrEmpty(dbFile) && !string.IsNullOrEmpty(configFile))
            {
                loadMode = 2;
                question = "即将覆盖当前的程序配置，确定继续？";
            }
            else
            {
                loadMode = 3;
                question = "即将覆盖当前的日记本和程序配置，确定继续？";
            }

            if (loadMode == 0)
                return;

            if (MessageBox.Show(question, "载入", MessageBoxButton.OKCancel, MessageBoxImage.Question) == MessageBoxResult.Cancel)
                return;

            switch (loadMode)
            {
                case 1:
                    if (!LoadDB(dbFile))
                    {
                        MessageBox.Show("载入日记本失败！", "载入数据库", MessageBoxButton.OK, MessageBoxImage.Exclamation);
                    }
                    break;
                case 2:
                    if (!Z_Connection.ReadConfiguration(configFile))
                    {
                        MessageBox.Show("载入程序配置失败！", "载入配置文件", MessageBoxButton.OK, MessageBoxImage.Exclamation);
                    }
                    break;
                // Both steps run and report independently, so the configuration is still loaded
                // when copying the diary fails.
                case 3:
                    if (!LoadDB(dbFile))
                    {
                        MessageBox.Show("载入日记本失败！", "载入数据库和配置文件", MessageBoxButton.OK, MessageBoxImage.Exclamation);
                    }
                    if (!Z_Connection.ReadConfiguration(configFile))
                    {
                        MessageBox.Show("载入程序配置失败！", "载入数据库和配置文件", MessageBoxButton.OK, MessageBoxImage.Exclamation);
                    }
                    break;
            }
            pwbPassword.Focus();
        }

        /// <summary>
        /// Overwrites the database file in the ClickOnce data directory with the chosen file; copy
        /// errors are shown and turned into false.
        /// </summary>
        private bool LoadDB(string backupDB)
        {
            string target = System.Deployment.Application.ApplicationDeployment.CurrentDeployment.DataDirectory + "\\" + App.RAWDB;
            try
            {
                File.Copy(backupDB, target, true);
                return true;
            }
            catch (Exception ex)
            {
                MessageBox.Show(ex.Message, "LoadDB", MessageBoxButton.OK, MessageBoxImage.Hand);
                return false;
            }
        }

        private void pwbPassword_KeyDown(object sender, KeyEventArgs e)
        {
            // Enter acts like the login button only while the button is enabled, so the lockout
            // also blocks the keyboard.
            if (e.Key == Key.Return && btnLogin.IsEnabled)
            {
                btnLogin_Click(sender, null);
            }
        }

        /// <summary>
        /// Returns true only before the expiry date and when the stored last login date is not
        /// later than today. Past expiry, it records today and offers the two download links
        /// through an input box: "1" or "2" opens one, empty input does nothing, anything else
        /// shows an error. It then returns false.
        /// </summary>
        private bool CheckLoginDate()
        {
            DateTime expiryDate = new DateTime(2016, 1, 1);
            if (DateTime.Today >= expiryDate)
            {
                Settings.Default.loginDate = DateTime.Today;
                Settings.Default.Save();
                string message = string.Format("本软件的有效期已过，请通过以下链接之一下载新版本的软件：\n\n{0}：{1}\n{2}：{3}", "1.产品主页", ProductPageUrl, "2.千易网盘", DiskUrl);
                string input = Microsoft.VisualBasic.Interaction.InputBox(message, "更新软件", "", -1, -1);
                switch (input)
                {
                    case "":
                        break;
                    case "1":
                        Process.Start(ProductPageUrl);
                        break;
                    case "2":
                        Process.Start(DiskUrl);
                        break;
                    default:
                        MessageBox.Show("输入的序号无效！", "更新软件", MessageBoxButton.OK, MessageBoxImage.Exclamation);
                        break;
                }
                return false;
            }

            // Stores today as the last login, so turning the clock back afterwards leaves a stored
            // date later than today and fails this check. A warning appears when three or fewer
            // days remain, e.g. two days before expiry gives Days = 2.
            if (Settings.Default.loginDate <= DateTime.Today)
            {
                Settings.Default.loginDate = DateTime.Today;
                Settings.Default.Save();
                if ((expiryDate - DateTime.Today).Days <= 3)
                {
                    MessageBox.Show(string.Format("本软件将于{0:D}到期，请到相关链接更新软件！\n具体链接可参见程序的【关于】对话框。", expiryDate), "到期提醒", MessageBoxButton.OK, MessageBoxImage.Exclamation);
                }
                return true;
            }

            MessageBox.Show("请勿提前操作系统的日期！", System.Windows.Forms.Application.ProductName, MessageBoxButton.OK, MessageBoxImage.Hand);
            return false;
        }

        /// <summary>
        /// From a fixed date on, the saved password is cleared and remembering is disabled. The
        /// password is also cleared when the stored last login date lies after today. These changes
        /// stay in memory until a later Save.
        /// </summary>
        private void SuppressRememberPassword()
        {
            DateTime suppressDate = new DateTime(2015, 12, 29);
            if (DateTime.Today >= suppressDate)
            {
                Settings.Default.loginPassword = null;
                ckbRemember.IsEnabled = false;
            }
            if (Settings.Default.loginDate > DateTime.Today)
            {
                Settings.Default.loginPassword = null;
            }
        }
    }
}
