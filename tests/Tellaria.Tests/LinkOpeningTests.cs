/*
 * Checks that double-clicking a list item and clicking a rich-text link start the external browser
 * only for http and https addresses. A shell script put first on PATH records every address it is
 * started with. The test then waits for two records, because the processes start asynchronously.
 */
using System;
using System.IO;
using System.Threading;
using System.Windows.Forms;
using Tellaria.Controls;
using Xunit;

namespace Tellaria.Tests
{
    public class LinkOpeningTests
    {
        private class ClickableListBox : AutoScrollListBox
        {
            /// <summary>
            /// Raises a left double-click directly, which acts on whatever item is selected at that
            /// moment.
            /// </summary>
            public void DoubleClickItem() { OnMouseDoubleClick(new MouseEventArgs(MouseButtons.Left, 2, 1, 1, 0)); }
        }

        private class ClickableRichTextBox : AutoScrollRichTextBox
        {
            public void ClickLink(string link) { OnLinkClicked(new LinkClickedEventArgs(link)); }
        }

        [Fact]
        public void HttpItemsAndLinks_OpenInInternetExplorer()
        {
            // A browser of the test's own on PATH notes each address it is started with.
            string dir = Path.Combine(Path.GetTempPath(), Path.GetRandomFileName());
            Directory.CreateDirectory(dir);
            string opened = Path.Combine(dir, "opened.txt");
            // Both spellings are written because a case-sensitive file system would not match one
            // to the other.
            foreach (string name in new[] { "IEXPLORE.EXE", "iexplore" })
            {
                // Each start appends its arguments as one line to the record file.
                File.WriteAllText(Path.Combine(dir, name), "#!/bin/sh\necho \"$*\" >> '" + opened + "'\n");
                System.Diagnostics.Process.Start("chmod", "+x " + Path.Combine(dir, name)).WaitForExit();
            }
            // Putting the directory first makes this script win over any real browser of the same
            // name.
            Environment.SetEnvironmentVariable("PATH", dir + Path.PathSeparator + Environment.GetEnvironmentVariable("PATH"));

            var list = new ClickableListBox();
            list.Items.AddRange(new object[] { "ftp://example.test/file", "https://example.test/page" });
            // With nothing selected the double-click must open nothing.
            list.DoubleClickItem();
            list.SelectedIndex = 0;
            // The ftp item is selected but must not be opened, since only the https item and the
            // http link appear in the expected record.
            list.DoubleClickItem();
            list.SelectedIndex = 1;
            list.DoubleClickItem();
            new ClickableRichTextBox().ClickLink("http://example.test/link");

            // Waits at most 100 passes of 50 ms, five seconds, for two recorded lines.
            for (int i = 0; i < 100 && (!File.Exists(opened) || File.ReadAllLines(opened).Length < 2); i++) Thread.Sleep(50);
            string[] lines = File.ReadAllLines(opened);
            // Sorting removes any dependence on which process wrote first.
            Array.Sort(lines);
            Assert.Equal(new[] { "http://example.test/link", "https://example.test/page" }, lines);
        }
    }
}
