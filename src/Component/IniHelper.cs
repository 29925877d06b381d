/*
 * Reads and writes key values in one INI file through the Windows profile-string functions. The
 * path is fixed at construction, and a missing file is created empty there only when isReadOrWrite
 * is true. ReadData and WriteData both check that the file exists and return null or false if it
 * does not. An instance built with false over a missing file therefore never reads or writes.
 */
using System.Runtime.InteropServices;
using System.Text;


namespace PelvoRo.Component
{
    internal class IniHelper
    {
        //声明INI文件的写操作函数 WritePrivateProfileString()
        [DllImport("kernel32")]
        private static extern long WritePrivateProfileString(string section, string key, string val, string filePath);
        //声明INI文件的读操作函数 GetPrivateProfileString()
        [DllImport("kernel32")]
        private static extern long GetPrivateProfileString
            (string section, string key, string def, StringBuilder retVal,
             int size, string filePath);

        private string IniFilePath { get; set; }

        //初始化INI文件对象
        public IniHelper
            (string iniFilePath, bool isReadOrWrite)
        {
            this.IniFilePath = iniFilePath;

            if (!System.IO.File.Exists(iniFilePath))
            {
                if (isReadOrWrite)
                {
                    System.IO.File.Create(iniFilePath).Close();
                }
            }
        }

        //读INI文件
        public string ReadData(string Section, string Key, string SubtitudedText = "")
        {
            if (System.IO.File.Exists(IniFilePath))
            {
                // The buffer holds 256 characters including the closing null, so longer values
                // come back cut to 255. An absent section or key yields SubtitudedText.
                StringBuilder temp = new StringBuilder(256);
                GetPrivateProfileString(Section, Key, SubtitudedText, temp, 256, IniFilePath);
                return temp.ToString();
            }
            else
            {
                return null;
            }
        }

        //写INI文件
        public bool WriteData(string Section, string Key, string Value)
        {
            if (System.IO.File.Exists(IniFilePath))
            {
                long tem = WritePrivateProfileString(Section, Key, Value, IniFilePath);
                if (tem == 0)
                {
                    return false;
                }
                else
                {
                    return true;
                }
            }
            else
            {
                return false;
            }
        }
    }
}
