using System.Windows.Controls;
using System.Windows.Input;
using PelvoRo.ViewModel;

namespace PelvoRo.View
{
    /// <summary>
    /// Reading mode of a log's attachments, one page at a time.
    /// </summary>
    public partial class AttachmentBrowseView : UserControl
    {
        public AttachmentBrowseView()
        {
            InitializeComponent();
        }

        private void lsbAttachments_MouseDoubleClick(object sender, MouseButtonEventArgs e)
        {
            LogViewModel viewModel = DataContext as LogViewModel;
            if (viewModel.SelectedAttachment != null)
            {
                viewModel.OpenAttachment();
            }
        }
    }
}
