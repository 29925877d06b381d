/*
 * Backs the view of one selected log and its attachments. Choosing a log through SelectedLog
 * resets change tracking, ResetAttachments copies that log's attachments into Attachments, and
 * PageIndex with PageSize cuts AttachmentsPage out of that list for display. Adds and removes made
 * on Attachments are pushed back into the selected log and the shared Z_Connection.Entities
 * context by Attachments_CollectionChanged; m_isAttachmentsLoaded keeps the reload itself from
 * being pushed back. Property-change handlers mark the log and its attachments as modified, and
 * the revert commands reload them from the database.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Collections.Specialized;
using System.ComponentModel;
using System.Data;
using System.Data.Objects;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Speech.Recognition;
using System.Windows;
using PelvoRo.DataLogical;
using System.Speech.Synthesis;
using PelvoRo.Helper;

namespace PelvoRo.ViewModel
{
    /// <summary>
    /// Notice: all settable properties should include 'OnPropertyChanged' for data binding.
    /// </summary>
    public class LogViewModel : ViewModelBase
    {
        /// <summary>
        /// Pages are numbered from 1; the PageIndex setter keeps the value within 1..PageCount.
        /// </summary>
        private int _pageIndex = 1;
        /// <summary>
        /// While false, Attachments_CollectionChanged ignores changes, so ResetAttachments can
        /// clear and refill Attachments without feeding those changes back into the log or the
        /// context.
        /// </summary>
        private bool m_isAttachmentsLoaded;
        /// <summary>
        /// Holds only the attachments of the current page; RefreshPage clears and refills it from
        /// Attachments.
        /// </summary>
        private ObservableCollection<Attachment> _attachmentsPage = new ObservableCollection<Attachment>();

        /// <summary>
        /// Set once ResetAttachments has loaded the current selection and cleared by the
        /// SelectedLog setter, so ResetAttachments reloads only after the selection changes.
        /// </summary>
        private bool m_isATMLoaded;

        // Action Fields
        private Log _selectedLog;
        private Attachment _selectedAttachment;

        /// <summary>
        /// Stays 0 until the first ResetAttachments sets it through PageCount, which raises it to
        /// at least 1.
        /// </summary>
        private int _pageCount;
        
        #region Properties -- Model[byte PageSize], [Log SelectedLog], [Tag SelectedTag], [Attachment SelectedAttachment]

        /// <summary>
        /// Read from and written to application settings rather than held per instance, so every
        /// LogViewModel uses the same page size.
        /// </summary>
        public byte PageSize
        {
            get { return Properties.Settings.Default.PageSize; }
            set
            {
                Properties.Settings.Default.PageSize = value;
                OnPropertyChanged("PageSize");
            }
        }

        public Log SelectedLog
        {
            get { return _selectedLog; }
            set
            {
                // Forces the next ResetAttachments call to load the attachments of the new
                // selection.
                m_isATMLoaded = false;

                // The log left behind stops reporting its edits as the selection's.
                if (_selectedLog != null) _selectedLog.PropertyChanged -= SelectedLog_PropertyChanged;
                _selectedLog = value;
                OnPropertyChanged("SelectedLog");

                if (_selectedLog != null)
                {
                    // Removing before adding keeps exactly one subscription, even if the log
                    // already had this handler attached.
                    _selectedLog.PropertyChanged -= SelectedLog_PropertyChanged;
                    _selectedLog.PropertyChanged += SelectedLog_PropertyChanged;

                    // A newly selected log starts as unmodified; only later edits reported through
                    // SelectedLog_PropertyChanged set the flag.
                    SelectedLogModified = false;
                }
            }
        }

        public Attachment SelectedAttachment
        {
            get { return _selectedAttachment; }

            set
            {
                _selectedAttachment = value;
                OnPropertyChanged("SelectedAttachment");
            }
        }

        public Tag SelectedTag { get; set; }

        #endregion
        #region Properties -- Page Model [ObservableCollection<Attachment> Attachments], [bool SelectedLogModified]

        /// <summary>
        /// Full attachment list of the selected log, filled by ResetAttachments and AddAttachments;
        /// its CollectionChanged handler mirrors adds and removes into SelectedLog.
        /// </summary>
        public ObservableCollection<Attachment> Attachments { get; private set; }

        /// <summary>
        /// Set by SelectedLog_PropertyChanged and cleared on selection, on revert and by
        /// MainViewModel.SaveNewLog; RevertLogCommand is enabled only while it is true.
        /// </summary>
        public bool SelectedLogModified { get; set; }

        #endregion
        #region Properties -- Page Control [int PageIndex], [int PageCount], [ObservableCollection<Attachment> AttachmentsPage]

        public int PageIndex
        {
            get { return _pageIndex; }
            set
            {
                // Assertion
                if (value < 1)
                {
                    // Out-of-range values are clamped, not rejected: with PageCount 3, setting 0
                    // stores 1 and setting 5 stores 3.
                    value = 1;
                }
                else if (value > PageCount)
                {
                    value = PageCount;
                }
                _pageIndex = value;

                OnPropertyChanged("PageIndex");
                // Every assignment rebuilds AttachmentsPage, even when the index is unchanged;
                // ResetAttachments relies on this by setting PageIndex to 1.
                RefreshPage();
            }
        }

        public int PageCount
        {
            get { return _pageCount; }
            set
            {
                // Assertion
                if (value < 1)
                {
                    // An empty list computes 0 pages; it is raised to 1 so PageIndex always has a
                    // page to clamp to.
                    value = 1;
                }

                _pageCount = value;
                OnPropertyChanged("PageCount");
            }
        }

        /// <summary>
        /// Exposes a single collection instance for the object's lifetime; RefreshPage changes its
        /// contents in place.
        /// </summary>
        public ObservableCollection<Attachment> AttachmentsPage
        {
            get { return _attachmentsPage; }
        }

        #endregion

        /// <summary>
        /// Attachments starts empty and nothing is loaded until ResetAttachments is called after a
        /// log is selected.
        /// </summary>
        public LogViewModel()
        {
            SetUpCommands();

            // Init Properties
            Attachments = new ObservableCollection<Attachment>();
            // Init Actions
            Attachments.CollectionChanged += Attachments_CollectionChanged;
        }

        #region Method:Creative -- SetUpCommands

        // Page Model Commands

        public DelegateCommand RemoveAttachmentCommand { get; private set; }

        public DelegateCommand RevertAttachmentsCommand { get; private set; }

        public DelegateCommand RevertLogCommand { get; private set; }

        // Action Commands

        public DelegateCommand LocateAttachmentCommand { get; private set; }

        // Page Control Commands

        public DelegateCommand FirstPageCommand { get; private set; }

        public DelegateCommand PreviousPageCommand { get; private set; }

        public DelegateCommand NextPageCommand { get; private set; }

        public DelegateCommand LastPageCommand { get; private set; }

        /// <summary>
        /// Sets up the commands.
        /// </summary>
        private void SetUpCommands()
        {
            // Page Model Commands
            RemoveAttachmentCommand = new DelegateCommand(RemoveAttachmentCommand_Execute, RemoveAttachmentCommand_CanExecute);
            // Both revert commands are enabled only for records already saved, with a nonzero Id.
            RevertAttachmentsCommand = new DelegateCommand(RevertAttachmentsCommand_Execute, RevertAttachmentsCommand_CanExecute);
            RevertLogCommand = new DelegateCommand(RevertLogCommand_Execute, RevertLogCommand_CanExecute);

            // Action Commands
            LocateAttachmentCommand = new DelegateCommand(LocateAttachmentCommand_Execute, LocateAttachmentCommand_CanExecute);

            // Page Control Commands
            FirstPageCommand = new DelegateCommand(FirstPageCommand_Execute, FirstPageCommand_CanExecute);
            PreviousPageCommand = new DelegateCommand(PreviousPageCommand_Execute, PreviousPageCommand_CanExecute);
            NextPageCommand = new DelegateCommand(NextPageCommand_Execute, NextPageCommand_CanExecute);
            LastPageCommand = new DelegateCommand(LastPageCommand_Execute, LastPageCommand_CanExecute);
        }

        /// <summary>
        /// Expects the view's list of selected items and is enabled only when it holds at least one
        /// item.
        /// </summary>
        private bool RemoveAttachmentCommand_CanExecute(object parameter)
        {
            if (parameter == null)
            {
                return false;
            }

            var paras = parameter as System.Collections.IList;
            return paras.Count > 0;
        }

        private void RemoveAttachmentCommand_Execute(object parameter)
        {
            // One Yes/No/Cancel prompt covers the whole selection: Yes also deletes the files, No
            // removes only the entries, Cancel does nothing.
            var result = MessageBox.Show(
                "即将移除这些附件，是否需要连带删除实际文件？",
                "删除附件", MessageBoxButton.YesNoCancel, MessageBoxImage.Question);
            if (result == MessageBoxResult.Cancel)
            {
                return;
            }

            var paras = parameter as System.Collections.IList;
            // Walks backwards so indices stay valid if the passed list shrinks as items leave
            // AttachmentsPage.
            for (var i = paras.Count - 1; i >= 0; i--)
            {
                var atm = paras[i] as Attachment;
                // Remove safely.
                if (RemoveAttachment(atm, result == MessageBoxResult.Yes))
                {
                    // The private RemoveAttachment only changes Attachments, so the item is taken
                    // off the visible page here; when a file could not be deleted it returns false
                    // and the entry stays.
                    AttachmentsPage.Remove(atm);
                }
            }
        }

        private bool LastPageCommand_CanExecute(object parameter)
        {
            // Because PageIndex is clamped to PageCount, this has the same effect as PageIndex <
            // PageCount.
            return PageIndex != PageCount;
        }

        private void LastPageCommand_Execute(object parameter)
        {
            PageIndex = PageCount;
        }

        private bool NextPageCommand_CanExecute(object parameter)
        {
            return PageIndex < PageCount;
        }

        private void NextPageCommand_Execute(object parameter)
        {
            PageIndex++;
        }

        private bool PreviousPageCommand_CanExecute(object parameter)
        {
            return PageIndex > 1;
        }

        private void PreviousPageCommand_Execute(object parameter)
        {
            PageIndex--;
        }

        private bool FirstPageCommand_CanExecute(object parameter)
        {
            return PageIndex != 1;
        }

        private void FirstPageCommand_Execute(object parameter)
        {
            PageIndex = 1;
        }

        private bool LocateAttachmentCommand_CanExecute(object parameter)
        {
            // Enabled only when the attachment has a stored path; the command itself works from
            // ResolvedPath.
            return SelectedAttachment != null && !string.IsNullOrEmpty(SelectedAttachment.path);
        }

        private void LocateAttachmentCommand_Execute(object parameter)
        {
            string filepath = SelectedAttachment.ResolvedPath;
            if (File.Exists(filepath))
            {
                FileInfo fileinfo = new FileInfo(filepath);
                // Starts the folder that contains the file rather than the file itself.
                Process.Start(fileinfo.Directory.FullName);
            }
            else
            {
                MessageBox.Show("文件不存在！", "定位附件", MessageBoxButton.OK, MessageBoxImage.Exclamation);
            }
        }

        private bool RevertLogCommand_CanExecute(object parameter)
        {
            // Only logs already saved (nonzero Id) that have pending edits can be reloaded from
            // the database.
            return SelectedLog != null && SelectedLog.Id != 0 && SelectedLogModified;
        }

        private void RevertLogCommand_Execute(object parameter)
        {
            try
            {
                var result = MessageBox.Show(
                    "即将撤销对本日志的所有修改操作，确定继续？",
                    "撤销 - 日志", MessageBoxButton.OKCancel, MessageBoxImage.Question);
                if (result == MessageBoxResult.Cancel)
                {
                    return;
                }

                // StoreWins overwrites the log's in-memory values with the database values,
                // discarding unsaved edits.
                Z_Connection.Entities.Refresh(RefreshMode.StoreWins, new List<Log>() { SelectedLog });
                // Cleared after the refresh so the flag matches the reloaded values.
                SelectedLogModified = false;
            }
            catch (InvalidOperationException ioe)
            {
                // An InvalidOperationException shows only its message; any other exception shows
                // its full text.
                MessageBox.Show(ioe.Message, "撤销 - 日志", MessageBoxButton.OK, MessageBoxImage.Error);
            }
            catch (Exception ex)
            {
                MessageBox.Show(ex.ToString(), "撤销 - 日志", MessageBoxButton.OK, MessageBoxImage.Error);
            }
        }

        private bool RevertAttachmentsCommand_CanExecute(object parameter)
        {
            // Enabled when any saved attachment (nonzero Id) in the list is marked modified.
            return Attachments.Any(x => x.Id != 0 && x.IsModified);
        }

        private void RevertAttachmentsCommand_Execute(object parameter)
        {
            try
            {
                var result = MessageBox.Show(
                    "即将撤销对本日志所有附件的所有修改操作，确定继续？",
                    "撤销 - 附件", MessageBoxButton.OKCancel, MessageBoxImage.Question);
                if (result == MessageBoxResult.Cancel)
                {
                    return;
                }

                // Only saved attachments are refreshed, since unsaved ones have no database row to
                // reload.
                Z_Connection.Entities.Refresh(RefreshMode.StoreWins, SelectedLog.Attachments.Where(x => x.Id != 0));
                // Flags are cleared on every attachment of the log, including unsaved ones that
                // were not refreshed.
                foreach (var atm in SelectedLog.Attachments)
                {
                    atm.IsModified = false;
                }
            }
            catch (InvalidOperationException ioe)
            {
                MessageBox.Show(ioe.Message, "撤销 - 附件", MessageBoxButton.OK, MessageBoxImage.Error);
            }
            catch (Exception ex)
            {
                MessageBox.Show(ex.ToString(), "撤销 - 附件", MessageBoxButton.OK, MessageBoxImage.Error);
            }
        }

        #endregion

        #region Method:Creative -- Actions

        /// <summary>
        /// Opens the attachment.
        /// </summary>
        public void OpenAttachment()
        {
            // SelectedAttachment must be set before this is called; a missing file is reported
            // instead of started.
            if (!File.Exists(SelectedAttachment.ResolvedPath))
            {
                MessageBox.Show("文件不存在！", "打开附件", MessageBoxButton.OK, MessageBoxImage.Exclamation);
                return;
            }

            try
            {
                // Starting a file path lets the shell open it with its associated program.
                Process.Start(SelectedAttachment.ResolvedPath);
            }
            catch (Exception ex)
            {
                MessageBox.Show(ex.Message, "打开附件", MessageBoxButton.OK, MessageBoxImage.Error);
            }
        }

        /// <summary>
        /// Removes the selected log_ tag.
        /// </summary>
        /// <param name="tag">The tag.</param>
        public void RemoveSelectedLog_Tag(Tag tag)
        {
            // Only the link between the log and the tag is removed, through the log's Tags
            // collection.
            SelectedLog.Tags.Remove(tag);
        }

        /// <summary>
        /// Removes the attachment.
        /// </summary>
        /// <param name="attachment">The attachment.</param>
        public bool RemoveAttachment(Attachment attachment)
        {
            // Get attachment file path.
            string filepath = attachment.ResolvedPath;
            // Check if file exists.
            var fileExist = File.Exists(filepath);
            // An existing file gets a three-way prompt (Yes also deletes the file, No keeps it,
            // Cancel aborts); a missing file gets a plain OK/Cancel. Returns true only when the
            // entry was removed from Attachments.
            if (fileExist)
            {
                // User choice.
                var result = MessageBox.Show(
                    "即将删除此附件，是否需要连带删除实际文件？",
                    "删除附件", MessageBoxButton.YesNoCancel, MessageBoxImage.Question);
                if (result == MessageBoxResult.Cancel)
                {
                    return false;
                }

                if (result == MessageBoxResult.Yes)
                {
                    // Get confirm, delete file firstly.
                    try
                    {
                        // The file is deleted before the entry is removed, so a failed delete
                        // returns false and the attachment stays listed.
                        File.Delete(filepath);
                    }
                    catch (Exception ex)
                    {
                        MessageBox.Show(ex.Message, "删除附件", MessageBoxButton.OK, MessageBoxImage.Error);
                        return false;
                    }
                }
            }
            else
            {
                // User confirm.
                var result = MessageBox.Show(
                    "即将移除此附件，确定继续？",
                    "移除附件", MessageBoxButton.OKCancel, MessageBoxImage.Question);
                if (result == MessageBoxResult.Cancel)
                {
                    return false;
                }
            }

            // Once attachments are loaded, this triggers Attachments_CollectionChanged, which
            // takes the attachment out of the log or marks it for deletion; AttachmentsPage is not
            // touched here.
            Attachments.Remove(attachment);
            return true;
        }

        /// <summary>
        /// Shows no prompt, because the caller has already asked; isDeleted true means the file is
        /// deleted as well.
        /// </summary>
        private bool RemoveAttachment(Attachment attachment, bool isDeleted)
        {
            if (isDeleted)
            {
                // Get attachment file path.
                string filepath = attachment.ResolvedPath;
                // Starts true so a missing file does not block removing the entry; only a failed
                // delete keeps the entry in place.
                bool removeState = true;
                if (File.Exists(filepath))
                {
                    // Get confirm, delete file firstly.
                    try
                    {
                        File.Delete(filepath);
                        removeState = true;
                    }
                    catch (Exception ex)
                    {
                        removeState = false;
                        MessageBox.Show(ex.Message, "删除附件", MessageBoxButton.OK, MessageBoxImage.Error);
                    }
                }
                if (removeState)
                {
                    Attachments.Remove(attachment);
                }
                return removeState;
            }
            else
            {
                // Only the entry is removed; the file on disk is left untouched.
                Attachments.Remove(attachment);
                return true;
            }
        }

        /// <summary>
        /// Resets the attachments.
        /// </summary>
        public void ResetAttachments()
        {
            // Loads once per selection; the SelectedLog setter clears the flag so the next call
            // reloads.
            if (m_isATMLoaded)
            {
                return;
            }

            if (SelectedLog != null)
            {
                // Suppresses Attachments_CollectionChanged while copying; otherwise each Add would
                // be pushed back into SelectedLog.Attachments, the collection being enumerated.
                m_isAttachmentsLoaded = false;

                Attachments.Clear();
                foreach (var atm in SelectedLog.Attachments)
                {
                    // Detaching first keeps one handler per attachment across repeated loads of
                    // the same log.
                    atm.PropertyChanged -= Attachment_PropertyChanged;
                    atm.PropertyChanged += Attachment_PropertyChanged;
                    Attachments.Add(atm);
                }

                m_isAttachmentsLoaded = true;
            }
            else
            {
                // The same suppression applies when nothing is selected and the list is only
                // cleared.
                m_isAttachmentsLoaded = false;
                Attachments.Clear();
                m_isAttachmentsLoaded = true;
            }

            // Ceiling division: 23 attachments with PageSize 10 gives 2 + 1 = 3 pages, 20 gives
            // exactly 2, and 0 gives 0, which PageCount raises to 1.
            PageCount = Attachments.Count / PageSize + (Attachments.Count % PageSize == 0 ? 0 : 1);
            // PageCount is set first so this clamp uses the new count; the assignment also calls
            // RefreshPage.
            PageIndex = 1;

            m_isATMLoaded = true;
        }

        /// <summary>
        /// Refreshes the page.
        /// </summary>
        public void RefreshPage()
        {
            // PageIndex 3 with PageSize 10 skips 20 and takes up to 10, so a list of 23 leaves 3
            // on the last page.
            var data = Attachments.Skip((PageIndex - 1) * PageSize).Take(PageSize);
            AttachmentsPage.Clear();
            foreach (var item in data)
            {
                AttachmentsPage.Add(item);
            }
        }

        /// <summary>
        /// Adds the attachments.
        /// </summary>
        /// <param name="atmPaths">The atm paths.</param>
        /// <param name="type">The type.</param>
        public void AddAttachments(IEnumerable<string> atmPaths, AttachmentTypeEnum type)
        {
            foreach (var p in atmPaths)
            {
                // New attachments get Id 0 and carry the selected log's Id as their log id.
                Attachment atm = Attachment.CreateAttachment(0, (byte)type, SelectedLog.Id);
                atm.path = Z_Tools.GetReducedPath(p);

                // Subscribed so later edits mark the new attachment modified; a freshly created
                // object needs no prior unsubscribe.
                atm.PropertyChanged += Attachment_PropertyChanged;
                // Adding to Attachments also adds the attachment to SelectedLog.Attachments
                // through Attachments_CollectionChanged and recomputes PageCount; AttachmentsPage
                // is not rebuilt here.
                Attachments.Add(atm);
            }
        }

        /// <summary>
        /// 选中的<see cref="PelvoRo.Log"/>属性修改的时候，前进修改日期，切修改过的标志位为真。
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        public void SelectedLog_PropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            // Logs without createTime are ignored, so edits to a new log do not mark it modified
            // until SaveNewLog sets createTime.
            Log log = (sender as Log);
            if (log.createTime.HasValue)
            {
                // id, createTime, modifyTime must not be modified.
                switch (e.PropertyName)
                {
                    // These properties never count as edits; excluding modifyTime also keeps the
                    // assignment below from re-entering the default branch.
                    case "createTime":
                    case "modifyTime":
                    case "Id":
                        break;
                    default:
                        log.modifyTime = DateTime.Now;
                        SelectedLogModified = true;
                        break;
                }
            }
        }

        private void Attachment_PropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            var atm = (sender as Attachment);
            switch (e.PropertyName)
            {
                // Changes to the key and the log id are ignored, so linking an attachment to a log
                // does not count as an edit.
                case "Id":
                case "logId":
                    {
                        break;
                    }
                default:
                    {
                        if (e.PropertyName == "type")
                        {
                            // A type change raises CanPlay on this view model so bindings re-read
                            // it.
                            OnPropertyChanged("CanPlay");
                        }
                        // This flag is what RevertAttachmentsCommand_CanExecute checks.
                        atm.IsModified = true;
                        break;
                    }
            }
        }

        /// <summary>
        /// Handles the CollectionChanged event of the Attachments control.
        /// </summary>
        /// <param name="sender">The source of the event.</param>
        /// <param name="e">The <see cref="System.Collections.Specialized.NotifyCollectionChangedEventArgs"/> instance containing the event data.</param>
        private void Attachments_CollectionChanged(object sender, NotifyCollectionChangedEventArgs e)
        {
            // Ignores the clears and adds that ResetAttachments performs.
            if (!m_isAttachmentsLoaded)
            {
                return;
            }

            switch (e.Action)
            {
                case NotifyCollectionChangedAction.Add:
                    {
                        // Only the first item is handled; ObservableCollection raises one Add or
                        // Remove event per item.
                        SelectedLog.Attachments.Add(e.NewItems[0] as Attachment);
                        break;
                    }
                case NotifyCollectionChangedAction.Remove:
                    {
                        var atm = e.OldItems[0] as Attachment;
                        // An attachment the context does not track belongs to the unsaved new
                        // log, so it is only taken out of that log; no delete is queued for it.
                        if (atm != null && atm.EntityState == EntityState.Detached)
                        {
                            SelectedLog.Attachments.Remove(atm);
                        }
                        else if (atm != null)
                        {
                            try
                            {
                                // A tracked attachment is marked for deletion in the context, and
                                // its row goes away on the next SaveChanges.
                                Z_Connection.Entities.Attachments.DeleteObject(atm);
                            }
                            catch (Exception ex)
                            {
                                MessageBox.Show(ex.ToString(), "删除附件", MessageBoxButton.OK, MessageBoxImage.Error);
                                // On failure the method returns before PageCount is recomputed.
                                return;
                            }
                        }
                        break;
                    }
                default:
                    {
                        break;
                    }
            }

            // Update page.
            PageCount = Attachments.Count / PageSize + (Attachments.Count % PageSize == 0 ? 0 : 1);
        }

        #endregion

    }
}
