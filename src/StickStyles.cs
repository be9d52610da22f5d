/*
 * EdgeSide names top, bottom or none; StickStyleEnum names sides, corners, all or none.
 */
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
