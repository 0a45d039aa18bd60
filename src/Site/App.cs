/*
 * Sets up routing: Router finds the page components in this assembly and renders a matched page
 * through RouteView inside MainLayout, while an address with no page gets a fixed message, also
 * inside MainLayout.
 */
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Rendering;
using Microsoft.AspNetCore.Components.Routing;
using Spider.Components.Layout;

namespace Spider;

/// <summary>
/// The root component: routes to the pages' [Route]s, each inside MainLayout.
/// </summary>
public class App : ComponentBase
{
    protected override void BuildRenderTree(RenderTreeBuilder __builder)
    {
        __builder.OpenComponent<Router>(0);
        __builder.AddComponentParameter(1, "AppAssembly", typeof(App).Assembly);
        __builder.AddComponentParameter(2, "Found", (RenderFragment<RouteData>)(routeData => view =>
        {
            view.OpenComponent<RouteView>(3);
            view.AddComponentParameter(4, "RouteData", routeData);
            // RouteView applies this layout only to pages that name no layout of their own.
            view.AddComponentParameter(5, "DefaultLayout", typeof(MainLayout));
            view.CloseComponent();
        }));
        __builder.AddComponentParameter(6, "NotFound", (RenderFragment)(view =>
        {
            // LayoutView wraps the message in MainLayout, so a missing address still shows the app
            // bar and menu.
            view.OpenComponent<LayoutView>(7);
            view.AddComponentParameter(8, "Layout", typeof(MainLayout));
            view.AddComponentParameter(9, "ChildContent", (RenderFragment)(text =>
            {
                text.AddContent(10, "Sorry, there is nothing at this address.");
            }));
            view.CloseComponent();
        }));
        __builder.CloseComponent();
    }
}
