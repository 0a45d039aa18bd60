/*
 * Colours one line of code by splitting it on single spaces and wrapping each piece in a span
 * inside a wrapping flex div. A non-breaking space follows every piece so the spacing survives.
 * Pieces that exactly match a word in the first list get class code-block-kw, pieces matching the
 * second list get code-block-lw, and pieces starting with '[' get code-block-at; every other piece
 * is a plain span.
 */
using Markdig.Syntax;
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Rendering;
using MudBlazor;

namespace Spider.Components.Markdown;

public class MudCodeBlockInline : MudComponentBase
{
    /// <summary>
    /// Matching is exact and case-sensitive against the whole piece, so "int;" or "(int" stays
    /// plain.
    /// </summary>
    readonly string[] _keywords =
    [
        "using", "namespace", "readonly", "get", "set", "in", "var",
        "true", "false", "void", "async", "await", "public", "internal",
        "private", "class", "record", "struct", "new", "bool", "byte",
        "sbyte", "short", "ushort", "int", "uint", "long", "ulong", "string", "null"
    ];
    readonly string[] _langwords =
    [
        "while", "for", "foreach", "if", "else",
    ];

    [Parameter]
    public string? Inline { get; set; }

    private string[] _symbols
    {
        get
        {
            // This is read anew from Inline on every access. A null Inline gives no pieces, while
            // an empty string gives one empty piece. Runs of spaces keep their width: "  var x"
            // splits into "", "", "var", "x", and each empty piece still renders as a lone
            // non-breaking space.
            string[] _symbols = Inline?.Split(' ') ?? [];
            Console.WriteLine(_symbols.Length);
            return _symbols;
        }
    }
    protected override void BuildRenderTree(RenderTreeBuilder __builder)
    {
        __builder.OpenElement(0, "div");
        __builder.AddAttribute(1, "style", "display:flex; flex-wrap:wrap; max-width:contain");
        for (int i = 0; i < _symbols.Length; i++)
        {
            if (_keywords.Contains(_symbols[i]))
            {
                __builder.OpenElement(2, "span");
                __builder.AddAttribute(3, "class", "code-block-kw");
                __builder.AddContent(4, _symbols[i]);
                __builder.AddContent(5, "\u00A0");
                __builder.CloseElement();
            }
            else if (_langwords.Contains(_symbols[i]))
            {
                __builder.OpenElement(6, "span");
                __builder.AddAttribute(7, "class", "code-block-lw");
                __builder.AddContent(8, _symbols[i]);
                __builder.AddContent(9, "\u00A0");
                __builder.CloseElement();
            }
            else if(_symbols[i].StartsWith('['))
            {
                __builder.OpenElement(10, "span");
                __builder.AddAttribute(11, "class", "code-block-at");
                __builder.AddContent(12, _symbols[i]);
                __builder.AddContent(13, "\u00A0");
                __builder.CloseElement();
            }
            else
            {
                __builder.OpenElement(14, "span");
                __builder.AddContent(15, _symbols[i]);
                __builder.AddContent(16, "\u00A0");
                __builder.CloseElement();
            }
        }
        __builder.CloseElement();
    }
}
