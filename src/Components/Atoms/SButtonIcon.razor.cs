using System.Collections.Generic;
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Web;
using MudBlazor;
using Landeza.Client.SharedComponents.Models;

namespace Landeza.Client.SharedComponents.Components.Atoms
{
    /// <summary>
    /// Small wrapper about MudBlazor MudIconButton for conveniance.
    /// </summary>
    public partial class SButtonIcon : ComponentBase
    {
        /// <summary>
        /// Label for Screen Readers
        /// It will be used in title a=an aria-label.
        /// </summary>
        [Parameter]
        public string SrLabel { get; set; }

        /// <summary>
        /// The icon to use for the button, as a CSS class, in the Font Awesome "fasr fa-square fa-fw " format.
        /// </summary>
        [Parameter]
        public string IconCss { get; set; }

        /// <summary>
        /// Whether this button sits at the edge of an <see cref="SButtonGroup"/> container. Overrides any cascaded
        /// group edge.
        /// </summary>
        [Parameter]
        public StickStyleEnum StickStyle { get; set; }

        /// <summary>
        /// Optional mobile override of <see cref="StickStyle"/>.
        /// </summary>
        [Parameter]
        public StickStyleEnum? StickStyleMobile { get; set; }

        /// <summary>
        /// Edge side inherited from an enclosing <see cref="SButtonGroup"/>, when the button isn't given its own
        /// <see cref="StickStyle"/>.
        /// </summary>
        [CascadingParameter(Name = "EdgeStick")]
        public StickStyleEnum? EdgeStick { get; set; }

        /// <summary>
        /// An explicit StickStyle other than None overrides the group's cascaded edge; with neither
        /// set, the button renders with the enum's default value. SButtonIconLink passes its own
        /// StickStyle through to this component, so a link inside a group follows the same rule: a
        /// non-None StickStyle on the link beats the group edge.
        /// </summary>
        private StickStyleEnum EffectiveStick => StickStyle != StickStyleEnum.None ? StickStyle : EdgeStick.GetValueOrDefault();

        // "s-icon-button" sets the shared square footprint used by buttons and anchors alike, so this component and
        // SButtonIconLink line up; Stick.Css still squares the corners on the stuck side.
        private string ComposedClass => ("s-icon-button " + Stick.Css(EffectiveStick, StickStyleMobile) + " " + Class).Trim();

        /// <summary>
        /// Type of the button, as for an html button element: submit, reset or button.
        /// </summary>
        [Parameter]
        public ButtonType BtnType { get; set; }

        /// <summary>
        /// The variant to use, text, outlined or filled.
        /// </summary>
        [Parameter]
        public Variant BtnVariant { get; set; } = MudC.BtnVariant;

        /// <summary>
        /// The color of the button. It supports the theme colors.
        /// </summary>
        [Parameter]
        public Color BtnColor { get; set; } = MudC.BtnColor;

        /// <summary>
        /// The Size of the button.
        /// </summary>
        [Parameter]
        public Size BtnSize { get; set; } = MudC.BtnSize;

        /// <summary>
        /// If true, the ripple effect is shown on click.
        /// </summary>
        [Parameter]
        public bool Ripple { get; set; }

        /// <summary>
        /// Callback fired when the button is clicked.
        /// </summary>
        [Parameter]
        public EventCallback<MouseEventArgs> OnClick { get; set; }

        /// <summary>
        /// Href of the button.
        /// </summary>
        [Parameter]
        public string Href { get; set; }

        /// <summary>
        /// Target of the href (like _blank).
        /// </summary>
        [Parameter]
        public string Target { get; set; }

        /// <summary>
        /// Set to true to disable the button.
        /// </summary>
        [Parameter]
        public bool Disabled { get; set; }

        /// <summary>
        /// Custom Css of the button.
        /// </summary>
        [Parameter]
        public string Class { get; set; }

        /// <summary>
        /// Custom Css style of the button.
        /// </summary>
        [Parameter]
        public string Style { get; set; }

        /// <summary>
        /// Reference of the MudIconButton.
        /// </summary>
        public MudIconButton Ref { get; private set; }

        /// <summary>
        /// Any other html attributes to apply to the button.
        /// </summary>
        [Parameter(CaptureUnmatchedValues = true)]
        [System.ComponentModel.EditorBrowsable(System.ComponentModel.EditorBrowsableState.Never)]
        public Dictionary<string, object> Attributes { get; set; } = new Dictionary<string, object>();
    }
}
