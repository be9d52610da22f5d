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
