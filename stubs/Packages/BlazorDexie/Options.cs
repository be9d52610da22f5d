// Stand-in for package BlazorDexie, written from the library's callers: options and the loader of the JS module.
using BlazorDexie.JsModule;
using Microsoft.Extensions.Logging;
using Microsoft.JSInterop;

namespace BlazorDexie.Options
{
    public class BlazorDexieOptions(IModuleFactory moduleFactory, ILoggerFactory loggerFactory)
    {
        public IModuleFactory ModuleFactory { get; } = moduleFactory;
        public ILoggerFactory LoggerFactory { get; } = loggerFactory;
    }
}

namespace BlazorDexie.JsModule
{
    public interface IModuleFactory
    {
        Task<IJSObjectReference> Import(string fileName);
    }

    /// <summary>
    /// Imports this library's ES modules. <c>basePath</c> is the path from the app's base URI to the folder
    /// that holds <c>_content/</c>; "" is the app root, so modules load from "./_content/StubPackages/".
    /// </summary>
    public class EsModuleFactory(IJSRuntime jsRuntime, string basePath = "") : IModuleFactory
    {
        public Task<IJSObjectReference> Import(string fileName)
        {
            var root = basePath.Length == 0 || basePath.EndsWith('/') ? basePath : basePath + "/";
            return jsRuntime.InvokeAsync<IJSObjectReference>("import", $"./{root}_content/StubPackages/{fileName}").AsTask();
        }
    }
}
