/*
 * Lays out a flex row made of a growing text column, with an h2 title and an optional subtitle
 * paragraph, followed by a non-shrinking actions column when actions are given. IsHidden returns
 * before any element is opened, so the component then adds no markup at all.
 */
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Rendering;

namespace Landeza.Client.SharedComponents.Components.Atoms
{
    /**
     * Page heading: a title (with optional icon) over an optional subtitle, with optional action
     * buttons on the right. Renders nothing when hidden.
     */
    public class PageDescription : ComponentBase
    {
        [Parameter]
        public string Title { get; set; }

        [Parameter]
        public string SubTitle { get; set; }

        [Parameter]
        public string ContainerCss { get; set; }

        [Parameter]
        public bool IsHidden { get; set; }

        [Parameter]
        public RenderFragment TitleIcon { get; set; }

        [Parameter]
        public RenderFragment Actions { get; set; }

        protected override void BuildRenderTree(RenderTreeBuilder builder)
        {
            if (IsHidden)
            {
                return;
            }

            builder.OpenElement(0, "div");
            // ContainerCss is appended to the base classes; when it is null the concatenation
            // leaves only a trailing space.
            builder.AddAttribute(1, "class", "tw:flex tw:items-start tw:gap-3 tw:w-full " + ContainerCss);

            builder.OpenElement(2, "div");
            // min-w-0 lets this flex child shrink below its content width, so a long title wraps
            // instead of pushing the actions out of the row.
            builder.AddAttribute(3, "class", "tw:flex-1 tw:min-w-0");

            builder.OpenElement(4, "h2");
            builder.AddAttribute(5, "class", "tw:text-lg tw:md:text-xl tw:font-bold tw:tracking-tight tw:leading-tight");
            if (TitleIcon != null)
            {
                // The icon fragment renders inline inside the h2, before the title text.
                builder.AddContent(6, TitleIcon);
            }
            builder.AddContent(7, Title);
            builder.CloseElement();

            // Only null hides the subtitle; an empty string still renders an empty paragraph.
            if (SubTitle != null)
            {
                builder.OpenElement(8, "p");
                builder.AddAttribute(9, "class", "tw:text-xs tw:md:text-sm tw:text-on-surface-variant tw:leading-tight");
                builder.AddContent(10, SubTitle);
                builder.CloseElement();
            }

            builder.CloseElement();

            // Without Actions the text column is the only child and fills the row through flex-1.
            if (Actions != null)
            {
                builder.OpenElement(11, "div");
                builder.AddAttribute(12, "class", "tw:flex tw:items-center tw:gap-2 tw:shrink-0");
                builder.AddContent(13, Actions);
                builder.CloseElement();
            }

            builder.CloseElement();
        }
    }
}
