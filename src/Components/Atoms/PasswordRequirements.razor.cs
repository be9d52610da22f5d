/*
 * Renders a small unordered list of two localized lines stating password rules; it only displays
 * text and checks no input.
 */
using Microsoft.AspNetCore.Components.Rendering;

namespace Landeza.Client.SharedComponents.Components.Atoms
{
    /**
     * Password complexity hint: a short list of the rules a password must meet.
     */
    public class PasswordRequirements : LocalizableComponentBase
    {
        protected override void BuildRenderTree(RenderTreeBuilder builder)
        {
            builder.OpenElement(0, "ul");
            builder.AddAttribute(1, "class", "tw:flex tw:flex-col tw:gap-1 tw:text-xs tw:text-on-surface-variant");

            builder.OpenElement(2, "li");
            // 7 and 128 fill the {0} and {1} placeholders, so changing them here changes only the
            // displayed text.
            builder.AddContent(3, (string)Localizer["Between {0} and {1} characters", 7, 128]);
            builder.CloseElement();
            builder.AddMarkupContent(4, "\n\t");

            builder.OpenElement(5, "li");
            builder.AddContent(6, (string)Localizer["At least one upper-case and one lower-case letter, no spaces"]);
            builder.CloseElement();

            builder.CloseElement();
        }
    }
}
