/*
 * Fixed admin menu of three entries, each with AnonAndAuth turned off, RequireAuthentication
 * turned on and the isAdmin authorization policy.
 */
using System.Collections.Generic;

namespace Landeza.Client.SharedComponents.Models;

public static class SuperAppAdminNavigation
{
    public static readonly IEnumerable<NavigationItem> Items =
    [
        new NavigationItem
        {
            // Each entry maps one route under /admin, and all three set PayLink to "#". Every
            // IconCss value is a list of CSS class names that ends with a space.
            Label = "Activities",
            Hrefs = ["/admin/activities"],
            
            IconCss = "fasr fa-users-cog fa-fw ",
            AnonAndAuth = false,
            RequireAuthentication = true,
            AuthPolicy = "isAdmin",
            PayLink = "#"
        },
        new NavigationItem
        {
            Label = "Logs",
            Hrefs = ["/admin/logs"],
            
            IconCss = "fasr fa-terminal fa-fw ",
            AnonAndAuth = false,
            RequireAuthentication = true,
            AuthPolicy = "isAdmin",
            PayLink = "#"
        },
        new NavigationItem
        {
            Label = "Design",
            Hrefs = ["/admin/design"],
            
            IconCss = "fasr fa-palette fa-fw ",
            AnonAndAuth = false,
            RequireAuthentication = true,
            AuthPolicy = "isAdmin",
            PayLink = "#"
        }
    ];
}
