/*
 * Calls the spider's library classes directly. AddCreator expands an address pattern over numbered
 * ranges. HtmlPage reads a page that a TestSite serves in gb2312, both with MsHtml and without.
 * TaskParserFactory picks a parser by type.
 */
using System.Collections;
using System.Linq;
using Xunit;

namespace Spider.Tests
{
    /// <summary>
    /// The calls that the spider offers as a library.
    /// </summary>
    public class LibraryTests
    {
        [Fact]
        public void AddCreatorExpandsEveryCombinationOfItsRanges()
        {
            var creator = new AddCreator();
            // Each [n] in the pattern is a placeholder filled from the range given for n. Here [1]
            // runs 8 to 10 and [2] runs 1 to 2, so there are 3 × 2 = 6 addresses, with [1]
            // changing fastest.
            creator.GetAddExp("http://127.0.0.1/[2]/page[1].html");
            creator.AddAnFromToEle("1", "8", "10");
            creator.AddAnFromToEle("2", "1", "2");

            Assert.True(creator.CreateAddrList());
            Assert.Equal(new[]
            {
                "http://127.0.0.1/1/page8.html", "http://127.0.0.1/1/page9.html", "http://127.0.0.1/1/page10.html",
                "http://127.0.0.1/2/page8.html", "http://127.0.0.1/2/page9.html", "http://127.0.0.1/2/page10.html",
            }, creator.urlList.Cast<string>());

            // A range for 7, which has no placeholder in the pattern, makes expansion fail.
            creator.AddAnFromToEle("7", "1", "2");
            Assert.False(creator.CreateAddrList());

            // A bracket that is no range's placeholder stays as it is.
            creator = new AddCreator();
            creator.GetAddExp("http://127.0.0.1/list[a]/page[1].html");
            creator.AddAnFromToEle("1", "1", "2");
            Assert.True(creator.CreateAddrList());
            Assert.Equal(new[] { "http://127.0.0.1/list[a]/page1.html", "http://127.0.0.1/list[a]/page2.html" }, creator.urlList.Cast<string>());
        }

        [Fact]
        public void HtmlPageWithMsHtmlReadsLinksImagesTitleAndText()
        {
            using (var site = new TestSite())
            {
                site.Add("docs/index.html", "<html><head><title>The Docs, 新版</title><script>var hidden = 1;</script></head><body>"
                    + "<h1>Café</h1> <p>Read <a href=\"Guide.html\">the guide</a> or <a href=\"http://example.org/x\">more</a>.</p>"
                    + "<img src=\"/img/logo.gif\" usemap=\"#m\"><map name=\"m\"><area href=\"map.html\"></map></body></html>",
                    System.Text.Encoding.GetEncoding("gb2312"), "gb2312");
                var page = new HtmlPage(site.Root + "docs/index.html") { useMsHtml = true };

                page.LoadDocument();

                // Relative links keep the page's port; an image map's area is a link too.
                Assert.Equal(new[] { site.Root + "guide.html", "http://example.org/x", site.Root + "map.html" }, page.linkList.Cast<string>());
                // Both the relative Guide.html under docs/ and this root-relative image are
                // expected at the site root, with the link in lower case.
                Assert.Equal(new[] { site.Root + "img/logo.gif" }, page.imgList.Cast<string>());
                // The page is read in the charset that it is served with, with MsHtml or without.
                Assert.Equal("The Docs, 新版", page.title);
                // The text is expected to leave out the script and the title and to keep "more"
                // and "." as separate words. The body's text pieces are joined with spaces before
                // runs of space are collapsed.
                Assert.Equal("Café Read the guide or more .", page.text);
                var plain = new HtmlPage(site.Root + "docs/index.html");
                plain.LoadDocument();
                Assert.Equal("The Docs, 新版", plain.title);
                // Only checks that some modification date is set.
                Assert.NotEmpty(page.updateDate);
            }
        }

        [Fact]
        public void TaskParserFactoryGivesTheParserOfEachType()
        {
            Assert.IsType<IniTaskParser>(TaskParserFactory.CreateTaskParser(TaskParserType.ini));
            Assert.IsType<XmlTaskParser>(TaskParserFactory.CreateTaskParser(TaskParserType.xml));
            Assert.IsType<DbTaskParser>(TaskParserFactory.CreateTaskParser(TaskParserType.db));
            // The test expects null for 7, a value the factory has no parser for.
            Assert.Null(TaskParserFactory.CreateTaskParser((TaskParserType)7));
        }
    }
}
