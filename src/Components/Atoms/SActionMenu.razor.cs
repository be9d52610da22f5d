/*
 * Forwards its parameters to an SButtonDropdown set up as an icon-only button with an ellipsis
 * icon, so callers supply only the menu items as child content. Variant defaults to Outlined,
 * colour and size take the MudC defaults, and Class is applied to the button itself.
 */
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Rendering;
using MudBlazor;
using Landeza.Client.SharedComponents.Models;

namespace Landeza.Client.SharedComponents.Components.Atoms
{
    /**
     * The "more" action menu on a list row: an icon-only dropdown button with a vertical ellipsis,
     * whose items are the child content. `StickStyle` and `StickStyleMobile` are passed on to the
     * dropdown.
     */
    public class SActionMenu : LocalizableComponentBase
    {
        [Parameter]
        public RenderFragment ChildContent { get; set; }

        [Parameter]
        public string Label { get; set; }

        [Parameter]
        public bool Disabled { get; set; }

        [Parameter]
        public StickStyleEnum StickStyle { get; set; }

        [Parameter]
        public StickStyleEnum? StickStyleMobile { get; set; }

        [Parameter]
        public string Class { get; set; }

        [Parameter]
        public Variant BtnVariant { get; set; } = Variant.Outlined;

        [Parameter]
        public Color BtnColor { get; set; } = MudC.BtnColor;

        [Parameter]
        public Size BtnSize { get; set; } = MudC.BtnSize;

        protected override void BuildRenderTree(RenderTreeBuilder builder)
        {
            builder.OpenComponent<SButtonDropdown>(0);
            builder.AddComponentParameter(1, "IsIconButton", true);
            builder.AddComponentParameter(2, "LeftIconCss", "fasr fa-ellipsis-vertical fa-fw ");
            // A null Label falls back to the localized "More actions" text, while an empty Label
            // is passed through unchanged.
            builder.AddComponentParameter(3, "ButtonLabel", Label ?? Localizer["More actions"].ToString());
            builder.AddComponentParameter(4, "BtnVariant", BtnVariant);
            builder.AddComponentParameter(5, "BtnColor", BtnColor);
            builder.AddComponentParameter(6, "BtnSize", BtnSize);
            builder.AddComponentParameter(7, "Disabled", Disabled);
            builder.AddComponentParameter(8, "StickStyle", StickStyle);
            // Passed even when null, which leaves the dropdown to decide what a missing mobile
            // style means.
            builder.AddComponentParameter(9, "StickStyleMobile", StickStyleMobile);
            builder.AddComponentParameter(10, "ButtonCss", Class);
            // Wrapping ChildContent in a new fragment means the dropdown always receives a
            // non-null fragment; with no child content it simply renders nothing inside.
            builder.AddAttribute(11, "DropdownItems", (RenderFragment)(items => items.AddContent(12, ChildContent)));
            builder.CloseComponent();
        }
    }
}
