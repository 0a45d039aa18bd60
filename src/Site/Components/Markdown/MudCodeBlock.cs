/*
 * Renders a Markdig fenced code block as an outlined, square MudPaper holding a scrollable code
 * element. Each source line gets its own MudCodeBlockInline, so every line is laid out and
 * coloured separately.
 */
using Markdig.Syntax;
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Rendering;
using MudBlazor;

namespace Spider.Components.Markdown;

public class MudCodeBlock : MudComponentBase
{
    [Parameter]
    public FencedCodeBlock? Block { get; set; }

    protected override void BuildRenderTree(RenderTreeBuilder __builder)
    {
        // A null block renders nothing at all, not even the empty paper.
        if (Block is null)
            return;

        __builder.OpenComponent<MudPaper>(0);
        __builder.AddComponentParameter(1, "Outlined", true);
        __builder.AddComponentParameter(2, "Square", true);
        __builder.AddComponentParameter(3, "Class", "pa-4");
        __builder.AddComponentParameter(4, "ChildContent", (RenderFragment)(content =>
        {
            content.OpenElement(5, "div");
            content.OpenElement(6, "code");
            content.AddAttribute(7, "style", "overflow:auto");
            // Each line's ToString gives that line's text, which is passed on as the Inline
            // string.
            foreach (object line in Block.Lines)
            {
                content.OpenComponent<MudCodeBlockInline>(8);
                content.AddComponentParameter(9, "Inline", line.ToString());
                content.CloseComponent();
            }
            content.CloseElement();
            content.CloseElement();
        }));
        __builder.CloseComponent();
    }
}
