/*
 * Renders the /about page from one entry of the shared blog cache: a round profile image beside
 * the entry's title and caption, followed by its Markdown content. OnInitializedAsync awaits the
 * cache's initialization and then stores the entry found at index 0 in record. BuildRenderTree
 * emits nothing while record is still null. A render that runs during the awaited load therefore
 * shows an empty page, and the full layout appears on the render that follows initialization.
 */
using Markdig.Syntax;
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Rendering;
using MudBlazor;
using Spider.Cache;
using Spider.Components.Markdown;
using Spider.Shared.Content;

namespace Spider.Pages;

[Route("/about")]
public class About : ComponentBase
{
    /// <summary>
    /// Null until OnInitializedAsync finishes. Every part of the layout reads from it, which is why
    /// the whole tree sits behind a single null check.
    /// </summary>
    private BlogRecord? record;

    /// <summary>
    /// Supplied by dependency injection after construction. The default! initializer only silences
    /// the nullable warning, so the property must not be read from the constructor.
    /// </summary>
    [Inject]
    private BlogCache cache { get; set; } = default!;

    /// <summary>
    /// The integer passed with each frame is a sequence number that the Blazor diff uses to pair
    /// frames across renders. Each call site keeps its own fixed number, so a new frame needs an
    /// unused number, and existing numbers should not be shifted.
    /// </summary>
    protected override void BuildRenderTree(RenderTreeBuilder __builder)
    {
        // This guard covers the first render, which Blazor may run while OnInitializedAsync is
        // still awaiting the cache.
        if (record is not null)
        {
            __builder.OpenComponent<MudContainer>(0);
            __builder.AddComponentParameter(1, "MaxWidth", MaxWidth.ExtraExtraLarge);
            __builder.AddAttribute(2, "ChildContent", (RenderFragment)(__builder2 =>
            {
                // The outer paper is a wrapping flex row with gaps. The image column, the title
                // column and the content container sit side by side when there is room and wrap
                // onto new rows when there is not.
                __builder2.OpenComponent<MudPaper>(3);
                __builder2.AddComponentParameter(4, "Square", true);
                __builder2.AddComponentParameter(5, "Class", "d-flex flex-grow-1 flex-wrap gap-8 pa-16");
                __builder2.AddAttribute(6, "ChildContent", (RenderFragment)(__builder3 =>
                {
                    __builder3.OpenComponent<MudPaper>(7);
                    __builder3.AddComponentParameter(8, "Elevation", 0);
                    __builder3.AddComponentParameter(9, "Square", true);
                    __builder3.AddComponentParameter(10, "Class", "flex-grow-0");
                    // Capped at 150px and kept from growing, so the profile image stays small
                    // while the sibling title column takes the remaining width.
                    __builder3.AddComponentParameter(11, "MaxWidth", "150px");
                    __builder3.AddAttribute(12, "ChildContent", (RenderFragment)(__builder4 =>
                    {
                        __builder4.OpenComponent<MudImage>(13);
                        __builder4.AddComponentParameter(14, "Alt", "Profile");
                        // The 50% border radius rounds the image to a circle. Fluid with ScaleDown
                        // lets it shrink to fit the 150px column without stretching it.
                        __builder4.AddComponentParameter(15, "Src", record.ImageUrl);
                        __builder4.AddComponentParameter(16, "Elevation", 0);
                        __builder4.AddComponentParameter(17, "Class", "border-2 border-solid mud-border-default");
                        __builder4.AddComponentParameter(18, "Style", "border-radius:50%");
                        __builder4.AddComponentParameter(19, "Fluid", true);
                        __builder4.AddComponentParameter(20, "ObjectFit", ObjectFit.ScaleDown);
                        __builder4.CloseComponent();
                    }));
                    __builder3.CloseComponent();
                    __builder3.AddMarkupContent(21, "\r\n            ");
                    __builder3.OpenComponent<MudPaper>(22);
                    __builder3.AddComponentParameter(23, "Elevation", 0);
                    __builder3.AddComponentParameter(24, "Square", true);
                    __builder3.AddComponentParameter(25, "Class", "flex-grow-1 flex-column");
                    __builder3.AddAttribute(26, "ChildContent", (RenderFragment)(__builder4 =>
                    {
                        __builder4.OpenComponent<MudText>(27);
                        __builder4.AddComponentParameter(28, "Typo", Typo.h3);
                        __builder4.AddAttribute(29, "ChildContent", (RenderFragment)(__builder5 =>
                        {
                            __builder5.AddContent(30, record.Title);
                        }));
                        __builder4.CloseComponent();
                        __builder4.AddMarkupContent(31, "\r\n                ");
                        __builder4.OpenComponent<MudText>(32);
                        __builder4.AddComponentParameter(33, "Typo", Typo.h5);
                        __builder4.AddAttribute(34, "ChildContent", (RenderFragment)(__builder5 =>
                        {
                            __builder5.AddContent(35, record.Caption);
                        }));
                        __builder4.CloseComponent();
                    }));
                    __builder3.CloseComponent();
                    __builder3.AddMarkupContent(36, "\r\n            ");
                    __builder3.OpenComponent<MudContainer>(37);
                    __builder3.AddAttribute(38, "ChildContent", (RenderFragment)(__builder4 =>
                    {
                        __builder4.OpenComponent<MudPaper>(39);
                        __builder4.AddComponentParameter(40, "Elevation", 0);
                        __builder4.AddComponentParameter(41, "Square", true);
                        __builder4.AddComponentParameter(42, "Class", "d-flex flex-wrap flex-grow-1 flex-column");
                        __builder4.AddAttribute(43, "ChildContent", (RenderFragment)(__builder5 =>
                        {
                            __builder5.OpenComponent<MudMarkdown>(44);
                            // The entry's Content is handed to MudMarkdown as Markdown rather than
                            // added as plain text.
                            __builder5.AddComponentParameter(45, "Markdown", record.Content);
                            __builder5.AddComponentParameter(46, "Typo", Typo.subtitle1);
                            __builder5.CloseComponent();
                        }));
                        __builder4.CloseComponent();
                    }));
                    __builder3.CloseComponent();
                }));
                __builder2.CloseComponent();
            }));
            __builder.CloseComponent();
        }
    }

    protected override async Task OnInitializedAsync()
    {
        // Awaited before Cache is read, so the lookup below sees loaded entries.
        await cache.InitializeAsync();

        // Index 0 selects the entry this page shows. After this method returns, Blazor renders
        // again and the guarded layout appears.
        record = cache.Cache[0];
    }
}
