/*
 * Code-behind for the main ribbon window of a diary application. It creates a MainViewModel as the
 * data context and turns ribbon commands and control events into view-model calls and visibility
 * changes. Three timed activities share the window's enumerator fields: a photo slideshow driven
 * by a DispatcherTimer that walks the filtered logs and their photo attachments, background music
 * that loops through the audio files of a folder, and read-aloud that speaks each log's date,
 * title and content as a chain of SpeakCompleted callbacks. IsPlaying and IsReading combine into
 * IsOnShow. Printing binds a prebuilt FlowDocument to the selected log, and unloading the window
 * saves the data and shuts the application down.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Data.EntityClient;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Data;
using System.Windows.Documents;
using System.Windows.Input;
using System.Windows.Markup;
using System.Windows.Media;
using System.Windows.Media.Animation;
using System.Windows.Shapes;
using System.Windows.Controls.Primitives;
using System.Windows.Threading;
using System.Windows.Controls.Ribbon;
using System.IO;
using System.Windows.Media.Imaging;
using Microsoft.Win32;
using System.ComponentModel;
using System.Diagnostics;
using System.Speech.Synthesis;
using System.Windows.Documents.Serialization;
using System.Windows.Markup.Primitives;
using PelvoRo.ViewModel;
using PelvoRo.DataLogical;
using PelvoRo.Properties;
namespace PelvoRo.View
{
    /// <summary>
    /// MainView.xaml 的交互逻辑
    /// </summary>
    public partial class MainView : RibbonWindow
    {
        /// <summary>
        /// Created in the constructor; handlers read and change application state only through it,
        /// and most CanExecute handlers guard on IsLoaded rather than on it being set.
        /// </summary>
        MainViewModel m_viewModel;
        /// <summary>
        /// Position in m_bgMusics of the track now playing. TryPlayBackgroundMusic clears the list
        /// before it takes a fresh enumerator, because a List enumerator taken before Clear would
        /// throw on its next MoveNext.
        /// </summary>
        List<string>.Enumerator m_curMusic;
        /// <summary>
        /// Enumerator over the attachments of the log at m_currentLog; FetchNextPhoto advances it
        /// and replaces it with the next log's attachments when it runs out.
        /// </summary>
        IEnumerator<Attachment> m_currentPhoto;
        /// <summary>
        /// Count of photos shown since play started. Its parity picks one of the two frames in
        /// gdPlayPhotos and one of the two numbered storyboards, and its value becomes the Z-index
        /// of the newest frame.
        /// </summary>
        int m_imageIndex;
        /// <summary>
        /// Frame that DisplayPhoto filled last; Storyboard_CurrentStateInvalidated raises it once
        /// its animation is active.
        /// </summary>
        Border m_currentPhotoFrame;
        /// <summary>
        /// Shared by the slideshow and read-aloud: each sets it from GetFirstLog2Play when it
        /// starts and then advances it through the filtered logs.
        /// </summary>
        IEnumerator<Log> m_currentLog;
        /// <summary>
        /// Step of the read-aloud chain; Speaker_SpeakCompleted reads it to choose what to speak
        /// next and then moves it to the following step.
        /// </summary>
        private PelvoRo.View.ReadingState ReadingState { get; set; }
        /// <summary>
        /// True for the whole slideshow, including while it is paused, because PauseCommand only
        /// stops the timer.
        /// </summary>
        public bool IsPlaying
        {
            get { return (bool)GetValue(IsPlayingProperty); }
            set
            {
                SetValue(IsPlayingProperty, value);
                // IsOnShow is recomputed only in this setter and in IsReading's, so a change made
                // to IsPlayingProperty through SetValue or a binding, rather than through this
                // property, leaves IsOnShow as it was.
                IsOnShow = IsPlaying || IsReading;
            }
        }
        /// <summary>
        /// Registered without metadata, so the default is false and no change callback runs.
        /// </summary>
        static readonly DependencyProperty IsPlayingProperty =
            DependencyProperty.Register("IsPlaying", typeof(bool), typeof(MainView));

        /// <summary>
        /// True from the start of read-aloud until the SpeakCompleted chain finishes or is
        /// cancelled; while it is true SwitchModeCommand is disabled.
        /// </summary>
        public bool IsReading
        {
            get { return (bool)GetValue(IsReadingProperty); }
            set
            {
                SetValue(IsReadingProperty, value);
                IsOnShow = IsPlaying || IsReading;
            }
        }
        static readonly DependencyProperty IsReadingProperty =
            DependencyProperty.Register("IsReading", typeof(bool), typeof(MainView));

        /// <summary>
        /// True while either the slideshow or read-aloud is active; in this class it is written
        /// only by the IsPlaying and IsReading setters.
        /// </summary>
        public bool IsOnShow
        {
            get { return (bool)GetValue(IsOnShowProperty); }
            set { SetValue(IsOnShowProperty, value); }
        }
        static readonly DependencyProperty IsOnShowProperty =
            DependencyProperty.Register("IsOnShow", typeof(bool), typeof(MainView));

        /// <summary>
        /// Nothing in this class sets it. While it is true, NewLogCommand and SaveNewCommand are
        /// disabled, and PrintCommand is enabled only while it is true.
        /// </summary>
        public bool ReadWriteLogMode
        {
            get { return (bool)GetValue(ReadWriteLogModeProperty); }
            set { SetValue(ReadWriteLogModeProperty, value); }
        }
        static readonly DependencyProperty ReadWriteLogModeProperty =
            DependencyProperty.Register("ReadWriteLogMode", typeof(bool), typeof(MainView));

        /// <summary>
        /// Full paths of the .mp3, .wav and .wma files that TryPlayBackgroundMusic found in the
        /// music folder, kept in the order GetFiles returned them.
        /// </summary>
        List<string> m_bgMusics = new List<string>();
        /// <summary>
        /// Slideshow clock: each tick shows the next photo. Its Interval comes from PhotoDuration
        /// when play starts, and whether it is enabled decides whether Play or Pause is offered.
        /// </summary>
        DispatcherTimer m_tmrPhoto = new DispatcherTimer();
        System.Windows.Media.MediaPlayer m_musicPlayer = new System.Windows.Media.MediaPlayer();
        /// <summary>
        /// Speaks asynchronously, so each completed utterance advances read-aloud by one step
        /// through SpeakCompleted; it is disposed when the window unloads.
        /// </summary>
        SpeechSynthesizer m_speaker = new SpeechSynthesizer();
        /// <summary>
        /// Reused for every utterance, so each step clears it before it appends new text.
        /// </summary>
        PromptBuilder m_promptBuilder = new PromptBuilder();
        /// <summary>
        /// Print template built once by InitPrintDocument and bound again to the selected log for
        /// each print job.
        /// </summary>
        FlowDocument m_printDocument = new FlowDocument();
        /// <summary>
        /// Set on the first activation so MainView_Activated shows its notice only once.
        /// </summary>
        bool m_activated = false;
        /// <summary>
        /// 构造函数
        /// </summary>
        public MainView()
        {
            // Creates the named XAML controls that the rest of the constructor and the handlers
            // use.
            InitializeComponent();

            // The view model receives DisplayMostLog as a callback; that callback switches the
            // ribbon to tab 1.
            m_viewModel = new MainViewModel(DisplayMostLog);
            this.DataContext = m_viewModel;
            // Only MusicVolumn is watched, so the player volume follows the setting after the
            // initial value below.
            m_viewModel.PropertyChanged += MainViewModel_PropertyChanged;

            m_tmrPhoto.Tick += Timer_Tick;

            m_musicPlayer.MediaEnded += MusicPlayer_MediaEnded;
            m_musicPlayer.Volume = m_viewModel.MusicVolumn;
            m_speaker.SetOutputToDefaultAudioDevice();
            // SpeakCompleted drives the read-aloud steps in Speaker_SpeakCompleted.
            m_speaker.SpeakCompleted += Speaker_SpeakCompleted;

            InitPrintDocument();
        }
        private void MainViewModel_PropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            if (e.PropertyName == "MusicVolumn")
            {
                m_musicPlayer.Volume = m_viewModel.MusicVolumn;
            }
        }
        /// <summary>
        /// Builds a title paragraph and a content paragraph whose runs bind one way to title and
        /// content on whatever DataContext the document has. No log is needed yet, because
        /// PrintCommand_Executed supplies the selected log as that context before each print.
        /// </summary>
        private void InitPrintDocument()
        {
            //最简单的方法售印

            m_printDocument.IsHyphenationEnabled = true;
            m_printDocument.IsOptimalParagraphEnabled = true;

            Run titleRun = new Run();
            Binding titleBinding = new Binding();
            titleBinding.Mode = BindingMode.OneWay;
            // The path uses the lowercase title member, the same one read-aloud uses on Log.
            titleBinding.Path = new PropertyPath("title");
            titleRun.SetBinding(Run.TextProperty, titleBinding);
            Paragraph titleParagraph = new Paragraph(titleRun);
            titleParagraph.FontSize = 26;
            titleParagraph.TextDecorations = TextDecorations.Underline;
            titleParagraph.TextAlignment = TextAlignment.Center;
            m_printDocument.Blocks.Add(titleParagraph);

            Run contentRun = new Run();
            Binding contentBinding = new Binding();
            contentBinding.Mode = BindingMode.OneWay;
            contentBinding.Path = new PropertyPath("content");
            contentRun.SetBinding(Run.TextProperty, contentBinding);
            Paragraph contentParagraph = new Paragraph(contentRun);
            m_printDocument.Blocks.Add(contentParagraph);

            // Thickness takes left, top, right and bottom, so this is 30 on each side and 50 above
            // and below; PrintCommand_Executed subtracts these margins when it sizes the page and
            // the column.
            m_printDocument.PagePadding = new Thickness(30, 50, 30, 50);
            // With no gap and a column width set at print time to the full width inside the
            // padding, each page holds one column.
            m_printDocument.ColumnGap = 0;
        }

        #region 窗口命令
        /// <summary>
        /// Routed commands created with their shortcuts in the static constructor; each has
        /// matching _Executed and _CanExecute handlers below.
        /// </summary>
        public static RoutedUICommand NewLogCommand { get; private set; }
        public static RoutedUICommand SaveNewCommand { get; private set; }
        public static RoutedUICommand PlayCommand { get; private set; }
        public static RoutedUICommand PauseCommand { get; private set; }
        public static RoutedUICommand StopCommand { get; private set; }
        public static RoutedUICommand FrontContentCommand { get; private set; }
        public static RoutedUICommand BackContentCommand { get; private set; }
        public static RoutedUICommand SwitchModeCommand { get; private set; }
        public static RoutedUICommand BackupInstantlyCommand { get; private set; }

        /// <summary>
        /// Runs once before any MainView exists and gives each command exactly one key gesture; the
        /// third KeyGesture argument is only the text shown beside menu items.
        /// </summary>
        static MainView()
        {
            InputGestureCollection newLogCommandKeys = new InputGestureCollection();
            newLogCommandKeys.Add(new KeyGesture(Key.N, ModifierKeys.Control, "Ctrl + N"));
            NewLogCommand = new RoutedUICommand("NewLogCommand", "NewLogCommand", typeof(MainView), newLogCommandKeys);

            InputGestureCollection saveNewCommandKeys = new InputGestureCollection();
            saveNewCommandKeys.Add(new KeyGesture(Key.S, ModifierKeys.Control, "Ctrl + S"));
            SaveNewCommand = new RoutedUICommand("SaveNewCommand", "SaveNewCommand", typeof(MainView), saveNewCommandKeys);

            InputGestureCollection playCommandKeys = new InputGestureCollection();
            playCommandKeys.Add(new KeyGesture(Key.P, ModifierKeys.Control, "Ctrl + P"));
            // Ctrl+P starts or resumes the photo slideshow, not printing.
            PlayCommand = new RoutedUICommand("Play", "PlayCommand", typeof(MainView), playCommandKeys);

            InputGestureCollection pauseCommandKeys = new InputGestureCollection();
            pauseCommandKeys.Add(new KeyGesture(Key.U, ModifierKeys.Control, "Ctrl + U"));
            PauseCommand = new RoutedUICommand("Pause", "PauseCommand", typeof(MainView), pauseCommandKeys);

            InputGestureCollection stopCommandKeys = new InputGestureCollection();
            stopCommandKeys.Add(new KeyGesture(Key.Q, ModifierKeys.Control, "Ctrl + Q"));
            // Ctrl+Q stops the slideshow, through StopCommand_Executed.
            StopCommand = new RoutedUICommand("Stop", "StopCommand", typeof(MainView), stopCommandKeys);

            InputGestureCollection frontContentCommandCommandKeys = new InputGestureCollection();
            // Alt+Left and Alt+Right turn the log flipper to its front and back side.
            frontContentCommandCommandKeys.Add(new KeyGesture(Key.Left, ModifierKeys.Alt, "Alt + <-"));
            FrontContentCommand = new RoutedUICommand("Front Content", "FrontContentCommand", typeof(MainView), frontContentCommandCommandKeys);

            InputGestureCollection backContentCommandCommandKeys = new InputGestureCollection();
            backContentCommandCommandKeys.Add(new KeyGesture(Key.Right, ModifierKeys.Alt, "Alt + ->"));
            BackContentCommand = new RoutedUICommand("Back Content", "BackContentCommand", typeof(MainView), backContentCommandCommandKeys);

            InputGestureCollection switchModeCommandCommandKeys = new InputGestureCollection();
            switchModeCommandCommandKeys.Add(new KeyGesture(Key.M, ModifierKeys.Control, "Ctrl + M"));
            SwitchModeCommand = new RoutedUICommand("Switch Mode", "SwitchModeCommand", typeof(MainView), switchModeCommandCommandKeys);
            InputGestureCollection backupInstantlyCommandKeys = new InputGestureCollection();
            backupInstantlyCommandKeys.Add(new KeyGesture(Key.B, ModifierKeys.Control, "Ctrl + B"));
            BackupInstantlyCommand = new RoutedUICommand("Backup Instantly", "BackupInstantlyCommand", typeof(MainView), backupInstantlyCommandKeys);
        }
        #endregion

        /// <summary>
        /// Callback given to MainViewModel. Selecting tab 1 also makes rbnMain_SelectionChanged
        /// show the log grid in place of the statistics.
        /// </summary>
        private void DisplayMostLog(object sender, EventArgs e)
        {
            rbnMain.SelectedIndex = 1;
        }

        /// <summary>
        /// Turns the flipper to its front only if it shows the back; BackContentCommand_Executed
        /// does the reverse.
        /// </summary>
        private void FrontContentCommand_Executed(object sender, ExecutedRoutedEventArgs e)
        {
            if (flpLog.IsFlipped)
            {
                flpLog.IsFlipped = false;
            }
        }
        private void BackContentCommand_Executed(object sender, ExecutedRoutedEventArgs e)
        {
            if (!flpLog.IsFlipped)
            {
                flpLog.IsFlipped = true;
            }
        }

        /// <summary>
        /// Disposes the synthesizer, calls both Z_Connection save routines without using their
        /// results, then shuts the application down, so unloading this window ends the program.
        /// </summary>
        private void MainView_Unloaded(object sender, RoutedEventArgs e)
        {
            m_speaker.Dispose();
            Z_Connection.SaveAndBackupDB("");
            Z_Connection.SaveOrBackupConfiguration("");
            Application.Current.Shutdown();
        }
        private void mniExit_Click(object sender, RoutedEventArgs e)
        {
            Close();
        }
        /// <summary>
        /// Deletes nothing unless the user answers Yes; the log to delete is the DataContext of the
        /// clicked button.
        /// </summary>
        private void btnDeleteLog_Click(object sender, RoutedEventArgs e)
        {
            if (MessageBoxResult.No == MessageBox.Show("您确定要删除该日志吗？", "删除日志", MessageBoxButton.YesNo, MessageBoxImage.Question))
            {
                return;
            }

            var btn = sender as Button;
            Log log = btn.DataContext as Log;
            m_viewModel.DeleteSelectedLog(log);
        }

        private void lsbLiteraryForms_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            var lsb = sender as ListBox;
            // The selection is rebuilt from nothing on every change, and each enum value is stored
            // as its byte code.
            m_viewModel.FilterViewModel.SelectedLiteraryFormIDs.Clear();

            foreach (LiteraryFormEnum item in lsb.SelectedItems)
            {
                m_viewModel.FilterViewModel.SelectedLiteraryFormIDs.Add((Byte)item);
            }
        }

        private void lsbAttachmentTypes_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            var lsb = sender as ListBox;

            // Unlike the literary forms, the IDs are kept in step item by item: each selected item
            // is added once and each unselected one removed. The set holds no duplicates, and IDs
            // not among the list's items are left untouched.
            foreach (AttachmentTypeProvider.AttachmentType item in lsb.Items)
            {
                if (lsb.SelectedItems.Contains(item))
                {
                    if (!m_viewModel.FilterViewModel.SelectedAttachmentTypeIDs.Contains(item.ID))
                    {
                        m_viewModel.FilterViewModel.SelectedAttachmentTypeIDs.Add(item.ID);
                    }
                }
                else
                {
                    if (m_viewModel.FilterViewModel.SelectedAttachmentTypeIDs.Contains(item.ID))
                    {
                        m_viewModel.FilterViewModel.SelectedAttachmentTypeIDs.Remove(item.ID);
                    }
                }
            }
        }

        private void btnChooseTags_Click(object sender, RoutedEventArgs e)
        {
            // Passes the filter's SelectedTags collection to the dialog; nothing is read back
            // after ShowDialog, so any change reaches the filter only through that collection.
            TagsView tagsView = new TagsView(m_viewModel.FilterViewModel.SelectedTags);
            tagsView.Owner = this;
            tagsView.ShowDialog();
        }

        private void rbnMain_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            // SelectionChanged can fire while the window is still loading; the grids are switched
            // only after load.
            if (!IsLoaded)
            {
                return;
            }

            // SelectionChanged bubbles, so selection changes from controls inside the ribbon
            // arrive here too; only events whose Source is the Ribbon itself are handled.
            Ribbon rbn = e.Source as Ribbon;
            if (rbn == null)
            {
                return;
            }
            // With a new log pending, selecting tab 2 only shows a warning; the tab still changes.
            if (rbn.SelectedIndex == 2 && m_viewModel.NewState)
            {
                MessageBox.Show("正在新建日志，请先保存或取消！", "切换选项卡", MessageBoxButton.OK, MessageBoxImage.Warning);
            }
            // Tab 0 shows statistics and tabs 1 to 3 show the log area; any other index leaves
            // both grids as they are.
            if (rbn.SelectedIndex == 0)
            {
                gdStatistics.Visibility = Visibility.Visible;
                gdLog.Visibility = Visibility.Collapsed;
            }
            else
                if (rbn.SelectedIndex == 1 || rbn.SelectedIndex == 2 || rbn.SelectedIndex == 3)
                {
                    gdStatistics.Visibility = Visibility.Collapsed;
                    gdLog.Visibility = Visibility.Visible;
                }
        }

        private void btnDeleteTag_Click(object sender, RoutedEventArgs e)
        {
            var btn = sender as Button;
            if (btn == null)
            {
                return;
            }

            var curTag = btn.DataContext as Tag;
            if (curTag == null)
            {
                return;
            }

            m_viewModel.FilterViewModel.RemoveSelectedTag(curTag);
        }

        private void btnManageTags_Click(object sender, RoutedEventArgs e)
        {
            // A null tag collection opens the dialog for managing tags rather than picking tags
            // for the filter.
            var tagsView = new TagsView(null);
            tagsView.Owner = this;
            tagsView.ShowDialog();
        }

        private void mnNotepad_Cllick(object sender, RoutedEventArgs e)
        {
            Process.Start("notepad");
        }

        private void mnAbout_Click(object sender, RoutedEventArgs e)
        {
            AboutBox box = new AboutBox();
            box.ShowDialog();
        }

        private void btnChooseAttachmentFolder_Click(object sender, RoutedEventArgs e)
        {
            System.Windows.Forms.FolderBrowserDialog dialog = new System.Windows.Forms.FolderBrowserDialog();
            dialog.ShowNewFolderButton = true;
            dialog.Description = "选择附件目录";
            if (dialog.ShowDialog() == System.Windows.Forms.DialogResult.OK)
            {
                // A cancelled dialog leaves the folder unchanged.
                m_viewModel.AttachmentFolder = dialog.SelectedPath;
            }
        }

        private void btnChangePassword_Click(object sender, RoutedEventArgs e)
        {
            ChangePasswordView changePasswordView = new ChangePasswordView();
            changePasswordView.Owner = this;
            var result = changePasswordView.ShowDialog();

            // ShowDialog returns a nullable bool; only an explicit true shuts the application
            // down.
            if (result.HasValue && result.Value)
            {
                Application.Current.Shutdown();
            }
        }

        private void rdoTextContain_Checked(object sender, RoutedEventArgs e)
        {
            txtFilterText.Focus();
        }
        private void gdFilterDates_LostFocus(object sender, RoutedEventArgs e)
        {
            // Commits the date group's pending edit only when validation passes, so invalid dates
            // stay uncommitted in the editor.
            if (bgFilterDates.ValidateWithoutUpdate())
            {
                bgFilterDates.CommitEdit();
            }
        }

        /// <summary>
        /// Plays the next listed file that still exists after the current one. When the end is
        /// reached it starts again from the first file, so the folder loops. Example: list a, b, c;
        /// when b ends, c plays if it exists; when c ends, MoveNext fails and the search restarts
        /// at a. If no listed file exists, nothing plays and the label says so.
        /// </summary>
        private void MusicPlayer_MediaEnded(object sender, EventArgs e)
        {
            bool verified = false;
            while (m_curMusic.MoveNext())
            {
                if (File.Exists(m_curMusic.Current))
                {
                    m_musicPlayer.Open(new Uri(m_curMusic.Current, UriKind.Absolute));
                    m_musicPlayer.Play();
                    verified = true;
                    break;
                }
            }
            if (!verified)
            {
                // Restart the search from the first file after the end of the list.
                m_curMusic = m_bgMusics.GetEnumerator();
                while (m_curMusic.MoveNext())
                {
                    if (File.Exists(m_curMusic.Current))
                    {
                        m_musicPlayer.Open(new Uri(m_curMusic.Current, UriKind.Absolute));
                        m_musicPlayer.Play();
                        verified = true;
                        break;
                    }
                }
            }

            if (verified)
            {
                // The label shows only the file name, not the full path.
                FileInfo fi = new FileInfo(m_curMusic.Current);
                txtBackgroundMusic.Text = fi.Name;
            }
            else
            {
                txtBackgroundMusic.Text = "（没有可播放的音频文件）";
            }
        }
        /// <summary>
        /// Each tick shows one photo; a null from FetchNextPhoto means the remaining logs hold no
        /// more usable photos.
        /// </summary>
        private void Timer_Tick(object sender, EventArgs e)
        {
            Attachment photo = FetchNextPhoto();
            if (photo == null)
            {
                // Stopped before the modal box, whose message loop would go on running the ticks.
                m_tmrPhoto.Stop();
                MessageBox.Show("播放完毕！", "播放照片", MessageBoxButton.OK, MessageBoxImage.Information);
                StopPlay();
                return;
            }
            else
            {
                DisplayPhoto(photo);
            }
        }
        /// <summary>
        /// Returns the next photo attachment whose file exists, moving on to later logs as needed,
        /// or null when the logs run out. When the attachment enumerator is exhausted, it gets the
        /// next log from FetchNextLog, which also selects that log. It then takes that log's
        /// attachments and calls itself again. When MoveNext succeeds but the attachment is
        /// unusable, it scans forward.
        /// </summary>
        private Attachment FetchNextPhoto()
        {
            if (!m_currentPhoto.MoveNext())
            {
                while (true)
                {
                    Log log = FetchNextLog();
                    if (log == null)
                    {
                        // When no logs are left, the list view's current item is moved to the last
                        // log before null is returned.
                        lsbFilteredLogs.Items.MoveCurrentToLast();
                        return null;
                    }
                    else
                    {
                        m_currentPhoto = log.Attachments.GetEnumerator();
                        return FetchNextPhoto();
                    }
                }
            }
            else
            {
                // && binds tighter than ||, so this reads: no attachment, or a type that is
                // neither 照片 nor 图片, or a file that does not exist.
                if (m_currentPhoto.Current == null || 
                    m_currentPhoto.Current.type != (byte)AttachmentTypeEnum.照片 && m_currentPhoto.Current.type != (byte)AttachmentTypeEnum.图片 || 
                    !File.Exists(m_currentPhoto.Current.ResolvedPath))
                {
                    // Scans forward to the first later attachment that is a 照片 or 图片 and whose
                    // file exists.
                    while (m_currentPhoto.MoveNext())
                    {
                        if ((m_currentPhoto.Current.type == (byte)AttachmentTypeEnum.照片 ||
                            m_currentPhoto.Current.type == (byte)AttachmentTypeEnum.图片) &&
                            File.Exists(m_currentPhoto.Current.ResolvedPath))
                        {
                            break;
                        }
                    }
                }

                // A null Current after the scan is taken as the end of this log's attachments;
                // calling again then moves on to the next log.
                if (m_currentPhoto.Current == null)
                {
                    return FetchNextPhoto();
                }
                else
                    return m_currentPhoto.Current;
            }
        }
        /// <summary>
        /// Advances the shared log enumerator; each log reached becomes the selected log and is
        /// scrolled into view, so the list follows the slideshow. At the end it returns null and
        /// leaves the selection as it was.
        /// </summary>
        private Log FetchNextLog()
        {
            if (m_currentLog.MoveNext())
            {
                m_viewModel.LogViewModel.SelectedLog = m_currentLog.Current;
                lsbFilteredLogs.ScrollIntoView(lsbFilteredLogs.SelectedItem);
                return m_currentLog.Current;
            }

            return null;
        }

        /// <summary>
        /// Loads the bitmap at path into the Image. A NotSupportedException, which BitmapImage
        /// raises for data it cannot decode, becomes an error box and leaves the Image's source
        /// unchanged; other exceptions are not caught here.
        /// </summary>
        private void FillImage(Image image, string path, UriKind mode)
        {
            try
            {
                var source = new BitmapImage();
                source.BeginInit();
                source.UriSource = new Uri(path, mode);
                source.EndInit();
                image.Source = source;
            }
            catch (NotSupportedException)
            {
                MessageBox.Show(string.Format("{0}不是一个图像！", path), "播放照片", MessageBoxButton.OK, MessageBoxImage.Error);
            }
        }
        /// <summary>
        /// Starts the storyboard for the current parity, then increments m_imageIndex and fills the
        /// frame at the new parity. Example: right after play starts, index 0 begins storyboard 0
        /// and fills frame 1, and the index becomes 1; the next call begins storyboard 1, fills
        /// frame 0, and the index becomes 2.
        /// </summary>
        private void DisplayPhoto(Attachment photo)
        {
            if (photo == null)
            {
                return;
            }

            BeginStoryboard currentStoryboard;
            // SwitchMode false picks the gradient storyboards and true picks the erase ones; the
            // key ends in 0 or 1, and FindResource throws if the key is missing.
            if (!m_viewModel.SwitchMode)
            {
                currentStoryboard =
                    FindResource(String.Format("GradientSwitchAnimation{0}", m_imageIndex % 2)) as BeginStoryboard;
            }
            else
            {
                currentStoryboard =
                    FindResource(String.Format("EraseSwitchAnimation{0}", m_imageIndex % 2)) as BeginStoryboard;
            }
            currentStoryboard.Storyboard.Begin();

            // gdPlayPhotos must hold the two Border frames as its first two children, each with an
            // Image as its child.
            m_currentPhotoFrame = gdPlayPhotos.Children[++m_imageIndex % 2] as Border;
            FillImage(m_currentPhotoFrame.Child as Image, photo.ResolvedPath, UriKind.Absolute);

            // The caption shows the attachment Id and file name; a null remark shows a
            // placeholder.
            txbPhotoName.Text = string.Format("{0}. {1}", photo.Id, photo.FileName);
            txtPhotoRemark.Text = photo.remark == null ? "[无备注]" : photo.remark;
        }
        /// <summary>
        /// Handler for the storyboard clock's state changes; only the change to Active is acted on.
        /// </summary>
        private void Storyboard_CurrentStateInvalidated(object sender, EventArgs e)
        {
            Clock myClock = sender as Clock;
            if (myClock.CurrentState == ClockState.Active)
            {
                // The frame that just received the photo is raised to the running index when its
                // animation starts, on the tick after DisplayPhoto has set the frame and the index,
                // so each new photo ends up above the previous one as its wipe begins. The index
                // keeps growing and is reset to 0 only when play starts.
                Panel.SetZIndex(m_currentPhotoFrame, m_imageIndex);
            }
        }

        /// <summary>
        /// Starts a new slideshow when none is running; when one is running it only resumes it.
        /// Either way it ends by starting the timer if it is stopped.
        /// </summary>
        private void PlayCommand_Executed(object sender, ExecutedRoutedEventArgs e)
        {
            if (!IsPlaying)
            {
                IsPlaying = true;
                // Tab 3 is where the photos play; rbnMain_SelectionChanged also shows the log grid
                // for it.
                if (rbnMain.SelectedIndex != 3)
                {
                    rbnMain.SelectedIndex = 3;
                }
                // Both frames are reset: frame 0 shows the default picture above frame 1, and the
                // index restarts at 0.
                FillImage(imgPhoto0, @"../Images/WXLog.png", UriKind.Relative);
                Panel.SetZIndex(photoFrame0, 1);
                Panel.SetZIndex(photoFrame1, 0);
                m_imageIndex = 0;

                // With no selected log in the filtered list, Current is null: play starts from the
                // first log when none is selected, and finds no photo when the filter excludes it.
                m_currentLog = GetFirstLog2Play();
                m_currentPhoto = m_currentLog.Current == null ? Enumerable.Empty<Attachment>().GetEnumerator() : m_currentLog.Current.Attachments.GetEnumerator();
                // The first photo is fetched before the music or the timer starts, so play with no
                // usable photo ends with a warning and IsPlaying set back to false.
                Attachment photo = FetchNextPhoto();
                if (photo == null)
                {
                    MessageBox.Show("没有一张照片是有效的，请检查附件路径！", "播放照片", MessageBoxButton.OK, MessageBoxImage.Warning);
                    IsPlaying = false;
                    return;
                }

                TryPlayBackgroundMusic();
                DisplayPhoto(photo);

                // PhotoDuration is in seconds, for example 3.5 gives a 3.5 second interval. The
                // first photo is already shown, so it stays for one full interval before the first
                // tick.
                Single duration = m_viewModel.PhotoDuration;
                m_tmrPhoto.Interval = TimeSpan.FromSeconds(duration);
            }

            // Also reached when resuming after PauseCommand, which stops only the timer and leaves
            // IsPlaying true.
            if (!m_tmrPhoto.IsEnabled)
            {
                m_tmrPhoto.Start();
            }
        }
        private void PlayCommand_CanExecute(object sender, CanExecuteRoutedEventArgs e)
        {
            if (m_viewModel != null)
            {
                // Offered only when no new log is being created, the total duration is positive
                // and the timer is stopped, so the same command both starts and resumes play.
                // Before the view model exists, CanExecute keeps its default of false.
                e.CanExecute = !m_viewModel.NewState && m_viewModel.TotalDuration.TotalSeconds > 0 && !m_tmrPhoto.IsEnabled;
            }

        }

        private void PauseCommand_Executed(object sender, ExecutedRoutedEventArgs e)
        {
            m_tmrPhoto.Stop();
        }
        private void PauseCommand_CanExecute(object sender, CanExecuteRoutedEventArgs e)
        {
            e.CanExecute = IsPlaying && m_tmrPhoto.IsEnabled;
        }

        /// <summary>
        /// Ends the slideshow from either StopCommand or the last tick. It also resets the caption,
        /// brings the ribbon back, scrolls to the selected log, reloads attachments if the back
        /// side is showing, and stops the music.
        /// </summary>
        private void StopPlay()
        {
            m_tmrPhoto.Stop();
            IsPlaying = false;

            txbPhotoName.Text = "(照片文件名)";
            txtPhotoRemark.Text = "(照片备注)";
            rbnMain.IsMinimized = false;

            lsbFilteredLogs.ScrollIntoView(lsbFilteredLogs.SelectedItem);
            if (flpLog.IsFlipped)
            {
                m_viewModel.LogViewModel.ResetAttachments();
            }

            // Only a player that has audio open is stopped and closed.
            if (m_musicPlayer.HasAudio)
            {
                m_musicPlayer.Stop();
                m_musicPlayer.Close();
            }
            // The label goes back to showing the configured music folder.
            txtBackgroundMusic.Text = m_viewModel.BackgroundMusic;
        }
        private void StopCommand_Executed(object sender, ExecutedRoutedEventArgs e)
        {
            // Makes the list view's current item the selected log before stopping.
            lsbFilteredLogs.SelectedItem = lsbFilteredLogs.Items.CurrentItem;
            StopPlay();
        }
        private void StopCommand_CanExecute(object sender, CanExecuteRoutedEventArgs e)
        {
            e.CanExecute = IsPlaying;
        }

        /// <summary>
        /// Shared focus handler that selects all the text of the text box the event came from;
        /// other sources are ignored.
        /// </summary>
        private void TextBox_GotFocus(object sender, RoutedEventArgs e)
        {
            TextBox txbSource = e.Source as TextBox;
            if (txbSource == null)
            {
                return;
            }

            txbSource.SelectionStart = 0;
            txbSource.SelectionLength = txbSource.Text.Length;
        }

        private void FocusTitle()
        {
            logBasicEditView.txtTitle.Focus();
            logBasicEditView.txtTitle.SelectionStart = 0;
            logBasicEditView.txtTitle.SelectionLength = logBasicEditView.txtTitle.Text.Length;
        }

        private void btnChooseMusic_Click(object sender, RoutedEventArgs e)
        {
            System.Windows.Forms.FolderBrowserDialog dialog = new System.Windows.Forms.FolderBrowserDialog();
            dialog.ShowNewFolderButton = true;
            dialog.Description = "选择背景音乐";
            if (dialog.ShowDialog() == System.Windows.Forms.DialogResult.OK)
            {
                // Only the folder is stored; its files are listed each time play starts.
                m_viewModel.BackgroundMusic = dialog.SelectedPath;
            }
        }

        #region 朗读日志
        /// <summary>
        /// Disabled while a new log is being created, when no log is selected, or while the
        /// synthesizer is speaking. A paused synthesizer keeps the command enabled, so it can
        /// resume. Before load, CanExecute keeps its default.
        /// </summary>
        private void ReadAloudCommand_CanExecute(object sender, CanExecuteRoutedEventArgs e)
        {
            if (!IsLoaded)
            {
                return;
            }
            if (m_viewModel.NewState)
            {
                e.CanExecute = false;
                return;
            }

            if (m_viewModel.LogViewModel.SelectedLog == null)
            {
                e.CanExecute = false;
                return;
            }
            e.CanExecute = m_speaker.State != SynthesizerState.Speaking;
        }

        /// <summary>
        /// Returns an enumerator over the filtered logs that stops on the selected log, so the next
        /// MoveNext gives the log after it. Example: logs A, B, C with B selected: the loop moves
        /// to A, then to B, and stops; Current is B and MoveNext then gives C. If the selected log
        /// is not in the list, the loop ends when MoveNext returns false.
        /// </summary>
        private IEnumerator<Log> GetFirstLog2Play()
        {
            IEnumerator<Log> result = m_viewModel.FilterViewModel.FilteredLogs.GetEnumerator();
            while (result.Current != m_viewModel.LogViewModel.SelectedLog)
            {
                if (!result.MoveNext())
                {
                    break;
                }
            }

            return result;
        }

        /// <summary>
        /// A paused synthesizer is resumed rather than restarted. Otherwise it speaks the selected
        /// log's date and sets the step to date, so Speaker_SpeakCompleted continues with the
        /// title, the content, a closing phrase and then the following logs.
        /// </summary>
        private void ReadAloudCommand_Executed(object sender, ExecutedRoutedEventArgs e)
        {
            if (m_speaker.State == SynthesizerState.Paused)
            {
                m_speaker.Resume();
                return;
            }

            m_promptBuilder.ClearContent();
            m_promptBuilder.AppendText(m_viewModel.LogViewModel.SelectedLog.date.ToShortDateString());
            m_speaker.SpeakAsync(m_promptBuilder);

            IsReading = true;
            this.ReadingState = PelvoRo.View.ReadingState.date;
            // SpeakAsync returns at once and SpeakCompleted is raised later, so this assignment
            // still comes before the handler reads m_currentLog.Current for the title.
            m_currentLog = GetFirstLog2Play();
        }

        /// <summary>
        /// Each completed utterance speaks the next one: date, title, content, closing phrase.
        /// After the closing phrase it moves to the next filtered log, selects it and starts again
        /// with its date, or it finishes. Example with logs A and B starting at A: A's four parts,
        /// then B's; after B's closing phrase MoveNext fails, the done box appears and IsReading
        /// becomes false.
        /// </summary>
        private void Speaker_SpeakCompleted(object sender, SpeakCompletedEventArgs e)
        {
            m_promptBuilder.ClearContent();
            switch (this.ReadingState)
            {
                case PelvoRo.View.ReadingState.date:
                    m_promptBuilder.AppendText(m_currentLog.Current.title);
                    m_speaker.SpeakAsync(m_promptBuilder);
                    this.ReadingState = PelvoRo.View.ReadingState.title;
                    break;
                case PelvoRo.View.ReadingState.title:
                    m_promptBuilder.AppendText(m_currentLog.Current.content);
                    m_speaker.SpeakAsync(m_promptBuilder);
                    this.ReadingState = PelvoRo.View.ReadingState.content;
                    break;
                case PelvoRo.View.ReadingState.content:
                    m_promptBuilder.AppendText("全文毕");
                    m_speaker.SpeakAsync(m_promptBuilder);
                    this.ReadingState = PelvoRo.View.ReadingState.end;
                    break;
                case PelvoRo.View.ReadingState.end:
                    // A cancelled utterance stops the chain here. StopReadCommand_Executed sets
                    // the step to end before it cancels, so a cancellation lands in this branch.
                    if (!e.Cancelled && m_currentLog.MoveNext())
                    {
                        m_promptBuilder.AppendText(m_currentLog.Current.date.ToShortDateString());
                        m_speaker.SpeakAsync(m_promptBuilder);
                        this.ReadingState = PelvoRo.View.ReadingState.date;
                        m_viewModel.LogViewModel.SelectedLog = m_currentLog.Current;
                        lsbFilteredLogs.ScrollIntoView(lsbFilteredLogs.SelectedItem);
                    }
                    else
                    {
                        // The completion message is shown only when reading ran to the end, not
                        // when it was stopped.
                        if (!e.Cancelled)
                        {
                            MessageBox.Show("朗读完毕！", "朗读日志", MessageBoxButton.OK, MessageBoxImage.Information);
                        }
                        IsReading = false;
                    }
                    break;
                default:
                    break;
            }
        }
        private void PauseReadCommand_CanExecute(object sender, CanExecuteRoutedEventArgs e)
        {
            if (IsLoaded)
            {
                // Pause is offered only while the synthesizer is speaking.
                e.CanExecute = m_speaker.State == SynthesizerState.Speaking;
            }
        }
        private void PauseReadCommand_Executed(object sender, ExecutedRoutedEventArgs e)
        {
            m_speaker.Pause();
        }
        private void StopReadCommand_CanExecute(object sender, CanExecuteRoutedEventArgs e)
        {
            if (IsLoaded)
            {
                e.CanExecute = IsReading;
            }
        }

        /// <summary>
        /// Resumes a paused synthesizer, sets the step to end, then cancels all queued speech. The
        /// cancelled completion then lands in the finishing branch, which clears IsReading without
        /// a message.
        /// </summary>
        private void StopReadCommand_Executed(object sender, ExecutedRoutedEventArgs e)
        {
            if (m_speaker.State == SynthesizerState.Paused)
            {
                m_speaker.Resume();
            }
            this.ReadingState = PelvoRo.View.ReadingState.end;
            m_speaker.SpeakAsyncCancelAll();
        }
        #endregion

        /// <summary>
        /// Shows two save dialogs in a row, first for the diary database (.zdf) and then for the
        /// configuration (.ini), and either can be cancelled on its own. The results of the backups
        /// actually run are joined into one box, which uses the Warning icon if either failed.
        /// Nothing is shown when both dialogs are cancelled.
        /// </summary>
        private void BackupInstantlyCommand_Executed(object sender, ExecutedRoutedEventArgs e)
        {
            string backupPath = null;
            string configPath = null;
            string backupMsg = null;
            string configMsg = null;
            MessageBoxImage msgBoxImg = MessageBoxImage.Information;

            Microsoft.Win32.SaveFileDialog fileDialog = new Microsoft.Win32.SaveFileDialog();
            fileDialog.Title = "备份电子日记本";
            fileDialog.Filter = string.Format("电子日记本|*.{0}", "zdf");
            fileDialog.FileName = string.Format("我的日记本.{0}", "zdf");
            if (!string.IsNullOrEmpty(Settings.Default.AttachmentFolder))
            {
                fileDialog.InitialDirectory = Settings.Default.AttachmentFolder;
            }
            if (fileDialog.ShowDialog() == true)
            {
                backupPath = fileDialog.FileName;
                if (Z_Connection.SaveAndBackupDB(backupPath))
                {
                    backupMsg = "备份日记本成功！";
                    msgBoxImg = MessageBoxImage.Information;
                }
                else
                {
                    backupMsg = "备份日记本失败！";
                    msgBoxImg = MessageBoxImage.Warning;
                }
            }

            fileDialog.Title = "备份程序配置";
            fileDialog.Filter = "程序配置|*.ini";
            fileDialog.FileName = "我的日记本.ini";
            // The second dialog starts in the attachment folder only if the first one ran no
            // backup; otherwise its initial directory is cleared.
            if (string.IsNullOrEmpty(backupMsg) && !string.IsNullOrEmpty(Settings.Default.AttachmentFolder))
            {
                fileDialog.InitialDirectory = Settings.Default.AttachmentFolder;
            }
            else
            {
                fileDialog.InitialDirectory = null;
            }
            if (fileDialog.ShowDialog() == true)
            {
                configPath = fileDialog.FileName;
                if (Z_Connection.SaveOrBackupConfiguration(configPath))
                {
                    configMsg = "备份程序配置成功！";
                }
                else
                {
                    configMsg = "备份程序配置失败！";
                    // A successful configuration backup does not reset the icon, so a failed
                    // database backup keeps the Warning icon.
                    msgBoxImg = MessageBoxImage.Warning;
                }
            }

            if (!string.IsNullOrEmpty(backupMsg) || !string.IsNullOrEmpty(configMsg))
            {
                MessageBox.Show(backupMsg + configMsg, "备份操作", MessageBoxButton.OK, msgBoxImg);
            }
        }

        /// <summary>
        /// When checked, the list grid moves left by MinWidth minus the toggle width. Example: left
        /// margin 5, MinWidth 200 and toggle width 30 give 5 − 170 = −165. When unchecked, the
        /// margin goes back to 5 on every side.
        /// </summary>
        private void tbLogList_Click(object sender, RoutedEventArgs e)
        {
            if (tgbLogList.IsChecked == true)
            {
                gdLogList.Margin = new Thickness(gdLogList.Margin.Left - (gdLogList.MinWidth - tgbLogList.Width), gdLogList.Margin.Top, gdLogList.Margin.Right, gdLogList.Margin.Bottom);
            }
            else
            {
                gdLogList.Margin = new Thickness(5);
            }
        }

        private void btnNewLog_Click(object sender, RoutedEventArgs e)
        {
            if (rbnMain.SelectedIndex != 1)
            {
                rbnMain.SelectedIndex = 1;
            }
        }

        /// <summary>
        /// The image's Tag holds what to launch; any failure, including a missing Tag, is shown
        /// with the full exception text.
        /// </summary>
        private void imgLogo_MouseUp(object sender, MouseButtonEventArgs e)
        {
            try
            {
                Image source = sender as Image;
                String processPath = source.Tag.ToString();
                Process.Start(processPath);
            }
            catch (Exception ex)
            {
                MessageBox.Show(ex.ToString(), "imgLogo_MouseUp", MessageBoxButton.OK, MessageBoxImage.Error);
            }
        }

        /// <summary>
        /// Does nothing when no folder is set or the folder does not exist, and m_bgMusics and
        /// m_curMusic then stay as they were. Otherwise it lists the folder's top-level audio files
        /// again and plays the first; MusicPlayer_MediaEnded continues from there.
        /// </summary>
        private void TryPlayBackgroundMusic()
        {
            if (string.IsNullOrEmpty(m_viewModel.BackgroundMusic) || !Directory.Exists(m_viewModel.BackgroundMusic))
            {
                return;
            }

            var dir = new DirectoryInfo(m_viewModel.BackgroundMusic);
            m_bgMusics.Clear();
            foreach (var file in dir.GetFiles())
            {
                // The type is decided by the last four characters in lower case, for example
                // "Song.MP3" gives ".mp3".
                String suffix = file.FullName.Substring(file.FullName.Length - 4).ToLowerInvariant();
                if (suffix == ".mp3" || suffix == ".wav" || suffix == ".wma")
                {
                    m_bgMusics.Add(file.FullName);
                }
            }
            m_curMusic = m_bgMusics.GetEnumerator();
            if (m_curMusic.MoveNext())
            {
                m_musicPlayer.Open(new Uri(m_curMusic.Current, UriKind.Absolute));
                m_musicPlayer.Play();

                FileInfo fi = new FileInfo(m_curMusic.Current);
                txtBackgroundMusic.Text = fi.Name;
            }
            else
            {
                txtBackgroundMusic.Text = "（没有可播放的音频文件）";
            }
        }

        /// <summary>
        /// From the keyboard shortcut the event source is the window, so the toggle button is
        /// flipped here; when the button itself is clicked, IsChecked has already changed.
        /// Unchecked shows the edit views; checked shows the browse views and refreshes the page.
        /// </summary>
        private void SwitchModeCommand_Executed(object sender, ExecutedRoutedEventArgs e)
        {
            if (e.Source is MainView)//作为快捷键启动的时候
            {
                rtbSwitchMode.IsChecked = !rtbSwitchMode.IsChecked;
            }

            if (rtbSwitchMode.IsChecked == false)
            {
                logBasicEditView.Visibility = Visibility.Visible;
                AttachmentEditView.Visibility = Visibility.Visible;
                logBasicBrowseView.Visibility = Visibility.Collapsed;
                AttachmentBrowseView.Visibility = Visibility.Collapsed;
            }
            else
            {
                logBasicEditView.Visibility = Visibility.Collapsed;
                AttachmentEditView.Visibility = Visibility.Collapsed;
                logBasicBrowseView.Visibility = Visibility.Visible;
                AttachmentBrowseView.Visibility = Visibility.Visible;

                m_viewModel.LogViewModel.RefreshPage();
            }
        }
        private void SwitchModeCommand_CanExecute(object sender, CanExecuteRoutedEventArgs e)
        {
            if (IsLoaded)
            {
                // Switching is blocked while reading aloud and on tab 0, which shows statistics.
                e.CanExecute = !IsReading && rbnMain.SelectedIndex != 0;
            }
        }

        /// <summary>
        /// With the flipper on its back side, a new selection reloads the attachments; otherwise
        /// focus moves to fdrLogBasic in the browse view.
        /// </summary>
        private void lsbFilteredLogs_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            if (flpLog.IsFlipped)
            {
                m_viewModel.LogViewModel.ResetAttachments();
            }
            else
            {
                logBasicBrowseView.fdrLogBasic.Focus();
            }
        }

        private void lsbLiteraryForms_Loaded(object sender, RoutedEventArgs e)
        {
            // Fills the list with every LiteraryFormEnum value; lsbLiteraryForms_SelectionChanged
            // casts each selected item back to that enum.
            lsbLiteraryForms.ItemsSource = Enum.GetValues(typeof(LiteraryFormEnum));
        }

        /// <summary>
        /// Shows tab 1, asks the view model to start a new log, then focuses the title and selects
        /// its text.
        /// </summary>
        private void NewLogCommand_Executed(object sender, ExecutedRoutedEventArgs e)
        {
            if (rbnMain.SelectedIndex != 1)
            {
                rbnMain.SelectedIndex = 1;
            }

            m_viewModel.NewBuildLog();

            FocusTitle();
        }
        private void NewLogCommand_CanExecute(object sender, CanExecuteRoutedEventArgs e)
        {
            if (IsLoaded)
            {
                // A new log cannot be started while one is pending; SaveNewCommand below is
                // enabled in exactly that case.
                e.CanExecute = !m_viewModel.NewState && !ReadWriteLogMode;
            }
        }

        private void SaveNewCommand_Executed(object sender, ExecutedRoutedEventArgs e)
        {
            m_viewModel.SaveNewLog();
        }
        private void SaveNewCommand_CanExecute(object sender, CanExecuteRoutedEventArgs e)
        {
            if (IsLoaded)
            {
                e.CanExecute = m_viewModel.NewState && !ReadWriteLogMode;
            }
        }

        /// <summary>
        /// On Enter, pushes the text box's bound value to its source only if validation passes,
        /// without waiting for the binding's usual update trigger; the sender is expected to have a
        /// Text binding.
        /// </summary>
        private void TextBox_KeyEnter(object sender, KeyEventArgs e)
        {
            if (e.Key == Key.Return)
            {
                var tbx = sender as TextBox;
                BindingExpression be = tbx.GetBindingExpression(TextBox.TextProperty);
                if (be.ValidateWithoutUpdate())
                {
                    be.UpdateSource();
                }
            }
        }

        private void flpLog_Flip(object sender, RoutedEventArgs e)
        {
            // Turning to the back side with a log selected reloads that log's attachments.
            if (flpLog.IsFlipped && m_viewModel.LogViewModel.SelectedLog != null)
            {
                m_viewModel.LogViewModel.ResetAttachments();
            }
        }

        private void flpLog_Loaded(object sender, RoutedEventArgs e)
        {
            // The Flip handler is attached once the flipper is loaded.
            flpLog.Flip += flpLog_Flip;
        }

        private void btnOperationTips_Click(object sender, RoutedEventArgs e)
        {
            String tips = "提示1：右击Ribbon功能区可以弹出右键菜单，选择“Minimize the Ribbon”可以收缩Ribbon功能区；\r\n提示2：点击日志正文部分下方的圆形按钮可以翻转到附件页面；\r\n提示3：在阅读模式下，点击正文部分并按[Ctrl + F]可以执行文本检索；\r\n提示4：还原主窗口可能会导致某些筛选功能不可用。";
            MessageBox.Show(tips, "操作提示", MessageBoxButton.OK, MessageBoxImage.Information);
        }

        private void PrintCommand_CanExecute(object sender, CanExecuteRoutedEventArgs e)
        {
            if (!IsLoaded)
            {
                return;
            }

            e.CanExecute = ReadWriteLogMode && m_viewModel.LogViewModel.SelectedLog != null;
        }
        /// <summary>
        /// Sizes the page to the printable area from the dialog, taking the bottom padding off the
        /// height, and sets the column to the width inside the side padding. Example: a printable
        /// width of 793.7 gives a column of 793.7 − 30 − 30 = 733.7. It then binds the document to
        /// the selected log and prints through FlowDocumentPaginator, which also receives the log's
        /// date; the log's title becomes the print job description.
        /// </summary>
        private void PrintCommand_Executed(object sender, ExecutedRoutedEventArgs e)
        {
            var printDlg = new PrintDialog();
            if (printDlg.ShowDialog() == true)
            {
                m_printDocument.PageWidth = printDlg.PrintableAreaWidth;
                m_printDocument.PageHeight = printDlg.PrintableAreaHeight - m_printDocument.PagePadding.Bottom;
                m_printDocument.ColumnWidth = m_printDocument.PageWidth - m_printDocument.PagePadding.Left - m_printDocument.PagePadding.Right;
                m_printDocument.DataContext = m_viewModel.LogViewModel.SelectedLog;

                PelvoRo.Component.FlowDocumentPaginator paginator = new PelvoRo.Component.FlowDocumentPaginator(m_printDocument, m_viewModel.LogViewModel.SelectedLog.date);
                printDlg.PrintDocument(paginator, m_viewModel.LogViewModel.SelectedLog.title);
            }
        }

        private void MainView_Closing(object sender, CancelEventArgs e)
        {
            // A selected log whose Id is 0 is treated as a new log not yet saved. Cancel is the
            // default button, and choosing it keeps the window open.
            if (m_viewModel.LogViewModel.SelectedLog != null && m_viewModel.LogViewModel.SelectedLog.Id == 0)
            {
                String message = "有正在新建的日志，您确定不保存就退出吗？";
                MessageBoxResult result = MessageBox.Show(message, "退出确认", MessageBoxButton.OKCancel, MessageBoxImage.Question, MessageBoxResult.Cancel);
                if (MessageBoxResult.Cancel == result)
                {
                    e.Cancel = true;
                }
            }
        }

        private void btnOpenMusicDirectory_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                // Process.Start on a folder path opens that folder in the shell; a failure is
                // shown with the clicked ribbon button's label as the title.
                Process.Start(m_viewModel.BackgroundMusic);
            }
            catch (Exception ex)
            {
                RibbonButton btn = e.Source as RibbonButton;
                MessageBox.Show(ex.ToString(), btn.Label, MessageBoxButton.OK, MessageBoxImage.Error);
            }
        }
        private void btnOpenAttachmentFolder_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                Process.Start(m_viewModel.AttachmentFolder);
            }
            catch (Exception ex)
            {
                RibbonButton btn = e.Source as RibbonButton;
                MessageBox.Show(ex.ToString(), btn.Label, MessageBoxButton.OK, MessageBoxImage.Error);
            }
        }

        private void MainView_Activated(object sender, EventArgs e)
        {
            // Activated fires each time the window gains focus; the flag limits the upgrade notice
            // to the first activation.
            if (m_activated)
            {
                return;
            }
            m_activated = true;
            if (m_viewModel.InformUpgraded)
            {
                MessageBox.Show("您的数据库版本已升级！", "升级", MessageBoxButton.OK, MessageBoxImage.Information);
            }
        }
    }
}
