/*
 * Renders, as a Blazor component built directly in code, either a login/sign-up form or a password
 * recovery form, chosen by IsRegistrationFormOpen. Submitting the first form runs
 * SetLoginOrSignup, which picks login or sign-up from the current URL path, then LoginSignup,
 * which calls the authentication service and, on success, stores the returned user and theme in
 * the cascading state, caches the username and email locally if none are stored, and navigates
 * away. Submitting the recovery form runs TryRecoverPassword through the user service. The
 * handlers and the render tree share the message and flag fields, which are read again on each
 * render.
 */
using System.Net;
using System.Threading.Tasks;
using BlazorDexie;
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Forms;
using Microsoft.AspNetCore.Components.Rendering;
using Microsoft.AspNetCore.Components.Web;
using Microsoft.Extensions.Localization;
using Microsoft.Extensions.Logging;
using MudBlazor;
using Landeza.Client.SharedComponents.Components.Atoms;
using Landeza.Client.SharedComponents.Helpers;
using Landeza.Client.SharedComponents.Models;
using Landeza.Client.SharedComponents.Services;
using Landeza.Client.SharedComponents.Storage;
using Landeza.Shared.User;
using System;
using System.Linq.Expressions;

namespace Landeza.Client.SharedComponents.Components;

/// <summary>
/// IDisposable is implemented only to log disposal; Dispose releases nothing.
/// </summary>
public class LoginEmbeddedForm : LocalizableComponentBase, IDisposable
{
	[Inject] private ILoggingService Logger { get; set; }
	[Inject] protected NavigationManager Navigation { get; set; }
	[Inject] private AppStatusService Status { get; set; }
	[Inject] private UserService UserService { get; set; }
	[Inject] private DataService DataService { get; set; }
	[Inject] private IAuthenticationService AuthenticationService { get; set; }
	[Inject] private IUpdatedStorage<DefaultDbDexieStorage> UpdatedStorage { get; set; }
	[Inject] private AppDescriptor Descriptor { get; set; }

	/// <summary>
	/// Bound from the query string; LoginSignup follows it only when TryGetLocalUri resolves it to
	/// the same scheme, host and port as the app's base URI.
	/// </summary>
	[Parameter, SupplyParameterFromQuery]
	public string returnUrl { get; set; }
	/// <summary>
	/// True shows the login/sign-up form; false shows the recovery form.
	/// </summary>
	[Parameter]
	public bool IsRegistrationFormOpen { get; set; }
	/// <summary>
	/// The default instance gives the form a non-null model when the parent does not set this
	/// parameter.
	/// </summary>
	[Parameter]
	public LoginForm LoginSignupForm { get; set; } = new();
	[Parameter]
	public PasswordRecoveryForm PasswordRecoveryForm { get; set; } = new();

	/// <summary>
	/// Null means no message; the value is passed to ErrorViewer as AdditionalError on each render.
	/// </summary>
	protected string Error = null!;
	protected string RecoveryError = null!;
	protected string RecoverySuccess = null!;
	/// <summary>
	/// Set by SetLoginOrSignup; false sends the form to SignUp instead of Login.
	/// </summary>
	protected bool IsLogin = false;
	/// <summary>
	/// While true, it disables the recovery fieldset and button, so a second request can't be
	/// started mid-flight.
	/// </summary>
	protected bool IsRecoveryButtonLoading = false;
	protected bool IsPasswordVisible = false;

	/// <summary>
	/// Sequence numbers are literal constants so the renderer can diff frames; the two forms use
	/// separate ranges (6–73 and 74–137), so switching forms never matches frames from one against
	/// the other.
	/// </summary>
	protected override void BuildRenderTree(RenderTreeBuilder builder)
	{
		builder.OpenComponent<MudStack>(0);
		builder.AddComponentParameter(1, "Row", true);
		builder.AddComponentParameter(2, "AlignItems", AlignItems.Center);
		builder.AddComponentParameter(3, "Spacing", 0);
		builder.AddComponentParameter(4, "Class", "tw:mx-auto tw:h-full tw:w-full tw:max-w-prose");
		// The early return makes the two forms mutually exclusive within the same stack.
		builder.AddAttribute(5, "ChildContent", (RenderFragment)(content =>
		{
			if (IsRegistrationFormOpen)
			{
				BuildLoginSignupForm(content);
				return;
			}
			BuildRecoveryForm(content);
		}));
		builder.CloseComponent();
	}

	private void BuildLoginSignupForm(RenderTreeBuilder builder)
	{
		builder.OpenComponent<EditForm>(6);
		builder.AddComponentParameter(7, "class", "tw:flex tw:w-full tw:flex-col tw:gap-2 tw:md:gap-3 tw:p-2 tw:md:p-3");
		builder.AddComponentParameter(8, "Model", LoginSignupForm);
		builder.AddComponentParameter(9, "OnValidSubmit", EventCallback.Factory.Create<EditContext>(this, LoginSignup));
		// The EditContext argument is unused; the fragment reads the model and the fields
		// directly.
		builder.AddAttribute(10, "ChildContent", (RenderFragment<EditContext>)(context => form =>
		{
			form.OpenComponent<DataAnnotationsValidator>(11);
			form.CloseComponent();

			form.OpenElement(13, "div");
			form.AddAttribute(14, "class", "tw:shrink-0 tw:w-full");
			form.OpenComponent<MudTextField<string>>(15);
			form.AddComponentParameter(16, "id", "username");
			form.AddComponentParameter(17, "Label", (string)Localizer["Username"]);
			form.AddComponentParameter(18, "Variant", MudC.InputVariant);
			form.AddComponentParameter(19, "Margin", MudC.InputMargin);
			form.AddComponentParameter(20, "Adornment", Adornment.Start);
			form.AddComponentParameter(21, "AdornmentIcon", "fasr fa-user fa-fw ");
			form.AddComponentParameter(22, "Placeholder", (string)Localizer["ex. harrambe"]);
			form.AddComponentParameter(23, "AutoFocus", true);
			form.AddComponentParameter(24, "Value", LoginSignupForm.Username);
			// Value and ValueChanged form a hand-written two-way binding; writing into
			// LoginSignupForm is what lets the EditForm validate and submit the typed text.
			form.AddComponentParameter(25, "ValueChanged", EventCallback.Factory.Create<string>(this, value => { LoginSignupForm.Username = value; }));
			form.CloseComponent();
			form.CloseElement();

			form.OpenElement(27, "div");
			form.AddAttribute(28, "class", "tw:w-full");
			form.OpenComponent<MudStack>(29);
			form.AddComponentParameter(30, "Row", true);
			form.AddComponentParameter(31, "AlignItems", AlignItems.Center);
			form.AddComponentParameter(32, "Spacing", 3);
			form.AddComponentParameter(33, "Class", "tw:md:gap-4");
			form.AddAttribute(34, "ChildContent", (RenderFragment)(row =>
			{
				row.OpenComponent<MudTextField<string>>(35);
				row.AddComponentParameter(36, "id", "password");
				row.AddComponentParameter(37, "Label", (string)Localizer["Password"]);
				row.AddComponentParameter(38, "Variant", MudC.InputVariant);
				row.AddComponentParameter(39, "Margin", MudC.InputMargin);
				row.AddComponentParameter(40, "Adornment", Adornment.Start);
				row.AddComponentParameter(41, "AdornmentIcon", "fasr fa-key fa-fw ");
				// IsPasswordVisible, flipped by the icon button below, drives both this input type
				// and that button's icon, so they stay in step.
				row.AddComponentParameter(42, "InputType", SUtility.IfTrueThen(IsPasswordVisible, InputType.Text, InputType.Password));
				row.AddComponentParameter(43, "Placeholder", (string)Localizer["************"]);
				row.AddComponentParameter(44, "Value", LoginSignupForm.Password);
				row.AddComponentParameter(45, "ValueChanged", EventCallback.Factory.Create<string>(this, value => { LoginSignupForm.Password = value; }));
				row.CloseComponent();

				row.OpenComponent<SButtonIcon>(47);
				row.AddComponentParameter(48, "BtnVariant", Variant.Text);
				row.AddComponentParameter(49, "IconCss", SUtility.IfTrueThen(IsPasswordVisible, "fasr fa-eye-slash fa-fw ", "fasr fa-eye fa-fw "));
				row.AddComponentParameter(50, "SrLabel", (string)Localizer["Show/Hide password"]);
				row.AddComponentParameter(51, "OnClick", EventCallback.Factory.Create<MouseEventArgs>(this, () => { IsPasswordVisible = !IsPasswordVisible; }));
				row.CloseComponent();
			}));
			form.CloseComponent();

			form.OpenElement(53, "p");
			form.AddAttribute(54, "class", "tw:text-xs tw:[&_a]:underline");
			// MarkupString emits the localized text as raw HTML, so anchors inside the translation
			// render as links; the paragraph class underlines them.
			form.AddContent(55, (MarkupString)Localizer["(password manager suggested)"].ToString());
			form.OpenComponent<ErrorViewer>(57);
			form.AddComponentParameter(58, "AdditionalError", Error);
			form.CloseComponent();
			form.CloseElement();
			form.CloseElement();

			form.OpenComponent<MudStack>(60);
			form.AddComponentParameter(61, "Row", true);
			form.AddComponentParameter(62, "Breakpoint", Breakpoint.SmAndDown);
			form.AddComponentParameter(63, "Justify", Justify.Center);
			form.AddComponentParameter(64, "AlignItems", AlignItems.Center);
			form.AddComponentParameter(65, "Spacing", 3);
			form.AddComponentParameter(66, "Class", "tw:md:gap-4");
			form.AddAttribute(67, "ChildContent", (RenderFragment)(row =>
			{
				var layout = CascadingState.MainLayout;
				// The submit button is rendered only when a layout exists, it has nav items and
				// its current index isn't -1; its label and icon come from that nav item.
				// Otherwise this row is empty.
				if (layout?.navItems.Count > 0 && layout.CurrentNavIndex != -1)
				{
					var navItem = layout.navItems[layout.CurrentNavIndex];
					row.OpenComponent<SButton>(68);
					// The click sets IsLogin before OnValidSubmit runs LoginSignup.
					row.AddComponentParameter(69, "OnClick", EventCallback.Factory.Create<MouseEventArgs>(this, SetLoginOrSignup));
					row.AddComponentParameter(70, "BtnType", ButtonType.Submit);
					row.AddComponentParameter(71, "Label", (string)Localizer[navItem.Label]);
					row.AddComponentParameter(72, "LeftIcon", navItem.IconCss);
					row.AddComponentParameter(73, "Disabled", IsDefaultDisabled);
					row.CloseComponent();
				}
			}));
			form.CloseComponent();
		}));
		builder.CloseComponent();
	}

	private void BuildRecoveryForm(RenderTreeBuilder builder)
	{
		builder.OpenComponent<EditForm>(74);
		builder.AddComponentParameter(75, "class", "tw:w-full tw:p-2 tw:md:p-3");
		builder.AddComponentParameter(76, "id", "tryRecoveryPassword");
		builder.AddComponentParameter(77, "Model", PasswordRecoveryForm);
		builder.AddComponentParameter(78, "OnValidSubmit", EventCallback.Factory.Create<EditContext>(this, TryRecoverPassword));
		builder.AddAttribute(79, "ChildContent", (RenderFragment<EditContext>)(context => form =>
		{
			form.OpenComponent<DataAnnotationsValidator>(80);
			form.CloseComponent();

			form.OpenElement(82, "fieldset");
			// Blazor writes a boolean attribute only when it is true; a disabled fieldset disables
			// every input inside it while the request runs.
			form.AddAttribute(83, "disabled", IsRecoveryButtonLoading);
			form.AddAttribute(84, "class", "tw:flex tw:flex-col tw:w-full tw:gap-2 tw:md:gap-3");

			form.OpenElement(85, "h3");
			form.AddAttribute(86, "class", "section-title");
			form.AddContent(87, (string)Localizer["Recover password(if email was saved)"]);
			form.CloseElement();

			form.OpenComponent<MudTextField<string>>(89);
			form.AddComponentParameter(90, "id", "usernameRecovery");
			// The label reads as "Username or", pairing this field with the email field below.
			form.AddComponentParameter(91, "Label", $"{Localizer["Username"]} {Localizer["or"]}");
			form.AddComponentParameter(92, "Variant", MudC.InputVariant);
			form.AddComponentParameter(93, "Margin", MudC.InputMargin);
			form.AddComponentParameter(94, "Adornment", Adornment.Start);
			form.AddComponentParameter(95, "AdornmentIcon", "fasr fa-user fa-fw ");
			form.AddComponentParameter(96, "Disabled", PasswordRecoveryForm.IsUsernameDisabled);
			form.AddComponentParameter(97, "Placeholder", (string)Localizer["ex. harrambe"]);
			// The For expression lets the text field show DataAnnotationsValidator messages for
			// that specific model property.
			form.AddComponentParameter(98, "For", (Expression<Func<string>>)(() => PasswordRecoveryForm.Username));
			form.AddComponentParameter(99, "Value", PasswordRecoveryForm.Username);
			form.AddComponentParameter(100, "ValueChanged", EventCallback.Factory.Create<string>(this, value => { PasswordRecoveryForm.Username = value; }));
			form.CloseComponent();

			form.OpenElement(102, "div");
			form.OpenComponent<MudTextField<string>>(103);
			form.AddComponentParameter(104, "id", "email");
			form.AddComponentParameter(105, "Label", (string)Localizer["Email"]);
			form.AddComponentParameter(106, "Variant", MudC.InputVariant);
			form.AddComponentParameter(107, "Margin", MudC.InputMargin);
			form.AddComponentParameter(108, "Adornment", Adornment.Start);
			form.AddComponentParameter(109, "AdornmentIcon", "fasr fa-at fa-fw ");
			form.AddComponentParameter(110, "Disabled", PasswordRecoveryForm.IsEmailDisabled);
			form.AddComponentParameter(111, "Placeholder", (string)Localizer["ex. someone@mail.example"]);
			form.AddComponentParameter(112, "For", (Expression<Func<string>>)(() => PasswordRecoveryForm.Email));
			form.AddComponentParameter(113, "Value", PasswordRecoveryForm.Email);
			form.AddComponentParameter(114, "ValueChanged", EventCallback.Factory.Create<string>(this, value => { PasswordRecoveryForm.Email = value; }));
			form.CloseComponent();
			form.OpenComponent<ErrorViewer>(116);
			form.AddComponentParameter(117, "AdditionalError", RecoveryError);
			form.AddComponentParameter(118, "IsSpacerRequired", false);
			form.CloseComponent();
			form.CloseElement();

			// Shown only after a successful request; TryRecoverPassword clears it at the start of
			// each attempt.
			if (RecoverySuccess != null)
			{
				form.OpenComponent<MudAlert>(119);
				form.AddComponentParameter(120, "Severity", Severity.Success);
				form.AddComponentParameter(121, "Dense", true);
				form.AddComponentParameter(122, "Class", "tw:text-sm");
				form.AddAttribute(123, "ChildContent", (RenderFragment)(alert => alert.AddContent(124, RecoverySuccess)));
				form.CloseComponent();
			}

			form.OpenComponent<MudStack>(125);
			form.AddComponentParameter(126, "Row", true);
			form.AddComponentParameter(127, "Justify", Justify.Center);
			form.AddComponentParameter(128, "AlignItems", AlignItems.Center);
			form.AddComponentParameter(129, "Spacing", 0);
			form.AddAttribute(130, "ChildContent", (RenderFragment)(row =>
			{
				row.OpenComponent<SButton>(131);
				row.AddComponentParameter(132, "form", "tryRecoveryPassword");
				row.AddComponentParameter(133, "BtnType", ButtonType.Submit);
				row.AddComponentParameter(134, "SrLabel", (string)Localizer["Recover password"]);
				// Also disabled while loading, to block repeat submissions.
				row.AddComponentParameter(135, "Disabled", IsDefaultDisabled || IsRecoveryButtonLoading);
				row.AddComponentParameter(136, "Label", (string)Localizer["Recover"]);
				row.AddComponentParameter(137, "LeftIcon", "fasr fa-envelope fa-fw ");
				row.CloseComponent();
			}));
			form.CloseComponent();

			form.CloseElement();
		}));
		builder.CloseComponent();
	}

	protected override void OnInitialized()
	{
		Logger.Process("INITIALIZING_ ASYNC {0}", nameof(LoginEmbeddedForm), LogLevel.Information);
		IsLoading = false;
	}
	public void Dispose()
	{
		Logger.Process("DISPOSING_ {0}", nameof(LoginEmbeddedForm), LogLevel.Information);
	}

	protected void SetLoginOrSignup()
	{
		string relativePath = Navigation.ToBaseRelativePath(Navigation.Uri).Split('?', '#')[0]
			.Trim('/');
		IsLogin = relativePath switch
		{
			"" => true,
			"login" => true,
			"signin" => true,
			_ => false
		};
	}

	protected async Task LoginSignup()
	{
		// Clearing first stops an earlier message from surviving this attempt; the offline return
		// below leaves no message at all.
		Error = null;
		try
		{
			if (!CascadingState.State.IsOnline) return;

			// Runs again here because the form can be submitted without the button's click
			// handler, for example by pressing Enter. In that case IsLogin would still hold its
			// old value.
			SetLoginOrSignup();

			Landeza.Shared.WebResult result;
			// The light colour and dark-mode flag go out with both requests; the sign-up branch
			// also sends the dark colour and the system-theming preference.
			LoginSignupForm.LightThemeIndexColour = CascadingState.Theme.LightThemeIndexColour;
			LoginSignupForm.ThemeIsDarkMode = CascadingState.Theme.ThemeIsDarkMode;
			if (IsLogin)
			{
				result = await AuthenticationService.Login(LoginSignupForm);
			}
			else
			{
				LoginSignupForm.DarkThemeIndexColour = CascadingState.Theme.DarkThemeIndexColour;
				LoginSignupForm.PreferSystemTheming = CascadingState.Theme.PreferSystemTheming;
				LoginSignupForm.ThemeIsDarkMode = CascadingState.Theme.ThemeIsDarkMode;
				result = await AuthenticationService.SignUp(LoginSignupForm);
			}

			// invalid
			if (result.IsInvalid)
			{
				// The localized message is rendered and none of the state below changes, so the
				// user stays on the form.
				Error = result.ToString(Localizer);
				StateHasChanged();
				return;
			}

			// A 204 response carries no user data, so the code skips the state updates below and
			// does a full page load of the main path.
			if (result.StatusCode == (int)HttpStatusCode.NoContent)
			{
				Navigation.NavigateTo(Descriptor.MainPath, forceLoad: true);
				return;
			}

			//Success
			var (user, themeSettings) = ((JwtUser, ThemeSettings))result.Data;

			user.StateHasChanged = true;
			CascadingState.User = user;

			themeSettings.StateHasChanged = true;
			CascadingState.Theme = themeSettings;

			// Example: a default culture of en-US gives "en"; a user LanguageId of "de" makes this
			// true, and the navigation below then does a full reload rather than client-side
			// routing. A null default culture also yields true, because null differs from any
			// non-null id.
			var isDifferentLanguage = System.Globalization.CultureInfo.DefaultThreadCurrentCulture?
				.TwoLetterISOLanguageName != CascadingState.User.Settings.LanguageId;
			CascadingState.PublicCache.CurrentLanguageCode = CascadingState.User.Settings.LanguageId;
			CascadingState.UpdatePublicCacheNoStateHasChanged(CascadingState.PublicCache);

			// status
			Status.SetLanguage(CascadingState.PublicCache.CurrentLanguageCode);

			// set to local
			var dbCache = await UpdatedStorage.GetLocal<PrivateCacheData>(nameof(PrivateCacheData));
			if (dbCache.UserForm == null)
			{
				dbCache.UserForm = new UserForm
				{
					Email = CascadingState.User.Email,
					Username = CascadingState.User.Username,
				};
				await UpdatedStorage.SetLocal(nameof(PrivateCacheData), dbCache);
			}

			// go back
			if (!string.IsNullOrEmpty(returnUrl) && TryGetLocalUri(returnUrl, out var returnUri))
			{
				Navigation.NavigateTo(returnUri.AbsoluteUri, forceLoad: isDifferentLanguage);
				return;
			}

			Navigation.NavigateTo(Descriptor.MainPath, forceLoad: isDifferentLanguage);
		}
		catch (Exception ex)
		{
			// The error is logged before the localized message is set; the re-render that follows
			// the completed event callback displays it.
			await Logger.ProcessError(ex, $"{nameof(LoginEmbeddedForm)}.{nameof(LoginSignup)}");
			Error = Localizer["Something went wrong. The details are in the logs under Settings."];
		}
	}

	private bool TryGetLocalUri(string url, out Uri localUri)
	{
		var baseUri = new Uri(Navigation.BaseUri);
		if (Uri.TryCreate(baseUri, url, out var target) &&
			Uri.Compare(target, baseUri, UriComponents.SchemeAndServer, UriFormat.Unescaped, StringComparison.OrdinalIgnoreCase) == 0)
		{
			localUri = target;
			return true;
		}
		localUri = null;
		return false;
	}

	protected async Task TryRecoverPassword()
	{
		// Both messages are reset so that only this attempt's outcome is shown.
		RecoveryError = null;
		RecoverySuccess = null;

		// Offline means no request is sent and no message is shown; both messages were already
		// cleared.
		if (!CascadingState.State.IsOnline) return;

		// The event callback re-renders when the handler first awaits, so the disabled fieldset
		// and button appear while RecoverPassword runs.
		IsRecoveryButtonLoading = true;
		var result = await UserService.RecoverPassword(PasswordRecoveryForm);
		IsRecoveryButtonLoading = false;

		// invalid
		if (result.IsInvalid)
		{
			// The request failed validation or was rejected; the localized reason goes to the
			// ErrorViewer in the recovery form.
			RecoveryError = result.ToString(Localizer);
			StateHasChanged();
			return;
		}

		// Setting this makes the success alert appear in the render after the handler completes.
		RecoverySuccess = Localizer["Recovery email sent with success."];
	}
}
