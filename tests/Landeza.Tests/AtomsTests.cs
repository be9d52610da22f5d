/*
 * Renders the two media display components from four bytes and a MIME type, checks each shows them
 * as a base64 data URL, and checks each renders empty markup once either input is set to null.
 * Then it binds a dropdown's IsOpen to a list inside CascadingState and checks that two clicks
 * report open, then closed.
 */
using Bunit;
using Landeza.Client.SharedComponents.Components;
using Landeza.Client.SharedComponents.Components.Atoms;

namespace Landeza.Tests;

public class AtomsTests : AppTestContext
{
    static readonly byte[] Png = [137, 80, 78, 71];

    [Fact]
    public void A_media_file_shows_nothing_once_its_data_or_type_is_cleared()
    {
        var media = Render<MediaFileDisplay>(p => p.Add(x => x.FileData, Png).Add(x => x.FileType, "image/png"));
        Assert.Equal("data:image/png;base64,iVBORw==", media.Find("img").GetAttribute("src"));
        media.Render(p => p.Add(x => x.FileType, (string?)null));
        Assert.Empty(media.Markup);
        // The type is restored first, so the empty markup checked next comes from the missing data
        // alone; bUnit's Render sets only the parameters it is given.
        media.Render(p => p.Add(x => x.FileType, "image/png"));
        media.Render(p => p.Add(x => x.FileData, (byte[]?)null));
        Assert.Empty(media.Markup);

        var background = Render<MediaFileBgImageDisplay>(p => p.Add(x => x.FileData, Png).Add(x => x.FileType, "image/png"));
        Assert.Contains("data:image/png;base64,iVBORw==", background.Find("div").GetAttribute("style"));
        background.Render(p => p.Add(x => x.FileType, (string?)null));
        Assert.Empty(background.Markup);
        background.Render(p => p.Add(x => x.FileType, "image/png"));
        background.Render(p => p.Add(x => x.FileData, (byte[]?)null));
        Assert.Empty(background.Markup);
    }

    [Fact]
    public void A_dropdown_bound_to_its_parent_reports_the_menu_opening_and_closing()
    {
        // Start seeds the stored configuration and language that CascadingState reads; RenderPage
        // is not used because no page is involved.
        Start();
        var changes = new List<bool>();
        var root = Render<CascadingState>(p => p.AddChildContent<SButtonDropdown>(d => d
            .Add(x => x.ButtonLabel, "Actions").Bind(x => x.IsOpen, false, changes.Add)));
        // Each click runs through Act, and the button is looked up again after the first render,
        // so the second click reaches the re-rendered handler.
        Act(() => root.FindAll("button").Single(b => b.TextContent.Contains("Actions")).Click());
        Act(() => root.FindAll("button").Single(b => b.TextContent.Contains("Actions")).Click());
        root.WaitForAssertion(() => Assert.Equal([true, false], changes));
    }
}
