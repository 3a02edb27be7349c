/*
 * A RichTextBox log that appends timestamped lines on its UI thread in a chosen color (black by
 * default), empties itself past 1000 lines, scrolls to the bottom after each append, and passes
 * clicked links to iexplore.
 */
using System;
using System.Windows.Forms;
using System.Diagnostics;
using System.Drawing;

namespace Tellaria.Controls
{
    public class AutoScrollRichTextBox : RichTextBox
    {
        public AutoScrollRichTextBox()
        {
            LinkClicked += new LinkClickedEventHandler(AutoScrollRichTextBox_LinkClicked);
        }
        void AutoScrollRichTextBox_LinkClicked(object sender, LinkClickedEventArgs e)
        {
            Process.Start("iexplore", e.LinkText);
        }

        public void Msg(string msg, bool show_time = true)
        {
            Msg(msg, Color.Black, show_time);
        }

        public void Msg(string msg, Color color, bool show_time = true)
        {
            this.BeginInvoke(new EventHandler(delegate
            {
                if (1000 < this.Lines.Length)
                {
                    this.Clear();
                }
                // Collapsing the selection at the end before setting SelectionColor makes only the
                // appended text take the color, leaving earlier text as it was.
                this.SelectionStart = this.TextLength;
                this.SelectionLength = 0;
                this.SelectionColor = color;
                this.AppendText(msg + (show_time ? " " + DateTime.Now.ToString("H:m:s") : "") + "\r\n");
                WinApi.SendMessage(this.Handle, (uint)WinApi.WindowMessages.WM_VSCROLL,
                       new System.IntPtr((int)WinApi.ScrollBarCommands.SB_BOTTOM),
                       System.IntPtr.Zero);
            }));
        }
    }
}
