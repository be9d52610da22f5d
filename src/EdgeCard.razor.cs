using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Rendering;
using Microsoft.AspNetCore.Components.Web;
using MudBlazor;
using Landeza.Client.SharedComponents.Models.Enums;

namespace Landeza.Client.SharedComponents;

public enum EdgeSide
{
    None,
    Top,
    Bottom,
}

public enum StickStyleEnum
{
    None,
    Top,
    Right,
    Bottom,
    Left,
    TopLeft,
    TopRight,
    BottomLeft,
    BottomRight,
    All,
}

public partial class EdgeCard : EdgeableBase
{
    [Parameter]
    public MouseEventHandler? OnClickParentAction { get; set; }

    [Parameter]
    public bool? NoContainer { get; set; }

    [Parameter]
    public string? ContainerCss { get; set; } = "";

    [Parameter]
    public string? TopLeftCss { get; set; } = "";
    [Parameter]
    public string? TopRightCss { get; set; } = "";

    [Parameter]
    public string TopLeftTag { get; set; } = "span";

    [Parameter]
    public string? TopRightTag { get; set; } = "span";

    [Parameter]
    public string? Class { get; set; }

    [Parameter]
    public string BodyCss { get; set; } = "";

    [Parameter]
    public string ChildCss { get; set; } = "";
    
    [Parameter]
    public string BottomLeftCss { get; set; } = "";
    [Parameter]
    public string BottomRightCss { get; set; } = "";
    /// <summary>
    /// Defaults to Indeterminate, meaning neither checked nor unchecked.
    /// </summary>
    [Parameter]
    public ThreeState CheckBoxValue { get; set; } = ThreeState.Indeterminate;
    [Parameter]
    public EventCallback<ThreeState?> CheckBoxValueChanged { get; set; }

    
    [Parameter]
    public EventCallback<MouseEventArgs> ToggleAction { get; set; }
}
