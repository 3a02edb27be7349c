/*
 * A TabPage filled with a docked RichTextBox that gives the same colored, timestamped logging as
 * AutoScrollRichTextBox, with two switches: auto_scroll, fixed at construction, decides whether
 * each append scrolls to the bottom, and the clear argument decides whether text past 1000 lines
 * is wiped. Clicked links go straight to Process.Start, which opens them with the system's default
 * handler.
 */
using System;
using System.Windows.Forms;
using System.Diagnostics;
using System.Drawing;

namespace Tellaria.Controls
{
    public class MsgTabPage : TabPage
    {
        private RichTextBox msg_rtb;
        private bool auto_scroll;
        public MsgTabPage(bool auto_scroll = true)
        {
            this.auto_scroll = auto_scroll;
            this.msg_rtb = new RichTextBox();
            this.msg_rtb.Dock = DockStyle.Fill;
            this.Controls.Add(this.msg_rtb);
            this.msg_rtb.LinkClicked += delegate(object o, LinkClickedEventArgs e) { 
                Process.Start(e.LinkText);
            };
        }

        public void Msg(string msg, bool show_time = true)
        {
            Msg(msg, Color.Black, show_time, true);
        }
        /// <summary>
        /// Unlike Msg this runs on the caller's thread, so call it from the UI thread.
        /// </summary>
        public void Clear()
        {
            msg_rtb.Clear();
        }

        public void Msg(string msg, Color color,bool show_time = true,bool clear = true)
        {
            this.BeginInvoke(new EventHandler(delegate
            {
                if (1000 < this.msg_rtb.Lines.Length)
                {
                    // With clear false the box keeps growing past 1000 lines.
                    if(clear)
                        this.msg_rtb.Clear();
                }
                this.msg_rtb.SelectionStart = this.msg_rtb.TextLength;
                this.msg_rtb.SelectionLength = 0;
                this.msg_rtb.SelectionColor = color;
                this.msg_rtb.AppendText(msg + (show_time ? " " + DateTime.Now.ToString("H:m:s") : "") + "\r\n");
                if (this.auto_scroll)
                {
                    WinApi.SendMessage(this.msg_rtb.Handle, (uint)WinApi.WindowMessages.WM_VSCROLL,
                           new System.IntPtr((int)WinApi.ScrollBarCommands.SB_BOTTOM),
                           System.IntPtr.Zero);
                }
            }));
        }
    }
}
