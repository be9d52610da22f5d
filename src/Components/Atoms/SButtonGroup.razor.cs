using Microsoft.AspNetCore.Components;

namespace Landeza.Client.SharedComponents.Components.Atoms
{
    /// <summary>
    /// Groups several buttons in a "joined" strip, and cascades the chosen edge to the child buttons so they render
    /// the matching edge style.
    /// </summary>
    public partial class SButtonGroup : ComponentBase
    {
        /// <summary>
        /// The buttons - typically <see cref="SButtonIcon"/>/<see cref="SButtonIconLink"/> instances, not MudBlazor's
        /// own - laid out inside the group.
        /// </summary>
        [Parameter]
        public RenderFragment ChildContent { get; set; }

        /// <summary>
        /// Which edge of the parent these buttons sit along: <see cref="EdgeSide.Top"/> for a topbar/menu
        /// strip, or <see cref="EdgeSide.Bottom"/> for one anchored to the bottom of a sheet or dialog. A
        /// <see cref="EdgeSide.None"/> (default) renders the group without any edge.
        /// </summary>
        [Parameter]
        public EdgeSide Edge { get; set; }

        /// <summary>Accessible label for screen readers.</summary>
        [Parameter]
        public string AriaLabel { get; set; }

        /// <summary>Custom Css applied to the joined strip itself rather than to an individual button.</summary>
        [Parameter]
        public string Class { get; set; }

        // The stuck edge follows the chosen side: the strip's top edge for Top, its bottom edge for Bottom.
        private StickStyleEnum? EdgeStick => Edge == EdgeSide.Top ? StickStyleEnum.Top : StickStyleEnum.Bottom;

        /// <summary>
        /// Any Edge other than Top falls to the bottom class, so None would also yield
        /// "s-joined-bottom" here and EdgeStick above would yield Bottom. The markup only reads EdgeCss
        /// and cascades EdgeStick when Edge is not None, which keeps that fallback from ever reaching
        /// the page.
        /// </summary>
        private string EdgeCss => Edge == EdgeSide.Top ? "s-joined-top" : "s-joined-bottom";
    }
}
