/*
 * Builds the settings menu with general settings first, then one entry per app tab, then logs.
 * Items is the same menu without any app tabs.
 */
using System.Collections.Generic;
using System.Linq;
using Landeza.Client.SharedComponents.Services;

namespace Landeza.Client.SharedComponents.Models;

public static class SuperAppSettingsNavigation
{
    public static IEnumerable<NavigationItem> Build(IEnumerable<IAppSettingsTab> appTabs)
    {
        var items = new List<NavigationItem>
        {
            new()
            {
                Label = "General settings",
                Hrefs = ["/settings/main"],
                IconCss = "fasr fa-users-cog fa-fw "
            }
        };
        
        // Tabs are sorted by Order, and each becomes the route /settings/app/{RouteKey}. For
        // example, tabs with Order 2 and 1 become the second and third entries, in the order 1
        // then 2.
        items.AddRange(appTabs
            .OrderBy(t => t.Order)
            .Select(t => new NavigationItem
            {
                Label = t.Label,
                IconCss = t.IconCss,
                Hrefs = [$"/settings/app/{t.RouteKey}"]
            }));

        items.Add(new NavigationItem
        {
            Label = "Logs",
            Hrefs = ["/settings/logs"],
            IconCss = "fasr fa-triangle-exclamation fa-fw "
        });

        // OrderBy is stable, so tabs with equal Order keep their input order, and an empty appTabs
        // yields the same two entries as Items.
        return items;
    }

    public static readonly IEnumerable<NavigationItem> Items =
    [
        new NavigationItem
        {
            Label = "General settings",
            Hrefs = ["/settings/main"],
            IconCss = "fasr fa-users-cog fa-fw "
        },
        new NavigationItem
        {
            Label = "Logs",
            Hrefs = ["/settings/logs"],
            IconCss = "fasr fa-triangle-exclamation fa-fw "
        }
    ];
}
