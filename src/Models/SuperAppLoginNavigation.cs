/*
 * Fixed menu for signing in, signing up and recovering a password, with AnonAndAuth turned off on
 * every entry.
 */
using System.Collections.Generic;

namespace Landeza.Client.SharedComponents.Models;

public static class SuperAppLoginNavigation
{
    public static readonly IEnumerable<NavigationItem> Items =
    [
        new NavigationItem
        {
            // Login also answers to the root path, so GetExactHref returns "/" for an unmatched
            // route. Sign up accepts two routes.
            Label = "Login",
            Hrefs = ["/", "/login",  "/signin"],
            IconCss = "fasr fa-sign-in fa-fw ",
            AnonAndAuth = false
        },
        new NavigationItem
        {
            Label = "Sign up",
            Hrefs = ["/signup", "/register"],
            IconCss = "fasr fa-paper-plane fa-fw ",
            AnonAndAuth = false
        },
        new NavigationItem
        {
            Label = "Recover password",
            Hrefs = ["/recover-password"],
            IconCss = "fasr fa-envelope fa-fw ",
            AnonAndAuth = false
        }
    ];
}
