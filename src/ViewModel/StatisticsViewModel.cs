/*
 * Computes statistics over log entries in a date range and exposes each figure as a
 * change-notifying property for binding. A refresh first saves the shared entity context on one
 * background worker. Only when that save ends without error or cancellation does a second worker
 * run every counting step in a fixed order, holding a lock on the same context. The log query is
 * filtered by StartDate and EndDate, and the attachment query is joined to that log query, while
 * the tag query covers all tags. Tag totals and per-attribute tag counts therefore ignore the date
 * range, and log and attachment figures follow it. After counting, command state is re-queried so
 * the two commands that hand the longest and highest-scoring logs to the supplied handler can
 * enable.
 */
using System;
using System.Linq;
using System.ComponentModel;
using System.Collections.Generic;
using System.Windows;
using System.Windows.Input;
using System.Data.Objects.DataClasses;
using PelvoRo.DataLogical;
using PelvoRo.Properties;

namespace PelvoRo.ViewModel
{
    /// <summary>
    /// 统计分析
    /// </summary>
    public class StatisticsViewModel : ViewModelBase
    {
        /// <summary>
        /// 后台工作者,用于保存数据
        /// </summary>
        BackgroundWorker m_saveWorker;

        /// <summary>
        /// 后台工作者,用于统计数据
        /// </summary>
        BackgroundWorker m_allWorker;

        #region 所有成员变量

        /// <summary>
        /// 是否正在计算
        /// </summary>
        bool _isCalculating;

        /// <summary>
        /// 日志
        /// </summary>
        private IQueryable<Log> _logs;
        /// <summary>
        /// 标签
        /// </summary>
        public IQueryable<Tag> _tags;
        /// <summary>
        /// 附件
        /// </summary>
        private IQueryable<Attachment> _attachments;
        /// <summary>
        /// 统计开始日期
        /// </summary>
        DateTime _startDate;
        /// <summary>
        /// 统计结束日期
        /// </summary>
        DateTime _endDate;
        /// <summary>
        /// 标签组总数
        /// </summary>
        Int32 _tagGroupTotal;
        /// <summary>
        /// 标签总数
        /// </summary>
        double _tagTotal;
        /// <summary>
        /// 日志总数
        /// </summary>
        double _logTotal;
        /// <summary>
        /// 附件总数
        /// </summary>
        double _attachmentTotal;
        /// <summary>
        /// 字数总数
        /// </summary>
        Int32 _wordTotal;

        /// <summary>
        /// Tag counts per attribute, filled by CalculateTag. Part1 counts tags whose attribute is
        /// null, and Part2 to Part6 count attribute values 1 to 5. Attribute 0, which TagGroupTotal
        /// counts, falls in none of them, and so does any value above 5.
        /// </summary>
        Int32 _tagPart1;
        Int32 _tagPart2;
        Int32 _tagPart3;
        Int32 _tagPart4;
        Int32 _tagPart5;
        Int32 _tagPart6;

        /// <summary>
        /// Each TagPartN as a percentage of TagTotal, from 0 to 100. All six are set to 0 when
        /// TagTotal is 0, so no division by zero takes place.
        /// </summary>
        double _tagPercent1;
        double _tagPercent2;
        double _tagPercent3;
        double _tagPercent4;
        double _tagPercent5;
        double _tagPercent6;

        /// <summary>
        /// Running sums of the tag percentages: AggregatePercentN is Percent1 through PercentN
        /// added together. Only 2 to 5 are kept, since the sum through 1 is Percent1 itself. With
        /// percents 10, 20, 30 and 15, the values are 30, 60 and 75.
        /// </summary>
        double _tagAggregatePercent2;
        double _tagAggregatePercent3;
        double _tagAggregatePercent4;
        double _tagAggregatePercent5;

        /// <summary>
        /// Attachment counts by type 1 to 6, taken over attachments that belong to logs inside the
        /// date range. Filled by CalculateAttachment.
        /// </summary>
        Int32 _attachmentPart1;
        Int32 _attachmentPart2;
        Int32 _attachmentPart3;
        Int32 _attachmentPart4;
        Int32 _attachmentPart5;
        Int32 _attachmentPart6;

        /// <summary>
        /// Each AttachmentPartN as a percentage of AttachmentTotal, or 0 when the range holds no
        /// attachments.
        /// </summary>
        double _attachmentPercent1;
        double _attachmentPercent2;
        double _attachmentPercent3;
        double _attachmentPercent4;
        double _attachmentPercent5;
        double _attachmentPercent6;

        /// <summary>
        /// Cumulative attachment percentages, built the same way as the tag running sums.
        /// </summary>
        double _attachmentAggregatePercent2;
        double _attachmentAggregatePercent3;
        double _attachmentAggregatePercent4;
        double _attachmentAggregatePercent5;

        /// <summary>
        /// Log counts in six bands of content length in characters, filled by CalculateWord: up to
        /// 125, 126 to 250, 251 to 500, 501 to 1000, 1001 to 2000 and 2001 to 4000. A log longer
        /// than 4000 characters is in no band.
        /// </summary>
        Int32 _wordPart1;
        Int32 _wordPart2;
        Int32 _wordPart3;
        Int32 _wordPart4;
        Int32 _wordPart5;
        Int32 _wordPart6;

        /// <summary>
        /// Each length band as a percentage of LogTotal, or 0 when the range holds no logs. Logs
        /// over 4000 characters are in no band but are still in LogTotal, so the six values can sum
        /// to less than 100.
        /// </summary>
        double _wordPercent1;
        double _wordPercent2;
        double _wordPercent3;
        double _wordPercent4;
        double _wordPercent5;
        double _wordPercent6;

        /// <summary>
        /// Running sums of the length-band percentages, kept for 2 through 5.
        /// </summary>
        double _wordAggregatePercent2;
        double _wordAggregatePercent3;
        double _wordAggregatePercent4;
        double _wordAggregatePercent5;

        /// <summary>
        /// Log counts for literaryForm values 0 to 5, filled by CalculateLiterary.
        /// </summary>
        Int32 _literaryPart1;
        Int32 _literaryPart2;
        Int32 _literaryPart3;
        Int32 _literaryPart4;
        Int32 _literaryPart5;
        Int32 _literaryPart6;

        /// <summary>
        /// Each literaryForm count as a percentage of LogTotal.
        /// </summary>
        double _literaryPercent1;
        double _literaryPercent2;
        double _literaryPercent3;
        double _literaryPercent4;
        double _literaryPercent5;
        double _literaryPercent6;

        /// <summary>
        /// Running sums of the literaryForm percentages.
        /// </summary>
        double _literaryAggregatePercent2;
        double _literaryAggregatePercent3;
        double _literaryAggregatePercent4;
        double _literaryAggregatePercent5;
        
        /// <summary>
        /// Number of logs that have at least one attachment of type N. A log with attachments of
        /// several types is counted in each of those segments, so the six can add up to more than
        /// LogTotal.
        /// </summary>
        Int32 _logAttachmentSegment1;
        Int32 _logAttachmentSegment2;
        Int32 _logAttachmentSegment3;
        Int32 _logAttachmentSegment4;
        Int32 _logAttachmentSegment5;
        Int32 _logAttachmentSegment6;
        /// <summary>
        /// Largest of the six attachment segments, raised to 10 when it is below 10.
        /// </summary>
        Int32 _maxLogAttachmentSegment;

        /// <summary>
        /// Number of logs that have at least one tag whose attribute is null (segment 1) or 1 to 5
        /// (segments 2 to 6). A log is counted once in every segment it matches.
        /// </summary>
        Int32 _logTagSegment1;
        Int32 _logTagSegment2;
        Int32 _logTagSegment3;
        Int32 _logTagSegment4;
        Int32 _logTagSegment5;
        Int32 _logTagSegment6;
        /// <summary>
        /// Largest of the six tag segments, never below 10 after a count.
        /// </summary>
        Int32 _maxLogTagSegment;

        /// <summary>
        /// For attribute values 1 to 5 in that order, the tags used by the most logs in the date
        /// range, with all ties kept. Set by CalculateMostTag.
        /// </summary>
        IEnumerable<Tag> _mostOrganizations;
        IEnumerable<Tag> _mostPersons;
        IEnumerable<Tag> _mostThings;
        IEnumerable<Tag> _mostPlaces;
        IEnumerable<Tag> _mostActivities;

        /// <summary>
        /// The logs with the longest content and the logs with the highest attachment-type sum.
        /// These feed the two show commands and their CanExecute checks.
        /// </summary>
        IEnumerable<Log> _mostImpressiveLogs;
        IEnumerable<Log> _mostSplendidLogs;

        #endregion

        /// <summary>
        /// Takes the handler that receives logs for display. It may be null, because both show
        /// commands test it before invoking.
        /// </summary>
        public StatisticsViewModel(EventHandler<LogEventArgs> showMostLogHandler)
        {
            // Both workers must exist before SetUpBackgroundWorkers attaches handlers to them.
            // Every refresh reuses these two instances.
            m_saveWorker = new BackgroundWorker();
            m_allWorker = new BackgroundWorker();

            // The range starts at the stored default and ends today at midnight, because
            // DateTime.Today carries no time of day.
            _startDate = Settings.Default.StatisticsStartDate;
            _endDate = DateTime.Today;

            SetUpCommands();
            SetUpBackgroundWorkers();

            ShowMostLogHandler = showMostLogHandler;

            // The filter reads StartDate and EndDate through this instance rather than copying
            // their values, so each time the query runs it uses the current dates. Editing the
            // dates therefore needs no new query, only a refresh. Both ends are inclusive and are
            // compared as full date-and-time values.
            _logs = Z_Connection.Entities.Logs.Where(l => StartDate <= l.date && l.date <= EndDate);
            // Unlike the log query, this query covers every tag with no date filter.
            _tags = Z_Connection.Entities.Tags.Select(t => t);
            // Keeps only attachments whose logId matches a log in the filtered query, so
            // attachment figures follow the date range. This must come after the assignment to
            // _logs, because the Logs property returns that field and Join throws on a null
            // source.
            _attachments = Z_Connection.Entities.Attachments.Join(Logs, a => a.logId, l => l.Id, (a, l) => a);                                 
        }

        /// <summary>
        /// 配置命令
        /// </summary>
        void SetUpCommands()
        {
            // The refresh command is created without a CanExecute delegate. StatisticsAndAnalysize
            // deals with a refresh that arrives while a save is still running.
            RefreshStatisticsCommand = new DelegateCommand(RefreshStatisticsCommand_Execute);
            // The other three commands pass a CanExecute delegate. After each count,
            // AllWorker_RunWorkerCompleted calls CommandManager.InvalidateRequerySuggested so
            // those delegates are asked again.
            SetDefaultStartDateCommand = new DelegateCommand(SetDefaultStartDateCommand_Execute, SetDefaultStartDateCommand_CanExecute);
            ShowMostImpressiveLogsCommand = new DelegateCommand(ShowMostImpressiveLogsCommand_Execute, ShowMostImpressiveLogsCommand_CanExecute);
            ShowMostSplendidLogsCommand = new DelegateCommand(ShowMostSplendidLogsCommand_Execute, ShowMostSplendidLogsCommand_CanExecute);
        }

        /// <summary>
        /// 配置后台工作者
        /// </summary>
        void SetUpBackgroundWorkers()
        {
            // CancelAsync needs WorkerSupportsCancellation; without it CancelAsync throws
            // InvalidOperationException. StatisticsAndAnalysize calls CancelAsync when a refresh
            // arrives during a save.
            m_saveWorker.WorkerReportsProgress = true;
            m_saveWorker.WorkerSupportsCancellation = true;
            m_saveWorker.DoWork += SaveWorker_DoWork;
            // The save's completion handler is what chains a finished save to the counting worker.
            m_saveWorker.RunWorkerCompleted += SaveWorker_RunWorkerCompleted;

            // The counting worker is started only from SaveWorker_RunWorkerCompleted, never
            // directly by a command.
            m_allWorker.WorkerReportsProgress = true;
            m_allWorker.WorkerSupportsCancellation = true;
            m_allWorker.DoWork += AllWorker_DoWork;
            // Its completion handler clears IsCalculating and asks for command state to be
            // re-evaluated.
            m_allWorker.RunWorkerCompleted += AllWorker_RunWorkerCompleted;
        }

        /// <summary>
        /// 刷新统计
        /// </summary>
        public DelegateCommand RefreshStatisticsCommand { private set; get; }
        /// <summary>
        /// 设置为默认统计起始日期
        /// </summary>
        public DelegateCommand SetDefaultStartDateCommand { private set; get; }
        /// <summary>
        /// 查看日志（最为详略）
        /// </summary>
        public DelegateCommand ShowMostImpressiveLogsCommand { private set; get; }
        /// <summary>
        /// 查看日志（最为精彩）
        /// </summary>
        public DelegateCommand ShowMostSplendidLogsCommand { private set; get; }

        /// <summary>
        /// 刷新
        /// </summary>
        /// <param name="parameter"></param>
        void RefreshStatisticsCommand_Execute(object parameter)
        {     
            // A refresh always goes through the save worker first; counting is never started from
            // here.
            StatisticsAndAnalysize();
        }

        /// <summary>
        /// 设置起始日期为默认
        /// </summary>
        /// <param name="parameter"></param>
        void SetDefaultStartDateCommand_Execute(object parameter)
        {
            // Stores the current start date in the settings object, which is where the constructor
            // reads the initial StartDate from.
            Settings.Default.StatisticsStartDate = StartDate;
        }

        /// <summary>
        /// 能否设置起始日期为默认
        /// </summary>
        /// <param name="parameter"></param>
        /// <returns></returns>
        bool SetDefaultStartDateCommand_CanExecute(object parameter)
        {
            // True only while the chosen start date differs from the stored default. It turns
            // false as soon as the command has run, because both then hold the same value.
            return Settings.Default.StatisticsStartDate != StartDate;
        }

        /// <summary>
        /// 能否查看日志（最为详略）
        /// </summary>
        /// <param name="parameter"></param>
        bool ShowMostImpressiveLogsCommand_CanExecute(object parameter)
        {
            // MostImpressiveLogs is null before the first count finishes and empty when no log in
            // the range has content; the command cannot run in either case.
            return MostImpressiveLogs != null && MostImpressiveLogs.Any();
        }

        /// <summary>
        /// 查看日志（最为详略）
        /// </summary>
        /// <param name="parameter"></param>
        void ShowMostImpressiveLogsCommand_Execute(object parameter)
        {
            // The handler receives the list from the last completed count, not the result of a
            // fresh query.
            if (ShowMostLogHandler != null)
                ShowMostLogHandler(this, new LogEventArgs(MostImpressiveLogs));
        }

        /// <summary>
        /// 能否查看日志（最为精彩）
        /// </summary>
        bool ShowMostSplendidLogsCommand_CanExecute(object parameter)
        {
            // MostSplendidLogs is null before any count and empty when no log in the range has
            // attachments.
            return MostSplendidLogs!=null && MostSplendidLogs.Any();
        }

        /// <summary>
        /// 查看日志（最为精彩）
        /// </summary>
        void ShowMostSplendidLogsCommand_Execute(object parameter)
        {
            // Uses the same handler as the other show command. The list it passes had CanPlay set
            // on each of its logs during the count.
            if (ShowMostLogHandler != null)
                ShowMostLogHandler(this, new LogEventArgs(MostSplendidLogs));
        }

        /// <summary>
        /// 保存工作者Do事件
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        void SaveWorker_DoWork(object sender, DoWorkEventArgs e)
        {
            // The busy flag is raised here, at the start of the save, and is cleared only when the
            // counting worker finishes or the save fails. It stays set for both stages.
            IsCalculating = true;

            // Holding the context's lock keeps this save from overlapping a count that is still
            // querying. If a count holds the lock, the save waits until it is released.
            lock (Z_Connection.Entities) Z_Connection.Entities.SaveChanges();
            // A refresh asked for during the save is honoured: the completion handler saves again.
            e.Cancel = m_saveWorker.CancellationPending;
        }

        /// <summary>
        /// 计算总数
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        void CalculateTotal(object sender, DoWorkEventArgs e)
        {
            // Attribute 0 marks a tag counted here. Every other tag, including one with a null
            // attribute, is meant for TagTotal, so the two totals cover the tag table between
            // them. Neither total is filtered by date.
            TagGroupTotal = Tags.Count(x => x.attribute == 0);
            // Written to count tags with a null attribute together with every non-zero attribute.
            TagTotal = Tags.Count(x => !x.attribute.HasValue || x.attribute != 0); ;
            // Attachments is already limited to logs in the range through the join, so this total
            // follows the dates.
            AttachmentTotal = Attachments.Count();
            // LogTotal, TagTotal and AttachmentTotal are doubles, so the later divisions by them
            // yield fractions instead of truncating. For example, 3 of 8 gives 37.5 percent rather
            // than 0.
            LogTotal = Logs.Count();
            // A Sum over an empty query comes back from the database as null, which cannot be
            // returned as an Int32. The Any test avoids that, and the total is 0 when the range
            // holds no logs. The figure counts characters of content.
            WordTotal = Logs.Any() ? Logs.Sum(l => l.content.Length) : 0;
        }

        /// <summary>
        /// 计算标签
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        void CalculateTag(object sender, DoWorkEventArgs e)
        {            
            // These counts run over every tag, not only tags used by logs in the range. A null
            // attribute goes to Part1, and values 1 to 5 go to Part2 through Part6.
            TagPart1 = Tags.Count(x => x.attribute == null);
            TagPart2 = Tags.Count(x => x.attribute == 1);
            TagPart3 = Tags.Count(x => x.attribute == 2);
            TagPart4 = Tags.Count(x => x.attribute == 3);
            TagPart5 = Tags.Count(x => x.attribute == 4);
            TagPart6 = Tags.Count(x => x.attribute == 5);

            // TagTotal is a double, so this divides in floating point: 3 tags of 8 gives 3 / 8 *
            // 100 = 37.5. The zero test gives 0 where 0 / 0.0 would give NaN.
            TagPercent1 = TagTotal == 0 ? 0 : TagPart1 / TagTotal * 100;
            TagPercent2 = TagTotal == 0 ? 0 : TagPart2 / TagTotal * 100;
            TagPercent3 = TagTotal == 0 ? 0 : TagPart3 / TagTotal * 100;
            TagPercent4 = TagTotal == 0 ? 0 : TagPart4 / TagTotal * 100;
            TagPercent5 = TagTotal == 0 ? 0 : TagPart5 / TagTotal * 100;
            TagPercent6 = TagTotal == 0 ? 0 : TagPart6 / TagTotal * 100;

            // Each running sum reuses the percents set just above, so those must be computed
            // first. Percents of 25, 25, 40 and 10 give 50, 90 and 100 for aggregates 2 to 4.
            TagAggregatePercent2 = TagPercent1 + TagPercent2;
            TagAggregatePercent3 = TagPercent1 + TagPercent2 + TagPercent3;
            TagAggregatePercent4 = TagPercent1 + TagPercent2 + TagPercent3 + TagPercent4;
            TagAggregatePercent5 = TagPercent1 + TagPercent2 + TagPercent3 + TagPercent4+TagPercent5;
        }

        /// <summary>
        /// 计算附件
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        void CalculateAttachment(object sender, DoWorkEventArgs e)
        {
            // Types 1 to 6 each get a count. An attachment of any other type is in AttachmentTotal
            // but in no part, so the percents can sum to less than 100.
            AttachmentPart1 = Attachments.Count(x => x.type == 1);
            AttachmentPart2 = Attachments.Count(x => x.type == 2);
            AttachmentPart3 = Attachments.Count(x => x.type == 3);
            AttachmentPart4 = Attachments.Count(x => x.type == 4);
            AttachmentPart5 = Attachments.Count(x => x.type == 5);
            AttachmentPart6 = Attachments.Count(x => x.type == 6);

            // Same zero guard as for tags: with no attachments in the range each percent is 0. For
            // example, 2 of 5 attachments of type 1 gives 40.
            AttachmentPercent1 = AttachmentTotal == 0 ? 0 : AttachmentPart1 / AttachmentTotal * 100;
            AttachmentPercent2 = AttachmentTotal == 0 ? 0 : AttachmentPart2 / AttachmentTotal * 100;
            AttachmentPercent3 = AttachmentTotal == 0 ? 0 : AttachmentPart3 / AttachmentTotal * 100;
            AttachmentPercent4 = AttachmentTotal == 0 ? 0 : AttachmentPart4 / AttachmentTotal * 100;
            AttachmentPercent5 = AttachmentTotal == 0 ? 0 : AttachmentPart5 / AttachmentTotal * 100;
            AttachmentPercent6 = AttachmentTotal == 0 ? 0 : AttachmentPart6 / AttachmentTotal * 100;

            // Running sums of the attachment percents set just above.
            AttachmentAggregatePercent2 = AttachmentPercent1 + AttachmentPercent2;
            AttachmentAggregatePercent3 = AttachmentPercent1 + AttachmentPercent2 + AttachmentPercent3;
            AttachmentAggregatePercent4 = AttachmentPercent1 + AttachmentPercent2 + AttachmentPercent3 + AttachmentPercent4;
            AttachmentAggregatePercent5 = AttachmentPercent1 + AttachmentPercent2 + AttachmentPercent3 + AttachmentPercent4 + AttachmentPercent5;
        }

        /// <summary>
        /// 计算字数
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        void CalculateWord(object sender, DoWorkEventArgs e)
        {
            // Each band is closed at the top and open at the bottom: a log of exactly 125
            // characters is in Part1, and one of 126 is in Part2. Part1 starts at 0, so empty
            // content lands there.
            WordPart1 = Logs.Count(x => 0 <= x.content.Length && x.content.Length <= 125);
            WordPart2 = Logs.Count(x => 125 < x.content.Length && x.content.Length <= 250);
            WordPart3 = Logs.Count(x => 250 < x.content.Length && x.content.Length <= 500);
            WordPart4 = Logs.Count(x => 500 < x.content.Length && x.content.Length <= 1000);
            WordPart5 = Logs.Count(x => 1000 < x.content.Length && x.content.Length <= 2000);
            // Nothing longer than 4000 characters is counted in any part, while LogTotal still
            // includes such logs.
            WordPart6 = Logs.Count(x => 2000 < x.content.Length && x.content.Length <= 4000);

            // A share of all logs in the range: with 20 logs and 5 in Part2, WordPercent2 is 25.
            WordPercent1 = LogTotal == 0 ? 0 : WordPart1 / LogTotal * 100;
            WordPercent2 = LogTotal == 0 ? 0 : WordPart2 / LogTotal * 100;
            WordPercent3 = LogTotal == 0 ? 0 : WordPart3 / LogTotal * 100;
            WordPercent4 = LogTotal == 0 ? 0 : WordPart4 / LogTotal * 100;
            WordPercent5 = LogTotal == 0 ? 0 : WordPart5 / LogTotal * 100;
            WordPercent6 = LogTotal == 0 ? 0 : WordPart6 / LogTotal * 100;

            // Cumulative shares of the shorter bands. AggregatePercent3, for example, is the share
            // of logs of 500 characters or fewer.
            WordAggregatePercent2 = WordPercent1 + WordPercent2;
            WordAggregatePercent3 = WordPercent1 + WordPercent2 + WordPercent3;
            WordAggregatePercent4 = WordPercent1 + WordPercent2 + WordPercent3 + WordPercent4;
            WordAggregatePercent5 = WordPercent1 + WordPercent2 + WordPercent3 + WordPercent4 + WordPercent5;
        }

        /// <summary>
        /// 计算文学体裁
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        void CalculateLiterary(object sender, DoWorkEventArgs e)
        {
            // Counts logs in the range by literaryForm 0 to 5. A value outside that range is in
            // LogTotal but in no part.
            LiteraryPart1 = Logs.Count(x => x.literaryForm == 0);
            LiteraryPart2 = Logs.Count(x => x.literaryForm == 1);
            LiteraryPart3 = Logs.Count(x => x.literaryForm == 2);
            LiteraryPart4 = Logs.Count(x => x.literaryForm == 3);
            LiteraryPart5 = Logs.Count(x => x.literaryForm == 4);
            LiteraryPart6 = Logs.Count(x => x.literaryForm == 5);

            // Divides by LogTotal, the same denominator the length bands use.
            LiteraryPercent1 = LogTotal == 0 ? 0 : LiteraryPart1 / LogTotal * 100;
            LiteraryPercent2 = LogTotal == 0 ? 0 : LiteraryPart2 / LogTotal * 100;
            LiteraryPercent3 = LogTotal == 0 ? 0 : LiteraryPart3 / LogTotal * 100;
            LiteraryPercent4 = LogTotal == 0 ? 0 : LiteraryPart4 / LogTotal * 100;
            LiteraryPercent5 = LogTotal == 0 ? 0 : LiteraryPart5 / LogTotal * 100;
            LiteraryPercent6 = LogTotal == 0 ? 0 : LiteraryPart6 / LogTotal * 100;

            // Running sums, built as for the other categories.
            LiteraryAggregatePercent2 = LiteraryPercent1 + LiteraryPercent2;
            LiteraryAggregatePercent3 = LiteraryPercent1 + LiteraryPercent2 + LiteraryPercent3;
            LiteraryAggregatePercent4 = LiteraryPercent1 + LiteraryPercent2 + LiteraryPercent3 + LiteraryPercent4;
            LiteraryAggregatePercent5 = LiteraryPercent1 + LiteraryPercent2 + LiteraryPercent3 + LiteraryPercent4 + LiteraryPercent5;
        }

        /// <summary>
        /// 计算日志/附件
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        void CalculateLogAttachment(object sender, DoWorkEventArgs e)
        {
            // Each count is a number of logs, not attachments: a log with three type-1 attachments
            // adds one to segment 1.
            LogAttachmentSegment1 = Logs.Count(x => x.Attachments.Any(y => y.type == 1));
            LogAttachmentSegment2 = Logs.Count(x => x.Attachments.Any(y => y.type == 2));
            LogAttachmentSegment3 = Logs.Count(x => x.Attachments.Any(y => y.type == 3));
            LogAttachmentSegment4 = Logs.Count(x => x.Attachments.Any(y => y.type == 4));
            LogAttachmentSegment5 = Logs.Count(x => x.Attachments.Any(y => y.type == 5));
            LogAttachmentSegment6 = Logs.Count(x => x.Attachments.Any(y => y.type == 6));
            // Finds the largest of the six counts with a chain of Math.Max calls.
            var max = Math.Max(LogAttachmentSegment1, LogAttachmentSegment2);
            max = Math.Max(max, LogAttachmentSegment3);
            max = Math.Max(max, LogAttachmentSegment4);
            max = Math.Max(max, LogAttachmentSegment5);
            max = Math.Max(max, LogAttachmentSegment6);
            MaxLogAttachmentSegment = max;
            // Together these two checks set a floor of 10, and the second alone already covers 0.
            // A maximum of 4 becomes 10, while 37 stays 37.
            if (MaxLogAttachmentSegment == 0)
                MaxLogAttachmentSegment = 10;
            if (MaxLogAttachmentSegment < 10)
                MaxLogAttachmentSegment = 10;
        }

        /// <summary>
        /// 计算日志/标签
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        void CalculateLogTag(object sender, DoWorkEventArgs e)
        {
            // Segment 1 counts logs that have a tag with a null attribute, and segments 2 to 6
            // count attributes 1 to 5; tags with attribute 0 are not counted. Unlike CalculateTag,
            // these counts follow the date range because they go through Logs.
            LogTagSegment1 = Logs.Count(x => x.Tags.Any(y => y.attribute == null));
            LogTagSegment2 = Logs.Count(x => x.Tags.Any(y => y.attribute == 1));
            LogTagSegment3 = Logs.Count(x => x.Tags.Any(y => y.attribute == 2));
            LogTagSegment4 = Logs.Count(x => x.Tags.Any(y => y.attribute == 3));
            LogTagSegment5 = Logs.Count(x => x.Tags.Any(y => y.attribute == 4));
            LogTagSegment6 = Logs.Count(x => x.Tags.Any(y => y.attribute == 5));
            // Finds the largest segment, with the same floor of 10 as the attachment version.
            var max = Math.Max(LogTagSegment1, LogTagSegment2);
            max = Math.Max(max, LogTagSegment3);
            max = Math.Max(max, LogTagSegment4);
            max = Math.Max(max, LogTagSegment5);
            max = Math.Max(max, LogTagSegment6);
            MaxLogTagSegment = max;
            if (MaxLogTagSegment == 0)
                MaxLogTagSegment = 10;
            if (MaxLogTagSegment < 10)
                MaxLogTagSegment = 10;
        }

        /// <summary>
        /// Fills the five most-used tag lists for attributes 1 to 5, one search after another. Each
        /// search reads only logs in the date range, and each list replaces the previous one.
        /// </summary>
        void CalculateMostTag(object sender, DoWorkEventArgs e)
        {
            MostOrganizations = GetMostOrganizations();
            MostPersons = GetMostPersons();
            MostThings = GetMostThings();
            MostPlaces = GetMostPlaces();
            MostActivities = GetMostActivities();
        }

        /// <summary>
        /// 计算日志
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        void CalculateMostLog(object sender, DoWorkEventArgs e)
        {
            // The longest-content search runs first. The attachment-score search follows and also
            // sets CanPlay on the logs it returns.
            MostImpressiveLogs = GetMostImpressiveLogs();
            MostSplendidLogs = GetMostSplendidLogs();
        }

        /// <summary>
        /// 统计工作者Do事件
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        void AllWorker_DoWork(object sender, DoWorkEventArgs e)
        {
            // CalculateTotal must run first because the later steps divide by TagTotal,
            // AttachmentTotal and LogTotal. If it ran later, those steps would divide by the
            // previous run's totals.
            // The context is shared with the UI thread, which saves through it under the same lock.
            lock (Z_Connection.Entities)
            {
                CalculateTotal(sender, e);
                CalculateTag(sender, e);
                CalculateAttachment(sender, e);
                CalculateWord(sender, e);
                CalculateLiterary(sender, e);
                CalculateLogTag(sender, e);
                CalculateLogAttachment(sender, e);
                CalculateMostTag(sender, e);
                // The two searches for the most-used tags and logs run last. The tag searches
                // query the logs once for each candidate tag.
                CalculateMostLog(sender, e);          
            }
        }

        /// <summary>
        /// 启动保存工作者
        /// </summary>
        public void StatisticsAndAnalysize()
        {
            // RunWorkerAsync throws InvalidOperationException on a busy worker, so a refresh
            // during a save only requests cancellation. The completion handler then saves again
            // and goes on to count.
            if (!m_saveWorker.IsBusy)
                m_saveWorker.RunWorkerAsync();
            else
                m_saveWorker.CancelAsync();
        }

        /// <summary>
        /// 保存工作者办完事的事件
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        void SaveWorker_RunWorkerCompleted(object sender, RunWorkerCompletedEventArgs e)
        {
            // A failed save is reported and counting does not start. When a save ends as cancelled,
            // it is started again so the pending edits are still written before counting begins.
            if (e.Error != null)
            {
                // The busy flag has to be cleared here, because AllWorker_RunWorkerCompleted,
                // which normally clears it, does not run for this refresh.
                MessageBox.Show(e.Error.Message, "统计分析", MessageBoxButton.OK, MessageBoxImage.Error);
                IsCalculating = false;
            }
            else if (e.Cancelled)
            {
                // By the time this handler runs, IsBusy is false and CancellationPending has been
                // reset, so restarting the same worker does not throw. The new save sets the busy
                // flag again.
                m_saveWorker.RunWorkerAsync();
            }
            else
            {
                // If a count from an earlier refresh is still running, no second count is started
                // after this save.
                if (!m_allWorker.IsBusy)
                    m_allWorker.RunWorkerAsync();
            }
        }

        /// <summary>
        /// 统计工作者办完事的事件
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        void AllWorker_RunWorkerCompleted(object sender, RunWorkerCompletedEventArgs e)
        {
            // This runs when counting finishes. It clears the busy flag for both the save and the
            // count, and reports a count that failed part way.
            if (e.Error != null)
                MessageBox.Show(e.Error.Message, "统计分析", MessageBoxButton.OK, MessageBoxImage.Error);
            // This runs even when the count threw part way, so the busy flag does not stay set
            // after a count. Figures assigned before the failure keep their new values.
            IsCalculating = false;
            // Asks WPF's CommandManager to raise RequerySuggested, so commands listening to it
            // re-evaluate CanExecute now that MostImpressiveLogs and MostSplendidLogs hold
            // results.
            CommandManager.InvalidateRequerySuggested();
        }

        /// <summary>
        /// 是否正在计算
        /// </summary>
        public bool IsCalculating
        {
            get { return _isCalculating; }
            // Set to true on the save worker's thread when a save starts, and to false by the
            // completion handlers when the work ends.
            set
            {
                _isCalculating = value;
                // PropertyChanged is raised on every set, even when the value does not change.
                OnPropertyChanged("IsCalculating");
            }
        }

        /// <summary>
        /// 日志
        /// </summary>
        private IQueryable<Log> Logs
        {
            // Returns the filtered query itself, not a materialized list. Each use sends a new
            // query, so the counts reflect the data at the moment they run.
            get { return _logs; }
        }

        /// <summary>
        /// 标签
        /// </summary>
        private IQueryable<Tag> Tags
        {
            // Returns the unfiltered tag query. Each use runs it again.
            get { return _tags; }
        }

        /// <summary>
        /// 附件
        /// </summary>
        private IQueryable<Attachment> Attachments
        {
            // Returns the attachment query joined to the filtered logs.
            get { return _attachments; }
        }

        /// <summary>
        /// 统计开始日期
        /// </summary>
        public DateTime StartDate
        {
            // Setting the date only raises PropertyChanged; the figures stay as they are until the
            // next refresh, whose queries read the new value.
            set
            {
                _startDate = value;
                OnPropertyChanged("StartDate");
            }
            get { return _startDate; }
        }

        /// <summary>
        /// 统计结束日期
        /// </summary>
        public DateTime EndDate
        {
            // Starts as today at midnight. Like StartDate, it is read by the log query each time
            // the query runs.
            set
            {
                _endDate = value;
                OnPropertyChanged("EndDate");
            }
            get { return _endDate; }
        }

        /// <summary>
        /// 加载备份
        /// </summary>
        public Boolean LoadOnLogin
        {
            // Has no backing field: it reads and writes the setting directly. A value written to
            // that setting elsewhere is therefore seen on the next get, though only this setter
            // raises PropertyChanged.
            set
            {
                Settings.Default.LoadOnLogin = value;
                OnPropertyChanged("LoadOnLogin");
            }
            get { return Settings.Default.LoadOnLogin; }
        }

        /// <summary>
        /// 标签组总数
        /// </summary>
        public Int32 TagGroupTotal
        {
            // Number of tags with attribute 0, set by CalculateTotal. It is an Int32 because
            // nothing divides by it.
            set
            {
                _tagGroupTotal = value;
                OnPropertyChanged("TagGroupTotal");
            }
            get { return _tagGroupTotal; }
        }

        /// <summary>
        /// 标签总数
        /// </summary>
        public double TagTotal
        {
            // Held as a double although it holds a count, so CalculateTag's divisions by it are
            // not integer divisions.
            set
            {
                _tagTotal = value;
                OnPropertyChanged("TagTotal");
            }
            get { return _tagTotal; }
        }

        /// <summary>
        /// 日志总数
        /// </summary>
        public double LogTotal
        {
            // Number of logs in the range. It is the denominator for both the length-band and the
            // literaryForm percentages.
            set
            {
                _logTotal = value;
                OnPropertyChanged("LogTotal");
            }
            get { return _logTotal; }
        }

        /// <summary>
        /// 附件总数
        /// </summary>
        public double AttachmentTotal
        {
            // Number of attachments on logs in the range, and the denominator for the attachment
            // percentages.
            set
            {
                _attachmentTotal = value;
                OnPropertyChanged("AttachmentTotal");
            }
            get { return _attachmentTotal; }
        }

        /// <summary>
        /// 字数总数
        /// </summary>
        public Int32 WordTotal
        {
            // Sum of content lengths in characters over the logs in the range, or 0 when there are
            // none.
            set
            {
                _wordTotal = value;
                OnPropertyChanged("WordTotal");
            }
            get { return _wordTotal; }
        }

        /// <summary>
        /// 标签1数量
        /// </summary>
        public Int32 TagPart1
        {
            // Like every statistic setter below, this stores the value and raises PropertyChanged.
            // During a count, these setters run on the counting worker's thread.
            set
            {
                _tagPart1 = value;
                // The string passed must match the property name exactly, or bindings to the
                // property are not updated.
                OnPropertyChanged("TagPart1");
            }
            get { return _tagPart1; }
        }

        /// <summary>
        /// 标签2数量
        /// </summary>
        public Int32 TagPart2
        {
            set
            {
                _tagPart2 = value;
                OnPropertyChanged("TagPart2");
            }
            get { return _tagPart2; }
        }

        /// <summary>
        /// 标签3数量
        /// </summary>
        public Int32 TagPart3
        {
            set
            {
                _tagPart3 = value;
                OnPropertyChanged("TagPart3");
            }
            get { return _tagPart3; }
        }

        /// <summary>
        /// 标签4数量
        /// </summary>
        public Int32 TagPart4
        {
            set
            {
                _tagPart4 = value;
                OnPropertyChanged("TagPart4");
            }
            get { return _tagPart4; }
        }

        /// <summary>
        /// 标签5数量
        /// </summary>
        public Int32 TagPart5
        {
            set
            {
                _tagPart5 = value;
                OnPropertyChanged("TagPart5");
            }
            get { return _tagPart5; }
        }

        /// <summary>
        /// 标签6数量
        /// </summary>
        public Int32 TagPart6
        {
            set
            {
                _tagPart6 = value;
                OnPropertyChanged("TagPart6");
            }
            get { return _tagPart6; }
        }

        /// <summary>
        /// 标签1百分比
        /// </summary>
        public double TagPercent1
        {
            // Percentages here run from 0 to 100, not from 0 to 1.
            set
            {
                _tagPercent1 = value;
                OnPropertyChanged("TagPercent1");
            }
            get { return _tagPercent1; }
        }

        /// <summary>
        /// 标签2百分比
        /// </summary>
        public double TagPercent2
        {
            set
            {
                _tagPercent2 = value;
                OnPropertyChanged("TagPercent2");
            }
            get { return _tagPercent2; }
        }

        /// <summary>
        /// 标签3百分比
        /// </summary>
        public double TagPercent3
        {
            set
            {
                _tagPercent3 = value;
                OnPropertyChanged("TagPercent3");
            }
            get { return _tagPercent3; }
        }

        /// <summary>
        /// 标签4百分比
        /// </summary>
        public double TagPercent4
        {
            set
            {
                _tagPercent4 = value;
                OnPropertyChanged("TagPercent4");
            }
            get { return _tagPercent4; }
        }

        /// <summary>
        /// 标签5百分比
        /// </summary>
        public double TagPercent5
        {
            set
            {
                _tagPercent5 = value;
                OnPropertyChanged("TagPercent5");
            }
            get { return _tagPercent5; }
        }

        /// <summary>
        /// 标签6百分比
        /// </summary>
        public double TagPercent6
        {
            set
            {
                _tagPercent6 = value;
                OnPropertyChanged("TagPercent6");
            }
            get { return _tagPercent6; }
        }

        /// <summary>
        /// 标签2累积百分比
        /// </summary>
        public double TagAggregatePercent2
        {
            // Set only by CalculateTag, right after the six tag percents it sums.
            set
            {
                _tagAggregatePercent2 = value;
                OnPropertyChanged("TagAggregatePercent2");
            }
            get { return _tagAggregatePercent2; }
        }

        /// <summary>
        /// 标签3累积百分比
        /// </summary>
        public double TagAggregatePercent3
        {
            set
            {
                _tagAggregatePercent3 = value;
                OnPropertyChanged("TagAggregatePercent3");
            }
            get { return _tagAggregatePercent3; }
        }

        /// <summary>
        /// 标签4累积百分比
        /// </summary>
        public double TagAggregatePercent4
        {
            set
            {
                _tagAggregatePercent4 = value;
                OnPropertyChanged("TagAggregatePercent4");
            }
            get { return _tagAggregatePercent4; }
        }

        /// <summary>
        /// 标签5累积百分比
        /// </summary>
        public double TagAggregatePercent5
        {
            set
            {
                _tagAggregatePercent5 = value;
                OnPropertyChanged("TagAggregatePercent5");
            }
            get { return _tagAggregatePercent5; }
        }

        /// <summary>
        /// 附件1数量
        /// </summary>
        public Int32 AttachmentPart1
        {
            // Counts attachments of type 1 only among attachments of logs in the date range.
            set
            {
                _attachmentPart1 = value;
                OnPropertyChanged("AttachmentPart1");
            }
            get { return _attachmentPart1; }
        }

        /// <summary>
        /// 附件2数量
        /// </summary>
        public Int32 AttachmentPart2
        {
            set
            {
                _attachmentPart2 = value;
                OnPropertyChanged("AttachmentPart2");
            }
            get { return _attachmentPart2; }
        }

        /// <summary>
        /// 附件3数量
        /// </summary>
        public Int32 AttachmentPart3
        {
            set
            {
                _attachmentPart3 = value;
                OnPropertyChanged("AttachmentPart3");
            }
            get { return _attachmentPart3; }
        }

        /// <summary>
        /// 附件4数量
        /// </summary>
        public Int32 AttachmentPart4
        {
            set
            {
                _attachmentPart4 = value;
                OnPropertyChanged("AttachmentPart4");
            }
            get { return _attachmentPart4; }
        }

        /// <summary>
        /// 附件5数量
        /// </summary>
        public Int32 AttachmentPart5
        {
            set
            {
                _attachmentPart5 = value;
                OnPropertyChanged("AttachmentPart5");
            }
            get { return _attachmentPart5; }
        }

        /// <summary>
        /// 附件6数量
        /// </summary>
        public Int32 AttachmentPart6
        {
            set
            {
                _attachmentPart6 = value;
                OnPropertyChanged("AttachmentPart6");
            }
            get { return _attachmentPart6; }
        }

        /// <summary>
        /// 附件1百分比
        /// </summary>
        public double AttachmentPercent1
        {
            set
            {
                _attachmentPercent1 = value;
                OnPropertyChanged("AttachmentPercent1");
            }
            get { return _attachmentPercent1; }
        }

        /// <summary>
        /// 附件2百分比
        /// </summary>
        public double AttachmentPercent2
        {
            set
            {
                _attachmentPercent2 = value;
                OnPropertyChanged("AttachmentPercent2");
            }
            get { return _attachmentPercent2; }
        }

        /// <summary>
        /// 附件3百分比
        /// </summary>
        public double AttachmentPercent3
        {
            set
            {
                _attachmentPercent3 = value;
                OnPropertyChanged("AttachmentPercent3");
            }
            get { return _attachmentPercent3; }
        }

        /// <summary>
        /// 附件4百分比
        /// </summary>
        public double AttachmentPercent4
        {
            set
            {
                _attachmentPercent4 = value;
                OnPropertyChanged("AttachmentPercent4");
            }
            get { return _attachmentPercent4; }
        }

        /// <summary>
        /// 附件5百分比
        /// </summary>
        public double AttachmentPercent5
        {
            set
            {
                _attachmentPercent5 = value;
                OnPropertyChanged("AttachmentPercent5");
            }
            get { return _attachmentPercent5; }
        }

        /// <summary>
        /// 附件6百分比
        /// </summary>
        public double AttachmentPercent6
        {
            set
            {
                _attachmentPercent6 = value;
                OnPropertyChanged("AttachmentPercent6");
            }
            get { return _attachmentPercent6; }
        }

        /// <summary>
        /// 附件2累积百分比
        /// </summary>
        public double AttachmentAggregatePercent2
        {
            set
            {
                _attachmentAggregatePercent2 = value;
                OnPropertyChanged("AttachmentAggregatePercent2");
            }
            get { return _attachmentAggregatePercent2; }
        }

        /// <summary>
        /// 附件3累积百分比
        /// </summary>
        public double AttachmentAggregatePercent3
        {
            set
            {
                _attachmentAggregatePercent3 = value;
                OnPropertyChanged("AttachmentAggregatePercent3");
            }
            get { return _attachmentAggregatePercent3; }
        }

        /// <summary>
        /// 附件4累积百分比
        /// </summary>
        public double AttachmentAggregatePercent4
        {
            set
            {
                _attachmentAggregatePercent4 = value;
                OnPropertyChanged("AttachmentAggregatePercent4");
            }
            get { return _attachmentAggregatePercent4; }
        }

        /// <summary>
        /// 附件5累积百分比
        /// </summary>
        public double AttachmentAggregatePercent5
        {
            set
            {
                _attachmentAggregatePercent5 = value;
                OnPropertyChanged("AttachmentAggregatePercent5");
            }
            get { return _attachmentAggregatePercent5; }
        }

        /// <summary>
        /// 字数1数量
        /// </summary>
        public Int32 WordPart1
        {
            // Counts logs in the range whose content has 0 to 125 characters.
            set
            {
                _wordPart1 = value;
                OnPropertyChanged("WordPart1");
            }
            get { return _wordPart1; }
        }

        /// <summary>
        /// 字数2数量
        /// </summary>
        public Int32 WordPart2
        {
            set
            {
                _wordPart2 = value;
                OnPropertyChanged("WordPart2");
            }
            get { return _wordPart2; }
        }

        /// <summary>
        /// 字数3数量
        /// </summary>
        public Int32 WordPart3
        {
            set
            {
                _wordPart3 = value;
                OnPropertyChanged("WordPart3");
            }
            get { return _wordPart3; }
        }

        /// <summary>
        /// 字数4数量
        /// </summary>
        public Int32 WordPart4
        {
            set
            {
                _wordPart4 = value;
                OnPropertyChanged("WordPart4");
            }
            get { return _wordPart4; }
        }

        /// <summary>
        /// 字数5数量
        /// </summary>
        public Int32 WordPart5
        {
            set
            {
                _wordPart5 = value;
                OnPropertyChanged("WordPart5");
            }
            get { return _wordPart5; }
        }

        /// <summary>
        /// 字数6数量
        /// </summary>
        public Int32 WordPart6
        {
            set
            {
                _wordPart6 = value;
                OnPropertyChanged("WordPart6");
            }
            get { return _wordPart6; }
        }

        /// <summary>
        /// 字数1百分比
        /// </summary>
        public double WordPercent1
        {
            set
            {
                _wordPercent1 = value;
                OnPropertyChanged("WordPercent1");
            }
            get { return _wordPercent1; }
        }

        /// <summary>
        /// 字数2百分比
        /// </summary>
        public double WordPercent2
        {
            set
            {
                _wordPercent2 = value;
                OnPropertyChanged("WordPercent2");
            }
            get { return _wordPercent2; }
        }

        /// <summary>
        /// 字数3百分比
        /// </summary>
        public double WordPercent3
        {
            set
            {
                _wordPercent3 = value;
                OnPropertyChanged("WordPercent3");
            }
            get { return _wordPercent3; }
        }

        /// <summary>
        /// 字数4百分比
        /// </summary>
        public double WordPercent4
        {
            set
            {
                _wordPercent4 = value;
                OnPropertyChanged("WordPercent4");
            }
            get { return _wordPercent4; }
        }

        /// <summary>
        /// 字数5百分比
        /// </summary>
        public double WordPercent5
        {
            set
            {
                _wordPercent5 = value;
                OnPropertyChanged("WordPercent5");
            }
            get { return _wordPercent5; }
        }

        /// <summary>
        /// 字数6百分比
        /// </summary>
        public double WordPercent6
        {
            set
            {
                _wordPercent6 = value;
                OnPropertyChanged("WordPercent6");
            }
            get { return _wordPercent6; }
        }

        /// <summary>
        /// 字数2累积百分比
        /// </summary>
        public double WordAggregatePercent2
        {
            set
            {
                _wordAggregatePercent2 = value;
                OnPropertyChanged("WordAggregatePercent2");
            }
            get { return _wordAggregatePercent2; }
        }

        /// <summary>
        /// 字数3累积百分比
        /// </summary>
        public double WordAggregatePercent3
        {
            set
            {
                _wordAggregatePercent3 = value;
                OnPropertyChanged("WordAggregatePercent3");
            }
            get { return _wordAggregatePercent3; }
        }

        /// <summary>
        /// 字数4累积百分比
        /// </summary>
        public double WordAggregatePercent4
        {
            set
            {
                _wordAggregatePercent4 = value;
                OnPropertyChanged("WordAggregatePercent4");
            }
            get { return _wordAggregatePercent4; }
        }

        /// <summary>
        /// 字数5累积百分比
        /// </summary>
        public double WordAggregatePercent5
        {
            set
            {
                _wordAggregatePercent5 = value;
                OnPropertyChanged("WordAggregatePercent5");
            }
            get { return _wordAggregatePercent5; }
        }

        /// <summary>
        /// 文学体裁1数量
        /// </summary>
        public Int32 LiteraryPart1
        {
            // Counts logs in the range whose literaryForm is 0.
            set
            {
                _literaryPart1 = value;
                OnPropertyChanged("LiteraryPart1");
            }
            get { return _literaryPart1; }
        }

        /// <summary>
        /// 文学体裁2数量
        /// </summary>
        public Int32 LiteraryPart2
        {
            set
            {
                _literaryPart2 = value;
                OnPropertyChanged("LiteraryPart2");
            }
            get { return _literaryPart2; }
        }

        /// <summary>
        /// 文学体裁3数量
        /// </summary>
        public Int32 LiteraryPart3
        {
            set
            {
                _literaryPart3 = value;
                OnPropertyChanged("LiteraryPart3");
            }
            get { return _literaryPart3; }
        }

        /// <summary>
        /// 文学体裁4数量
        /// </summary>
        public Int32 LiteraryPart4
        {
            set
            {
                _literaryPart4 = value;
                OnPropertyChanged("LiteraryPart4");
            }
            get { return _literaryPart4; }
        }

        /// <summary>
        /// 文学体裁5数量
        /// </summary>
        public Int32 LiteraryPart5
        {
            set
            {
                _literaryPart5 = value;
                OnPropertyChanged("LiteraryPart5");
            }
            get { return _literaryPart5; }
        }

        /// <summary>
        /// 文学体裁6数量
        /// </summary>
        public Int32 LiteraryPart6
        {
            set
            {
                _literaryPart6 = value;
                OnPropertyChanged("LiteraryPart6");
            }
            get { return _literaryPart6; }
        }

        /// <summary>
        /// 文学体裁1百分比
        /// </summary>
        public double LiteraryPercent1
        {
            set
            {
                _literaryPercent1 = value;
                OnPropertyChanged("LiteraryPercent1");
            }
            get { return _literaryPercent1; }
        }

        /// <summary>
        /// 文学体裁2百分比
        /// </summary>
        public double LiteraryPercent2
        {
            set
            {
                _literaryPercent2 = value;
                OnPropertyChanged("LiteraryPercent2");
            }
            get { return _literaryPercent2; }
        }

        /// <summary>
        /// 文学体裁3百分比
        /// </summary>
        public double LiteraryPercent3
        {
            set
            {
                _literaryPercent3 = value;
                OnPropertyChanged("LiteraryPercent3");
            }
            get { return _literaryPercent3; }
        }

        /// <summary>
        /// 文学体裁4百分比
        /// </summary>
        public double LiteraryPercent4
        {
            set
            {
                _literaryPercent4 = value;
                OnPropertyChanged("LiteraryPercent4");
            }
            get { return _literaryPercent4; }
        }

        /// <summary>
        /// 文学体裁5百分比
        /// </summary>
        public double LiteraryPercent5
        {
            set
            {
                _literaryPercent5 = value;
                OnPropertyChanged("LiteraryPercent5");
            }
            get { return _literaryPercent5; }
        }

        /// <summary>
        /// 文学体裁6百分比
        /// </summary>
        public double LiteraryPercent6
        {
            set
            {
                _literaryPercent6 = value;
                OnPropertyChanged("LiteraryPercent6");
            }
            get { return _literaryPercent6; }
        }

        /// <summary>
        /// 文学体裁2累积百分比
        /// </summary>
        public double LiteraryAggregatePercent2
        {
            set
            {
                _literaryAggregatePercent2 = value;
                OnPropertyChanged("LiteraryAggregatePercent2");
            }
            get { return _literaryAggregatePercent2; }
        }

        /// <summary>
        /// 文学体裁3累积百分比
        /// </summary>
        public double LiteraryAggregatePercent3
        {
            set
            {
                _literaryAggregatePercent3 = value;
                OnPropertyChanged("LiteraryAggregatePercent3");
            }
            get { return _literaryAggregatePercent3; }
        }

        /// <summary>
        /// 文学体裁4累积百分比
        /// </summary>
        public double LiteraryAggregatePercent4
        {
            set
            {
                _literaryAggregatePercent4 = value;
                OnPropertyChanged("LiteraryAggregatePercent4");
            }
            get { return _literaryAggregatePercent4; }
        }

        /// <summary>
        /// 文学体裁5累积百分比
        /// </summary>
        public double LiteraryAggregatePercent5
        {
            set
            {
                _literaryAggregatePercent5 = value;
                OnPropertyChanged("LiteraryAggregatePercent5");
            }
            get { return _literaryAggregatePercent5; }
        }

        /// <summary>
        /// 日志附件分布1
        /// </summary>
        public Int32 LogAttachmentSegment1
        {
            // Counts logs, not attachments: a log with several type-1 attachments adds one.
            set
            {
                _logAttachmentSegment1 = value;
                OnPropertyChanged("LogAttachmentSegment1");
            }
            get { return _logAttachmentSegment1; }
        }

        /// <summary>
        /// 日志附件分布2
        /// </summary>
        public Int32 LogAttachmentSegment2
        {
            set
            {
                _logAttachmentSegment2 = value;
                OnPropertyChanged("LogAttachmentSegment2");
            }
            get { return _logAttachmentSegment2; }
        }

        /// <summary>
        /// 日志附件分布3
        /// </summary>
        public Int32 LogAttachmentSegment3
        {
            set
            {
                _logAttachmentSegment3 = value;
                OnPropertyChanged("LogAttachmentSegment3");
            }
            get { return _logAttachmentSegment3; }
        }

        /// <summary>
        /// 日志附件分布4
        /// </summary>
        public Int32 LogAttachmentSegment4
        {
            set
            {
                _logAttachmentSegment4 = value;
                OnPropertyChanged("LogAttachmentSegment4");
            }
            get { return _logAttachmentSegment4; }
        }

        /// <summary>
        /// 日志附件分布5
        /// </summary>
        public Int32 LogAttachmentSegment5
        {
            set
            {
                _logAttachmentSegment5 = value;
                OnPropertyChanged("LogAttachmentSegment5");
            }
            get { return _logAttachmentSegment5; }
        }

        /// <summary>
        /// 日志附件分布6
        /// </summary>
        public Int32 LogAttachmentSegment6
        {
            set
            {
                _logAttachmentSegment6 = value;
                OnPropertyChanged("LogAttachmentSegment6");
            }
            get { return _logAttachmentSegment6; }
        }

        /// <summary>
        /// 日志附件最大分布
        /// </summary>
        public Int32 MaxLogAttachmentSegment
        {
            // Holds at least 10 after any completed count, and 0 before the first.
            set
            {
                _maxLogAttachmentSegment = value;
                OnPropertyChanged("MaxLogAttachmentSegment");
            }
            get { return _maxLogAttachmentSegment; }
        }

        /// <summary>
        /// 日志标签分布1
        /// </summary>
        public Int32 LogTagSegment1
        {
            // Counts logs in the range that have at least one tag with a null attribute.
            set
            {
                _logTagSegment1 = value;
                OnPropertyChanged("LogTagSegment1");
            }
            get { return _logTagSegment1; }
        }

        /// <summary>
        /// 日志标签分布2
        /// </summary>
        public Int32 LogTagSegment2
        {
            set
            {
                _logTagSegment2 = value;
                OnPropertyChanged("LogTagSegment2");
            }
            get { return _logTagSegment2; }
        }

        /// <summary>
        /// 日志标签分布3
        /// </summary>
        public Int32 LogTagSegment3
        {
            set
            {
                _logTagSegment3 = value;
                OnPropertyChanged("LogTagSegment3");
            }
            get { return _logTagSegment3; }
        }

        /// <summary>
        /// 日志标签分布4
        /// </summary>
        public Int32 LogTagSegment4
        {
            set
            {
                _logTagSegment4 = value;
                OnPropertyChanged("LogTagSegment4");
            }
            get { return _logTagSegment4; }
        }

        /// <summary>
        /// 日志标签分布5
        /// </summary>
        public Int32 LogTagSegment5
        {
            set
            {
                _logTagSegment5 = value;
                OnPropertyChanged("LogTagSegment5");
            }
            get { return _logTagSegment5; }
        }

        /// <summary>
        /// 日志标签分布6
        /// </summary>
        public Int32 LogTagSegment6
        {
            set
            {
                _logTagSegment6 = value;
                OnPropertyChanged("LogTagSegment6");
            }
            get { return _logTagSegment6; }
        }

        /// <summary>
        /// 日志标签最大分布
        /// </summary>
        public Int32 MaxLogTagSegment
        {
            // Holds at least 10 after any completed count.
            set
            {
                _maxLogTagSegment = value;
                OnPropertyChanged("MaxLogTagSegment");
            }
            get { return _maxLogTagSegment; }
        }
        
        /// <summary>
        /// 最常见的组织机构
        /// </summary>
        public IEnumerable<Tag> MostOrganizations
        {
            // Assigned on the counting worker's thread by CalculateMostTag. The list object is
            // replaced, not updated in place.
            set
            {
                _mostOrganizations = value;
                OnPropertyChanged("MostOrganizations");
            }
            get { return _mostOrganizations; }
        }

        /// <summary>
        /// 获取最常见的组织机构
        /// </summary>
        /// <returns></returns>
        public IEnumerable<Tag> GetMostOrganizations()
        {
            // Both queries are assigned in the constructor, so null is returned only when one of
            // them is unset. A null result leaves MostOrganizations null rather than empty.
            if (Logs == null || Tags == null)
                return null;

            // Only logs in the date range that carry at least one attribute-1 tag can raise a
            // tag's count.
            var logs = Logs.Where(x => x.Tags.Any(y => y.attribute == 1));
            // The candidates are every attribute-1 tag, whatever the date range.
            var things = Tags.Where(x => x.attribute == 1);
            // The best count starts at 0, so tags used by no log tie with it and are kept until a
            // tag with a positive count clears them. With no matching logs at all, every candidate
            // is returned.
            var count = 0;
            var result = new List<Tag>();

            foreach (var t in things)
            {
                var tag = t;
                // The count is written onto the Tag object itself, so the returned tags carry the
                // number of logs that use them. It is reset first so that a value from an earlier
                // run is not added to.
                tag.Count = 0;
                // The log query is enumerated again for each candidate tag.
                foreach (var l in logs)
                {
                    if (l.Tags.Any(y => y.Id == tag.Id))
                    {
                        tag.Count++;
                    }
                }
                // Keeps every tag tied at the highest count: counts of 2, 5, 5 and 1 leave the two
                // tags with 5, and the best count ends at 5.
                if (tag.Count > count)
                {
                    result.Clear();
                    result.Add(tag);
                    count = tag.Count;
                }
                else if (tag.Count == count)
                    result.Add(tag);
            }
            // The result is a List, so binding to it does not run the queries again.
            return result;
        }

        /// <summary>
        /// 最常见的人物
        /// </summary>
        public IEnumerable<Tag> MostPersons
        {
            set
            {
                _mostPersons = value;
                OnPropertyChanged("MostPersons");

            }
            // Assigned by CalculateMostTag from GetMostPersons.
            get { return _mostPersons; }
        }

        /// <summary>
        /// 获取最常见的人物
        /// </summary>
        /// <returns></returns>
        public IEnumerable<Tag> GetMostPersons()
        {
            if (Logs == null || Tags == null)
                return null;

            // Same tie-keeping search as GetMostOrganizations, with attribute 2 in place of 1.
            var logs = Logs.Where(x => x.Tags.Any(y => y.attribute == 2));
            var things = Tags.Where(x => x.attribute == 2);
            var count = 0;
            var result = new List<Tag>();

            foreach (var t in things)
            {
                var tag = t;
                // Reset before counting, since the same Tag object may still carry a count from an
                // earlier refresh.
                tag.Count = 0;
                foreach (var l in logs)
                {
                    if (l.Tags.Any(y => y.Id == tag.Id))
                    {
                        tag.Count++;
                    }
                }
                // A strictly higher count replaces the list, and an equal count adds to it.
                if (tag.Count > count)
                {
                    result.Clear();
                    result.Add(tag);
                    count = tag.Count;
                }
                else if (tag.Count == count)
                    result.Add(tag);
            }
            return result;
        }

        /// <summary>
        /// 最常见的事物
        /// </summary>
        public IEnumerable<Tag> MostThings
        {
            set
            {
                _mostThings = value;
                OnPropertyChanged("MostThings");
            }
            get { return _mostThings; }
        }

        /// <summary>
        /// 获取最常见的事物
        /// </summary>
        /// <returns></returns>
        public IEnumerable<Tag> GetMostThings()
        {
            if (Logs == null || Tags == null)
                return null;

            // Same search again, for attribute 3 tags and the logs in range that carry one.
            var logs = Logs.Where(x => x.Tags.Any(y => y.attribute == 3));
            var things = Tags.Where(x => x.attribute == 3);
            var count = 0;
            var result = new List<Tag>();

            foreach (var t in things)
            {
                var tag = t;
                // The count is stored on the tag, and callers can read it from the returned items.
                tag.Count = 0;
                foreach (var l in logs)
                {
                    if (l.Tags.Any(y => y.Id == tag.Id))
                    {
                        tag.Count++;
                    }
                }
                if (tag.Count > count)
                {
                    result.Clear();
                    result.Add(tag);
                    count = tag.Count;
                }
                else if (tag.Count == count)
                    result.Add(tag);
            }
            return result;
        }

        /// <summary>
        /// 最常见的地点
        /// </summary>
        public IEnumerable<Tag> MostPlaces
        {
            set
            {
                _mostPlaces = value;
                OnPropertyChanged("MostPlaces");
               
            }
            get { return _mostPlaces; }
        }

        /// <summary>
        /// 获取最常见的地点
        /// </summary>
        /// <returns></returns>
        IEnumerable<Tag> GetMostPlaces()
        {
            if (Logs == null || Tags == null)
                return null;

            // Same search for attribute 4. This method is private, unlike the three searches
            // before it.
            var logs = Logs.Where(x => x.Tags.Any(y => y.attribute == 4));
            var things = Tags.Where(x => x.attribute == 4);
            var count = 0;
            var result = new List<Tag>();

            foreach (var t in things)
            {
                var tag = t;
                tag.Count = 0;
                foreach (var l in logs)
                {
                    // A log counts once for the tag, however many tags it has.
                    if (l.Tags.Any(y => y.Id == tag.Id))
                    {
                        tag.Count++;
                    }
                }
                if (tag.Count > count)
                {
                    result.Clear();
                    result.Add(tag);
                    count = tag.Count;
                }
                else if (tag.Count == count)
                    result.Add(tag);
            }
            return result;
        }

        /// <summary>
        /// 最常见的活动
        /// </summary>
        public IEnumerable<Tag> MostActivities
        {
            set
            {
                _mostActivities = value;
                OnPropertyChanged("MostActivities");
            }
            get { return _mostActivities; }
        }

        /// <summary>
        /// 获取最常见的活动
        /// </summary>
        /// <returns></returns>
        IEnumerable<Tag> GetMostActivities()
        {
            if (Logs == null || Tags == null)
                return null;

            // Same search for attribute 5, the last of the five CalculateMostTag runs.
            var logs = Logs.Where(x => x.Tags.Any(y => y.attribute == 5));
            var things = Tags.Where(x => x.attribute == 5);
            var count = 0;
            var result = new List<Tag>();

            foreach (var t in things)
            {
                var tag = t;
                tag.Count = 0;
                foreach (var l in logs)
                {
                    if (l.Tags.Any(y => y.Id == tag.Id))
                    {
                        tag.Count++;
                    }
                }
                // With candidate counts of 0, 3, 1 and 3, the list ends as the two tags with 3.
                if (tag.Count > count)
                {
                    result.Clear();
                    result.Add(tag);
                    count = tag.Count;
                }
                else if (tag.Count == count)
                    result.Add(tag);
            }
            return result;
        }

        /// <summary>
        /// 最为详略的日志
        /// </summary>
        public IEnumerable<Log> MostImpressiveLogs
        {
            // Replaced by each count. The show command passes whatever list is here at the moment
            // it runs.
            set
            {
                _mostImpressiveLogs = value;
                OnPropertyChanged("MostImpressiveLogs");
            }
            get { return _mostImpressiveLogs; }
        }

        /// <summary>
        /// 获取最为详略的日志
        /// </summary>
        /// <returns></returns>
        public IEnumerable<Log> GetMostImpressiveLogs()
        {
            // Returns null only when the log query is unset, which keeps
            // ShowMostImpressiveLogsCommand unable to run.
            if (Logs == null)
                return null;

            var result = new List<Log>();
            var length = 0;
            // Loads every log in the range and compares lengths in memory.
            foreach (var l in Logs)
            {
                // Logs with null or empty content are skipped, so a range with no logs, or only
                // empty ones, gives an empty list.
                if (!string.IsNullOrEmpty(l.content))
                {
                    // The longest length wins and every tie is kept: lengths of 300, 800, 800 and
                    // 120 return the two logs of 800 characters.
                    if (l.content.Length > length)
                    {
                        result.Clear();
                        result.Add(l);
                        length = l.content.Length;
                    }
                    else if (l.content.Length == length)
                        result.Add(l);
                }
            }
            return result;
        }

        /// <summary>
        /// 最为精彩的日志
        /// </summary>
        public IEnumerable<Log> MostSplendidLogs
        {
            // Replaced by each count; the logs in this list have CanPlay already set.
            set
            {
                _mostSplendidLogs = value;
                OnPropertyChanged("MostSplendidLogs");
            }
            get { return _mostSplendidLogs; }
        }

        /// <summary>
        /// 获取最为精彩的日志
        /// </summary>
        /// <returns></returns>
        public IEnumerable<Log> GetMostSplendidLogs()
        {
            // Returns null only when the log query is unset.
            if (Logs == null)
                return null;

            var result = new List<Log>();
            var count = 0;

            foreach (var l in Logs)
            {
                // Logs without attachments are never candidates.
                if (l.Attachments.Any())
                {
                    // The score is the sum of the attachment type numbers. Types 1, 3 and 4 score
                    // 8, and a log with types 6 and 2 also scores 8, so the two tie.
                    int temp = l.Attachments.Sum(x => x.type);
                    // The best score starts at 0, so a positive score clears earlier entries, and
                    // every tie is kept.
                    if (temp > count)
                    {
                        result.Clear();
                        result.Add(l);
                        count = temp;
                    }
                    else if (temp == count)
                        result.Add(l);
                }
            }

            foreach (var r in result)
            {
                // CanPlay is set only on the returned logs: true when one of them has an
                // attachment of type 3 or 4.
                r.CanPlay = r.Attachments.Any(x => x.type == 3 || x.type == 4);
            }
            return result;
        }

        /// <summary>
        /// The getter is private, so only the two show commands invoke the handler, each after a
        /// null check. It is assigned in the constructor.
        /// </summary>
        public EventHandler<LogEventArgs> ShowMostLogHandler { private get; set; }
    }
}
