/*
 * Runs the built Spider.exe and Novel.exe as separate mono processes, each in its own new
 * temporary folder, and checks the files they leave, the requests they make to a TestSite and what
 * they print. Start is the one way in: it resolves the program, quotes its path, sets the working
 * folder, redirects standard input and output and sets the child's environment. The Spider tests
 * wait through FormHost.Eventually for a sign on disk or on the site, then kill the process in a
 * finally block, because the window does not close by itself. The Novel test closes standard
 * input, reads all output and waits for the program to exit on its own.
 */
using System;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Text;
using Xunit;

namespace Spider.Tests
{
    /// <summary>
    /// The built programs, started with mono as their users start them.
    /// </summary>
    public class ProgramTests
    {
        /// <summary>
        /// Resolves a program beside the test assembly, so both programs must be in the test output
        /// folder.
        /// </summary>
        static string Built(string name) => Path.Combine(AppDomain.CurrentDomain.BaseDirectory, name);

        static Process Start(string folder, string program, string arguments = "")
        {
            // Only the program path is quoted, so a base folder with spaces stays one argument;
            // the arguments are appended as they are.
            var start = new ProcessStartInfo("mono", $"\"{Built(program)}\" {arguments}")
            {
                WorkingDirectory = folder,
                UseShellExecute = false,
                RedirectStandardInput = true,
                RedirectStandardOutput = true,
            };
            start.EnvironmentVariables["MONO_IOMAP"] = "all";
            // A fixed locale keeps the child's output from depending on the machine that runs the
            // tests.
            start.EnvironmentVariables["LANG"] = "C";
            // The caller owns the returned process and must kill it or wait for it.
            return Process.Start(start);
        }

        static string NewFolder()
        {
            // The "N" form of a GUID is 32 hex digits with no dashes, so each test gets a folder
            // that no other run shares; the folders are left in place.
            var folder = Path.Combine(Path.GetTempPath(), "spider_" + Guid.NewGuid().ToString("N"));
            Directory.CreateDirectory(folder);
            return folder;
        }

        [Fact]
        public void SpiderWithoutArgumentsOpensTheWindow()
        {
            var folder = NewFolder();
            var spider = Start(folder, "Spider.exe");
            try
            {
                // The test takes the appearance of the tasks folder as its sign that the window
                // has started.
                FormHost.Eventually(() => Directory.Exists(Path.Combine(folder, "tasks")), "the window");
                // WaitForExit returning false after 2000 ms means the process is still running.
                Assert.False(spider.WaitForExit(2000), "the window closed by itself");
            }
            finally
            {
                spider.Kill();
            }
        }

        [Fact]
        public void SpiderWithAProfileCrawlsIt()
        {
            using (var site = new TestSite())
            {
                site.Add("index.html", "<html><body>scheduled</body></html>").Add("a.html", "a").Add("b.html", "b");
                var folder = NewFolder();
                Directory.CreateDirectory(Path.Combine(folder, "tasks"));
                // One setting per line as key, dash and value, with the start URLs between the
                // startPos-Begin and startPos-End lines; savePos is absolute so the pages land in
                // the temporary folder.
                File.WriteAllLines(Path.Combine(folder, "tasks", "nightly.ini"), new[]
                {
                    "taskName-nightly", "searchType-customize", "savePos-" + Path.Combine(folder, "pages"), "threadNum-3",
                    "startPos-Begin", site.Root + "index.html", site.Root + "a.html", site.Root + "b.html", "startPos-End",
                });

                // The profile is named without its .ini extension; the tasks folder is found
                // through the working folder set by Start.
                var spider = Start(folder, "Spider.exe", "nightly");
                try
                {
                    // Pages are saved under savePos, in a folder named by TestSite.Folder, at
                    // their path on the site.
                    var page = Path.Combine(folder, "pages", site.Folder, "index.html");
                    FormHost.Eventually(() => File.Exists(page) && File.ReadAllText(page).Contains("scheduled"), "the profile's page");
                    // Its three workers log through the window's thread, which stays up.
                    FormHost.Eventually(() => site.Requests() == 3, "the other pages");
                    Assert.False(spider.WaitForExit(1000), "the window closed");
                }
                finally
                {
                    spider.Kill();
                }
            }
        }

        [Fact]
        public void NovelWritesEachSectionAndTheWholeBook()
        {
            // The pages are encoded in gb2312 and the config names the same encoding; the expected
            // files are read back with it as well.
            var gb2312 = Encoding.GetEncoding("gb2312");
            using (var site = new TestSite())
            {
                // The index links the sections out of order, through a relative, an absolute and a
                // single-quoted href, plus one link that is not a section. The first two sections
                // keep their text in a TD CLASS=ART cell with tags, spaces and a CRLF inside it
                // and more text after it; the third has no such cell.
                site.Add("book/index.html", "<html><body><a href=\"s2.html\">第2节 合</a> <a href=\"" + site.Root + "book/s1.html\">第1节</a> <a href='s3.html'>第3节</a> <a href=\"about.html\">关于</a></body></html>", gb2312)
                    .Add("book/s1.html", "<html><body><TD CLASS=ART><p>天下 大势，</p>\r\n<br>分久必合。</TD>请按 Ctrl+D 将本页加入书签</body></html>", gb2312)
                    .Add("book/s2.html", "<html><body><TD CLASS=ART>合久必分。</TD>请按 Ctrl+D 将本页加入书签</body></html>", gb2312)
                    .Add("book/s3.html", "<html><body>没有标记</body></html>", gb2312);
                var folder = NewFolder();
                Directory.CreateDirectory(Path.Combine(folder, "output"));
                // Novel.exe is copied so that the .config file written next to it is the one it
                // reads.
                File.Copy(Built("Novel.exe"), Path.Combine(folder, "Novel.exe"));
                File.WriteAllText(Path.Combine(folder, "Novel.exe.config"),
                    "<configuration><appSettings>" +
                    "<add key=\"systemName\" value=\"book\" />" +
                    $"<add key=\"webUrl\" value=\"{site.Root}book\" />" +
                    $"<add key=\"url\" value=\"{site.Root}book/index.html\" />" +
                    "<add key=\"threadCount\" value=\"2\" />" +
                    "<add key=\"encoding\" value=\"gb2312\" />" +
                    "</appSettings></configuration>");

                string console;
                // Path.Combine returns its second argument when that argument is rooted, so Start
                // runs the copy rather than the built program.
                using (var novel = Start(folder, Path.Combine(folder, "Novel.exe")))
                {
                    // Closing standard input first makes any read from the console at the end
                    // return at once instead of waiting for a key.
                    novel.StandardInput.Close();
                    // All output is read before WaitForExit, so a full pipe cannot stop the child
                    // from finishing.
                    console = novel.StandardOutput.ReadToEnd();
                    Assert.True(novel.WaitForExit(30000));
                }

                string Read(string name) => File.ReadAllText(Path.Combine(folder, "output", name), gb2312);
                // Tags, the CRLF and spaces are gone from the cell text, and only the cell is
                // kept; the section number is padded to three digits, so 1 becomes 001.
                Assert.Equal("天下大势，分久必合。", Read("book_第001节.txt"));
                Assert.Equal("合久必分。", Read("book_第002节.txt"));
                // The page without a marked cell gets no section file.
                Assert.False(File.Exists(Path.Combine(folder, "output", "book_第003节.txt")));
                // The whole book joins the sections in number order, not link order, each as its
                // padded number, a space and its text; section 3 keeps its heading with empty
                // text.
                Assert.Equal("第001节 天下大势，分久必合。第002节 合久必分。第003节 ", Read("book.txt"));
                Assert.Contains("failed", console);
            }
        }
    }
}
