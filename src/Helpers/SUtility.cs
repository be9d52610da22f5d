using System.Globalization;
using System.Net;
using System.Net.Http.Headers;
using System.Net.Http.Json;
using System.Text.Json;
using System.Text.RegularExpressions;
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.WebAssembly.Hosting;
using MudBlazor;
using Landeza.Client.SharedComponents.Resources;
using Landeza.Client.SharedComponents.Services;
using Landeza.Shared;
using Landeza.Shared.Json;

namespace Landeza.Client.SharedComponents.Helpers;

public static class SUtility
{
    /// <summary>
    /// Read once when the class is first used, so a culture change afterwards does not update it.
    /// </summary>
    public static Calendar Cal = CultureInfo.CurrentCulture.Calendar;

    public const string dateFormat = "dd/MM/yyyy";
    public const string timeFormat = "HH:mm";
    public const string dateTimeFormatExt = "dd/MM/yyyy HH:mm";
    public static JsonSerializerOptions DefaultSerializer => LandezaJson.Web;

    // Shown when the server errors but the body held no usable failure message.
    public const string UnexpectedError = "Something went wrong. The details are in the logs under Settings.";

    // Shown when the server cannot be reached at all.
    public const string ServerUnreachable = "The server could not be reached.";

    // Set once at startup: the localizer translates messages at toast time,
    // the logging service records the details the user does not see in a toast.
    private static CoalescingStringLocalizer _localizer;
    private static ILoggingService _logger;

    /// <summary>
    /// Must run before the toast helpers are used; until then messages stay untranslated and
    /// nothing is logged.
    /// </summary>
    public static void UseFeedbackServices(CoalescingStringLocalizer localizer, ILoggingService logger)
    {
        _localizer = localizer;
        _logger = logger;
    }

    // Server error strings may start with an [ERRn] code; the code is kept
    // as it is and the rest of the message is localized. A blank message
    // becomes the generic error text.
    private static readonly Regex ErrorCode = new(@"^(\[ERR\d+\])\s*(.*)$", RegexOptions.Singleline);

    /// <summary>
    /// Example: "[ERR12]  Not found" becomes "[ERR12] " followed by the localized "Not found". Null
    /// or whitespace gives the generic error text.
    /// </summary>
    public static string ToFeedback(this string message)
    {
        if (string.IsNullOrWhiteSpace(message))
            return Localize(UnexpectedError);

        var match = ErrorCode.Match(message);
        if (!match.Success)
            return Localize(message);

        return $"{match.Groups[1].Value} {Localize(match.Groups[2].Value)}";
    }

    /// <summary>
    /// Without a localizer the key itself is returned.
    /// </summary>
    private static string Localize(string key) => _localizer != null ? _localizer[key] : key;

    private static void Log(Exception exception, string where)
    {
        if (exception == null || _logger == null) return;
        // The logging task is not awaited, so a toast never waits on logging.
        _logger.ProcessError(exception, where).AsTask();
    }

    // Responses produced on the client itself, carrying a status code and a
    // WebResult body with the message.
    public static HttpResponseMessage DefaultConnectionFailed() => CannedResponse(HttpStatusCode.BadRequest, ServerUnreachable);

    /// <summary>
    /// A cancelled call uses status 410. AddResponseError shows no toast for 410.
    /// </summary>
    public static HttpResponseMessage DefaultTaskCancelled() => CannedResponse(HttpStatusCode.Gone, "Cancelled.");

    public static HttpResponseMessage DefaultUnauthorized() => CannedResponse(HttpStatusCode.Unauthorized, "Unauthorized");

    private static HttpResponseMessage CannedResponse(HttpStatusCode status, string message) => new()
    {
        StatusCode = status,
        Content = JsonContent.Create(new WebResult().Invalidate(message, (int)status), options: LandezaJson.Web),
    };

    /// <summary>
    /// Null input gives false, because the lifted comparison against null is false.
    /// </summary>
    public static bool IsList(string input) => input?.IndexOfAny(ListSeparators) >= 0;

    /// <summary>
    /// Null gives an empty list. Blank and whitespace-only items are dropped, and items are
    /// trimmed.
    /// </summary>
    public static List<string> SplitList(string input) => (input ?? string.Empty).Split(ListSeparators, StringSplitOptions.RemoveEmptyEntries | StringSplitOptions.TrimEntries).ToList();

    /// <summary>
    /// These cover ASCII and full-width commas, the ideographic comma, ASCII and full-width
    /// semicolons, and the Arabic comma.
    /// </summary>
    private static readonly char[] ListSeparators = [',', '，', '、', ';', '；', '،'];

    public static T IfTrueThen<T>(bool conditionIsTrue, T ifTrue, T ifFalse = default)
    {
        return conditionIsTrue ? ifTrue : ifFalse;
    }

    /// <summary>
    /// Both ends are inclusive. When start is after end the window wraps past midnight. Example:
    /// 22:00 to 06:00 includes 23:30 and 05:00.
    /// </summary>
    public static bool TimeBetween(this DateTime datetime, TimeSpan start, TimeSpan end)
    {
        // convert datetime to a TimeSpan
        var now = datetime.TimeOfDay;
        // see if start comes before end
        if (start < end)
            return start <= now && now <= end;
        // start is after end, so do the inverse comparison
        return !(end < now && now < start);
    }

    /// <summary>
    /// A null timestamp counts as expired. Ticks come from local time, so a stored value must also
    /// use DateTime.Now.
    /// </summary>
    public static bool CacheHasExpired(long? lastTimeCacheTimeTicks) => !lastTimeCacheTimeTicks.HasValue ||
                                                                        (DateTime.Now.Ticks - lastTimeCacheTimeTicks.Value) >
                                                                        VConstants.CacheExpirationPeriod.Ticks;

    public static string GetFileIcon(string fileName)
    {
        // The match ignores case. A null fileName throws.
        return Path.GetExtension(fileName.ToLower()) switch
        {
            ".odp" or ".pptx" => "fasr fa-file-powerpoint fa-fw ",
            ".ods" or ".xlsx" => "fasr fa-file-excel fa-fw ",
            ".odt" or ".docx" => "fasr fa-file-word fa-fw ",
            ".pdf" => "fasr fa-file-pdf fa-fw ",
            ".jpg" or ".png" or ".jpeg" => "fasr fa-file-image fa-fw ",
            _ => "fasr fa-file fa-fw "
        };
    }

    /// <summary>
    /// The match is case-sensitive, unlike GetFileIcon. Unknown extensions give an empty string.
    /// </summary>
    public static string GetMissingMimeType(string fileName) =>
        Path.GetExtension(fileName) switch
        {
            ".docx" => "application/vnd.openxmlformats-officedocument.wordprocessingml.document",
            ".xlsx" => "application/vnd.openxmlformats-officedocument.spreadsheetml.sheet",
            _ => string.Empty
        };

    public static string GetDataUrl(string contentType, string base64Data) => $"data:{contentType};base64,{base64Data}";

    public static bool IsValidEmail(string email)
    {
        try
        {
            var address = new System.Net.Mail.MailAddress(email);
            // The check fails when MailAddress changes the input, for example when a display name
            // is given.
            return address.Address == email;
        }
        catch
        {
            return false;
        }
    }

    public static string GetQrCodeBase64(string base64String) => $"data:image/png;base64,{base64String}";

    public static int GetRand()
    {
        // The seed is the millisecond part of the time (0–999), so calls within the same
        // millisecond give the same value. The result is in [0, n), where n is in [10, 1000).
        var random = new Random(DateTime.Now.Millisecond);
        return random.Next(0, random.Next(10, 1000));
    }

    /// <summary>
    /// Deserializes JSON into a caller-known type, with camel case or plain naming.
    /// </summary>
    public static T Deserialize<T>(this string value, bool withCamelCase = true)
    {
        return withCamelCase ? JsonSerializer.Deserialize<T>(value, LandezaJson.CamelCase)
            : JsonSerializer.Deserialize<T>(value, LandezaJson.Plain);
    }

    public static Snackbar AddException(this ISnackbar snackbar, Exception exception)
    {
        Log(exception, nameof(AddException));
        return snackbar.Add(Localize(UnexpectedError), Severity.Error);
    }


    public static Snackbar AddResponseError(this ISnackbar snackbar, WebResult result)
    {
        // Status 410 is the client's own cancellation response, so no toast is shown and null is
        // returned.
        if (result.StatusCode == (int)HttpStatusCode.Gone) return null;
        return snackbar.Add(ToFeedback(result.ErrorMessage), Severity.Error);
    }

    /// <summary>
    /// For when the error arrives as plain text rather than a WebResult.
    /// Same rules apply.
    /// </summary>
    public static Snackbar AddResponseError(this ISnackbar snackbar, string result)
    {
        return snackbar.Add(ToFeedback(result), Severity.Error);
    }

    public static Snackbar AddResponseSuccess(this ISnackbar snackbar, string successMessage = "Action completed with success.")
    {
        return snackbar.Add(successMessage, Severity.Success, options =>
        {
            // This message should appear longer, since it's likely
            // the result of a user-initiated action, and in MudBlazor
            // the default is 3 seconds.
            options.VisibleStateDuration = 5000; // In milliseconds
        });
    }

    [Obsolete("For debugging purpose use a Debugger breakpoint instead")]
    public static void AddDebug(this ISnackbar snackbar, string successMessage = "Action completed with success.", bool isDevelopment = false)
    {
        if (isDevelopment)
        {
            snackbar.Add(successMessage, Severity.Info, options =>
            {
                options.VisibleStateDuration = 3000; // In milliseconds
                options.ActionVariant = Variant.Text;
                options.ActionColor = Color.Error;
                options.Icon = "fasr fa-bug fa-fw ";
                options.IconColor = Color.Success;
            });
        }
    }

    [Obsolete("For debugging purpose use a Debugger breakpoint instead")]
    public static void AddDebug(this ISnackbar snackbar, string successMessage = "Action completed with success.",
        IWebAssemblyHostEnvironment env = null)
    {
        if (env != null && env.IsDevelopment())
        {
            snackbar.Add(successMessage, Severity.Error, options =>
            {
                options.VisibleStateDuration = 3000;
                options.ActionVariant = Variant.Text;
                options.ActionColor = Color.Error;
                options.Icon = "fasr fa-bug fa-fw ";
                options.IconColor = Color.Success;
            });
        }
    }

    public static Snackbar AddWarning(this ISnackbar snackbar, string message, Exception exception = null)
    {
        Log(exception, nameof(AddWarning));
        // The message is rendered as raw markup, so the caller must not pass unescaped input.
        return snackbar.Add(new MarkupString(message), Severity.Warning);
    }
}
