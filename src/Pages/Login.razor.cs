using Landeza.Client.SharedComponents.Components;
using Landeza.Client.SharedComponents.Services;


using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Rendering;
using Microsoft.AspNetCore.Components.Web;

using Landeza.Shared.User;

using Toolbelt.Blazor.HeadElement;

namespace Landeza.Client.SharedComponents.Pages;

/// <summary>
/// One page serves root, login, sign-up and password recovery; only "/recover-password" changes
/// what it renders.
/// </summary>
[Route("/")]
[Route("/login")]
[Route("/signin")]
[Route("/register")]
[Route("/signup")]
[Route("/recover-password")]
public class Login : LoginBase
{
	[Inject] private IAppShell AppShell { get; set; } = default!;
	// The form models outlive a render, so a re-render (a late answer, a cascaded state) keeps what was typed.
	private readonly LoginForm loginForm = new();
	private readonly PasswordRecoveryForm passwordRecoveryForm = new();

	/// <inheritdoc />
	protected override void BuildRenderTree(RenderTreeBuilder __builder) {
		__builder.OpenComponent<Title>(0);
		__builder.AddAttribute(1, "ChildContent", (RenderFragment)(__builder2 => __builder2.AddContent(2, Localizer["Log in/Sign up - {0}", AppShell.BrandName].ToString())));
		__builder.CloseComponent();

		__builder.AddMarkupContent(3, "\n\n");

		__builder.OpenComponent<MainContainer>(4);
		__builder.AddAttribute(5, "ChildContent", (RenderFragment)(__ => {
			// A substring check on the full URI, so any address containing "/recover-password",
			// including in its query, shows the recovery form.
			if (Navigation.Uri.Contains("/recover-password")) {
				__.OpenComponent<LoginEmbeddedForm>(6);
				__.AddComponentParameter(7, "PasswordRecoveryForm", passwordRecoveryForm);
				__.AddComponentParameter(8, "IsRegistrationFormOpen", false);
				__.CloseComponent();

				return;
			}

			__.OpenComponent<LoginEmbeddedForm>(9);
			__.AddComponentParameter(10, "LoginSignupForm", loginForm);
			// Every route except recovery opens with the login/sign-up form and registration
			// enabled.
			__.AddComponentParameter(11, "IsRegistrationFormOpen", true);
			__.CloseComponent();
		}));
		__builder.CloseComponent();
	}
}
