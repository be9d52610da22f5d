/*
 * Drives the Login and SettingsGeneral pages against the in-process backend: sign-up, login with
 * return URLs, reload from copied localStorage, logout, an expired token, refused and offline
 * submits, and a sign-up the backend answers with 204. Accounts a test needs beforehand are made
 * in a separate AppTestContext, so this context's fake browser starts anonymous. The checks look
 * at the navigated path, the nav bar markup, the authentication service, local storage and the
 * backend store.
 */
using System.Net;
using Bunit;
using Landeza.Client.SharedComponents.Models;
using Landeza.Client.SharedComponents.Pages;
using Landeza.Client.SharedComponents.Pages.Settings;
using Landeza.Client.SharedComponents.Services;
using Landeza.Client.SharedComponents.Shared;
using Landeza.Client.SharedComponents.Storage;
using Landeza.Shared.User;
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Authorization;
using Microsoft.AspNetCore.Components.WebAssembly.Authentication;
using Microsoft.Extensions.DependencyInjection;

namespace Landeza.Tests;

public class AuthTests : AppTestContext
{
    IUpdatedStorage<DefaultDbDexieStorage> Storage => Get<IUpdatedStorage<DefaultDbDexieStorage>>();
    /// <summary>
    /// Path and query of the current URI, compared with landings such as "/groups/main" or
    /// "/settings/main".
    /// </summary>
    string Path => new Uri(Get<NavigationManager>().Uri).PathAndQuery;
    string Nav => Root.FindComponent<NavBar>().Markup;

    /// <summary>
    /// Sets both fields and submits in one dispatcher call, so a render caused by the first change
    /// cannot replace the form's handlers before the submit.
    /// </summary>
    void Submit(IRenderedComponent<Login> page, string user, string password) => Act(() =>
    {
        page.Find("#username").Change(user);
        page.Find("#password").Change(password);
        page.Find("form").Submit();
    });

    /// <summary>
    /// Signs the account up or in within a throwaway context that is disposed at once: the backend
    /// keeps the account while this context's storage stays empty.
    /// </summary>
    static async Task<string> Account(string name)
    {
        await using var elsewhere = new AppTestContext();
        await elsewhere.SignInAsync(name);
        return name;
    }

    [Fact]
    public async Task A_visitor_signs_up_lands_signed_in_and_the_theme_comes_back_at_the_next_login()
    {
        Start();
        // The theme is stored before sign-up; the later login in another context returns it in the
        // result's Data tuple, so the backend kept it with the account.
        Storage.SetLocalSync("ThemeSettings", new ThemeSettings { ThemeIsDarkMode = true, DarkThemeIndexColour = 3 });
        var name = NewName();
        var page = RenderPage<Login>("/signup");
        Submit(page, name, Password);

        page.WaitForAssertion(() => Assert.Equal(Descriptor.MainPath, Path));
        Assert.True(await Get<IAuthenticationService>().IsAuthenticated());
        Root.WaitForAssertion(() => Assert.Contains(name, Nav));
        // A fresh context has its own FakeBrowser, so its login can only get the theme from the
        // backend.
        await using var other = new AppTestContext();
        other.Start();
        var (_, theme) = ((JwtUser, ThemeSettings))(await other.Get<IAuthenticationService>().Login(new LoginForm { Username = name, Password = Password })).Data!;
        Assert.True(theme.ThemeIsDarkMode);
        Assert.Equal(3, theme.DarkThemeIndexColour);
    }

    /// <summary>
    /// The third case carries an absolute return URL to another host and must still land on the
    /// main path, so only a local return URL is followed.
    /// </summary>
    [Theory]
    [InlineData("/login", "admin", "/groups/main")]
    [InlineData("/?returnUrl=%2Fsettings%2Fmain", "user", "/settings/main")]
    [InlineData("/login?returnUrl=https%3A%2F%2Felsewhere.example%2Fx", "user", "/groups/main")]
    public async Task A_user_logs_in_lands_on_the_main_path_or_the_local_return_url_and_only_an_admin_sees_admin(string url, string user, string landing)
    {
        // "admin" is the fixed name the backend factory marks as admin through its Admins:0
        // setting; every other user gets a fresh name so accounts left by earlier tests never
        // clash.
        var name = await Account(user == "admin" ? user : NewName(user));
        var page = RenderPage<Login>(url);
        Submit(page, name, Password);

        page.WaitForAssertion(() => Assert.Equal(landing, Path));
        Root.WaitForAssertion(() => Assert.Contains(name, Nav));
        Assert.Equal(user == "admin", Nav.Contains("/admin/activities"));
    }

    [Fact]
    public async Task After_a_reload_the_user_is_still_signed_in_and_online()
    {
        var name = NewName();
        await using (var before = new AppTestContext())
        {
            await before.SignInAsync(name);
            // Copying the signed-in context's localStorage into this fake browser plays the part
            // of a reload that keeps the session.
            foreach (var (key, value) in before.Browser.LocalStorage) Browser.LocalStorage[key] = value;
        }

        RenderPage<Login>("/");

        Root.WaitForAssertion(() => Assert.Contains(name, Nav));
        Assert.Contains("Online", Nav);
        Assert.Equal(Descriptor.MainPath, Path);
    }

    [Fact]
    public async Task Logout_in_settings_makes_the_user_anonymous_and_clears_the_session()
    {
        await SignInAsync(NewName());
        // The token value is read before logout so the backend store can be checked afterwards for
        // the session's removal.
        var token = Storage.GetLocalSync<AccessToken>("Tkn")!.Value;
        // A cached group row shows that logout also clears IndexedDB data, not only localStorage
        // keys.
        await Storage.SetAll("UserGroups", new[] { new ViewUserGroup { Id = Guid.NewGuid() } });
        var page = RenderPage<SettingsGeneral>("/settings/main");

        page.WaitForAssertion(() => Assert.Single(page.FindAll("button"), b => b.TextContent.Contains("Logout")));
        Act(() => page.FindAll("button").Single(b => b.TextContent.Contains("Logout")).Click());

        Root.WaitForAssertion(() => Assert.Null(Root.Instance.User));
        Assert.Contains("anonymous", Nav);
        Assert.False(await Get<IAuthenticationService>().IsAuthenticated());
        Assert.Null(Storage.GetLocalSync<JwtUser>("AuthData"));
        Assert.Empty((await Storage.GetAll<ViewUserGroup>("UserGroups"))!);
        Assert.Null(BackendStore.ByToken(token));
    }

    [Fact]
    public async Task An_expired_token_counts_as_signed_out_and_is_cleared()
    {
        await SignInAsync(NewName());
        var token = Storage.GetLocalSync<AccessToken>("Tkn")!;
        // Only the stored copy expires; the backend is untouched, so the provider alone must treat
        // the user as signed out.
        token.Expires = DateTimeOffset.UtcNow.AddSeconds(-1);
        Storage.SetLocalSync("Tkn", token);

        var state = await Get<AuthenticationStateProvider>().GetAuthenticationStateAsync();

        Assert.False(state.User.Identity?.IsAuthenticated == true);
        Assert.Null(Storage.GetLocalSync<AccessToken>("Tkn"));
        Assert.Null(Storage.GetLocalSync<JwtUser>("AuthData"));
    }

    [Theory]
    [InlineData("/login", "Wrong1pass", "Wrong user name or password.")]
    [InlineData("/signup", Password, "This user name is taken.")]
    [InlineData("/login", "", "The Password field is required.")]
    public async Task A_refused_submit_shows_the_reason_in_the_form_and_leaves_the_visitor_anonymous(string url, string password, string message)
    {
        // The account exists first, so the signup case meets a taken name and the wrong-password
        // case a known user.
        var name = await Account(NewName());
        var page = RenderPage<Login>(url);
        Submit(page, name, password);

        page.WaitForAssertion(() => Assert.Contains(message, page.Find(".mud-alert").TextContent));
        Assert.False(await Get<IAuthenticationService>().IsAuthenticated());
    }

    [Fact]
    public async Task Offline_a_submit_does_nothing()
    {
        var name = NewName();
        var page = RenderPage<Login>("/signup");
        // Marks CascadingState offline on the renderer's dispatcher after its start-up has seen it
        // online.
        await page.InvokeAsync(() => page.Instance.CascadingState.UpdateIsOnline(false));

        Submit(page, name, Password);

        // No backend account and no alert: the submit is dropped without a request or a message.
        Assert.Null(BackendStore.Find(name));
        Assert.Empty(page.FindAll(".mud-alert"));
    }

    [Fact]
    public async Task A_sign_up_answered_204_leaves_the_visitor_anonymous()
    {
        // Registering the named client again with another primary handler replaces the in-process
        // one for this test; it happens before RenderPage first resolves the services.
        Services.AddHttpClient("default").ConfigurePrimaryHttpMessageHandler(() => new NoContentSignUp());
        var page = RenderPage<Login>("/signup");
        Submit(page, NewName(), Password);

        // The page still moves to the main path, yet no session exists because the 204 answer
        // carries no user.
        page.WaitForAssertion(() => Assert.Equal(Descriptor.MainPath, Path));
        Assert.False(await Get<IAuthenticationService>().IsAuthenticated());
        Assert.Contains("anonymous", Nav);
    }

    /// <summary>
    /// Passes every request on to the backend except the sign-up, which it answers with an empty
    /// 204.
    /// </summary>
    sealed class NoContentSignUp() : DelegatingHandler(Backend.Server.CreateHandler())
    {
        protected override Task<HttpResponseMessage> SendAsync(HttpRequestMessage request, CancellationToken ct)
            => request.RequestUri!.AbsolutePath.EndsWith("/SignUp") ? Task.FromResult(new HttpResponseMessage(HttpStatusCode.NoContent)) : base.SendAsync(request, ct);
    }
}
