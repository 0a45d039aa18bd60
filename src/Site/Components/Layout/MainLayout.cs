/*
 * Renders the frame that every routed page appears in. MudBlazor's theme, popover and snackbar
 * providers come first. After them comes a MudLayout holding an app bar, a drawer and the main
 * content, where the page's Body goes. The only state is _drawerOpen: the menu button flips it,
 * and the drawer can set it through OpenChanged. Each change re-renders the layout, and the drawer
 * then receives the new value through Open.
 */
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Rendering;
using Microsoft.AspNetCore.Components.Web;
using MudBlazor;

namespace Spider.Components.Layout;

/// <summary>
/// The site's layout: MudBlazor's providers, an app bar, a drawer with the menu, and the page.
/// </summary>
public class MainLayout : LayoutComponentBase
{
    private bool _drawerOpen = true;

    protected override void BuildRenderTree(RenderTreeBuilder __builder)
    {
        __builder.OpenComponent<MudThemeProvider>(0);
        __builder.CloseComponent();
        __builder.OpenComponent<MudPopoverProvider>(1);
        __builder.CloseComponent();
        __builder.OpenComponent<MudSnackbarProvider>(2);
        __builder.CloseComponent();
        __builder.OpenComponent<MudLayout>(3);
        __builder.AddComponentParameter(4, "ChildContent", (RenderFragment)(layout =>
        {
            layout.OpenComponent<MudAppBar>(5);
            layout.AddComponentParameter(6, "Elevation", 1);
            layout.AddComponentParameter(7, "ChildContent", (RenderFragment)(bar =>
            {
                bar.OpenComponent<MudIconButton>(8);
                bar.AddComponentParameter(9, "Icon", Icons.Material.Filled.Menu);
                bar.AddComponentParameter(10, "Color", Color.Inherit);
                bar.AddComponentParameter(11, "Edge", Edge.Start);
                // The callback has this component as its receiver, so Blazor re-renders MainLayout
                // after the click and the flipped value reaches the drawer's Open.
                bar.AddComponentParameter(12, "OnClick", EventCallback.Factory.Create<MouseEventArgs>(this, () => _drawerOpen = !_drawerOpen));
                bar.CloseComponent();
                bar.OpenComponent<MudText>(13);
                bar.AddComponentParameter(14, "Typo", Typo.h6);
                bar.AddComponentParameter(15, "ChildContent", (RenderFragment)(text =>
                {
                    text.AddContent(16, "Alex Sample");
                }));
                bar.CloseComponent();
            }));
            layout.CloseComponent();

            layout.OpenComponent<MudDrawer>(17);
            layout.AddComponentParameter(18, "Open", _drawerOpen);
            // Keeps _drawerOpen in step when the drawer closes itself; without it the next menu
            // click would flip a stale value.
            layout.AddComponentParameter(19, "OpenChanged", EventCallback.Factory.Create<bool>(this, open => _drawerOpen = open));
            // Always clip mode keeps the drawer below the app bar instead of over it.
            layout.AddComponentParameter(20, "ClipMode", DrawerClipMode.Always);
            layout.AddComponentParameter(21, "Elevation", 2);
            layout.AddComponentParameter(22, "ChildContent", (RenderFragment)(drawer =>
            {
                drawer.OpenComponent<MudNavigation>(23);
                drawer.CloseComponent();
            }));
            layout.CloseComponent();

            layout.OpenComponent<MudMainContent>(24);
            layout.AddComponentParameter(25, "ChildContent", Body);
            layout.CloseComponent();
        }));
        __builder.CloseComponent();
    }
}
