/*
 * Shows a placeholder for empty content: an icon, a bold Headline, an optional Description and
 * optional Actions, all inside MudStack layouts. Dense switches the outer stack from a centred
 * column to a left-aligned row. It also shrinks the spacing and text sizes and moves the actions
 * to the far right of that row. ContainerCss is appended to whichever base class set applies.
 */
using System.Diagnostics.CodeAnalysis;
using MudBlazor;
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Rendering;

namespace Landeza.Client.SharedComponents.Components.Atoms;

public class EmptyState : LocalizableComponentBase
{
    /// <summary>
    /// NotNull only informs nullable analysis for callers; nothing in the component checks the
    /// value before rendering it.
    /// </summary>
    [Parameter]
    [NotNull]
    public string? Headline { get; set; }

    [Parameter]
    public string? Description { get; set; }

    [Parameter]
    public RenderFragment? Actions { get; set; }

    /// <summary>
    /// Font icon classes that are written straight into the class attribute of the icon element; a
    /// caller's value replaces them entirely.
    /// </summary>
    [Parameter]
    [NotNull]
    public string IconCss { get; set; } = "fasr fa-empty-set fa-fw ";

    [Parameter]
    public string? ContainerCss { get; set; }

    /// <summary>Compact single-row layout: icon, title and actions on one line.</summary>
    [Parameter]
    public bool Dense { get; set; }

    /// <summary>
    /// Used when Dense is false: a centred block with a prose-width cap and auto margins.
    /// </summary>
    private const string DefaultCss = "tw:text-center tw:my-auto tw:p-3 tw:md:p-4 tw:max-w-prose tw:mx-auto";
    /// <summary>
    /// Used when Dense is true: left-aligned, full width and with less padding.
    /// </summary>
    private const string DenseCss = "tw:text-left tw:p-2 tw:w-full";

    protected override void BuildRenderTree(RenderTreeBuilder __builder)
    {
        // --- BEGIN COMPONENT MARKUP ---
        __builder.OpenComponent<MudStack>(0);
        // Row is bound directly to Dense, so the icon, the text stack and the actions sit side by
        // side only in dense mode.
        __builder.AddComponentParameter(1, "Row", Dense);
        __builder.AddComponentParameter(2, "Justify", Dense ? Justify.FlexStart : Justify.Center);
        __builder.AddComponentParameter(3, "AlignItems", AlignItems.Center);
        __builder.AddComponentParameter(4, "Spacing", Dense ? 2 : 3);
        // One of the two constants is followed by a space and ContainerCss, so a null ContainerCss
        // leaves a trailing space.
        __builder.AddComponentParameter(5, "Class", (Dense ? DenseCss : DefaultCss) + " " + ContainerCss);
        __builder.AddAttribute(6, "ChildContent", (RenderFragment)(__builder2 =>
        {
            __builder2.OpenElement(7, "i");
            // Hidden from assistive technology because the icon is decorative and the headline
            // carries the meaning.
            __builder2.AddAttribute(8, "aria-hidden", "true");
            // Dense mode uses a small icon that matches the text line, while the default uses a
            // large icon above the text.
            __builder2.AddAttribute(9, "class", IconCss + " " + (Dense ? "tw:text-base" : "tw:text-5xl") + " tw:text-on-surface-variant");
            __builder2.CloseElement();
            __builder2.AddMarkupContent(10, "\n\t");
            __builder2.OpenComponent<MudStack>(11);
            __builder2.AddComponentParameter(12, "Spacing", 1);
            // The zero minimum width lets the text column shrink inside a dense row instead of
            // pushing the actions out.
            __builder2.AddComponentParameter(13, "Class", "tw:min-w-0");
            __builder2.AddAttribute(14, "ChildContent", (RenderFragment)(__builder3 =>
            {
                __builder3.OpenElement(15, "p");
                __builder3.AddAttribute(16, "class", (Dense ? "tw:text-sm" : "tw:text-base") + " tw:font-semibold tw:leading-tight tw:text-on-surface");
                __builder3.AddContent(17, Headline);
                __builder3.CloseElement();
                // A null, empty or whitespace Description renders no second paragraph at all.
                if (!string.IsNullOrWhiteSpace(Description))
                {
                    __builder3.OpenElement(18, "p");
                    __builder3.AddAttribute(19, "class", (Dense ? "tw:text-xs" : "tw:text-sm") + " tw:leading-normal tw:text-on-surface-variant");
                    __builder3.AddContent(20, Description);
                    __builder3.CloseElement();
                }
            }
            ));
            __builder2.CloseComponent();
            // The actions stack is emitted only when an Actions fragment is supplied.
            if (Actions is not null)
            {
                __builder2.OpenComponent<MudStack>(21);
                __builder2.AddComponentParameter(22, "Row", true);
                __builder2.AddComponentParameter(23, "Justify", Dense ? Justify.FlexStart : Justify.Center);
                __builder2.AddComponentParameter(24, "AlignItems", AlignItems.Center);
                __builder2.AddComponentParameter(25, "Wrap", Wrap.Wrap);
                __builder2.AddComponentParameter(26, "Spacing", 2);
                // In dense mode the left auto margin pushes the actions to the right end of the
                // row; otherwise they get a small top margin below the text.
                __builder2.AddComponentParameter(27, "Class", Dense ? "tw:ml-auto tw:shrink-0" : "tw:mt-1");
                __builder2.AddAttribute(28, "ChildContent", (RenderFragment)(__builder3 =>
                {
                    __builder3.AddContent(29, Actions);
                }
                ));
                __builder2.CloseComponent();
            }
        }
        ));
        __builder.CloseComponent();
        // --- END COMPONENT MARKUP ---
    }
}
