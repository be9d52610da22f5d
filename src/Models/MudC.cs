/*
 * Shared MudBlazor styling defaults for inputs, search boxes and buttons.
 */
using MudBlazor;

namespace Landeza.Client.SharedComponents.Models;

public static class MudC
{
    /// <summary>
    /// These are static fields that can be reassigned, so a change made anywhere reaches every
    /// later reader.
    /// </summary>
    public static Variant InputVariant = Variant.Outlined;
    public static Margin  InputMargin  = Margin.Dense;

    public static Variant SearchVariant = Variant.Text;
    public static Color  SearchAdornmentColor  = Color.Primary;

    public static Variant BtnVariant = Variant.Filled;
    public static Color  BtnColor  = Color.Primary;
    public static Size    BtnSize    = Size.Medium;
}
