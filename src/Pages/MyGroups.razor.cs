/*
 * Routes /groups/main to this page and adds an action that clears both search filters before
 * searching again.
 */
using Microsoft.AspNetCore.Components;
using MudBlazor;
using Landeza.Client.SharedComponents.Helpers;
using Landeza.Client.SharedComponents.Models;
using Landeza.Client.SharedComponents.Services;
using Landeza.Shared;
using Landeza.Shared.User;

namespace Landeza.Client.SharedComponents.Pages;

/// <summary>
/// Manage the user's user groups.
/// </summary>
[Route("/groups/main")]
public partial class MyGroups : MyGroupsBase
{
    [Inject] IAppShell AppShell { get; set; } = null!;

    private async Task ClearSearch()
    {
        SearchUser = null;
        SearchGroup = null;
        // Both filters are nulled first, so the awaited search runs without either old value.
        await Search();
    }
}
