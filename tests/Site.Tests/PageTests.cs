/*
 * Renders the site's pages and MudMarkdown inside a SiteContext, whose HttpClient serves the post
 * files shipped with the tests. The tests check which posts show, how Markdown is drawn and how
 * its links are rewritten. Pages load their posts asynchronously, so each page test waits with
 * WaitForAssertion before reading the markup. The last two tests read posts straight into a
 * BlogCache: one from texts of its own served by Posts, the other from SiteContext with a file
 * left out.
 */
using System.Net;
using Bunit;
using Markdig;
using Microsoft.AspNetCore.Components;
using Microsoft.Extensions.DependencyInjection;
using Microsoft.Extensions.Logging.Abstractions;
using Spider.Cache;
using Spider.Components.Markdown;
using Spider.Pages;
using Spider.Pages.Blogs;

namespace Spider.Site.Tests;

public class PageTests
{
    [Fact]
    public async Task HomeShowsThePublicPostsNewestFirstWithReadMore()
    {
        await using var ctx = new SiteContext();
        var home = ctx.Render<Home>();

        // Two items means the non-public post is left out, and the newest post must come first.
        home.WaitForAssertion(() => Assert.Equal(2, home.FindAll(".mud-timeline-item").Count));
        var items = home.FindAll(".mud-timeline-item");
        Assert.Contains("Rolling dice in the browser", items[0].TextContent);
        Assert.Contains("2024-07-09", items[0].TextContent);
        Assert.Contains("Rendering Markdown with MudBlazor", items[1].TextContent);
        Assert.DoesNotContain("A draft about crawlers", home.Markup);

        items[0].QuerySelectorAll("button").Single(b => b.TextContent.Contains("READ MORE")).Click();
        // READ MORE on the first item opens post 3 under the context's localhost base address.
        Assert.Equal("http://localhost/post/3", ctx.Services.GetRequiredService<NavigationManager>().Uri);
    }

    [Fact]
    public async Task AboutShowsRecordZero()
    {
        await using var ctx = new SiteContext();
        // About draws record 0, even though the last test shows that record is not public.
        var about = ctx.Render<About>();

        about.WaitForAssertion(() => Assert.Contains("Open source developer", about.Markup));
        Assert.Contains("Alex Sample", about.Find("h3").TextContent);
        // Markdown's headings are drawn two sizes down: ## as h4.
        Assert.Equal("About me", about.Find("h4").TextContent);
        Assert.Contains("Blazor components", about.Markup);
    }

    [Fact]
    public async Task ArticlesShowACardForEachPublicPost()
    {
        await using var ctx = new SiteContext();
        var posts = ctx.Render<BlogBrowser>();

        posts.WaitForAssertion(() => Assert.Equal(2, posts.FindAll(".mud-card").Count));
        var cards = posts.FindAll(".mud-card");
        Assert.Contains("Rolling dice in the browser", cards[0].TextContent);
        Assert.Contains("The posts here are Markdown", cards[1].TextContent);
        Assert.DoesNotContain("Still writing this one", cards[1].TextContent);
    }

    [Fact]
    public async Task PostRendersItsWholeMarkdown()
    {
        await using var ctx = new SiteContext();
        var post = ctx.Render<Blog>(parameters => parameters.Add(p => p.Id, "1"));

        post.WaitForAssertion(() => Assert.Contains("Rendering Markdown with MudBlazor", post.Markup));
        Assert.Equal("Rendering Markdown with MudBlazor", post.Find("h2").TextContent.Trim());
        Assert.Equal("Rendering Markdown", post.Find("h3").TextContent);
        Assert.Equal("What is supported", post.Find("h4").TextContent);
        // A paragraph whose source wraps is one paragraph, with no line break.
        Assert.Equal("Each post is parsed by Markdig and every block\nbecomes a MudBlazor component.", post.Find("h3 + span").InnerHtml);
        Assert.Equal(3, post.FindAll(".mud-list-item").Count);
        Assert.Contains("Keep it simple", post.Find(".md-inline").TextContent);
        // Keywords in the code block are spans of their own, and the non-breaking spaces around
        // them are trimmed before comparing.
        Assert.Equal(["public", "class", "public", "string"], post.FindAll(".code-block-kw").Select(k => k.TextContent.Trim('\u00A0')));
        Assert.Equal("var post = cache.Cache[1];", post.Find("code.code-inline").TextContent);
        Assert.Equal("https://github.com/xoofx/markdig", post.Find("a.mud-link").GetAttribute("href"));
    }

    [Fact]
    public async Task PostPageShowsTheNextPostWhenOnlyItsIdChanges()
    {
        await using var ctx = new SiteContext();
        var post = ctx.Render<Blog>(parameters => parameters.Add(p => p.Id, "1"));
        post.WaitForAssertion(() => Assert.Contains("Rendering Markdown with MudBlazor", post.Markup));

        // Re-rendering with only a new Id must load the other post and drop the old one. An Id
        // with no post then leaves the markup empty.
        post.Render(parameters => parameters.Add(p => p.Id, "3"));
        post.WaitForAssertion(() => Assert.Contains("Rolling dice in the browser", post.Markup));
        Assert.DoesNotContain("Rendering Markdown with MudBlazor", post.Markup);

        post.Render(parameters => parameters.Add(p => p.Id, "99"));
        post.WaitForAssertion(() => Assert.Equal("", post.Markup.Trim()));
    }

    /// <summary>
    /// "one" and "2x" are not numbers. Post 99 has no file, so its request answers 404. Post 2
    /// exists but is not public.
    /// </summary>
    [Theory]
    [InlineData("one")]
    [InlineData("2x")]
    [InlineData("99")]
    [InlineData("2")]
    public async Task PostThatIsNotANumberNotLoadedOrNotPublicIsEmpty(string id)
    {
        await using var ctx = new SiteContext();
        var post = ctx.Render<Blog>(parameters => parameters.Add(p => p.Id, id));

        // Awaiting the cache's loading first means the empty markup is checked after the posts
        // have been read, not just before they arrive.
        await ctx.Services.GetRequiredService<BlogCache>().InitializeAsync();
        Assert.Equal("", post.Markup.Trim());
    }

    [Fact]
    public async Task ScriptLinksBecomeHash()
    {
        await using var ctx = new SiteContext();
        var markdown = ctx.Render<MudMarkdown>(parameters => parameters
            .Add(p => p.Markdown, Markdown.Parse("[one](javascript:alert(1)) [two]( VBScript:x) [three](https://example.org/)")));

        // Script schemes in any letter case, even after a leading space, become "#", while an
        // https link is kept as written.
        Assert.Equal(["#", "#", "https://example.org/"], markdown.FindAll("a").Select(a => a.GetAttribute("href")));
    }

    [Fact]
    public async Task FragmentLinkJoinsThePageAddressWithoutItsFragment()
    {
        await using var ctx = new SiteContext();
        // A link to #usage is expected to take the current address with its #intro fragment
        // replaced.
        ctx.Services.GetRequiredService<NavigationManager>().NavigateTo("/post/1#intro");
        var markdown = ctx.Render<MudMarkdown>(parameters => parameters.Add(p => p.Markdown, Markdown.Parse("[usage](#usage)")));

        Assert.Equal("http://localhost/post/1#usage", markdown.Find("a").GetAttribute("href"));
    }

    [Fact]
    public async Task BlogCacheReadsPastASectionWithoutAValue()
    {
        // Post 0 ends with a bare "$$" line, and post 1 ends with a caption key that has no value.
        // Both must still be read, with the missing caption kept as an empty string. The request
        // for 2.md gets 404 from Posts.
        var posts = new Posts("$$title: First\n$$public: true\n$$\n", "$$title: Second\n$$caption:");
        var cache = new BlogCache(new HttpClient(posts) { BaseAddress = new Uri("http://localhost/") }, NullLogger<BlogCache>.Instance);

        await cache.InitializeAsync();

        Assert.Equal(["First", "Second"], cache.Cache.Values.Select(r => r.Title!.Trim()));
        Assert.True(cache.Cache[0].Public);
        Assert.Equal("", cache.Cache[1].Caption);
    }

    /// <summary>Serves the given texts as files/blogs/0.md, 1.md and so on.</summary>
    private sealed class Posts(params string[] texts) : HttpMessageHandler
    {
        protected override Task<HttpResponseMessage> SendAsync(HttpRequestMessage request, CancellationToken cancellationToken)
        {
            // Takes the post id from the file name, so .../1.md gives 1, and answers 404 for any
            // id past the last text.
            var id = int.Parse(Path.GetFileNameWithoutExtension(request.RequestUri!.AbsolutePath));
            return Task.FromResult(id < texts.Length
                ? new HttpResponseMessage(HttpStatusCode.OK) { Content = new StringContent(texts[id]) }
                : new HttpResponseMessage(HttpStatusCode.NotFound));
        }
    }

    [Fact]
    public async Task BlogCacheStopsAtTheFirstPostItCannotRead()
    {
        // Leaving out post 2 makes its request answer 404. The cache then keeps only 0 and 1 and
        // reads no further, even though post 3's file exists.
        await using var ctx = new SiteContext(2);
        var cache = ctx.Services.GetRequiredService<BlogCache>();

        await cache.InitializeAsync();

        Assert.Equal([0, 1], cache.Cache.Keys.Order());
        Assert.False(cache.Cache[0].Public);
        Assert.True(cache.Cache[1].Public);
    }
}
