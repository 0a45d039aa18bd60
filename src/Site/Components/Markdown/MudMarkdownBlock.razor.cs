/*
 * Renders one Markdig block as MudBlazor components, choosing the output by the block's runtime
 * type. Headings and paragraphs hand their inline content to MudMarkdownInline. Lists, list items
 * and quotes render each child block through a nested MudMarkdownBlock, passing Typo down, so the
 * document tree is walked recursively. A block of any other type renders nothing, because the
 * switch has no default case.
 */
using System.Diagnostics.CodeAnalysis;
using Markdig.Extensions.AutoIdentifiers;
using Markdig.Syntax;
using Microsoft.AspNetCore.Components;
using MudBlazor;
using MudBlazor.Extensions;
using Block = Markdig.Syntax.Block;

namespace Spider.Components.Markdown;

public partial class MudMarkdownBlock : MudComponentBase {
    /// <summary>
    /// A null Block matches none of the type patterns, so nothing is rendered.
    /// </summary>
    [Parameter]
    [AllowNull]
    public Block Block { get; set; }
    /// <summary>
    /// Used as the text style for paragraphs and forwarded to nested blocks; headings ignore it and
    /// derive their own style from their level.
    /// </summary>
    [Parameter]
    public Typo Typo { get; set; }
}

partial class MudMarkdownBlock
{
  protected override void BuildRenderTree(Microsoft.AspNetCore.Components.Rendering.RenderTreeBuilder __builder)
  {
    switch (Block)
    {
      case FencedCodeBlock fencedCodeBlock:
        __builder.OpenComponent<MudCodeBlock>(0);
        __builder.AddComponentParameter(1, "Block", fencedCodeBlock);
        // Only fenced code blocks receive this component's Class; the other cases drop it.
        __builder.AddComponentParameter(2, "Class", Class);
        __builder.CloseComponent();
        break;
      case HeadingBlock headingBlock:
        __builder.OpenComponent<MudText>(3);
        // The heading level is offset by 2 and cast to the enum, so level 1 becomes the Typo
        // member with underlying value 3 and level 2 the member with value 4.
        __builder.AddComponentParameter(4, "Typo", (Typo) (headingBlock.Level + 2));
        __builder.AddComponentParameter(5, "GutterBottom", true);
        __builder.AddAttribute(6, "ChildContent", (RenderFragment) (__builder2 =>
        {
          __builder2.OpenComponent<MudMarkdownInline>(7);
          __builder2.AddComponentParameter(8, "Inline", headingBlock.Inline);
          __builder2.CloseComponent();
        }));
        __builder.CloseComponent();
        break;
      case ParagraphBlock paragraphBlock:
        __builder.OpenComponent<MudText>(9);
        __builder.AddComponentParameter(10, "Typo", Typo);
        __builder.AddAttribute(11, "ChildContent", (RenderFragment) (__builder2 =>
        {
          __builder2.OpenComponent<MudMarkdownInline>(12);
          __builder2.AddComponentParameter(13, "Inline", paragraphBlock.Inline);
          // Soft line breaks inside a paragraph then render as white space rather than <br>. The
          // paragraph's inline container forwards this flag to its children.
          __builder2.AddComponentParameter(14, "LineBreak", false);
          __builder2.CloseComponent();
        }));
        __builder.CloseComponent();
        break;
      case ListBlock listBlock:
        // Typo is passed on to the entries, which forward it to their paragraphs.
        __builder.OpenComponent<MudList<string>>(15);
        __builder.AddComponentParameter(16, "Class", "pa-0 ma-0");
        __builder.AddAttribute(17, "ChildContent", (RenderFragment) (__builder2 =>
        {
          // The children are normally ListItemBlocks, which the ListItemBlock case below turns
          // into MudListItem entries.
          foreach (Block block in listBlock)
          {
            __builder2.OpenComponent<MudMarkdownBlock>(18);
            __builder2.AddComponentParameter(19, "Block", block);
            __builder2.AddComponentParameter(33, "Typo", Typo);
            __builder2.CloseComponent();
          }
        }));
        __builder.CloseComponent();
        break;
      case ListItemBlock listItemBlock:
        __builder.OpenComponent<MudListItem<string>>(20);
        __builder.AddAttribute(21, "ChildContent", (RenderFragment) (__builder2 =>
        {
          foreach (Block block in listItemBlock)
          {
            __builder2.OpenComponent<MudMarkdownBlock>(22);
            __builder2.AddComponentParameter(23, "Block", block);
            __builder2.AddComponentParameter(24, "Typo", Typo);
            __builder2.CloseComponent();
          }
        }));
        __builder.CloseComponent();
        break;
      case QuoteBlock quoteBlock:
        __builder.OpenComponent<MudPaper>(25);
        __builder.AddComponentParameter(26, "Square", true);
        __builder.AddComponentParameter(27, "Elevation", 0);
        // Square with Elevation 0 gives a flat, unrounded panel, and the classes add a left border
        // with padding to mark the quote.
        __builder.AddComponentParameter(28, "Class", "md-inline border-l-2 border-solid mud-border-default pl-4");
        __builder.AddAttribute(29, "ChildContent", (RenderFragment) (__builder2 =>
        {
          foreach (Block block in quoteBlock)
          {
            __builder2.OpenComponent<MudMarkdownBlock>(30);
            __builder2.AddComponentParameter(31, "Block", block);
            __builder2.AddComponentParameter(32, "Typo", Typo);
            __builder2.CloseComponent();
          }
        }));
        __builder.CloseComponent();
        break;
    }
  }
}
