// Stand-in of the product's API server (not the real one): its settings and the in-memory data it keeps.
using System.Security.Cryptography;
using Landeza.Shared;
using Landeza.Shared.Data;
using Landeza.Shared.User;
using Microsoft.AspNetCore.Identity;
using Microsoft.Extensions.Options;

namespace Backend;

/// <summary>appsettings.json, read on every use so that tests may override it.</summary>
public class BackendSettings
{
    public string FrontendBaseAddress { get; set; } = "";
    public List<string> Admins { get; set; } = [];
    public double TokenLifetimeMinutes { get; set; } = 1440;
    public double RecoveryCodeLifetimeMinutes { get; set; } = 60;
    public DefaultPolicy DefaultLimits { get; set; } = new();
    public List<ViewLanguage> Languages { get; set; } = [];
    public Dictionary<string, ClientConfiguration> Apps { get; set; } = [];
}

public class Account
{
    public string Id { get; set; } = Guid.NewGuid().ToString();
    public string UserName { get; set; } = "";
    public string? Email { get; set; }
    public string PasswordHash { get; set; } = "";
    public DateTime CreationDate { get; set; } = DateTime.UtcNow;
    public DateTime? DeletionDate { get; set; }
    public bool IsBanned { get; set; }
    public ViewUserSettings Settings { get; set; } = new();
    public List<ViewLimitChange> LimitChanges { get; set; } = [];
    public List<ViewUserStatsIPPoint> SignIns { get; set; } = [];
    public Dictionary<DateTime, Dictionary<string, int>> Activity { get; set; } = [];
}

public class Group
{
    public Guid Id { get; set; } = Guid.NewGuid();
    public string OwnerId { get; set; } = "";
    public string Name { get; set; } = "";
    public List<string> MemberIds { get; set; } = [];
    public DateTime LastUpdateDate { get; set; }
}

/// <summary>All data lives here; Program.cs lets one request at a time in, so nothing here locks.</summary>
public class Store(IOptionsMonitor<BackendSettings> options)
{
    const string UrlSafe = "ABCDEFGHIJKLMNOPQRSTUVWXYZabcdefghijklmnopqrstuvwxyz0123456789-_";
    readonly PasswordHasher<Account> _hasher = new();
    readonly Dictionary<string, (string UserId, DateTime Expires)> _tokens = [];
    readonly Dictionary<string, (string UserId, DateTime Expires)> _recoveryCodes = [];

    public SemaphoreSlim Gate { get; } = new(1, 1);
    public BackendSettings Settings => options.CurrentValue;
    public List<Account> Accounts { get; } = [];
    public List<Group> Groups { get; } = [];
    public List<ViewLog> Logs { get; } = [];

    public Account? Find(string? userName) =>
        Accounts.FirstOrDefault(a => a.DeletionDate is null && string.Equals(a.UserName, userName?.Trim(), StringComparison.OrdinalIgnoreCase));
    public Account? FindById(string? id) => Accounts.FirstOrDefault(a => a.Id == id);

    public bool IsAdmin(Account a) => Settings.Admins.Contains(a.UserName, StringComparer.OrdinalIgnoreCase);
    public List<string> Policies(Account a) => IsAdmin(a) ? ["isUser", "isAdmin"] : ["isUser"];

    public void SetPassword(Account a, string password) => a.PasswordHash = _hasher.HashPassword(a, password);
    public bool CheckPassword(Account a, string password) =>
        _hasher.VerifyHashedPassword(a, a.PasswordHash, password) != PasswordVerificationResult.Failed;

    public JwtUser SignIn(Account a)
    {
        var token = RandomNumberGenerator.GetString(UrlSafe, 64);
        var expires = DateTime.UtcNow.AddMinutes(Settings.TokenLifetimeMinutes);
        _tokens[token] = (a.Id, expires);
        return new JwtUser
        {
            Token = token, Expiration = new DateTimeOffset(expires).ToUnixTimeMilliseconds(), UserId = a.Id,
            Username = a.UserName, Email = a.Email, Policies = Policies(a), Settings = a.Settings,
        };
    }

    /// <summary>The account behind a live token; a ban or a deletion counts from the next request on.</summary>
    public Account? ByToken(string token)
    {
        if (!_tokens.TryGetValue(token, out var t)) return null;
        if (t.Expires > DateTime.UtcNow && FindById(t.UserId) is { IsBanned: false, DeletionDate: null } a) return a;
        _tokens.Remove(token);
        return null;
    }

    public void Revoke(string token) => _tokens.Remove(token);
    public void RevokeAll(string userId)
    {
        foreach (var t in _tokens.Where(t => t.Value.UserId == userId).ToList()) _tokens.Remove(t.Key);
    }

    /// <summary>A 127-character URL-safe code, the length the client's recovery page expects.</summary>
    public string NewRecoveryCode(Account a)
    {
        var code = RandomNumberGenerator.GetString(UrlSafe, 127);
        _recoveryCodes[code] = (a.Id, DateTime.UtcNow.AddMinutes(Settings.RecoveryCodeLifetimeMinutes));
        return code;
    }

    public Account? ByRecoveryCode(string? code) =>
        code is not null && _recoveryCodes.TryGetValue(code, out var r) && r.Expires > DateTime.UtcNow
            && FindById(r.UserId) is { DeletionDate: null } a ? a : null;
    public void UseRecoveryCode(string code) => _recoveryCodes.Remove(code);

    public void Event(Account a, string type, string? ip) =>
        a.SignIns.Add(new ViewUserStatsIPPoint { OccurrenceDate = DateTime.UtcNow, OccurrenceType = type, IP = ip ?? "" });

    /// <summary>Counts what a user did per day; the names are the client's localization keys.</summary>
    public void Count(Account a, string name)
    {
        var day = a.Activity.TryGetValue(DateTime.UtcNow.Date, out var d) ? d : a.Activity[DateTime.UtcNow.Date] = [];
        day[name] = day.GetValueOrDefault(name) + 1;
    }

    public void Log(string level, string message, string? exception = null) =>
        Logs.Add(new ViewLog
        {
            Id = Guid.NewGuid().ToString(), Timestamp = DateTime.UtcNow, Level = level, RenderedMessage = message,
            SourceContext = "Backend", Exception = exception,
        });
}
