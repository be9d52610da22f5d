/*
 * One menu entry that may answer to several routes.
 */
using System.Linq;

namespace Landeza.Client.SharedComponents.Models;

public class NavigationItem
{
    public string? Label { get; set; }
    public string? IconCss { get; set; }
    public string[] Hrefs { get; set; } = [];
    public bool AnonAndAuth { get; set; } = true;
    public bool RequireAuthentication { get; set; }
    public string? AuthPolicy { get; set; }
    public string? PayLink { get; set; }
    public string? DescriptionString { get; set; }

    /// <summary>
    /// Picks the Href equal to "/" + navHref, and otherwise the first Href, so an empty Hrefs makes
    /// First throw. For example, "login" matches "/login".
    /// </summary>
    public string GetExactHref(string navHref) => 
        Hrefs.FirstOrDefault(h => h == "/" + navHref) ?? Hrefs.First();
}
