/*
 * Database store names; nameof makes each value equal to its constant's name, so renaming a
 * constant also renames the store.
 */
namespace Landeza.Client.SharedComponents.Models.Enums;

public static class DbStores
{
    public const string ClientsLogs = nameof(ClientsLogs);
    public const string ServerLogs = nameof(ServerLogs);
    public const string Dummy = nameof(Dummy);
    public const string Languages = nameof(Languages);
    public const string UserGroups = nameof(UserGroups);
    public const string UserStatsCacheOnly = nameof(UserStatsCacheOnly);
}
