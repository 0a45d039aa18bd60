/*
 * Renders the whole App and, for each route, navigates there and waits for that page's text,
 * including the not-found text for an unknown address. On every route the drawer must list the
 * same four menu links in order, and the app bar must show the name.
 */
using Bunit;
using Microsoft.AspNetCore.Components;
using Microsoft.Extensions.DependencyInjection;

namespace Spider.Site.Tests;

public class LayoutTests
{
    [Fact]
    public async Task EveryPageHasTheMenuInTheLayout()
    {
        await using var ctx = new SiteContext();
        var app = ctx.Render<App>();
        var navigation = ctx.Services.GetRequiredService<NavigationManager>();

        foreach (var (route, text) in new[] { ("/", "MORE ABOUT ME"), ("/about", "Open source developer"), ("/posts", "Posted on"), ("/post/3", "Type a formula"), ("/dice", "Calculation Input"), ("/nowhere", "nothing at this address") })
        {
            navigation.NavigateTo(route);
            app.WaitForAssertion(() => Assert.Contains(text, app.Markup));
            Assert.Equal(["/", "/about", "/posts", "/dice"], app.FindAll(".mud-drawer a.mud-nav-link").Select(a => a.GetAttribute("href")));
            Assert.Contains("Alex Sample", app.Find(".mud-appbar").TextContent);
        }
    }
}
