// Stand-in for package BlazorZXingJs, written from the library's callers: QR codes are decoded with ZXing.Net.
using Microsoft.JSInterop;
using ZXing;
using ZXing.Common;

namespace BlazorZXingJs;

public static class QrDecoder
{
    private static readonly BarcodeReaderGeneric Reader = new()
    {
        Options = new DecodingOptions { PossibleFormats = [ZXing.BarcodeFormat.QR_CODE] },
    };

    /// <summary>Decodes a QR code from an image's RGBA pixels (4 bytes a pixel, rows top down).</summary>
    /// <returns>The code's text, or null when the image holds none.</returns>
    /// <remarks>From JS: <c>await DotNet.invokeMethodAsync('StubPackages', 'DecodeQrCode', rgbaUint8Array, width, height)</c>.</remarks>
    [JSInvokable("DecodeQrCode")]
    public static string? Decode(byte[] rgba, int width, int height)
        => Reader.Decode(new RGBLuminanceSource(rgba, width, height, RGBLuminanceSource.BitmapFormat.RGBA32))?.Text;
}
