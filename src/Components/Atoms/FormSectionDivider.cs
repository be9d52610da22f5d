using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Rendering;
using MudBlazor;
using System.Diagnostics.CodeAnalysis;

namespace Landeza.Client.SharedComponents.Components.Atoms;

/// <summary>
/// Section heading for forms: an optional icon, a label kept on one line, and a hairline filling
/// the remaining width.
/// </summary>
public class FormSectionDivider : ComponentBase
{
    [Parameter]
    [NotNull]
    public string? Label { get; set; }

    [Parameter]
    public string? Icon { get; set; }

    [Parameter]
    public string ContainerCss { get; set; }

    protected override void BuildRenderTree(RenderTreeBuilder __builder)
    {
        // --- BEGIN COMPONENT MARKUP ---
        __builder.OpenComponent<MudStack>(0);
        __builder.AddComponentParameter(1, "Row", true);
        __builder.AddComponentParameter(2, "AlignItems", AlignItems.Center);
        __builder.AddComponentParameter(3, "Spacing", 3);
        // ContainerCss is appended after the positioning classes. A null value adds nothing.
        __builder.AddComponentParameter(4, "Class", "tw:relative tw:w-full " + ContainerCss);
        __builder.AddAttribute(5, "ChildContent", (RenderFragment)(__builder2 =>
        {
            // A null or empty Icon omits the icon element entirely rather than rendering an empty
            // one.
            if (!string.IsNullOrEmpty(Icon))
            {
                __builder2.OpenElement(6, "i");
                __builder2.AddAttribute(7, "aria-hidden", "true");
                __builder2.AddAttribute(8, "class", Icon + " tw:text-on-surface-variant");
                __builder2.CloseElement();
            }
            __builder2.OpenElement(9, "span");
            // nowrap keeps the label on one line, so width changes are absorbed by the growing
            // hairline instead.
            __builder2.AddAttribute(10, "class", "section-title tw:whitespace-nowrap");
            __builder2.AddContent(11, Label);
            __builder2.CloseElement();
            __builder2.AddMarkupContent(12, "\n\t<div class=\"tw:grow hairline\"></div>");
        }
        ));
        __builder.CloseComponent();
        // --- END COMPONENT MARKUP ---
    }
}
