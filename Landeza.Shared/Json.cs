using System.Collections.Concurrent;
using System.Diagnostics.CodeAnalysis;
using System.Text.Json;
using System.Text.Json.Serialization;
using System.Text.Json.Serialization.Metadata;
using Landeza.Shared.Data;
using Landeza.Shared.LogsModels;
using Landeza.Shared.User;

namespace Landeza.Shared.Json;

/// <summary>
/// The JSON set-up shared by client and server. Metadata comes from the registered
/// JsonSerializerContexts, then from this project's own context; a type that none covers falls
/// back to reflection, and in Strict mode each such type is reported once through FallbackUsed.
/// </summary>
public static class LandezaJson
{
    private static readonly Lock registrationLock = new();
    private static IJsonTypeInfoResolver[] registered = [];
    private static readonly ConcurrentDictionary<Type, bool> reported = new();

    public static bool Strict { get; set; }

    public static Action<Type>? FallbackUsed { get; set; }

    /// <summary>
    /// Web defaults: camel case, case-insensitive reads, numbers also read from strings.
    /// </summary>
    public static JsonSerializerOptions Web { get; } = Use(new JsonSerializerOptions(JsonSerializerDefaults.Web));

    public static JsonSerializerOptions CamelCase { get; } = Use(new JsonSerializerOptions
    {
        PropertyNamingPolicy = JsonNamingPolicy.CamelCase,
        PropertyNameCaseInsensitive = true
    });

    /// <summary>
    /// Property names as declared.
    /// </summary>
    public static JsonSerializerOptions Plain { get; } = Use(new JsonSerializerOptions());

    public static JsonSerializerOptions Indented { get; } = Use(new JsonSerializerOptions(JsonSerializerDefaults.Web) { WriteIndented = true });

    /// <summary>
    /// Adds a context (or any resolver) ahead of the shared one; it serves every options instance
    /// made by Use, also those made before.
    /// </summary>
    public static void Register(IJsonTypeInfoResolver context)
    {
        lock (registrationLock)
        {
            if (!registered.Contains(context))
                registered = [.. registered, context];
        }
    }

    /// <summary>
    /// Points the options at the registered contexts, keeping every other setting (a resolver the
    /// options already have comes first). Returns the same instance.
    /// </summary>
    public static JsonSerializerOptions Use(JsonSerializerOptions options)
    {
        options.TypeInfoResolver = options.TypeInfoResolver is { } own
            ? JsonTypeInfoResolver.Combine(own, Resolver.Instance)
            : Resolver.Instance;
        return options;
    }

    /// <summary>
    /// Start-up check: a context must be registered, and every shared options instance must
    /// resolve its metadata.
    /// </summary>
    public static void Verify()
    {
        if (registered.Length == 0)
            throw new InvalidOperationException("No JsonSerializerContext is registered: call LandezaJson.Register first.");
        foreach (var options in new[] { Web, CamelCase, Plain, Indented })
            options.GetTypeInfo(typeof(WebResult));
    }

    private sealed class Resolver : IJsonTypeInfoResolver
    {
        public static readonly Resolver Instance = new();

        [UnconditionalSuppressMessage("Trimming", "IL2026", Justification = "Reflection is the reported fallback for types no context covers.")]
        [UnconditionalSuppressMessage("AOT", "IL3050", Justification = "Reflection is the reported fallback for types no context covers.")]
        private static readonly DefaultJsonTypeInfoResolver reflection = new();

        public JsonTypeInfo? GetTypeInfo(Type type, JsonSerializerOptions options)
        {
            foreach (var context in registered)
            {
                if (context.GetTypeInfo(type, options) is { } info)
                    return info;
            }
            if (((IJsonTypeInfoResolver)SharedJsonContext.Default).GetTypeInfo(type, options) is { } shared)
                return shared;

            if (Strict && reported.TryAdd(type, true))
                FallbackUsed?.Invoke(type);
            return reflection.GetTypeInfo(type, options);
        }
    }
}

/// <summary>
/// Metadata for the types of this project that cross JSON.
/// </summary>
[JsonSourceGenerationOptions(GenerationMode = JsonSourceGenerationMode.Metadata)]
[JsonSerializable(typeof(WebResult))]
[JsonSerializable(typeof(ValidationErrors))]
[JsonSerializable(typeof(ClientConfiguration))]
[JsonSerializable(typeof(TranscriptionResult))]
[JsonSerializable(typeof(ExtractionRequest))]
[JsonSerializable(typeof(ExtractionResult))]
[JsonSerializable(typeof(JwtUser))]
[JsonSerializable(typeof(ViewUserPolicy))]
[JsonSerializable(typeof(LoginForm))]
[JsonSerializable(typeof(UserForm))]
[JsonSerializable(typeof(UserPasswordForm))]
[JsonSerializable(typeof(NewPasswordForm))]
[JsonSerializable(typeof(PasswordRecoveryForm))]
[JsonSerializable(typeof(UpsertUserGroupForm))]
[JsonSerializable(typeof(UpdateUserLimitsForm))]
[JsonSerializable(typeof(List<ViewUserGroup>))]
[JsonSerializable(typeof(IEnumerable<ViewUserStats>))]
[JsonSerializable(typeof(List<ViewUserStats>))]
[JsonSerializable(typeof(List<ViewLanguage>))]
[JsonSerializable(typeof(IList<ViewLog>))]
[JsonSerializable(typeof(List<ViewLog>))]
[JsonSerializable(typeof(LogsFilter))]
[JsonSerializable(typeof(List<LogType>))]
[JsonSerializable(typeof(IReadOnlyList<LogType>))]
[JsonSerializable(typeof(object))]
[JsonSerializable(typeof(bool))]
[JsonSerializable(typeof(string))]
internal partial class SharedJsonContext : JsonSerializerContext;
