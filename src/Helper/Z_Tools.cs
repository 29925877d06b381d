/*
 * Static helpers for the week range around a date and for converting attachment paths between the
 * fixed logical prefix and the configured AttachmentFolder, plus a Tag extension that tests
 * ancestry by walking Parent links.
 */
using System;
using System.Windows.Controls;
using System.Windows;
using System.IO;





namespace PelvoRo.Helper
{
    #region Helper
    public static class Z_Tools
    {
        // 得到一周的时间框架
        public static void GetWeekDate(DateTime today, out DateTime day1, out DateTime day7)
        {
            // The setting true starts weeks on Sunday, false on Monday. On a Wednesday (3) with
            // Monday start, day1 is 3 - 1 = 2 days back; a Sunday goes back 6 days, since Sunday
            // is 0, not 7.
            DayOfWeek firstDayofWeek = Properties.Settings.Default.FirstDayOfWeek?DayOfWeek.Sunday:DayOfWeek.Monday;
            if (DayOfWeek.Sunday == firstDayofWeek)
            {
                if (DayOfWeek.Sunday == today.DayOfWeek)
                {
                    day1 = today;
                }
                else
                {
                    day1 = today.AddDays(-(Convert.ToInt32(today.DayOfWeek)));
                }
            }
            else
            {

                if (DayOfWeek.Sunday == today.DayOfWeek)
                {
                    day1 = today.AddDays(-6);
                }
                else
                {
                    day1 = today.AddDays(-Convert.ToInt32(today.DayOfWeek) + Convert.ToInt32(firstDayofWeek));
                }
            }
            // day7 is six days after day1, and AddDays keeps the time of day of today.
            day7 = day1.AddDays(6);
        }

        // 根据附件逻辑路径得到物理路径
        public static string GetResolvedPath(string path)
        {
            const string replace = "WXLog - 附件";
            string replaceTo = Properties.Settings.Default.AttachmentFolder;
            if (!string.IsNullOrEmpty(path) && path.StartsWith(replace + "\\"))
            {
                // Mirrors Attachment.ResolvedPath, so the two need to change together.
                return replaceTo + path.Substring(replace.Length);
            }
            else
            {
                return path;
            }
        }

        // 得到附件物理路径对应的逻辑路径
        public static string GetReducedPath(string path)
        {
            string pathRoot = Properties.Settings.Default.AttachmentFolder;
            if (string.IsNullOrEmpty(pathRoot))
                return path;
            // A null path throws here once a folder is configured; the prefix match is
            // culture-sensitive and case-sensitive, and needs the backslash after the folder.
            if (path.StartsWith(pathRoot + "\\"))
            {
                // Reverse of GetResolvedPath: AttachmentFolder + "\a.txt" becomes prefix +
                // "\a.txt".
                return "WXLog - 附件"+path.Substring(pathRoot.Length);
            }
            else
                return path;
        }

        // 获取文件所在的目录
        public static string GetInitialDirectory(string filePath)
        {
            // File.Exists is false for null, missing files and directories, all of which give an
            // empty string.
            if (File.Exists(filePath))
            {
                FileInfo file = new FileInfo(filePath);
                return file.DirectoryName;
            }
            else
                return string.Empty;
        }
    }
    #endregion
}

namespace PelvoRo
{
    #region Tag扩展

    #region AncestorTag
    public static class TagExtenstion
    {
        public static bool IsMyRoot(this Tag descendant, Tag ancestor)
        {
            if (ancestor == null)
                return false;

            Tag parent = descendant.Parent;

            // The walk starts at the descendant's parent, so a Tag is not its own root; it ends at
            // ancestor (true) or at a Tag with no Parent (false).
            while (parent != ancestor && parent != null)
            {
                parent = parent.Parent;
            }
            return (parent == ancestor);
        }

    }
    #endregion
    #endregion


}
