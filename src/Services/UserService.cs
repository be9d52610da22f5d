/*
 * Client-side wrapper that turns each user and user-group endpoint call into one awaited result
 * for the UI. Most methods send a single request through the injected HTTP service. On a
 * non-success status they deserialize the body as a WebResult, log its localized text and return
 * it; on success they return a new WebResult, with the parsed payload in Data for the reads.
 * Exceptions are logged and turned into an invalid WebResult with status 400 and the exception
 * attached, while GetUserPolicy and GetUserGroups return their payload directly and fall back to
 * an empty object or list. No state is kept between calls beyond the three injected dependencies.
 */
using System;
using System.Collections.Generic;
using System.Net;
using System.Net.Http.Json;
using System.Threading;
using System.Threading.Tasks;
using Microsoft.AspNetCore.Authorization;
using Landeza.Client.SharedComponents.Helpers;
using Landeza.Shared;
using Landeza.Shared.Json;
using Landeza.Shared.User;
using static Landeza.Shared.ApiPaths;

namespace Landeza.Client.SharedComponents.Services;

/// <summary>
/// Primary-constructor parameters are copied into readonly fields, so every method uses the same
/// three dependencies for the service's lifetime.
/// </summary>
public class UserService(IHttpService httpService, ILoggingService logger, CoalescingStringLocalizer localizer)
{
    private readonly IHttpService _httpService = httpService;
    private readonly ILoggingService _logger = logger;
    private readonly CoalescingStringLocalizer _localizer = localizer;


    /// <summary>
    /// Fetches the current user's form. The body is read once before the status check for the
    /// success path; a non-success status reads it again and parses it as a WebResult, which is
    /// logged and returned unchanged.
    /// </summary>
    public async Task<WebResult> GetUser(CancellationToken ct = default)
    {
        WebResult result = new();
        try
        {
            var response = await _httpService.Get("/{culture}/PubApi/User/Get", null, null, false, ct);
            var responseContent = await response.Content.ReadAsStringAsync(ct);
            if (!response.IsSuccessStatusCode)
            {
                var stringResult = await response.Content.ReadAsStringAsync(ct);
                result = SUtility.Deserialize<WebResult>(stringResult, true);
                await _logger.ProcessError(result.ToString(_localizer), "UserService.GetUser", ct);
                return result;
            }
            // Success yields a new WebResult whose only set member here is Data, the deserialized
            // UserForm; callers must cast Data back to UserForm.
            result.Data = SUtility.Deserialize<UserForm>(responseContent, true);
            return result;
        }
        catch (Exception ex)
        {
            await _logger.ProcessError(ex, "UserService.GetUser", ct);
            // Any exception, including an OperationCanceledException raised through ct, is logged
            // and becomes an invalid result with status 400 and the exception attached. The same
            // catch shape repeats in the methods below.
            return result.Invalidate("Something went wrong. The details are in the logs under Settings.", (int)HttpStatusCode.BadRequest, ex);
        }
    }
    /// <summary>
    /// Same flow as GetUser, except the body is read only after the status check and Data holds a
    /// ViewUserSettings.
    /// </summary>
    public async Task<WebResult> GetUserSettings(CancellationToken ct = default)
    {
        WebResult result = new();
        try
        {
            var response = await _httpService.Get("/{culture}/PubApi/User/Settings", null, null, false, ct);
            if (!response.IsSuccessStatusCode)
            {
                var stringResult = await response.Content.ReadAsStringAsync(ct);
                result = SUtility.Deserialize<WebResult>(stringResult, true);
                await _logger.ProcessError(result.ToString(_localizer), "UserService.GetUserSettings", ct);
                return result;
            }
            var stringResponse = await response.Content.ReadAsStringAsync(ct);
            result.Data = SUtility.Deserialize<ViewUserSettings>(stringResponse, true);
            return result;
        }
        catch (Exception ex)
        {
            await _logger.ProcessError(ex, "UserService.GetUserSettings", ct);
            return result.Invalidate("Something went wrong. The details are in the logs under Settings.", (int)HttpStatusCode.BadRequest, ex);
        }
    }
    /// <summary>
    /// Posts the form. On success the response body is not read, so the caller gets a new WebResult
    /// with no Data set.
    /// </summary>
    public async Task<WebResult> UpdateUser(UserForm userForm, CancellationToken ct = default)
    {
        WebResult result = new();
        try
        {
            var response = await _httpService.Post("/{culture}/PubApi/User/Update", userForm, false, ct);
            if (!response.IsSuccessStatusCode)
            {
                var stringResult = await response.Content.ReadAsStringAsync(ct);
                result = SUtility.Deserialize<WebResult>(stringResult, true);
                await _logger.ProcessError(result.ToString(_localizer), "UserService.UpdateUser", ct);
                return result;
            }
            return result;
        }
        catch (Exception ex)
        {
            await _logger.ProcessError(ex, "UserService.UpdateUser", ct);
            return result.Invalidate("Something went wrong. The details are in the logs under Settings.", (int)HttpStatusCode.BadRequest, ex);
        }
    }
    /// <summary>
    /// Same shape as UpdateUser, with the settings object as the posted body.
    /// </summary>
    public async Task<WebResult> UpdateUserSettings(ViewUserSettings userSettings, CancellationToken ct = default)
    {
        WebResult result = new();
        try
        {
            var response = await _httpService.Post("/{culture}/PubApi/User/UpdateUserSettings", userSettings, false, ct);
            if (!response.IsSuccessStatusCode)
            {
                var stringResult = await response.Content.ReadAsStringAsync(ct);
                result = SUtility.Deserialize<WebResult>(stringResult, true);
                await _logger.ProcessError(result.ToString(_localizer), "UserService.UpdateUserSettings", ct);
                return result;
            }
            return result;
        }
        catch (Exception ex)
        {
            await _logger.ProcessError(ex, "UserService.UpdateUserSettings", ct);
            return result.Invalidate("Something went wrong. The details are in the logs under Settings.", (int)HttpStatusCode.BadRequest, ex);
        }
    }
    /// <summary>
    /// Same shape as UpdateUser, with the password form as the posted body.
    /// </summary>
    public async Task<WebResult> UpdateUserPassword(UserPasswordForm userPasswordForm, CancellationToken ct = default)
    {
        WebResult result = new();
        try
        {
            var response = await _httpService.Post("/{culture}/PubApi/User/UpdatePassword", userPasswordForm, false, ct);
            if (!response.IsSuccessStatusCode)
            {
                var stringResult = await response.Content.ReadAsStringAsync(ct);
                result = SUtility.Deserialize<WebResult>(stringResult, true);
                await _logger.ProcessError(result.ToString(_localizer), "UserService.UpdateUserPassword", ct);
                return result;
            }
            return result;
        }
        catch (Exception ex)
        {
            await _logger.ProcessError(ex, "UserService.UpdateUserPassword", ct);
            return result.Invalidate("Something went wrong. The details are in the logs under Settings.", (int)HttpStatusCode.BadRequest, ex);
        }
    }

    /// <summary>
    /// Uses PostAnon instead of Post, as do IsValidRecoveryCode and ChangePassword; error and
    /// exception handling match the update methods.
    /// </summary>
    public async Task<WebResult> RecoverPassword(PasswordRecoveryForm passwordRecoveryForm, CancellationToken ct = default)
    {
        WebResult result = new();
        try
        {
            var response = await _httpService.PostAnon("/{culture}/PubApi/User/RecoverPassword", passwordRecoveryForm, false, ct);
            if (!response.IsSuccessStatusCode)
            {
                var stringResult = await response.Content.ReadAsStringAsync(ct);
                result = SUtility.Deserialize<WebResult>(stringResult, true);
                await _logger.ProcessError(result.ToString(_localizer), "UserService.RecoverPassword", ct);
                return result;
            }
            return result;
        }
        catch (Exception ex)
        {
            await _logger.ProcessError(ex, "UserService.RecoverPassword", ct);
            return result.Invalidate("Something went wrong. The details are in the logs under Settings.", (int)HttpStatusCode.BadRequest, ex);
        }
    }

    /// <summary>
    /// The raw recovery code string is the posted body.
    /// </summary>
    public async Task<WebResult> IsValidRecoveryCode(string recoveryCode, CancellationToken ct = default)
    {
        WebResult result = new();
        try
        {
            var response = await _httpService.PostAnon("/{culture}/PubApi/User/IsValidRecoveryCode", recoveryCode, false, ct);
            if (!response.IsSuccessStatusCode)
            {
                var stringResult = await response.Content.ReadAsStringAsync(ct);
                result = SUtility.Deserialize<WebResult>(stringResult, true);
                await _logger.ProcessError(result.ToString(_localizer), "UserService.IsValidRecoveryCode", ct);
                return result;
            }

            var stringResponse = await response.Content.ReadAsStringAsync(ct);
            // On success Data holds a bool parsed from the body; for example, a body of the JSON
            // literal true gives Data == true.
            result.Data = SUtility.Deserialize<bool>(stringResponse, true);
            return result;
        }
        catch (Exception ex)
        {
            await _logger.ProcessError(ex, "UserService.IsValidRecoveryCode", ct);
            return result.Invalidate("Something went wrong. The details are in the logs under Settings.", (int)HttpStatusCode.BadRequest, ex);
        }
    }

    /// <summary>
    /// Posts the new-password form through PostAnon; success returns a new WebResult with no Data.
    /// </summary>
    public async Task<WebResult> ChangePassword(NewPasswordForm newPasswordForm, CancellationToken ct = default)
    {
        WebResult result = new();
        try
        {
            var response = await _httpService.PostAnon("/{culture}/PubApi/User/ChangePassword", newPasswordForm, false, ct);
            if (!response.IsSuccessStatusCode)
            {
                var stringResult = await response.Content.ReadAsStringAsync(ct);
                result = SUtility.Deserialize<WebResult>(stringResult, true);
                await _logger.ProcessError(result.ToString(_localizer), "UserService.ChangePassword", ct);
                return result;
            }
            return result;
        }
        catch (Exception ex)
        {
            await _logger.ProcessError(ex, "UserService.ChangePassword", ct);
            return result.Invalidate("Something went wrong. The details are in the logs under Settings.", (int)HttpStatusCode.BadRequest, ex);
        }
    }

    /// <summary>
    /// Returns the policy object itself instead of a WebResult. A non-success status is neither
    /// logged nor reported and yields a default ViewUserPolicy, so callers cannot tell it apart
    /// from a server that sent default values; only exceptions are logged.
    /// </summary>
    public async ValueTask<ViewUserPolicy> GetUserPolicy(CancellationToken ct = default)
    {
        try
        {
            var response = await _httpService.Get("/{culture}/PubApi/User/Policies", null, null, false, ct);
            if (!response.IsSuccessStatusCode)
            {
                return new ViewUserPolicy();
            }
            else
            {
                // Parsed straight from the content with the LandezaJson.Web options rather than
                // through SUtility.Deserialize.
                return await response.Content.ReadFromJsonAsync<ViewUserPolicy>(LandezaJson.Web, ct);
            }
        }
        catch (Exception ex)
        {
            await _logger.ProcessError(ex, "UserService.GetUserPolicy", ct);
            return new ViewUserPolicy();
        }
    }

    /// <summary>
    /// Sends a DELETE with no body for the current user; success returns a new WebResult with no
    /// Data.
    /// </summary>
    public async Task<WebResult> RemoveSelf(CancellationToken ct = default)
    {
        WebResult result = new();
        try
        {
            var response = await _httpService.Delete("/{culture}/PubApi/User/Remove", null, null, false, ct);
            if (!response.IsSuccessStatusCode)
            {
                var stringResult = await response.Content.ReadAsStringAsync(ct);
                result = SUtility.Deserialize<WebResult>(stringResult, true);
                await _logger.ProcessError(result.ToString(_localizer), "UserService.RemoveSelf", ct);
                return result;
            }
            return result;
        }
        catch (Exception ex)
        {
            await _logger.ProcessError(ex, "UserService.RemoveSelf", ct);
            return result.Invalidate("Something went wrong. The details are in the logs under Settings.", (int)HttpStatusCode.BadRequest, ex);
        }
    }

    /// <summary>
    /// The request path is built from the given name by User.GET_M_UserNameExists.
    /// </summary>
    public async Task<WebResult> UserNameExists(string userName, CancellationToken ct = default)
    {
        WebResult result = new();
        try
        {
            var response = await _httpService.Get(User.GET_M_UserNameExists(userName), null, null, false, ct);
            if (!response.IsSuccessStatusCode)
            {
                var stringResult = await response.Content.ReadAsStringAsync(ct);
                // Unlike most methods, this error path does not log. The deserialized WebResult is
                // passed to Invalidate on the local result, and that result is returned.
                return result.Invalidate(SUtility.Deserialize<WebResult>(stringResult, true));
            }
            var stringResponse = await response.Content.ReadAsStringAsync(ct);
            // On success Data holds a bool parsed from the body.
            result.Data = SUtility.Deserialize<bool>(stringResponse, true);
            return result;
        }
        catch (Exception ex)
        {
            await _logger.ProcessError(ex, "UserService.UserNameExists", ct);
            return result.Invalidate("Something went wrong. The details are in the logs under Settings.", (int)HttpStatusCode.BadRequest, ex);
        }
    }

    /// <summary>
    /// Returns the list itself. Any failure, whether a non-success status or an exception, yields
    /// an empty list, so callers cannot tell a failure from having no groups; only exceptions are
    /// logged.
    /// </summary>
    public async Task<List<ViewUserGroup>> GetUserGroups(CancellationToken ct = default)
    {
        try
        {
            var response = await _httpService.Get("/{culture}/PubApi/User/Groups", null, null, false, ct);
            if (!response.IsSuccessStatusCode)
            {
                return new List<ViewUserGroup>();
            }
            else
            {
                return await response.Content.ReadFromJsonAsync<List<ViewUserGroup>>(LandezaJson.Web, ct);
            }
        }
        catch (Exception ex)
        {
            await _logger.ProcessError(ex, "UserService.GetUserGroups", ct);
            return new List<ViewUserGroup>();
        }
    }

    /// <summary>
    /// One POST serves both insert and update of a group; success returns a new WebResult with no
    /// Data.
    /// </summary>
    public async Task<WebResult> UpsertUserGroup(UpsertUserGroupForm userGroup, CancellationToken ct = default)
    {
        WebResult result = new();
        try
        {
            var response = await _httpService.Post("/{culture}/PubApi/User/Group", userGroup, false, ct);
            if (!response.IsSuccessStatusCode)
            {
                var stringResult = await response.Content.ReadAsStringAsync(ct);
                result = SUtility.Deserialize<WebResult>(stringResult, true);
                await _logger.ProcessError(result.ToString(_localizer), "UserService.UpsertUserGroup", ct);
                return result;
            }
            return result;
        }
        catch (Exception ex)
        {
            await _logger.ProcessError(ex, "UserService.UpsertUserGroup", ct);
            return result.Invalidate("Something went wrong. The details are in the logs under Settings.", (int)HttpStatusCode.BadRequest, ex);
        }
    }

    public async Task<WebResult> DeleteUserGroup(Guid groupId, CancellationToken ct = default)
    {
        WebResult result = new();
        try
        {
            // The group id is carried in the path built by User.DELETE_M_Group, and no body is
            // sent.
            var response = await _httpService.Delete(User.DELETE_M_Group(groupId), null, null, false, ct);
            if (!response.IsSuccessStatusCode)
            {
                var stringResult = await response.Content.ReadAsStringAsync(ct);
                result = SUtility.Deserialize<WebResult>(stringResult, true);
                await _logger.ProcessError(result.ToString(_localizer), "UserService.DeleteUserGroup", ct);
                return result;
            }
            return result;
        }
        catch (Exception ex)
        {
            await _logger.ProcessError(ex, "UserService.DeleteUserGroup", ct);
            return result.Invalidate("Something went wrong. The details are in the logs under Settings.", (int)HttpStatusCode.BadRequest, ex);
        }
    }

    /// <summary>
    /// Posts a null body to a path built from the user id by User.POST_M_BanUser.
    /// </summary>
    [Authorize(Policy = "isAdmin")]
    public async Task<WebResult> BanUser(string userId, CancellationToken ct = default)
    {
        WebResult result = new();
        try
        {
            var response = await _httpService.Post(User.POST_M_BanUser(userId), null, false, ct);
            if (!response.IsSuccessStatusCode)
            {
                var stringResult = await response.Content.ReadAsStringAsync(ct);
                // An empty or whitespace body is not deserialized; the result is built from the
                // status line instead. For example, a bare 403 with no reason phrase gives message
                // "Forbidden" (the enum name) and code 403.
                result = string.IsNullOrWhiteSpace(stringResult)
                    ? result.Invalidate(response.ReasonPhrase ?? response.StatusCode.ToString(), (int)response.StatusCode)
                    : SUtility.Deserialize<WebResult>(stringResult, true);
                await _logger.ProcessError(result.ToString(_localizer), "UserService.BanUser", ct);
                return result;
            }
            return result;
        }
        catch (Exception ex)
        {
            await _logger.ProcessError(ex, "UserService.BanUser", ct);
            return result.Invalidate("Something went wrong. The details are in the logs under Settings.", (int)HttpStatusCode.BadRequest, ex);
        }
    }

    /// <summary>
    /// Mirrors BanUser with the unban path, including the fallback for an empty error body.
    /// </summary>
    [Authorize(Policy = "isAdmin")]
    public async Task<WebResult> UnbanUser(string userId, CancellationToken ct = default)
    {
        WebResult result = new();
        try
        {
            var response = await _httpService.Post(User.POST_M_UnbanUser(userId), null, false, ct);
            if (!response.IsSuccessStatusCode)
            {
                var stringResult = await response.Content.ReadAsStringAsync(ct);
                result = string.IsNullOrWhiteSpace(stringResult)
                    ? result.Invalidate(response.ReasonPhrase ?? response.StatusCode.ToString(), (int)response.StatusCode)
                    : SUtility.Deserialize<WebResult>(stringResult, true);
                await _logger.ProcessError(result.ToString(_localizer), "UserService.UnbanUser", ct);
                return result;
            }
            return result;
        }
        catch (Exception ex)
        {
            await _logger.ProcessError(ex, "UserService.UnbanUser", ct);
            return result.Invalidate("Something went wrong. The details are in the logs under Settings.", (int)HttpStatusCode.BadRequest, ex);
        }
    }

    [Authorize(Policy = "isAdmin")]
    public async Task<WebResult> GetUsers(CancellationToken ct = default)
    {
        WebResult result = new();
        try
        {
            var response = await _httpService.Get("/{culture}/PubApi/Users", null, null, false, ct);
            if (!response.IsSuccessStatusCode)
            {
                var stringResult = await response.Content.ReadAsStringAsync(ct);
                result = SUtility.Deserialize<WebResult>(stringResult, true);
                await _logger.ProcessError(result.ToString(_localizer), "UserService.GetUsers", ct);
                return result;
            }
            return result;
        }
        catch (Exception ex)
        {
            await _logger.ProcessError(ex, "UserService.GetUsers", ct);
            return result.Invalidate("Something went wrong. The details are in the logs under Settings.", (int)HttpStatusCode.BadRequest, ex);
        }
    }

    /// <summary>
    /// On success Data holds an IEnumerable&lt;ViewUserStats&gt; deserialized from the body; the
    /// error and exception paths match the other read methods.
    /// </summary>
    [Authorize(Policy = "isAdmin")]
    public async Task<WebResult> GetUsersStats(CancellationToken ct = default)
    {
        WebResult result = new();
        try
        {
            var response = await _httpService.Get("/{culture}/PubApi/User/UsersStats", null, null, false, ct);
            if (!response.IsSuccessStatusCode)
            {
                var stringResult = await response.Content.ReadAsStringAsync(ct);
                result = SUtility.Deserialize<WebResult>(stringResult, true);
                await _logger.ProcessError(result.ToString(_localizer), "UserService.GetUsersStats", ct);
                return result;
            }
            var stringResponse = await response.Content.ReadAsStringAsync(ct);
            result.Data = SUtility.Deserialize<IEnumerable<ViewUserStats>>(stringResponse, true);
            return result;
        }
        catch (Exception ex)
        {
            await _logger.ProcessError(ex, "UserService.GetUsersStats", ct);
            return result.Invalidate("Something went wrong. The details are in the logs under Settings.", (int)HttpStatusCode.BadRequest, ex);
        }
    }

    /// <summary>
    /// Posts the limits payload; success returns a new WebResult with no Data.
    /// </summary>
    [Authorize(Policy = "isAdmin")]
    public async Task<WebResult> UpdateUserLimits(UpdateUserLimitsForm payload, CancellationToken ct = default)
    {
        WebResult result = new();
        try
        {
            var response = await _httpService.Post("/{culture}/PubApi/User/UpdateUserLimits", payload, false, ct);
            if (!response.IsSuccessStatusCode)
            {
                var stringResult = await response.Content.ReadAsStringAsync(ct);
                result = SUtility.Deserialize<WebResult>(stringResult, true);
                await _logger.ProcessError(result.ToString(_localizer), "UserService.UpdateUserLimits", ct);
                return result;
            }
            return result;
        }
        catch (Exception ex)
        {
            await _logger.ProcessError(ex, "UserService.UpdateUserLimits", ct);
            return result.Invalidate("Something went wrong. The details are in the logs under Settings.", (int)HttpStatusCode.BadRequest, ex);
        }
    }
}
