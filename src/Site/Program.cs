using Microsoft.AspNetCore.Components.WebAssembly.Hosting;
using MudBlazor.Services;
using Spider;
using Spider.Cache;

var builder = WebAssemblyHostBuilder.CreateDefault(args);
builder.RootComponents.Add<App>("#app");

// BlogCache reads files/blogs/{id}.md relative to the site's own address.
builder.Services.AddScoped(sp => new HttpClient { BaseAddress = new Uri(builder.HostEnvironment.BaseAddress) });
builder.Services.AddMudServices();
// One cache for the app, so that the posts load once.
builder.Services.AddScoped<BlogCache>();

await builder.Build().RunAsync();
