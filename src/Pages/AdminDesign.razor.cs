/*
 * Admin-only page at /admin/design that keeps widget state: a fixed five-row list with a selected
 * row, plus filter, name, markdown text and three open flags. On initialization it refreshes the
 * main layout with the admin navigation items and clears the loading flag.
 */
using System;
using System.Collections.Generic;
using System.Threading.Tasks;
using Microsoft.AspNetCore.Authorization;
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Web;
using Landeza.Client.SharedComponents.Components;
using MudBlazor;
using Landeza.Client.SharedComponents.Models;
using Landeza.Client.SharedComponents.Models.Enums;
using Landeza.Client.SharedComponents.Services;

namespace Landeza.Client.SharedComponents.Pages
{
	[Authorize(Policy = "isAdmin")]
	[Route("/admin/design")]
	public partial class AdminDesign : LocalizableComponentBase
	{
		[Inject]
		private IAppShell AppShell { get; set; } = default!;

		[Inject]
		private NavigationManager Navigation { get; set; } = default!;

		private readonly List<string> _rows = ["Alpha", "Bravo", "Charlie", "Delta", "Echo"];
		private string? _activeRow = "Bravo";
		private string? _filter;
		private string? _name;
		private string? _text = "**Markdown** preview";
		private bool _dialogOpen;
		private bool _shareOpen;
		private bool _formOpen;

		protected override void OnInitialized()
		{
			// The null-conditional call skips the refresh when no main layout is cascaded, but
			// loading is cleared either way.
			CascadingState.MainLayout?.Refresh(SuperAppAdminNavigation.Items, false, true);
			IsLoading = false;
		}

		private void SelectRow(string row) => _activeRow = row;

		private async Task ShowConfirmation()
		{
			// The popup is awaited, but its yes/no result is not read.
			await DialogService.ShowPopup(Localizer["Do you really want to delete this item?"], PopupType.YesNo, PopupStyle.Warning);
		}
	}
}
