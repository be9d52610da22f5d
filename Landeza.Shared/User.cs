using System.ComponentModel.DataAnnotations;
using System.Text.Json.Serialization;
using Landeza.Shared.Resources;

namespace Landeza.Shared.User;

/// <summary>
/// The signed-in user as the server returns it at login / sign-up.
/// </summary>
public class JwtUser
{
    public string UserId { get; set; } = "";
    public string Username { get; set; } = "";
    public string? Email { get; set; }
    /// <summary>
    /// The bearer token; a secret.
    /// </summary>
    public string Token { get; set; } = "";
    /// <summary>
    /// Token expiry, Unix time in milliseconds.
    /// </summary>
    public long Expiration { get; set; }
    public List<string> Policies { get; set; } = [];
    public ViewUserSettings Settings { get; set; } = new();

    /// <summary>
    /// Set by whoever changed the user so the holder re-renders; kept out of JSON.
    /// </summary>
    [JsonIgnore]
    public bool StateHasChanged { get; set; }

    /// <summary>
    /// Drops the secrets, so the object can be handed around once the token is stored.
    /// </summary>
    public void ClearSecrets() => Token = "";
}

public class ViewUserSettings
{
    /// <summary>
    /// Two-letter language code.
    /// </summary>
    [Required(ErrorMessageResourceType = typeof(ErrorsResource), ErrorMessageResourceName = nameof(ErrorsResource.Required))]
    [Display(Name = nameof(FieldsNameResource.LanguageId), ResourceType = typeof(FieldsNameResource))]
    public string LanguageId { get; set; } = "en";
    /// <summary>
    /// Hues in degrees, 0 to 359.
    /// </summary>
    public short LightThemeIndexColour { get; set; } = 179;
    public short DarkThemeIndexColour { get; set; } = 179;
    public bool PreferSystemTheming { get; set; } = true;
    public bool ThemeIsDarkMode { get; set; }
    public string? PlanKey { get; set; }
    public DateTime? PlanPeriodEnd { get; set; }
    public DefaultPolicy Limits { get; set; } = new();
}

public enum ThemeType
{
    Auto,
    Light,
    Dark
}

public class ViewUserPolicy
{
    public List<string> Policies { get; set; } = [];
}

public class ViewUserGroup
{
    public Guid Id { get; set; }
    public string Name { get; set; } = "";
    public List<ViewGroupUser> Users { get; set; } = [];
    public DateTime LastUpdateDate { get; set; }
    /// <summary>
    /// Client UI state.
    /// </summary>
    public bool IsExpanded { get; set; }
}

public class ViewGroupUser
{
    public string UserName { get; set; } = "";
}

public class ViewUserStats
{
    public string UserId { get; set; } = "";
    public string? UserName { get; set; }
    public DateTime UserCreationDate { get; set; }
    public DateTime? DeletionDate { get; set; }
    public bool IsDeleted { get; set; }
    public bool IsAdmin { get; set; }
    public bool IsBanned { get; set; }
    public string? PlanKey { get; set; }
    public DateTime? PlanPeriodEnd { get; set; }
    /// <summary>
    /// Null when no limits are recorded.
    /// </summary>
    public DefaultPolicy? Limits { get; set; }
    public List<string>? CurrentPolicies { get; set; }
    public List<ViewLimitChange>? LimitChanges { get; set; }
    public List<ViewUserStatsIPPoint>? IPs { get; set; }
    public List<ViewUserStatsDataPoint>? DataPoints { get; set; }
    /// <summary>
    /// Client UI state.
    /// </summary>
    public bool IsOpen { get; set; }
    public bool IsEditLimitsOpen { get; set; }
}

public class ViewUserStatsDataPoint
{
    public DateTime DataPointCreationDate { get; set; }
    /// <summary>
    /// Count by name (the names double as localization keys).
    /// </summary>
    public Dictionary<string, int> Counts { get; set; } = [];
}

public class ViewUserStatsIPPoint
{
    public string IP { get; set; } = "";
    public DateTime OccurrenceDate { get; set; }
    /// <summary>
    /// OrdinarySignUp, OrdinaryLogin, OrdinaryLogout, InvitationSignUp or InvitationLogin.
    /// </summary>
    public string OccurrenceType { get; set; } = "";
}

public class ViewLimitChange
{
    public DateTime ChangedOn { get; set; }
    public string? Reason { get; set; }
}
