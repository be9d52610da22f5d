/*
 * One page serves the root, login, sign-up and password recovery routes, and picks its form from
 * the current URL. A URI containing "/recover-password" gets the recovery form with registration
 * closed. Every other route gets the login/sign-up form with registration open.
 */
using Landeza.Client.SharedComponents.Components;
using Landeza.Client.SharedComponents.Services;


using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Rendering;
using Microsoft.AspNetCore.Components.Web;

using Landeza.Shared.User;

using Toolbelt.Blazor.HeadElement;

namespace Landeza.Client.SharedComponents.Pages;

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
		__builder.AddAttribute(5, "ChildContent", (RenderFragment)(__builder2 => {
			// This is a substring test on the full URI rather than a route parameter, because all
			// six routes map to this one component.
			if (Navigation.Uri.Contains("/recover-password")) {
				__builder2.OpenComponent<LoginEmbeddedForm>(6);
				__builder2.AddComponentParameter(7, "PasswordRecoveryForm", passwordRecoveryForm);
				__builder2.AddComponentParameter(8, "IsRegistrationFormOpen", false);
				__builder2.CloseComponent();

				return;
			}

			// A different sequence number from the recovery branch makes Blazor's diff treat a
			// switch between the two as a new LoginEmbeddedForm instance instead of a parameter
			// update.
			__builder2.OpenComponent<LoginEmbeddedForm>(9);
			__builder2.AddComponentParameter(10, "LoginSignupForm", loginForm);
			__builder2.AddComponentParameter(11, "IsRegistrationFormOpen", true);
			__builder2.CloseComponent();
		}));
		__builder.CloseComponent();
	}
}
