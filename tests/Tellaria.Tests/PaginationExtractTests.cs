/*
 * Checks how Extract finds a page's numbered links and builds a regex whose "pn" group captures
 * the page number. It returns null when no numbered link exists. Each site gets its own regex, and
 * a next-page link alone is enough to build one. A third argument of false skips the regex.
 */
using System;
using System.Linq;
using System.Text.RegularExpressions;
using Tellaria.IntelligentExtractor;
using Xunit;

namespace Tellaria.Tests
{
    public class PaginationExtractTests
    {
        [Fact]
        public void Extract_FindsTheNumberedLinksAndARegexForEachSite()
        {
            // Neither link has a page number, so the result is null.
            Assert.Null(PaginationExtract.Extract(new Uri("http://example.test/news/about.html"),
                "<html><body><a href=\"/\">Home</a> <a href=\"contact.html\">Contact</a></body></html>"));

            // The current page is 2. The links name pages 3, [1] and 4, plus a next-page link to
            // list_3. Home is not numbered.
            PaginationInfo list = PaginationExtract.Extract(new Uri("http://example.test/news/list_2.html"),
                "<html><body><a href=\"/\">Home</a>\n" +
                "<a href=\"list_3.html\">3</a> <a href=\"list_1.html\">[1]</a> <a href=\"list_4.html\">4</a>\n" +
                "<a href=\"list_3.html\">下一页</a></body></html>");

            // Keys come out sorted and without duplicates: list_3 appears twice, "[1]" counts as
            // 1, and the current page 2 is left out.
            Assert.Equal(new[] { 1, 3, 4 }, list.UrlList.Select(kv => kv.Key));
            // Relative hrefs are resolved against the page address.
            Assert.Equal("http://example.test/news/list_1.html", list.UrlList[0].Value);
            foreach (var kv in list.UrlList)
            {
                // The regex must capture, from each listed address, the same number as its key.
                Assert.Equal(kv.Key.ToString(), Regex.Match(kv.Value, list.PaginationRegex).Groups["pn"].Value);
            }

            PaginationInfo next = PaginationExtract.Extract(new Uri("http://example.test/news/list_3.html"),
                "<html><body><a href=\"list_2.html\">2</a> <a href=\"list_4.html\">4</a></body></html>");

            // Another page of the same list yields the identical regex string.
            Assert.Equal(list.PaginationRegex, next.PaginationRegex);
            Assert.Equal(new[] { 2, 4 }, next.UrlList.Select(kv => kv.Key));

            // A single next-page link from post-2 to post-3 is enough to place the number.
            PaginationInfo other = PaginationExtract.Extract(new Uri("http://other.test/blog/post-2.htm"),
                "<html><body><a href=\"post-3.htm\">下一页</a></body></html>");

            Assert.Equal("7", Regex.Match("http://other.test/blog/post-7.htm", other.PaginationRegex).Groups["pn"].Value);
        }

        [Fact]
        public void Extract_BuildsThePnGroupWhereTheNextPageOnlyAddsOrChangesAQuery()
        {
            // From page=2 to page=3 only the query value changes, so pn covers it, and it also
            // captures two digits.
            PaginationInfo query = PaginationExtract.Extract(new Uri("http://example.test/news/list?page=2"),
                "<html><body><a href=\"list?page=3\">下一页</a></body></html>");
            Assert.Equal("12", Regex.Match("http://example.test/news/list?page=12", query.PaginationRegex).Groups["pn"].Value);

            // Here the next page only adds a query to story.html, and the regex still captures its
            // value.
            PaginationInfo extended = PaginationExtract.Extract(new Uri("http://example.test/news/story.html"),
                "<html><body><a href=\"story.html?page=2\">下一页</a></body></html>");
            Assert.Equal("3", Regex.Match("http://example.test/news/story.html?page=3", extended.PaginationRegex).Groups["pn"].Value);
        }

        [Fact]
        public void Extract_WithoutTheRegex_StillReturnsTheNumberedLinks()
        {
            PaginationInfo list = PaginationExtract.Extract(new Uri("http://example.test/news/list_2.html"),
                "<html><body><a href=\"list_3.html\">3</a> <a href=\"list_1.html\">1</a></body></html>", false);

            Assert.Equal(new[] { 1, 3 }, list.UrlList.Select(kv => kv.Key));
            // With the regex skipped, PaginationRegex is an empty string rather than null.
            Assert.Equal("", list.PaginationRegex);
        }
    }
}
