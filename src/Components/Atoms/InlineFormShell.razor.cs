/*
 * Wraps form content in an outer div and a panel div around a MudCollapse whose Expanded follows
 * IsOpen, and RenderBody chooses the inner framing. Each parameter set reports to the cascaded
 * state whether this shell is an open sheet with a close handler, and Dispose reports false.
 * RequestClose lets whoever holds that registration fire OnClose. Sheet and IsOpen together drive
 * the sheet class, the dialog ARIA attributes and the registration, so all three change in step.
 */
using System;
using System.Threading.Tasks;
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Rendering;
using MudBlazor;
using Landeza.Client.SharedComponents.Helpers;

namespace Landeza.Client.SharedComponents.Components.Atoms
{
    /**
     * Collapsible shell around an inline create/edit form. With a title or actions it renders inside
     * an EdgeCard, otherwise inside a plain card (or bare when not framed). While open as a sheet it
     * registers with the cascaded state so it can be closed from outside; on phones an open sheet is
     * announced as a modal dialog.
     */
    public class InlineFormShell : ComponentBase, IDisposable
    {
        [CascadingParameter]
        private CascadingState CascadingState { get; set; }

        [Parameter]
        public bool IsOpen { get; set; }

        [Parameter]
        public EventCallback OnClose { get; set; }

        [Parameter]
        public bool StickyInList { get; set; }

        [Parameter]
        public string Title { get; set; }

        [Parameter]
        public string TitleIcon { get; set; }

        [Parameter]
        public RenderFragment Actions { get; set; }

        [Parameter]
        public string ContainerCss { get; set; }

        [Parameter]
        public RenderFragment ChildContent { get; set; }

        [Parameter]
        public bool Sheet { get; set; } = true;

        [Parameter]
        public bool Framed { get; set; } = true;

        /// <summary>
        /// True only when both Sheet and IsOpen are true; for example IsOpen true with Sheet false
        /// yields no sheet class, no dialog role and no registration.
        /// </summary>
        private bool IsSheetOpen => Sheet && IsOpen;

        /// <summary>
        /// A missing cascaded state counts as not a phone, so without it the shell never renders as
        /// a dialog.
        /// </summary>
        private bool IsDialog => IsSheetOpen && (CascadingState?.IsPhone ?? false);

        private string StickyCss
        {
            get
            {
                if (!StickyInList)
                {
                    return string.Empty;
                }

                // Sheets stick only from the md breakpoint up, because of the tw:md: prefix, while
                // non-sheets stick at every width; both use top-0 and z-10.
                return Sheet ? "tw:md:sticky tw:md:top-0 tw:md:z-10" : "tw:sticky tw:top-0 tw:z-10";
            }
        }

        /// <summary>
        /// Parts are joined with single spaces in the order sticky, sheet, container, so empty
        /// parts leave stray spaces in the class string.
        /// </summary>
        private string ShellCss => $"{StickyCss} {SUtility.IfTrueThen<string>(IsSheetOpen, "s-sheet", null)} {ContainerCss}";

        /// <summary>
        /// Used only when Title is not blank, as RenderBody checks; the optional icon comes before
        /// the text and is hidden from assistive technology.
        /// </summary>
        private RenderFragment TitleFragment => builder =>
        {
            if (!string.IsNullOrWhiteSpace(TitleIcon))
            {
                builder.OpenElement(21, "i");
                builder.AddAttribute(22, "aria-hidden", "true");
                builder.AddAttribute(23, "class", TitleIcon);
                builder.CloseElement();
            }

            builder.OpenElement(24, "span");
            builder.AddAttribute(25, "class", "tw:min-w-0");
            builder.AddContent(26, Title);
            builder.CloseElement();
        };

        protected override void OnParametersSet()
        {
            // Passes true only while the sheet is open and OnClose is bound, so closing the form
            // or dropping the handler reports false on the next parameter set.
            CascadingState?.TrackSheet(this, IsSheetOpen && OnClose.HasDelegate);
        }

        public Task RequestClose()
        {
            // With no delegate bound, EventCallback.InvokeAsync completes without doing anything.
            return OnClose.InvokeAsync();
        }

        public void Dispose()
        {
            // Reports false for this instance on teardown, the same value sent when the sheet
            // closes.
            CascadingState?.TrackSheet(this, false);
        }

        protected override void BuildRenderTree(RenderTreeBuilder builder)
        {
            // Read once so that role, aria-modal and aria-label agree within a single render.
            var isDialog = IsDialog;

            builder.OpenElement(0, "div");
            builder.AddAttribute(1, "class", ShellCss);
            // Blazor leaves out attributes whose value is null, so when the shell is off a phone
            // or closed the div carries no dialog semantics.
            builder.AddAttribute(2, "role", isDialog ? "dialog" : null);
            builder.AddAttribute(3, "aria-modal", isDialog ? "true" : null);
            // The label is set only for dialogs with a non-blank Title, so a dialog without a
            // title gets no aria-label.
            builder.AddAttribute(4, "aria-label", isDialog && !string.IsNullOrWhiteSpace(Title) ? Title : null);

            builder.OpenElement(5, "div");
            builder.AddAttribute(6, "class", "s-sheet-panel");

            builder.OpenComponent<MudCollapse>(7);
            // Expanded follows IsOpen whatever Sheet is, so shells that are not sheets still
            // collapse.
            builder.AddComponentParameter(8, "Expanded", IsOpen);
            builder.AddAttribute(9, "ChildContent", (RenderFragment)RenderBody);
            builder.CloseComponent();

            builder.CloseElement();
            builder.CloseElement();
        }

        private void RenderBody(RenderTreeBuilder builder)
        {
            // Title or Actions take precedence over Framed; for example, Framed false with a Title
            // still renders an EdgeCard.
            if (!string.IsNullOrWhiteSpace(Title) || Actions != null)
            {
                builder.OpenComponent<EdgeCard>(10);
                builder.AddComponentParameter(11, "TopLeftTag", "h3");
                // A blank Title combined with Actions passes null here, so the card shows only the
                // bottom-right actions.
                builder.AddComponentParameter(12, "TopLeft", string.IsNullOrWhiteSpace(Title) ? null : TitleFragment);
                builder.AddComponentParameter(13, "BottomRight", Actions);
                builder.AddComponentParameter(14, "BodyCss", "tw:py-2 tw:md:py-3");
                builder.AddAttribute(15, "ChildContent", (RenderFragment)(inner => inner.AddContent(16, ChildContent)));
                builder.CloseComponent();
                return;
            }

            if (Framed)
            {
                builder.OpenElement(17, "div");
                builder.AddAttribute(18, "class", "surface-card tw:overflow-hidden");
                builder.AddContent(19, ChildContent);
                builder.CloseElement();
                return;
            }

            // With no title, no actions and no frame, the content sits directly inside the
            // collapse.
            builder.AddContent(20, ChildContent);
        }
    }
}
