/*
 * Checks how Stick turns one or two stick styles into rounded-corner CSS classes. Traced from the
 * expected strings, the second argument is the mobile style, and the first is applied from the md
 * breakpoint up, which also restores the mobile corner there.
 */
using Landeza.Client.SharedComponents;

namespace Landeza.Tests;

public class StickTests
{
    [Fact]
    public void One_style_for_both_screens_gives_the_plain_classes()
        => Assert.Equal("tw:rounded-t-none tw:rounded-l-none", Stick.Css(StickStyleEnum.TopLeft));

    [Fact]
    public void A_mobile_style_is_undone_from_md_and_the_desktop_style_applied()
        => Assert.Equal("tw:rounded-t-none tw:md:rounded-t-md tw:md:rounded-l-none",
            Stick.Css(StickStyleEnum.Left, StickStyleEnum.Top));

    [Fact]
    public void No_mobile_style_leaves_only_the_md_classes()
        => Assert.Equal("tw:md:rounded-b-none", Stick.Css(StickStyleEnum.Bottom, StickStyleEnum.None));
}
