/*
 * Renders a parsed MarkdownDocument as a vertical flex column, handing each top-level block to
 * MudMarkdownBlock together with the shared Typo.
 */
using System.Dynamic;
using Markdig.Syntax;
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Rendering;
using MudBlazor;
using Block = Markdig.Syntax.Block;

namespace Spider.Components.Markdown;

public class MudMarkdown : MudComponentBase
{
    [Parameter]
    public MarkdownDocument? Markdown { get; set; }

    [Parameter]
    public Typo Typo { get; set;}

    protected override void BuildRenderTree(RenderTreeBuilder __builder)
    {
        __builder.OpenElement(0, "div");
        // The caller's Class is appended after the fixed flex classes; a null Class leaves just
        // those classes.
        __builder.AddAttribute(1, "class", "d-flex gap-4 " + Class);
        __builder.AddAttribute(2, "style", "flex-direction:column");
        // With no document, the empty column div is still emitted.
        if (Markdown is not null)
        {
            foreach (Block block in Markdown)
            {
                __builder.OpenComponent<MudMarkdownBlock>(3);
                __builder.AddComponentParameter(4, "Block", block);
                __builder.AddComponentParameter(5, "Typo", Typo);
                __builder.CloseComponent();
            }
        }
        __builder.CloseElement();
    }
}
