/*
 * Code-behind for a log's basic fields. On Loaded it takes the LogViewModel from DataContext and
 * fills the literary-form combo box with every LiteraryFormEnum value. Tag removal goes through
 * the view model, and the choose-tags command opens TagsView on the selected log's own Tags
 * collection.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using PelvoRo.DataLogical;
using PelvoRo.ViewModel;

namespace PelvoRo.View
{
    /// <summary>
    /// LogBasicEditView.xaml 的交互逻辑
    /// </summary>
    public partial class LogBasicEditView : UserControl
    {
        LogViewModel m_viewModel;

        public LogBasicEditView()
        {
            InitializeComponent();
        }

        private void btnDeleteTag_Click(object sender, RoutedEventArgs e)
        {
            Button btn = sender as Button;
            Tag tag = btn.DataContext as Tag;
            m_viewModel.RemoveSelectedLog_Tag(tag);
        }

        private void UserControl_Loaded(object sender, RoutedEventArgs e)
        {
            m_viewModel = DataContext as LogViewModel;
            // Enum.GetValues supplies the combo's items, so each enum member becomes a choice.
            this.cboLiteraryForm.ItemsSource = Enum.GetValues(typeof(LiteraryFormEnum));
        }

        private void btnChooseTags_CanExecute(object sender, CanExecuteRoutedEventArgs e)
        {
            // The command can be queried before Loaded assigns m_viewModel, so a null view model
            // disables it instead of throwing.
            if (m_viewModel == null)
            {
                e.CanExecute = false;
                return;
            }
            e.CanExecute = m_viewModel.SelectedLog != null;
        }

        private void btnChooseTags_Executed(object sender, ExecutedRoutedEventArgs e)
        {
            // TagsView gets the log's own Tags collection and ticks the chosen tags into it on OK,
            // so no result needs to be read back here.
            TagsView view = new TagsView(m_viewModel.SelectedLog.Tags);
            view.ShowDialog();
        }

    }
}
