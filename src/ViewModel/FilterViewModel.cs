/*
 * Builds a query over the stored logs from the user's filter choices, runs it on a
 * BackgroundWorker and copies the date-ordered results into FilteredLogs for binding. Each
 * command, and the ID setter, first stores a query in m_filteredLogs and then calls
 * LoadFilterLogs. If the worker is busy, LoadFilterLogs cancels it instead, and the completion
 * handler restarts it so that the newest query is the one whose results are shown. The worker
 * passes its list back through m_bufferLogs, and ResetFilterLogs, called from the completion
 * handler, refills the collection and raises OnFiltered. The date range and the tag mode live in
 * application settings rather than in fields.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Linq;
using System.Windows;
using PelvoRo.DataLogical;
using PelvoRo.Helper;

namespace PelvoRo.ViewModel
{
    public class FilterViewModel : ViewModelBase
    {
        /// <summary>
        /// FilterLogs applies no length filter when WordsRange equals this value or -1, and this is
        /// also WordsRange's starting value.
        /// </summary>
        private const int c_defaultWordsRange = 6;

        private const int c_allLiteraryForms = 5;

        /// <summary>
        /// Raised by ResetFilterLogs after FilteredLogs has been refilled.
        /// </summary>
        public event EventHandler OnFiltered;

        public ObservableCollection<Log> FilteredLogs { get; private set; }
        /// <summary>
        /// Holds the most recently requested query. The completion handler compares the worker's
        /// result against this reference to tell whether a newer query replaced it during the run.
        /// </summary>
        private IQueryable<Log> m_filteredLogs;
        /// <summary>
        /// Written on the worker thread and read in RunWorkerCompleted. It holds the executed,
        /// date-ordered results of the last query the worker ran.
        /// </summary>
        private List<Log> m_bufferLogs;

        #region PublicProperty
        private int _TextContainSelection;
        /// <summary>
        /// Chooses what FilterText is matched against in FilterLogs: 0 is the title, 1 the content,
        /// and 2 any attachment remark. Any other value applies no text filter.
        /// </summary>
        public int TextContainSelection
        {
            get { return _TextContainSelection; }
            set
            {
                _TextContainSelection = value;
                OnPropertyChanged("TextContainSelection");
            }
        }

        private string _filterText;

        public string FilterText
        {
            get { return _filterText; }
            set
            {
                _filterText = value;
                OnPropertyChanged("FilterText");
            }
        }

        private int _WordsRange = c_defaultWordsRange;
        /// <summary>
        /// Selects a content-length band in FilterLogs. A value of 0 means at most 125 characters,
        /// and n above 0 means more than 125·2^(n-1) and at most 125·2^n, so 2 gives more than 250
        /// and at most 500.
        /// </summary>
        public int WordsRange
        {
            get { return _WordsRange; }
            set
            {
                _WordsRange = value;
                OnPropertyChanged("WordsRange");
            }
        }

        private string _ID;

        /// <summary>
        /// A non-empty value saves pending changes, replaces the query with a lookup by Id and
        /// starts loading. The value must parse as an int, or int.Parse throws. Null or empty only
        /// updates the property.
        /// </summary>
        public string ID
        {
            get { return _ID; }
            set
            {
                _ID = value;
                OnPropertyChanged("ID");

                if (!string.IsNullOrEmpty(value))
                {
                    lock (Z_Connection.Entities) Z_Connection.Entities.SaveChanges();

                    int id = int.Parse(value);
                    m_filteredLogs = Z_Connection.Entities.Logs.Where(l => l.Id == id);
                    LoadFilterLogs();
                }
            }
        }

        /// <summary>
        /// StartDate and EndDate are read from and written to Properties.Settings.Default rather
        /// than a field. FilterLogs uses both as inclusive bounds on the log date.
        /// </summary>
        public DateTime StartDate
        {
            get { return Properties.Settings.Default.FilterStartDate; }
            set
            {
                Properties.Settings.Default.FilterStartDate = value;
                OnPropertyChanged("StartDate");
            }
        }

        public DateTime EndDate
        {
            get { return Properties.Settings.Default.FilterEndDate; }
            set
            {
                Properties.Settings.Default.FilterEndDate = value;
                OnPropertyChanged("EndDate");
            }
        }

        private List<byte> _selectedLiteraryFormIDs = new List<byte>();

        /// <summary>
        /// Returned by reference with no setter, so callers change the list in place. An empty list
        /// means no literary-form filter.
        /// </summary>
        public List<byte> SelectedLiteraryFormIDs
        {
            get { return _selectedLiteraryFormIDs; }
        }

        private bool _AttachmentTypeSelection;
        /// <summary>
        /// When true, FilterLogs filters on attachments. A log must carry every selected type, or,
        /// when none is selected, have no attachments at all.
        /// </summary>
        public bool AttachmentTypeSelection
        {
            get { return _AttachmentTypeSelection; }
            set
            {
                _AttachmentTypeSelection = value;
                OnPropertyChanged("AttachmentTypeSelection");
            }
        }

        private List<byte> _selectedAttachmentTypeIDs = new List<byte>();

        public List<byte> SelectedAttachmentTypeIDs
        {
            get { return _selectedAttachmentTypeIDs; }
        }

        /// <summary>
        /// Picks how SelectedTags is matched in FilterLogs, with values 0 to 3. Any other value
        /// skips tag filtering.
        /// </summary>
        public byte TagFilterMode
        {
            get { return Properties.Settings.Default.TagFilterMode; }
            set
            {
                Properties.Settings.Default.TagFilterMode = value;
                OnPropertyChanged("TagFilterMode");
            }
        }

        private ObservableCollection<Tag> _selectedTags = new ObservableCollection<Tag>();

        /// <summary>
        /// Replacing the collection through the setter raises no property change notification.
        /// </summary>
        public ObservableCollection<Tag> SelectedTags
        {
            get { return _selectedTags; }
            set { _selectedTags = value; }
        }
        #endregion

        #region Methods
        /// <summary>
        /// Counts attachments, not logs, of type 照片 or 视频 across FilteredLogs. For example, a log
        /// with three such attachments adds three.
        /// </summary>
        public int GetPhotoNumber()
        {
            int number = 0;
            foreach (var log in FilteredLogs)
            {
                foreach (var item in log.Attachments)
                {
                    if (item.type == (byte)AttachmentTypeEnum.照片 ||
                        item.type == (byte)AttachmentTypeEnum.视频)
                        number++;
                }
            }
            return number;
        }
        #endregion

        #region Filter Logs Worker

        private bool _isCalculating;

        public bool IsCalculating
        {
            get { return _isCalculating; }
            set
            {
                _isCalculating = value;
                OnPropertyChanged("IsCalculating");
            }
        }
        /// <summary>
        /// A single worker is reused for every load. RunWorkerAsync throws while the worker is
        /// busy, which is why LoadFilterLogs cancels instead of starting a second run.
        /// </summary>
        BackgroundWorker m_filterWorker = new BackgroundWorker();

        /// <summary>
        /// 初始化时，设置内容
        /// </summary>
        public FilterViewModel()
            : base()
        {
            SetUpCommands();
            FilteredLogs = new ObservableCollection<Log>();

            // Without this flag, the CancelAsync call in LoadFilterLogs would throw
            // InvalidOperationException.
            m_filterWorker.WorkerSupportsCancellation = true;
            m_filterWorker.DoWork += FilterWorker_DoWork;
            m_filterWorker.RunWorkerCompleted += FilterWorker_RunWorkerCompleted;
        }

        /// <summary>
        /// A cancelled run, or one whose query was replaced while it ran, happens because
        /// LoadFilterLogs was called while busy. Restarting here runs the latest m_filteredLogs,
        /// and IsCalculating stays true until a run of the latest query finishes or one fails.
        /// </summary>
        private void FilterWorker_RunWorkerCompleted(object sender, System.ComponentModel.RunWorkerCompletedEventArgs e)
        {
            if (e.Error != null)
            {
                MessageBox.Show(e.Error.Message, "筛选日志", MessageBoxButton.OK, MessageBoxImage.Error);
                IsCalculating = false;
            }
            else if (e.Cancelled == false && e.Result == m_filteredLogs)
            {
                // The comparison is by reference: the result is the query object the run began
                // with. A query swapped in by a later command therefore falls through to the
                // restart branch.
                ResetFilterLogs(m_bufferLogs);

                IsCalculating = false;
            }
            else
                //重新筛选
                m_filterWorker.RunWorkerAsync();
        }

        /// <summary>
        /// Runs on a worker thread. Cancellation is checked only before the query executes, so a
        /// run already past this point finishes, and its result is dropped if the query changed.
        /// </summary>
        private void FilterWorker_DoWork(object sender, System.ComponentModel.DoWorkEventArgs e)
        {
            if (m_filterWorker.CancellationPending)
            {
                e.Cancel = true;
                return;
            }

            // The context is shared with the UI thread, which saves through it under the same lock.
            lock (Z_Connection.Entities)
            if (m_filteredLogs != null)
            {
                // ToList executes the query here, off the UI thread. m_bufferLogs is handed to the
                // UI only in RunWorkerCompleted, with the query it ran as the result.
                e.Result = m_filteredLogs;
                m_bufferLogs = ((IQueryable<Log>)e.Result).OrderBy(l => l.date).ToList();

                // Marks a log playable when it has at least one 照片 or 視频 attachment, the same test
                // GetPhotoNumber counts. This runs inside the lock, before the list reaches the
                // UI.
                foreach (Log item in m_bufferLogs)
                {
                    item.CanPlay = item.Attachments.Any(x => x.type == (byte)AttachmentTypeEnum.照片 ||
                                    x.type == (byte)AttachmentTypeEnum.视频);
                }
            }
        }

        private void LoadFilterLogs()
        {
            // This only requests cancellation, since DoWork may already be past its check. In
            // either case RunWorkerCompleted restarts the worker for the newer query, and
            // IsCalculating stays true from the earlier start.
            if (m_filterWorker.IsBusy)
                m_filterWorker.CancelAsync();
            else
            {
                IsCalculating = true;
                //进行筛选
                m_filterWorker.RunWorkerAsync();
            }
        }
        #endregion

        #region Commands
        public DelegateCommand RefreshFilterCommand
        {
            get;
            private set;
        }
        public DelegateCommand SiftLastWeekCommand
        {
            get;
            private set;
        }
        public DelegateCommand SiftThisWeekCommand
        {
            get;
            private set;
        }
        public DelegateCommand SiftThisMonthCommand
        {
            get;
            private set;
        }
        
        private void SetUpCommands()
        {
            RefreshFilterCommand = new DelegateCommand(RefreshFilterCommand_Execute);
            SiftLastWeekCommand = new DelegateCommand(SiftLastWeekCommand_Execute);
            SiftThisWeekCommand = new DelegateCommand(SiftThisWeekCommand_Execute);
            SiftThisMonthCommand = new DelegateCommand(SiftThisMonthCommand_Execute);
        }

        /// <summary>
        /// Composes a deferred query in which only SaveChanges touches the store, so pending edits
        /// are visible when the query runs. Filters are ANDed in order: text, length, date,
        /// literary form, attachments, then tags. The lambdas refer to properties such as
        /// FilterText and StartDate, which are read when the worker executes the query, not here.
        /// </summary>
        private IQueryable<Log> FilterLogs()
        {
            lock (Z_Connection.Entities) Z_Connection.Entities.SaveChanges();

            IQueryable<Log> logs = Z_Connection.Entities.Logs;

            if (string.IsNullOrEmpty(FilterText) == false)
            {
                switch (TextContainSelection)
                {
                    case 0:
                        logs = logs.Where(l => l.title.Contains(FilterText));
                        break;
                    case 1:
                        logs = logs.Where(l => l.content.Contains(FilterText));
                        break;
                    case 2:
                        logs = logs.Where(l => l.Attachments.Any(at => at.remark.Contains(FilterText)));
                        break;
                    default:
                        break;
                }
            }

            // A value of -1 or the default means any length, so no band is applied.
            if (WordsRange != -1 && WordsRange != c_defaultWordsRange)
            {
                if (WordsRange == 0)
                    logs = logs.Where(l => 0 <= l.content.Length && l.content.Length <= 125);
                else
                {
                    int num1 = 125 * (int)Math.Pow(2, WordsRange - 1);
                    int num2 = 125 * (int)Math.Pow(2, WordsRange);
                    logs = logs.Where(l => num1 < l.content.Length && l.content.Length <= num2);
                }
            }

            logs = logs.Where(l => StartDate <= l.date && l.date <= EndDate);

            if (SelectedLiteraryFormIDs.Any() == true)
                logs = logs.Where(l => SelectedLiteraryFormIDs.Contains(l.literaryForm));

            if (AttachmentTypeSelection)
            {
                if (SelectedAttachmentTypeIDs.Any() == true)
                {
                    // Every selected type must appear among the log's attachments, and extra types
                    // are allowed. With {1,3} selected, a log with types 1, 2 and 3 passes, but
                    // one with 1 and 2 does not.
                    logs = logs.Where(l => SelectedAttachmentTypeIDs.All(id => l.Attachments.Any(at => at.type == id)));
                }
                else
                    logs = logs.Where(l => l.Attachments.Count == 0);
            }

            if (SelectedTags.Any() == true)
            {
                // A deferred projection of the selected Ids, folded into each tag expression
                // below.
                var tSelectedTags = SelectedTags.Select(s => s.Id);
                switch (TagFilterMode)
                {
                    // Mode 0 requires an exact set match: every tag on the log is selected, and
                    // every selected tag is on the log.
                    case 0:
                        logs = logs.Where(l => l.Tags.All(t => tSelectedTags.Any(s => s == t.Id)) == true
                                           && tSelectedTags.All(s => l.Tags.Any(t => t.Id == s)) == true);
                        break;
                    case 1:
                        // Mode 1 requires the log to carry all selected tags and allows others as
                        // well.
                        logs = logs.Where(l => tSelectedTags.All(s => l.Tags.Any(t => t.Id == s)) == true);
                        break;
                    case 2:
                        // Mode 2 requires every tag on the log to be selected. A log with no tags
                        // passes, because All over an empty set is true.
                        logs = logs.Where(l => l.Tags.All(t => tSelectedTags.Any(s => s == t.Id)) == true);
                        break;
                    case 3:
                        // Mode 3 requires at least one tag in common with the selection.
                        logs = logs.Where(l => l.Tags.Any(t => tSelectedTags.Any(s => s == t.Id)) == true);
                        break;
                    default:
                        break;
                }
            }

            return logs;
        }

        public void RemoveSelectedTag(Tag tag)
        {
            SelectedTags.Remove(tag);
        }

        /// <summary>
        /// A null argument leaves both the collection and OnFiltered untouched. Otherwise the
        /// collection is cleared and items are added one at a time, so bindings see a notification
        /// per item.
        /// </summary>
        public void ResetFilterLogs(IEnumerable<Log> logs)
        {
            if (logs == null)
                return;

            FilteredLogs.Clear();
            foreach (var item in logs)
            {
                FilteredLogs.Add(item);
            }

            if (OnFiltered != null)
                OnFiltered(this, EventArgs.Empty);
        }

        /// <summary>
        /// 刷新筛选日志
        /// </summary>
        /// <param name="parameter"></param>
        private void RefreshFilterCommand_Execute(object parameter)
        {
            // Builds the query on the calling thread from the current filter properties, including
            // the save, before handing it to the worker.
            m_filteredLogs = FilterLogs();
            LoadFilterLogs();
        }
        /// <summary>
        /// 筛选上周的日志
        /// </summary>
        /// <param name="parameter"></param>
        private void SiftLastWeekCommand_Execute(object parameter)
        {
            DateTime day1, day7;
            Z_Tools.GetWeekDate(DateTime.Today.Subtract(TimeSpan.FromDays(7)), out day1, out day7);

            // Unlike FilterLogs, the week and month commands skip SaveChanges and ignore every
            // other filter property.
            m_filteredLogs = Z_Connection.Entities.Logs.Where(l => day1 <= l.date && l.date <= day7);
            LoadFilterLogs();
        }
        /// <summary>
        /// 筛选这周的日志
        /// </summary>
        /// <param name="parameter"></param>
        private void SiftThisWeekCommand_Execute(object parameter)
        {
            DateTime day1, day7;
            Z_Tools.GetWeekDate(DateTime.Today, out day1, out day7);

            m_filteredLogs = Z_Connection.Entities.Logs.Where(l => day1 <= l.date && l.date <= day7);
            LoadFilterLogs();
        }
        /// <summary>
        /// 筛选这个月的日志
        /// </summary>
        /// <param name="parameter"></param>
        private void SiftThisMonthCommand_Execute(object parameter)
        {
            // Matches logs in the current calendar month of the current year. DateTime.Today sits
            // inside the expression, so it is read when the query runs.
            m_filteredLogs = Z_Connection.Entities.Logs.Where(l => l.date.Year == DateTime.Today.Year && l.date.Month == DateTime.Today.Month);
            LoadFilterLogs();
        }
        #endregion
    }
}
