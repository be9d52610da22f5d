/*
 * Exercises the settings pages against the in-process backend and a fake browser. Settings signs a
 * user in unless asked not to, seeds the private cache and the language list as the login flow
 * would, and renders /settings/main. Each test changes something through the UI and then checks
 * three places: the page markup, the backend Account found by the field me, and local storage or
 * the recorded browser calls. Button, Submit and Theme are shared helpers for clicks, form fills
 * and MudBlazor value changes. LastNavigation lets tests see whether a step forced a full page
 * reload. The last tests cover the app-settings and logs pages and how the IndexedDB log store
 * trims itself.
 */
using AngleSharp.Dom;
using Bunit;
using Bunit.TestDoubles;
using Landeza.Client.SharedComponents.Components.Settings;
using Landeza.Client.SharedComponents.Models;
using Landeza.Client.SharedComponents.Models.LogsModels;
using Landeza.Client.SharedComponents.Pages.Settings;
using Landeza.Client.SharedComponents.Services;
using Landeza.Client.SharedComponents.Storage;
using Landeza.Shared.User;
using Microsoft.AspNetCore.Components;
using MudBlazor;
using MudBlazor.Extensions;

namespace Landeza.Tests;

public class SettingsTests : AppTestContext
{
    /// <summary>
    /// The signed-in user's name. Settings sets it, and it stays "" in tests that run signed out.
    /// </summary>
    string me = "";
    IUpdatedStorage<DefaultDbDexieStorage> Storage => Get<IUpdatedStorage<DefaultDbDexieStorage>>();
    /// <summary>
    /// Looks up the backend's live account record, so changes made through the UI, or set here
    /// directly, show up on both sides.
    /// </summary>
    global::Backend.Account Server => BackendStore.Find(me)!;
    /// <summary>
    /// Reads the options of the first history entry, which the tests check for ForceLoad after a
    /// step meant to reload the page.
    /// </summary>
    NavigationOptions LastNavigation => ((BunitNavigationManager)Get<NavigationManager>()).History.First().Options;

    /// <summary>
    /// Matches a button by its trimmed text or, for icon buttons, by its aria-label, and takes the
    /// first match.
    /// </summary>
    IElement Button(string label) =>
        Root.FindAll("button").First(b => b.TextContent.Trim() == label || b.GetAttribute("aria-label") == label);

    /// <summary>/settings/main, signed in as the login form leaves it (profile cached) unless <paramref name="name"/> is "".</summary>
    async Task<IRenderedComponent<SettingsGeneral>> Settings(string? name = null)
    {
        // null signs in a fresh name, "" stays signed out, and any other value signs in that exact
        // name, such as "admin".
        if (name != "") await SignInAsync(me = name ?? NewName());
        // Caches the username the way the login form does. The page reads the profile from this
        // cache.
        Storage.SetLocalSync("PrivateCacheData", new PrivateCacheData { UserForm = new() { Username = me } });
        Get<PublicCacheData>().Languages = [new() { International2Code = "en", Name = "English" }, new() { International2Code = "it", Name = "Italiano" }];
        var page = RenderPage<SettingsGeneral>("/settings/main");
        // Signed in, the page has loaded once the username field is enabled. Signed out, the wait
        // passes at once.
        page.WaitForAssertion(() => Assert.True(name == "" || !page.Find("#UserFormUsername").HasAttribute("disabled")));
        return page;
    }

    /// <summary>
    /// Raises the toggle group's ValueChanged through the renderer's dispatcher, just as a click on
    /// a theme button would.
    /// </summary>
    static Task Theme(IRenderedComponent<SettingsGeneral> page, ThemeType type) =>
        page.InvokeAsync(() => page.FindComponent<MudToggleGroup<ThemeType>>().Instance.ValueChanged.InvokeAsync(type));

    void Submit(params (string Id, string Value)[] values)
    {
        foreach (var (id, value) in values) Root.Find(id).Change(value);
        // Fills every field first, then submits the form that contains the first one.
        Root.Find(values[0].Id).Closest("form")!.Submit();
    }

    [Fact]
    public async Task The_panel_opens_filled_from_the_signed_in_user_and_the_limits_refresh_from_the_server()
    {
        var page = await Settings();
        Assert.Equal("en", page.FindComponent<MudSelect<string>>().Instance.GetState(x => x.Value));
        Assert.Equal(ThemeType.Light, page.FindComponent<MudToggleGroup<ThemeType>>().Instance.GetState(x => x.Value));
        Assert.Equal(me, page.Find("#UserFormUsername").GetAttribute("value"));
        Root.FindAll(".mud-expand-panel-header").First(h => h.TextContent.Contains("Account info:")).Click();
        page.WaitForAssertion(() => Assert.Contains("<li class=\"tag\">isUser</li>", page.Markup));
        // 10 is the limit the backend starts with. It changes to 3 only after Refresh limits
        // fetches it again.
        Assert.Contains("10", page.Find("ul.s-kv").TextContent);
        Assert.Contains("Prefer system theming", page.Markup); // the resource text, not its key

        // Changes the limit directly on the server so that only a refresh can bring the new value
        // to the page.
        Server.Settings.Limits.General_MaxAllowedGroups = 3;
        Button("Refresh limits").Click();
        page.WaitForAssertion(() => Assert.Contains("3", page.Find("ul.s-kv").TextContent));
    }

    [Theory]
    [InlineData(ThemeType.Dark, "addHtmlClass")]
    [InlineData(ThemeType.Light, "removeHtmlClass")]
    [InlineData(ThemeType.Auto, "removeHtmlClass")]
    public async Task A_theme_applies_at_once_and_Update_saves_it_to_the_server(ThemeType type, string call)
    {
        var page = await Settings();
        // Switches to a different theme first, so the theme under test is always a real change and
        // triggers its interop call.
        await Theme(page, type == ThemeType.Light ? ThemeType.Dark : ThemeType.Light);
        await Theme(page, type);

        // Only Dark adds the html class. Light and Auto remove it.
        Assert.Equal(call, Browser.Calls.Last(c => c.Identifier.EndsWith("HtmlClass")).Identifier);
        var theme = page.Instance.CascadingState.Theme;
        // Auto maps to PreferSystemTheming and Dark to ThemeIsDarkMode. For example, Auto gives
        // (true, false) and Light gives (false, false).
        Assert.Equal((type == ThemeType.Auto, type == ThemeType.Dark), (theme.PreferSystemTheming, theme.ThemeIsDarkMode));
        Button("Update").Click();
        Root.WaitForAssertion(() => Assert.Contains("User language updated with success.", Root.Markup));
        Assert.Equal((type == ThemeType.Auto, type == ThemeType.Dark), (Server.Settings.PreferSystemTheming, Server.Settings.ThemeIsDarkMode));
    }

    [Theory]
    [InlineData(true)]
    [InlineData(false)]
    public async Task A_language_choice_is_kept_and_reloads_the_page(bool signedIn)
    {
        var page = await Settings(signedIn ? null : "");
        await page.InvokeAsync(() => page.FindComponent<MudSelect<string>>().Instance.ValueChanged.InvokeAsync("it"));

        Assert.True(LastNavigation.ForceLoad);
        Assert.Contains(Browser.Calls, c => c.Identifier == "setLanguage" && (string)c.Args[0]! == "it");
        page.WaitForAssertion(() => Assert.Contains("\"it\"", Browser.LocalStorage["PublicCacheData"]));
        // Only a signed-in user holds a settings record that takes the language. Signed out, the
        // choice lives only in the public cache.
        Assert.Equal(signedIn ? "it" : null, page.Instance.CascadingState.User?.Settings.LanguageId);
        if (!signedIn) return;
        Button("Update").Click();
        page.WaitForAssertion(() => Assert.Equal("it", Server.Settings.LanguageId));
    }

    [Theory]
    [InlineData("new", "me@example.com", "User data updated with success.")]
    [InlineData("taken", "", "This user name is taken.")]
    [InlineData("new", "not-an-email", "The email is not valid.")]
    public async Task The_profile_is_saved_or_the_server_says_why_not(string name, string email, string message)
    {
        string taken = NewName();
        // The taken name belongs to another user created in a separate context, so this one stays
        // signed in as me.
        await using (var other = new AppTestContext()) await other.SignUpAsync(taken);
        await Settings();
        // The account is captured before the submit, so a rename cannot make the lookup by the old
        // name fail.
        var account = Server;
        var wanted = name == "new" ? NewName() : taken;
        Submit(("#UserFormUsername", wanted), ("#UserFormEmail", email));

        Root.WaitForAssertion(() => Assert.Contains(message, Root.Markup));
        // Only a new name with a valid e-mail changes both fields on the server. Otherwise neither
        // changes.
        Assert.Equal(name == "new" && email != "not-an-email", account.UserName == wanted && account.Email == email);
        // Success or failure, the cached username must match what the server holds.
        Assert.Equal(account.UserName, Storage.GetLocalSync<PrivateCacheData>("PrivateCacheData")!.UserForm!.Username);
    }

    [Theory]
    [InlineData(Password, "Better8pw", "Password updated with success.")]
    [InlineData("Wrong1pass", "Better8pw", "The current password is wrong.")]
    [InlineData(Password, "weak", "an upper-case and a lower-case letter")]
    public async Task The_password_changes_with_the_current_one_and_works_at_the_next_login(string current, string next, string message)
    {
        await Settings();
        Submit(("#UserFormCurrentPassword", current), ("#UserFormNewPassword", next), ("#UserFormRepeatNewPassword", next));

        Root.WaitForAssertion(() => Assert.Contains(message, Root.Markup));
        var login = await Get<IAuthenticationService>().Login(new LoginForm { Username = me, Password = next });
        // The new password works at the next login only when the success message appeared.
        Assert.Equal(message.StartsWith("Password"), login.IsValid);
    }

    [Theory]
    [InlineData(false)]
    [InlineData(true)]
    public async Task Delete_account_removes_it_and_signs_out_but_admins_have_no_such_button(bool admin)
    {
        var page = await Settings(admin ? "admin" : null);
        Assert.Equal(!admin, page.Markup.Contains("Delete account"));
        if (admin) return;
        Button("Delete account").Click();
        // Clicking Delete account opens a confirmation, and Yes is only in the markup once it is
        // shown.
        Root.WaitForAssertion(() => Assert.Contains("Yes", Root.Markup));
        Button("Yes").Click();

        page.WaitForAssertion(() => Assert.Null(page.Instance.CascadingState.User));
        Assert.DoesNotContain("Delete account", page.Markup);
        Assert.False(await Get<IAuthenticationService>().IsAuthenticated());
        Assert.False((await Get<IAuthenticationService>().Login(new LoginForm { Username = me, Password = Password })).IsValid);
    }

    [Fact]
    public async Task Device_options_persist_storage_and_start_the_service_ping()
    {
        // The browser accepts the persistent-storage request.
        Browser.Answers["tryPersistData"] = _ => true;
        var page = await Settings();
        var switches = page.FindComponent<UserDataAndPersonalizationSettings>().FindComponents<MudSwitch<bool>>();
        // The first switch asks for persistent storage and the second starts the service ping.
        switches[0].Find("input").Change(true);
        switches[1].Find("input").Change(true);

        // Persistent storage cannot be undone, so its switch turns disabled once it has been
        // granted.
        page.WaitForAssertion(() => Assert.True(switches[0].Find("input").HasAttribute("disabled")));
        Assert.Contains(Browser.Calls, c => c.Identifier == "startStopOnlinePing" && (bool)c.Args[0]!);
        var cache = page.Instance.CascadingState.PublicCache;
        Assert.True(cache.IsDataPersisted && cache.IsServicePingOn);
    }

    [Fact]
    public async Task Clean_cache_reloads_and_the_update_section_checks_the_release()
    {
        var page = await Settings();
        Assert.True(Browser.Called("checkRelease"));
        Assert.Contains("is up-to-date", page.Markup);

        Button("Clean cache").Click();
        Assert.True(LastNavigation.ForceLoad);
    }

    [Fact]
    public void With_no_app_tabs_the_app_settings_say_so_between_General_and_Logs()
    {
        var page = RenderPage<SettingsApp>("/settings/app/x", p => p.Add(x => x.Key, "x"));
        Assert.Contains("No settings for this app yet.", page.Markup);
        // The pattern spans line breaks, so it only requires the main link to come before the logs
        // link in the whole markup.
        Assert.Matches("/settings/main(.|\n)*/settings/logs", Root.Markup);
    }

    [Fact]
    public async Task The_logs_page_lists_logged_errors_and_Reload_reads_new_ones()
    {
        // Both the exception form and the message form of ProcessError write entries that the logs
        // page reads.
        await Get<ILoggingService>().ProcessError(new HttpRequestException("backend down"), "UserService.GetUser");
        var page = RenderPage<SettingsLogs>("/settings/logs");
        page.WaitForAssertion(() => Assert.Contains("backend down", page.Markup));

        await Get<ILoggingService>().ProcessError("still down", "DataService.GetLanguages");
        Button("Reload logs").Click();
        page.WaitForAssertion(() => Assert.Contains("DataService.GetLanguages", page.Markup));
    }

    [Theory]
    [InlineData(101, 101, 1)]
    [InlineData(102, 52, 51)]
    public async Task The_log_store_drops_the_50_oldest_once_the_key_span_reaches_100(int adds, int kept, int oldest)
    {
        Start();
        for (var i = 0; i < adds; i++) await Storage.DbStorage.AddLog("error " + i, "test");

        var keys = await Storage.DbStorage.GetPrimaryKeys<int>("ClientsLogs");
        Assert.Equal((kept, oldest, adds), (keys.Length, keys.Min(), keys.Max()));
    }
}
