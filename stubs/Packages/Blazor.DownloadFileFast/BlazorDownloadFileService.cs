// Stand-in for package Blazor.DownloadFileFast, written from the library's callers: the browser saves the bytes through a Blob and an <a download>.
using Blazor.DownloadFileFast.Interfaces;
using Microsoft.JSInterop;

namespace Blazor.DownloadFileFast.Interfaces
{
    public interface IBlazorDownloadFileService
    {
        /// <summary>Starts the browser's download of <paramref name="bytes"/> as <paramref name="fileName"/>; true once started.</summary>
        ValueTask<bool> DownloadFileAsync(string fileName, byte[] bytes, string contentType = "application/octet-stream");
    }
}

namespace Blazor.DownloadFileFast.Services
{
    internal sealed class BlazorDownloadFileService(IJSRuntime jsRuntime) : IBlazorDownloadFileService, IAsyncDisposable
    {
        private Task<IJSObjectReference>? _module;

        public async ValueTask<bool> DownloadFileAsync(string fileName, byte[] bytes, string contentType = "application/octet-stream")
        {
            _module ??= jsRuntime.InvokeAsync<IJSObjectReference>("import", "./_content/StubPackages/download.js").AsTask();
            return await (await _module).InvokeAsync<bool>("download", fileName, bytes, contentType);
        }

        public async ValueTask DisposeAsync()
        {
            if (_module is { IsCompletedSuccessfully: true })
                try { await _module.Result.DisposeAsync(); } catch (JSDisconnectedException) { }
        }
    }
}

namespace Microsoft.Extensions.DependencyInjection
{
    public static class BlazorDownloadFileExtensions
    {
        public static IServiceCollection AddBlazorDownloadFile(this IServiceCollection services)
            => services.AddScoped<IBlazorDownloadFileService, Blazor.DownloadFileFast.Services.BlazorDownloadFileService>();
    }
}
