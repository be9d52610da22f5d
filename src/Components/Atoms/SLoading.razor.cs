using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Rendering;

namespace Landeza.Client.SharedComponents.Components.Atoms;

/// <summary>
/// A centred loading spinner, used in place of a blanked content region while it is re-fetched (e.g. bound
/// data components re-fetching when a relevant event fires). Always indeterminate; <see cref="Fill"/> sizes it
/// to a whole container rather than its own fixed height.
/// </summary>
public class SLoading : ComponentBase
{
    /// <summary>
    /// A small spinner that is always indeterminate, centred on both axes in a row stack with no
    /// spacing.
    /// </summary>
    protected override void BuildRenderTree(RenderTreeBuilder __builder)
    {
        __builder.OpenComponent<MudBlazor.MudStack>(0);
        __builder.AddComponentParameter(1, "Row", true);
        __builder.AddComponentParameter(2, "Justify", MudBlazor.Justify.Center);
        __builder.AddComponentParameter(3, "AlignItems", MudBlazor.AlignItems.Center);
        __builder.AddComponentParameter(4, "Spacing", 0);
        // Fill picks full height or a small vertical padding. Caller classes come after either
        // one. When Class is null, the string just ends with a trailing space.
        __builder.AddComponentParameter(5, "Class", (Fill ? "tw:h-full" : "tw:py-2") + " " + Class);
        __builder.AddAttribute(6, "ChildContent", (RenderFragment)(__builder2 =>
        {
            __builder2.OpenComponent<MudBlazor.MudProgressCircular>(7);
            __builder2.AddComponentParameter(8, "Indeterminate", true);
            __builder2.AddComponentParameter(9, "Size", MudBlazor.Size.Small);
            // The default colour keeps the spinner neutral rather than tinted with the theme's
            // primary colour.
            __builder2.AddComponentParameter(10, "Color", MudBlazor.Color.Default);
            __builder2.CloseComponent();
        }));
        __builder.CloseComponent();
    }

    /// <summary>
    /// When true, the spinner grows to fill its container (full height) rather than sitting in its own fixed-height
    /// block — good for a placeholder region's absolute overlay.
    /// </summary>
    [Parameter]
    public bool Fill { get; set; } = false;

    /// <summary>Extra Tailwind classes merged onto the wrapper, e.g. to give the block a specific height when not filling.</summary>
    [Parameter]
    public string Class { get; set; }
}
