/*
 * Downloads numbered Markdown blog files through the injected HttpClient, splits each one into
 * "$$"-separated key/value sections, and stores the resulting BlogRecord objects in Cache keyed by
 * their number. InitializeAsync must run before Cache is read. It requests ids 0, 1, 2 and so on
 * until a request or parse throws, then logs a warning and stops. The initialized flag makes later
 * calls return without fetching again.
 */
using Spider.Shared.Content;
using Markdig;
using System.Net.Http;
using Microsoft.Extensions.Logging;

namespace Spider.Cache
{
    public sealed class BlogCache(HttpClient client, ILogger<BlogCache> logger)
    {
        private bool initialized = false;
        private readonly HttpClient _client = client;
        private readonly ILogger<BlogCache> _logger = logger;

        public Dictionary<int, BlogRecord> Cache { get; } = [];
        public async Task InitializeAsync()
        {
            if (!initialized)
            {
                // Ids are tried in order from 0, so a gap matters: if 0 and 1 exist and 2 does
                // not, then 3 and later ids are never loaded.
                var runningId = 0;
                while(true)
                {
                    try
                    {
                        // The path is relative, so it resolves against the client's BaseAddress.
                        var response = await _client.GetStringAsync($"files/blogs/{runningId}.md");
                        // RemoveEmptyEntries drops the empty piece before a leading "$$" and any
                        // piece between two adjacent markers.
                        var pars = response.Split("$$", StringSplitOptions.RemoveEmptyEntries);
                        var record = new BlogRecord();
                        foreach (var par in pars)
                        {
                            // The key is everything before the first colon; a section with no
                            // colon becomes its own key and matches no case below.
                            var key = string.Concat(par.TakeWhile(x => x != ':'));
                            // Skips the key plus two characters, e.g. "title: Hello" yields
                            // "Hello"; this assumes exactly one character after the colon. A
                            // section without a colon or a value, such as a trailing one, has none.
                            var value = par.Length < key.Length + 2 ? string.Empty : par.Remove(0, key.Length + 2);

                            // Unknown keys are ignored, and a repeated key overwrites the earlier
                            // value in the same record.
                            switch (key)
                            {
                                case "timeslot":
                                    record.TimeSlot = value;
                                    break;

                                case "title":
                                    record.Title = value;
                                    break;

                                case "imageurl":
                                    record.ImageUrl = value;
                                    break;

                                case "caption":
                                    record.Caption = value;
                                    break;

                                case "preview":
                                    record.Preview = Markdown.Parse(value);
                                    break;

                                case "content":
                                    record.Content = Markdown.Parse(value);
                                    break;

                                case "public":
                                    bool isPublic;
                                    // A value other than "true" or "false" (case-insensitive)
                                    // leaves Public at its previous value.
                                    var success = bool.TryParse(value, out isPublic);
                                    if (success) record.Public = isPublic;
                                    break;
                            }
                        }

                        // Index assignment replaces any entry already stored under this id instead
                        // of throwing.
                        Cache[runningId] = record;
                    } catch (Exception ex)
                    {
                        _logger.LogWarning("Failed to parse record in path {}: {}: {}", _client.BaseAddress, runningId, ex.Message);
                        // Any exception ends the scan, including the failed fetch just past the
                        // last file; records stored before it stay in Cache.
                        break;
                    }

                    runningId++;
                }

                initialized = true;
            }
        }
    }
}
