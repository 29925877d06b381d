/*
 * A dialog for managing the tag tree and, when it is given a collection, for choosing tags for it.
 * The constructor builds a TagsViewModel from that collection and keeps the collection in
 * m_tickedTags; OK then has the view model tick the chosen tags into it. Tree nodes can be dragged
 * onto another node to become its child, or onto empty space to become roots; the dragged
 * TreeViewItem itself is carried as the drag data. Context-menu items create, edit, add children
 * to and delete tags through TagView dialogs, the view model and its RootTags.
 */
using System.Collections.Generic;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using PelvoRo.DataLogical;
using PelvoRo.ViewModel;

namespace PelvoRo.View
{
    /// <summary>
    /// TagsView.xaml 的交互逻辑
    /// </summary>
    public partial class TagsView : Window
    {
        TagsViewModel m_viewModel;
        ICollection<Tag> m_tickedTags;

        /// <summary>
        /// A null collection is allowed; btnOK_Click then skips ticking.
        /// </summary>
        public TagsView(ICollection<Tag> selectedTags = null)
        {
            InitializeComponent();
            m_tickedTags = selectedTags;
            m_viewModel = new TagsViewModel(selectedTags);
            this.DataContext = m_viewModel;
        }

        #region " 节点选中与拖动 "

        private void TreeViewItem_PreviewMouseRightButtonDown(object sender, MouseButtonEventArgs e)
        {
            TreeViewItem item = sender as TreeViewItem;
            if (item != null)
            {
                // Selecting the node on a right-button press makes ctvTags.SelectedItem the node
                // under the mouse, which the context-menu handlers read.
                item.IsSelected = true;
            }
        }

        private void Tag_PreviewMouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            // Presses whose Source is the expander ToggleButton or an ItemsPresenter are ignored,
            // and a drag starts only when the press lands on a TextBlock, so expanding a node or
            // clicking around it does not start a drag.
            if (e.Source is System.Windows.Controls.Primitives.ToggleButton) return;
            if (e.Source is ItemsPresenter) return;
            if (!(e.OriginalSource is TextBlock)) return;

            TreeViewItem item = sender as TreeViewItem;
            // The TreeViewItem is both drag source and data; Tag_DragEnter, Tag_Drop and
            // ctvTags_Drop look it up by the TreeViewItem type.
            if (item != null)
            {
                //按住鼠标左键拖动
                DragDrop.DoDragDrop(item, item, DragDropEffects.Move);
            }
        }

        private void Tag_DragEnter(object sender, DragEventArgs e)
        {
            // Only drags that carry a TreeViewItem show the move effect; any other data gets none.
            if (e.Data.GetDataPresent(typeof(TreeViewItem)))
            {
                e.Effects = DragDropEffects.Move;
            }
            else
            {
                e.Effects = DragDropEffects.None;
            }
        }

        /// <summary>
        /// 拖动TreeViewItem节点到目标节点
        /// </summary>
        private void Tag_Drop(object sender, DragEventArgs e)
        {
            TreeViewItem target_TVI = sender as TreeViewItem;
            if (target_TVI == null) return;
            Tag target = target_TVI.DataContext as Tag;

            TreeViewItem draged_TVI = e.Data.GetData(typeof(TreeViewItem)) as TreeViewItem;
            if (draged_TVI == null) return;
            Tag draged = draged_TVI.DataContext as Tag;

            // Dropping a node on itself or on its current parent changes nothing.
            if ((draged != target) && (draged.Parent != target))
            {
                // When target.IsMyRoot reports the dragged tag, a warning is shown and the tree is
                // left as it is.
                if (target.IsMyRoot(draged))
                {
                    MessageBox.Show("不能把祖先标签移到子孙标签下！", "移动标签", MessageBoxButton.OK, MessageBoxImage.Exclamation);
                }
                else
                {
                    // The tag is taken out of RootTags in case it was a root, then added to the
                    // target node's bound child collection.
                    m_viewModel.RootTags.Remove(draged);
                    (target_TVI.ItemsSource as ICollection<Tag>).Add(draged);
                }
            }
            // Marking the drop handled stops it from bubbling to outer TreeViewItems and to
            // ctvTags_Drop, which would otherwise move the tag again or make it a root.
            e.Handled = true;
        }

        /// <summary>
        /// 拖动标签节点到空白处可以作为根节点
        /// </summary>
        private void ctvTags_Drop(object sender, DragEventArgs e)
        {
            TreeView tvTags = sender as TreeView;
            if (tvTags == null) return;

            TreeViewItem tagItem = e.Data.GetData(typeof(TreeViewItem)) as TreeViewItem;
            if (tagItem == null) return;

            Tag tag = tagItem.DataContext as Tag;
            // Tags that are already roots are left alone; for the others, removing before adding
            // keeps RootTags from listing the tag twice.
            if (tag.Parent != null)
            {
                tag.Parent = null;
                m_viewModel.RootTags.Remove(tag);
                m_viewModel.RootTags.Add(tag);
            }
            e.Handled = true;
        }

        #endregion

        #region " 菜单事件 "

        /// <summary>
        /// 创建根标签
        /// </summary>
        private void mnCreateRootTag_Click(object sender, RoutedEventArgs e)
        {
            Tag tag = new Tag();
            // The clicked menu item's header text is passed to TagView along with the new, empty
            // tag.
            bool? ret = new TagView(tag, (sender as MenuItem).Header.ToString()) { Owner = this }.ShowDialog();
            if (ret == true)
            {
                // Only a confirmed dialog adds the tag, both to the visible root list and to
                // Z_Connection.Entities.Tags, where AddObject registers it for insertion.
                m_viewModel.RootTags.Add(tag);
                Z_Connection.Entities.Tags.AddObject(tag);
            }
        }

        /// <summary>
        /// 修改标签
        /// </summary>
        private void mnModifyTag_Click(object sender, RoutedEventArgs e)
        {
            Tag oldTag = ctvTags.SelectedItem as Tag;
            Tag tag = new Tag();
            tag.Copy(oldTag);//复制标签,如果编辑成功则复制回oldTag
            bool? ret = new TagView(tag, (sender as MenuItem).Header.ToString()) { Owner = this }.ShowDialog();
            if (ret == true) oldTag.Copy(tag);
        }

        /// <summary>
        /// 增加子标签
        /// </summary>
        private void mnAddSubTag_Click(object sender, RoutedEventArgs e)
        {
            // The parent is the node last selected, which TreeViewItem_PreviewMouseRightButtonDown
            // sets on right-click.
            Tag parentTag = ctvTags.SelectedItem as Tag;
            Tag tag = new Tag();
            bool? ret = new TagView(tag, (sender as MenuItem).Header.ToString()) { Owner = this }.ShowDialog();
            if (ret == true)
            {
                parentTag.Children.Add(tag);
                // When IsManagementOnly is false, the new child is also ticked.
                if (!m_viewModel.IsManagementOnly)
                {
                    tag.IsChecked = true;//新增的子标签要设为勾选状态
                }
            }
        }

        /// <summary>
        /// 删除标签
        /// </summary>
        private void mnDeleteTag_Click(object sender, RoutedEventArgs e)
        {
            Tag tag = ctvTags.SelectedItem as Tag;
            // An attribute of 0 gets the tag-group wording in both message and caption; any other
            // value gets the single-tag wording.
            string msg = ((tag.attribute == 0) ? "您确定要删除该标签组吗？" : "您确定要删除该标签吗？");
            string caption = ((tag.attribute == 0) ? "删除标签组" : "删除标签");
            // Cancel returns before anything is deleted.
            if (MessageBoxResult.Cancel == MessageBox.Show(msg, caption, MessageBoxButton.OKCancel, MessageBoxImage.Question))
            {
                return;
            }
            m_viewModel.DeleteTag(tag);
        }

        /// <summary>
        /// 单击“确定”按钮
        /// </summary>
        private void btnOK_Click(object sender, RoutedEventArgs e)
        {
            if (m_tickedTags != null)
            {
                // Ticked tags are written into the collection passed to the constructor, which
                // from LogBasicEditView is the selected log's Tags.
                m_viewModel.TickTags(m_tickedTags);
            }
            // Setting DialogResult closes the window and makes ShowDialog return true.
            this.DialogResult = true;
        }

        /// <summary>
        /// 展开所有节点
        /// </summary>
        private void mnExpandAll_Click(object sender, RoutedEventArgs e)
        {
            CheckToggleButton(ctvTags, true);
        }

        /// <summary>
        /// 折叠所有节点
        /// </summary>
        private void mnCollapseAll_Click(object sender, RoutedEventArgs e)
        {
            CheckToggleButton(ctvTags, false);
        }

        /// <summary>
        /// 设置ToggleButton检查状态
        /// </summary>
        /// <param name="control">树的容器</param>
        /// <param name="isChecked">是否展开</param>
        private void CheckToggleButton(DependencyObject control, bool isChecked)
        {
            // i holds the child count and j walks from 0 up to it; the method recurses into every
            // child, so the whole visual tree under the given control is visited.
            for (int i = System.Windows.Media.VisualTreeHelper.GetChildrenCount(control), j = 0; j != i; j++)
            {
                var child = System.Windows.Media.VisualTreeHelper.GetChild(control, j);
                // CheckBox derives from ToggleButton and is skipped, so the tag tick boxes keep
                // their state while the other toggle buttons are set.
                if (!(child is CheckBox) && child is System.Windows.Controls.Primitives.ToggleButton)
                {
                    (child as System.Windows.Controls.Primitives.ToggleButton).IsChecked = isChecked;
                }
                CheckToggleButton(child, isChecked);
            }
        }

        #endregion

        /// <summary>
        /// 查看标签操作帮助
        /// </summary>
        private void btnIllustration_Click(object sender, RoutedEventArgs e)
        {
            string text = "1.右击空白区域或节点均可弹出相应的快捷菜单；\r\n"+
                          "2.拖动甲节点到乙节点可以把甲节点移到乙节点下；\r\n"+
                          "3.拖动某节点到空白区域可以把其设为根节点；\r\n"+
                          "4.新建标签如果找不到合适属性可以暂时不设置；\r\n"+
                          "5.可以在标签下创建标签组。";
            // Only shows fixed help text; nothing in the tree changes.
            MessageBox.Show(text, "操作提示", MessageBoxButton.OK, MessageBoxImage.Asterisk);
        }

    }
}
