using System;
using System.Runtime.InteropServices;

namespace Tellaria.Controls
{
    /// <summary>
    /// The user32 call the log controls use to scroll after each append.
    /// </summary>
    internal static class WinApi
    {
        [DllImport("user32.dll")]
        public static extern IntPtr SendMessage(IntPtr hWnd, uint msg, IntPtr wParam, IntPtr lParam);

        public enum WindowMessages : uint
        {
            WM_VSCROLL = 0x0115
        }

        public enum ScrollBarCommands
        {
            SB_LINEDOWN = 1,
            SB_BOTTOM = 7
        }
    }
}
