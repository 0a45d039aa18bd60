/*
 * Builds the site's bordered navigation menu of four MudNavLink entries, each emitted through one
 * helper.
 */
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Rendering;
using Microsoft.AspNetCore.Components.Routing;
using MudBlazor;

namespace Spider.Components;

public class MudNavigation : ComponentBase
{
      protected override void BuildRenderTree(RenderTreeBuilder __builder)
      {
            __builder.OpenComponent<MudNavMenu>(0);
            __builder.AddComponentParameter(1, "Style", "font-size:larger");
            __builder.AddComponentParameter(2, "Bordered", true);
            __builder.AddComponentParameter(3, "ChildContent", (RenderFragment)(menu =>
            {
                  // Home uses NavLinkMatch.All so it is active only on exactly "/", since a prefix
                  // match on "/" would mark it active on every page.
                  AddLink(menu, 4, "/", NavLinkMatch.All, "Home");
                  AddLink(menu, 10, "/about", NavLinkMatch.Prefix, "About Me");
                  AddLink(menu, 16, "/posts", NavLinkMatch.Prefix, "Articles");
                  AddLink(menu, 22, "/dice", NavLinkMatch.Prefix, "Dice Calculator");
            }));
            __builder.CloseComponent();
      }

      /// <summary>
      /// Each call takes five sequence numbers, sequence through sequence + 4. The callers' starts
      /// of 4, 10, 16 and 22 therefore keep the ranges apart (4–8, 10–14, and so on).
      /// </summary>
      private static void AddLink(RenderTreeBuilder menu, int sequence, string href, NavLinkMatch match, string text)
      {
            menu.OpenComponent<MudNavLink>(sequence);
            menu.AddComponentParameter(sequence + 1, "Href", href);
            menu.AddComponentParameter(sequence + 2, "Match", match);
            menu.AddComponentParameter(sequence + 3, "ChildContent", (RenderFragment)(link =>
            {
                  link.AddContent(sequence + 4, text);
            }));
            menu.CloseComponent();
      }
}
