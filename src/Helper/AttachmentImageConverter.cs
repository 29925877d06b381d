/*
 * Turns an attachment's file path and type into the picture shown for it in a multi-binding;
 * values[0] must be the path string and values[1] the attachment type. Types other than 图片 and 照片
 * get a generic icon. Missing files and failures get the unknown icon, and pictures over 1 MiB get
 * a too-large icon. Only an existing picture within the limit is read from disk and decoded.
 */
using System;
using System.Windows.Controls;
using System.Globalization;
using System.Windows.Data;
using System.IO;
using System.Windows.Media.Imaging;

namespace PelvoRo.Helper
{
    [ValueConversion(typeof(Attachment), typeof(BitmapImage))]
    public class AttachmentImageConverter : IMultiValueConverter
    {

        //Source传进来的对象
        public object Convert(object[] values, Type targetType,
            object parameter,
            System.Globalization.CultureInfo culture)
        {
            //图片文件地址
            string addr = (string)values[0];
            DataLogical.AttachmentTypeEnum type = (DataLogical.AttachmentTypeEnum)values[1];
            
            BitmapImage bm = new BitmapImage();
            bm.BeginInit();
            // Every return inside try still passes through finally, so EndInit runs on each path
            // after the BeginInit above.
            try
            {
                FileInfo fileInfo = new System.IO.FileInfo(addr);
                
                
                //只加载图片附件和照片附件
                if (type != DataLogical.AttachmentTypeEnum.图片
                    && type != DataLogical.AttachmentTypeEnum.照片)
                {
                    if (fileInfo.Exists)
                    {
                        bm.UriSource = new Uri(@"../Icons/附件/其它附件.png", UriKind.Relative);
                    }
                    else
                    {
                        bm.UriSource = new Uri(@"../Icons/附件/未知附件.png", UriKind.Relative);
                    }
                    return bm;
                }

                //如果未找到文件
                if (!fileInfo.Exists)
                {
                    bm.UriSource = new Uri(@"../Icons/附件/未知附件.png", UriKind.Relative);
                    return bm;

                }

                // 1024 * 1024 is 1,048,576 bytes; a file of exactly that size is still loaded.
                if (fileInfo.Length > 1024 * 1024)
                {
                    if (type == DataLogical.AttachmentTypeEnum.图片)
                        bm.UriSource = new Uri(@"../Icons/附件/太大图片.png", UriKind.Relative);
                    else
                        bm.UriSource = new Uri(@"../Icons/附件/太大照片.png", UriKind.Relative);

                    return bm;
                }

                // The whole file is copied into memory, and OnLoad makes EndInit decode it at
                // once, so the image keeps no hold on the file. Disposing the reader also closes
                // fs.
                FileStream fs = System.IO.File.Open(addr, FileMode.Open, FileAccess.Read);
                using (BinaryReader reader = new BinaryReader(fs))
                {
                    Byte[] bdata = reader.ReadBytes((Int32)fileInfo.Length);
                    reader.Close();
                    bm.StreamSource = new System.IO.MemoryStream(bdata);
                    bm.CacheOption = BitmapCacheOption.OnLoad;
                }
            }
            catch (Exception)
            {
                // An invalid path or a failure opening or reading the file falls back to the
                // unknown icon.
                bm.UriSource = new Uri(@"../Icons/附件/未知附件.png", UriKind.Relative);
            }
            finally
            {
                // OnLoad decodes here, so a picture that cannot be decoded also shows the
                // unknown-attachment icon.
                try
                {
                    bm.EndInit();
                }
                catch (Exception)
                {
                    bm = new BitmapImage(new Uri(@"../Icons/附件/未知附件.png", UriKind.Relative));
                }
            }
            return bm;
        }

        //不实现时也要Throw exception

        public object[] ConvertBack(object value, Type[] targetTypes,
            object parameter, System.Globalization.CultureInfo culture)
        {
            throw new NotSupportedException();
        }
    }
}
