/*
 * Renders the app's navigation shell as a Blazor component built by hand with RenderTreeBuilder: a
 * top bar with a menu button, the logo and an optional scan link, plus a side drawer with a brand
 * header, the user status and the navigation menus. Everything is rendered inside an
 * ErrorBoundary, so an exception thrown while rendering the layout shows UIException instead. The
 * drawer's open state lives in _open and the screen-size state in _isDesktop, and both flow back
 * in through MudBlazor change callbacks. On initialization the component subscribes to navigation
 * so the drawer closes after each move on smaller screens, and Dispose removes that subscription.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Authorization;
using Microsoft.AspNetCore.Components.Rendering;
using Microsoft.AspNetCore.Components.Routing;
using Microsoft.AspNetCore.Components.Web;
using Microsoft.Extensions.Logging;
using MudBlazor;
using Landeza.Client.SharedComponents.Components;
using Landeza.Client.SharedComponents.Components.Atoms;
using Landeza.Client.SharedComponents.Models;
using Landeza.Client.SharedComponents.Services;

namespace Landeza.Client.SharedComponents.Shared;

public class NavBar : LocalizableComponentBase, IDisposable
{
	[Inject]
	private ILoggingService Logger { get; set; } = null!;

	[Inject]
	private NavigationManager Navigator { get; set; } = null!;

	[Inject]
	private IEnumerable<IShareService> ShareServices { get; set; } = null!;

	[Inject]
	private IEnumerable<IAppFeatures> Features { get; set; } = null!;

	[Inject]
	private IAppShell Shell { get; set; } = null!;

	[Inject]
	private AppDescriptor Descriptor { get; set; } = null!;

	/// <summary>
	/// Target of the logo link in the top bar; it comes straight from the injected AppDescriptor.
	/// </summary>
	private string HomePath => Descriptor.MainPath;

	/// <summary>
	/// True when at least one registered share service can scan; with no services registered it is
	/// false, so the scan links are not rendered.
	/// </summary>
	private bool IsScanAvailable => ShareServices.Any(s => s.CanScan);

	private bool HasGroups => Features.Any(f => f.HasGroups);

	/// <summary>
	/// Starts open; the drawer writes it back through OpenChanged, ToggleDrawer flips it and
	/// OnLocationChanged clears it.
	/// </summary>
	private bool _open = true;

	/// <summary>
	/// Set from MudHidden's HiddenChanged callback, so it holds the hidden state that MudHidden
	/// reports for the MdAndUp breakpoint rather than a value the component works out itself.
	/// </summary>
	private bool _isDesktop = true;

	/// <summary>
	/// The root path must match exactly, or "/" would count as a prefix of every route and stay
	/// highlighted; any other path, such as "/groups/main", also stays active on
	/// "/groups/main/edit".
	/// </summary>
	private static NavLinkMatch MatchFor(string href) =>
		href is "/" ? NavLinkMatch.All : NavLinkMatch.Prefix;

	protected override void BuildRenderTree(RenderTreeBuilder builder)
	{
		// A render failure inside RenderLayout is caught here, and the exception is handed to
		// UIException as its Context parameter.
		builder.OpenComponent<ErrorBoundary>(0);
		builder.AddComponentParameter(1, "ChildContent", (RenderFragment)RenderLayout);
		builder.AddComponentParameter(2, "ErrorContent", (RenderFragment<Exception>)(exception => content =>
		{
			content.OpenComponent<UIException>(0);
			content.AddComponentParameter(1, "Context", exception);
			content.CloseComponent();
		}));
		builder.CloseComponent();
	}

	private void RenderLayout(RenderTreeBuilder builder)
	{
		builder.OpenComponent<MudHidden>(0);
		builder.AddComponentParameter(1, "Breakpoint", Breakpoint.MdAndUp);
		// The two-way binding feeds _isDesktop, which OnLocationChanged reads to decide whether to
		// collapse the drawer.
		builder.AddComponentParameter(2, "Hidden", _isDesktop);
		builder.AddComponentParameter(3, "HiddenChanged", EventCallback.Factory.Create<bool>(this, value => { _isDesktop = value; }));
		builder.AddComponentParameter(4, "ChildContent", (RenderFragment)RenderAppBar);
		builder.CloseComponent();

		builder.OpenComponent<MudDrawer>(5);
		builder.AddComponentParameter(6, "Variant", DrawerVariant.Persistent);
		builder.AddComponentParameter(7, "Breakpoint", Breakpoint.Md);
		builder.AddComponentParameter(8, "Anchor", Anchor.Start);
		builder.AddComponentParameter(9, "ClipMode", DrawerClipMode.Always);
		builder.AddComponentParameter(10, "Fixed", false);
		builder.AddComponentParameter(11, "Elevation", 0);
		builder.AddComponentParameter(12, "Open", _open);
		// Writing the value back keeps _open in step when the drawer closes itself, so the next
		// toggle starts from the drawer's real state.
		builder.AddComponentParameter(13, "OpenChanged", EventCallback.Factory.Create<bool>(this, value => { _open = value; }));
		builder.AddComponentParameter(14, "ChildContent", (RenderFragment)RenderDrawer);
		builder.CloseComponent();
	}

	private void RenderAppBar(RenderTreeBuilder builder)
	{
		builder.OpenComponent<MudAppBar>(0);
		builder.AddComponentParameter(1, "Color", Color.Transparent);
		builder.AddComponentParameter(2, "Dense", true);
		builder.AddComponentParameter(3, "Elevation", 0);
		builder.AddComponentParameter(4, "Fixed", true);
		builder.AddComponentParameter(5, "Class", "tw:bg-surface tw:border-b tw:border-black/10 tw:dark:border-white/10");
		builder.AddComponentParameter(6, "ChildContent", (RenderFragment)RenderAppBarContent);
		builder.CloseComponent();
	}

	private void RenderAppBarContent(RenderTreeBuilder builder)
	{
		builder.OpenComponent<SButtonIcon>(0);
		builder.AddComponentParameter(1, "IconCss", "fasr fa-bars fa-fw ");
		builder.AddComponentParameter(2, "BtnVariant", Variant.Text);
		// The callback is created with this component as its receiver, so the component's own
		// event handling decides the re-render after ToggleDrawer changes _open.
		builder.AddComponentParameter(3, "OnClick", EventCallback.Factory.Create<MouseEventArgs>(this, ToggleDrawer));
		builder.AddComponentParameter(4, "SrLabel", (string)Localizer["Open navigation menu"]);
		builder.CloseComponent();

		builder.OpenComponent<MudSpacer>(5);
		builder.CloseComponent();

		builder.OpenComponent<MudLink>(6);
		builder.AddComponentParameter(7, "Href", HomePath);
		builder.AddComponentParameter(8, "Underline", Underline.None);
		builder.AddComponentParameter(9, "ChildContent", (RenderFragment)(content =>
		{
			content.OpenComponent<Logo>(0);
			content.AddComponentParameter(1, "CssClass", "tw:w-8 tw:h-8");
			content.CloseComponent();
		}));
		builder.CloseComponent();

		builder.OpenComponent<MudSpacer>(10);
		builder.CloseComponent();

		// The link and the placeholder div use sequence numbers that never overlap (11 to 16, then
		// 17), so the diff sees them as different frames when scan availability changes between
		// renders.
		if (IsScanAvailable)
		{
			builder.OpenComponent<MudLink>(11);
			builder.AddComponentParameter(12, "Href", "/scan");
			builder.AddComponentParameter(13, "title", (string)Localizer["Scan"]);
			builder.AddComponentParameter(14, "Underline", Underline.None);
			builder.AddComponentParameter(15, "Class", "tw:text-on-surface-variant");
			builder.AddComponentParameter(16, "ChildContent", (RenderFragment)(content =>
			{
				// The visually hidden span carries the accessible name, while the icon is marked
				// aria-hidden so screen readers do not announce it twice.
				content.OpenElement(0, "span");
				content.AddAttribute(1, "class", "tw:sr-only");
				content.AddContent(2, (string)Localizer["Scan"]);
				content.CloseElement();
				content.OpenElement(3, "i");
				content.AddAttribute(4, "aria-hidden", "true");
				content.AddAttribute(5, "class", "fasr fa-camera fa-fw ");
				content.CloseElement();
			}));
			builder.CloseComponent();
		}
		else
		{
			// Stands in for the scan link, keeping an element of fixed width at that end of the
			// row.
			builder.AddMarkupContent(17, "<div class=\"tw:w-10\"></div>");
		}
	}

	private void RenderDrawer(RenderTreeBuilder builder)
	{
		builder.OpenComponent<MudStack>(0);
		builder.AddComponentParameter(1, "Spacing", 0);
		builder.AddComponentParameter(2, "Class", "tw:h-full");
		builder.AddComponentParameter(3, "ChildContent", (RenderFragment)RenderDrawerBody);
		builder.CloseComponent();
	}

	private void RenderDrawerBody(RenderTreeBuilder builder)
	{
		builder.OpenComponent<MudDrawerHeader>(0);
		builder.AddComponentParameter(1, "Class", "tw:flex tw:flex-col tw:gap-2 tw:px-2");
		builder.AddComponentParameter(2, "Dense", true);
		builder.AddComponentParameter(3, "ChildContent", (RenderFragment)RenderDrawerHeader);
		builder.CloseComponent();

		builder.OpenComponent<MudNavMenu>(4);
		builder.AddComponentParameter(5, "Class", "tw:flex-1 tw:overflow-y-auto");
		builder.AddComponentParameter(6, "ChildContent", (RenderFragment)(menu =>
		{
			menu.OpenComponent<AuthorizeView>(0);
			// The two fragments ignore the authentication state and pick a whole menu, so which
			// app links appear depends on signing in.
			menu.AddComponentParameter(1, "Authorized", (RenderFragment<AuthenticationState>)(_ => RenderSignedInMenu));
			menu.AddComponentParameter(2, "NotAuthorized", (RenderFragment<AuthenticationState>)(_ => RenderAnonymousMenu));
			menu.CloseComponent();
		}));
		builder.CloseComponent();

		builder.OpenComponent<MudNavMenu>(7);
		builder.AddComponentParameter(8, "ChildContent", (RenderFragment)(menu =>
		{
			menu.OpenComponent<MudDivider>(0);
			menu.CloseComponent();
			// Sequence 1 here belongs to the inner menu builder; AddNavLink opens a region of its
			// own, so its internal numbers do not clash with the divider's.
			AddNavLink(menu, 1, "/settings/main", "fasr fa-gear fa-fw ", "User settings");
		}));
		builder.CloseComponent();
	}

	private void RenderDrawerHeader(RenderTreeBuilder builder)
	{
		builder.OpenComponent<MudStack>(0);
		builder.AddComponentParameter(1, "Row", true);
		builder.AddComponentParameter(2, "AlignItems", AlignItems.Center);
		builder.AddComponentParameter(3, "Spacing", 2);
		builder.AddComponentParameter(4, "ChildContent", (RenderFragment)(brand =>
		{
			brand.OpenComponent<Logo>(0);
			brand.AddComponentParameter(1, "CssClass", "tw:h-8 tw:w-8 tw:shrink-0");
			brand.CloseComponent();

			brand.OpenComponent<MudStack>(2);
			brand.AddComponentParameter(3, "Spacing", 0);
			brand.AddComponentParameter(4, "ChildContent", (RenderFragment)(text =>
			{
				text.OpenElement(0, "p");
				text.AddAttribute(1, "class", "tw:text-base tw:font-bold tw:leading-tight");
				text.AddContent(2, Shell.BrandName);
				text.CloseElement();
				text.OpenElement(3, "span");
				text.AddAttribute(4, "class", "label-xs tw:mt-1");
				text.AddContent(5, "v");
				// The version text is added as a separate frame after the literal "v" prefix
				// rather than joined into one string.
				text.AddContent(6, CascadingState.RunningVersion);
				text.CloseElement();
			}));
			brand.CloseComponent();
		}));
		builder.CloseComponent();

		builder.OpenComponent<MudStack>(5);
		builder.AddComponentParameter(6, "Row", true);
		builder.AddComponentParameter(7, "AlignItems", AlignItems.Center);
		builder.AddComponentParameter(8, "Spacing", 2);
		builder.AddComponentParameter(9, "ChildContent", (RenderFragment)RenderUserStatus);
		builder.CloseComponent();
	}

	private void RenderUserStatus(RenderTreeBuilder builder)
	{
		builder.OpenComponent<MudBadge>(0);
		builder.AddComponentParameter(1, "Overlap", true);
		builder.AddComponentParameter(2, "Bordered", false);
		builder.AddComponentParameter(3, "Origin", Origin.BottomRight);
		builder.AddComponentParameter(4, "Dot", true);
		builder.AddComponentParameter(5, "Class", "tw:-ml-2");
		// The dot turns green when CascadingState reports online and red otherwise, and the same
		// flag picks the "Online" or "Offline" label below.
		builder.AddComponentParameter(6, "Color", CascadingState.State.IsOnline ? Color.Success : Color.Error);
		builder.AddComponentParameter(7, "ChildContent", (RenderFragment)(badge =>
		{
			badge.OpenComponent<MudAvatar>(0);
			badge.AddComponentParameter(1, "Size", Size.Medium);
			badge.AddComponentParameter(2, "Rounded", true);
			badge.AddComponentParameter(3, "Color", Color.Primary);
			badge.AddComponentParameter(4, "Class", "tw:rounded-l-none");
			badge.AddComponentParameter(5, "ChildContent", (RenderFragment)(avatar =>
			{
				avatar.OpenComponent<MudIcon>(0);
				avatar.AddComponentParameter(1, "Icon", "fasr fa-user fa-fw ");
				avatar.CloseComponent();
			}));
			badge.CloseComponent();
		}));
		builder.CloseComponent();

		builder.OpenComponent<MudStack>(8);
		builder.AddComponentParameter(9, "Spacing", 0);
		builder.AddComponentParameter(10, "Class", "tw:min-w-0");
		builder.AddComponentParameter(11, "ChildContent", (RenderFragment)(text =>
		{
			text.OpenComponent<AuthorizeView>(0);
			text.AddComponentParameter(1, "Authorized", (RenderFragment<AuthenticationState>)(_ => user =>
			{
				user.OpenElement(0, "p");
				user.AddAttribute(1, "class", "tw:text-sm tw:truncate");
				// With no user object the null-conditional passes null, so the paragraph renders
				// empty instead of throwing.
				user.AddContent(2, CascadingState.User?.Username);
				user.CloseElement();
			}));
			text.AddComponentParameter(2, "NotAuthorized", (RenderFragment<AuthenticationState>)(_ => user =>
			{
				user.OpenElement(0, "p");
				user.AddAttribute(1, "class", "tw:text-sm tw:truncate");
				user.AddContent(2, (string)Localizer["anonymous"]);
				user.CloseElement();
			}));
			text.CloseComponent();

			text.OpenElement(3, "p");
			text.AddAttribute(4, "class", "tw:text-xs tw:text-outline");
			text.AddContent(5, (string)Localizer[CascadingState.State.IsOnline ? "Online" : "Offline"]);
			text.CloseElement();
		}));
		builder.CloseComponent();
	}

	private void RenderSignedInMenu(RenderTreeBuilder builder)
	{
		// Signed-in users see only the apps for which IsAuthOnly returns true; the anonymous menu
		// filters with IsAnonCapable instead.
		RenderAppLinks(builder, 0, app => app.IsAuthOnly());

		builder.OpenComponent<MudDivider>(1);
		builder.CloseComponent();

		if (HasGroups)
		{
			AddNavLink(builder, 2, "/groups/main", "fasr fa-user-group fa-fw ", "My groups");
		}

		if (IsScanAvailable)
		{
			AddNavLink(builder, 3, "/scan", "fasr fa-camera fa-fw ", "Scan");
		}

		builder.OpenComponent<MudDivider>(4);
		builder.CloseComponent();

		// The "_blank" target opens the about link in a new browsing context; of the links in this
		// file, only the two about links pass a target.
		AddNavLink(builder, 5, CascadingState.ClientConfiguration.AboutLink, "fasr fa-info fa-fw ", "About the app", "_blank");

		// The admin link renders only when the "isAdmin" authorization policy succeeds for the
		// current user, and nested inside the signed-in menu it is never offered anonymously.
		builder.OpenComponent<AuthorizeView>(6);
		builder.AddComponentParameter(7, "Policy", "isAdmin");
		builder.AddComponentParameter(8, "ChildContent", (RenderFragment<AuthenticationState>)(_ => admin =>
			AddNavLink(admin, 0, "/admin/activities", "fasr fa-users-crown fa-fw ", "Admin")));
		builder.CloseComponent();
	}

	private void RenderAnonymousMenu(RenderTreeBuilder builder)
	{
		RenderAppLinks(builder, 0, app => app.IsAnonCapable());

		builder.OpenComponent<MudDivider>(1);
		builder.CloseComponent();

		AddNavLink(builder, 2, "/login", "fasr fa-sign-in fa-fw ", "Login");
		AddNavLink(builder, 3, "/signup", "fasr fa-paper-plane fa-fw ", "Sign up");

		if (IsScanAvailable)
		{
			AddNavLink(builder, 4, "/scan", "fasr fa-camera fa-fw ", "Scan");
		}

		builder.OpenComponent<MudDivider>(5);
		builder.CloseComponent();

		AddNavLink(builder, 6, CascadingState.ClientConfiguration.AboutLink, "fasr fa-info fa-fw ", "About the app", "_blank");
	}

	/// <summary>
	/// Wraps its output in a region so the fixed inner sequence numbers (0 to 12) stay stable
	/// whichever menu calls it, whether it renders the loading indicator, the empty state or any
	/// number of links.
	/// </summary>
	private void RenderAppLinks(RenderTreeBuilder builder, int sequence, Func<AppInfo, bool> isAvailable)
	{
		builder.OpenRegion(sequence);

		if (IsLoading)
		{
			builder.OpenComponent<SLoading>(0);
			builder.AddComponentParameter(1, "Class", "tw:py-3 tw:md:py-4");
			builder.CloseComponent();
		}
		else
		{
			// The filter runs once into an array before any frames are added. No app left to show
			// gives the empty state; the loop below then adds nothing.
			var apps = CascadingState.CurrentApps.Where(a => !a.IsHidden && isAvailable(a)).ToArray();
			if (apps.Length == 0)
			{
				builder.OpenComponent<EmptyState>(2);
				builder.AddComponentParameter(3, "Dense", true);
				builder.AddComponentParameter(4, "IconCss", "fasr fa-grid-horizontal fa-fw ");
				builder.AddComponentParameter(5, "Headline", (string)Localizer["No apps available"]);
				builder.AddComponentParameter(6, "Description", (string)Localizer["Nothing to show here yet."]);
				builder.CloseComponent();
			}

			foreach (var app in apps)
			{
				builder.OpenComponent<MudNavLink>(7);
				// Keying by the AppInfo instance lets the diff match each link to its app when the
				// list changes, instead of pairing links by position.
				builder.SetKey(app);
				builder.AddComponentParameter(8, "Href", app.Path);
				builder.AddComponentParameter(9, "Icon", app.IconCss);
				builder.AddComponentParameter(10, "Match", MatchFor(app.Path));
				// Both title and label go through the localizer, so the app's values are used as
				// lookup keys.
				builder.AddComponentParameter(11, "title", (string)Localizer[app.Title]);
				builder.AddComponentParameter(12, "ChildContent", (RenderFragment)(label => label.AddContent(0, (string)Localizer[app.Label])));
				builder.CloseComponent();
			}
		}

		builder.CloseRegion();
	}

	/// <summary>
	/// Each call opens its own region at the given sequence, so callers can place several links
	/// side by side with distinct outer numbers while the inner numbers stay fixed.
	/// </summary>
	private void AddNavLink(RenderTreeBuilder builder, int sequence, string href, string icon, string label, string? target = null)
	{
		builder.OpenRegion(sequence);
		builder.OpenComponent<MudNavLink>(0);
		builder.AddComponentParameter(1, "Href", href);
		// Without a target the parameter is left out entirely, so MudNavLink keeps its default;
		// sequence 2 is simply skipped in that case.
		if (target is not null)
		{
			builder.AddComponentParameter(2, "Target", target);
		}
		builder.AddComponentParameter(3, "Icon", icon);
		builder.AddComponentParameter(4, "ChildContent", (RenderFragment)(content => content.AddContent(0, (string)Localizer[label])));
		builder.CloseComponent();
		builder.CloseRegion();
	}

	protected override void OnInitialized()
	{
		Logger.Process("INITIALIZING_ {0}", nameof(NavBar), LogLevel.Information);
		// The handler is attached here and removed in Dispose; without removal the
		// NavigationManager would keep calling into a disposed component.
		Navigator.LocationChanged += OnLocationChanged;
	}

	protected override async Task OnInitializedAsync()
	{
		// Yielding lets the component render once with the current IsLoading value before the rest
		// of this method runs; setting IsLoading to false afterwards leads to the render that
		// shows the app links.
		await Task.Yield();
		IsLoading = false;
	}

	private void OnLocationChanged(object? sender, LocationChangedEventArgs e)
	{
		// Auto collapse the drawer once the user picks a destination, but only when not on desktop.
		if (_isDesktop)
		{
			return;
		}

		_open = false;
		// Navigation events may arrive outside the renderer's synchronization context, so the
		// re-render is dispatched through InvokeAsync, and the returned task is discarded.
		_ = InvokeAsync(StateHasChanged);
	}

	/// <summary>
	/// Only flips the field, and the re-render comes from the event callback that invoked it; a
	/// call from any other path would need StateHasChanged.
	/// </summary>
	private void ToggleDrawer() => _open = !_open;

	public void Dispose()
	{
		// Unsubscribing the same method instance that OnInitialized attached is what detaches it;
		// a lambda here would not match.
		Navigator.LocationChanged -= OnLocationChanged;
		Logger.Process("DISPOSING_ {0}", nameof(NavBar), LogLevel.Information);
	}
}
