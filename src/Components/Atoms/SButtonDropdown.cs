/*
 * Renders a MudMenu whose activator is either an SButtonIcon or an SButton, with the caller's
 * DropdownItems as the menu content. Clicking the activator calls the menu context's ToggleAsync.
 * The menu's OpenChanged event then updates IsOpen and reports it through IsOpenChanged. IsOpen in
 * turn drives the Open parameter, the chevron on the SButton activator, and aria-expanded on the
 * icon activator.
 */
using System;
using System.Threading.Tasks;
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Rendering;
using Microsoft.AspNetCore.Components.Web;
using MudBlazor;
using Landeza.Client.SharedComponents.Helpers;
using Landeza.Client.SharedComponents.Models;
using Landeza.Shared;

namespace Landeza.Client.SharedComponents.Components.Atoms;

/// <summary>
/// IsOpen is bound two-way through IsOpenChanged: the menu's OpenChanged writes the local property
/// and passes the new value on, so a parent binding sees menu-driven changes.
/// </summary>
public class SButtonDropdown : ComponentBase
{
    [Parameter] public bool IsOpen { get; set; }
    [Parameter] public EventCallback<bool> IsOpenChanged { get; set; }

    [Parameter] public bool IsIconButton { get; set; } = false;
    [Parameter] public bool HideLabelInMobile { get; set; }

    [Parameter] public string ButtonLabel { get; set; }
    [Parameter] public string LeftIconCss { get; set; }
    [Parameter] public string ButtonCss { get; set; }
    [Parameter] public bool Disabled { get; set; }
    [Parameter] public string Title { get; set; }

    /// <summary>
    /// Chooses an up chevron while the menu is open and a down chevron while it is closed. The
    /// choice goes through SUtility.IfTrueThen together with IsIconButton and null.
    /// </summary>
    private string rightIconCss => SUtility.IfTrueThen<string>(IsIconButton, null, IsOpen ? "fasr fa-chevron-up fa-fw " : "fasr fa-chevron-down fa-fw ");

    [Parameter] public RenderFragment DropdownItems { get; set; }

    [Parameter] public Variant BtnVariant { get; set; } = MudC.BtnVariant;
    [Parameter] public Color BtnColor { get; set; } = MudC.BtnColor;
    [Parameter] public Size BtnSize { get; set; } = MudC.BtnSize;

    [Parameter] public StickStyleEnum StickStyle { get; set; }
    [Parameter] public StickStyleEnum? StickStyleMobile { get; set; }

    protected override void BuildRenderTree(RenderTreeBuilder builder)
    {
        builder.OpenComponent<MudMenu>(0);
        // Anchoring the activator's bottom-right corner to the popover's top-right corner drops
        // the menu below the button, aligned to its right edge.
        builder.AddComponentParameter(1, "AnchorOrigin", Origin.BottomRight);
        builder.AddComponentParameter(2, "TransformOrigin", Origin.TopRight);
        builder.AddComponentParameter(3, "Dense", true);
        builder.AddComponentParameter(4, "PopoverClass", "surface-card tw:w-56 tw:overflow-hidden tw:shadow-ambient");
        builder.AddComponentParameter(5, "Class", "tw:inline-block");
        builder.AddComponentParameter(6, "Open", IsOpen);
        // IsOpen is assigned before the callback runs. The chevron and aria-expanded therefore
        // follow the menu's state on the next render even when no parent handles IsOpenChanged.
        builder.AddComponentParameter(7, "OpenChanged", EventCallback.Factory.Create<bool>(this, (Func<bool, Task>)(value => IsOpenChanged.InvokeAsync(IsOpen = value))));
        builder.AddAttribute(8, "ActivatorContent", (RenderFragment<MenuContext>)(context => activator =>
        {
            // A single callback built from the MenuContext's ToggleAsync is shared by both
            // activator forms, so either one opens and closes the same menu.
            var toggle = EventCallback.Factory.Create<MouseEventArgs>(this, new Func<MouseEventArgs, Task>(context.ToggleAsync));

            if (IsIconButton)
            {
                // SrLabel falls back from Title to ButtonLabel. No chevron is passed in this form.
                activator.OpenComponent<SButtonIcon>(9);
                activator.AddComponentParameter(10, "SrLabel", Title ?? ButtonLabel);
                activator.AddComponentParameter(11, "IconCss", LeftIconCss);
                activator.AddComponentParameter(12, "BtnVariant", BtnVariant);
                activator.AddComponentParameter(13, "BtnColor", BtnColor);
                activator.AddComponentParameter(14, "BtnSize", BtnSize);
                activator.AddComponentParameter(15, "Disabled", Disabled);
                activator.AddComponentParameter(16, "StickStyle", StickStyle);
                activator.AddComponentParameter(17, "StickStyleMobile", StickStyleMobile);
                activator.AddComponentParameter(18, "Class", ButtonCss);
                activator.AddComponentParameter(19, "aria-haspopup", "menu");
                // bool.ToString gives "True" or "False", so it is lowercased to the "true" or
                // "false" that aria-expanded expects.
                activator.AddComponentParameter(20, "aria-expanded", IsOpen.ToString().ToLowerInvariant());
                activator.AddComponentParameter(21, "OnClick", toggle);
                activator.CloseComponent();
                return;
            }

            // The SButton activator gets the chevron as its RightIcon. When HideLabelInMobile is
            // set and LeftIconCss is null, SButton's icon-only mobile form falls back to this
            // chevron as its icon.
            activator.OpenComponent<SButton>(22);
            activator.AddComponentParameter(23, "Label", ButtonLabel);
            activator.AddComponentParameter(24, "Title", Title);
            activator.AddComponentParameter(25, "BtnVariant", BtnVariant);
            activator.AddComponentParameter(26, "BtnColor", BtnColor);
            activator.AddComponentParameter(27, "BtnSize", BtnSize);
            activator.AddComponentParameter(28, "Disabled", Disabled);
            activator.AddComponentParameter(29, "StickStyle", StickStyle);
            activator.AddComponentParameter(30, "StickStyleMobile", StickStyleMobile);
            activator.AddComponentParameter(31, "LeftIcon", LeftIconCss);
            activator.AddComponentParameter(32, "HideLabelInMobile", HideLabelInMobile);
            activator.AddComponentParameter(33, "Class", ButtonCss);
            activator.AddComponentParameter(34, "RightIcon", rightIconCss);
            activator.AddComponentParameter(35, "OnClick", toggle);
            activator.CloseComponent();
        }));
        builder.AddAttribute(36, "ChildContent", (RenderFragment)(items =>
        {
            // DropdownItems is rendered unchanged as the menu's child content.
            items.AddContent(37, DropdownItems);
        }));
        builder.CloseComponent();
    }
}
