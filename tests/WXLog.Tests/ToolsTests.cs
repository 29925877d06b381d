/*
 * Checks the week range Z_Tools returns under both values of FirstDayOfWeek, and the reduced and
 * resolved forms of attachment paths. The tests write Settings.Default directly, and those values
 * stay for whatever runs after them in the same process.
 */
using System;
using PelvoRo;
using PelvoRo.Helper;
using PelvoRo.Properties;
using Xunit;

namespace WXLog.Tests
{
    public class ToolsTests
    {
        [Fact]
        public void WeekStartsOnSundayOrMonday()
        {
            DateTime day1, day7;
            DateTime wednesday = new DateTime(2026, 12, 9);
            DateTime sunday = new DateTime(2026, 12, 13);

            // True gives a Sunday-first week: the Wednesday maps to the Sunday three days before
            // through the Saturday three days after.
            Settings.Default.FirstDayOfWeek = true;
            Z_Tools.GetWeekDate(wednesday, out day1, out day7);
            Assert.Equal(new DateTime(2026, 12, 6), day1);
            Assert.Equal(new DateTime(2026, 12, 12), day7);
            Z_Tools.GetWeekDate(sunday, out day1, out day7);
            Assert.Equal(sunday, day1);

            Settings.Default.FirstDayOfWeek = false;
            Z_Tools.GetWeekDate(wednesday, out day1, out day7);
            Assert.Equal(new DateTime(2026, 12, 7), day1);
            Assert.Equal(sunday, day7);
            // In a Monday-first week Sunday is the last day: six days back.
            Z_Tools.GetWeekDate(sunday, out day1, out day7);
            Assert.Equal(new DateTime(2026, 12, 7), day1);
            Assert.Equal(sunday, day7);
        }

        [Fact]
        public void AttachmentPathsAreStoredUnderTheFolderName()
        {
            Settings.Default.AttachmentFolder = @"D:\日记\附件";
            string file = @"D:\日记\附件\2026\照片.jpg";

            string reduced = Z_Tools.GetReducedPath(file);
            // The folder part of a path inside AttachmentFolder is replaced by a fixed name, and
            // resolving puts the folder back.
            Assert.Equal(@"WXLog - 附件\2026\照片.jpg", reduced);
            Assert.Equal(file, Z_Tools.GetResolvedPath(reduced));
            Attachment attachment = Attachment.CreateAttachment(0, 4, 0);
            attachment.path = reduced;
            Assert.Equal(Z_Tools.GetResolvedPath(reduced), attachment.ResolvedPath);

            // A path outside the folder passes through both ways unchanged.
            string outside = @"E:\其它\说明.txt";
            Assert.Equal(outside, Z_Tools.GetReducedPath(outside));
            Assert.Equal(outside, Z_Tools.GetResolvedPath(outside));
        }
    }
}
