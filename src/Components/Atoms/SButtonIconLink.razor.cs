using System.Collections.Generic;
using Microsoft.AspNetCore.Components;
using MudBlazor;
using Landeza.Client.SharedComponents.Models;

namespace Landeza.Client.SharedComponents.Components.Atoms
{
    /// <summary>
    /// Small wrapper about MudIconButton to create link with the correct behaviour (SPA mode, open in new tab or default).
    /// It renders an <see cref="SButtonIcon"/> with an href, so an icon <i>link</i> (e.g. an app-launcher icon
    /// pointing to a URL) and an icon <i>button</i> look alike.
    /// </summary>
    public partial class SButtonIconLink : ComponentBase
    {
        /// <summary>
        /// Label for Screen Readers
        /// It will be used in title a=an aria-label.
        /// </summary>
        [Parameter]
        public string SrLabel { get; set; }

        /// <summary>
        /// The URL to send the user to when clicked, like "clients".
        /// </summary>
        [Parameter]
        public string Href { get; set; }

        /// <summary>
        /// Icon to use for the button, as a CSS class, in the Font Awesome "fasr fa-square fa-fw " format.
        /// </summary>
        [Parameter]
        public string IconCss { get; set; }

        /// <summary>
        /// Custom Css for the underlying anchor.
        /// </summary>
        [Parameter]
        public string CssClass { get; set; }

        /// <summary>
        /// Whether the link should be disabled or not.
        /// </summary>
        [Parameter]
        public bool IsDisabled { get; set; }

        /// <summary>
        /// Define the target destination of the link (current or new tab).
        /// </summary>
        [Parameter]
        public SButtonLink.LinkTarget Target { get; set; }

        /// <summary>
        /// Define the type of link (type the destination URL here).
        /// Default leaves it as it is; Tel, MailTo, Sms and JavaScript put their scheme before it.
        /// </summary>
        [Parameter]
        public SButtonLink.LinkType Type { get; set; }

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
        /// SButtonLink.HrefFor builds the final address from the link type and the raw Href, so
        /// callers give only the destination, such as "clients", and the type decides the form it
        /// takes. Href is passed to SButtonIcon after this mapping, never in its raw form.
        /// </summary>
        private string HrefString => SButtonLink.HrefFor(Type, Href);

        /// <summary>
        /// Only the Blank target produces "_blank". Every other value yields null, so no explicit
        /// target is passed and the link opens in the current tab. The value goes to SButtonIcon,
        /// which hands it on to MudIconButton.
        /// </summary>
        private string TargetString => Target == SButtonLink.LinkTarget.Blank ? "_blank" : null;

        /// <summary>
        /// Any other attributes to apply to the button.
        /// </summary>
        [Parameter(CaptureUnmatchedValues = true)]
        public Dictionary<string, object> Attributes { get; set; } = new Dictionary<string, object>();

        /// <summary>
        /// Variant of the underlying button. If you are combining buttons, it might look better to use text buttons.
        /// </summary>
        [Parameter]
        public Variant BtnVariant { get; set; } = MudC.BtnVariant;

        /// <summary>
        /// The color of the underlying button. It supports the theme colors.
        /// </summary>
        [Parameter]
        public Color BtnColor { get; set; } = MudC.BtnColor;

        /// <summary>
        /// The Size of the underlying button. Defaults to the project's <see cref="MudC.BtnSize"/>, the same as
        /// <see cref="SButtonIcon"/>.
        /// </summary>
        [Parameter]
        public Size BtnSize { get; set; } = MudC.BtnSize;
    }
}
