/*
 * Code-behind for the attachment grid of a log. Each row button reads its Attachment from the
 * button's DataContext. Adds and removals go to the LogViewModel taken from the control's
 * DataContext on Loaded. Paths are stored in the form Z_Tools.GetReducedPath returns and are
 * turned back with GetResolvedPath before the file system is touched. Batch adding gathers file
 * names from an OpenFileDialog and passes them, with an AttachmentTypeEnum value, to the view
 * model; batch removal is a command enabled by the grid's selection.
 */
using System;
using System.Collections.Generic;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using Microsoft.Win32;
using System.Diagnostics;
using PelvoRo.ViewModel;
using System.Linq;
using PelvoRo.DataLogical;
using System.IO;
using PelvoRo.Helper;


namespace PelvoRo.View
{
    /// <summary>
    /// AttachmentEditView.xaml 的交互逻辑
    /// </summary>
    public partial class AttachmentEditView : UserControl
    {
        /// <summary>
        /// Set in UserControl_Loaded rather than the constructor, because the inherited DataContext
        /// is available only once the control is in the tree; the handlers that use it rely on
        /// Loaded having run.
        /// </summary>
        LogViewModel m_viewModel;

        public AttachmentEditView()
        {
            InitializeComponent();
        }

        private void UserControl_Loaded(object sender, RoutedEventArgs e)
        {
            m_viewModel = DataContext as LogViewModel;
        }

        #region DataGrid系列函数

        /// <summary>
        /// 浏览文件路径
        /// </summary>
        private void btnSelectPath_Click(object sender, RoutedEventArgs e)
        {
            Button btn = sender as Button;
            // Each row's buttons inherit that row's Attachment as DataContext, which is how every
            // row handler finds its item.
            Attachment attachment = btn.DataContext as Attachment;
            string initialDirectory = Properties.Settings.Default.AttachmentFolder;
            if (initialDirectory != "" && !Directory.Exists(initialDirectory)) initialDirectory = string.Empty;
            OpenFileDialog dlg = new OpenFileDialog
            {
                Title = "选择日志附件",
                CheckFileExists = true,
                Filter = "所有文件|*.*",
                InitialDirectory = Z_Tools.GetInitialDirectory(attachment.ResolvedPath)
            };
            if (dlg.ShowDialog() == true)
            {
                // Only a confirmed choice changes the path; it is stored in reduced form, and
                // btnOpen_Click and btnLocate_Click resolve it again before use.
                attachment.path = Z_Tools.GetReducedPath(dlg.FileName);
            }
        }

        /// <summary>
        /// 打开附件
        /// </summary>
        private void btnOpen_Click(object sender, RoutedEventArgs e)
        {
            Button btn = sender as Button;
            Attachment attachment = btn.DataContext as Attachment;
            if (attachment == null) return;

            string fileFullPath = Z_Tools.GetResolvedPath(attachment.path);
            if (File.Exists(fileFullPath))
            {
                // Process.Start with a file path lets the shell open the file with its associated
                // program.
                Process.Start(fileFullPath);
            }
            else
            {
                MessageBox.Show("文件不存在！", "打开附件", MessageBoxButton.OK, MessageBoxImage.Exclamation);
            }
        }

        /// <summary>
        /// 定位附件
        /// </summary>
        private void btnLocate_Click(object sender, RoutedEventArgs e)
        {
            Button btn = sender as Button;
            Attachment attachment = btn.DataContext as Attachment;
            if (attachment == null) return;

            string fileFullPath = Z_Tools.GetResolvedPath(attachment.path);
            if (File.Exists(fileFullPath))
            {
                System.IO.FileInfo fileInfo = new System.IO.FileInfo(fileFullPath);
                // Starting the parent directory opens the folder that holds the file, not the file
                // itself.
                Process.Start(fileInfo.Directory.FullName);
            }
            else
            {
                MessageBox.Show("文件不存在！", "定位附件", MessageBoxButton.OK, MessageBoxImage.Exclamation);
            }
        }
        
        /// <summary>
        /// 删除附件
        /// </summary>
        private void btnDelete_Click(object sender, RoutedEventArgs e)
        {
            Button btn=sender as Button;
            Attachment attachment = btn.DataContext as Attachment;
            if (attachment == null) return;
            // Single removal goes through LogViewModel.RemoveAttachment, whereas batch removal
            // takes items out of m_viewModel.Attachments directly.
            m_viewModel.RemoveAttachment(attachment);
        }

        #endregion

        #region 批量管理相关询函数

        /// <summary>
        /// The drop-down lists every AttachmentTypeEnum value; ddbAddBatch_Select receives the chosen
        /// value itself as NewValue.
        /// </summary>
        private void ddbAddBatch_Loaded(object sender, RoutedEventArgs e)
        {
            ddbAddBatch.DropDownMenu = Enum.GetValues(typeof(AttachmentTypeEnum)).OfType<Object>();
        }

        /// <summary>
        /// 批量添加按下
        /// </summary>
        private void ddbAddBatch_Click(object sender, RoutedEventArgs e)
        {
            // A plain click on the button adds the chosen files as 照片; picking an item from the
            // drop-down uses that type instead.
            IEnumerable<string> filePaths = AddAttachments(AttachmentTypeEnum.照片);
            m_viewModel.AddAttachments(filePaths, AttachmentTypeEnum.照片);
        }

        /// <summary>
        /// 批量添加选择
        /// </summary>
        private void ddbAddBatch_Select(object sender, RoutedPropertyChangedEventArgs<object> e)
        {
            // A release over the list with no item under it reports no value.
            if (e.NewValue == null) return;
            // NewValue is the boxed enum value that ddbAddBatch_Loaded put in the menu, so the
            // cast unboxes it directly.
            AttachmentTypeEnum type = (AttachmentTypeEnum)e.NewValue;
            IEnumerable<string> filePaths = AddAttachments(type);
            m_viewModel.AddAttachments(filePaths, type);
        }

        /// <summary>
        /// 批量增加附件
        /// </summary>
        IEnumerable<string> AddAttachments(AttachmentTypeEnum title)
        {
            OpenFileDialog dlg = new OpenFileDialog
            {
                Title = string.Format("批量添加{0}附件", title),
                CheckFileExists = true,
                Multiselect = true
            };
            // The dialog result is not checked; after a cancel FileNames holds no names, so the
            // view model receives an empty sequence.
            dlg.ShowDialog();
            return dlg.FileNames;
        }

        private void RemoveBatch_CanExecute(object sender, CanExecuteRoutedEventArgs e)
        {
            if (!btnRemoveBatch.IsLoaded) return;
            // Until the button is loaded, CanExecute stays at its default of false; after that,
            // removal needs a selected log and at least one selected grid row.
            e.CanExecute = (m_viewModel.SelectedLog != null) && (dgLogAttachments.SelectedItems.Count > 0);
        }

        private void RemoveBatch_Executed(object sender, ExecutedRoutedEventArgs e)
        {
            // The selection is copied first because removing an attachment from the bound
            // collection also drops it from SelectedItems, which would disturb enumeration of that
            // live list.
            List<Attachment> selItems = new List<Attachment>();
            foreach (Attachment item in dgLogAttachments.SelectedItems)
            {
                selItems.Add(item);
            }
            // The copy is walked from its end, and each item is removed from Attachments by
            // reference.
            for (int i = selItems.Count - 1; i >= 0; i--)
            {
                m_viewModel.Attachments.Remove(selItems[i]);
            }
        }

        #endregion
    }
}
