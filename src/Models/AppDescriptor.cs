/*
 * Describes one app deployment (its hosts, dev port, base addresses, links, app list and admin
 * limit keys) and turns it into a starting client configuration. DefaultConfiguration copies the
 * frontend address and about link as they are, but swaps in a fixed local backend address when
 * IsDevelopment is set.
 */
using System.Collections.Generic;
using System.Diagnostics.CodeAnalysis;
using Landeza.Shared;

namespace Landeza.Client.SharedComponents.Models;

public sealed record AppDescriptor
{
    /// <summary>
    /// Backend address used instead of BackendBaseAddress whenever IsDevelopment is true.
    /// </summary>
    const string DebugBackendBaseAddress = "https://localhost:6971";
    
    public required string Key { get; init; }
    public required string[] Hosts { get; init; }
    public required int DevFrontendPort { get; init; }
    public required string FrontendBaseAddress { get; init; }
    public required string BackendBaseAddress { get; init; }
    public required string AboutLink { get; init; }
    public required string MainPath { get; init; }
    public required IList<AppInfo> AppsInfos { get; init; }
    public required string[] AdminLimitKeys { get; init; }
    public bool IsDevelopment { get; init; } = false;
    
    public ClientConfiguration DefaultConfiguration()
    {
        return new ClientConfiguration
        {
            BackendBaseAddress = IsDevelopment ? DebugBackendBaseAddress : BackendBaseAddress,
            FrontendBaseAddress = FrontendBaseAddress,
            AboutLink = AboutLink,
        };
    }
}
