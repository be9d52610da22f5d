/*
 * Renders a single div around the child content, with classes built from edge-hang, a top or
 * bottom side class, an optional inset class, BodyCss and Class.
 */
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Rendering;
using Landeza.Client.SharedComponents.Helpers;

namespace Landeza.Client.SharedComponents.Components.Atoms
{
    /**
     * A panel hung from the top or bottom edge, optionally inset.
     */
    public class SAttached : ComponentBase
    {
        [Parameter]
        public RenderFragment ChildContent { get; set; }

        [Parameter]
        public string Class { get; set; }

        [Parameter]
        public EdgeSide Side { get; set; } = EdgeSide.Top;

        [Parameter]
        public bool Inset { get; set; } = true;

        [Parameter]
        public string BodyCss { get; set; } = "tw:px-3 tw:py-2";

        /// <summary>
        /// Any Side other than Bottom gives the top class.
        /// </summary>
        private string SideCss => Side == EdgeSide.Bottom ? "edge-hang-bottom" : "edge-hang-top";

        protected override void BuildRenderTree(RenderTreeBuilder builder)
        {
            builder.OpenElement(0, "div");
            // Parts are joined with single spaces in a fixed order, so empty parts leave stray
            // spaces; setting BodyCss replaces the default padding rather than adding to it.
            builder.AddAttribute(1, "class", "edge-hang " + SideCss + " " + SUtility.IfTrueThen<string>(Inset, "edge-inset", null) + " " + BodyCss + " " + Class);
            builder.AddContent(2, ChildContent);
            builder.CloseElement();
        }
    }
}
