using System.Net;
using System.Text.Json.Serialization;

namespace Landeza.Shared;

/// <summary>
/// The outcome of a call: valid when new; the Invalidate methods mark this same instance invalid
/// and return it. Validity, message and status cross JSON; the exception stays local.
/// </summary>
public class WebResult
{
    /// <summary>
    /// The payload of a valid result; callers know its type (a bool, a DTO, a tuple...). It stays
    /// local: a success body is the payload itself, an error body is a WebResult.
    /// </summary>
    [JsonIgnore]
    public dynamic? Data { get; set; }

    public bool IsValid { get; set; } = true;

    [JsonIgnore]
    public bool IsInvalid => !IsValid;

    public string ErrorMessage { get; set; } = "";

    public int StatusCode { get; set; }

    [JsonIgnore]
    public Exception? Exception { get; set; }

    public WebResult Invalidate(string message, int statusCode = (int)HttpStatusCode.BadRequest, Exception? ex = null)
    {
        IsValid = false;
        ErrorMessage = message ?? "";
        StatusCode = statusCode;
        Exception = ex;
        return this;
    }

    public WebResult InvalidateHttp(string message, HttpStatusCode statusCode, Exception? ex = null)
        => Invalidate(message, (int)statusCode, ex);

    /// <summary>
    /// Copies another result's error into this one. A missing result (an unreadable error body)
    /// still marks this one invalid.
    /// </summary>
    public WebResult Invalidate(WebResult? other)
        => other is null
            ? Invalidate("", (int)HttpStatusCode.BadRequest)
            : Invalidate(other.ErrorMessage, other.StatusCode == 0 ? (int)HttpStatusCode.BadRequest : other.StatusCode, other.Exception);

    /// <summary>
    /// Takes the message of a validation problem: every field error, one per line, else its title.
    /// </summary>
    public WebResult Invalidate(ValidationErrors errors)
    {
        var messages = errors.Errors?.SelectMany(e => e.Value).Where(m => !string.IsNullOrWhiteSpace(m)).ToList() ?? [];
        var message = messages.Count > 0 ? string.Join(Environment.NewLine, messages) : errors.Title ?? "";
        return Invalidate(message, errors.Status ?? (int)HttpStatusCode.BadRequest);
    }
}

/// <summary>
/// A validation problem body (RFC 9457, as ASP.NET Core writes it for invalid models).
/// </summary>
public class ValidationErrors
{
    public string? Title { get; set; }

    public int? Status { get; set; }

    public Dictionary<string, string[]>? Errors { get; set; }
}
