using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Rendering;
using Microsoft.AspNetCore.Components.Web;

namespace Landeza.Client.SharedComponents.Components.Atoms;

/// <summary>
/// A project-styled wrapper over MudBlazor's <c>MudMenuItem</c> — used inside an <c>SActionMenu</c>. Provides the
/// project's Tailwind text/icon treatment (inline-flex/gap pattern), a colour-only <see cref="Danger"/> treatment,
/// and pre-wired link-navigation params (<see cref="Href"/>/<see cref="Target"/>) so a bare menu item
/// navigates without needing an <c>OnClick</c> navigation handler. Use this instead of a bare
/// <c>MudMenuItem</c>.
/// </summary>
public class SMenuItem : ComponentBase
{
    /// <summary>
    /// Forwards the link, target, disabled and class settings to MudMenuItem, and wraps the icon
    /// and label in an inline-flex span.
    /// </summary>
    protected override void BuildRenderTree(RenderTreeBuilder __builder)
    {
        __builder.OpenComponent<MudBlazor.MudMenuItem>(0);
        // A callback is always passed, even when OnClick is unset. Invoking an unset EventCallback
        // does nothing, so link-only items still work.
        __builder.AddComponentParameter(1, "OnClick", EventCallback.Factory.Create<MouseEventArgs>(this, OnClick));
        __builder.AddComponentParameter(2, "Href", Href);
        __builder.AddComponentParameter(3, "Target", Target);
        __builder.AddComponentParameter(4, "Disabled", Disabled);
        __builder.AddComponentParameter(5, "Class", Class);
        __builder.AddAttribute(6, "ChildContent", (RenderFragment)(__builder2 =>
        {
            __builder2.OpenElement(7, "span");
            // Danger recolours only the inner span, so the icon and label both turn the error
            // colour and the item's background stays as it is.
            __builder2.AddAttribute(8, "class", "tw:inline-flex tw:items-center tw:gap-2 " + (Danger ? "tw:text-error" : string.Empty));
            // An empty or null IconCss omits the icon element, so no empty gap appears before the
            // label.
            if (!string.IsNullOrEmpty(IconCss))
            {
                __builder2.OpenElement(9, "i");
                // The icon is decorative, so screen readers announce only the label.
                __builder2.AddAttribute(10, "aria-hidden", "true");
                __builder2.AddAttribute(11, "class", IconCss);
                __builder2.CloseElement();
            }
            __builder2.OpenElement(12, "span");
            __builder2.AddContent(13, Label);
            __builder2.CloseElement();
            __builder2.CloseElement();
        }));
        __builder.CloseComponent();
    }

    /// <summary>Text content of the item.</summary>
    [Parameter]
    public string? Label { get; set; }

    /// <summary>
    /// FontAwesome class string(s). When unset, no icon is rendered (simple text item).
    /// </summary>
    [Parameter]
    public string? IconCss { get; set; }

    /// <summary>
    /// Fired on click. Optional when <see cref="Href"/> is set.
    /// </summary>
    [Parameter]
    public EventCallback<MouseEventArgs> OnClick { get; set; }

    /// <summary>When set, the item renders as a link navigating to this path.</summary>
    [Parameter]
    public string? Href { get; set; }

    /// <summary>Link target — e.g. <c>"_blank"</c> to open in a new tab. Only meaningful with <see cref="Href"/>.</summary>
    [Parameter]
    public string? Target { get; set; }

    /// <summary>Renders the item unclickable/greyed out.</summary>
    [Parameter]
    public bool Disabled { get; set; }

    /// <summary>
    /// Destructive intent — recolours icon + text to the theme's <c>error</c> colour (so a "Delete" item
    /// reads clearly without shouting with a solid CTA fill).
    /// </summary>
    [Parameter]
    public bool Danger { get; set; }

    /// <summary>Extra classes merged onto the underlying item (e.g. <c>tw:text-primary</c>).</summary>
    [Parameter]
    public string? Class { get; set; }
}
