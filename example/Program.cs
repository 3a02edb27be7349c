/*
 * Runs one of two text extractors over a saved page, looks for its numbered page links, and shows
 * the results in a window. All extraction finishes before the form is built. The form's Shown
 * handler then writes the stored title, body and links into the log tab and the bottom list, whose
 * window handles exist by that point.
 */
using System;
using System.Drawing;
using System.IO;
using System.Windows.Forms;
using Tellaria.Controls;
using Tellaria.IntelligentExtractor;
using Tellaria.Txt;

namespace Tellaria.Example
{
    /// <summary>
    /// Shows the title, body and page links that the library finds in a saved page.
    /// Arguments: Contrast page.html other-page.html address, or LineBlock page.html address.
    /// </summary>
    static class Program
    {
        [STAThread]
        static void Main(string[] args)
        {
            // The first argument must name an Algorithm member exactly, or Enum.Parse throws. The
            // address is read from the last argument, so the three-argument and four-argument
            // forms both work.
            Algorithm algorithm = (Algorithm)Enum.Parse(typeof(Algorithm), args[0]);
            string html = File.ReadAllText(args[1]);
            Uri address = new Uri(args[args.Length - 1]);
            string title, body;
            if (algorithm == Algorithm.Contrast)
            {
                // Only the Contrast form reads a second page, from args[2], to compare against.
                Contrast contrast = new Contrast(html, File.ReadAllText(args[2]));
                title = contrast.GetTitle();
                body = contrast.GetText();
            }
            else
            {
                LineBlock line_block = new LineBlock(html);
                title = line_block.GetTitle();
                body = line_block.GetText();
            }
            PaginationInfo pages = PaginationExtract.Extract(address, html);

            MsgTabPage log = new MsgTabPage { Text = algorithm.ToString() };
            TabControl tabs = new TabControl { Dock = DockStyle.Fill };
            tabs.TabPages.Add(log);
            AutoScrollListBox page_list = new AutoScrollListBox { Dock = DockStyle.Bottom, Height = 150 };
            Form form = new Form { Text = "Tellaria example", Width = 800, Height = 600 };
            // The Fill tabs are added before the Bottom list because WinForms docks children from
            // the end of the collection backwards. The list therefore takes its 150 pixels first
            // and the tabs fill the rest.
            form.Controls.Add(tabs);
            form.Controls.Add(page_list);
            form.Shown += delegate
            {
                // The false argument writes the line without a time stamp.
                log.Msg(title, Color.Blue, false);
                log.Msg(body, Color.Black, false);
                // Extract returns null when the page has no numbered links.
                if (null == pages)
                {
                    log.Msg("No page links found.", Color.Red, false);
                    return;
                }
                page_list.Msg(pages.PaginationRegex, false);
                // Each entry pairs a page number with its absolute address, shown as two lines.
                foreach (var page in pages.UrlList)
                {
                    page_list.Msg("Page " + page.Key, false);
                    page_list.Msg(page.Value, false);
                }
            };
            Application.Run(form);
        }
    }
}
