/*
 * Owns the log, filter and statistics view models and wires them together. Filtering selects the
 * first result in LogViewModel and recounts photos, and the statistics callback resets the filter
 * list and then calls the delegate given to the constructor. It also exposes application settings
 * as bindable properties and runs a one-time database upgrade on construction. It drives creating
 * a log: NewBuildLog makes an unsaved log and sets NewState, after which SaveNewLog stores it or
 * CancelNewCommand discards it. TotalDuration is recomputed whenever PhotoNumber or PhotoDuration
 * changes.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Data.SqlServerCe;
using System.IO;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using PelvoRo.DataLogical;
using PelvoRo.Helper;

namespace PelvoRo.ViewModel
{
    /// <summary>
    /// Notice: all settable properties should include 'OnPropertyChanged' for data binding.
    /// </summary>
    public class MainViewModel : ViewModelBase
    {
        /// <summary>
        /// True while an unsaved log from NewBuildLog is being edited.
        /// </summary>
        private bool _newState;

        private int _photoNumber;
        private TimeSpan _totalDuration;

        /// <summary>
        /// Supplied to the constructor and called after ShowMostLog_EventHandler resets the filter
        /// list; it may be null.
        /// </summary>
        private EventHandler DisplayMostLogDelegate { get; set; }
        /// <summary>
        /// Set when UpgradeDatabase ran during construction, so callers can tell the user.
        /// </summary>
        public bool InformUpgraded { get; private set; }
        public LogViewModel LogViewModel { get; private set; }

        public FilterViewModel FilterViewModel { get; private set; }

        public StatisticsViewModel StatisticsViewModel { get; private set; }

        public bool AutoBackup
        {
            get { return PelvoRo.Properties.Settings.Default.AutoBackup; }
            set
            {
                PelvoRo.Properties.Settings.Default.AutoBackup = value;
                OnPropertyChanged("AutoBackup");
            }
        }

        public string AttachmentFolder
        {
            get { return PelvoRo.Properties.Settings.Default.AttachmentFolder; }
            set
            {
                PelvoRo.Properties.Settings.Default.AttachmentFolder = value;
                OnPropertyChanged("AttachmentFolder");
                
                // Disable AutoBackup if the folder not exist
                if (!Directory.Exists(value)) 
                { 
                    // A missing folder turns AutoBackup off; an existing one leaves AutoBackup
                    // unchanged.
                    AutoBackup = false; 
                }
            }
        }

        public bool IsRemPwd
        {
            // True whenever any saved password value is stored.
            get { return !string.IsNullOrEmpty(PelvoRo.Properties.Settings.Default.loginPassword); }
            set
            {
                // Stores the protected form of the current login password, or clears the saved
                // value when set to false.
                PelvoRo.Properties.Settings.Default.loginPassword = value ? PelvoRo.View.LoginDialog.ProtectPassword(Z_Connection.LoginPassword) : string.Empty;
                OnPropertyChanged("IsRemPwd");
            }
        }

        /// <summary>
        /// Remembering the password is only offered while a login password is in use.
        /// </summary>
        public bool IsRemPwdEnabled { get { return !string.IsNullOrEmpty(Z_Connection.LoginPassword); } }

        public bool FirstDayOfWeek
        {
            get { return Properties.Settings.Default.FirstDayOfWeek; }
            set
            {
                Properties.Settings.Default.FirstDayOfWeek = value;
                OnPropertyChanged("FirstDayOfWeek");
            }
        }

        public bool DefaultNewDay
        {
            get { return Properties.Settings.Default.DefaultNewDay; }
            set
            {
                Properties.Settings.Default.DefaultNewDay = value;
                OnPropertyChanged("DefaultNewDay");
            }
        }

        /// <summary>
        /// The unsaved log created by NewBuildLog; cleared whenever NewState becomes false.
        /// </summary>
        private Log NewLog { get; set; }

        public bool NewState
        {
            get { return _newState; }
            private set
            {
                _newState = value;
                if (!_newState)
                {
                    // Clearing it means CancelNewCommand_CanExecute can no longer match the old
                    // log.
                    NewLog = null;
                }
                OnPropertyChanged("NewState");
            }
        }

        public float PhotoDuration
        {
            get { return Properties.Settings.Default.PhotoDuration; }
            set
            {
                Properties.Settings.Default.PhotoDuration = value;
                OnPropertyChanged("PhotoDuration");
                // Each change to either input recomputes TotalDuration.
                CalculateTotalDuration();
            }
        }

        public int PhotoNumber
        {
            get { return _photoNumber; }
            set
            {
                _photoNumber = value;
                OnPropertyChanged("PhotoNumber");
                CalculateTotalDuration();
            }
        }

        public TimeSpan TotalDuration
        {
            get { return _totalDuration; }
            private set
            {
                _totalDuration = value;
                OnPropertyChanged("TotalDuration");
            }
        }

        public bool SwitchMode
        {
            get { return PelvoRo.Properties.Settings.Default.SwitchMode; }
            set
            {
                PelvoRo.Properties.Settings.Default.SwitchMode = value;
                OnPropertyChanged("SwitchMode");
            }
        }

        public string BackgroundMusic
        {
            get { return PelvoRo.Properties.Settings.Default.BackgroundMusic; }
            set
            {
                PelvoRo.Properties.Settings.Default.BackgroundMusic = value;
                OnPropertyChanged("BackgroundMusic");
            }
        }

        public float MusicVolumn
        {
            get { return PelvoRo.Properties.Settings.Default.MusicVolumn; }
            set
            {
                PelvoRo.Properties.Settings.Default.MusicVolumn = value;
                OnPropertyChanged("MusicVolumn");
            }
        }

        #region Method:Sys -- MainViewModel, SetUpCommands

        /// <summary>
        /// UpgradeDatabase runs last, after the commands and child view models exist; it may reset
        /// BackgroundMusic.
        /// </summary>
        public MainViewModel(EventHandler displayMostLog)
        {
            SetUpCommands();

            // Stored before StatisticsViewModel is created, because its callback
            // ShowMostLog_EventHandler uses this delegate.
            DisplayMostLogDelegate = displayMostLog;

            LogViewModel = new LogViewModel();

            FilterViewModel = new FilterViewModel();
            FilterViewModel.OnFiltered += FilterViewModel_OnFiltered;

            StatisticsViewModel = new StatisticsViewModel(ShowMostLog_EventHandler);

            // Perform database upgrading
            UpgradeDatabase();
        }

        /// <summary>
        /// Sets up the commands.
        /// </summary>
        private void SetUpCommands()
        {
            CancelNewCommand = new DelegateCommand(
                CancelNewCommand_Execute, 
                CancelNewCommand_CanExecute);
        }

        public DelegateCommand CancelNewCommand { get; private set; }

        #endregion

        #region Method:Creative -- NewBuildLog, CancelNewLog, SaveNewLog, UpgradeDatabase

        /// <summary>
        /// New day log.
        /// </summary>
        public void NewBuildLog()
        {
            FilterViewModel.FilteredLogs.Clear();

            // With DefaultNewDay the new log is dated yesterday, otherwise today.
            var baseTime = DefaultNewDay ? DateTime.Today.AddDays(-1) : DateTime.Today;
            // Id 0 marks the log as unsaved; its title is the date in long format, and it is not
            // added to the context until SaveNewLog.
            NewLog = Log.CreateLog(0, baseTime.ToString("D"), baseTime, 1, string.Empty);
            // Selecting it resets LogViewModel's change flag and attachment load state.
            LogViewModel.SelectedLog = NewLog;
            FilterViewModel.FilteredLogs.Add(LogViewModel.SelectedLog);

            NewState = true;    // see 'DataTemplate_OtherModule/Views/InputLog.xaml'
            // Resetting the count also sets TotalDuration to zero.
            PhotoNumber = 0;
        }

        private bool CancelNewCommand_CanExecute(object parameter)
        {
            if (!NewState)
            {
                return false;
            }

            // If another log has been selected, the enable check itself ends new-log mode, which
            // also clears NewLog.
            if (LogViewModel.SelectedLog != NewLog)
            {
                NewState = false;
                return false;
            }

            return true;
        }

        /// <summary>
        /// do save the new log.
        /// </summary>
        public void SaveNewLog()
        {
            // Once createTime is set, LogViewModel.SelectedLog_PropertyChanged starts treating
            // later edits to this log as modifications.
            if (!LogViewModel.SelectedLog.createTime.HasValue)
            {
                LogViewModel.SelectedLog.createTime = DateTime.Now;
            }

            // The log is added to the context, and SaveChanges writes it together with any other
            // pending changes in that context.
            Z_Connection.Entities.Logs.AddObject(LogViewModel.SelectedLog);
            // The save holds a lock on the shared context object, so other code locking the same
            // object waits for it.
            lock (Z_Connection.Entities) Z_Connection.Entities.SaveChanges();

            LogViewModel.SelectedLogModified = false;
            NewState = false;
        }

        private void CancelNewCommand_Execute(object parameter)
        {
            // The new log was never added to the context, so clearing the list and the selection
            // discards it.
            FilterViewModel.FilteredLogs.Clear();
            LogViewModel.SelectedLog = null;
            NewState = false;
        }

        /// <summary>
        /// Upgrade database using SQL script.
        /// </summary>
        private void UpgradeDatabase()
        {
            // Runs only at version 0 and then records version 1, so the upgrade happens once.
            if (Z_Connection.DBVersion == 0)
            {
                // base: 1 reset BackgroundMusic
                BackgroundMusic = string.Empty;

                Z_Connection.UpdateDB(0);
                Z_Connection.DBVersion = 1;
                InformUpgraded = true;
            }
        }

        #endregion

        #region Method:Active -- DeleteSelectedLog

        public void DeleteSelectedLog(Log log)
        {
            FilterViewModel.FilteredLogs.Remove(log);
            // A detached log, such as an unsaved new one, is only taken out of the list; a tracked
            // one is marked for deletion, applied on the next SaveChanges.
            if (log.EntityState != EntityState.Detached)
                Z_Connection.Entities.Logs.DeleteObject(log);
        }

        #endregion

        #region Method:Nonactive -- CalculateTotalDuration, FilterModifiedLogs, ShowMostLog_EventHandler, UpgradeDatabase

        /// <summary>
        /// Calculates the total duration.
        /// </summary>
        private void CalculateTotalDuration()
        {
            float rp = PhotoDuration;        // range of playing

            // Example: 250 photos at 3.5 seconds is 875 seconds, giving 0 h, 14 min and 35 s;
            // fractions of a second are dropped.
            float totalseconds = PhotoNumber * rp;
            int hour = (int)(totalseconds / 3600);
            int min = (int)(totalseconds / 60) % 60;
            int sec = (int)(totalseconds % 60);
            TotalDuration = new TimeSpan(hour, min, sec);
        }

        private void FilterViewModel_OnFiltered(object sender, EventArgs e)
        {
            if(FilterViewModel.FilteredLogs.Any())
            {
                // The first filtered log becomes the selection; an empty result keeps the current
                // selection.
                LogViewModel.SelectedLog = FilterViewModel.FilteredLogs[0];
            }

            // The new count also recomputes TotalDuration.
            PhotoNumber = FilterViewModel.GetPhotoNumber();
        }

        private void ShowMostLog_EventHandler(object sender, LogEventArgs e)
        {
            // Reset logs for further Filter*
            FilterViewModel.ResetFilterLogs(e.LogsArg);

            // The callback is optional.
            if (DisplayMostLogDelegate != null)
            {
                DisplayMostLogDelegate(this, EventArgs.Empty);
            }
        }

        #endregion
    }
}
