// Stand-in for package BlazorDexie, written from the library's callers: one IndexedDB object store.
using System.Reflection;
using System.Text.Json;
using System.Text.Json.Serialization.Metadata;

namespace BlazorDexie.Database;

internal delegate Task<string> StoreRunner(string store, string operation, string? json, CancellationToken ct);

internal interface IStore
{
    /// <summary>Binds the store to its database; returns its IndexedDB creation options.</summary>
    object Bind(string name, StoreRunner run);
}

/// <summary>
/// Objects are kept as JSON with the Web defaults (camelCase); the schema's first entry names the C# key
/// property ("++" = auto-increment), mapped to its JSON name.
/// </summary>
public class Store<TEntity, TKey> : IStore
{
    private static readonly JsonSerializerOptions Json = new(JsonSerializerDefaults.Web) { TypeInfoResolver = new DefaultJsonTypeInfoResolver() };
    private readonly string _schema;
    private string _name = "";
    private StoreRunner? _run;

    public Store(params string[] schema) => _schema = schema[0].Split(',')[0].Trim();

    object IStore.Bind(string name, StoreRunner run)
    {
        _name = name;
        _run = run;
        var autoIncrement = _schema.StartsWith("++");
        var key = _schema.TrimStart('+');
        var keyPath = Json.GetTypeInfo(typeof(TEntity)).Properties
            .FirstOrDefault(p => (p.AttributeProvider as MemberInfo)?.Name == key)?.Name
            ?? JsonNamingPolicy.CamelCase.ConvertName(key);
        return new { keyPath, autoIncrement };
    }

    private async Task<TResult?> Run<TResult>(string operation, object? argument, CancellationToken ct)
    {
        if (_run is null)
            throw new InvalidOperationException($"Store {_name} is not a property of a Db.");
        var json = await _run(_name, operation, argument is null ? null : JsonSerializer.Serialize(argument, Json), ct);
        return JsonSerializer.Deserialize<TResult>(json, Json);
    }

    public async Task<TKey> Add(TEntity item, CancellationToken ct = default) => (await Run<TKey>("add", item, ct))!;

    public async Task<TKey> Put(TEntity? item, CancellationToken ct = default) => (await Run<TKey>("put", item, ct))!;

    /// <returns>The key of the last item put.</returns>
    public async Task<TKey> BulkPut(IEnumerable<TEntity>? items, CancellationToken ct = default)
        => (await Run<TKey>("bulkPut", items?.ToList() ?? [], ct))!;

    public Task<TEntity?> Get(TKey key, CancellationToken ct = default) => Run<TEntity>("get", key, ct);

    public Task Delete(TKey key, CancellationToken ct = default) => Run<object>("delete", key, ct);

    public Task BulkDelete(IEnumerable<TKey> keys, CancellationToken ct = default) => Run<object>("bulkDelete", keys.ToList(), ct);

    public Task Clear(CancellationToken ct = default) => Run<object>("clear", null, ct);

    public async Task<TKey[]> PrimaryKeys(CancellationToken ct = default) => await Run<TKey[]>("getAllKeys", null, ct) ?? [];

    public async Task<List<TEntity>> ToList(CancellationToken ct = default) => await Run<List<TEntity>>("getAll", null, ct) ?? [];
}
