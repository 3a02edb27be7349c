/*
 * Checks the three log controls: the list box, the rich text box and the tab page wrapping one.
 * Each test shows the control on a form and pumps the queue after every Msg, because Msg posts its
 * work through BeginInvoke. The tests cover time stamps, colours and the clear-past-1000-lines
 * rule.
 */
using System;
using System.Drawing;
using System.Linq;
using System.Windows.Forms;
using Tellaria.Controls;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace Tellaria.Tests
{
    public class LogControlTests
    {
        /// <summary>
        /// Matches the space and H:M:S time, each part one or two digits, that Msg appends unless
        /// told not to.
        /// </summary>
        private const string Time = @" \d{1,2}:\d{1,2}:\d{1,2}";

        // Msg marshals through BeginInvoke, so the control needs a handle and a pumped queue.
        private static T Shown<T>(T control) where T : Control
        {
            var form = new Form();
            form.Controls.Add(control);
            form.Show();
            Application.DoEvents();
            return control;
        }

        private static string ManyLines()
        {
            // 1001 lines, "old 0" to "old 1000", which is one past the limit.
            return string.Join("\n", Enumerable.Range(0, 1001).Select(i => "old " + i));
        }

        private static Color ColorOf(RichTextBox box, string part)
        {
            // Selects the first occurrence of part and reads the colour the box drew it in.
            box.Select(box.Text.IndexOf(part), part.Length);
            return box.SelectionColor;
        }

        [Fact]
        public void AutoScrollListBox_AddsTheLineWithOrWithoutTime_AndClearsPast1000()
        {
            var list = Shown(new AutoScrollListBox());

            list.Msg("plain", false);
            // Without the bool argument, Msg adds the time stamp.
            list.Msg("timed");
            Application.DoEvents();

            // Each entry ends with "\r\n".
            Assert.Equal("plain\r\n", list.Items[0]);
            Assert.Matches("^timed" + Time + "\r\n$", (string)list.Items[1]);

            while (list.Items.Count <= 1000) list.Items.Add("old");
            list.Msg("fresh", false);
            Application.DoEvents();

            Assert.Equal(new object[] { "fresh\r\n" }, list.Items.Cast<object>());
        }

        [Fact]
        public void AutoScrollRichTextBox_AppendsInColour_AndClearsPast1000()
        {
            var box = Shown(new AutoScrollRichTextBox());

            box.Msg("plain", false);
            box.Msg("alert", Color.Red);
            Application.DoEvents();

            Assert.Matches("^plain\r\nalert" + Time + "\r\n$", box.Text);
            // Text written without a colour is drawn in black.
            Assert.Equal(Color.Black.ToArgb(), ColorOf(box, "plain").ToArgb());
            Assert.Equal(Color.Red.ToArgb(), ColorOf(box, "alert").ToArgb());

            box.Text = ManyLines();
            box.Msg("fresh", false);
            Application.DoEvents();

            Assert.Equal("fresh\r\n", box.Text);
        }

        [Fact]
        public void MsgTabPage_AppendsInColour_ClearsPast1000UnlessAskedNot_AndClears()
        {
            var page = Shown(new MsgTabPage());
            var box = (RichTextBox)page.Controls[0];

            page.Msg("plain", false);
            page.Msg("alert", Color.Blue, true);
            Application.DoEvents();

            Assert.Matches("^plain\r\nalert" + Time + "\r\n$", box.Text);
            Assert.Equal(Color.Blue.ToArgb(), ColorOf(box, "alert").ToArgb());

            box.Text = ManyLines();
            // The fourth argument false keeps the old 1001 lines, so the text still starts with
            // "old 0".
            page.Msg("kept", Color.Black, false, false);
            Application.DoEvents();
            Assert.StartsWith("old 0\n", box.Text);
            Assert.EndsWith("kept\r\n", box.Text);

            // Without that argument the same over-limit text is cleared first.
            page.Msg("fresh", false);
            Application.DoEvents();
            Assert.Equal("fresh\r\n", box.Text);

            // Clear takes effect without pumping, unlike Msg.
            page.Clear();
            Assert.Equal("", box.Text);
        }
    }
}
