/*
 * Renders a button as two responsive copies: one inside a MudHidden that hides it from medium
 * screens upwards, and one inside a MudHidden that hides it on small screens and below, so the
 * breakpoint decides which copy is visible. On small screens with HideLabelInMobile set, the
 * mobile copy becomes an icon-only MudIconButton. Otherwise both copies are MudButtons that show a
 * label span followed by ChildContent. Both copies share the same click handler, the same
 * forwarded unmatched attributes, and a class string built from the stick style plus the caller's
 * Class.
 */
using System.Collections.Generic;
using System.ComponentModel;
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Rendering;
using Microsoft.AspNetCore.Components.Web;
using MudBlazor;
using Landeza.Client.SharedComponents.Models;
using Landeza.Shared;

namespace Landeza.Client.SharedComponents.Components.Atoms;

public class SButton : ComponentBase
{
    [Parameter] public RenderFragment ChildContent { get; set; }
    [Parameter] public string Label { get; set; }
    [Parameter] public string SrLabel { get; set; }
    [Parameter] public string Title { get; set; }
    [Parameter] public string LabelCss { get; set; }
    [Parameter] public bool HideLabelInMobile { get; set; }

    [Parameter] public string LeftIcon { get; set; }
    [Parameter] public string RightIcon { get; set; }

    [Parameter] public StickStyleEnum StickStyle { get; set; }
    [Parameter] public StickStyleEnum? StickStyleMobile { get; set; }
    /// <summary>
    /// Cascaded by the name "EdgeStick" from an ancestor. It is null when no ancestor supplies it,
    /// and it is read only when StickStyle is left at None.
    /// </summary>
    [CascadingParameter(Name = "EdgeStick")] public StickStyleEnum? EdgeStick { get; set; }

    // StickStyle wins if explicitly set (not None), else fall back to cascaded edge stick.
    private StickStyleEnum EffectiveStick => StickStyle != StickStyleEnum.None
        ? StickStyle
        : EdgeStick.GetValueOrDefault();

    /// <summary>
    /// Stick.Css output and Class are joined with a space and then trimmed, so a missing part
    /// leaves no stray space. For example, a null Class concatenates as empty, giving "css " and
    /// then "css", and an empty stick string with Class "x" gives " x" and then "x".
    /// </summary>
    private string ComposedClass => (Stick.Css(EffectiveStick, StickStyleMobile) + " " + Class).Trim();

    [Parameter] public ButtonType BtnType { get; set; } = ButtonType.Button;
    [Parameter] public Variant BtnVariant { get; set; } = MudC.BtnVariant;
    [Parameter] public Color BtnColor { get; set; } = MudC.BtnColor;
    [Parameter] public Size BtnSize { get; set; } = MudC.BtnSize;
    [Parameter] public bool FullWidth { get; set; }
    [Parameter] public bool DropShadow { get; set; }

    [Parameter] public EventCallback<MouseEventArgs> OnClick { get; set; }

    [Parameter] public string Href { get; set; }
    [Parameter] public bool Disabled { get; set; }
    [Parameter] public string Class { get; set; }
    [Parameter] public string Style { get; set; }

    /// <summary>
    /// Collects every attribute the caller passes that matches no declared parameter. Whichever
    /// branch renders forwards them onto its inner Mud button.
    /// </summary>
    [Parameter(CaptureUnmatchedValues = true)]
    [EditorBrowsable(EditorBrowsableState.Never)]
    public Dictionary<string, object> Attributes { get; set; } = new();

    /// <summary>
    /// Sequence numbers are fixed literals and unique across both branches, which the Blazor diff
    /// relies on to match frames between renders. Keep them constant and distinct when adding or
    /// moving calls.
    /// </summary>
    protected override void BuildRenderTree(RenderTreeBuilder builder)
    {
        // Mobile layout: hidden from medium screens upwards.
        builder.OpenComponent<MudHidden>(0);
        // MdAndUp hides this copy on medium and wider screens, so it shows only on small ones. The
        // desktop copy below uses the complementary SmAndDown.
        builder.AddComponentParameter(1, "Breakpoint", Breakpoint.MdAndUp);
        builder.AddAttribute(2, "ChildContent", (RenderFragment)(mobile =>
        {
            // Icon-only form: the visible label and ChildContent are dropped, and FullWidth is not
            // passed on.
            if (HideLabelInMobile)
            {
                mobile.OpenComponent<MudIconButton>(3);
                mobile.AddMultipleAttributes(4, Attributes);
                mobile.AddComponentParameter(5, "ButtonType", BtnType);
                mobile.AddComponentParameter(6, "Variant", BtnVariant);
                mobile.AddComponentParameter(7, "Color", BtnColor);
                mobile.AddComponentParameter(8, "Size", BtnSize);
                // The icon-only form takes the left icon if there is one and falls back to the
                // right icon. With LeftIcon null and RightIcon set to a chevron, the chevron is
                // shown.
                mobile.AddComponentParameter(9, "Icon", LeftIcon ?? RightIcon);
                mobile.AddComponentParameter(10, "DropShadow", DropShadow);
                mobile.AddComponentParameter(11, "OnClick", EventCallback.Factory.Create<MouseEventArgs>(this, OnClick));
                mobile.AddComponentParameter(12, "Href", Href);
                mobile.AddComponentParameter(13, "Disabled", Disabled);
                mobile.AddComponentParameter(14, "Class", "s-icon-button " + ComposedClass);
                mobile.AddComponentParameter(15, "Style", Style);
                // The tooltip falls back in order. With Title null, SrLabel "Close" and Label "X",
                // the title is "Close".
                mobile.AddComponentParameter(16, "title", Title ?? SrLabel ?? Label);
                // aria-label skips Title and uses SrLabel, then Label. This gives the icon-only
                // button an accessible name even though it has no visible text.
                mobile.AddComponentParameter(17, "aria-label", SrLabel ?? Label);
                mobile.CloseComponent();
                // Ends the fragment so the labelled MudButton below is not also rendered.
                return;
            }

            mobile.OpenComponent<MudButton>(18);
            mobile.AddMultipleAttributes(19, Attributes);
            mobile.AddComponentParameter(20, "ButtonType", BtnType);
            mobile.AddComponentParameter(21, "Variant", BtnVariant);
            mobile.AddComponentParameter(22, "Color", BtnColor);
            mobile.AddComponentParameter(23, "Size", BtnSize);
            mobile.AddComponentParameter(24, "StartIcon", LeftIcon);
            mobile.AddComponentParameter(25, "EndIcon", RightIcon);
            mobile.AddComponentParameter(26, "FullWidth", FullWidth);
            mobile.AddComponentParameter(27, "DropShadow", DropShadow);
            mobile.AddComponentParameter(28, "OnClick", EventCallback.Factory.Create<MouseEventArgs>(this, OnClick));
            mobile.AddComponentParameter(29, "Href", Href);
            mobile.AddComponentParameter(30, "Disabled", Disabled);
            mobile.AddComponentParameter(31, "Class", ComposedClass);
            mobile.AddComponentParameter(32, "Style", Style);
            mobile.AddComponentParameter(33, "title", Title ?? SrLabel ?? Label);
            mobile.AddAttribute(34, "ChildContent", (RenderFragment)(content =>
            {
                // The span is emitted whenever Label is non-null, including an empty string.
                // ChildContent follows it, so both can appear together.
                if (Label != null)
                {
                    content.OpenElement(35, "span");
                    content.AddAttribute(36, "class", LabelCss);
                    content.AddContent(37, Label);
                    content.CloseElement();
                }
                if (ChildContent != null)
                {
                    content.AddContent(38, ChildContent);
                }
            }));
            mobile.CloseComponent();
        }));
        builder.CloseComponent();
        // Adds a newline text node between the two MudHidden blocks.
        builder.AddMarkupContent(39, "\n");

        // Desktop layout: hidden on small screens and below.
        builder.OpenComponent<MudHidden>(40);
        // SmAndDown hides this copy on small screens, so it shows only from medium upwards.
        builder.AddComponentParameter(41, "Breakpoint", Breakpoint.SmAndDown);
        builder.AddAttribute(42, "ChildContent", (RenderFragment)(desktop =>
        {
            // The desktop copy is always the labelled MudButton; HideLabelInMobile has no effect
            // here.
            desktop.OpenComponent<MudButton>(43);
            desktop.AddMultipleAttributes(44, Attributes);
            desktop.AddComponentParameter(45, "ButtonType", BtnType);
            desktop.AddComponentParameter(46, "Variant", BtnVariant);
            desktop.AddComponentParameter(47, "Color", BtnColor);
            desktop.AddComponentParameter(48, "Size", BtnSize);
            desktop.AddComponentParameter(49, "StartIcon", LeftIcon);
            desktop.AddComponentParameter(50, "EndIcon", RightIcon);
            desktop.AddComponentParameter(51, "FullWidth", FullWidth);
            desktop.AddComponentParameter(52, "DropShadow", DropShadow);
            desktop.AddComponentParameter(53, "OnClick", EventCallback.Factory.Create<MouseEventArgs>(this, OnClick));
            desktop.AddComponentParameter(54, "Href", Href);
            desktop.AddComponentParameter(55, "Disabled", Disabled);
            desktop.AddComponentParameter(56, "Class", ComposedClass);
            desktop.AddComponentParameter(57, "Style", Style);
            desktop.AddComponentParameter(58, "title", Title ?? SrLabel ?? Label);
            desktop.AddAttribute(59, "ChildContent", (RenderFragment)(content =>
            {
                if (Label != null)
                {
                    content.OpenElement(60, "span");
                    content.AddAttribute(61, "class", LabelCss);
                    content.AddContent(62, Label);
                    content.CloseElement();
                }
                if (ChildContent != null)
                {
                    content.AddContent(63, ChildContent);
                }
            }));
            desktop.CloseComponent();
        }));
        builder.CloseComponent();
    }
}
