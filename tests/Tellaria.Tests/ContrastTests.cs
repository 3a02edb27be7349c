/*
 * Checks the extractor that compares two pages from one site. It keeps only what differs between
 * them and trims the shared suffix from the title. Both pages come from one template, so every
 * line except the title, the h1 and the body is common to them.
 */
using System;
using System.Collections.Generic;
using Tellaria.Txt;
using Xunit;

namespace Tellaria.Tests
{
    public class ContrastTests
    {
        /// <summary>
        /// Builds a page whose logo, menu, related and footer lines and " - Example News" title
        /// suffix are the same for every title and body.
        /// </summary>
        private static string Article(string title, params string[] body)
        {
            return "<html><head><title>" + title + " - Example News</title></head>\n" +
                "<body>\n" +
                "<div class=\"logo\">Example News</div>\n" +
                "<div class=\"menu\"><a href=\"/\">Home</a> <a href=\"/news/\">News</a></div>\n" +
                "<h1>" + title + "</h1>\n" +
                string.Join("\n", body) + "\n" +
                "<div class=\"related\">More from Example News</div>\n" +
                "<div class=\"footer\">Copyright 2026 Example News</div>\n" +
                "</body>\n" +
                "</html>\n";
        }

        private static readonly string Rain = Article("Rain in Springfield",
            "<p>Heavy rain fell on Springfield for the whole of Tuesday.</p>",
            "<p>The town council opened the old school hall as a shelter.</p>");

        /// <summary>
        /// Snow has one body line against Rain's two, so each direction of the comparison can be
        /// checked.
        /// </summary>
        private static readonly string Snow = Article("Snow in Shelbyville",
            "<p>Snow closed the roads around Shelbyville overnight.</p>");

        [Fact]
        public void GetTitle_CutsTheSiteSuffixTheTwoTitlesShare()
        {
            // The shared " - Example News" suffix is removed from the first page's title.
            Assert.Equal("Rain in Springfield", new Contrast(Rain, Snow).GetTitle());
        }

        [Fact]
        public void GetText_DropsTheLinesBothPagesShare()
        {
            // Each kept line ends with Environment.NewLine, including the last. The h1 line
            // differs between the pages but is still left out.
            string text = new Contrast(Rain, Snow).GetText();

            Assert.Equal(
                "<p>Heavy rain fell on Springfield for the whole of Tuesday.</p>" + Environment.NewLine +
                "<p>The town council opened the old school hall as a shelter.</p>" + Environment.NewLine, text);

            // The one-line body has more plain text than the title line before it, though less markup.
            Assert.Equal("<p>Snow closed the roads around Shelbyville overnight.</p>" + Environment.NewLine,
                new Contrast(Snow, Rain).GetText());
        }

        [Fact]
        public void CompareDinosByChineseLength_SortsByShareOfChineseThenByText()
        {
            // By share of Chinese characters, "a" and "b" have 0, "abc中" has 1 of 4, and "中文中文"
            // has 4 of 4. The tie between "a" and "b" falls back to ordinal text order.
            var lines = new List<string> { "中文中文", "b", "abc中", "a" };

            // The two empty pages only serve to reach the instance comparer.
            lines.Sort(new Contrast("", "").CompareDinosByChineseLength);

            Assert.Equal(new[] { "a", "b", "abc中", "中文中文" }, lines);
        }
    }
}
