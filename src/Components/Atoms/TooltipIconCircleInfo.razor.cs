/*
 * Shows an inline info icon inside a MudTooltip that displays TooltipDescription on hover,
 * positioned by Placement, which defaults to End.
 */
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Rendering;
using MudBlazor;

namespace Landeza.Client.SharedComponents.Components.Atoms;

public class TooltipIconCircleInfo : ComponentBase
{
    [Parameter]
    public string? ContainerCss { get; set; }
    [Parameter]
    public string? TooltipDescription { get; set; }
    [Parameter]
    public Placement Placement { get; set; } = Placement.End;
    [Parameter]
    public string IconCss { get; set; } = "fasr fa-info-circle fa-fw ";

    protected override void BuildRenderTree(RenderTreeBuilder builder)
    {
        builder.OpenComponent<MudTooltip>(0);
        builder.AddComponentParameter(1, "Text", TooltipDescription);
        builder.AddComponentParameter(2, "Inline", true);
        builder.AddComponentParameter(3, "Placement", Placement);
        // Caps the tooltip width and lets long descriptions wrap onto several lines.
        builder.AddComponentParameter(4, "RootClass", "tw:max-w-80 tw:whitespace-normal");
        builder.AddAttribute(5, "ChildContent", (RenderFragment)RenderIcon);
        builder.CloseComponent();
    }

    /// <summary>
    /// The icon is aria-hidden, so screen readers skip the glyph itself.
    /// </summary>
    private void RenderIcon(RenderTreeBuilder builder)
    {
        builder.OpenElement(0, "span");
        builder.AddAttribute(1, "class", ContainerCss);
        builder.OpenElement(2, "i");
        builder.AddAttribute(3, "aria-hidden", "true");
        // The on-surface-variant colour class is always appended after IconCss, so a custom
        // IconCss keeps that colour unless it brings its own colour class.
        builder.AddAttribute(4, "class", IconCss + " tw:text-on-surface-variant");
        builder.CloseElement();
        builder.CloseElement();
    }
}
