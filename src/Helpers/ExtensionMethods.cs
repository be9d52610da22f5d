/*
 * Client-side helpers for a Blazor WebAssembly app. They read typed query-string values and turn
 * HTTP responses into WebResult objects. They also prepare startup state: client configuration,
 * language and culture, and the dark-mode HTML class, all taken from or saved to local storage.
 * Other helpers map log levels to CSS classes, render Markdown to HTML or plain text, and record
 * import outcomes.
 */
using Blazored.LocalStorage;
using Markdig;
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Forms;
using Microsoft.AspNetCore.Components.WebAssembly.Hosting;
using Microsoft.Extensions.DependencyInjection;
using Microsoft.Extensions.Options;
using Landeza.Client.SharedComponents.Models;
using Landeza.Client.SharedComponents.Models.LogsModels;
using Landeza.Client.SharedComponents.Services;
using Landeza.Client.SharedComponents.Storage;
using Landeza.Shared;
using Landeza.Shared.Data;
using Landeza.Shared.Json;
using System;
using System.Collections.Specialized;
using System.ComponentModel;
using System.Globalization;
using System.Linq;
using System.Linq.Expressions;
using System.Net;
using System.Net.Http;
using System.Net.Http.Json;
using System.Text.Json;
using System.Text.RegularExpressions;
using System.Threading;
using System.Threading.Tasks;
using System.Collections.Generic;
using System.Web;
using MudBlazor;

namespace Landeza.Client.SharedComponents.Helpers;

public static class ExtensionMethods
{
    private const string DarkModeCssClass = "dark";
    /// <summary>
    /// Parses only the query part of the current navigation URI into a name/value collection.
    /// </summary>
    public static NameValueCollection QueryString(this NavigationManager navigationManager)
    {
        var uri = new Uri(navigationManager.Uri);
        return HttpUtility.ParseQueryString(uri.Query);
    }

    /// <summary>
    /// Returns null for an absent key. Repeated keys come back as one comma-joined string.
    /// </summary>
    public static string QueryString(this NavigationManager navigationManager, string key)
    {
        return navigationManager.QueryString()[key];
    }

    /// <summary>
    /// Converts only when the type converter accepts the raw text. With T as int, "?page=3" yields
    /// 3 and "?page=abc" yields 0.
    /// </summary>
    public static T QueryString<T>(this NavigationManager navigationManager, string key)
    {
        var queryParams = navigationManager.QueryString();
        var queryParamValue = queryParams[key];

        var isConvertible = TypeDescriptor
            .GetConverter(typeof(T))
            .IsValid(queryParamValue);

        return isConvertible
            ? (T)Convert.ChangeType(queryParamValue, typeof(T))
            : default;
    }
    /// <summary>
    /// Turns a response into a WebResult. 401 and 403 return a localized "Unauthorized" without
    /// reading the body. A body with a quoted title property is read as validation errors. Other
    /// 5xx codes get a generic backend message. All remaining bodies are deserialized as a
    /// WebResult stamped with the status code. Any exception becomes "Invalid response".
    /// </summary>
    public static async Task<WebResult> ReadWebResult(this HttpContent httpContent, HttpStatusCode httpStatusCode, CoalescingStringLocalizer localizer, CancellationToken ct = default)
    {
        WebResult result = new();
        try
        {
            switch (httpStatusCode)
            {
                case HttpStatusCode.Unauthorized or HttpStatusCode.Forbidden:
                    result.Invalidate(localizer["Unauthorized"], (int)httpStatusCode);
                    break;
                default:
                    var body = await httpContent.ReadAsStringAsync(ct);
                    // This check runs before the 5xx branch, so a 500 whose body contains "title"
                    // is still treated as validation errors.
                    if (body.Contains("\"title\""))
                    {
                        var errors = JsonSerializer.Deserialize<ValidationErrors>(body, SUtility.DefaultSerializer);
                        if (errors is null)
                            return result.Invalidate(localizer["Invalid validation errors"], (int)httpStatusCode);
                        return result.Invalidate(errors);
                    }
                    else if((int)httpStatusCode > 499)
                    {
                        return result.InvalidateHttp(localizer["Backend exception, it's logged and will be fixed."], httpStatusCode);
                    }
                    result = JsonSerializer.Deserialize<WebResult>(body, SUtility.DefaultSerializer);
                    result.StatusCode = (int)httpStatusCode;
                    break;
            }
        }
        catch(Exception ex)
        {
            result.InvalidateHttp(localizer["Invalid response"], httpStatusCode, ex);
        }

        return result;
    }

    /// <summary>
    /// Only when T is WebResult is a read failure, JSON or otherwise, turned into an invalidated
    /// result with status 400 and the exception attached. For every other T the exception is
    /// rethrown.
    /// </summary>
    public static async Task<T> DefaultReadFromJsonAsync<T>(this HttpResponseMessage http, CancellationToken ct = default)
    {
        try
        {
            return await http.Content.ReadFromJsonAsync<T>(LandezaJson.Web, ct);
        }
        catch (JsonException ex)
        {
            if(typeof(T) == typeof(WebResult))
            {
                return (T)(object)new WebResult().Invalidate("Something went wrong. The details are in the logs under Settings.", (int)HttpStatusCode.BadRequest, ex);
            }
            throw;
        }
        catch (Exception ex)
        {
            if (typeof(T) == typeof(WebResult))
            {
                return (T)(object)new WebResult().Invalidate("Something went wrong. The details are in the logs under Settings.", (int)HttpStatusCode.BadRequest, ex);
            }
            throw;
        }
    }

    /// <summary>
    /// Runs at startup against the built host. It wires the localizer and logging service into
    /// SUtility, seeds missing configuration, picks the UI culture and applies the dark-mode class.
    /// </summary>
    public static async Task SetDefaultState(this WebAssemblyHost host, AppDescriptor descriptor, CancellationToken ct = default)
    {
        if(host.Services.GetRequiredService<IWebAssemblyHostEnvironment>().IsDevelopment())
        {
            LandezaJson.Verify();
        }
        SUtility.UseFeedbackServices(host.Services.GetRequiredService<CoalescingStringLocalizer>(), host.Services.GetRequiredService<ILoggingService>());

        CultureInfo culture = null;
        try
        {
            var updatedStorage = host.Services.GetRequiredService<IUpdatedStorage<DefaultDbDexieStorage>>();
            var publicCache = host.Services.GetService<PublicCacheData>();
            var status = host.Services.GetRequiredService<AppStatusService>();
            var settings = await updatedStorage.GetLocal<Landeza.Shared.ClientConfiguration>("ClientConfiguration", ct);
            // On first run the descriptor's defaults are saved so later reads, including the
            // base-address handler's, find a stored configuration.
            if (settings is null)
            {
                settings = descriptor.DefaultConfiguration();
                await updatedStorage.SetLocal("ClientConfiguration", settings, ct);
            }

            // Restores the cache from storage first. A language is chosen only if none has been
            // stored.
            if (publicCache.CurrentLanguageCode is null)
            {
                var pc = updatedStorage.GetLocalSync<PublicCacheData>("PublicCacheData");
                if (pc is not null)
                    publicCache.Set(pc);
                if (publicCache.CurrentLanguageCode is null)
                {
                    // Browser languages are cut to two letters and de-duplicated, e.g. "de-DE" and
                    // "de-AT" both become "de". The first one listed in SupportedLanguages wins,
                    // otherwise "en-GB".
                    var languages = status.Languages().Select(l => l.Substring(0, 2)).Distinct().ToArray();
                    string lang = null;
                    foreach(var l in languages)
                    {
                        if (settings.SupportedLanguages.Contains(l))
                        {
                            lang = l;
                            break;
                        }
                    }

                    lang ??= "en-GB";
                    culture = new CultureInfo(lang);

                    // Only the two-letter code is stored, so "en-GB" is saved as "en".
                    publicCache.CurrentLanguageCode = culture.TwoLetterISOLanguageName;
                    await updatedStorage.SetLocal("PublicCacheData", publicCache, ct);
                    status.SetLanguage(publicCache.CurrentLanguageCode);
                }
            }
            // A stored "en" is widened back to "en-GB". Other codes such as "de" become a neutral
            // culture.
            culture ??= new CultureInfo(publicCache.CurrentLanguageCode == "en" ? "en-GB" : publicCache.CurrentLanguageCode ?? "en-GB");
            // Setting both defaults makes threads created later use the chosen culture for
            // formatting and resources.
            CultureInfo.DefaultThreadCurrentCulture = culture;
            CultureInfo.DefaultThreadCurrentUICulture = culture;

            var themeSettings = await updatedStorage.GetLocal<ThemeSettings>("ThemeSettings", ct);
            // When system theming is preferred, the system's dark-mode flag decides the class and
            // the explicit theme flag is ignored.
            if(themeSettings.PreferSystemTheming)
            {
                if(themeSettings.SystemIsDarkMode)
                {
                    status.AddHtmlClass(DarkModeCssClass);
                }
                else
                {
                    status.RemoveHtmlClass(DarkModeCssClass);
                }
            }
            else
            {
                if(themeSettings.ThemeIsDarkMode)
                {
                    status.AddHtmlClass(DarkModeCssClass);
                }
                else
                {
                    status.RemoveHtmlClass(DarkModeCssClass);
                }
            }
        }
        catch (Exception ex)
        {
            // Any startup failure forces "en-GB" for both culture defaults. The theme class is
            // left as it was.
            Console.WriteLine(ex);
            culture = new CultureInfo("en-GB");
            CultureInfo.DefaultThreadCurrentCulture = culture;
            CultureInfo.DefaultThreadCurrentUICulture = culture;
        }
    }

    /// <summary>
    /// Maps log level names to Tailwind utility classes. Unknown levels get an empty class.
    /// </summary>
    public static string GetLogLevelClass(this string logType)
    {
        return logType switch
        {
            "Debug" => "tw:text-on-surface-variant",
            "Information" => "tw:text-info",
            "Warning" => "tw:text-warning",
            "Error" => "tw:text-error",
            "Fatal" => "tw:text-error tw:font-bold",
            _ => string.Empty
        };
    }

    /// <summary>
    /// Matches anything from "&lt;" to the next "&gt;", so tags are removed without parsing the
    /// HTML.
    /// </summary>
    static readonly Regex HtmlTags = new Regex("<[^>]*>", RegexOptions.Compiled);
    /// <summary>
    /// A new pipeline is built on every access of this property.
    /// </summary>
    public static MarkdownPipeline Pipeline => new MarkdownPipelineBuilder()
        .UseGenericAttributes()
        .UseSoftlineBreakAsHardlineBreak()
        .ConfigureNewLine("\n")
        .UseEmojiAndSmiley(true)
        .UseSmartyPants()
        .Build();


    public static string ToJson(this object value) => JsonSerializer.Serialize(value, LandezaJson.Plain);
    public static string ToBase64PngImage(this string base64Image) => $"data:image/png;base64,{base64Image}";
    /// <summary>
    /// A null input renders as an empty markdown div.
    /// </summary>
    public static MarkupString ToMarkdownHtml(this string markdown) => (MarkupString)$"<div class=\"markdown\">{Markdown.ToHtml(markdown ?? string.Empty, Pipeline)}</div>";
    /// <summary>
    /// Renders the Markdown, strips the tags, decodes entities and trims. Null or whitespace input
    /// is returned unchanged.
    /// </summary>
    public static string ToMarkdownPlainText(this string markdown) => (string.IsNullOrWhiteSpace(markdown)) ? markdown : ToMarkdownHtml(markdown).Value.StripHtml().Trim();
    public static string StripHtml(this string html) => string.IsNullOrEmpty(html) ? html : HttpUtility.HtmlDecode(HtmlTags.Replace(html, string.Empty));



    /// <summary>
    /// Each call appends a separate entry, so counts come from the number of entries per data type.
    /// </summary>
    public static void Success(this IList<ImportCounter> importCounters, string dbStore, int index)
    {
        importCounters.Add(new ()
        {
            DataType = dbStore,
            Index = index
        });
    }
    public static void Failure(this IList<ImportCounter> importCounters, string dbStore, int index)
    {
        importCounters.Add(new ()
        {
            DataType = dbStore,
            Index = index,
            IsSuccess = false
        });
    }
    /// <summary>
    /// Returns the WebResult's error message converted through ToFeedback.
    /// </summary>
    public static string ToString(this WebResult webResult, CoalescingStringLocalizer localizer) => webResult.ErrorMessage.ToFeedback();
}
