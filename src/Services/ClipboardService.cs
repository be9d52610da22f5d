using Microsoft.JSInterop;

namespace Landeza.Client.SharedComponents.Services;

/// <summary>
/// Calls the browser Clipboard API directly through JS interop. The browser may deny access or ask
/// the user for permission.
/// </summary>
public sealed class ClipboardService
{
    private readonly Microsoft.JSInterop.IJSRuntime _jsRuntime;

    public ClipboardService(Microsoft.JSInterop.IJSRuntime jsRuntime)
    {
        _jsRuntime = jsRuntime;
    }

    /// <summary>
    /// Reads text from the user's clipboard
    /// If user has not provided consent to clipboard permissions, browser prompts this action requires permissions for reading text from clipboard
    /// </summary>
    public ValueTask<string> ReadTextAsync(CancellationToken ct = default)
    {
        // The token is not forwarded, so it cannot cancel the read.
        return _jsRuntime.InvokeAsync<string>("navigator.clipboard.readText");
    }

    /// <summary>
    /// Writes text to the user's clipboard
    /// If user has not provided consent to clipboard permissions, browser prompts this action requires permissions for writing text to clipboard
    /// </summary>
    /// <param name="text">the text to write</param>
    public ValueTask WriteTextAsync(string text, CancellationToken ct = default)
    {
        return _jsRuntime.InvokeVoidAsync("navigator.clipboard.writeText", text);
    }

}
