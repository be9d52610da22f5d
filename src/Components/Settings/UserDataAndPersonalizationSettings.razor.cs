/*
 * Builds, in code rather than markup, a settings page with two panels: an account panel for
 * signed-in users and a personal data panel with language, theme, data persistence, service ping,
 * username and email, and account deletion. OnInitializedAsync first loads the sign-in flag, the
 * cached private data and the language list, then builds UserSettings either from the signed-in
 * user's settings or from the device's current language and theme. Handlers write changes into the
 * form models and into the shared CascadingState (PublicCache, Theme, User); after changing User
 * or Theme they set its StateHasChanged flag and assign the object back to the same property.
 * Actions that call the server return early when offline or signed out; theme and language choices
 * also take effect locally for visitors.
 */
using System.Linq.Expressions;
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Authorization;
using Microsoft.AspNetCore.Components.Forms;
using Microsoft.AspNetCore.Components.Rendering;
using Microsoft.AspNetCore.Components.Web;
using MudBlazor;
using Landeza.Client.SharedComponents.Components.Atoms;
using Landeza.Client.SharedComponents.Helpers;
using Landeza.Client.SharedComponents.Models;
using Landeza.Client.SharedComponents.Models.Enums;
using Landeza.Client.SharedComponents.Services;
using Landeza.Client.SharedComponents.Storage;
using Landeza.Shared;
using Landeza.Shared.Data;
using Landeza.Shared.User;

namespace Landeza.Client.SharedComponents.Components.Settings;

public class UserDataAndPersonalizationSettings : LocalizableComponentBase
{
	/// <summary>
	/// Backs the Expanded parameter of the personal data panel; it starts open, and the panel's
	/// ExpandedChanged callback writes the new state back so later renders keep it.
	/// </summary>
	private bool _userDataOpen = true;
	/// <summary>
	/// Options for the language select; filled from the cascading public cache during
	/// initialization and empty until then or if loading fails.
	/// </summary>
	private List<ViewLanguage> Languages = new();
	/// <summary>
	/// Model of the username and email form; it is seeded from the cached private data only when
	/// the user is signed in and that cache holds a form.
	/// </summary>
	private UserForm UserForm = new();
	/// <summary>
	/// Model for a password update; SubmitPasswordForm replaces it with a new instance after a
	/// successful update, which clears its values.
	/// </summary>
	private UserPasswordForm UserPasswordForm = new();
	private ViewUserSettings UserSettings = new();
	/// <summary>
	/// Read from and written to local storage under the key "PrivateCacheData"; its UserForm copy
	/// is rewritten only after the server accepts a username or email change.
	/// </summary>
	private PrivateCacheData PrivateCacheData = new();
	private bool IsScanOnByDefault = true;
	/// <summary>
	/// True only for a signed-in user whose policies contain "isAdmin"; such users are not offered
	/// the delete account button.
	/// </summary>
	private bool IsAdmin;
	private bool IsDisabled;
	private bool IsPersistDataOn;
	private bool IsServicePingOn;
	/// <summary>
	/// Current value of the theme toggle group; set once from UserSettings at initialization and
	/// then by ChangeThemeType.
	/// </summary>
	private ThemeType themeType;
	/// <summary>
	/// Most handlers ask AuthService again before acting, so this flag follows sign-in changes made
	/// after initialization.
	/// </summary>
	private bool IsAuthenticated;
	[Inject] private UserService UserService { get; set; } = null!;
	[Inject] private IUpdatedStorage<DefaultDbDexieStorage> UpdatedStorage { get; set; } = null!;
	[Inject] private AppStatusService Status { get; set; } = null!;
	[Inject] private NavigationManager Navigation { get; set; } = null!;
	[Inject] private DataService DataService { get; set; } = null!;
	[Inject] private IAuthenticationService AuthService { get; set; } = null!;
	[Inject] private IAuthStateService AuthStateService { get; set; } = null!;
	[Inject] ILoggingService Logger { get; set; } = null!;
	/// <summary>
	/// If any registered feature reports HasGroups, the limits list shows the maximum allowed
	/// groups.
	/// </summary>
	[Inject] IEnumerable<IAppFeatures> Features { get; set; } = null!;
	/// <summary>
	/// Each contribution is rendered as a DynamicComponent inside the limits list, in ascending
	/// Order.
	/// </summary>
	[Inject] IEnumerable<IAppSettingsContribution> SettingsContributions { get; set; } = null!;

	/// <summary>
	/// Loads the sign-in flag, the cached private data and the language list. Any exception is
	/// logged and swallowed, so initialization goes on with whatever was set before the failure;
	/// for example, if the storage read throws, UserForm stays empty and Languages stays an empty
	/// list.
	/// </summary>
	private async ValueTask onInitializedAsyncOffline()
	{
		try
		{
			IsAuthenticated = await AuthService.IsAuthenticated();
			PrivateCacheData = await UpdatedStorage.GetLocal<PrivateCacheData>("PrivateCacheData");
			// Username and email are copied into a new UserForm, so typing in the form does not
			// alter the cached object before a successful submit.
			if (IsAuthenticated && PrivateCacheData.UserForm is not null)
				UserForm = new() { Username = PrivateCacheData.UserForm.Username, Email = PrivateCacheData.UserForm.Email };
			Languages = CascadingState.PublicCache.Languages;
		}
		catch (Exception e)
		{
			await Logger.ProcessError(e, "UserDataAndPersonalizationSettings.onInitializedAsyncOffline");
		}
	}

	/// <summary>
	/// A signed-in user edits their own settings; a visitor starts from this device's language and theme.
	/// </summary>
	protected override async Task OnInitializedAsync()
	{
		// Must run first: the IsAuthenticated value it sets decides below whether UserSettings
		// comes from the signed-in user or is built for a visitor.
		await onInitializedAsyncOffline();
		var theme = CascadingState.Theme;
		// For a visitor the language falls back to "en" when the public cache has no current code,
		// and the colours and modes come from the current theme.
		UserSettings = IsAuthenticated ? CascadingState.User!.Settings : new ViewUserSettings
		{
			LanguageId = CascadingState.PublicCache.CurrentLanguageCode ?? "en", LightThemeIndexColour = theme.LightThemeIndexColour,
			DarkThemeIndexColour = theme.DarkThemeIndexColour, PreferSystemTheming = theme.PreferSystemTheming, ThemeIsDarkMode = theme.ThemeIsDarkMode,
		};
		// System theming wins over dark mode: PreferSystemTheming true gives Auto whatever
		// ThemeIsDarkMode is; false with dark mode true gives Dark; both false gives Light.
		themeType = UserSettings.PreferSystemTheming ? ThemeType.Auto : UserSettings.ThemeIsDarkMode ? ThemeType.Dark : ThemeType.Light;
		IsPersistDataOn = CascadingState.PublicCache.IsDataPersisted;
		IsServicePingOn = CascadingState.PublicCache.IsServicePingOn;
		// Uses the user's policy list, the same list the account panel shows as tier perks.
		IsAdmin = IsAuthenticated && CascadingState.User!.Policies.Contains("isAdmin");
		// Cleared only after every field used by rendering has been set.
		IsLoading = false;
	}

	/// <summary>
	/// Runs as soon as a language is picked in the select, without pressing Update. The code goes
	/// into the public cache, the edited settings and the app status; for a signed-in user it also
	/// goes into the user's settings, which are marked changed. The page is then reloaded.
	/// </summary>
	private async Task OnChangedLanguage(string languageCode)
	{
		try
		{
			IsAuthenticated = await AuthService.IsAuthenticated();
			CascadingState.PublicCache.CurrentLanguageCode = languageCode;
			UserSettings.LanguageId = languageCode;
			// Saves the public cache through the NoStateHasChanged variant.
			CascadingState.UpdatePublicCacheNoStateHasChanged(CascadingState.PublicCache);
			Status.SetLanguage(languageCode);
			if (IsAuthenticated)
			{
				CascadingState.User.Settings.LanguageId = languageCode;
				CascadingState.User.StateHasChanged = true;
				CascadingState.User = CascadingState.User;
			}
			// forceLoad true makes the browser load the current address again, so the whole app
			// starts over in the chosen language and unsaved edits on this page are lost.
			Navigation.NavigateTo(Navigation.Uri, true);
		}
		catch (Exception e)
		{
			await Logger.ProcessError(e, "UserDataAndPersonalizationSettings.OnChangedLanguage");
		}
	}

	/// <summary>
	/// Bound to the refresh button beside the tier limits. It fetches the user's settings from the
	/// server; on an invalid response it returns and leaves the current settings and limits shown.
	/// </summary>
	private async Task RefreshUserLimits()
	{
		var response = await UserService.GetUserSettings();
		if (response.IsInvalid)
		{
			return;
		}

		// The response data replaces the user's whole Settings object, so plan and limit values
		// come from the server; the null-forgiving mark only silences the compiler.
		CascadingState.User.Settings = (response.Data as ViewUserSettings)!;
		CascadingState.User = CascadingState.User;
	}

	/// <summary>
	/// Handles a valid submit of the username and email form. It does nothing offline or signed
	/// out; a rejected update shows the server error and leaves the cache as it was.
	/// </summary>
	private async Task SubmitUserForm()
	{
		try
		{
			IsAuthenticated = await AuthService.IsAuthenticated();
			if (!CascadingState.State.IsOnline || !IsAuthenticated)
			{
				return;
			}

			var attemptSubmit = await UserService.UpdateUser(UserForm);
			if (!attemptSubmit.IsValid)
			{
				SUtility.AddResponseError(Snackbar, attemptSubmit);
				return;
			}

			// A fresh copy is stored, so later typing in UserForm does not change the cached
			// values; the cache lets the next initialization fill the form without the server.
			PrivateCacheData.UserForm = new() { Username = UserForm.Username, Email = UserForm.Email };
			await UpdatedStorage.SetLocal("PrivateCacheData", PrivateCacheData);
			SUtility.AddResponseSuccess(Snackbar, Localizer["User data updated with success."]);
		}
		catch (Exception e)
		{
			await Logger.ProcessError(e, "UserDataAndPersonalizationSettings.SubmitUserForm");
		}
	}

	/// <summary>
	/// Handles a valid submit of the settings form. Offline, it hands off to
	/// submitUserSettingsFormOffline before any sign-in check. Online, only a signed-in user goes
	/// on; the settings are sent to the server and, when accepted, copied into the public cache,
	/// the user and the theme.
	/// </summary>
	private async Task SubmitUserSettingsForm()
	{
		try
		{
			if (!CascadingState.State.IsOnline)
			{
				await submitUserSettingsFormOffline();
				return;
			}

			IsAuthenticated = await AuthService.IsAuthenticated();
			if (!IsAuthenticated)
				return;

			var attemptSubmit = await UserService.UpdateUserSettings(UserSettings);
			if (!attemptSubmit.IsValid)
			{
				SUtility.AddResponseError(Snackbar, attemptSubmit);
				return;
			}

			// Chained assignment runs right to left: LanguageId goes into the user's settings, and
			// that value then goes into the public cache's current language.
			CascadingState.PublicCache.CurrentLanguageCode =
				CascadingState.User.Settings.LanguageId = UserSettings.LanguageId;
			await CascadingState.UpdatePublicCache(CascadingState.PublicCache);
			Status.SetLanguage(CascadingState.PublicCache.CurrentLanguageCode);

			// Each chained line copies one value from the form into the user's settings and then
			// into the theme; for example, a form DarkThemeIndexColour of 3 ends as 3 in both.
			CascadingState.Theme.LightThemeIndexColour = CascadingState.User.Settings.LightThemeIndexColour = UserSettings.LightThemeIndexColour;
			CascadingState.Theme.DarkThemeIndexColour = CascadingState.User.Settings.DarkThemeIndexColour = UserSettings.DarkThemeIndexColour;
			CascadingState.Theme.PreferSystemTheming = CascadingState.User.Settings.PreferSystemTheming = UserSettings.PreferSystemTheming;
			CascadingState.Theme.ThemeIsDarkMode = CascadingState.User.Settings.ThemeIsDarkMode = UserSettings.ThemeIsDarkMode;

			// User and Theme are each flagged and assigned back to their properties, so both
			// changes are published after every value has been copied.
			CascadingState.User.StateHasChanged = true;
			CascadingState.User = CascadingState.User;
			CascadingState.Theme.StateHasChanged = true;
			CascadingState.Theme = CascadingState.Theme;
			SUtility.AddResponseSuccess(Snackbar, Localizer["User language updated with success."]);
		}
		catch (Exception e)
		{
			await Logger.ProcessError(e, "UserDataAndPersonalizationSettings.SubmitUserSettingsForm");
		}
	}

	/// <summary>
	/// Applies the edited settings on this device only; nothing is sent to the server. A signed-in
	/// user's settings receive language, colours and modes, and the theme and public cache language
	/// are updated for signed-in users and visitors alike.
	/// </summary>
	private async Task submitUserSettingsFormOffline()
	{
		try
		{
			IsAuthenticated = await AuthService.IsAuthenticated();
			if (IsAuthenticated)
			{
				CascadingState.User.Settings.DarkThemeIndexColour = UserSettings.DarkThemeIndexColour;
				CascadingState.User.Settings.LightThemeIndexColour = UserSettings.LightThemeIndexColour;
				CascadingState.User.Settings.LanguageId = UserSettings.LanguageId;
				CascadingState.User.Settings.PreferSystemTheming = UserSettings.PreferSystemTheming;
				CascadingState.User.Settings.ThemeIsDarkMode = UserSettings.ThemeIsDarkMode;
				CascadingState.User.StateHasChanged = true;
				CascadingState.User = CascadingState.User;
			}

			CascadingState.PublicCache.CurrentLanguageCode = UserSettings.LanguageId;
			CascadingState.Theme.PreferSystemTheming = UserSettings.PreferSystemTheming;
			CascadingState.Theme.LightThemeIndexColour = UserSettings.LightThemeIndexColour;
			CascadingState.Theme.DarkThemeIndexColour = UserSettings.DarkThemeIndexColour;
			CascadingState.Theme.ThemeIsDarkMode = UserSettings.ThemeIsDarkMode;
			CascadingState.Theme.StateHasChanged = true;
			CascadingState.Theme = CascadingState.Theme;
			SUtility.AddResponseSuccess(Snackbar, Localizer["User language updated with success."]);
		}
		catch (Exception e)
		{
			await Logger.ProcessError(e, "UserDataAndPersonalizationSettings.submitUserSettingsFormOffline");
		}
	}

	/// <summary>
	/// Deletes the signed-in user's own account after a Yes/No warning popup. It returns without
	/// action offline, when signed out, on Cancel or No, or when the server rejects the removal, in
	/// which case the error is shown.
	/// </summary>
	private async Task DeleteAccount()
	{
		try
		{
			IsAuthenticated = await AuthService.IsAuthenticated();
			if (!CascadingState.State.IsOnline || !IsAuthenticated)
			{
				return;
			}

			var popupResult = await DialogService.ShowPopup(Localizer["Are you sure you want to delete your account?"], PopupType.YesNo,
				PopupStyle.Warning);

			// Only Cancel and No stop here; any other answer goes on to the deletion.
			if (popupResult == PopupAnswer.Cancel || popupResult == PopupAnswer.No)
			{
				return;
			}

			// Checked again after the popup, since the user can take any time to answer and the
			// connection can drop meanwhile.
			if (!CascadingState.State.IsOnline)
			{
				return;
			}

			var response = await UserService.RemoveSelf();
			if (response.IsInvalid)
			{
				SUtility.AddResponseError(Snackbar, response);
				return;
			}

			// The account is gone, so the session goes too, as the Logout button does it.
			await DataService.Logout();
			// Clearing the cascading user and refreshing the current apps happen only after logout
			// has completed.
			CascadingState.User = null;
			CascadingState.RefreshCurrentApps();
		}
		catch (Exception e)
		{
			await Logger.ProcessError(e, "UserDataAndPersonalizationSettings.DeleteAccount");
		}
	}

	/// <summary>
	/// Sends the password form to the server when online and signed in; a rejected update shows the
	/// error and keeps the typed values, and a successful one clears them.
	/// </summary>
	private async Task SubmitPasswordForm()
	{
		try
		{
			IsAuthenticated = await AuthService.IsAuthenticated();
			if (!CascadingState.State.IsOnline || !IsAuthenticated)
			{
				return;
			}

			var attemptSubmit = await UserService.UpdateUserPassword(UserPasswordForm);
			if (!attemptSubmit.IsValid)
			{
				SUtility.AddResponseError(Snackbar, attemptSubmit);
				return;
			}

			SUtility.AddResponseSuccess(Snackbar, Localizer["Password updated with success."]);
			UserPasswordForm = new();
		}
		catch (Exception e)
		{
			await Logger.ProcessError(e, "UserDataAndPersonalizationSettings.SubmitPasswordForm");
		}
	}

	/// <summary>
	/// Applies a theme choice as soon as a toggle is clicked, without Update. Each case writes the
	/// same pair of flags into the shared theme and the edited settings, and into the user's
	/// settings when signed in: Auto gives system theming on and dark off, Light gives both off,
	/// Dark gives system off and dark on. Nothing is sent to the server here; submitting the
	/// settings form does that.
	/// </summary>
	private async Task ChangeThemeType(ThemeType newThemeType)
	{
		IsAuthenticated = await AuthService.IsAuthenticated();
		themeType = newThemeType;
		switch (newThemeType)
		{
			case ThemeType.Auto:
				CascadingState.Theme.PreferSystemTheming = UserSettings.PreferSystemTheming = true;
				if (IsAuthenticated)
					CascadingState.User.Settings.PreferSystemTheming = true;
				CascadingState.Theme.ThemeIsDarkMode = UserSettings.ThemeIsDarkMode = false;
				if (IsAuthenticated)
					CascadingState.User.Settings.ThemeIsDarkMode = false;
				break;
			case ThemeType.Light:
				CascadingState.Theme.PreferSystemTheming = UserSettings.PreferSystemTheming = false;
				if (IsAuthenticated)
					CascadingState.User.Settings.PreferSystemTheming = false;
				CascadingState.Theme.ThemeIsDarkMode = UserSettings.ThemeIsDarkMode = false;
				if (IsAuthenticated)
					CascadingState.User.Settings.ThemeIsDarkMode = false;
				
				break;
			case ThemeType.Dark:
				CascadingState.Theme.PreferSystemTheming = UserSettings.PreferSystemTheming = false;
				if (IsAuthenticated)
					CascadingState.User.Settings.PreferSystemTheming = false;
				CascadingState.Theme.ThemeIsDarkMode = UserSettings.ThemeIsDarkMode = true;
				if (IsAuthenticated)
					CascadingState.User.Settings.ThemeIsDarkMode = true;
				
				break;
		}

		// The user is flagged and published only when signed in; the theme below is published in
		// every case.
		if (IsAuthenticated)
		{
			CascadingState.User.StateHasChanged = true;
			CascadingState.User = CascadingState.User;
		}

		CascadingState.Theme.StateHasChanged = true;
		CascadingState.Theme = CascadingState.Theme;
	}

	/// <summary>
	/// Bound to the persistence switch. Turning it off returns at once, and the switch is disabled
	/// once on, so this page can turn persistence on but not off.
	/// </summary>
	private async Task TryPersistData(bool value)
	{
		if (!value)
		{
			return;
		}

		// The switch and the public cache take the result of the request itself, so a false result
		// leaves the switch off even though the user turned it on.
		IsPersistDataOn = CascadingState.PublicCache.IsDataPersisted = await Status.TryPersistData();
		CascadingState.UpdatePublicCacheNoStateHasChanged(CascadingState.PublicCache);
	}

	/// <summary>
	/// Bound to the service ping switch, which is shown only inside an AuthorizeView. A signed-out
	/// caller returns without change; otherwise the value is stored, the ping is started or
	/// stopped, and the public cache is saved.
	/// </summary>
	private async Task StartStopServicePing(bool value)
	{
		IsAuthenticated = await AuthService.IsAuthenticated();
		if (!IsAuthenticated)
			return;
		IsServicePingOn = CascadingState.PublicCache.IsServicePingOn = value;
		Status.StartStopOnlinePing(IsServicePingOn);
		CascadingState.UpdatePublicCacheNoStateHasChanged(CascadingState.PublicCache);
	}

	/// <summary>
	/// The first panel sits in an AuthorizeView, so only signed-in users see account info; the
	/// personal data panel is always rendered. Sequence numbers are fixed per call site so the
	/// renderer can match elements between renders.
	/// </summary>
	protected override void BuildRenderTree(RenderTreeBuilder builder)
	{
		builder.OpenComponent<AuthorizeView>(0);
		builder.AddAttribute(1, "ChildContent", (RenderFragment<AuthenticationState>)(_ => RenderAccountInfo));
		builder.CloseComponent();

		builder.OpenComponent<SExpansionPanel>(2);
		builder.AddComponentParameter(3, "Class", "surface-card-low tw:p-3 tw:md:p-4 tw:w-full");
		builder.AddComponentParameter(4, "Expanded", _userDataOpen);
		builder.AddComponentParameter(5, "ExpandedChanged", EventCallback.Factory.Create<bool>(this, value => _userDataOpen = value));
		builder.AddAttribute(6, "HeaderTemplate", PanelHeader("fasr fa-sliders fa-fw ", (string)Localizer["Basic user data & personalization:"]));
		builder.AddAttribute(7, "ChildContent", (RenderFragment)RenderUserDataContent);
		builder.CloseComponent();
	}

	/// <summary>
	/// Returns a header template that the panel calls with its expanded state; the chevron gets the
	/// rotate class only when expanded is true.
	/// </summary>
	private static RenderFragment<bool> PanelHeader(string iconCss, string title) => expanded => builder =>
	{
		builder.OpenElement(0, "span");
		builder.AddAttribute(1, "class", "tw:flex tw:w-full tw:items-center tw:gap-2");
		builder.OpenElement(2, "i");
		builder.AddAttribute(3, "aria-hidden", "true");
		builder.AddAttribute(4, "class", iconCss);
		builder.CloseElement();
		builder.OpenElement(5, "span");
		builder.AddContent(6, title);
		builder.CloseElement();
		builder.OpenElement(7, "i");
		builder.AddAttribute(8, "aria-hidden", "true");
		builder.AddAttribute(9, "class", "fasr fa-chevron-down fa-fw  tw:ml-auto tw:transition-transform tw:duration-300 " + SUtility.IfTrueThen<string>(expanded, "tw:rotate-180", null));
		builder.CloseElement();
		builder.CloseElement();
	};

	/// <summary>
	/// Lays out tier perks and tier limits as two equal columns in a row, which MudStack stacks
	/// vertically at small and smaller breakpoints.
	/// </summary>
	private void RenderAccountInfo(RenderTreeBuilder builder)
	{
		builder.OpenComponent<SExpansionPanel>(0);
		builder.AddComponentParameter(1, "Class", "surface-card-low tw:p-3 tw:md:p-4 tw:w-full");
		builder.AddAttribute(2, "HeaderTemplate", PanelHeader("fasr fa-info fa-fw ", (string)Localizer["Account info:"]));
		builder.AddAttribute(3, "ChildContent", (RenderFragment)(panelBuilder =>
		{
			panelBuilder.OpenComponent<MudStack>(0);
			panelBuilder.AddComponentParameter(1, "Spacing", 3);
			panelBuilder.AddComponentParameter(2, "Class", "tw:w-full tw:md:gap-4 tw:mt-3");
			panelBuilder.AddAttribute(3, "ChildContent", (RenderFragment)(stackBuilder =>
			{
				stackBuilder.OpenComponent<MudStack>(0);
				stackBuilder.AddComponentParameter(1, "Row", true);
				stackBuilder.AddComponentParameter(2, "Breakpoint", Breakpoint.SmAndDown);
				stackBuilder.AddComponentParameter(3, "Spacing", 3);
				stackBuilder.AddComponentParameter(4, "Class", "tw:md:gap-4");
				stackBuilder.AddAttribute(5, "ChildContent", (RenderFragment)(rowBuilder =>
				{
					rowBuilder.OpenComponent<MudStack>(0);
					rowBuilder.AddComponentParameter(1, "Spacing", 2);
					rowBuilder.AddComponentParameter(2, "Class", "tw:flex-1 tw:min-w-0");
					rowBuilder.AddAttribute(3, "ChildContent", (RenderFragment)RenderTierPerks);
					rowBuilder.CloseComponent();

					rowBuilder.OpenComponent<MudStack>(4);
					rowBuilder.AddComponentParameter(5, "Spacing", 2);
					rowBuilder.AddComponentParameter(6, "Class", "tw:flex-1 tw:min-w-0");
					rowBuilder.AddAttribute(7, "ChildContent", (RenderFragment)RenderTierLimits);
					rowBuilder.CloseComponent();
				}));
				stackBuilder.CloseComponent();
			}));
			panelBuilder.CloseComponent();
		}));
		builder.CloseComponent();
	}

	/// <summary>
	/// Renders the user's policy names as tags, one list item per entry, in the order of the
	/// Policies collection.
	/// </summary>
	private void RenderTierPerks(RenderTreeBuilder builder)
	{
		builder.OpenElement(0, "h3");
		builder.AddAttribute(1, "class", "section-title");
		builder.AddContent(2, (string)Localizer["Tier perks"]);
		builder.CloseElement();

		builder.OpenElement(3, "ul");
		builder.AddAttribute(4, "class", "tw:flex tw:gap-2 tw:md:gap-3 tw:flex-wrap tw:w-full tw:leading-tight");
		foreach (string policy in CascadingState.User.Policies)
		{
			builder.OpenElement(5, "li");
			builder.AddAttribute(6, "class", "tag");
			builder.AddContent(7, policy);
			builder.CloseElement();
		}
		builder.CloseElement();
	}

	/// <summary>
	/// Renders the limits heading with a refresh button, an optional plan line, an optional groups
	/// limit and then one DynamicComponent per settings contribution, all inside one list.
	/// </summary>
	private void RenderTierLimits(RenderTreeBuilder builder)
	{
		builder.OpenElement(0, "h3");
		builder.AddAttribute(1, "class", "section-title tw:flex tw:items-center tw:gap-2");
		builder.OpenElement(2, "span");
		builder.AddContent(3, (string)Localizer["Tier limits"]);
		builder.CloseElement();
		builder.OpenComponent<SButtonIcon>(4);
		builder.AddComponentParameter(5, "BtnVariant", Variant.Text);
		builder.AddComponentParameter(6, "BtnSize", Size.Small);
		builder.AddComponentParameter(7, "IconCss", "fasr fa-arrows-rotate fa-fw ");
		builder.AddComponentParameter(8, "SrLabel", (string)Localizer["Refresh limits"]);
		builder.AddComponentParameter(9, "OnClick", EventCallback.Factory.Create<MouseEventArgs>(this, RefreshUserLimits));
		builder.CloseComponent();
		builder.CloseElement();

		var settings = CascadingState.User.Settings;
		// The plan line appears only when PlanKey is non-empty.
		if (!string.IsNullOrEmpty(settings.PlanKey))
		{
			builder.OpenElement(10, "p");
			builder.AddAttribute(11, "class", "tw:text-xs tw:text-on-surface-variant");
			// The end date is shown as a local short date; when PlanPeriodEnd is null the second
			// placeholder gets null and formats as empty, giving for example "Plan pro, until ".
			builder.AddContent(12, (string)Localizer["Plan {0}, until {1}", settings.PlanKey, settings.PlanPeriodEnd?.ToLocalTime().ToString("d")]);
			builder.CloseElement();
		}

		builder.OpenElement(13, "ul");
		builder.AddAttribute(14, "class", "s-kv");
		if (Features.Any(f => f.HasGroups))
		{
			builder.OpenElement(15, "li");
			builder.OpenElement(16, "span");
			builder.AddContent(17, (string)Localizer["General_MaxAllowedGroups"]);
			builder.CloseElement();
			// Markup newline between the label and value spans, so the two render with whitespace
			// between them.
			builder.AddMarkupContent(18, "\n");
			builder.OpenElement(19, "span");
			// The limit value is turned into text through ToDefaultLimit, with the localized
			// "Unlimited" passed as the default text.
			builder.AddContent(20, settings.Limits.General_MaxAllowedGroups.ToDefaultLimit((string)Localizer["Unlimited"]));
			builder.CloseElement();
			builder.CloseElement();
		}

		// OrderBy sorts ascending; contributions with equal Order keep their registration order.
		foreach (var contribution in SettingsContributions.OrderBy(c => c.Order))
		{
			builder.OpenComponent<DynamicComponent>(21);
			builder.AddComponentParameter(22, "Type", contribution.ComponentType);
			builder.CloseComponent();
		}
		builder.CloseElement();
	}

	/// <summary>
	/// Wraps the personal data body in a vertical stack with the panel's spacing.
	/// </summary>
	private void RenderUserDataContent(RenderTreeBuilder builder)
	{
		builder.OpenComponent<MudStack>(0);
		builder.AddComponentParameter(1, "Spacing", 3);
		builder.AddComponentParameter(2, "Class", "tw:w-full tw:md:gap-4 tw:mt-3");
		builder.AddAttribute(3, "ChildContent", (RenderFragment)RenderUserDataBody);
		builder.CloseComponent();
	}

	/// <summary>
	/// Renders, in order: the two forms side by side, the persistence switch, the ping switch for
	/// signed-in users and the delete button for signed-in non-admins.
	/// </summary>
	private void RenderUserDataBody(RenderTreeBuilder builder)
	{
		builder.OpenComponent<MudStack>(0);
		builder.AddComponentParameter(1, "Row", true);
		builder.AddComponentParameter(2, "Breakpoint", Breakpoint.SmAndDown);
		builder.AddComponentParameter(3, "Spacing", 3);
		builder.AddComponentParameter(4, "Class", "tw:md:gap-4");
		builder.AddAttribute(5, "ChildContent", (RenderFragment)RenderForms);
		builder.CloseComponent();

		builder.OpenComponent<MudSwitch<bool>>(6);
		builder.AddComponentParameter(7, "Value", IsPersistDataOn);
		builder.AddComponentParameter(8, "ValueChanged", EventCallback.Factory.Create<bool>(this, TryPersistData));
		// Disabled exactly when persistence is already on, so the switch is a one-way opt-in here.
		builder.AddComponentParameter(9, "Disabled", IsPersistDataOn);
		builder.AddComponentParameter(10, "Color", Color.Primary);
		builder.AddAttribute(11, "ChildContent", (RenderFragment)(labelBuilder =>
		{
			labelBuilder.OpenElement(0, "span");
			labelBuilder.AddAttribute(1, "class", "tw:flex tw:flex-col tw:gap-1");
			labelBuilder.OpenElement(2, "span");
			labelBuilder.AddContent(3, (string)Localizer["IsPersistDataOn"]);
			labelBuilder.CloseElement();
			labelBuilder.OpenElement(4, "span");
			labelBuilder.AddAttribute(5, "class", "tw:text-xs tw:text-on-surface-variant tw:leading-tight");
			labelBuilder.AddContent(6, (string)Localizer["IsPersistDataOn2"]);
			labelBuilder.CloseElement();
			labelBuilder.CloseElement();
		}));
		builder.CloseComponent();

		builder.OpenComponent<AuthorizeView>(12);
		builder.AddAttribute(13, "ChildContent", (RenderFragment<AuthenticationState>)(_ => pingBuilder =>
		{
			pingBuilder.OpenComponent<MudSwitch<bool>>(0);
			pingBuilder.AddComponentParameter(1, "Value", IsServicePingOn);
			pingBuilder.AddComponentParameter(2, "ValueChanged", EventCallback.Factory.Create<bool>(this, StartStopServicePing));
			pingBuilder.AddComponentParameter(3, "Color", Color.Primary);
			pingBuilder.AddComponentParameter(4, "Label", (string)Localizer["IsServicePingOn"]);
			pingBuilder.CloseComponent();
		}));
		builder.CloseComponent();

		builder.OpenComponent<AuthorizeView>(14);
		builder.AddAttribute(15, "ChildContent", (RenderFragment<AuthenticationState>)(_ => deleteBuilder =>
		{
			// Admins get nothing rendered in this slot.
			if (IsAdmin)
				return;

			deleteBuilder.OpenComponent<SButton>(0);
			deleteBuilder.AddComponentParameter(1, "BtnVariant", Variant.Outlined);
			deleteBuilder.AddComponentParameter(2, "BtnColor", Color.Error);
			deleteBuilder.AddComponentParameter(3, "Class", "tw:w-fit");
			deleteBuilder.AddComponentParameter(4, "Disabled", IsDisabled || IsDefaultDisabled);
			deleteBuilder.AddComponentParameter(5, "OnClick", EventCallback.Factory.Create<MouseEventArgs>(this, DeleteAccount));
			deleteBuilder.AddComponentParameter(6, "Label", (string)Localizer["Delete account"]);
			deleteBuilder.AddComponentParameter(7, "LeftIcon", "fasr fa-trash-can fa-fw ");
			deleteBuilder.CloseComponent();
		}));
		builder.CloseComponent();
	}

	/// <summary>
	/// The settings form is always rendered; the username and email form sits in an AuthorizeView,
	/// so only signed-in users see it.
	/// </summary>
	private void RenderForms(RenderTreeBuilder builder)
	{
		builder.OpenComponent<EditForm>(0);
		builder.AddComponentParameter(1, "Model", UserSettings);
		// OnValidSubmit fires only after the DataAnnotationsValidator inside the form reports no
		// errors.
		builder.AddComponentParameter(2, "OnValidSubmit", EventCallback.Factory.Create<EditContext>(this, SubmitUserSettingsForm));
		builder.AddComponentParameter(3, "class", "tw:flex-1 tw:flex tw:flex-col tw:gap-3 tw:md:gap-4 tw:w-full");
		builder.AddAttribute(4, "ChildContent", (RenderFragment<EditContext>)(_ => RenderUserSettingsFields));
		builder.CloseComponent();

		builder.OpenComponent<AuthorizeView>(5);
		builder.AddAttribute(6, "ChildContent", (RenderFragment<AuthenticationState>)(_ => RenderUserFormEdit));
		builder.CloseComponent();
	}

	private void RenderUserSettingsFields(RenderTreeBuilder builder)
	{
		builder.OpenComponent<DataAnnotationsValidator>(0);
		builder.CloseComponent();

		builder.OpenElement(1, "div");
		builder.AddAttribute(2, "class", "tw:shrink-0 tw:w-full");
		builder.OpenComponent<MudSelect<string>>(3);
		builder.AddComponentParameter(4, "id", "languages");
		builder.AddComponentParameter(5, "Value", UserSettings.LanguageId);
		// A language pick is handled by OnChangedLanguage and reloads the page, so it does not
		// wait for the Update button.
		builder.AddComponentParameter(6, "ValueChanged", EventCallback.Factory.Create<string>(this, OnChangedLanguage));
		builder.AddComponentParameter(7, "Label", (string)Localizer["Language"]);
		builder.AddComponentParameter(8, "Variant", MudC.InputVariant);
		builder.AddComponentParameter(9, "Margin", MudC.InputMargin);
		builder.AddComponentParameter(10, "Adornment", Adornment.Start);
		builder.AddComponentParameter(11, "AdornmentIcon", "fasr fa-language fa-fw ");
		builder.AddComponentParameter(12, "Disabled", IsDisabled);
		// The For expression links the select to validation messages for LanguageId.
		builder.AddComponentParameter(13, "For", (Expression<Func<string>>)(() => UserSettings.LanguageId));
		builder.AddAttribute(14, "ChildContent", (RenderFragment)RenderLanguageItems);
		builder.CloseComponent();
		builder.CloseElement();

		builder.OpenComponent<MudToggleGroup<ThemeType>>(15);
		builder.AddComponentParameter(16, "Value", themeType);
		// Theme toggles apply at once through ChangeThemeType; the Update button below sends them
		// to the server together with the language.
		builder.AddComponentParameter(17, "ValueChanged", EventCallback.Factory.Create<ThemeType>(this, ChangeThemeType));
		builder.AddComponentParameter(18, "Size", Size.Small);
		builder.AddComponentParameter(19, "SelectionMode", SelectionMode.SingleSelection);
		builder.AddComponentParameter(20, "Color", Color.Primary);
		builder.AddComponentParameter(21, "Outlined", true);
		builder.AddComponentParameter(22, "Delimiters", true);
		builder.AddComponentParameter(23, "CheckMark", false);
		builder.AddComponentParameter(24, "Class", "tw:w-full tw:md:w-auto");
		builder.AddAttribute(25, "ChildContent", (RenderFragment)RenderThemeItems);
		builder.CloseComponent();

		builder.OpenComponent<SButton>(26);
		builder.AddComponentParameter(27, "BtnType", ButtonType.Submit);
		builder.AddComponentParameter(28, "Label", (string)Localizer["Update"]);
		builder.AddComponentParameter(29, "LeftIcon", "fasr fa-edit fa-fw ");
		builder.AddComponentParameter(30, "Disabled", IsDisabled);
		builder.CloseComponent();
	}

	/// <summary>
	/// Each option's value is the language's International2Code, the same kind of code stored in
	/// LanguageId; the option shows the language's Name.
	/// </summary>
	private void RenderLanguageItems(RenderTreeBuilder builder)
	{
		foreach (var language in Languages)
		{
			builder.OpenComponent<MudSelectItem<string>>(0);
			builder.AddComponentParameter(1, "Value", language.International2Code);
			builder.AddAttribute(2, "ChildContent", (RenderFragment)(itemBuilder => itemBuilder.AddContent(0, language.Name)));
			// Keyed by the language object, so the diff tracks each option when the list changes.
			builder.SetKey(language);
			builder.CloseComponent();
		}
	}

	/// <summary>
	/// Three fixed toggle items map to Auto, Light and Dark; each uses the same icon whether
	/// selected or not.
	/// </summary>
	private void RenderThemeItems(RenderTreeBuilder builder)
	{
		builder.OpenComponent<MudToggleItem<ThemeType>>(0);
		builder.AddComponentParameter(1, "Value", ThemeType.Auto);
		builder.AddComponentParameter(2, "Text", (string)Localizer["PreferSystemTheming"]);
		builder.AddComponentParameter(3, "SelectedIcon", "fasr fa-desktop fa-fw ");
		builder.AddComponentParameter(4, "UnselectedIcon", "fasr fa-desktop fa-fw ");
		builder.CloseComponent();

		builder.OpenComponent<MudToggleItem<ThemeType>>(5);
		builder.AddComponentParameter(6, "Value", ThemeType.Light);
		builder.AddComponentParameter(7, "Text", (string)Localizer["LightTheme"]);
		builder.AddComponentParameter(8, "SelectedIcon", "fasr fa-sun fa-fw ");
		builder.AddComponentParameter(9, "UnselectedIcon", "fasr fa-sun fa-fw ");
		builder.CloseComponent();

		builder.OpenComponent<MudToggleItem<ThemeType>>(10);
		builder.AddComponentParameter(11, "Value", ThemeType.Dark);
		builder.AddComponentParameter(12, "Text", (string)Localizer["DarkTheme"]);
		builder.AddComponentParameter(13, "SelectedIcon", "fasr fa-moon fa-fw ");
		builder.AddComponentParameter(14, "UnselectedIcon", "fasr fa-moon fa-fw ");
		builder.CloseComponent();
	}

	/// <summary>
	/// Username and email form; OnValidSubmit calls SubmitUserForm only after validation passes.
	/// </summary>
	private void RenderUserFormEdit(RenderTreeBuilder builder)
	{
		builder.OpenComponent<EditForm>(0);
		builder.AddComponentParameter(1, "Model", UserForm);
		builder.AddComponentParameter(2, "OnValidSubmit", EventCallback.Factory.Create<EditContext>(this, SubmitUserForm));
		builder.AddComponentParameter(3, "class", "tw:flex-1 tw:flex tw:flex-col tw:gap-3 tw:md:gap-4 tw:w-full");
		builder.AddAttribute(4, "ChildContent", (RenderFragment<EditContext>)(_ => RenderUserFormFields));
		builder.CloseComponent();
	}

	/// <summary>
	/// Each field binds to UserForm through a Value parameter and a ValueChanged lambda that writes
	/// the typed text back, with For pointing validation at the same property. The fields and the
	/// Update button are disabled when IsDisabled or IsDefaultDisabled is true.
	/// </summary>
	private void RenderUserFormFields(RenderTreeBuilder builder)
	{
		builder.OpenComponent<DataAnnotationsValidator>(0);
		builder.CloseComponent();

		builder.OpenComponent<MudTextField<string>>(1);
		builder.AddComponentParameter(2, "id", "UserFormUsername");
		builder.AddComponentParameter(3, "autocomplete", "off");
		builder.AddComponentParameter(4, "Label", (string)Localizer["Username"]);
		builder.AddComponentParameter(5, "Variant", MudC.InputVariant);
		builder.AddComponentParameter(6, "Margin", MudC.InputMargin);
		builder.AddComponentParameter(7, "Adornment", Adornment.Start);
		builder.AddComponentParameter(8, "AdornmentIcon", "fasr fa-user fa-fw ");
		builder.AddComponentParameter(9, "Disabled", IsDisabled || IsDefaultDisabled);
		builder.AddComponentParameter(10, "For", (Expression<Func<string>>)(() => UserForm.Username));
		builder.AddComponentParameter(11, "Value", UserForm.Username);
		builder.AddComponentParameter(12, "ValueChanged", EventCallback.Factory.Create<string>(this, value => UserForm.Username = value));
		builder.CloseComponent();

		builder.OpenComponent<MudTextField<string>>(13);
		builder.AddComponentParameter(14, "id", "UserFormEmail");
		builder.AddComponentParameter(15, "autocomplete", "off");
		// The label joins two localized strings with a space, marking the email as optional.
		builder.AddComponentParameter(16, "Label", $"{Localizer["Email"]} {Localizer["(optional)"]}");
		builder.AddComponentParameter(17, "HelperText", (string)Localizer["(necessary in case of password recovery)"]);
		builder.AddComponentParameter(18, "Variant", MudC.InputVariant);
		builder.AddComponentParameter(19, "Margin", MudC.InputMargin);
		builder.AddComponentParameter(20, "Adornment", Adornment.Start);
		builder.AddComponentParameter(21, "AdornmentIcon", "fasr fa-at fa-fw ");
		builder.AddComponentParameter(22, "Placeholder", (string)Localizer["(Optional)..."]);
		builder.AddComponentParameter(23, "Disabled", IsDisabled || IsDefaultDisabled);
		builder.AddComponentParameter(24, "For", (Expression<Func<string>>)(() => UserForm.Email));
		builder.AddComponentParameter(25, "Value", UserForm.Email);
		builder.AddComponentParameter(26, "ValueChanged", EventCallback.Factory.Create<string>(this, value => UserForm.Email = value));
		builder.CloseComponent();

		builder.OpenComponent<SButton>(27);
		builder.AddComponentParameter(28, "BtnType", ButtonType.Submit);
		builder.AddComponentParameter(29, "Disabled", IsDisabled || IsDefaultDisabled);
		builder.AddComponentParameter(30, "Label", (string)Localizer["Update"]);
		builder.AddComponentParameter(31, "LeftIcon", "fasr fa-edit fa-fw ");
		builder.CloseComponent();
	}
}
