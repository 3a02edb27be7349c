/*
 * Checks the line-block extractor on a single news page. The page has a short header and menu,
 * three long paragraph lines, and a run of seven blank lines before the footer. The tests also
 * cover how it picks the title against the body text.
 */
using Tellaria.IntelligentExtractor;
using Xunit;

namespace Tellaria.Tests
{
    public class LineBlockTests
    {
        /// <summary>
        /// Only the three paragraph lines are long plain text, and the blank-line run separates
        /// them from the footer.
        /// </summary>
        private const string Page =
            "<html><head><title>Example News | Rain in Springfield</title></head>\n" +
            "<body>\n" +
            "<div class=\"logo\">Example News</div>\n" +
            "<div class=\"menu\"><a href=\"/\">Home</a> <a href=\"/news/\">News</a> <a href=\"/sport/\">Sport</a></div>\n" +
            "<h1>Rain in Springfield</h1>\n" +
            "\n" +
            "<div class=\"body\">\n" +
            "<p>Heavy rain fell on Springfield for the whole of Tuesday, and the river rose by two metres.</p>\n" +
            "<p>The town council opened the old school hall as a shelter for the families along the bank.</p>\n" +
            "<p>Forecasters expect the rain to ease by Thursday, when the clean-up of the streets begins.</p>\n" +
            "</div>\n" +
            "\n\n\n\n\n\n\n" +
            "<div class=\"footer\">Copyright 2026 Example News</div>\n" +
            "</body>\n" +
            "</html>\n";

        [Fact]
        public void GetText_ReturnsTheDenseBodyLinesWithTheirMarkup()
        {
            // The kept lines carry their tags, while the menu and footer lines are dropped.
            string text = new LineBlock(Page).GetText();

            Assert.Contains("<p>Heavy rain fell on Springfield", text);
            Assert.Contains("<p>Forecasters expect the rain to ease by Thursday, when the clean-up of the streets begins.</p>", text);
            Assert.DoesNotContain("Home", text);
            Assert.DoesNotContain("Copyright", text);

            // A tag whose attributes span two lines leaves the line numbering as it was.
            Assert.Equal(text, new LineBlock(Page.Replace("<div class=\"logo\">", "<div class=\"logo\"\n     id=\"top\">")).GetText());
        }

        [Fact]
        public void GetTitle_PicksTheLongestBodyFragmentThatStartsOrEndsTheTitle_ElseCutsAtTheSeparators()
        {
            // "Example News" starts the title and "Rain in Springfield" ends it; the longer one wins.
            Assert.Equal("Rain in Springfield", new LineBlock(Page).GetTitle());

            // No body text starts or ends this title, so it is cut at the first separator, keeping
            // the space before the "-".
            string unmatched = "<html><head><title>Weather report - Example_News | Home</title></head><body><p>Today</p></body></html>";
            Assert.Equal("Weather report ", new LineBlock(unmatched).GetTitle());

            // A page without a title element yields an empty string, not null.
            Assert.Equal("", new LineBlock("<html><body><p>No title here</p></body></html>").GetTitle());
        }
    }
}
