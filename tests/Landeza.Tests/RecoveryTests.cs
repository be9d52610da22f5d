/*
 * Covers password recovery end to end against the in-process backend. A static Mailbox is added as
 * a logging provider to the backend's logger factory and catches the log line that carries the
 * recovery link, so tests read the code where a real mail would carry it. UserWithEmail signs up
 * in a throwaway context and writes the e-mail straight into the backend store, which leaves the
 * current context signed out. RecoveryCode then asks for a link through UserService and cuts the
 * code out of the captured link. The page tests render the Login and PasswordRecovery pages with
 * that code. The last test checks that jobs queued until online keep running after one of them
 * throws.
 */
using Bunit;
using Landeza.Client.SharedComponents.Components;
using Landeza.Client.SharedComponents.Pages;
using Landeza.Client.SharedComponents.Services;
using Landeza.Shared.User;
using Microsoft.AspNetCore.Components;
using Microsoft.Extensions.DependencyInjection;
using Microsoft.Extensions.Logging;

namespace Landeza.Tests;

public class RecoveryTests : AppTestContext
{
    const string NewPassword = "Fresh8pass";

    /// <summary>
    /// Touching Mail.Value creates the mailbox and registers it with the backend before any test
    /// sends a recovery request. Otherwise the first link could be logged before anyone listens.
    /// </summary>
    public RecoveryTests() => _ = Mail.Value;

    /// <summary>A user with a saved e-mail, signed up in another session so this one stays signed out.</summary>
    static async Task<string> UserWithEmail()
    {
        var name = NewName();
        // The other context is disposed once the sign-up finishes, so its session never reaches
        // this test's context.
        using (var other = new AppTestContext()) await other.SignUpAsync(name);
        BackendStore.Find(name)!.Email = name + "@mail.example";
        return name;
    }

    /// <summary>Asks for a link through the library's UserService and reads the code from the backend's console.</summary>
    async Task<string> RecoveryCode(string name)
    {
        Start();
        Assert.True((await Get<UserService>().RecoverPassword(new PasswordRecoveryForm { Email = name + "@mail.example" })).IsValid);
        // Link holds the last recovery line logged, and the code is everything after
        // "/password-recovery/". For example, a link ending in "/password-recovery/abc" gives
        // "abc".
        return Mail.Value.Link!.Split("/password-recovery/")[1];
    }

    [Fact]
    public async Task Request_SendsTheLinkOrShowsTheServersMessage()
    {
        var name = await UserWithEmail();
        var page = RenderPage<Login>("/recover-password");
        page.Find("#usernameRecovery").Change(name);
        page.Find("form").Submit();
        page.WaitForAssertion(() => Assert.Contains("Recovery email sent with success.", page.Markup));
        // The code part must be 127 characters drawn from letters, digits, "_" and "-".
        Assert.Matches("^https://localhost:7180/password-recovery/[A-Za-z0-9_-]{127}$", Mail.Value.Link);

        // The second request runs through InvokeAsync because the page has already re-rendered
        // after the first submit.
        await page.InvokeAsync(() => page.Find("#usernameRecovery").Change(NewName("nobody")));
        await page.InvokeAsync(() => page.Find("form").Submit());
        page.WaitForAssertion(() => Assert.Contains("No account with a saved email matches.", page.Markup));
        Assert.DoesNotContain("Recovery email sent with success.", page.Markup);
    }

    [Fact]
    public async Task Reset_ChangesThePasswordOnceAndGoesToLogin()
    {
        var name = await UserWithEmail();
        var code = await RecoveryCode(name);
        var page = RenderPage<PasswordRecovery>("/password-recovery/" + code, p => p.Add(x => x.rc, code));
        // The fieldset stays disabled until the page has checked the code, so the inputs can only
        // be filled after that.
        page.WaitForAssertion(() => Assert.Null(page.Find("fieldset").GetAttribute("disabled")));
        page.Find("#UserFormNewPassword").Change(NewPassword);
        page.Find("#UserFormRepeatNewPassword").Change(NewPassword);
        page.Find("form").Submit();
        page.WaitForAssertion(() => Assert.Contains("Password updated with success.", page.Markup));
        var left = new TaskCompletionSource<string>();
        // Subscribes after the success message so that only the navigation that follows the update
        // is caught. TrySetResult keeps the first location and ignores later ones.
        Get<NavigationManager>().LocationChanged += (_, e) => left.TrySetResult(e.Location);

        var auth = Get<IAuthenticationService>();
        // The old Password from AppTestContext must now fail and the new one succeed, which shows
        // the reset reached the backend.
        Assert.False((await auth.Login(new LoginForm { Username = name, Password = Password })).IsValid);
        Assert.True((await auth.Login(new LoginForm { Username = name, Password = NewPassword })).IsValid);
        // A code works once: after a successful reset the backend reports it invalid.
        Assert.True((await Get<UserService>().IsValidRecoveryCode(code)).IsInvalid);
        Assert.EndsWith("/login", await left.Task.WaitAsync(TimeSpan.FromSeconds(10)));
    }

    [Fact]
    public async Task Reset_MismatchedRepetitionIsNotSent()
    {
        var code = await RecoveryCode(await UserWithEmail());
        var page = RenderPage<PasswordRecovery>("/password-recovery/" + code, p => p.Add(x => x.rc, code));
        page.WaitForAssertion(() => Assert.Null(page.Find("fieldset").GetAttribute("disabled")));
        page.Find("#UserFormNewPassword").Change(NewPassword);
        page.Find("#UserFormRepeatNewPassword").Change(NewPassword + "x");
        page.Find("form").Submit();
        page.WaitForAssertion(() => Assert.Contains("The passwords do not match.", page.Markup));
        // The code is still valid afterwards, which shows the mismatch was caught on the page and
        // nothing was sent.
        Assert.True((await Get<UserService>().IsValidRecoveryCode(code)).IsValid);
    }

    [Fact]
    public void Reset_BadCodeIsRefusedAndTheFormStaysDisabled()
    {
        // Has the same length as real codes, so only its value differs and the backend is the one
        // that refuses it.
        var code = new string('a', 127);
        var page = RenderPage<PasswordRecovery>("/password-recovery/" + code, p => p.Add(x => x.rc, code));
        page.WaitForAssertion(() => Assert.Contains("This recovery link is not valid any more.", page.Markup));
        Assert.NotNull(page.Find("fieldset").GetAttribute("disabled"));
    }

    [Fact]
    public void Jobs_waiting_to_be_online_all_run_when_one_of_them_fails()
    {
        Start();
        var root = Render<CascadingState>(p => p.AddChildContent<TwoJobs>());
        var jobs = root.FindComponent<TwoJobs>();
        jobs.WaitForState(() => jobs.Instance.SecondRan);
        // The first job's exception ends up as a row in the browser's ClientsLogs store, and
        // SecondRan shows the queue went on past the failure.
        Assert.Contains("first job", string.Concat(Browser.Stores.Single(s => s.Key.EndsWith("/ClientsLogs")).Value.Rows.Values.Select(r => r.Value.ToJsonString())));
    }

    /// <summary>A page that, like the recovery page offline, queues work until the app is online.</summary>
    sealed class TwoJobs : LocalizableComponentBase
    {
        public bool SecondRan;

        protected override void OnInitialized()
        {
            // Queued before polling starts. Both jobs wait until the 50 ms poll finds the app
            // online, and they are queued in this order.
            WhenOnline(() => throw new InvalidOperationException("first job"));
            WhenOnline(() => { SecondRan = true; return Task.CompletedTask; });
            StartOnlinePolling(TimeSpan.FromMilliseconds(50));
        }
    }

    static readonly Lazy<Mailbox> Mail = new(() =>
    {
        var mailbox = new Mailbox();
        Backend.Services.GetRequiredService<ILoggerFactory>().AddProvider(mailbox);
        return mailbox;
    });

    /// <summary>The backend's console where it writes the recovery link a mail server would send.</summary>
    sealed class Mailbox : ILoggerProvider, ILogger
    {
        public string? Link;
        public ILogger CreateLogger(string categoryName) => this;
        public bool IsEnabled(LogLevel logLevel) => true;
        public IDisposable? BeginScope<TState>(TState state) where TState : notnull => null;
        public void Log<TState>(LogLevel level, EventId id, TState state, Exception? ex, Func<TState, Exception?, string> formatter)
        {
            // Only lines containing "/password-recovery/" count. The link is the text after the
            // last ": ", and each matching line replaces the previous Link.
            if (formatter(state, ex) is var text && text.Contains("/password-recovery/")) Link = text.Split(": ")[^1];
        }
        public void Dispose() { }
    }
}
