using Microsoft.AspNetCore.Authorization;

namespace Landeza.Shared;

/// <summary>
/// Per-app settings the server hands to the client; the client keeps a copy in local storage.
/// </summary>
public class ClientConfiguration
{
    public string BackendBaseAddress { get; set; } = "";
    public string FrontendBaseAddress { get; set; } = "";
    public string AboutLink { get; set; } = "";
    public string? Version { get; set; }
    /// <summary>
    /// Two-letter codes of the languages the app offers.
    /// </summary>
    public List<string> SupportedLanguages { get; set; } = ["en"];
    public bool IsTranscriptionEnabled { get; set; }
    public bool IsExtractionEnabled { get; set; }
    /// <summary>
    /// Set by the client: true for a copy read from the server, false for the app's defaults.
    /// </summary>
    public bool IsOnlineSynced { get; set; }
}

public class BaseForm
{
    public string? Feedback { get; set; }
}

/// <summary>
/// The plan limits of a user. A limit equal to its type's MaxValue means unlimited; sizes are in
/// bytes.
/// </summary>
public class DefaultPolicy
{
    public int Discussion_MaxMonthlyCreate { get; set; }
    public short Discussion_MaxAllowedUploadFiles { get; set; }
    public int Discussion_MaxAllowedFileSize { get; set; }
    public List<string>? Discussion_ValidUploadFilesTypes { get; set; }
    public int PerspectiveExchange_MaxAllowedParticipants { get; set; }
    public int PerspectiveExchange_MaxMonthlyCreate { get; set; }
    public bool PerspectiveExchange_PrivateSessionsEnabled { get; set; }
    public int Timelines_MaxYearlyEvents { get; set; }
    public int Timelines_MaxCategories { get; set; }
    public long Workouts_MaxBackupSize { get; set; }
    public int General_MaxAllowedGroups { get; set; }
}

public class TranscriptionResult
{
    public string Text { get; set; } = "";
    /// <summary>
    /// Two-letter code of the detected language, when known.
    /// </summary>
    public string? Language { get; set; }
}

public class ExtractionRequest
{
    public string Text { get; set; } = "";
    /// <summary>
    /// Name of the form whose fields are extracted.
    /// </summary>
    public string? TargetForm { get; set; }
}

public class ExtractionResult
{
    /// <summary>
    /// The extracted field values as a JSON object.
    /// </summary>
    public string? Json { get; set; }
    public string? Model { get; set; }
    public int PromptTokens { get; set; }
    public int CompletionTokens { get; set; }
    public long InferenceMs { get; set; }
    public bool GrammarEnabled { get; set; }
}

public static class VConstants
{
    /// <summary>
    /// A cached entry older than this counts as expired.
    /// </summary>
    public static readonly TimeSpan CacheExpirationPeriod = TimeSpan.FromHours(1);
}

/// <summary>
/// API routes shared by the client and the server. "{culture}" is the two-letter language the
/// client fills in; the other placeholders are route parameters. The consts are route templates
/// the server maps; the methods give the client its path.
/// </summary>
public static class ApiPaths
{
    private const string Root = "/{culture}/PubApi";

    public static class Data
    {
        public const string Ping = Root + "/Data/Ping";
        public const string Languages = Root + "/Data/Languages";
        /// <summary>GET with ?maxNumber=N; DELETE with a LogsFilter body.</summary>
        public const string Logs = Root + "/Data/Logs";
        public const string AllData = Root + "/Data/AllData";
        public const string Configuration = Root + "/Data/Configuration/{appKey}";

        public static string GET_M_Configuration(string appKey) => Configuration.Replace("{appKey}", Uri.EscapeDataString(appKey));
    }

    public static class User
    {
        public const string Login = Root + "/User/Login";
        public const string SignUp = Root + "/User/SignUp";
        public const string Logout = Root + "/User/Logout";
        public const string Get = Root + "/User/Get";
        public const string Settings = Root + "/User/Settings";
        public const string Update = Root + "/User/Update";
        public const string UpdateUserSettings = Root + "/User/UpdateUserSettings";
        public const string UpdatePassword = Root + "/User/UpdatePassword";
        public const string RecoverPassword = Root + "/User/RecoverPassword";
        public const string IsValidRecoveryCode = Root + "/User/IsValidRecoveryCode";
        public const string ChangePassword = Root + "/User/ChangePassword";
        public const string Policies = Root + "/User/Policies";
        public const string Remove = Root + "/User/Remove";
        public const string UserNameExists = Root + "/User/UserNameExists/{userName}";
        public const string Groups = Root + "/User/Groups";
        /// <summary>POST upserts a group; DELETE of GroupById removes one.</summary>
        public const string Group = Root + "/User/Group";
        public const string GroupById = Root + "/User/Group/{groupId:guid}";
        public const string BanUser = Root + "/User/BanUser/{userId}";
        public const string UnbanUser = Root + "/User/UnbanUser/{userId}";
        public const string Users = Root + "/Users";
        public const string UsersStats = Root + "/User/UsersStats";
        public const string UpdateUserLimits = Root + "/User/UpdateUserLimits";

        public static string GET_M_UserNameExists(string userName) => UserNameExists.Replace("{userName}", Uri.EscapeDataString(userName));
        public static string DELETE_M_Group(Guid groupId) => GroupById.Replace("{groupId:guid}", groupId.ToString());
        public static string POST_M_BanUser(string userId) => BanUser.Replace("{userId}", Uri.EscapeDataString(userId));
        public static string POST_M_UnbanUser(string userId) => UnbanUser.Replace("{userId}", Uri.EscapeDataString(userId));
    }

    public static class Audio
    {
        /// <summary>POST multipart/form-data with the recording.</summary>
        public const string Transcribe = Root + "/Audio/Transcribe";
    }

    public static class Llm
    {
        public const string Extract = Root + "/Llm/Extract";
    }
}

public static class AuthorizationExtensions
{
    /// <summary>
    /// The "isUser" and "isAdmin" policies: each needs the claim of its name with the value
    /// "true", as the client builds it from JwtUser.Policies.
    /// </summary>
    public static void AddCollAnonPolicies(this AuthorizationOptions options)
    {
        foreach (var policy in new[] { "isUser", "isAdmin" })
            options.AddPolicy(policy, p => p.RequireClaim(policy, "true"));
    }
}
