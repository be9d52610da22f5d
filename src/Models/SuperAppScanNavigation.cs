/*
 * Fixed two-entry menu for the scan page and its settings. Both entries keep the NavigationItem
 * defaults, so AnonAndAuth stays true and no authentication is required.
 */
using System.Collections.Generic;

namespace Landeza.Client.SharedComponents.Models;

public static class SuperAppScanNavigation
{
    public static readonly IEnumerable<NavigationItem> Items =
    [
        new NavigationItem
        {
            Label = "Scan",
            Hrefs = ["/scan"],
            IconCss = "fasr fa-camera fa-fw "
        },
        new NavigationItem
        {
            Label = "Scan settings",
            Hrefs = ["/scan/settings"],
            IconCss = "fasr fa-gear fa-fw "
        }
    ];
}
