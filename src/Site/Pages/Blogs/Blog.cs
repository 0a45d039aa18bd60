/*
 * Serves the single-post page. Parameter handling waits for the shared BlogCache to load, then
 * turns the route id into a BlogRecord kept in the record field, and BuildRenderTree reads only
 * that field. When a record is present, the page lays out the italic posting date, the bold title,
 * the caption, the image when one is set and the post's markdown body, all inside a paper within a
 * large container.
 */
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Rendering;
using MudBlazor;
using Spider.Cache;
using Spider.Components.Markdown;
using Spider.Shared.Content;

namespace Spider.Pages.Blogs;

/// <summary>
/// Shows one public post by its numeric key in the cache; any id that does not parse, is not cached
/// or is not public renders an empty page.
/// </summary>
[Route("/post/{id}")]
public class Blog : ComponentBase
{
    /// <summary>
    /// Holds the raw {id} segment as text. The route has no type constraint, so a non-numeric
    /// segment still reaches this page and is handled by the parse below.
    /// </summary>
    [Parameter]
    public string Id { get; set; } = string.Empty;

    [Inject]
    private BlogCache cache { get; set; } = default!;

    /// <summary>
    /// Stays null until a lookup succeeds; a null value makes the render produce nothing.
    /// </summary>
    private BlogRecord? record = null;

    /// <summary>
    /// The cache must be filled before the lookup, otherwise a direct visit to a post URL finds
    /// nothing. The lookup runs for each new Id, since the router keeps this page from one post
    /// to the next.
    /// </summary>
    protected override async Task OnParametersSetAsync()
    {
        await cache.InitializeAsync();

        // Cleared first so that moving from a shown post to an id that fails the lookup does not
        // keep displaying the earlier post.
        record = null;
        // As on the list page, a post that is not public is not shown.
        if(int.TryParse(Id, out var _id) && cache.Cache.TryGetValue(_id, out var _record) && _record.Public)
        {
            record = _record;
            StateHasChanged();
        }
    }

    protected override void BuildRenderTree(RenderTreeBuilder __builder)
    {
        // Copied to a local so the nested fragment lambdas all capture this one non-null value
        // checked here.
        var post = record;
        if (post is null)
            return;

        // Sequence numbers are fixed literals per call site. The image block has its own range, so
        // whether it appears does not renumber the title, caption or body frames.
        __builder.OpenComponent<MudContainer>(0);
        __builder.AddComponentParameter(1, "Class", "gap-8 mt-16");
        __builder.AddComponentParameter(2, "MaxWidth", MaxWidth.Large);
        __builder.AddComponentParameter(3, "ChildContent", (RenderFragment)(container =>
        {
            container.OpenComponent<MudPaper>(4);
            container.AddComponentParameter(5, "Elevation", 1);
            container.AddComponentParameter(6, "Class", "pa-4");
            container.AddComponentParameter(7, "ChildContent", (RenderFragment)(paper =>
            {
                paper.OpenComponent<MudText>(8);
                paper.AddComponentParameter(9, "Typo", Typo.body2);
                paper.AddComponentParameter(10, "Color", Color.Tertiary);
                paper.AddComponentParameter(11, "Align", Align.Left);
                paper.AddComponentParameter(12, "Class", "mt-4 ml-4");
                paper.AddComponentParameter(13, "ChildContent", (RenderFragment)(text =>
                {
                    text.OpenElement(14, "i");
                    text.AddContent(15, "Posted on: ");
                    // The date text comes straight from TimeSlot after the fixed "Posted on: "
                    // label.
                    text.AddContent(16, post.TimeSlot);
                    text.CloseElement();
                }));
                paper.CloseComponent();

                paper.OpenComponent<MudText>(18);
                paper.AddComponentParameter(19, "Typo", Typo.h2);
                paper.AddComponentParameter(20, "GutterBottom", true);
                paper.AddComponentParameter(21, "Align", Align.Center);
                paper.AddComponentParameter(22, "Class", "mt-16");
                paper.AddComponentParameter(23, "ChildContent", (RenderFragment)(text =>
                {
                    text.OpenElement(24, "b");
                    text.AddContent(25, post.Title);
                    text.CloseElement();
                }));
                paper.CloseComponent();

                paper.OpenComponent<MudText>(27);
                paper.AddComponentParameter(28, "Typo", Typo.subtitle1);
                paper.AddComponentParameter(29, "Color", Color.Secondary);
                paper.AddComponentParameter(30, "GutterBottom", true);
                paper.AddComponentParameter(31, "Align", Align.Center);
                paper.AddComponentParameter(32, "ChildContent", (RenderFragment)(text =>
                {
                    text.OpenElement(33, "i");
                    text.AddContent(34, post.Caption);
                    text.CloseElement();
                }));
                paper.CloseComponent();

                // A null or empty ImageUrl skips the whole image container, not just the image.
                if (!String.IsNullOrEmpty(post.ImageUrl))
                {
                    paper.OpenComponent<MudContainer>(35);
                    paper.AddComponentParameter(36, "MaxWidth", MaxWidth.Large);
                    paper.AddComponentParameter(37, "Class", "d-flex justify-center pa-4");
                    paper.AddComponentParameter(38, "ChildContent", (RenderFragment)(imageContainer =>
                    {
                        imageContainer.OpenComponent<MudImage>(39);
                        imageContainer.AddComponentParameter(40, "Fluid", true);
                        imageContainer.AddComponentParameter(41, "Alt", "Image");
                        imageContainer.AddComponentParameter(42, "Src", post.ImageUrl);
                        imageContainer.AddComponentParameter(43, "Class", "border-2 border-solid mud-border-default rounded-0");
                        imageContainer.CloseComponent();
                    }));
                    paper.CloseComponent();
                }

                paper.OpenComponent<MudMarkdown>(44);
                // The full Content document is rendered here, while the list page shows Preview.
                // No Typo is passed, so MudMarkdown forwards its default value.
                paper.AddComponentParameter(45, "Markdown", post.Content);
                paper.AddComponentParameter(46, "Class", "ma-8");
                paper.CloseComponent();
            }));
            container.CloseComponent();
        }));
        __builder.CloseComponent();
    }
}
