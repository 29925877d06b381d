/*
 * Holds the program's single Entity Framework context for a password-protected SQL Server CE file
 * in the ClickOnce data directory, together with its root tags and a version byte kept in
 * ByteFields row 1. Initialize must succeed before SaveAndBackupDB or UpdateDB run, since both use
 * Entities, which stays null until then. SaveAndBackupDB writes DBVersion back into the tracked
 * row, saves, then copies the database file to a manual or automatic backup location.
 * ReadConfiguration and SaveOrBackupConfiguration move user settings between Properties.Settings
 * and an INI file, with m_configVersion deciding which INI layout is read or written.
 */
using PelvoRo.Component;
using System;
using System.Collections.ObjectModel;
using System.Data.EntityClient;
using System.Deployment.Application;
using System.IO;
using System.Linq;
using System.Security.Cryptography;
using System.Windows;
using System.Windows.Threading;
using System.Data;

namespace PelvoRo.DataLogical
{
    public static class Z_Connection
    {
        #region Fields
        /// <summary>
        /// Shared by every method here and used as the lock object around SaveChanges.
        /// </summary>
        public static Entities Entities { get; private set; }
        /// <summary>
        /// Assigned only after the connection, root tags and version have all loaded, so a failed
        /// Initialize leaves the earlier value in place.
        /// </summary>
        public static String LoginPassword { get; private set; }
        private static ObservableCollection<Tag> _rootTags;
        #endregion

        #region Properties
        public static ObservableCollection<Tag> RootTags
        {
            get
            {
                // The collection is filled once in Initialize from tags with no parent; later
                // database changes do not reach it unless callers update it.
                return _rootTags;
            }
        }
        /// <summary>
        /// Mirrors ByteFields row 1: InitData reads it and WriteData writes it back before each
        /// save.
        /// </summary>
        public static Byte DBVersion { get; set; }
        /// <summary>
        /// INI layout version: ReadConfiguration overwrites it from the file and then resets it to
        /// 1, and SaveOrBackupConfiguration writes it out and uses it to choose the PhotoDuration
        /// section.
        /// </summary>
        private static Byte m_configVersion = 1;
        #endregion

        #region Methods
        /// <summary>
        /// Returns false after showing a message box on any failure, so callers must check the
        /// result before using Entities or RootTags.
        /// </summary>
        public static Boolean Initialize(String vPassword)
        {
            try
            {
                // The password goes straight into the provider connection string;
                // ApplicationDeployment.CurrentDeployment throws when the program is not
                // network-deployed, which lands in the general catch below.
                String realStr = String.Format(@"metadata=res://*/Z_Model.csdl|res://*/Z_Model.ssdl|res://*/Z_Model.msl;
provider=System.Data.SqlServerCe.4.0;provider connection string=
'Data Source={0}\{1};Password={2};Persist Security Info=True;'", ApplicationDeployment.CurrentDeployment.DataDirectory, "我的日记本.sdf", vPassword);
                Entities = new Entities(realStr);
                // The database is first opened when this query is enumerated by the
                // ObservableCollection constructor, so open failures surface here as
                // EntityException.
                var roots = from tag in Entities.Tags
                            where tag.Parent == null
                            select tag;
                _rootTags = new ObservableCollection<Tag>(roots);
                InitData();
                LoginPassword = vPassword;
                return true;
            }
            catch (EntityException)
            {
                // EntityException is reported with a password hint; any other failure shows the
                // full exception text.
                MessageBox.Show("连接数据库失败！请检查您的密码。", "连接数据库", MessageBoxButton.OK, MessageBoxImage.Warning);
                return false;
            }
            catch (Exception exp)
            {
                MessageBox.Show(exp.ToString(), "Initialize", MessageBoxButton.OK, MessageBoxImage.Error);
                return false;
            }
        }

        private static void InitData()
        {
            // Single throws unless exactly one row has Id 1, which Initialize turns into a false
            // result.
            DBVersion = Entities.ByteFields.Single(x => x.Id == 1).field;
        }

        private static void WriteData()
        {
            // This only changes the tracked entity; the value reaches the database on the next
            // SaveChanges, which is why SaveAndBackupDB calls this first.
            Entities.ByteFields.Single(x => x.Id == 1).field = DBVersion;
        }

        public static Boolean SaveAndBackupDB(String vMannualBackupPath = "")
        {
            try
            {
                WriteData();
                // Saving happens before the copy so the backup file includes these changes.
                lock (Entities) Entities.SaveChanges();
                String orginalPath = ApplicationDeployment.CurrentDeployment.DataDirectory + "\\" + "我的日记本.sdf";
                // A non-empty manual path takes precedence over AutoBackup; File.Copy with
                // overwrite true replaces an existing file.
                if (vMannualBackupPath != "")
                {
                    File.Copy(orginalPath, vMannualBackupPath, true);
                }
                else if (Properties.Settings.Default.AutoBackup && Directory.Exists(Properties.Settings.Default.AttachmentFolder))
                {
                    // The automatic copy goes into AttachmentFolder only when that folder exists;
                    // if AutoBackup is off or the folder is missing, no copy is made yet true is
                    // still returned.
                    String backupPath = String.Format(@"{0}\{1}", 
                        Properties.Settings.Default.AttachmentFolder, "我的日记本.zdf");
                    File.Copy(orginalPath, backupPath, true);
                }
                return true;
            }
            catch (Exception exp)
            {
                MessageBox.Show(exp.ToString(), "Backup", MessageBoxButton.OK, MessageBoxImage.Error);
                return false;
            }
        }

        /// <summary>
        /// Each typed setting is changed only when its value parses, so absent or malformed entries
        /// keep the current setting, while AttachmentFolder is always overwritten with whatever
        /// ReadData returns.
        /// </summary>
        public static Boolean ReadConfiguration(String iniFile)
        {
            try
            {
                IniHelper ini = new IniHelper(iniFile, false);
                // A failed TryParse sets m_configVersion to 0, so a file without a readable
                // ConfigVersion is handled with the version 0 layout.
                if (Byte.TryParse(ini.ReadData("Byte", "ConfigVersion"), out m_configVersion)) { }
                String str = ini.ReadData("String", "AttachmentFolder");
                Properties.Settings.Default.AttachmentFolder = str;
                // Version 0 files carry no BackgroundMusic entry, so the setting is cleared
                // instead of read.
                if (m_configVersion > 0)
                {
                    str = ini.ReadData("String", "BackgroundMusic");
                    Properties.Settings.Default.BackgroundMusic = str;
                }
                else
                {
                    Properties.Settings.Default.BackgroundMusic = String.Empty;
                }
                Boolean temp1;
                if (Boolean.TryParse(ini.ReadData("Boolean", "FirstDayOfWeek"), out temp1))
                {
                    Properties.Settings.Default.FirstDayOfWeek = temp1;
                }
                if (Boolean.TryParse(ini.ReadData("Boolean", "SwitchMode"), out temp1))
                {
                    Properties.Settings.Default.SwitchMode = temp1;
                }
                if (Boolean.TryParse(ini.ReadData("Boolean", "LoadOnLogin"), out temp1))
                {
                    Properties.Settings.Default.LoadOnLogin = temp1;
                }
                if (Boolean.TryParse(ini.ReadData("Boolean", "AutoBackup"), out temp1))
                {
                    Properties.Settings.Default.AutoBackup = temp1;
                }
                if (Boolean.TryParse(ini.ReadData("Boolean", "DefaultNewDay"), out temp1))
                {
                    Properties.Settings.Default.DefaultNewDay = temp1;
                }
                Byte temp2;
                if (Byte.TryParse(ini.ReadData("Byte", "TagFilterMode"), out temp2))
                {
                    Properties.Settings.Default.TagFilterMode = temp2;
                }
                if (Byte.TryParse(ini.ReadData("Byte", "PageSize"), out temp2))
                {
                    Properties.Settings.Default.PageSize = temp2;
                }

                float temp3;
                // The layouts differ in where PhotoDuration lives: the "Float" section for version
                // 0, the "Single" section from version 1.
                if (m_configVersion == 0)
                {
                    if (Single.TryParse(ini.ReadData("Float", "PhotoDuration"), out temp3))
                    {
                        Properties.Settings.Default.PhotoDuration = temp3;
                    }
                }
                else
                {
                    if (Single.TryParse(ini.ReadData("Single", "PhotoDuration"), out temp3))
                    {
                        Properties.Settings.Default.PhotoDuration = temp3;
                    }
                }
                if (Single.TryParse(ini.ReadData("Single", "MusicVolumn"), out temp3))
                {
                    Properties.Settings.Default.MusicVolumn = temp3;
                }

                DateTime temp4;
                if (DateTime.TryParse(ini.ReadData("DateTime", "StatisticsStartDate"), out temp4))
                {
                    Properties.Settings.Default.StatisticsStartDate = temp4;
                }
                if (DateTime.TryParse(ini.ReadData("DateTime", "FilterStartDate"), out temp4))
                {
                    Properties.Settings.Default.FilterStartDate = temp4;
                }
                if (DateTime.TryParse(ini.ReadData("DateTime", "FilterEndDate"), out temp4))
                {
                    Properties.Settings.Default.FilterEndDate = temp4;
                }

                // After reading either layout, the version returns to 1 so the next save writes
                // the current layout.
                m_configVersion = 1;
                return true;
            }
            catch (Exception exp)
            {
                MessageBox.Show(exp.ToString(), "ReadConfiguration", MessageBoxButton.OK, MessageBoxImage.Error);
                return false;
            }
        }

        /// <summary>
        /// Settings are saved before any INI work, so a false result can still mean the settings
        /// were stored; false also comes back when no INI is written at all.
        /// </summary>
        public static Boolean SaveOrBackupConfiguration(String vMannualIniPath = "")
        {
            Properties.Settings.Default.Save();
            Boolean result = true;
            try
            {
                Boolean shouldBackup;
                String backupIni;
                // IsNullOrEmpty lets both null and "" fall through to the automatic branch.
                if (!String.IsNullOrEmpty(vMannualIniPath))
                {
                    shouldBackup = true;
                    backupIni = vMannualIniPath;
                }
                else if (Properties.Settings.Default.AutoBackup)
                {
                    // A missing AttachmentFolder makes shouldBackup false, so the method returns
                    // false without writing.
                    shouldBackup = Directory.Exists(Properties.Settings.Default.AttachmentFolder);
                    backupIni = String.Format(@"{0}\{1}", Properties.Settings.Default.AttachmentFolder, "我的日记本.ini");
                }
                else
                {
                    shouldBackup = false;
                    backupIni = "";
                }
                if (shouldBackup)
                {
                    IniHelper ini = new IniHelper(backupIni, true);
                    // The && chain short-circuits, so once a WriteData call returns false, every
                    // later write is skipped.
                    result = result && ini.WriteData("String", "AttachmentFolder",
                        Properties.Settings.Default.AttachmentFolder);
                    result = result && ini.WriteData("String", "BackgroundMusic",
                        Properties.Settings.Default.BackgroundMusic);
                    result = result && ini.WriteData("Boolean", "FirstDayOfWeek",
                        Properties.Settings.Default.FirstDayOfWeek.ToString());
                    result = result && ini.WriteData("Boolean", "SwitchMode",
                        Properties.Settings.Default.SwitchMode.ToString());
                    result = result && ini.WriteData("Boolean", "LoadOnLogin",
                        Properties.Settings.Default.LoadOnLogin.ToString());
                    result = result && ini.WriteData("Boolean", "AutoBackup",
                        Properties.Settings.Default.AutoBackup.ToString());
                    result = result && ini.WriteData("Boolean", "DefaultNewDay",
                        Properties.Settings.Default.DefaultNewDay.ToString());
                    result = result && ini.WriteData("Byte", "ConfigVersion",
                        m_configVersion.ToString());

                    result = result && ini.WriteData("Byte", "TagFilterMode",
                        Properties.Settings.Default.TagFilterMode.ToString());
                    result = result && ini.WriteData("Byte", "PageSize",
                        Properties.Settings.Default.PageSize.ToString());

                    if (m_configVersion == 0)
                    {
                        result = result && ini.WriteData("Float", null, null);
                    }
                    // Numbers are written with the current culture, matching the culture
                    // Single.TryParse uses in ReadConfiguration.
                    result = result && ini.WriteData("Single", "PhotoDuration",
                        Properties.Settings.Default.PhotoDuration.ToString());

                    result = result && ini.WriteData("Single", "MusicVolumn",
                        Properties.Settings.Default.MusicVolumn.ToString());
                    // ToShortDateString and DateTime.TryParse both use the current culture, so
                    // dates round-trip only when reading happens under the same culture; the time
                    // of day is dropped.
                    result = result && ini.WriteData("DateTime", "StatisticsStartDate",
                        Properties.Settings.Default.StatisticsStartDate.ToShortDateString());
                    result = result && ini.WriteData("DateTime", "FilterStartDate",
                        Properties.Settings.Default.FilterStartDate.ToShortDateString());
                    result = result && ini.WriteData("DateTime", "FilterEndDate",
                        Properties.Settings.Default.FilterEndDate.ToShortDateString());
                }
                else
                {
                    result = false;
                }
            }
            catch (Exception exp)
            {
                MessageBox.Show(exp.ToString(), "SaveAndBackupConfiguration", MessageBoxButton.OK, MessageBoxImage.Error);
                result = false;
            }
            return result;
        }

        /// <summary>
        /// Only version 0 is migrated: every attachment path has a fixed older folder name replaced
        /// by App.DIRPREFIX; other versions do nothing, and the edits persist only at the next
        /// SaveChanges, while DBVersion is left for the caller to change.
        /// </summary>
        public static void UpdateDB(Byte oldVersion)
        {
            if (oldVersion == 0)
            {
                foreach (Attachment attachment in Entities.Attachments)
                {
                    attachment.path = attachment.path.Replace("WZRZ - 附件", App.DIRPREFIX);
                }
            }
        }
        #endregion
    }
}
