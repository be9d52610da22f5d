/*
 * Tests the Scan page's invitation lookup through the paths a code can arrive by: pasted text, a
 * QR result handed in from JavaScript, the camera toggle and the /invite routes. TryInvitation
 * opens the expansion panel, fills the textarea and submits the tryInvitation form, and most tests
 * then look for the "not valid" message. RefusingShareService is registered as an IShareService.
 * It records every code passed to CanHandle and refuses it, and all of its other members throw, so
 * a test fails if the page goes past the lookup. Interop answers and recorded calls on Browser
 * show which JavaScript the page started. The route test renders a plain RouteView to check which
 * layout the invitation page picks for itself.
 */
using Bunit;
using Landeza.Client.SharedComponents.Components;
using Landeza.Client.SharedComponents.Models;
using Landeza.Client.SharedComponents.Pages;
using Landeza.Client.SharedComponents.Services;
using Landeza.Client.SharedComponents.Shared;
using Landeza.Shared;
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Routing;
using Microsoft.Extensions.DependencyInjection;

namespace Landeza.Tests;

public class ScanTests : AppTestContext
{
    /// <summary>/scan with the invitation panel open, <paramref name="text"/> pasted and "Try invitation" submitted.</summary>
    IRenderedComponent<Scan> TryInvitation(string text)
    {
        var page = RenderPage<Scan>("/scan");
        // The textarea and the form are only rendered once the panel header has been clicked.
        Act(() => page.Find(".mud-expand-panel-header").Click());
        Act(() => page.Find("textarea").Change(text));
        Act(() => page.Find("form#tryInvitation").Submit());
        return page;
    }

    [Fact]
    public void A_pasted_code_is_looked_up_and_no_registered_share_service_takes_it()
    {
        var page = TryInvitation("");
        // An empty submit stops at field validation: the input shows its error class and no lookup
        // message appears.
        page.WaitForAssertion(() => Assert.Contains("mud-input-error", page.Markup));
        Assert.DoesNotContain("Invitation link not valid.", page.Markup);

        Act(() => page.Find("textarea").Change("ABC123"));
        Act(() => page.Find("form#tryInvitation").Submit());
        page.WaitForAssertion(() => Assert.Contains("Invitation link not valid.", page.Markup));
    }

    [Fact]
    public async Task A_picture_decoded_by_landeza_js_is_shown_and_looked_up()
    {
        var page = RenderPage<Scan>("/scan");
        Assert.Contains(Browser.Calls, c => c.Identifier == "invitationPopupInstanceReference");

        // An empty decode result means no QR code was found in the picture.
        await page.InvokeAsync(() => page.Instance.QrCodeDecodeResult(""));
        page.WaitForAssertion(() => Assert.Contains("Can't process the image, QrCode not found", page.Markup));

        // A decoded invitation URL goes through the same lookup as pasted text and ends in the
        // same refusal.
        await page.InvokeAsync(() => page.Instance.QrCodeDecodeResult("https://localhost:7180/invite/ABC123"));
        page.WaitForAssertion(() => Assert.Contains("Invitation link not valid.", page.Markup));
    }

    /// <summary>The code FindSharedItem hands to the share services; null when the text is refused first.</summary>
    [Theory]
    [InlineData("ABC123", "ABC123")]
    [InlineData("https://localhost:7180/?ic=ABC123", "ABC123")]
    [InlineData("https://localhost:7180/invite/ABC123", "ABC123")]
    [InlineData("https://exa mple.com/invite/ABC123", "ABC123")]
    [InlineData("https://localhost:7180/groups/main", "https://localhost:7180/groups/main")]
    [InlineData("https://exa mple.com/groups", null)]
    public void The_code_is_taken_from_the_ic_query_or_after_invite(string text, string? code)
    {
        var service = new RefusingShareService();
        Services.AddSingleton<IShareService>(service);
        var page = TryInvitation(text);
        page.WaitForAssertion(() => Assert.Contains("Invitation link not valid.", page.Markup));
        Assert.Equal(code, service.Asked.SingleOrDefault());
    }

    [Fact]
    public void The_camera_turned_on_again_frees_the_submit_once_its_preview_runs()
    {
        // The page's start interop call is answered with a device id, which counts as a camera
        // that started.
        Browser.Answers["start"] = _ => new BlazorZXingJs.MultiFormatReaderStartEventArgs { DeviceId = "cam" };
        var page = RenderPage<Scan>("/scan");
        Act(() => page.Find(".mud-expand-panel-header").Click());
        Act(() => page.FindAll("button").Single(b => b.TextContent.Contains("Webcam ON")).Click());
        Act(() => page.FindAll("button").Single(b => b.TextContent.Contains("Webcam OFF")).Click());
        // Each of the two clicks leads to its own start call.
        page.WaitForAssertion(() => Assert.Equal(2, Browser.Calls.Count(c => c.Identifier == "start")));
        page.WaitForAssertion(() => Assert.Contains("No sharing or invites found yet", page.Markup));
        // Once the preview is running again, the submit button no longer carries the disabled
        // attribute.
        Assert.False(page.Find("button[type=submit]").HasAttribute("disabled"));
    }

    [Fact]
    public void The_scan_settings_switch_is_stored_and_keeps_the_camera_off()
    {
        var settings = RenderPage<ScanSettings>("/scan/settings");
        // Scanning is on by default, so the switch starts checked.
        Assert.True(settings.Find("input[type=checkbox]").HasAttribute("checked"));

        Act(() => settings.Find("input[type=checkbox]").Change(false));
        // The choice is stored in the PublicCacheData entry of local storage as isScanOnByDefault.
        Root.WaitForAssertion(() => Assert.Contains("\"isScanOnByDefault\":false", Browser.LocalStorage["PublicCacheData"]));

        Root.Render(p => p.AddChildContent<Scan>());
        Root.WaitForAssertion(() => Assert.Contains("Turn the camera on", Root.Markup));
        // With the setting off, Scan shows the prompt to turn the camera on and never creates the
        // ZXing reader.
        Assert.Empty(Root.FindComponents<BlazorZXingJs.MultiFormatReader>());
    }

    [Theory]
    [InlineData("/invite/XYZ9")]
    [InlineData("/invite?ic=XYZ9")]
    public void An_invitation_link_no_service_handles_shows_the_empty_layout_and_Unknown_invitation_code(string url)
    {
        Start();
        Services.GetRequiredService<NavigationManager>().NavigateTo(url);
        // A plain RouteView with no authorization is used here, so the invitation page renders
        // signed out and keeps whatever layout it declares.
        var root = Render<CascadingState>(p => p.AddChildContent<Router>(r => r
            .Add(x => x.AppAssembly, typeof(Scan).Assembly)
            .Add(x => x.Found, data => b =>
            {
                b.OpenComponent<RouteView>(0);
                b.AddAttribute(1, nameof(RouteView.RouteData), data);
                b.AddAttribute(2, nameof(RouteView.DefaultLayout), typeof(SuperAppMainLayout));
                b.CloseComponent();
            })));
        root.WaitForAssertion(() => Assert.Contains("Unknown invitation code", root.Markup));
        Assert.Contains("Invitation code: XYZ9", root.Markup);
        Assert.Single(root.FindComponents<EmptyMainLayout>());
        // The invitation page chooses EmptyMainLayout itself, overriding the default
        // SuperAppMainLayout passed to the RouteView.
        Assert.Empty(root.FindComponents<SuperAppMainLayout>());
    }

    sealed class RefusingShareService : IShareService
    {
        public List<string> Asked { get; } = [];
        public bool CanScan => true;
        /// <summary>
        /// Every code it is asked about is recorded, and returning false makes the page report the
        /// invitation as not valid.
        /// </summary>
        public bool CanHandle(string invitationCode) { Asked.Add(invitationCode); return false; }
        public Task<WebResult> GetInvitationConfiguration(string invitationCode, CancellationToken ct = default) => throw new NotSupportedException();
        public string GetInvitationCodeLink(string invitationCode) => throw new NotSupportedException();
        public bool HasCachedInvitation(PrivateCacheData privateCache, string invitationCode) => throw new NotSupportedException();
        public void ApplyInvitationResult(WebResult configurationResult, PublicCacheData publicCache) => throw new NotSupportedException();
        public string ResolvePostScanRoute(string invitationCode, PublicCacheData publicCache, bool isAuthenticated) => throw new NotSupportedException();
    }
}
