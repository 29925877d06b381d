/*
 * Checks that changing the title of a log that has a createTime sets its modifyTime, marks the
 * selection modified and enables revert, while the same change to a log without one does none of
 * these.
 */
using System;
using PelvoRo;
using PelvoRo.ViewModel;
using Xunit;

namespace WXLog.Tests
{
    public class LogViewModelTests
    {
        [Fact]
        public void EditingASavedLogMarksItModified()
        {
            LogViewModel viewModel = new LogViewModel();
            Log saved = Log.CreateLog(7, "旧标题", new DateTime(2026, 12, 1), 1, "正文");
            saved.createTime = new DateTime(2026, 12, 1, 20, 0, 0);
            viewModel.SelectedLog = saved;
            // Just after selection nothing has changed, so revert starts disabled.
            Assert.False(viewModel.RevertLogCommand.CanExecute(null));

            saved.title = "新标题";
            Assert.NotNull(saved.modifyTime);
            Assert.True(viewModel.SelectedLogModified);
            Assert.True(viewModel.RevertLogCommand.CanExecute(null));

            // A new log has no createTime until it is saved.
            Log unsaved = Log.CreateLog(0, "新日志", new DateTime(2026, 12, 2), 1, string.Empty);
            viewModel.SelectedLog = unsaved;
            unsaved.title = "改过的标题";
            Assert.Null(unsaved.modifyTime);
            Assert.False(viewModel.SelectedLogModified);
            Assert.False(viewModel.RevertLogCommand.CanExecute(null));
        }
    }
}
