/*
 * Drives the main SpiderForm through FormHost against TestSite pages and checks the files it
 * saves, the lines it logs and the requests it makes. The first test saves a profile with btnSave,
 * clears the fields, loads it back through lbProfiles and reads TaskManager errors from txtLog.
 * The crawl tests fill in the start URLs, search type and save folder, click btnStart, and poll
 * with FormHost.Eventually for files or log lines written while the workers run. Polls on the log
 * go through host.Do; files are checked directly from the test thread.
 */
using System;
using System.IO;
using System.Linq;
using System.Threading;
using Xunit;

namespace Spider.Tests
{
    public class SpiderFormTests
    {
        /// <summary>
        /// A one-pixel GIF image, served as raw bytes and compared byte for byte after it is saved.
        /// </summary>
        static readonly byte[] Gif = Convert.FromBase64String("R0lGODlhAQABAIAAAP///wAAACH5BAEAAAAALAAAAAABAAEAAAICRAEAOw==");

        [Fact]
        public void SavedTaskLoadsBackAndTaskManagerErrorsReachTheWindow()
        {
            using (var host = new FormHost())
            {
                var form = host.Form;
                host.Do(() =>
                {
                    form.txtTaskName.Text = "news";
                    // These URLs are only saved and loaded back, never fetched.
                    form.txtStartUrls.Text = "http://127.0.0.1:1/a.html\r\nhttp://127.0.0.1:1/b.html";
                    form.nudThreadNum.Value = 3;
                    form.cbSearchType.SelectedItem = "global";
                    form.txtSavePos.Text = "pages";
                    form.txtDbInfo.Text = "Data Source=127.0.0.1;Initial Catalog=spider";
                    form.btnSave.PerformClick();
                });
                // Saving writes the profile to tasks/<name>.ini under the working folder.
                Assert.True(File.Exists(Path.Combine(host.Folder, "tasks", "news.ini")));

                host.Do(() =>
                {
                    // Every field is cleared or changed, so loading must restore each one.
                    form.txtTaskName.Text = form.txtStartUrls.Text = form.txtSavePos.Text = form.txtDbInfo.Text = "";
                    form.nudThreadNum.Value = 1;
                    form.cbSearchType.SelectedItem = "customize";
                    // Selecting a profile in lbProfiles loads it into the fields.
                    form.lbProfiles.SelectedItem = "news";
                });
                Assert.Equal("news", form.txtTaskName.Text);
                // The start URLs come back as two lines, without the CRLF.
                Assert.Equal(new[] { "http://127.0.0.1:1/a.html", "http://127.0.0.1:1/b.html" }, form.txtStartUrls.Lines);
                Assert.Equal(3, form.nudThreadNum.Value);
                Assert.Equal("global", form.cbSearchType.SelectedItem);
                Assert.Equal("pages", form.txtSavePos.Text);
                Assert.Equal("Data Source=127.0.0.1;Initial Catalog=spider", form.txtDbInfo.Text);

                // A task without a name is refused, and a task whose file is gone cannot be opened.
                host.Do(() =>
                {
                    form.txtTaskName.Text = "";
                    form.btnSave.PerformClick();
                    // Clearing the selection makes picking news again a change, so the load runs
                    // again.
                    form.lbProfiles.SelectedIndex = -1;
                    File.Delete(Path.Combine(host.Folder, "tasks", "news.ini"));
                    form.lbProfiles.SelectedItem = "news";
                });
                // Errors reach the log as the class's full name, a colon and the message.
                Assert.Contains("Spider.TaskManager:任务名为空", form.txtLog.Text);
                Assert.Contains("Spider.TaskManager:不存在文件", form.txtLog.Text);
            }
        }

        [Fact]
        public void CustomizeCrawlSavesTheStartPagesWithLinksRewrittenAndImages()
        {
            using (var site = new TestSite())
            using (var host = new FormHost())
            {
                // The index has a base tag, an absolute link and an absolute image; news.html is a
                // second start page, and about.html is only linked.
                site.Add("index.html", $"<html><head><base href=\"{site.Root}\"><title>Home</title></head><body><a href=\"{site.Root}about.html\">About</a><img src=\"{site.Root}img/logo.gif\"></body></html>")
                    .Add("news.html", "<html><body>news</body></html>")
                    .Add("about.html", "<html><body>about</body></html>")
                    .Add("img/logo.gif", Gif);
                // A customize crawl saves into the save folder, then the site's folder.
                var saved = Path.Combine(host.Folder, "customize", site.Folder);
                host.Do(() =>
                {
                    host.Form.txtStartUrls.Text = site.Root + "index.html\r\n" + site.Root + "news.html";
                    host.Form.txtSavePos.Text = Path.Combine(host.Folder, "customize");
                    host.Form.btnStart.PerformClick();
                });

                // A log line for news.html in the waiting state shows that both start pages were
                // handed out.
                FormHost.Eventually(() => host.Do(() => host.Form.txtLog.Text).Contains(site.Root + "news.html  waiting"), "both start pages");
                FormHost.Eventually(() => File.Exists(Path.Combine(saved, "img", "logo.gif")), "the image");
                var index = File.ReadAllText(Path.Combine(saved, "index.html"));
                // Every absolute URL in the saved page is rewritten as a path relative to it.
                Assert.DoesNotContain("http://", index);
                Assert.Contains("src=\"img/logo.gif\"", index);
                Assert.Contains("href=\"about.html\"", index);
                // The base tag goes, and the page after it stays.
                Assert.DoesNotContain("<base", index);
                Assert.Contains("<title>Home</title>", index);
                Assert.Equal(Gif, File.ReadAllBytes(Path.Combine(saved, "img", "logo.gif")));
                Assert.True(File.Exists(Path.Combine(saved, "news.html")));
                // Log lines read as worker name, two spaces, URL, two spaces and state.
                Assert.Contains("thread0  " + site.Root + "index.html  downloading", host.Form.txtLog.Text);
                // A customize crawl saves only its start pages, not the pages they link to.
                Assert.False(File.Exists(Path.Combine(saved, "about.html")));
            }
        }

        [Fact]
        public void GlobalCrawlFollowsRelativeLinksOnceEachIntoTheSameRelativeFolderOnEveryStart()
        {
            using (var site = new TestSite())
            using (var host = new FormHost())
            {
                // A relative link is joined to the page's folder, one from the root to its host.
                site.Add("index.html", "<html><body><a href=\"docs/about.html\">About</a></body></html>")
                    .Add("docs/about.html", "<html><body>about <a href=\"/index.html\">Home</a> <a href=\"team.html\">Team</a></body></html>")
                    .Add("docs/team.html", "<html><body>team <a href=\"../index.html\">Home</a></body></html>");
                // team.html is reached only through about.html, so its file shows links were
                // followed two levels deep.
                var team = Path.Combine(host.Folder, "global", site.Folder, "docs", "team.html");
                host.Do(() =>
                {
                    host.Form.txtStartUrls.Text = site.Root + "index.html";
                    host.Form.cbSearchType.SelectedItem = "global";
                    // A relative save position; the test expects the pages under host.Folder.
                    host.Form.txtSavePos.Text = "global";
                    host.Form.btnStart.PerformClick();
                });

                // The file must also be non-empty, since it may exist before its contents are
                // written.
                FormHost.Eventually(() => File.Exists(team) && new FileInfo(team).Length > 0, "the linked pages");
                // The pause gives any repeated request for the home page time to arrive before it
                // is counted.
                Thread.Sleep(500);
                Assert.Contains("about", File.ReadAllText(Path.Combine(host.Folder, "global", site.Folder, "docs", "about.html")));
                // The home page, handed out once, is not queued again when about or team links back to it.
                Assert.Equal(1, site.Requests("index.html"));

                // A second Start saves into the same folder, not into one below it.
                File.Delete(team);
                // Clicking Start again must recreate team.html at the same path.
                host.Do(() => host.Form.btnStart.PerformClick());
                FormHost.Eventually(() => File.Exists(team) && new FileInfo(team).Length > 0, "the pages of the second Start");
            }
        }

        [Fact]
        public void StopFetchesNoFurtherPage()
        {
            // Each answer waits 200 ms and TestSite serves one request at a time, so ten pages
            // take about two seconds and Stop lands partway through.
            using (var site = new TestSite { Delay = 200 })
            using (var host = new FormHost())
            {
                var pages = Enumerable.Range(1, 10).Select(i => $"p{i}.html").ToList();
                pages.ForEach(page => site.Add(page, "<html><body>page</body></html>"));
                host.Do(() =>
                {
                    host.Form.txtStartUrls.Lines = pages.Select(page => site.Root + page).ToArray();
                    host.Form.txtSavePos.Text = Path.Combine(host.Folder, "stopped");
                    host.Form.btnStart.PerformClick();
                });

                FormHost.Eventually(() => site.Requests() >= 2, "the crawl");
                host.Do(() => host.Form.btnStop.PerformClick());
                // The count at the moment of Stop is the baseline for the check below.
                var atStop = site.Requests();
                // 1500 ms at 200 ms per answer leaves room for about seven more requests if the
                // crawl went on.
                Thread.Sleep(1500);
                // The page in hand may still be finished, but no next one is fetched.
                Assert.InRange(site.Requests(), atStop, atStop + 1);
            }
        }
    }
}
