/*
 * Reads the running build's commit and version from the entry assembly's metadata once and keeps
 * them in the static Running value.
 */
using System.Collections.Generic;
using System.Linq;
using System.Reflection;

namespace Landeza.Client.SharedComponents.Models;

public record AppRelease(string Commit, string Version)
{
    public static AppRelease Running { get; } = FromEntryAssembly();

    static AppRelease FromEntryAssembly()
    {
        // Without an entry assembly, or when a key is absent, the value becomes an empty string,
        // and ToDictionary throws on duplicate metadata keys.
        var attributes = Assembly.GetEntryAssembly()?
            .GetCustomAttributes<AssemblyMetadataAttribute>()
            .ToDictionary(attribute => attribute.Key, attribute => attribute.Value) ?? new Dictionary<string, string>();

        return new AppRelease(
            attributes.GetValueOrDefault("LandezaBuildCommit") ?? "",
            attributes.GetValueOrDefault("LandezaAppVersion") ?? "");
    }
}
