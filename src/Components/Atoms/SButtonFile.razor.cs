using System.Collections.Generic;
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Forms;
using MudBlazor;
using Landeza.Client.SharedComponents.Models;

namespace Landeza.Client.SharedComponents.Components.Atoms
{
    /// <summary>
    /// Small wrapper about MudBlazor MudButton for conveniance.
    /// </summary>
    public partial class SButtonFile : ComponentBase
    {
        /// <summary>
        /// File types accepted by the file picker, as for the accept attribute of an html file input.
        /// </summary>
        [Parameter]
        public string Accept { get; set; }

        /// <summary>
        /// Label for Screen Readers
        /// It will be used as title.
        /// </summary>
        [Parameter]
        public string SrLabel { get; set; }

        /// <summary>
        /// Text to insert between the open/close html tags.
        /// </summary>
        [Parameter]
        public string Label { get; set; }

        /// <summary>
        /// The icon to display to the left of the Label, as a CSS class, in the Font Awesome "fasr fa-square fa-fw " format.
        /// </summary>
        [Parameter]
        public string LeftIconCss { get; set; }

        /// <summary>
        /// Maximum files allowed by the button.
        /// </summary>
        [Parameter]
        public int MaxAllowedFiles { get; set; } = 1;

        /// <summary>
        /// Maximum size of files allowed to browse.
        /// By default, the maximum file size is 3MB.
        /// Server configurations also determine the maximum file size that the server will accept.
        /// </summary>
        [Parameter]
        public int MaxAllowedFileSize { get; set; } = 3 * 1024 * 1024;

        /// <summary>
        /// Disabled status of the button.
        /// </summary>
        [Parameter]
        public bool IsDisabled { get; set; }

        /// <summary>
        /// Are multiple files allowed to be selected?
        /// </summary>
        [Parameter]
        public bool IsMultiple { get; set; }

        /// <summary>
        /// Load file Event.
        /// </summary>
        [Parameter]
        public EventCallback<IBrowserFile> Load { get; set; }

        /// <summary>
        /// Load Multiple Files Event.
        /// </summary>
        [Parameter]
        public EventCallback<IReadOnlyList<IBrowserFile>> LoadMultiple { get; set; }

        /// <summary>
        /// The full width mode of the button.
        /// </summary>
        [Parameter]
        public bool FullWidth { get; set; }

        /// <summary>
        /// Variant of the button. If you are combining buttons, it might look better to use text buttons.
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
        /// Drop shadow of the button.
        /// </summary>
        [Parameter]
        public bool DropShadow { get; set; }

        /// <summary>
        /// Custom Css of the button.
        /// </summary>
        [Parameter]
        public string Class { get; set; }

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
        /// The button's own StickStyle wins whenever it is not None; otherwise the edge cascaded by
        /// an enclosing SButtonGroup applies. Outside a group EdgeStick is null, and
        /// GetValueOrDefault gives the enum's zero value, so a plain button ends up with no edge
        /// only if None is that zero value. The mobile override is passed on unchanged and is not
        /// merged with the cascaded edge.
        /// </summary>
        private StickStyleEnum EffectiveStick => StickStyle != StickStyleEnum.None ? StickStyle : EdgeStick.GetValueOrDefault();

        /// <summary>
        /// Stick.Css output comes first and Class second, so custom classes follow the edge classes
        /// in the class attribute. Trim removes the joining space when either part is empty, e.g.
        /// no edge classes and Class "wide" gives "wide" rather than " wide".
        /// </summary>
        private string ComposedClass => (Stick.Css(EffectiveStick, StickStyleMobile) + " " + Class).Trim();
    }
}
