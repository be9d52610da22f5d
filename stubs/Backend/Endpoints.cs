// Stand-in of the product's API server (not the real one): every endpoint the client's jobs call, on ApiPaths' routes.
using System.ComponentModel.DataAnnotations;
using System.Diagnostics;
using System.Security.Claims;
using System.Text.Json;
using System.Text.Json.Nodes;
using Landeza.Shared;
using Landeza.Shared.Json;
using Landeza.Shared.LogsModels;
using Landeza.Shared.Resources;
using Landeza.Shared.User;
using Microsoft.AspNetCore.Mvc;
using static Landeza.Shared.ApiPaths;

namespace Backend;

public static class Endpoints
{
    /// <summary>An error as the client reads it: an invalid WebResult with the status. Messages never echo user input.</summary>
    public static IResult Error(int status, string message) =>
        Results.Json(new WebResult().Invalidate(message, status), LandezaJson.Web, statusCode: status);

    /// <summary>The form's own DataAnnotations; the first failure becomes a 400.</summary>
    static IResult? Invalid(object form)
    {
        var errors = new List<ValidationResult>();
        return Validator.TryValidateObject(form, new ValidationContext(form), errors, true)
            ? null : Error(400, errors[0].ErrorMessage ?? "The data is not valid.");
    }

    static Account Me(this Store store, ClaimsPrincipal user) => store.FindById(user.FindFirstValue(ClaimTypes.UserData))!;

    public static void MapEndpoints(this WebApplication app)
    {
        var store = app.Services.GetRequiredService<Store>();
        var users = app.MapGroup("").RequireAuthorization("isUser");
        var admins = app.MapGroup("").RequireAuthorization("isAdmin");

        // Anonymous: the client sends these with no token or with one if it has it.
        app.MapGet(Data.Ping, () => Results.Ok());
        app.MapGet(Data.Languages, () => Results.Ok(store.Settings.Languages));
        app.MapGet(Data.Configuration, (string appKey) =>
            store.Settings.Apps.TryGetValue(appKey, out var config) ? Results.Ok(config) : Error(404, "Unknown app."));

        app.MapPost(User.Login, (LoginForm form, HttpContext ctx) =>
        {
            if (Invalid(form) is { } invalid) return invalid;
            var a = store.Find(form.Username);
            if (a is null || !store.CheckPassword(a, form.Password)) return Error(400, "Wrong user name or password.");
            if (a.IsBanned) return Error(403, "This account is banned.");
            store.Event(a, "OrdinaryLogin", ctx.Connection.RemoteIpAddress?.ToString());
            return Results.Ok(store.SignIn(a));
        });

        app.MapPost(User.SignUp, (LoginForm form, string culture, HttpContext ctx) =>
        {
            if (Invalid(form) is { } invalid) return invalid;
            if (!new PasswordRulesAttribute().IsValid(form.Password)) return Error(400, ErrorsResource.InvalidPassword);
            if (store.Find(form.Username) is not null) return Error(409, "This user name is taken.");
            var a = new Account
            {
                UserName = form.Username.Trim(),
                Settings = new ViewUserSettings
                {
                    LanguageId = culture, LightThemeIndexColour = form.LightThemeIndexColour, DarkThemeIndexColour = form.DarkThemeIndexColour,
                    PreferSystemTheming = form.PreferSystemTheming, ThemeIsDarkMode = form.ThemeIsDarkMode,
                    Limits = JsonSerializer.Deserialize<DefaultPolicy>(JsonSerializer.Serialize(store.Settings.DefaultLimits))!,
                },
            };
            store.SetPassword(a, form.Password);
            store.Accounts.Add(a);
            store.Event(a, "OrdinarySignUp", ctx.Connection.RemoteIpAddress?.ToString());
            return Results.Ok(store.SignIn(a));
        });

        app.MapGet(User.Logout, (HttpContext ctx) =>
        {
            if (TokenAuthentication.BearerToken(ctx.Request) is { } token && store.ByToken(token) is { } a)
            {
                store.Event(a, "OrdinaryLogout", ctx.Connection.RemoteIpAddress?.ToString());
                store.Revoke(token);
            }
            return Results.NoContent();
        });

        app.MapPost(User.RecoverPassword, (PasswordRecoveryForm form, ILogger<Store> log) =>
        {
            if (Invalid(form) is { } invalid) return invalid;
            var a = !string.IsNullOrWhiteSpace(form.Username) ? store.Find(form.Username)
                : store.Accounts.FirstOrDefault(x => x.DeletionDate is null && !string.IsNullOrWhiteSpace(form.Email)
                    && string.Equals(x.Email, form.Email.Trim(), StringComparison.OrdinalIgnoreCase));
            if (a?.Email is null) return Error(404, "No account with a saved email matches.");
            // Where the real server sends an email, the stand-in writes the link to its console.
            log.LogWarning("Recovery email to {Email}: {Link}", a.Email,
                $"{store.Settings.FrontendBaseAddress}/password-recovery/{store.NewRecoveryCode(a)}");
            return Results.Ok();
        });

        app.MapPost(User.IsValidRecoveryCode, ([FromBody] string code) =>
            store.ByRecoveryCode(code) is null ? Error(404, "This recovery link is not valid any more.") : Results.Ok(true));

        app.MapPost(User.ChangePassword, (NewPasswordForm form) =>
        {
            if (Invalid(form) is { } invalid) return invalid;
            if (store.ByRecoveryCode(form.RecoveryCode) is not { } a) return Error(404, "This recovery link is not valid any more.");
            store.SetPassword(a, form.NewPassword);
            store.UseRecoveryCode(form.RecoveryCode);
            store.RevokeAll(a.Id);
            return Results.Ok();
        });

        // Signed-in users ("isUser").
        users.MapGet(User.Settings, (ClaimsPrincipal user) => Results.Ok(store.Me(user).Settings));

        users.MapPost(User.Update, (UserForm form, ClaimsPrincipal user) =>
        {
            if (Invalid(form) is { } invalid) return invalid;
            var me = store.Me(user);
            if (store.Find(form.Username) is { } other && other != me) return Error(409, "This user name is taken.");
            if (!string.IsNullOrWhiteSpace(form.Email) && !new EmailAddressAttribute().IsValid(form.Email.Trim())) return Error(400, "The email is not valid.");
            me.UserName = form.Username.Trim();
            me.Email = string.IsNullOrWhiteSpace(form.Email) ? null : form.Email.Trim();
            return Results.Ok();
        });

        users.MapPost(User.UpdateUserSettings, (ViewUserSettings form, ClaimsPrincipal user) =>
        {
            // Language and theme only: plan and limits are the server's.
            var s = store.Me(user).Settings;
            (s.LanguageId, s.LightThemeIndexColour, s.DarkThemeIndexColour, s.PreferSystemTheming, s.ThemeIsDarkMode) =
                (form.LanguageId, form.LightThemeIndexColour, form.DarkThemeIndexColour, form.PreferSystemTheming, form.ThemeIsDarkMode);
            return Results.Ok();
        });

        users.MapPost(User.UpdatePassword, (UserPasswordForm form, ClaimsPrincipal user) =>
        {
            if (Invalid(form) is { } invalid) return invalid;
            var me = store.Me(user);
            if (!store.CheckPassword(me, form.OldPassword)) return Error(400, "The current password is wrong.");
            store.SetPassword(me, form.NewPassword);
            return Results.Ok();
        });

        users.MapDelete(User.Remove, (ClaimsPrincipal user) =>
        {
            var me = store.Me(user);
            me.DeletionDate = DateTime.UtcNow;
            store.RevokeAll(me.Id);
            return Results.Ok();
        });

        users.MapGet(User.UserNameExists, (string userName) => Results.Ok(store.Find(userName) is not null));

        users.MapGet(User.Groups, (ClaimsPrincipal user) =>
        {
            var me = store.Me(user);
            return Results.Ok(store.Groups.Where(g => g.OwnerId == me.Id).Select(g => new ViewUserGroup
            {
                Id = g.Id, Name = g.Name, LastUpdateDate = g.LastUpdateDate,
                Users = g.MemberIds.Select(store.FindById).Where(m => m is { DeletionDate: null })
                    .Select(m => new ViewGroupUser { UserName = m!.UserName }).ToList(),
            }).ToList());
        });

        users.MapPost(User.Group, (UpsertUserGroupForm form, ClaimsPrincipal user) =>
        {
            if (Invalid(form) is { } invalid) return invalid;
            var me = store.Me(user);
            var owned = store.Groups.Where(g => g.OwnerId == me.Id).ToList();
            var group = form.Id is { } id ? store.Groups.FirstOrDefault(g => g.Id == id) : null;
            if (form.Id is not null && group is null) return Error(404, "The group was not found.");
            if (group is not null && group.OwnerId != me.Id) return Error(403, "Only the owner can change this group.");
            if (group is null && owned.Count >= me.Settings.Limits.General_MaxAllowedGroups)
                return Error(400, "You've reached the limit of groups.");
            if (owned.Any(g => g != group && g.Name == form.Name.Trim()))
                return Error(409, "You already have a group with this name.");
            var members = form.Users.Select(store.Find).ToList();
            if (members.Contains(null)) return Error(404, "A member of the group was not found.");
            if (group is null) store.Groups.Add(group = new Group { OwnerId = me.Id });
            group.Name = form.Name.Trim();
            group.MemberIds = members.Select(m => m!.Id).Distinct().ToList();
            group.LastUpdateDate = DateTime.UtcNow;
            return Results.Ok();
        });

        users.MapDelete(User.GroupById, (Guid groupId, ClaimsPrincipal user) =>
        {
            var me = store.Me(user);
            return store.Groups.RemoveAll(g => g.Id == groupId && g.OwnerId == me.Id) > 0
                ? Results.Ok() : Error(404, "The group was not found.");
        });

        users.MapPost(Audio.Transcribe, async (HttpRequest request, string culture) =>
        {
            var form = await request.ReadFormAsync();
            var language = form["language"].ToString();
            return await Speech.Transcribe(form.Files["audio"]) is { } text
                ? Results.Ok(new TranscriptionResult
                {
                    Text = text,
                    Language = string.IsNullOrEmpty(language) || language == "auto" ? culture : language,
                })
                : Error(400, "The audio is not a WAV recording.");
        });

        users.MapPost(Llm.Extract, (ExtractionRequest request) =>
        {
            if (string.IsNullOrWhiteSpace(request.Text)) return Error(400, "Empty text.");
            var started = Stopwatch.GetTimestamp();
            // "key: value" lines become the fields; numbers and booleans keep their JSON type.
            var fields = new JsonObject();
            foreach (var line in request.Text.Split('\n'))
                if (line.Split(':', 2) is [var key, var value] && key.Trim() is { Length: > 0 } k)
                    fields[k] = value.Trim() switch
                    {
                        var v when long.TryParse(v, out var n) => n,
                        var v when bool.TryParse(v, out var b) => b,
                        var v => v,
                    };
            return Results.Ok(new ExtractionResult
            {
                Json = fields.ToJsonString(), Model = "stand-in: key: value lines", GrammarEnabled = false,
                PromptTokens = request.Text.Split((char[]?)null, StringSplitOptions.RemoveEmptyEntries).Length,
                CompletionTokens = fields.Count, InferenceMs = (long)Stopwatch.GetElapsedTime(started).TotalMilliseconds,
            });
        });

        // Administrators ("isAdmin").
        admins.MapGet(Data.Logs, (int maxNumber) =>
            Results.Ok(store.Logs.OrderByDescending(l => l.Timestamp).Take(maxNumber).ToList()));

        admins.MapDelete(Data.Logs, ([FromBody] LogsFilter filter) =>
        {
            store.Logs.RemoveAll(l => l.Timestamp < filter.DeleteBeforeDate);
            return Results.NoContent();
        });

        admins.MapGet(Data.AllData, () => Results.File(
            JsonSerializer.SerializeToUtf8Bytes(new { store.Accounts, store.Groups }, LandezaJson.Indented), "application/json", "backup.json"));

        admins.MapPost(User.BanUser, (string userId, ClaimsPrincipal user) => SetBan(userId, user, true));
        admins.MapPost(User.UnbanUser, (string userId, ClaimsPrincipal user) => SetBan(userId, user, false));
        IResult SetBan(string userId, ClaimsPrincipal user, bool banned)
        {
            if (store.FindById(userId) is not { } a) return Error(404, "The user was not found.");
            if (a == store.Me(user) || store.IsAdmin(a)) return Error(400, "Administrators and your own account cannot be banned.");
            a.IsBanned = banned;
            return Results.Ok();
        }

        admins.MapGet(User.UsersStats, () => Results.Ok(store.Accounts.Select(a => new ViewUserStats
        {
            UserId = a.Id, UserName = a.UserName, UserCreationDate = a.CreationDate, DeletionDate = a.DeletionDate,
            IsDeleted = a.DeletionDate is not null, IsAdmin = store.IsAdmin(a), IsBanned = a.IsBanned,
            PlanKey = a.Settings.PlanKey, PlanPeriodEnd = a.Settings.PlanPeriodEnd, Limits = a.Settings.Limits,
            CurrentPolicies = store.Policies(a), LimitChanges = a.LimitChanges, IPs = a.SignIns,
            DataPoints = a.Activity.Select(d => new ViewUserStatsDataPoint { DataPointCreationDate = d.Key, Counts = d.Value }).ToList(),
        }).ToList()));

        admins.MapPost(User.UpdateUserLimits, (UpdateUserLimitsForm form) =>
        {
            if (Invalid(form) is { } invalid) return invalid;
            if (store.FindById(form.UserId) is not { } a) return Error(404, "The user was not found.");
            a.Settings.Limits = new DefaultPolicy
            {
                General_MaxAllowedGroups = form.General_MaxAllowedGroups,
                Discussion_MaxAllowedUploadFiles = form.Discussion_MaxAllowedUploadFiles,
                Discussion_MaxAllowedFileSize = form.Discussion_MaxAllowedFileSize,
                Discussion_MaxMonthlyCreate = form.Discussion_MaxMonthlyCreate,
                Discussion_ValidUploadFilesTypes = form.Discussion_ValidUploadFilesTypes,
                PerspectiveExchange_MaxAllowedParticipants = form.PerspectiveExchange_MaxAllowedParticipants,
                PerspectiveExchange_MaxMonthlyCreate = form.PerspectiveExchange_MaxMonthlyCreate,
                PerspectiveExchange_PrivateSessionsEnabled = form.PerspectiveExchange_PrivateSessionsEnabled,
                Timelines_MaxYearlyEvents = form.Timelines_MaxYearlyEvents,
                Timelines_MaxCategories = form.Timelines_MaxCategories,
                Workouts_MaxBackupSize = form.Workout_MaxBackupSize,
            };
            a.LimitChanges.Add(new ViewLimitChange { ChangedOn = DateTime.UtcNow, Reason = form.ChangeReason });
            return Results.Ok();
        });
    }
}

/// <summary>Speech-to-text: transcribe.py (pocketsphinx) beside the backend reads the WAV.</summary>
static class Speech
{
    /// <summary>The words heard, or null when the file is not a WAV recording.</summary>
    public static async Task<string?> Transcribe(IFormFile? file)
    {
        if (file is null) return null;
        using var python = Process.Start(new ProcessStartInfo("python3", Path.Combine(AppContext.BaseDirectory, "transcribe.py"))
        {
            RedirectStandardInput = true, RedirectStandardOutput = true, RedirectStandardError = true,
        })!;
        var (text, error) = (python.StandardOutput.ReadToEndAsync(), python.StandardError.ReadToEndAsync());
        await file.CopyToAsync(python.StandardInput.BaseStream);
        python.StandardInput.Close();
        await python.WaitForExitAsync();
        return python.ExitCode switch
        {
            0 => (await text).Trim(),
            2 => null,
            _ => throw new InvalidOperationException("transcribe.py: " + await error),
        };
    }
}
