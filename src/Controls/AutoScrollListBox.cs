using System;
using System.Windows.Forms;
using System.Diagnostics;

namespace Tellaria.Controls
{
    public class AutoScrollListBox : ListBox
    {
        public AutoScrollListBox()
        {

            this.MouseDoubleClick += new MouseEventHandler(AutoScrollListBox_MouseDoubleClick);
        }

        private void AutoScrollListBox_MouseDoubleClick(object sender, MouseEventArgs e)
        {
            // SelectedItem is null when a double click lands on empty space; nothing opens then.
            if (null == this.SelectedItem) return;
            string url = this.SelectedItem.ToString();
            if (url.StartsWith("http://") || url.StartsWith("https://"))
                Process.Start("IEXPLORE.EXE", url);
        }

        public void Msg(string msg, bool show_time = true)
        {
            // Queued with BeginInvoke, so worker threads may call Msg once the handle exists; the
            // item appears later, on the UI thread.
            this.BeginInvoke(new EventHandler(delegate
            {
                if (this.Items.Count > 1000) this.Items.Clear();
                // H:m:s has no zero padding, so 9:05:07 shows as 9:5:7.
                this.Items.Add(msg + (show_time ? " " + DateTime.Now.ToString("H:m:s") : "") + "\r\n");
                WinApi.SendMessage(this.Handle, (uint)WinApi.WindowMessages.WM_VSCROLL,
                       new System.IntPtr((int)WinApi.ScrollBarCommands.SB_LINEDOWN),
                       System.IntPtr.Zero);
            }));
        }
    }
}
