using System.Net;
using Bunit;
using Microsoft.Extensions.DependencyInjection;
using MudBlazor;
using MudBlazor.Services;
using Spider.Cache;

namespace Spider.Site.Tests;

/// <summary>
/// A bunit context with the services that the site's start registers, and an HttpClient that serves
/// the site's shipped files/blogs posts, leaving out those named.
/// </summary>
public class SiteContext : BunitContext
{
    public SiteContext(params int[] missing)
    {
        JSInterop.Mode = JSRuntimeMode.Loose;
        // A desktop's window, so that Home's timeline is not hidden as on a small screen.
        JSInterop.Setup<BrowserWindowSize>("mudResizeListener.getBrowserWindowSize").SetResult(new BrowserWindowSize { Width = 1280, Height = 1000 });
        Services.AddMudServices();
        Services.AddScoped(sp => new HttpClient(new BlogFiles(missing)) { BaseAddress = new Uri("http://localhost/") });
        Services.AddScoped<BlogCache>();
    }

    private sealed class BlogFiles(int[] missing) : HttpMessageHandler
    {
        protected override Task<HttpResponseMessage> SendAsync(HttpRequestMessage request, CancellationToken cancellationToken)
        {
            var path = Path.Combine(AppContext.BaseDirectory, request.RequestUri!.AbsolutePath.TrimStart('/'));
            var id = Path.GetFileNameWithoutExtension(path);
            if (!File.Exists(path) || missing.Any(m => m.ToString() == id))
                return Task.FromResult(new HttpResponseMessage(HttpStatusCode.NotFound));
            return Task.FromResult(new HttpResponseMessage(HttpStatusCode.OK) { Content = new StringContent(File.ReadAllText(path)) });
        }
    }
}
