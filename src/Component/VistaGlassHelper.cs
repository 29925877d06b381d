using System;
using System.Runtime.InteropServices;
using System.Windows;
using System.Windows.Interop;
using System.Windows.Media;

namespace PelvoRo.Component
{
    /// <summary>
    /// Extends the DWM glass frame of Windows Vista and later into a window's client area.
    /// </summary>
    public static class VistaGlassHelper
    {
        [StructLayout(LayoutKind.Sequential)]
        private struct MARGINS
        {
            public int cxLeftWidth;
            public int cxRightWidth;
            public int cyTopHeight;
            public int cyBottomHeight;
        }

        [DllImport("dwmapi.dll")]
        private static extern int DwmExtendFrameIntoClientArea(IntPtr hWnd, ref MARGINS pMarInset);

        [DllImport("dwmapi.dll")]
        private static extern int DwmIsCompositionEnabled(out bool enabled);

        /// <summary>
        /// Margins of -1 spread the glass over the whole window. Returns false when composition is
        /// off or the call fails, dwmapi.dll missing included, so the caller can paint a
        /// background of its own.
        /// </summary>
        public static bool ExtendGlass(Window window, int left, int right, int top, int bottom)
        {
            try
            {
                bool enabled;
                if (DwmIsCompositionEnabled(out enabled) != 0 || !enabled)
                {
                    return false;
                }

                IntPtr hwnd = new WindowInteropHelper(window).Handle;
                // The window and its HwndSource must be transparent, or they paint over the glass.
                window.Background = Brushes.Transparent;
                HwndSource.FromHwnd(hwnd).CompositionTarget.BackgroundColor = Colors.Transparent;

                MARGINS margins = new MARGINS { cxLeftWidth = left, cxRightWidth = right, cyTopHeight = top, cyBottomHeight = bottom };
                return DwmExtendFrameIntoClientArea(hwnd, ref margins) == 0;
            }
            catch (DllNotFoundException)
            {
                return false;
            }
            catch (EntryPointNotFoundException)
            {
                return false;
            }
        }
    }
}
