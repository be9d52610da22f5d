/*
 * Runs bUnit tests of the admin pages against the in-process test backend. Each test signs users
 * in through the AppTestContext helpers, renders a page, clicks by visible text or aria-label, and
 * waits for the expected toast text in the markup. Results are checked in three places: the
 * rendered markup, the JS interop calls that Browser records, and direct HTTP requests built by
 * Send. Some tests seed or change BackendStore directly; the log tests hold its Gate while they
 * rewrite the shared log list.
 */
using System.Net;
using System.Net.Http.Headers;
using System.Net.Http.Json;
using AngleSharp.Dom;
using Bunit;
using Landeza.Client.SharedComponents.Pages;
using Landeza.Client.SharedComponents.Storage;
using Landeza.Shared;
using Landeza.Shared.Data;
using Landeza.Shared.Json;
using Landeza.Shared.User;
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Authorization;
using Microsoft.Extensions.DependencyInjection;
using Microsoft.JSInterop;
using MudBlazor;

namespace Landeza.Tests;

public class AdminTests : AppTestContext
{
    /// <summary>
    /// Matches the trimmed text or the aria-label, so icon buttons can be found too. Last picks the
    /// most recently rendered match, such as a dialog's button over the page's. With no match it
    /// throws, which lets WaitForAssertion retry.
    /// </summary>
    IElement Button(string label) =>
        Root.FindAll("button").Last(b => b.TextContent.Trim() == label || b.GetAttribute("aria-label") == label);

    Task Click(string label, bool confirm = false) => Click(Button(label), confirm);

    /// <summary>
    /// The click's handler may wait on a confirmation dialog, so the click is started first and
    /// awaited only after Yes has been pressed. Awaiting it before that would leave it pending.
    /// </summary>
    async Task Click(IElement element, bool confirm = false)
    {
        var click = element.ClickAsync(new());
        // Retries until the dialog's Yes button has rendered.
        if (confirm) { Root.WaitForAssertion(() => Button("Yes")); await Button("Yes").ClickAsync(new()); }
        await click;
    }

    /// <summary>
    /// Searches the whole Root markup, not one page's markup, and waits until the text appears.
    /// </summary>
    void Toast(string text) => Root.WaitForAssertion(() => Assert.Contains(text, Root.Markup));

    /// <summary>
    /// Opens the More actions menu, then clicks the first menu item whose text contains the given
    /// item.
    /// </summary>
    async Task Menu(string item, bool confirm = false)
    {
        await Click("More actions");
        await Click(Root.FindAll(".mud-menu-item").First(i => i.TextContent.Contains(item)), confirm);
    }

    /// <summary>Signs the user up and the admin in, and opens the user's row on /admin/activities.</summary>
    async Task<(JwtUser, IRenderedComponent<AdminActivities>)> OpenUser(string user)
    {
        await SignUpAsync(user);
        await SignInAsync("admin");
        // The admin's sign-in ended the sign-up's session.
        var signedIn = (await (await Login(user)).Content.ReadFromJsonAsync<JwtUser>(LandezaJson.Web))!;
        // Waits for the account list to load. The search then narrows it to this user, so the
        // clicked row is theirs.
        var page = RenderPage<AdminActivities>("/admin/activities");
        page.WaitForAssertion(() => Assert.Contains(user, page.Markup));
        // Act applies the input and the click, then lets the component render.
        Act(() =>
        {
            page.Find("input").Input(user);
            page.FindAll("tr").First(r => r.TextContent.Contains(user)).Click();
        });
        return (signedIn, page);
    }

    static Task<HttpResponseMessage> Send(HttpMethod method, string path, object? body, string? token = null)
    {
        // "{culture}" in the API paths becomes "en". The body is serialized as its runtime type,
        // so a derived form's properties are sent too.
        var request = new HttpRequestMessage(method, path.Replace("{culture}", "en"))
        { Content = body is null ? null : JsonContent.Create(body, body.GetType(), options: LandezaJson.Web) };
        if (token is not null) request.Headers.Authorization = new AuthenticationHeaderValue("Bearer", token);
        // The bearer token, when given, authenticates the request as that user instead of the test
        // context's session.
        return Backend.CreateClient().SendAsync(request);
    }

    static Task<HttpResponseMessage> Login(string user) =>
        Send(HttpMethod.Post, ApiPaths.User.Login, new LoginForm { Username = user, Password = Password });

    [Fact]
    public async Task Stores_written_from_an_array_read_back()
    {
        Start();
        var storage = Get<IUpdatedStorage<DefaultDbDexieStorage>>();
        await storage.SetAll("UserStatsCacheOnly", new[] { new ViewUserStats { UserName = "a" } });
        Assert.Equal("a", Assert.Single((await storage.GetAll<ViewUserStats>("UserStatsCacheOnly"))!).UserName);
        await storage.SetAll("ServerLogs", new[] { new ViewLog { Id = "1", Level = "Error" } });
        Assert.Equal("Error", Assert.Single((await storage.GetAll<ViewLog>("ServerLogs"))!).Level);
    }

    [Fact]
    public async Task Accounts_list_searches_and_a_row_opens_the_detail_with_a_copyable_id()
    {
        var name = NewName();
        var (user, page) = await OpenUser(name);
        // The search on the unique name leaves exactly one account.
        Assert.Contains("1 accounts", page.Markup);
        Assert.Contains("href=\"/admin/activities\"", Root.Markup);
        page.WaitForAssertion(() => Assert.Contains(user.UserId, page.Markup));
        Assert.Contains("Signed in", page.Markup);
        Assert.Contains("isUser", page.Markup);
        await Click("Copy the user id");
        // Browser records every JS call, so the clipboard write is checked by identifier and by
        // its first argument.
        Assert.Contains(Browser.Calls, c => c.Identifier == "navigator.clipboard.writeText" && (string?)c.Args[0] == user.UserId);
        Toast("User id copied.");
    }

    [Fact]
    public async Task A_ban_refuses_the_users_next_request_and_login_until_unbanned()
    {
        var name = NewName();
        var (user, _) = await OpenUser(name);
        await Click("Ban", confirm: true);
        Toast($"{name} is banned.");
        // The token issued before the ban now gets 401, while a fresh login gets 403.
        Assert.Equal(HttpStatusCode.Unauthorized, (await Send(HttpMethod.Get, ApiPaths.User.Settings, null, user.Token)).StatusCode);
        Assert.Equal(HttpStatusCode.Forbidden, (await Login(name)).StatusCode);
        await Click("Unban", confirm: true);
        Toast($"{name} can sign in again.");
        Assert.Equal(HttpStatusCode.OK, (await Login(name)).StatusCode);
    }

    [Fact]
    public async Task Only_active_non_admin_accounts_have_a_ban_button()
    {
        var (deleted, active) = (NewName(), NewName());
        await SignUpAsync(active);
        await SignUpAsync(deleted);
        // Marks the account as deleted directly in the backend store, without going through the
        // UI.
        BackendStore.Find(deleted)!.DeletionDate = DateTime.UtcNow;
        await SignInAsync("admin");
        var page = RenderPage<AdminActivities>("/admin/activities");
        page.WaitForAssertion(() => Assert.Contains(active, page.Markup));
        // Looks only inside the first row that contains the name, for a button whose aria-label is
        // Ban.
        bool HasBan(string user) => page.FindAll("tr").First(r => r.TextContent.Contains(user))
            .QuerySelectorAll("button").Any(b => b.GetAttribute("aria-label") == "Ban");
        Assert.True(HasBan(active));
        Assert.False(HasBan(deleted));
        Assert.False(HasBan("admin"));
    }

    [Fact]
    public async Task Edited_limits_are_saved_listed_with_their_reason_and_enforced()
    {
        var name = NewName();
        var (user, page) = await OpenUser(name);
        await Click("Edit limits");
        // The first limit field is set to 0. The final assertion expects that limit to make the
        // user's group creation fail with 400.
        page.Find("form input").Change("0");
        page.Find("form textarea").Change("Trial over");
        await page.Find("form").SubmitAsync();
        Toast($"Limits updated for {name}.");
        page.WaitForAssertion(() => Assert.Contains("Trial over", page.Markup));
        Assert.Equal(HttpStatusCode.BadRequest,
            (await Send(HttpMethod.Post, ApiPaths.User.Group, new UpsertUserGroupForm { Name = "Team" }, user.Token)).StatusCode);
    }

    /// <summary>
    /// Sizes are typed in MB and stored in bytes. 0.5 × 1048576 = 524288 and 1.5 × 1048576 =
    /// 1572864. The blank entry in ".pdf, ,.png" is dropped and the rest trimmed. 2048 MB would be
    /// 2147483648 bytes, one past int.MaxValue, so the expected file size is int.MaxValue.
    /// </summary>
    [Theory]
    [InlineData("0.5", ".pdf, ,.png", "1.5", 524288, new[] { ".pdf", ".png" }, 1572864L)]
    [InlineData("2048", "", "0", int.MaxValue, new string[0], 0L)]
    public async Task The_limit_form_sends_sizes_in_bytes_and_file_types_as_a_list(
        string fileMb, string types, string backupMb, int fileBytes, string[] typeList, long backupBytes)
    {
        // Restricts the form to these three limits. The inputs[0..2] below rely on them appearing
        // in this order.
        Services.AddSingleton(Descriptor with
        { AdminLimitKeys = ["Discussion_MaxAllowedFileSize", "Discussion_ValidUploadFilesTypes", "Workouts_MaxBackupSize"] });
        var name = NewName();
        var (_, page) = await OpenUser(name);
        await Click("Edit limits");
        var inputs = page.Find("form").QuerySelectorAll("input");
        inputs[0].Change(fileMb);
        inputs[1].Change(types);
        inputs[2].Change(backupMb);
        page.Find("form textarea").Change("Plan change");
        await page.Find("form").SubmitAsync();
        Toast($"Limits updated for {name}.");
        // Reads what was saved from the backend store, not from the page.
        var limits = BackendStore.Find(name)!.Settings.Limits;
        Assert.Equal((fileBytes, backupBytes), (limits.Discussion_MaxAllowedFileSize, limits.Workouts_MaxBackupSize));
        Assert.Equal(typeList, limits.Discussion_ValidUploadFilesTypes);
    }

    [Fact]
    public async Task Backup_downloads_the_accounts_as_json_named_by_brand_and_time()
    {
        await SignInAsync("admin");
        RenderPage<AdminActivities>("/admin/activities");
        await Menu("Download a backup", confirm: true);
        var download = Browser.Calls.Single(c => c.Identifier == "download");
        // The file name carries the date and time down to seconds. The bytes are the JSON backup,
        // which contains the admin account.
        Assert.Matches(@"^landeza-backup-\d{4}-\d\d-\d\d_\d\d-\d\d-\d\d\.json$", (string)download.Args[0]!);
        Assert.Contains("\"admin\"", System.Text.Encoding.UTF8.GetString((byte[])download.Args[1]!));
    }

    /// <summary>
    /// The last bold text reads "shown/loaded". Loaded takes the number after the slash, so
    /// "100/100" gives 100.
    /// </summary>
    string Counts(IRenderedComponent<AdminLogs> page) => page.FindAll("b").Last().TextContent;
    int Loaded(IRenderedComponent<AdminLogs> page) => int.Parse(Counts(page).Split('/')[1]);

    [Fact]
    public async Task Logs_load_more_records_on_refresh_and_older_ones_are_deleted()
    {
        // Only this test's logs: the other tests' requests are logged in the same store.
        await BackendStore.Gate.WaitAsync();
        // There are 150 Debug logs, one minute apart, all dated in 2000. They are older than any
        // request log, so Delete old logs should remove all of them.
        BackendStore.Logs.Clear();
        BackendStore.Logs.AddRange(Enumerable.Range(0, 150).Select(i => new ViewLog
        { Id = Guid.NewGuid().ToString(), Timestamp = new DateTime(2000, 1, 1).AddMinutes(i), Level = "Debug" }));
        BackendStore.Gate.Release();
        await SignInAsync("admin");
        var page = RenderPage<AdminLogs>("/admin/logs");
        // Only 100 of the 150 seeded logs load at first.
        page.WaitForAssertion(() => Assert.Equal("100/100", Counts(page)));
        // Picks 500 by invoking the select's ValueChanged on the renderer's dispatcher, instead of
        // driving the dropdown.
        await page.InvokeAsync(() => page.FindComponent<MudSelect<int>>().Instance.ValueChanged.InvokeAsync(500));
        await Click("Refresh logs");
        // More than 150 is checked, not equality, because logs from other tests' requests arrive
        // after the Gate is released.
        page.WaitForAssertion(() => Assert.True(Loaded(page) > 150));
        await Menu("Delete old logs");
        await Click("Delete", confirm: true);
        page.WaitForAssertion(() => Assert.DoesNotContain(BackendStore.Logs, l => l.Timestamp.Year == 2000));
        page.WaitForAssertion(() => Assert.True(Loaded(page) < 150));
    }

    [Theory]
    [InlineData("zq", "All", 2)]
    [InlineData("ZQ", "All", 2)]
    [InlineData("zq", "Error", 1)]
    [InlineData("zq beta", "Warning", 0)]
    public async Task Logs_filter_by_message_text_ignoring_case_and_by_level(string search, string level, int expected)
    {
        // The tag makes this run's two messages unique among the logs of the other tests.
        var tag = Guid.NewGuid().ToString("N")[..6];
        BackendStore.Log("Warning", $"zq{tag} alpha");
        BackendStore.Log("Error", $"zq{tag} beta");
        await SignInAsync("admin");
        var page = RenderPage<AdminLogs>("/admin/logs");
        page.WaitForAssertion(() => Assert.NotEqual("0/0", Counts(page)));
        // With the tag "a1b2c3", "ZQ" becomes "ZQA1B2C3", which matches both messages only if case
        // is ignored. "zq beta" matches just the Error message, so the Warning level gives 0.
        page.Find("form input").Change(search.Replace("zq", "zq" + tag).Replace("ZQ", "ZQ" + tag.ToUpperInvariant()));
        await page.InvokeAsync(() => page.FindComponents<MudSelect<string>>()[0].Instance.ValueChanged.InvokeAsync(level));
        await page.Find("form").SubmitAsync();
        Assert.StartsWith($"{expected}/", Counts(page));
    }

    [Fact]
    public async Task Design_showcase_opens_its_popup_dialog_sheet_share_dialog_and_toasts()
    {
        await SignInAsync("admin");
        RenderPage<AdminDesign>("/admin/design");
        // Left unawaited because the click completes only once the confirmation is answered with
        // No.
        _ = Button("Confirmation").ClickAsync(new());
        Toast("Do you really want to delete this item?");
        await Button("No").ClickAsync(new());
        await Click("Dialog");
        Root.WaitForAssertion(() => Root.Find(".s-dialog"));
        await Click("Edit");
        Root.WaitForAssertion(() => Root.Find(".s-sheet-panel input"));
        await Click("Share");
        Root.WaitForAssertion(() => Root.Find("input[value='ABCD-1234']"));
        await Click("Success");
        Toast("Action completed with success.");
    }

    [Theory]
    [InlineData(false, "navigator.clipboard.writeText", "Copy code to clipboard")]
    [InlineData(true, "shareText", "Share")]
    public async Task Share_dialog_copies_the_code_or_shares_it_on_mobile(bool mobile, string call, string label)
    {
        // Registered after Browser, so this wrapper becomes the page's IJSRuntime.
        if (mobile) Services.AddSingleton<IJSRuntime>(new MobileBrowser(Browser));
        await SignInAsync("admin");
        RenderPage<AdminDesign>("/admin/design");
        await Click("Share");
        // The action button sits in the same input frame as the read-only field that shows the
        // code.
        IElement CodeAction() => Root.FindAll(".mud-input").First(d => d.QuerySelector("input[value='ABCD-1234']") != null)
            .QuerySelector("button")!;
        Root.WaitForAssertion(() => Assert.Equal(label, CodeAction().GetAttribute("aria-label")));
        await CodeAction().ClickAsync(new());
        Assert.Contains(Browser.Calls, c => c.Identifier == call && c.Args.Contains("ABCD-1234"));
    }

    [Fact]
    public async Task A_non_admin_gets_neither_the_admin_link_nor_the_admin_pages()
    {
        await SignInAsync(NewName());
        // Routes to AdminActivities through authorization. A non-admin gets UnauthorizedRedirect
        // instead of the page.
        RenderPage<AuthorizeRouteView>("/admin/activities", p => p
            .Add(v => v.RouteData, new RouteData(typeof(AdminActivities), new Dictionary<string, object?>()))
            .Add(v => v.NotAuthorized, _ => b => { b.OpenComponent<UnauthorizedRedirect>(0); b.CloseComponent(); }));
        Assert.DoesNotContain("/admin/activities", Root.Markup);
        Assert.Empty(Root.FindComponents<AdminActivities>());
        // The redirect has navigated away from the admin path.
        Assert.DoesNotContain("/admin", Get<NavigationManager>().Uri);
    }

    /// <summary>A phone's browser: narrow, with the share API.</summary>
    sealed class MobileBrowser(FakeBrowser browser) : IJSInProcessRuntime
    {
        /// <summary>
        /// Answers true to the share check and to the narrow-screen media query, which makes the
        /// page act as mobile. The cast only works when T is bool. Every other call goes to the
        /// wrapped FakeBrowser, so it still shows up in Browser.Calls.
        /// </summary>
        public T Invoke<T>(string id, params object?[]? args) =>
            id is "canShare" or "mudResizeListener.matchMedia" ? (T)(object)true : browser.Invoke<T>(id, args);
        public ValueTask<T> InvokeAsync<T>(string id, object?[]? args) => ValueTask.FromResult(Invoke<T>(id, args));
        /// <summary>
        /// The cancellation token is ignored, and the call completes synchronously through Invoke.
        /// </summary>
        public ValueTask<T> InvokeAsync<T>(string id, CancellationToken ct, object?[]? args) => InvokeAsync<T>(id, args);
    }
}
