/*
 * Keys for locally stored data; nameof makes each value equal to its constant's name, so renaming
 * a constant changes the key and data saved under the old key is no longer found.
 */
namespace Landeza.Client.SharedComponents.Models.Enums;

public static class LocalStores
{
    public const string AppsCollection = nameof(AppsCollection);
    public const string PublicCacheData = nameof(PublicCacheData);
    public const string PrivateCacheData = nameof(PrivateCacheData);
    public const string AuthData = nameof(AuthData);
    public const string ThemeSettings = nameof(ThemeSettings);
    public const string Tkn = nameof(Tkn);
    public const string ClientConfiguration = nameof(ClientConfiguration);
}
