/*
 * Tests the shared model layer: a WebResult's validity surviving a JSON round trip with the web
 * options, the DataAnnotations rules on the account forms, the culture-dependent number, clock and
 * size formatters, and the claim-based authorization policies. The form tests go through one
 * validation helper. The policy test builds a small service container so that the real
 * authorization service evaluates the registered policies.
 */
using System.ComponentModel.DataAnnotations;
using System.Globalization;
using System.Security.Claims;
using System.Text.Json;
using Landeza.Shared;
using Landeza.Shared.Json;
using Landeza.Shared.User;
using Microsoft.AspNetCore.Authorization;
using Microsoft.Extensions.DependencyInjection;

namespace Landeza.Tests;

public class SharedTests
{
    /// <summary>
    /// validateAllProperties makes every attribute run, not only Required, and the null results
    /// list drops the messages, so a test sees only pass or fail.
    /// </summary>
    static bool Valid(object form) => Validator.TryValidateObject(form, new ValidationContext(form), null, validateAllProperties: true);

    [Fact]
    public void A_WebResult_is_valid_when_new_and_stays_invalid_through_JSON_once_invalidated()
    {
        var result = new WebResult();
        // A fresh result must come back valid after serializing and deserializing with the same
        // options.
        Assert.True(JsonSerializer.Deserialize<WebResult>(JsonSerializer.Serialize(result, LandezaJson.Web), LandezaJson.Web)!.IsValid);

        // Invalidate returns the same instance, so it can be chained.
        Assert.Same(result, result.Invalidate("Not allowed.", 403));
        Assert.True(result.IsInvalid);
        var json = JsonSerializer.Serialize(result, LandezaJson.Web);
        // The web options write camelCase names, so the flag appears as isValid.
        Assert.Contains("\"isValid\":false", json);
        var read = JsonSerializer.Deserialize<WebResult>(json, LandezaJson.Web)!;
        Assert.Equal((false, "Not allowed.", 403), (read.IsValid, read.ErrorMessage, read.StatusCode));
    }

    /// <summary>
    /// Length bounds traced: "Abcdefg" is 7 characters and passes while "Abcdef" at 6 fails, and
    /// "Ab" plus 126 padding makes 128 and passes while 127 padding makes 129 and fails.
    /// </summary>
    [Theory]
    [InlineData("Abcdefg", 0, true)]
    [InlineData("Abcdef", 0, false)]
    [InlineData("Ab", 126, true)]
    [InlineData("Ab", 127, false)]
    [InlineData("abcdefg1", 0, false)]
    [InlineData("ABCDEFG1", 0, false)]
    [InlineData("Abc defg", 0, false)]
    [InlineData("Abcdefg\t", 0, false)]
    public void A_new_password_needs_7_to_128_characters_both_cases_and_no_spaces(string start, int pad, bool valid)
    {
        var password = start + new string('x', pad);
        // Both password forms must apply the same rule to the new password.
        Assert.Equal(valid, Valid(new UserPasswordForm { OldPassword = "old", NewPassword = password, RepeatedPassword = password }));
        Assert.Equal(valid, Valid(new NewPasswordForm { RecoveryCode = "code", NewPassword = password, RepeatedPassword = password }));
    }

    /// <summary>
    /// A username of a single space with an empty email still fails, so whitespace does not count
    /// as a name; either field alone is enough.
    /// </summary>
    public static TheoryData<object, bool> Forms => new()
    {
        { new UserPasswordForm { OldPassword = "", NewPassword = "Abcdefg", RepeatedPassword = "Abcdefg" }, false },
        { new UserPasswordForm { OldPassword = "old", NewPassword = "Abcdefg", RepeatedPassword = "AbcdefG" }, false },
        { new NewPasswordForm { RecoveryCode = "", NewPassword = "Abcdefg", RepeatedPassword = "Abcdefg" }, false },
        { new LoginForm { Username = "", Password = "x" }, false },
        { new UserForm { Username = "" }, false },
        { new UpsertUserGroupForm { Name = "" }, false },
        { new UpdateUserLimitsForm { ChangeReason = null }, false },
        { new PasswordRecoveryForm { Username = " ", Email = "" }, false },
        { new PasswordRecoveryForm { Username = "me" }, true },
        { new PasswordRecoveryForm { Email = "me@mail.example" }, true },
    };

    [Theory]
    [MemberData(nameof(Forms))]
    public void Forms_need_required_fields_an_equal_repetition_and_a_name_or_email(object form, bool valid)
        => Assert.Equal(valid, Valid(form));

    [Fact]
    public void Formatters_show_counts_clocks_sizes_and_the_unlimited_label()
    {
        // The culture is fixed so that group and decimal separators do not depend on the machine;
        // 1234.6 rounds to "1,235".
        CultureInfo.CurrentCulture = new CultureInfo("en-GB");
        Assert.Equal(("12,345", "1,235"), (12345.ToDefaultCount(), 1234.6.ToDefaultCount()));
        // Inputs are milliseconds: 65,000 is 65 s, "1:05", and 3,725,000 is 3,725 s, "1:02:05".
        // Negative and NaN both fall back to "0:00".
        Assert.Equal(("1:05", "1:02:05", "0:00", "0:00"),
            (65_000d.ToDefaultClock(), 3_725_000d.ToDefaultClock(), (-5d).ToDefaultClock(), double.NaN.ToDefaultClock()));
        // 1536 bytes is 1.5 × 1024, so "1.5 KB", and 3 << 20 is exactly 3 MB.
        Assert.Equal(("512 B", "1.5 KB", "3 MB"), (512L.ToDefaultFileSize(), 1536L.ToDefaultFileSize(), (3L << 20).ToDefaultFileSize()));
        // The maximum of each type, int or short, shows the unlimited label rather than a number.
        Assert.Equal(("1,234", "5", "∞", "∞"),
            (1234.ToDefaultLimit("∞"), ((short)5).ToDefaultLimit("∞"), int.MaxValue.ToDefaultLimit("∞"), short.MaxValue.ToDefaultLimit("∞")));
        // 1,500,000 / 1,048,576 gives about 1.43, and 10 << 30 bytes is 10,240 MB. The int and
        // long maxima both map to the label.
        Assert.Equal(("5 MB", "1.43 MB", "10,240 MB", "∞", "∞"),
            ((5 << 20).ToDefaultLimitMBytesFromBytes("∞"), 1_500_000.ToDefaultLimitMBytesFromBytes("∞"), (10L << 30).ToDefaultLimitMBytesFromBytes("∞"),
             int.MaxValue.ToDefaultLimitMBytesFromBytes("∞"), long.MaxValue.ToDefaultLimitMBytesFromBytes("∞")));
    }

    [Theory]
    [InlineData("isUser=true", "isUser", true)]
    [InlineData("isUser=true", "isAdmin", false)]
    [InlineData("isUser=true isAdmin=true", "isAdmin", true)]
    [InlineData("isAdmin=false", "isAdmin", false)]
    [InlineData("", "isUser", false)]
    public async Task A_policy_needs_its_claim_set_to_true(string scopes, string policy, bool allowed)
    {
        // AddLogging is there because the default authorization service takes a logger.
        var authorization = new ServiceCollection().AddLogging().AddAuthorizationCore(o => o.AddCollAnonPolicies())
            .BuildServiceProvider().GetRequiredService<IAuthorizationService>();
        // The claims TokenAuthenticationStateProvider makes of the scopes "policy=true".
        var claims = scopes.Split(' ', StringSplitOptions.RemoveEmptyEntries).Select(s => new Claim(s.Split('=')[0], s.Split('=')[^1]));
        // A non-empty authentication type makes the identity count as authenticated.
        var user = new ClaimsPrincipal(new ClaimsIdentity(claims, "jwt"));

        Assert.Equal(allowed, (await authorization.AuthorizeAsync(user, policy)).Succeeded);
    }
}
