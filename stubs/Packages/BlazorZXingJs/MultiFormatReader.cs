// Stand-in for package BlazorZXingJs, written from the library's callers: a camera preview whose frames
// wwwroot/zxing.js hands to QrDecoder (ZXing.Net).
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Rendering;
using Microsoft.JSInterop;

namespace BlazorZXingJs;

public class MultiFormatReader : ComponentBase, IAsyncDisposable
{
    [Inject] private IJSRuntime JS { get; set; } = null!;

    /// <summary>Formats to read; this stand-in reads QR codes.</summary>
    [Parameter] public BarcodeFormat[]? Format { get; set; }
    [Parameter] public EventCallback<string> OnBarcodeRead { get; set; }
    [Parameter] public EventCallback<MultiFormatReaderStartEventArgs> OnStartVideo { get; set; }
    /// <summary>Camera to use; null is the default (back) camera. A change restarts the preview.</summary>
    [Parameter] public string? VideoDeviceId { get; set; }
    [Parameter] public MediaTrackConstraints? VideoProperties { get; set; }
    [Parameter] public int VideoWidth { get; set; } = 640;
    [Parameter] public int VideoHeight { get; set; } = 480;
    [Parameter] public RenderFragment? NoVideoDevices { get; set; }
    [Parameter] public RenderFragment? VideoForbidden { get; set; }
    [Parameter(CaptureUnmatchedValues = true)] public Dictionary<string, object>? AdditionalAttributes { get; set; }

    private ElementReference _video;
    private IJSObjectReference? _module;
    private DotNetObjectReference<MultiFormatReader>? _self;
    private string? _activeDeviceId;
    private bool? _torch;
    private string? _failure;
    private bool _started;
    private bool _disposed;
    private string? _lastText;
    private DateTime _lastTextAt;

    protected override void BuildRenderTree(RenderTreeBuilder builder)
    {
        if (_failure == "NotFoundError" && NoVideoDevices is not null)
        {
            builder.AddContent(0, NoVideoDevices);
            return;
        }
        if (_failure == "NotAllowedError" && VideoForbidden is not null)
        {
            builder.AddContent(1, VideoForbidden);
            return;
        }
        builder.OpenElement(2, "video");
        builder.AddMultipleAttributes(3, AdditionalAttributes);
        builder.AddAttribute(4, "width", VideoWidth);
        builder.AddAttribute(5, "height", VideoHeight);
        builder.AddAttribute(6, "autoplay", true);
        builder.AddAttribute(7, "muted", true);
        builder.AddAttribute(8, "playsinline", true);
        builder.AddElementReferenceCapture(9, r => _video = r);
        builder.CloseElement();
    }

    protected override async Task OnAfterRenderAsync(bool firstRender)
    {
        if (firstRender)
        {
            _module = await JS.InvokeAsync<IJSObjectReference>("import", "./_content/StubPackages/zxing.js");
            _self = DotNetObjectReference.Create(this);
            await Start();
        }
        else if (_started && _failure is null && !_disposed)
        {
            if (VideoDeviceId is not null && VideoDeviceId != _activeDeviceId)
                await Start();
            else if (VideoProperties?.Torch is { } torch && torch != _torch)
            {
                _torch = torch;
                await _module!.InvokeVoidAsync("torch", _video, torch);
            }
        }
    }

    private async Task Start()
    {
        _started = false;
        _torch = VideoProperties?.Torch;
        var args = await _module!.InvokeAsync<MultiFormatReaderStartEventArgs?>(
            "start", _video, _self, VideoDeviceId, _torch == true);
        if (_disposed || args is null)
            return;
        _activeDeviceId = args.DeviceId;
        _failure = args.DOMExceptionName;
        _started = true;
        await OnStartVideo.InvokeAsync(args);
        if (_failure is not null)
            StateHasChanged();
    }

    /// <summary>Called by zxing.js with a video frame's RGBA pixels.</summary>
    [JSInvokable]
    public async Task DecodeFrame(byte[] rgba, int width, int height)
    {
        var text = QrDecoder.Decode(rgba, width, height);
        // The same code seen again within 3 s is the same sighting.
        if (text is null || _disposed || (text == _lastText && DateTime.UtcNow - _lastTextAt < TimeSpan.FromSeconds(3)))
            return;
        _lastText = text;
        _lastTextAt = DateTime.UtcNow;
        await OnBarcodeRead.InvokeAsync(text);
    }

    /// <summary>Stops the camera; may be called more than once.</summary>
    public async ValueTask DisposeAsync()
    {
        if (_disposed)
            return;
        _disposed = true;
        try
        {
            if (_module is not null)
            {
                await _module.InvokeVoidAsync("stop", _video);
                await _module.DisposeAsync();
            }
        }
        catch (JSDisconnectedException) { }
        _self?.Dispose();
        GC.SuppressFinalize(this);
    }
}
