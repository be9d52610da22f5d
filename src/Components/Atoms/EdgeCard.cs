/*
 * Lays out a card with optional slots at its edges around a body that is always present. The top
 * strip holds TopLeft and TopRight, and the bottom strip holds BottomLeft and BottomRight; each
 * strip is emitted only when at least one of its two slots is set. Right-hand slots go inside an
 * SButtonGroup that is told which edge it sits on. PadTop and PadBottom add vertical padding only
 * on sides that have no strip, so a bare card still gets spacing.
 */
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Rendering;

namespace Landeza.Client.SharedComponents.Components.Atoms;

/// <summary>
/// General purpose scaffold for building cards that have content anchored with edges.
/// Usually more closely applicable to list items, but they can be used to wrap any variable width wrapped content.
/// </summary>
public class EdgeCard : ComponentBase
{
    [Parameter]
    public RenderFragment TopLeft { get; set; }

    /// <summary>
    /// Tag for TopLeft content (default: "div")
    /// </summary>
    [Parameter]
    public string TopLeftTag { get; set; } = "div";

    [Parameter]
    public RenderFragment TopRight { get; set; }

    [Parameter]
    public RenderFragment ChildContent { get; set; }

    [Parameter]
    public RenderFragment BottomLeft { get; set; }

    [Parameter]
    public RenderFragment BottomRight { get; set; }

    [Parameter]
    public string Class { get; set; }

    [Parameter]
    public string BodyCss { get; set; }

    [Parameter]
    public string TopLeftCss { get; set; }

    /// <summary>
    /// Empty when either top slot is set; otherwise adds the top padding that the missing top strip
    /// would have given.
    /// </summary>
    private string PadTop =>
        TopLeft is not null || TopRight is not null
            ? string.Empty
            : "tw:pt-2 tw:md:pt-3";

    /// <summary>
    /// Mirrors PadTop for the bottom edge, keyed on BottomLeft or BottomRight.
    /// </summary>
    private string PadBottom =>
        BottomLeft is not null || BottomRight is not null
            ? string.Empty
            : "tw:pb-2 tw:md:pb-3";

    /// <summary>
    /// Wraps TopLeft in an element whose tag comes from TopLeftTag, so callers can choose the
    /// markup without changing the layout. With TopLeftCss null, the concatenation gives just
    /// "edge-tag ".
    /// </summary>
    private RenderFragment TopLeftElement => builder =>
    {
        builder.OpenElement(0, TopLeftTag);
        builder.AddAttribute(1, "class", "edge-tag " + TopLeftCss);
        builder.AddContent(2, TopLeft);
        builder.CloseElement();
    };

    protected override void BuildRenderTree(RenderTreeBuilder __builder)
    {
        // --- BEGIN COMPONENT MARKUP ---
        __builder.OpenElement(0, "div");
        // Null strings concatenate as empty. With no slots set and Class null, the result is
        // "edge-card tw:pt-2 tw:md:pt-3 tw:pb-2 tw:md:pb-3 "; with only TopLeft set, the PadTop
        // part drops out.
        __builder.AddAttribute(1, "class", "edge-card " + PadTop + " " + PadBottom + " " + Class);
        // The top strip is skipped entirely when both top slots are null, which is why PadTop
        // supplies padding in that case.
        if (TopLeft is not null || TopRight is not null)
        {
            __builder.OpenElement(2, "div");
            __builder.AddAttribute(3, "class", "edge-top");
            if (TopLeft is not null)
            {
                __builder.AddContent(4, TopLeftElement);
            }

            if (TopRight is not null)
            {
                __builder.OpenElement(5, "div");
                __builder.AddAttribute(6, "class", "edge-actions");
                // Edge is set to Top here and to Bottom for the lower group, so the same button
                // group component is told which side of the card it sits on.
                __builder.OpenComponent<SButtonGroup>(7);
                __builder.AddComponentParameter(8, "Edge", EdgeSide.Top);
                __builder.AddAttribute(9, "ChildContent", (RenderFragment)(__builder2 =>
                {
                    __builder2.AddContent(10, TopRight);
                }
                ));
                __builder.CloseComponent();
                __builder.CloseElement();
            }

            __builder.CloseElement();
        }

        // The body div is rendered regardless of which slots are filled, and BodyCss is appended
        // after the fixed "edge-body" class.
        __builder.OpenElement(11, "div");
        __builder.AddAttribute(12, "class", "edge-body " + BodyCss);
        __builder.AddContent(13, ChildContent);
        __builder.CloseElement();
        if (BottomLeft is not null || BottomRight is not null)
        {
            __builder.OpenElement(14, "div");
            __builder.AddAttribute(15, "class", "edge-bottom");
            if (BottomLeft is not null)
            {
                // BottomLeft is rendered as a paragraph styled "edge-pill", unlike TopLeft, which
                // uses the configurable tag.
                __builder.OpenElement(16, "p");
                __builder.AddAttribute(17, "class", "edge-pill");
                __builder.AddContent(18, BottomLeft);
                __builder.CloseElement();
            }

            if (BottomRight is not null)
            {
                __builder.OpenElement(19, "div");
                __builder.AddAttribute(20, "class", "edge-bottom-actions");
                __builder.OpenComponent<SButtonGroup>(21);
                __builder.AddComponentParameter(22, "Edge", EdgeSide.Bottom);
                __builder.AddAttribute(23, "ChildContent", (RenderFragment)(__builder2 =>
                {
                    __builder2.AddContent(24, BottomRight);
                }
                ));
                __builder.CloseComponent();
                __builder.CloseElement();
            }

            __builder.CloseElement();
        }

        __builder.CloseElement();
        // --- END COMPONENT MARKUP ---
    }
}
