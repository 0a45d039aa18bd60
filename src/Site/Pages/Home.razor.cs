/*
 * Renders the home page at / as a centered header followed by a vertical timeline of the blog
 * cache's public entries. The header holds an image, a name, a one-line tagline and a link to
 * /about. Each timeline item shows an entry's title, caption, optional image and Markdown preview,
 * plus a redirect built from the entry's key, with its TimeSlot on the opposite side of the line.
 * OnInitializedAsync awaits the cache load and then requests a re-render, so a timeline drawn
 * before the load finished is rebuilt from the loaded entries. MudHidden hides the timeline block
 * at small widths and below.
 */
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Rendering;
using MudBlazor;
using Spider.Cache;
using Spider.Components.Layout;
using Spider.Components.Markdown;

namespace Spider.Pages;

[Route("/")]
public class Home : ComponentBase
{
    [Inject]
    private NavigationManager navigation { get; set; } = default!;

    /// <summary>
    /// Injected after construction. Its Cache is enumerated on every render, so the timeline lists
    /// entries only once InitializeAsync has loaded them.
    /// </summary>
    [Inject]
    private BlogCache cache { get; set; } = default!;

    /// <summary>
    /// Sequence numbers are fixed per call site. Those inside the foreach repeat once for each
    /// entry, and the diff matches the repeated items in order. Any new frame needs a number not
    /// used elsewhere in this method rather than a renumbering of the rest.
    /// </summary>
    protected override void BuildRenderTree(RenderTreeBuilder __builder)
    {
        // The header container stacks its children vertically with flex-column and adds outer
        // margins and side padding. The two MudText blocks center their own text through
        // Align.Center.
        __builder.OpenComponent<MudContainer>(0);
        __builder.AddComponentParameter(1, "Class", "mt-8 mb-8 px-8 d-flex flex-column");
        __builder.AddComponentParameter(2, "MaxWidth", MaxWidth.ExtraExtraLarge);
        __builder.AddAttribute(3, "ChildContent", (RenderFragment)(__builder2 =>
        {
            // A plain div with justify-center centers the image horizontally, because the column
            // layout does not center its children by itself.
            __builder2.OpenElement(4, "div");
            __builder2.AddAttribute(5, "class", "d-flex justify-center");

            __builder2.OpenComponent<MudImage>(6);
            __builder2.AddComponentParameter(7, "Src", "img/planet_nobg.gif");
            __builder2.AddComponentParameter(8, "Alt", "Icon");
            __builder2.CloseComponent();

            __builder2.CloseElement();
            // Each AddMarkupContent with only line breaks and spaces adds whitespace text between
            // neighbouring blocks. It has no visible effect in the flex column.
            __builder2.AddMarkupContent(9, "\r\n    ");

            __builder2.OpenComponent<MudText>(10);
            __builder2.AddComponentParameter(11, "Typo", Typo.h3);
            __builder2.AddComponentParameter(12, "Align", Align.Center);
            __builder2.AddAttribute(13, "ChildContent", (RenderFragment)(__builder3 =>
            {
                __builder3.AddMarkupContent(14, "\r\n        Alex Sample\r\n    ");
            }));
            __builder2.CloseComponent();

            __builder2.AddMarkupContent(15, "\r\n    ");

            __builder2.OpenComponent<MudText>(16);
            __builder2.AddComponentParameter(17, "Typo", Typo.h5);
            __builder2.AddComponentParameter(18, "Align", Align.Center);
            __builder2.AddComponentParameter(19, "Color", Color.Secondary);
            __builder2.AddComponentParameter(20, "Class", "mb-4");
            __builder2.AddAttribute(21, "ChildContent", (RenderFragment)(__builder3 =>
            {
                __builder3.AddMarkupContent(22, "\r\n        An OSS developer based in the Netherlands\r\n    ");
            }));
            __builder2.CloseComponent();

            __builder2.AddMarkupContent(23, "\r\n    ");

            // align-self-center centers this link on its own within the column. It points at the
            // route the About page declares.
            __builder2.OpenComponent<MudLink>(24);
            __builder2.AddComponentParameter(25, "Href", "/about");
            __builder2.AddComponentParameter(26, "Typo", Typo.body1);
            __builder2.AddComponentParameter(27, "Class", "align-self-center");
            __builder2.AddAttribute(28, "ChildContent", (RenderFragment)(__builder3 =>
            {
                __builder3.AddMarkupContent(29, "\r\n        MORE ABOUT ME...\r\n    ");
            }));
            __builder2.CloseComponent();
        }));
        __builder.CloseComponent();
        __builder.AddMarkupContent(30, "\r\n\r\n");

        // Breakpoint SmAndDown hides the divider and the whole timeline on small and extra-small
        // screens, so those screens show only the header.
        __builder.OpenComponent<MudHidden>(31);
        __builder.AddComponentParameter(32, "Breakpoint", Breakpoint.SmAndDown);
        __builder.AddAttribute(33, "ChildContent", (RenderFragment)(__builder2 =>
        {
            __builder2.OpenComponent<MudContainer>(34);
            __builder2.AddComponentParameter(35, "MaxWidth", MaxWidth.ExtraExtraLarge);
            __builder2.AddAttribute(36, "ChildContent", (RenderFragment)(__builder3 =>
            {
                __builder3.OpenComponent<MudDivider>(37);
                __builder3.AddComponentParameter(38, "Class", "mb-8");
                __builder3.CloseComponent();
                __builder3.AddMarkupContent(39, "\r\n    ");
                __builder3.OpenComponent<MudTimeline>(40);
                __builder3.AddComponentParameter(41, "TimelineOrientation", TimelineOrientation.Vertical);
                // Alternate places successive items on alternating sides of the vertical line.
                // Reverse set to false keeps that alternation in enumeration order, and
                // ItemOpposite fills the other side of each item.
                __builder3.AddComponentParameter(42, "TimelinePosition", TimelinePosition.Alternate);
                __builder3.AddComponentParameter(43, "Reverse", false);
                __builder3.AddAttribute(44, "ChildContent", (RenderFragment)(__builder4 =>
                {
                    // Keeps only entries whose Public flag is set and walks them in reverse of the
                    // cache's enumeration order. For example, with entries A, B and C where B is
                    // not public, the timeline lists C and then A. The foreach variable is fresh
                    // on each iteration, so every nested fragment below captures its own entry.
                    foreach (var record in cache.Cache.Where(x => x.Value.Public).Reverse())
                    {
                        __builder4.OpenComponent<MudTimelineItem>(45);
                        __builder4.AddComponentParameter(46, "Color", Color.Primary);
                        __builder4.AddComponentParameter(47, "Variant", Variant.Filled);
                        __builder4.AddComponentParameter(48, "Size", Size.Small);
                        __builder4.AddAttribute(49, "ItemContent", (RenderFragment)(__builder5 =>
                        {
                            __builder5.OpenComponent<MudPaper>(50);
                            __builder5.AddComponentParameter(51, "Outlined", true);
                            __builder5.AddComponentParameter(52, "Class", "pa-8");
                            __builder5.AddAttribute(53, "ChildContent", (RenderFragment)(__builder6 =>
                            {
                                __builder6.OpenComponent<MudText>(54);
                                __builder6.AddComponentParameter(55, "Typo", Typo.h5);
                                __builder6.AddComponentParameter(56, "GutterBottom", true);
                                __builder6.AddAttribute(57, "ChildContent", (RenderFragment)(__builder7 =>
                                {
                                    __builder7.AddContent(58, record.Value.Title);
                                }));
                                __builder6.CloseComponent();
                                __builder6.AddMarkupContent(59, "\r\n                        ");
                                __builder6.OpenComponent<MudText>(60);
                                __builder6.AddComponentParameter(61, "Typo", Typo.subtitle1);
                                __builder6.AddComponentParameter(62, "GutterBottom", true);
                                __builder6.AddComponentParameter(63, "Color", Color.Secondary);
                                __builder6.AddAttribute(64, "ChildContent", (RenderFragment)(__builder7 =>
                                {
                                    __builder7.AddContent(65, record.Value.Caption);
                                }));
                                __builder6.CloseComponent();
                                // An entry with a null or empty ImageUrl gets no image frame at
                                // all, instead of an image with an empty source.
                                if (!string.IsNullOrEmpty(record.Value.ImageUrl))
                                {
                                    __builder6.OpenComponent<MudImage>(66);
                                    __builder6.AddComponentParameter(67, "Fluid", true);
                                    __builder6.AddComponentParameter(68, "Alt", "Lorem Picsum");
                                    __builder6.AddComponentParameter(69, "Src", record.Value.ImageUrl);
                                    __builder6.AddComponentParameter(70, "Class", "pa-4");
                                    __builder6.CloseComponent();
                                }
                                __builder6.OpenComponent<MudMarkdown>(71);
                                // The timeline shows the entry's Preview Markdown, not its full
                                // content, at the same subtitle1 typography the About page uses
                                // for content.
                                __builder6.AddComponentParameter(72, "Markdown", record.Value.Preview);
                                __builder6.AddComponentParameter(73, "Typo", Typo.subtitle1);
                                __builder6.CloseComponent();
                                __builder6.AddMarkupContent(74, "\r\n                        ");
                                // MudRedirect receives "/post" as its root and the entry's key as
                                // its relative part, tying each item to its own entry.
                                __builder6.OpenComponent<MudRedirect>(75);
                                __builder6.AddComponentParameter(76, "RootUrl", "/post");
                                __builder6.AddComponentParameter(77, "RelativeUrl", record.Key);
                                __builder6.CloseComponent();
                            }));
                            __builder5.CloseComponent();
                        }));
                        // The slot on the opposite side of the line holds only the entry's
                        // TimeSlot as an h6 heading.
                        __builder4.AddAttribute(78, "ItemOpposite", (RenderFragment)(__builder5 =>
                        {
                            __builder5.OpenComponent<MudText>(79);
                            __builder5.AddComponentParameter(80, "Typo", Typo.h6);
                            __builder5.AddAttribute(81, "ChildContent", (RenderFragment)(__builder6 =>
                            {
                                __builder6.AddContent(82, record.Value.TimeSlot);
                            }));
                            __builder5.CloseComponent();
                        }));
                        __builder4.CloseComponent();
                    }
                }));
                __builder3.CloseComponent();
            }));
            __builder2.CloseComponent();
        }));
        __builder.CloseComponent();
    }

    protected override async Task OnInitializedAsync()
    {
        // Loads the shared cache before anything else here. Until this completes, the loop in the
        // render tree may find no entries to list.
        await cache.InitializeAsync();

        // Requests another render once the load finishes, so the timeline is rebuilt from the
        // loaded cache rather than left as the first pass drew it.
        StateHasChanged();
    }
}
