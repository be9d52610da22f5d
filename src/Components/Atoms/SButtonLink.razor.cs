/*
 * Renders a MudButton that acts as a link. It turns the link type into a URI scheme prefix, the
 * target into "_blank" or nothing, and the stick settings plus CssClass into one class string.
 * BuildRenderTree sets the button's parameters, and BuildButtonContent fills its body: an optional
 * screen-reader-only span, then either Label (through AddLabel, optionally inside MudHidden) or
 * ChildContent. Captured unmatched attributes are written before the explicit parameters.
 */
using System.ComponentModel;
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Rendering;
using Landeza.Client.SharedComponents.Models;
using MudBlazor;

namespace Landeza.Client.SharedComponents.Components.Atoms;

public class SButtonLink : ComponentBase
{
    [Parameter] public RenderFragment? ChildContent { get; set; }
    /// <summary>Text alternatiu mostrat només per a lectors de pantalla (sr-only), sense visualització en pantalla.</summary>
    [Parameter] public string? SrLabel { get; set; }
    [Parameter] public string? Label { get; set; }
    [Parameter] public string? Href { get; set; }
    [Parameter] public LinkTarget Target { get; set; } = LinkTarget.DefaultSelf;
    [Parameter] public LinkType Type { get; set; } = LinkType.Default;
    [Parameter] public string? LeftIcon { get; set; }
    [Parameter] public string? RightIcon { get; set; }
    [Parameter] public string? LabelCss { get; set; }
    [Parameter] public string? CssClass { get; set; }
    [Parameter] public string? Style { get; set; }
    [Parameter] public bool HideLabelInMobile { get; set; }
    [Parameter] public bool IsDisabled { get; set; }
    [Parameter] public bool FullWidth { get; set; }
    [Parameter] public bool DropShadow { get; set; }
    /// <summary>Explicit stick style; overrides the EdgeStick placement seam. Default None defers to EdgeStick.</summary>
    [Parameter] public StickStyleEnum StickStyle { get; set; } = StickStyleEnum.None;
    [Parameter] public StickStyleEnum? StickStyleMobile { get; set; }
    /// <summary>Placement-driven stick seam set by a parent. StickStyle (when non-None) takes precedence.</summary>
    [CascadingParameter(Name = "EdgeStick")] public StickStyleEnum? EdgeStick { get; set; }

    /// <summary>
    /// An explicit StickStyle wins, and the cascaded EdgeStick only applies while StickStyle is
    /// left at None. A missing cascade falls back to None.
    /// </summary>
    private StickStyleEnum EffectiveStick => StickStyle != StickStyleEnum.None ? StickStyle : EdgeStick ?? StickStyleEnum.None;

    /// <summary>
    /// Trim drops the joining space when either side is empty, so an empty stick class with a null
    /// CssClass gives "" rather than " ".
    /// </summary>
    private string ComposedClass => (Stick.Css(EffectiveStick, StickStyleMobile) + " " + CssClass).Trim();

    [Parameter(CaptureUnmatchedValues = true)]
    [EditorBrowsable(EditorBrowsableState.Never)]
    public Dictionary<string, object> Attributes { get; set; } = new();

    [Parameter] public Variant BtnVariant { get; set; } = MudC.BtnVariant;
    [Parameter] public Color BtnColor { get; set; } = MudC.BtnColor;
    [Parameter] public Size BtnSize { get; set; } = MudC.BtnSize;

    private string? TargetString => Target == LinkTarget.Blank ? "_blank" : null;
    private string? HrefString => HrefFor(Type, Href);

    /// <summary>
    /// Prefixes the scheme for the special link types. For example, Tel with "123" gives "tel:123",
    /// and a null href with Tel gives "tel:". Default passes href through unchanged, null included.
    /// </summary>
    public static string? HrefFor(LinkType type, string? href) => type switch
    {
        LinkType.Tel => $"tel:{href}",
        LinkType.MailTo => $"mailto:{href}",
        LinkType.Sms => $"sms:{href}",
        LinkType.JavaScript => $"javascript:{href}",
        _ => href
    };

    protected override void BuildRenderTree(RenderTreeBuilder builder)
    {
        builder.OpenComponent<MudButton>(0);
        // Attributes come first so that the explicit parameters below, added later under the same
        // names, take precedence over captured ones.
        builder.AddMultipleAttributes(1, Attributes);
        builder.AddComponentParameter(2, "Href", HrefString);
        builder.AddComponentParameter(3, "Target", TargetString);
        builder.AddComponentParameter(4, "Variant", BtnVariant);
        builder.AddComponentParameter(5, "Color", BtnColor);
        builder.AddComponentParameter(6, "Size", BtnSize);
        builder.AddComponentParameter(7, "StartIcon", LeftIcon);
        builder.AddComponentParameter(8, "EndIcon", RightIcon);
        builder.AddComponentParameter(9, "FullWidth", FullWidth);
        builder.AddComponentParameter(10, "DropShadow", DropShadow);
        builder.AddComponentParameter(11, "Disabled", IsDisabled);
        builder.AddComponentParameter(12, "Class", ComposedClass);
        builder.AddComponentParameter(13, "Style", Style);
        // Falls back to Label only when SrLabel is null. An empty SrLabel becomes an empty title
        // yet skips the sr-only span below.
        builder.AddComponentParameter(14, "title", SrLabel ?? Label);
        builder.AddAttribute(15, "ChildContent", (RenderFragment)BuildButtonContent);
        builder.CloseComponent();
    }

    private void BuildButtonContent(RenderTreeBuilder builder)
    {
        if (!string.IsNullOrEmpty(SrLabel))
        {
            builder.OpenElement(16, "span");
            builder.AddAttribute(17, "class", "tw:sr-only");
            builder.AddContent(18, SrLabel);
            builder.CloseElement();
        }

        // Label wins over ChildContent whenever it is non-null, even if empty, and ChildContent is
        // then not rendered.
        if (Label != null)
        {
            if (HideLabelInMobile)
            {
                builder.OpenComponent<MudHidden>(19);
                builder.AddComponentParameter(20, "Breakpoint", Breakpoint.SmAndDown);
                // Each AddLabel call takes three consecutive sequence numbers. The two branches
                // use 22 to 24 and 25 to 27, and the ChildContent branch starts at 28, which keeps
                // the diff from matching frames of different branches.
                builder.AddAttribute(21, "ChildContent", (RenderFragment)(hidden => AddLabel(hidden, 22)));
                builder.CloseComponent();
            }
            else
            {
                AddLabel(builder, 25);
            }
        }
        else if (ChildContent != null)
        {
            builder.OpenElement(28, "span");
            builder.AddAttribute(29, "class", "tw:leading-tight");
            builder.AddContent(30, ChildContent);
            builder.CloseElement();
        }
    }

    /// <summary>
    /// LabelCss is appended after the fixed classes, and a null LabelCss leaves a trailing space.
    /// </summary>
    private void AddLabel(RenderTreeBuilder builder, int sequence)
    {
        builder.OpenElement(sequence, "span");
        builder.AddAttribute(sequence + 1, "class", "tw:break-normal tw:leading-tight tw:text-left " + LabelCss);
        builder.AddContent(sequence + 2, Label);
        builder.CloseElement();
    }

    public enum LinkTarget
    {
        DefaultSelf = 0,
        Blank = 1
    }

    public enum LinkType
    {
        Default = 0,
        Tel = 1,
        MailTo = 2,
        Sms = 3,
        JavaScript = 4
    }
}
