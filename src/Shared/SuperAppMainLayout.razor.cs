/*
 * Supplies the app shell's main layout: it renders the theme manager, a swappable navigation bar
 * and the routed page body, and it publishes itself as a cascading value and through
 * CascadingState.MainLayout. Other components reach it that way and call the Refresh methods,
 * which update the navigation tabs and the theme and then re-render. The layout keeps navItems and
 * CurrentNavIndex for the navigation bar to read; CurrentNavIndex is recomputed from the current
 * URL on each tab refresh.
 */
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Rendering;
using Microsoft.Extensions.Logging;
using MudBlazor;
using Landeza.Client.SharedComponents.Components;
using Landeza.Client.SharedComponents.Components.Theme;
using Landeza.Client.SharedComponents.Models;
using Landeza.Client.SharedComponents.Services;

namespace Landeza.Client.SharedComponents.Shared;

public class SuperAppMainLayout : LayoutComponentBase
{
	[CascadingParameter]
	private CascadingState CascadingState { get; set; }

	/// <summary>
	/// Public and mutable; Refresh replaces the whole list rather than editing it.
	/// </summary>
	public IList<NavigationItem> navItems = new List<NavigationItem>();

	/// <summary>
	/// Stays -1 while no tab matches the current URL or no tabs are set.
	/// </summary>
	public int CurrentNavIndex = -1;

	[Inject]
	private NavigationManager Navigation { get; set; }

	[Inject]
	private IAppShell Shell { get; set; }

	/// <inheritdoc />
	protected override void BuildRenderTree(RenderTreeBuilder builder)
	{
		builder.OpenComponent<ThemeManager>(0);
		// Reads CascadingState.Theme on each render, so RefreshTheme takes effect through the
		// re-render it triggers.
		builder.AddComponentParameter(1, "ThemeSettings", CascadingState.Theme);
		builder.CloseComponent();
		builder.AddMarkupContent(2, "\n\n");
		builder.OpenComponent<CascadingValue<SuperAppMainLayout>>(3);
		builder.AddComponentParameter(4, "Value", this);
		// IsFixed is false, so descendants are notified when the layout re-renders.
		builder.AddComponentParameter(5, "IsFixed", false);
		builder.AddComponentParameter(6, "ChildContent", (RenderFragment)(stackBuilder =>
		{
			stackBuilder.OpenComponent<MudStack>(7);
			stackBuilder.AddComponentParameter(8, "Spacing", 0);
			stackBuilder.AddComponentParameter(9, "Class", "tw:flex-1 tw:min-h-0 tw:w-full tw:max-w-(--tw-breakpoint-lg) tw:mx-auto tw:relative");
			stackBuilder.AddComponentParameter(10, "ChildContent", (RenderFragment)(layoutBuilder =>
			{
				layoutBuilder.OpenComponent<MudLayout>(11);
				layoutBuilder.AddComponentParameter(12, "Class", "tw:flex tw:flex-col tw:flex-1 tw:min-h-0");
				layoutBuilder.AddComponentParameter(13, "ChildContent", (RenderFragment)(mainBuilder =>
				{
					mainBuilder.OpenComponent<DynamicComponent>(14);
					// The navigation bar's concrete component type comes from the injected shell,
					// so each host can supply its own.
					mainBuilder.AddComponentParameter(15, "Type", Shell.NavBarComponentType);
					mainBuilder.CloseComponent();
					mainBuilder.AddMarkupContent(16, "\n\n\t\t\t");
					mainBuilder.OpenComponent<MudMainContent>(17);
					mainBuilder.AddComponentParameter(18, "Class", "tw:flex tw:flex-col tw:flex-1 tw:min-h-0 tw:md:ml-[calc(var(--mud-drawer-width-left)-0.75rem)]");
					mainBuilder.AddComponentParameter(19, "aria-label", "Main mini app container");
					mainBuilder.AddComponentParameter(20, "ChildContent", (RenderFragment)(contentBuilder =>
					{
						contentBuilder.OpenComponent<MudStack>(21);
						contentBuilder.AddComponentParameter(22, "Spacing", 0);
						contentBuilder.AddComponentParameter(23, "Class", "tw:w-full tw:flex-1 tw:min-h-0 tw:relative tw:bg-surface tw:p-3 tw:md:p-4");
						contentBuilder.AddComponentParameter(24, "ChildContent", (RenderFragment)(bodyBuilder =>
						{
							bodyBuilder.AddContent(25, Body);
						}));
						contentBuilder.CloseComponent();
					}));
					mainBuilder.CloseComponent();
				}));
				layoutBuilder.CloseComponent();
			}));
			stackBuilder.CloseComponent();
		}));
		builder.CloseComponent();
	}

	/// <inheritdoc />
	protected override void OnInitialized()
	{
		try
		{
			// Registering here lets code outside the component tree reach the layout through
			// CascadingState.
			CascadingState.MainLayout = this;
		}
		catch (Exception ex)
		{
			CascadingState.Logger.ProcessError(ex, "SuperAppMainLayout.OnInitialized");
		}
	}

	public void Refresh(IEnumerable<NavigationItem> navigationItems, bool isIndependent = false, bool alwaysShowTabs = false)
	{
		// An independent page hides the tabs unless alwaysShowTabs overrides that.
		if (!alwaysShowTabs && isIndependent)
		{
			navigationItems = new List<NavigationItem>();
		}

		IList<NavigationItem> newNavItems = navigationItems.ToList();
		// Compares items with Equals in order; an equal list keeps the old instance.
		if (!newNavItems.SequenceEqual(navItems))
		{
			navItems = newNavItems;
		}

		// Runs even when the list is unchanged, because navigation may have moved to another tab.
		UpdateCurrentNavIndex();
		StateHasChanged();
	}

	public void RefreshIndex()
	{
		UpdateCurrentNavIndex();
		StateHasChanged();
	}

	/// <summary>
	/// Clears every tab and the selection without consulting the URL.
	/// </summary>
	public void Refresh()
	{
		navItems = new List<NavigationItem>();
		CurrentNavIndex = -1;
		StateHasChanged();
	}

	private void UpdateCurrentNavIndex()
	{
		CurrentNavIndex = navItems.ToList().FindIndex(ni => ni.Hrefs.Any(h => h.Contains(Navigation.ToBaseRelativePath(Navigation.Uri))));
	}

	public void RefreshTheme(ThemeSettings themeSettings)
	{
		CascadingState.Theme = themeSettings;
		StateHasChanged();
	}
}
