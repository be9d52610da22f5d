// Stand-in for package BlazorDexie, written from the library's callers: a database in the browser's IndexedDB,
// one object store per Store<,> property of the declaration, through wwwroot/dexie.js.
using System.Diagnostics.CodeAnalysis;
using System.Reflection;
using BlazorDexie.Options;
using Microsoft.JSInterop;

namespace BlazorDexie.Database;

public interface IDbVersion { }

public abstract class Db<[DynamicallyAccessedMembers(DynamicallyAccessedMemberTypes.PublicProperties)] T> where T : Db<T>
{
    private readonly string _name;
    private readonly int _version;
    private readonly BlazorDexieOptions _options;
    private readonly Dictionary<string, object> _stores = [];
    private Task<IJSObjectReference>? _module;

    /// <summary>
    /// Opens (or creates) IndexedDB database <paramref name="databaseName"/> at <paramref name="currentVersionNumber"/>,
    /// with one object store per public Store property of <typeparamref name="T"/>, named after the property.
    /// Earlier versions and upgrade scripts are not supported: stores missing from an older database are added.
    /// </summary>
    protected Db(string databaseName, int currentVersionNumber, IEnumerable<IDbVersion> previousVersions,
        BlazorDexieOptions options, string? upgrade = null, string? upgradeModule = null)
    {
        _name = databaseName;
        _version = currentVersionNumber;
        _options = options;
        foreach (var property in typeof(T).GetProperties(BindingFlags.Public | BindingFlags.Instance))
        {
            if (property.GetValue(this) is IStore store)
                _stores[property.Name] = store.Bind(property.Name, Run);
        }
    }

    private async Task<string> Run(string store, string operation, string? json, CancellationToken ct)
    {
        _module ??= Open();
        var module = await _module;
        return await module.InvokeAsync<string>("run", ct, _name, store, operation, json);
    }

    private async Task<IJSObjectReference> Open()
    {
        var module = await _options.ModuleFactory.Import("dexie.js");
        await module.InvokeVoidAsync("open", _name, _version, _stores);
        return module;
    }
}
