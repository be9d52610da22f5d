/*
 * Drives the app's routing in bUnit: a Router tree like the start project's App.razor is rendered
 * inside CascadingState, after navigating to a URL, and the tests assert where the redirect
 * components finally land. Each test starts the client through the shared AppTestContext, then
 * waits for online state or for browser calls before asserting. A failing HTTP handler stands in
 * for an unreachable backend to check the offline first start. The sign-in state is chosen before
 * rendering, which decides whether the not-found and not-authorized paths end on the login page or
 * the groups page.
 */
using Bunit;
using Bunit.TestDoubles;
using Landeza.Client.SharedComponents.Components;
using Landeza.Client.SharedComponents.Pages;
using Landeza.Client.SharedComponents.Pages.Support;
using Landeza.Client.SharedComponents.Shared;
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Authorization;
using Microsoft.AspNetCore.Components.Rendering;
using Microsoft.AspNetCore.Components.Routing;
using Microsoft.Extensions.DependencyInjection;

namespace Landeza.Tests;

public class NavigationTests : AppTestContext
{
    /// <summary>The start's App.razor: the library's routes, with AuthLoading, UnauthorizedRedirect and NotFoundRedirect.</summary>
    static void App(RenderTreeBuilder b)
    {
        b.OpenComponent<Router>(0);
        b.AddComponentParameter(1, nameof(Router.AppAssembly), typeof(SuperAppMainLayout).Assembly);
        b.AddComponentParameter(2, nameof(Router.Found), (RenderFragment<RouteData>)(route => f =>
        {
            f.OpenComponent<AuthorizeRouteView>(0);
            f.AddComponentParameter(1, nameof(AuthorizeRouteView.RouteData), route);
            f.AddComponentParameter(2, nameof(AuthorizeRouteView.DefaultLayout), typeof(SuperAppMainLayout));
            f.AddComponentParameter(3, nameof(AuthorizeRouteView.Authorizing), (RenderFragment)(a => { a.OpenComponent<AuthLoading>(0); a.CloseComponent(); }));
            f.AddComponentParameter(4, nameof(AuthorizeRouteView.NotAuthorized),
                (RenderFragment<AuthenticationState>)(_ => n => { n.OpenComponent<UnauthorizedRedirect>(0); n.CloseComponent(); }));
            f.CloseComponent();
        }));
        b.AddComponentParameter(3, "NotFound", (RenderFragment)(n => { n.OpenComponent<NotFoundRedirect>(0); n.CloseComponent(); }));
        b.CloseComponent();
    }

    /// <summary>
    /// Navigates before the first render so the Router reads the target URL on its first pass. It
    /// returns only once the cascading state reports being online, so redirects that depend on auth
    /// and config have data to act on.
    /// </summary>
    IRenderedComponent<CascadingState> RenderApp(string url)
    {
        Start();
        Get<NavigationManager>().NavigateTo(url);
        var root = Render<CascadingState>(p => p.AddChildContent(App));
        root.WaitForState(() => root.Instance.State.IsOnline);
        return root;
    }

    [Fact]
    public void FirstStartOffline_WithNothingStored_StillSetsTheAppUp()
    {
        // Every HTTP request through the "default" client now throws, so start-up runs with the
        // backend unreachable and nothing cached.
        Services.AddHttpClient("default").ConfigurePrimaryHttpMessageHandler(() => new Unreachable());
        var root = Render<CascadingState>();
        // The isWeChatBrowser interop call serves as the sign that start-up ran as far as the
        // browser checks.
        root.WaitForState(() => Browser.Called("isWeChatBrowser"));
        Assert.True(root.Instance.State.IsOffline);
        // With no response and no stored configuration, the about link falls back to the one from
        // Descriptor.
        Assert.Equal(Descriptor.AboutLink, root.Instance.ClientConfiguration.AboutLink);
    }

    sealed class Unreachable : HttpMessageHandler
    {
        protected override Task<HttpResponseMessage> SendAsync(HttpRequestMessage request, CancellationToken ct)
            => throw new HttpRequestException("No route to the backend.");
    }

    [Fact]
    public void Support_ShowsTheCardAndLinksToTheAboutPage()
    {
        var page = RenderPage<SupportGeneral>("/support/main");
        page.WaitForAssertion(() => Assert.Contains("Need a hand?", page.Markup));
        var about = page.Find("a[target=_blank]");
        Assert.Equal("https://localhost:7180/support/main", about.GetAttribute("href"));
        Assert.Contains("About the app", about.TextContent);
    }

    [Fact]
    public async Task NotFound_GoesToMainPath()
    {
        await SignInAsync(NewName());
        var app = RenderApp("/no-such-page");
        // NotFoundRedirect sends a signed-in user to /groups/main, and the MyGroups page must
        // actually render there.
        app.WaitForAssertion(() => Assert.EndsWith("/groups/main", Get<NavigationManager>().Uri));
        app.WaitForAssertion(() => app.FindComponent<MyGroups>());
    }

    [Theory]
    [InlineData("/groups/main", false, "/login")]
    [InlineData("/admin/logs", true, "/groups/main")]
    public async Task NotAuthorized_GoesToLoginWhichSendsSignedInUsersOn(string url, bool signedIn, string end)
    {
        if (signedIn) await SignInAsync(NewName());
        var app = RenderApp(url);
        app.WaitForAssertion(() => Assert.EndsWith(end, Get<NavigationManager>().Uri));
        // Both cases pass through /login. A signed-out user stays there, while a signed-in user
        // who is not allowed on the admin page is sent on by the login page to /groups/main.
        Assert.Contains(Get<BunitNavigationManager>().History, h => h.Uri == "/login");
        if (!signedIn) app.WaitForAssertion(() => app.FindComponent<Login>());
    }
}
