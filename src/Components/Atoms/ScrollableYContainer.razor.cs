/*
 * Builds two nested divs: a relative, full-size outer box and an absolutely positioned inner flex
 * column that fills it, padded and scrolling vertically. Tall content therefore scrolls inside the
 * parent's bounds rather than growing it.
 */
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Rendering;

namespace Landeza.Client.SharedComponents.Components.Atoms;

public class ScrollableYContainer : ComponentBase
{
    [Parameter] public string? OuterCssClass { get; set; }
    [Parameter] public string? InnerCssClass { get; set; }
    [Parameter] public RenderFragment? ChildContent { get; set; }

    protected override void BuildRenderTree(RenderTreeBuilder builder)
    {
        builder.OpenElement(0, "div");
        // Extra classes are appended, and a null value leaves a trailing space.
        builder.AddAttribute(1, "class", "tw:block tw:relative tw:w-full tw:h-full " + OuterCssClass);
        builder.OpenElement(2, "div");
        builder.AddAttribute(3, "class", "tw:flex tw:flex-col tw:w-full tw:h-full tw:p-3 tw:md:p-4 tw:absolute tw:top-0 tw:left-0 tw:overflow-y-auto " + InnerCssClass);
        builder.AddContent(4, ChildContent);
        builder.CloseElement();
        builder.CloseElement();
    }
}
