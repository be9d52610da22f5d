/*
 * Builds a string of Tailwind utility classes, written with a "tw:" prefix, that square off the
 * corners of a component on the chosen sides. Css takes a desktop side and an optional mobile
 * side. If they are the same, one set of unprefixed classes applies at every width. If they
 * differ, the mobile side is squared off at every width, then rounded again at the md breakpoint
 * and up, while the desktop side is squared off only from md up. Base, ResetMd and Md map each
 * enum value to its class string the same way, differing only in prefix and in whether they remove
 * or restore rounding.
 */
namespace Landeza.Client.SharedComponents;

/// <summary>
///     Optimize the presentation of Mud UI components based on small devices and the desktop.
///     https://use-blazor.com/optimizing-mudblazor-ui-for-mobile-and-desktop-layout
/// </summary>
public static class Stick
{
    /// <summary>
    /// Worked example: Css(Top, Bottom) gives "tw:rounded-b-none tw:md:rounded-b-md
    /// tw:md:rounded-t-none", so the bottom corners are square only below md and the top corners
    /// are square only from md up.
    /// </summary>
    public static string Css(StickStyleEnum desktop, StickStyleEnum? mobile = null)
    {
        var effMobile = mobile ?? desktop;
        // When mobile is omitted or equals desktop, the unprefixed classes already cover every
        // width, so no md classes are needed.
        if (effMobile == desktop)
        {
            return Base(effMobile);
        }

        var css = $"{Base(effMobile)} {ResetMd(effMobile)} {Md(desktop)}";
        // Trim removes surrounding spaces when Base or ResetMd returns an empty string for an
        // unlisted value.
        return css.Trim();
    }

    /// <summary>
    /// Unprefixed classes apply at all widths; corner values remove rounding on two sides, and All
    /// squares every corner.
    /// </summary>
    private static string Base(StickStyleEnum s) => s switch
    {
        StickStyleEnum.Top => "tw:rounded-t-none",
        StickStyleEnum.Right => "tw:rounded-r-none",
        StickStyleEnum.Bottom => "tw:rounded-b-none",
        StickStyleEnum.Left => "tw:rounded-l-none",
        StickStyleEnum.TopLeft => "tw:rounded-t-none tw:rounded-l-none",
        StickStyleEnum.TopRight => "tw:rounded-t-none tw:rounded-r-none",
        StickStyleEnum.BottomLeft => "tw:rounded-b-none tw:rounded-l-none",
        StickStyleEnum.BottomRight => "tw:rounded-b-none tw:rounded-r-none",
        StickStyleEnum.All => "tw:rounded-none",
        _ => string.Empty
    };

    /// <summary>
    /// Same mapping as Base but under the md variant, so it takes effect only from the md
    /// breakpoint up.
    /// </summary>
    private static string Md(StickStyleEnum s) => s switch
    {
        StickStyleEnum.Top => "tw:md:rounded-t-none",
        StickStyleEnum.Right => "tw:md:rounded-r-none",
        StickStyleEnum.Bottom => "tw:md:rounded-b-none",
        StickStyleEnum.Left => "tw:md:rounded-l-none",
        StickStyleEnum.TopLeft => "tw:md:rounded-t-none tw:md:rounded-l-none",
        StickStyleEnum.TopRight => "tw:md:rounded-t-none tw:md:rounded-r-none",
        StickStyleEnum.BottomLeft => "tw:md:rounded-b-none tw:md:rounded-l-none",
        StickStyleEnum.BottomRight => "tw:md:rounded-b-none tw:md:rounded-r-none",
        StickStyleEnum.All => "tw:md:rounded-none",
        _ => string.Empty
    };

    /// <summary>
    /// Restores medium rounding from md up on the mobile sides; without it the square corners from
    /// Base would also show on desktop.
    /// </summary>
    private static string ResetMd(StickStyleEnum s) => s switch
    {
        StickStyleEnum.Top => "tw:md:rounded-t-md",
        StickStyleEnum.Right => "tw:md:rounded-r-md",
        StickStyleEnum.Bottom => "tw:md:rounded-b-md",
        StickStyleEnum.Left => "tw:md:rounded-l-md",
        StickStyleEnum.TopLeft => "tw:md:rounded-t-md tw:md:rounded-l-md",
        StickStyleEnum.TopRight => "tw:md:rounded-t-md tw:md:rounded-r-md",
        StickStyleEnum.BottomLeft => "tw:md:rounded-b-md tw:md:rounded-l-md",
        StickStyleEnum.BottomRight => "tw:md:rounded-b-md tw:md:rounded-r-md",
        StickStyleEnum.All => "tw:md:rounded-md",
        _ => string.Empty
    };
}
