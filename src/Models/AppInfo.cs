/*
 * Holds display settings and access flags for one app entry, and two helpers combine those flags
 * into sign-in rules.
 */
using System.Collections.Generic;
using Landeza.Client.SharedComponents.Models.Enums;

namespace Landeza.Client.SharedComponents.Models;

public class AppInfo
{
    public int Index { get; set; }
    public string? Label { get; set; }
    public string? Title { get; set; }
    public string? Path { get; set; }
    public string? IconCss { get; set; }
    public string? MobileIconCss { get; set; }
    public AppsBaseTypeEnum BaseType { get; set; }
    public bool AnonOnly { get; set; } = true;
    public bool AuthOnly { get; set; } = false;
    public bool AnonCapable { get; set; } = false;
    public bool IsHidden { get; set; } = false;
    public IEnumerable<AppsTypesFilterEnum> Types { get; set; } = [];
    /// <summary>
    /// True only when AuthOnly or AnonCapable is set and AnonOnly is cleared, so with the defaults
    /// it is false.
    /// </summary>
    public bool IsAuthOnly() => (AuthOnly || AnonCapable) && !AnonOnly;
    /// <summary>
    /// With the defaults this is true, because AnonOnly starts as true.
    /// </summary>
    public bool IsAnonCapable() => AnonOnly || AnonCapable;
}
