// Stand-in for package BlazorZXingJs, written from the library's callers: the types the scan page uses.
namespace BlazorZXingJs;

public enum BarcodeFormat { QrCode }

/// <summary>A video input device as the browser lists it.</summary>
public class MediaDeviceInfo
{
    public string DeviceId { get; set; } = "";
    public string Label { get; set; } = "";
}

public struct MediaTrackConstraints
{
    /// <summary>Switches the torch on where the camera supports it.</summary>
    public bool? Torch { get; set; }
}

/// <summary>Raised once per camera start: the active device and the list, or the DOMException that stopped it.</summary>
public class MultiFormatReaderStartEventArgs
{
    public string? DeviceId { get; set; }
    public List<MediaDeviceInfo>? DeviceList { get; set; }
    public string? DOMExceptionName { get; set; }
    public string? DOMExceptionMessage { get; set; }
}
