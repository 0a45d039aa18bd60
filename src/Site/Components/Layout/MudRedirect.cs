/*
 * Renders a primary-coloured MudButton labelled "READ MORE..." whose click navigates to RootUrl,
 * with RelativeUrl appended after a slash when it is set. When RootUrl is null, the click shows an
 * error snackbar instead of navigating. Variant and FullWidth are passed through to the button.
 */
using Microsoft.AspNetCore.Components;
using MudBlazor;
using Spider.Cache;
using Spider.Shared.Content;

namespace Spider.Components.Layout
{
    public class MudRedirect : MudComponentBase
    {
        [Parameter] public string RootUrl { get; set; }

        /// <summary>
        /// Typed as object so any value, such as an int id, can be used; it is formatted into the
        /// path through string interpolation.
        /// </summary>
        [Parameter] public object RelativeUrl { get; set; }

        [Parameter] public Variant Variant { get; set; } = Variant.Text;

        private void Redirect()
        {
            if (RootUrl is not null)
            {
                // For example, RootUrl "/blog" with RelativeUrl 3 navigates to "/blog/3", and a
                // null RelativeUrl navigates to "/blog" alone.
                this.nav.NavigateTo(RootUrl + (RelativeUrl is not null ? $"/{RelativeUrl}" : ""));
            }
            else
            {
                this.bar.Add("This page does not exist. Please try again later.", Severity.Error);
            }
        }

        [Inject] private ISnackbar bar { get; set; }
        [Inject] private NavigationManager nav { get; set; }

        protected override void BuildRenderTree(Microsoft.AspNetCore.Components.Rendering.RenderTreeBuilder __builder)
        {
            __builder.OpenComponent<MudBlazor.MudButton>(0);
            __builder.AddComponentParameter(1, "Class", "mt-4");
            __builder.AddComponentParameter(2, "FullWidth", FullWidth);
            __builder.AddComponentParameter(3, "Variant", Variant);
            __builder.AddComponentParameter(4, "Color", MudBlazor.Color.Primary);
            // Creating the callback with this as receiver makes this component re-render after
            // Redirect runs.
            __builder.AddComponentParameter(5, "OnClick", EventCallback.Factory.Create<Microsoft.AspNetCore.Components.Web.MouseEventArgs>(this, Redirect));
            __builder.AddAttribute(6, "ChildContent", (Microsoft.AspNetCore.Components.RenderFragment)((__builder2) =>
            {
                __builder2.OpenComponent<MudBlazor.MudText>(7);
                __builder2.AddComponentParameter(8, "Typo", MudBlazor.Typo.subtitle1);
                __builder2.AddAttribute(9, "ChildContent", (Microsoft.AspNetCore.Components.RenderFragment)((__builder3) =>
                {
                    __builder3.AddMarkupContent(10, "\r\n        READ MORE...\r\n    ");
                }
                ));
                __builder2.CloseComponent();
            }
            ));
            __builder.CloseComponent();
        }

        /// <summary>
        /// Defaults to true, so the button spans its container unless a caller sets it to false.
        /// </summary>
        [Parameter] public bool FullWidth { get; set; } = true;
    }
}
