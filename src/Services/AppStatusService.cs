/*
 * Wraps browser JavaScript functions for app status: storage persistence, online pinging, release
 * watching and reloads, HTML classes, language, sharing, caches, service workers and image
 * compression, plus one MudBlazor viewport media query. Synchronous members go through the
 * in-process runtime cast in the constructor, and the rest use async interop. Two methods turn the
 * script's result into a WebResult and mark it invalid with status 400 when that result signals
 * failure.
 */
using System.Net;
using Microsoft.JSInterop;
using MudBlazor;
using Landeza.Client.SharedComponents.Models;
using Landeza.Shared;

namespace Landeza.Client.SharedComponents.Services;
public class AppStatusService
{
    private IJSRuntime _jsRuntime;
    private IBrowserViewportService _browserViewport;

    public AppStatusService(IJSRuntime jsRuntime
        , IBrowserViewportService browserViewport)
    {
        _jsRuntime = jsRuntime;
        _browserViewport = browserViewport;
        // This cast throws during construction if the injected runtime is not in-process, so the
        // service can only be created where synchronous interop exists.
        JsSyncRuntime = (IJSInProcessRuntime)_jsRuntime;
    }
    private readonly IJSInProcessRuntime JsSyncRuntime;


    public ValueTask<bool> TryPersistData(CancellationToken ct = default)
    {
        return _jsRuntime.InvokeAsync<bool>("tryPersistData");
    }

    /// <summary>
    /// True starts the script's online ping and false stops it.
    /// </summary>
    public void StartStopOnlinePing(bool start)
    {
        JsSyncRuntime.InvokeVoid("startStopOnlinePing", start);
    }

    public void StartReleaseWatch()
    {
        JsSyncRuntime.InvokeVoid("startReleaseWatch", 120000);
    }

    public void CheckReleaseNow()
    {
        JsSyncRuntime.InvokeVoid("checkRelease");
    }

    public bool IsReleaseReloadAttempted(string commit)
    {
        // Asks the script whether a reload attempt has already been recorded for this commit.
        return JsSyncRuntime.Invoke<bool>("isReleaseReloadAttempted", commit);
    }
    public void NavigateToRelease(string commit, string url)
    {
        JsSyncRuntime.InvokeVoid("navigateToRelease", commit, url);
    }

    /// <summary>
    /// so sometimes Mr Chromium underneath the service worker doesn't cache EVERY FILE and decides only to cache some sometimes
    /// so this forcible reload will make sure we're at the latest version
    /// </summary>
    /// <param name="clearCaches">set to true to also clear the caches</param>
    public async ValueTask ReloadToRelease(string commit, bool clearCaches, CancellationToken ct = default)
    {
        await _jsRuntime.InvokeVoidAsync("reloadToRelease", ct, commit, clearCaches);
    }

    public void AddHtmlClass(string css)
    {
        JsSyncRuntime.InvokeVoid("addHtmlClass", css);
    }

    public void RemoveHtmlClass(string css)
    {
        JsSyncRuntime.InvokeVoid("removeHtmlClass", css);
    }

    public bool IsWeChatBrowser()
    {
        return JsSyncRuntime.Invoke<bool>("isWeChatBrowser");
    }

    public string[] Languages()
    {
        return JsSyncRuntime.Invoke<string[]>("getLanguages");
    }

    public void SetLanguage(string language)
    {
        JsSyncRuntime.InvokeVoid("setLanguage", language);
    }

    public long GetHeight(string classId) 
    {
        return JsSyncRuntime.Invoke<long>("getHeight", classId);
    }

    public async ValueTask ClearCache(CancellationToken ct = default)
    {
        await _jsRuntime.InvokeVoidAsync("clearCache");
    }


    public void DecodeBase64QrCode(string base64)
    {
        JsSyncRuntime.InvokeVoid("decodeBase64QrCode", base64);
    }

    public async ValueTask ClearLocalStorage(CancellationToken ct = default)
    {
        await _jsRuntime.InvokeVoidAsync("clearLocalStorage");
    }

	public async ValueTask<WebResult> UnregisterServiceWorkers(CancellationToken ct = default)
	{
		WebResult result = new();
        string unregisterResult = await _jsRuntime.InvokeAsync<string>("unregisterServiceWorkers");
		// Any reply other than this exact success text becomes an invalid result that carries the
		// reply as its message. This includes a different wording. A match returns a default
		// WebResult.
		if (unregisterResult != "Successfully unregistered")
			return result.Invalidate(unregisterResult, (int)HttpStatusCode.BadRequest, null);
		return result;
	}

    public Task<bool> IsMobileMedia(CancellationToken ct = default)
    {
        // Matches viewports narrower than 960px, so a 959px-wide window counts as mobile and a
        // 960px-wide one does not.
        return _browserViewport.IsMediaQueryMatchAsync("(max-width: 959.98px)");
    }

    public bool CanShare()
    {
        return JsSyncRuntime.Invoke<bool>("canShare");
    }

    public async ValueTask ShareTextUrl(string title, string text, Uri uri, CancellationToken ct = default)
    {
        await _jsRuntime.InvokeVoidAsync("shareTextUrl", title, text, uri.ToString());
    }

    public async ValueTask ShareText(string title, string text, CancellationToken ct = default)
    {
        await _jsRuntime.InvokeVoidAsync("shareText", title, text);
    }

    public async ValueTask CreateRedirect(string sessionId, string publicKey, CancellationToken ct = default)
    {
        // Async interop also works through the in-process runtime, because IJSInProcessRuntime
        // extends IJSRuntime.
        await JsSyncRuntime.InvokeVoidAsync("createChargeRedirect", sessionId, publicKey);
    }


    public async ValueTask<WebResult> CompressImage(byte[] originalImage, string contentType, CancellationToken ct = default)
    {
        var compressedImage = await _jsRuntime.InvokeAsync<byte[]>("compressImage", originalImage, contentType);
        WebResult result = new();
        // The script signals failure with an empty byte array. Otherwise the compressed bytes are
        // returned in Data.
        if (compressedImage.Length == 0)
            return result.Invalidate("Can't compress.", (int)HttpStatusCode.BadRequest, null);
        result.Data = compressedImage;

        return result;
    }
}
