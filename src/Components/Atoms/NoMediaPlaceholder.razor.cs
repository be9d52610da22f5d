/*
 * Renders a centred paragraph holding a visually hidden label and a fa-stack of two decorative
 * icons: the IconCss icon and a ban icon, passed through FA.Stacked with 1 and 2 respectively.
 */
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Rendering;
using Landeza.Shared;

namespace Landeza.Client.SharedComponents.Components.Atoms
{
    /**
     * Placeholder for a gallery without media: a stacked icon crossed by a ban icon, with a
     * screen-reader-only label.
     */
    public class NoMediaPlaceholder : LocalizableComponentBase
    {
        [Parameter]
        public string SrText { get; set; }

        [Parameter]
        public string Class { get; set; } = "tw:w-24 tw:mx-auto tw:aspect-square";

        [Parameter]
        public string IconCss { get; set; } = "fasr fa-camera fa-fw ";

        [Parameter]
        public bool Large { get; set; } = true;

        protected override void BuildRenderTree(RenderTreeBuilder builder)
        {
            builder.OpenElement(0, "p");
            // Class is appended after the fixed flex and colour classes, so setting it replaces
            // only the default sizing and keeps the centring.
            builder.AddAttribute(1, "class", "tw:flex tw:items-center tw:justify-center tw:text-on-surface-variant " + Class);

            builder.OpenElement(2, "span");
            builder.AddAttribute(3, "class", "tw:sr-only");
            // SrText is used whenever it is not null, even when empty; only null falls back to the
            // localized default.
            builder.AddContent(4, SrText ?? (string)Localizer["No images"]);
            builder.CloseElement();
            builder.AddMarkupContent(5, "\n\t");

            builder.OpenElement(6, "span");
            // With Large false the class ends in a trailing space and carries no size modifier.
            builder.AddAttribute(7, "class", "fa-stack " + (Large ? "fa-2x" : string.Empty));

            builder.OpenElement(8, "i");
            builder.AddAttribute(9, "aria-hidden", "true");
            builder.AddAttribute(10, "class", FA.Stacked(IconCss, 1));
            builder.CloseElement();
            builder.AddMarkupContent(11, "\n\t\t");

            builder.OpenElement(12, "i");
            builder.AddAttribute(13, "aria-hidden", "true");
            // The ban icon is always the same, so only the underlying icon can be changed through
            // IconCss.
            builder.AddAttribute(14, "class", FA.Stacked("fasr fa-ban fa-fw ", 2));
            builder.CloseElement();

            builder.CloseElement();
            builder.CloseElement();
        }
    }
}
