/*
 * Crawls a TestSite from the window with a database connection string filled in, then checks the
 * rows the crawl leaves in PostgreSQL and uses SqlReader, SqlModifier and SqlWriter on them. Query
 * is the tests' own way into the database: it converts the connection string's Data Source,
 * Initial Catalog, User ID and Password keys into an Npgsql one and runs a single scalar command
 * with one @url parameter. The crawl test empties both tables first so the counts see only its own
 * rows. The second test changes just the password and checks that SqlConn reports no connection.
 */
using System;
using System.Collections.Specialized;
using System.IO;
using System.Linq;
using System.Text;
using Npgsql;
using Spider.SqlWorker;
using Xunit;

namespace Spider.Tests
{
    /// <summary>
    /// The crawl's record in PostgreSQL (src/schema.sql), through the SqlClient stand-in. The connection
    /// comes from SPIDER_TEST_DB, by default the role and database that .ci/run makes on this machine.
    /// </summary>
    public class RecorderTests
    {
        /// <summary>
        /// The string is in SQL Server key form because the window's txtDbInfo and SqlConn take it
        /// that way; Query converts it for Npgsql.
        /// </summary>
        static readonly string Connection = Environment.GetEnvironmentVariable("SPIDER_TEST_DB")
            ?? "Data Source=127.0.0.1;Initial Catalog=spider;User ID=spider;Password=spider";

        static object Query(string sql, string url)
        {
            var sqlServer = new System.Data.Common.DbConnectionStringBuilder { ConnectionString = Connection };
            // All four keys must be present in SPIDER_TEST_DB for this conversion.
            var postgres = $"Host={sqlServer["Data Source"]};Database={sqlServer["Initial Catalog"]};Username={sqlServer["User ID"]};Password={sqlServer["Password"]}";
            using (var connection = new NpgsqlConnection(postgres))
            {
                connection.Open();
                using (var command = new NpgsqlCommand(sql, connection))
                {
                    // Every command binds @url; the result is the first column of the first row.
                    command.Parameters.AddWithValue("url", url);
                    return command.ExecuteScalar();
                }
            }
        }

        [Fact]
        public void CrawlWithAConnectionRecordsPagesAndLinksWhichReaderAndModifierUse()
        {
            // Empties both tables so the counts below see only this run's rows; the empty url is
            // simply returned.
            Query("truncate \"PageInfo\", \"LinkList\"; select @url", "");
            using (var site = new TestSite())
            using (var host = new FormHost())
            {
                var index = new StringBuilder("<html><head><title>Index</title></head><body>");
                // Twelve pages, each linked from the index by its absolute URL.
                for (var i = 1; i <= 12; i++)
                {
                    index.Append($"<a href=\"{site.Root}p{i}.html\">p{i}</a>");
                    site.Add($"p{i}.html", $"<html><head><title>Page {i}</title></head><body>{i}</body></html>");
                }
                site.Add("index.html", index + "</body></html>");
                var indexUrl = site.Root + "index.html";
                host.Do(() =>
                {
                    // Every page is a start page too, so that three workers record at once.
                    host.Form.txtStartUrls.Lines = new[] { indexUrl }.Concat(Enumerable.Range(1, 12).Select(i => $"{site.Root}p{i}.html")).ToArray();
                    host.Form.nudThreadNum.Value = 3;
                    // Global search is the mode that follows links, which lets LinkList rows be
                    // recorded for the index.
                    host.Form.cbSearchType.SelectedItem = "global";
                    host.Form.txtSavePos.Text = Path.Combine(host.Folder, "recorded");
                    host.Form.txtDbInfo.Text = Connection;
                    host.Form.btnStart.PerformClick();
                });

                // Recorder writes its pages once its buffer of 10 is passed: 11 of the 13 here.
                FormHost.Eventually(() => (long)Query("select count(*) from \"PageInfo\" where \"url\" like @url || '%'", site.Root) >= 11, "the pages' rows");
                // Each of the 12 links gets one LinkList row whose parent is exactly the index
                // URL.
                Assert.Equal(12L, Query("select count(*) from \"LinkList\" where \"parentLink\" = @url", indexUrl));

                SqlReader.ReadARecord("PageInfo", "url", indexUrl, out NameValueCollection row);
                Assert.Equal("Index", row["title"]);
                // savePos is stored relative to the save folder: the site's folder, then the
                // page's path.
                Assert.Equal(site.Folder + "/index.html", row["savePos"]);

                SqlModifier.ModifyARecord("PageInfo", "url", indexUrl, "title", "Renamed");
                SqlReader.ReadARecord("PageInfo", "url", indexUrl, out row);
                Assert.Equal("Renamed", row["title"]);

                // The url is the page's key: a second row for it is refused, and the look-up still finds one.
                Assert.False(SqlWriter.WriteItems("PageInfo", new NameValueCollection { { "url", indexUrl }, { "title", "Again" } }));
                SqlReader.ReadARecord("PageInfo", "url", indexUrl, out row);
                Assert.Equal("Renamed", row["title"]);

                // A url with no row gives a null collection, not an empty one.
                SqlReader.ReadARecord("PageInfo", "url", site.Root + "missing.html", out row);
                Assert.Null(row);
            }
        }

        [Fact]
        public void ConnectWithAWrongPasswordFails()
        {
            // Only the password changes, so the host and database stay the reachable ones.
            var wrong = new System.Data.Common.DbConnectionStringBuilder { ConnectionString = Connection };
            wrong["Password"] = "not the password";
            Assert.False(SqlConn.ConnectDB(wrong.ConnectionString));
            // The static connected flag is also left false when the connection fails.
            Assert.False(SqlConn.connected);
        }
    }
}
