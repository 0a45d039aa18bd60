/*
 * Serves the post list. Once the shared BlogCache has loaded, every record marked public becomes
 * an outlined, square card of medium width inside a wrapping flex container, and the cards follow
 * the reverse of the cache's enumeration order. Each card shows the title, the italic posting
 * date, the caption, an image when one is set and the post's preview markdown. It also holds a
 * MudRedirect given the root /post, which is the route of the single-post page, and the record
 * key.
 */
using System.Linq;
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Rendering;
using MudBlazor;
using Spider.Cache;
using Spider.Components.Layout;
using Spider.Components.Markdown;
using Spider.Shared.Content;

namespace Spider.Pages.Blogs;

[Route("/posts")]
public class BlogBrowser : ComponentBase
{
    [Inject]
    private NavigationManager navigation { get; set; } = default!;

    [Inject]
    private BlogCache cache { get; set; } = default!;

    /// <summary>
    /// Runs once per instance, since the list has no parameters to react to. While the awaited load
    /// is pending the component can already render, showing no cards until loading finishes and a
    /// render follows.
    /// </summary>
    protected override async Task OnInitializedAsync()
    {
        await cache.InitializeAsync();

        StateHasChanged();
    }

    protected override void BuildRenderTree(RenderTreeBuilder __builder)
    {
        __builder.OpenComponent<MudContainer>(0);
        __builder.AddComponentParameter(1, "Class", "d-flex flex-wrap gap-4");
        __builder.AddComponentParameter(2, "MaxWidth", MaxWidth.Large);
        __builder.AddComponentParameter(3, "ChildContent", (RenderFragment)(list =>
        {
            // Only public records are listed, matching the check on the post page. Reverse buffers
            // the filtered sequence and yields it last to first. With keys 1, 2 and 3 all public,
            // cards come out 3, 2, 1 if the cache enumerates in that key order.
            foreach (var record in cache.Cache
                .Where(x => x.Value.Public)
                .Reverse())
            {
                // Every card reuses the same sequence numbers and no key is set, so the renderer
                // pairs cards with earlier ones by position.
                list.OpenComponent<MudContainer>(4);
                list.AddComponentParameter(5, "MaxWidth", MaxWidth.Medium);
                // The loop variable is a fresh one each iteration, so each card's lambdas read
                // their own record rather than the last one.
                list.AddComponentParameter(6, "ChildContent", (RenderFragment)(container =>
                {
                    container.OpenComponent<MudCard>(7);
                    container.AddComponentParameter(8, "Outlined", true);
                    container.AddComponentParameter(9, "Square", true);
                    container.AddComponentParameter(10, "Class", "pa-4 gap-4");
                    container.AddComponentParameter(11, "ChildContent", (RenderFragment)(card =>
                    {
                        card.OpenComponent<MudCardContent>(12);
                        card.AddComponentParameter(13, "ChildContent", (RenderFragment)(content =>
                        {
                            content.OpenComponent<MudText>(14);
                            content.AddComponentParameter(15, "Typo", Typo.h4);
                            content.AddComponentParameter(16, "GutterBottom", true);
                            content.AddComponentParameter(17, "ChildContent", (RenderFragment)(text =>
                            {
                                text.AddContent(18, record.Value.Title);
                            }));
                            content.CloseComponent();

                            content.OpenComponent<MudText>(20);
                            content.AddComponentParameter(21, "Typo", Typo.body2);
                            content.AddComponentParameter(22, "Class", "mb-8");
                            content.AddComponentParameter(23, "ChildContent", (RenderFragment)(text =>
                            {
                                text.OpenElement(24, "i");
                                text.AddContent(25, "Posted on: ");
                                text.AddContent(26, record.Value.TimeSlot);
                                text.CloseElement();
                            }));
                            content.CloseComponent();

                            content.OpenComponent<MudText>(28);
                            content.AddComponentParameter(29, "Typo", Typo.subtitle1);
                            content.AddComponentParameter(30, "Color", Color.Primary);
                            content.AddComponentParameter(31, "Class", "mb-4");
                            content.AddComponentParameter(32, "ChildContent", (RenderFragment)(text =>
                            {
                                text.AddContent(33, record.Value.Caption);
                            }));
                            content.CloseComponent();

                            // A null or empty ImageUrl leaves the image out of the card; the alt
                            // text here differs from the one on the single-post page.
                            if (!String.IsNullOrEmpty(record.Value.ImageUrl))
                            {
                                content.OpenComponent<MudImage>(34);
                                content.AddComponentParameter(35, "Fluid", true);
                                content.AddComponentParameter(36, "Src", record.Value.ImageUrl);
                                content.AddComponentParameter(37, "Alt", "Image Unavailable...");
                                content.AddComponentParameter(38, "Class", "border-2 border-solid mud-border-default rounded-0");
                                content.CloseComponent();
                            }

                            content.OpenComponent<MudMarkdown>(39);
                            // Only the Preview document is rendered here, not the full Content
                            // shown on the post page.
                            content.AddComponentParameter(40, "Markdown", record.Value.Preview);
                            content.AddComponentParameter(41, "Class", "mt-4");
                            content.CloseComponent();

                            content.OpenComponent<MudRedirect>(43);
                            content.AddComponentParameter(44, "RootUrl", "/post");
                            // The key passed as the relative part is the same int key that the
                            // post page looks up after parsing its id.
                            content.AddComponentParameter(45, "RelativeUrl", record.Key);
                            content.CloseComponent();
                        }));
                        card.CloseComponent();
                    }));
                    container.CloseComponent();
                }));
                list.CloseComponent();
            }
        }));
        __builder.CloseComponent();
    }
}
