/*
 * Shows the settings tab that one mini-app registers, chosen by the optional route key. On every
 * parameter set it rebuilds the layout's settings navigation from all registered tabs and picks
 * the tab to show. With no key it takes the tab with the lowest Order; with a key it takes the tab
 * whose RouteKey matches. The render tree sets the head title and then either hosts the chosen
 * tab's component through DynamicComponent or shows an empty state when no tab was found.
 */
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Rendering;
using Landeza.Client.SharedComponents.Components;
using Landeza.Client.SharedComponents.Components.Atoms;
using Landeza.Client.SharedComponents.Helpers;
using Landeza.Client.SharedComponents.Models;
using Landeza.Client.SharedComponents.Services;
using Landeza.Shared;
using HeadTitle = Toolbelt.Blazor.HeadElement.Title;

namespace Landeza.Client.SharedComponents.Pages.Settings;

/// Hosts the active mini-app's settings tab.
[Route("/settings/app")]
[Route("/settings/app/{Key}")]
public class SettingsApp : LocalizableComponentBase
{
	[Inject] private IAppShell AppShell { get; set; } = default!;
	[Inject] private IEnumerable<IAppSettingsTab> AppTabs { get; set; } = default!;

	[Parameter] public string? Key { get; set; }

	/// <summary>
	/// Null when no tabs are registered or no RouteKey matches the key; the render then falls
	/// through to the empty state.
	/// </summary>
	private IAppSettingsTab? CurrentTab;

	protected override void BuildRenderTree(RenderTreeBuilder builder)
	{
		builder.OpenComponent<HeadTitle>(0);
		builder.AddAttribute(1, "ChildContent", (RenderFragment)(title =>
			title.AddContent(2, (string)Localizer["Settings - {0}", AppShell.BrandName])));
		builder.CloseComponent();

		builder.OpenComponent<MainContainer>(4);
		builder.AddAttribute(5, "ChildContent", (RenderFragment)(container =>
		{
			// Tab path: the tab's localized label as the page heading, then its ComponentType
			// rendered dynamically.
			if (CurrentTab != null)
			{
				container.OpenComponent<PageDescription>(6);
				container.AddComponentParameter(7, "Title", (string)Localizer[CurrentTab.Label]);
				container.AddComponentParameter(8, "ContainerCss", "tw:mb-3 tw:md:mb-4");
				container.CloseComponent();

				container.OpenComponent<DynamicComponent>(10);
				container.AddComponentParameter(11, "Type", CurrentTab.ComponentType);
				container.CloseComponent();
				// Returning here keeps the empty state from rendering below a found tab.
				return;
			}

			container.OpenComponent<EmptyState>(12);
			container.AddComponentParameter(13, "ContainerCss", "tw:h-full");
			container.AddComponentParameter(14, "IconCss", "fasr fa-gear fa-fw ");
			container.AddComponentParameter(15, "Headline", (string)Localizer["No settings for this app yet."]);
			container.AddComponentParameter(16, "Description", (string)Localizer["Each mini-app registers its own settings tab; general and security settings live under user settings."]);
			container.CloseComponent();
		}));
		builder.CloseComponent();
	}

	protected override void OnParametersSet()
	{
		CascadingState.MainLayout?.Refresh(SuperAppSettingsNavigation.Build(AppTabs));
		// An empty string is treated like a missing key. With tabs ordered 2 and 1 and no key, the
		// tab with Order 1 is shown; a key such as "x" that no tab uses gives null.
		CurrentTab = string.IsNullOrEmpty(Key)
			? AppTabs.OrderBy(t => t.Order).FirstOrDefault()
			: AppTabs.FirstOrDefault(t => t.RouteKey == Key);
		// Cleared synchronously, because choosing the tab needs no awaited work.
		IsLoading = false;
	}
}
