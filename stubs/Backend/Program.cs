// Stand-in of the product's API server (the real one is not available here): a minimal API that keeps its data
// in memory. Start it with `dotnet run --project stubs/Backend`; it listens on https://localhost:6971.
using System.Diagnostics;
using System.Security.Claims;
using System.Text.Encodings.Web;
using Backend;
using Landeza.Shared;
using Landeza.Shared.Json;
using Microsoft.AspNetCore.Authentication;
using Microsoft.Extensions.Options;

var builder = WebApplication.CreateBuilder(args);
builder.Services.Configure<BackendSettings>(builder.Configuration);
// The binder adds to ClientConfiguration's default language list; the configured list replaces it.
builder.Services.PostConfigure<BackendSettings>(s =>
{
    foreach (var (key, config) in s.Apps)
        config.SupportedLanguages = builder.Configuration.GetSection($"Apps:{key}:SupportedLanguages").Get<List<string>>() ?? config.SupportedLanguages;
});
builder.Services.AddSingleton<Store>();
builder.Services.ConfigureHttpJsonOptions(o => LandezaJson.Use(o.SerializerOptions));
builder.Services.AddCors();
builder.Services.AddAuthentication(TokenAuthentication.SchemeName)
    .AddScheme<AuthenticationSchemeOptions, TokenAuthentication>(TokenAuthentication.SchemeName, null);
builder.Services.AddAuthorization(o => o.AddCollAnonPolicies());

var app = builder.Build();
var store = app.Services.GetRequiredService<Store>();
app.UseCors(p => p.WithOrigins(store.Settings.FrontendBaseAddress).WithMethods("GET", "POST", "DELETE").WithHeaders("Authorization", "Content-Type"));
// One request at a time, so the in-memory data needs no other locking; each request is logged as a ViewLog.
app.Use(async (ctx, next) =>
{
    await store.Gate.WaitAsync();
    var started = Stopwatch.GetTimestamp();
    string? exception = null;
    try
    {
        await next(ctx);
    }
    catch (Exception ex)
    {
        exception = ex.ToString();
        await (ex is BadHttpRequestException bad
            ? Endpoints.Error(bad.StatusCode, "The request is not valid.")
            : Endpoints.Error(500, "Something went wrong on the server.")).ExecuteAsync(ctx);
    }
    finally
    {
        var status = ctx.Response.StatusCode;
        store.Log(status >= 500 ? "Error" : status >= 400 ? "Warning" : "Information",
            $"{ctx.Request.Method} {ctx.Request.Path} answered {status} in {Stopwatch.GetElapsedTime(started).TotalMilliseconds:0} ms", exception);
        if (store.FindById(ctx.User.FindFirstValue(ClaimTypes.UserData)) is { } a) store.Count(a, "Requests");
        store.Gate.Release();
    }
});
app.UseAuthentication();
app.UseAuthorization();
app.MapEndpoints();
app.Run();

/// <summary>
/// The bearer token the client sends ("Authorization: Bearer ..."), looked up in the store on every request. Its
/// claims are those the client builds: the user id, the name, and "policy" = "true" for each policy.
/// </summary>
public class TokenAuthentication(IOptionsMonitor<AuthenticationSchemeOptions> options, ILoggerFactory logger, UrlEncoder encoder, Store store)
    : AuthenticationHandler<AuthenticationSchemeOptions>(options, logger, encoder)
{
    public const string SchemeName = "Bearer";

    public static string? BearerToken(HttpRequest request) =>
        request.Headers.Authorization.ToString() is var h && h.StartsWith("Bearer ", StringComparison.OrdinalIgnoreCase) ? h[7..].Trim() : null;

    protected override Task<AuthenticateResult> HandleAuthenticateAsync()
    {
        if (BearerToken(Request) is not { } token) return Task.FromResult(AuthenticateResult.NoResult());
        if (store.ByToken(token) is not { } a) return Task.FromResult(AuthenticateResult.Fail("Unknown, expired or revoked token."));
        Claim[] claims = [new(ClaimTypes.UserData, a.Id), new(ClaimTypes.Name, a.UserName), .. store.Policies(a).Select(p => new Claim(p, "true"))];
        return Task.FromResult(AuthenticateResult.Success(new AuthenticationTicket(new ClaimsPrincipal(new ClaimsIdentity(claims, SchemeName)), SchemeName)));
    }

    protected override Task HandleChallengeAsync(AuthenticationProperties properties) =>
        Endpoints.Error(401, "Unauthorized").ExecuteAsync(Context);

    protected override Task HandleForbiddenAsync(AuthenticationProperties properties) =>
        Endpoints.Error(403, "Forbidden").ExecuteAsync(Context);
}

public partial class Program { }
