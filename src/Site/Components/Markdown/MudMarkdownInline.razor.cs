using System;
using System.Diagnostics.CodeAnalysis;
using System.Linq;
using Markdig.Extensions.AutoIdentifiers;
using Markdig.Syntax.Inlines;
using Microsoft.AspNetCore.Components;
using MudBlazor;
using MudBlazor.Extensions;

namespace Spider.Components.Markdown;

public partial class MudMarkdownInline : MudComponentBase {
    [Parameter]
    [AllowNull]
    public Inline Inline { get; set; }
    [Parameter]
    public bool LineBreak { get; set; } = true;

    /// <summary>
    /// A null URL or a script URL becomes "#". A fragment-only link is joined to the current page
    /// address without its own fragment, so "#intro" targets that page and not the app base URI.
    /// </summary>
    private string FixedUrl(string? trail) => trail == null || IsScriptUrl(trail) ? "#" : trail.StartsWith('#') ? navigation.Uri.Split('#')[0] + trail : trail;

    private static bool IsScriptUrl(string url)
    {
        // Whitespace and control characters are removed first, so a scheme split by spaces or tabs
        // is still detected.
        var compact = new string(url.Where(c => !char.IsWhiteSpace(c) && !char.IsControl(c)).ToArray());
        // The scheme check ignores case, so "JavaScript:" matches too.
        return compact.StartsWith("javascript:", StringComparison.OrdinalIgnoreCase)
            || compact.StartsWith("vbscript:", StringComparison.OrdinalIgnoreCase);
    }

    [Inject]
    [AllowNull]
    private NavigationManager navigation { get; set; }
}

partial class MudMarkdownInline
{
  protected override void BuildRenderTree(Microsoft.AspNetCore.Components.Rendering.RenderTreeBuilder __builder)
  {
    // A null Inline renders nothing.
    if (Inline == null)
      return;
    switch (Inline)
    {
      // EmphasisInline and LinkInline derive from ContainerInline, so they must be matched before
      // the general container case below.
      case EmphasisInline emphasisInline:
        // Every emphasis, single or double, renders as bold.
        __builder.OpenElement(0, "b");
        foreach (Inline inline in emphasisInline)
        {
          __builder.OpenComponent<MudMarkdownInline>(1);
          __builder.AddComponentParameter(2, "Inline", inline);
          __builder.CloseComponent();
        }
        __builder.CloseElement();
        break;
      case LinkInline linkInline:
        __builder.OpenComponent<MudLink>(3);
        __builder.AddComponentParameter(4, "Href", FixedUrl(linkInline.Url));
        __builder.AddAttribute(5, "ChildContent", (RenderFragment) (__builder2 =>
        {
          foreach (Inline inline in linkInline)
          {
            __builder2.OpenComponent<MudMarkdownInline>(6);
            __builder2.AddComponentParameter(7, "Inline", inline);
            __builder2.CloseComponent();
          }
        }));
        __builder.CloseComponent();
        break;
      case ContainerInline containerInline:
        // A plain container adds no element of its own and only renders its children in order,
        // handing its LineBreak on to them.
        foreach (Inline inline in containerInline)
        {
          __builder.OpenComponent<MudMarkdownInline>(8);
          __builder.AddComponentParameter(9, "Inline", inline);
          __builder.AddComponentParameter(16, "LineBreak", LineBreak);
          __builder.CloseComponent();
        }
        break;
      case CodeInline codeInline:
        __builder.OpenElement(10, "code");
        __builder.AddAttribute(11, "class", "px-2 code-inline");
        // AddContent encodes the text, so code is shown literally and never parsed as markup.
        __builder.AddContent(12, codeInline.Content);
        __builder.CloseElement();
        break;
      case LiteralInline literalInline:
        __builder.AddContent(13, literalInline.Content);
        break;
      case LineBreakInline _:
        // Parents set LineBreak to false to suppress the <br>; the break is then white space,
        // so the words on either side stay apart.
        __builder.AddMarkupContent(14, LineBreak ? "<br>" : "\n");
        break;
      default:
        // Any unhandled inline is shown as its ToString text.
        __builder.AddContent(15, Inline);
        break;
    }
  }
}
