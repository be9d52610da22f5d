/*
 * Turns an invitation code into a redirect. The code comes from the path segment, or from the ic
 * query value when the segment is absent. The first injected IShareService whose CanHandle accepts
 * the code supplies the target link, and navigation starts during OnInitialized. Meanwhile the
 * page renders a "Redirecting..." heading, the code and a spinner. When no service accepts the
 * code, Error is set and its message replaces the spinner.
 */
using Landeza.Client.SharedComponents.Components;
using Landeza.Client.SharedComponents.Components.Atoms;
using Landeza.Client.SharedComponents.Services;
using Landeza.Client.SharedComponents.Shared;

using System.Collections.Generic;
using System.Linq;

using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Rendering;

using Toolbelt.Blazor.HeadElement;

namespace Landeza.Client.SharedComponents.Pages;

[Route("/invite")]
[Route("/invite/{InvitationCode}")]
[Layout(typeof(EmptyMainLayout))]
public class InvitationRouter() : LocalizableComponentBase
{
	[Inject] private IAppShell AppShell { get; set; } = default!;

	[Parameter] public string? InvitationCode { get; set; }

	[Parameter, SupplyParameterFromQuery]
	public string? ic { get; set; }

	[Inject] private NavigationManager Navigation { get; set; } = default!;
	[Inject] private IEnumerable<IShareService> ShareServices { get; set; } = default!;

	/// <summary>
	/// Null while a handler exists. Once set, it switches both the heading and the final block of
	/// the render to the failure state.
	/// </summary>
	private string? Error;
	/// <inheritdoc />
	protected override void OnInitialized() {
		// The path wins over the query: /invite/ABC?ic=XYZ gives "ABC", /invite?ic=XYZ gives
		// "XYZ", and a bare /invite passes null to every CanHandle.
		var code = InvitationCode ?? ic;

		IShareService? handlingService = ShareServices.FirstOrDefault(service => service.CanHandle(code));

		if (handlingService is null) {
			Error = Localizer["Unknown invitation code"];
			return;
		}

		// Client-side navigation without replace keeps the /invite entry in browser history rather
		// than overwriting it.
		Navigation.NavigateTo(handlingService.GetInvitationCodeLink(code), forceLoad: false, replace: false);
	}

	/// <inheritdoc />
	protected override void BuildRenderTree(RenderTreeBuilder __builder) {
		__builder.OpenComponent<Title>(0);
		__builder.AddAttribute(1, "ChildContent", (RenderFragment)(__builder2 => __builder2.AddContent(2, Localizer["Invite - {0}", AppShell.BrandName].ToString())));
		__builder.CloseComponent();

		__builder.AddMarkupContent(3, "\n\n");

		__builder.OpenElement(4, "section");
		__builder.AddAttribute(5, "class", "tw:flex tw:w-full tw:h-full tw:items-center tw:justify-center tw:text-center tw:my-auto");
		__builder.OpenElement(6, "div");
		__builder.OpenComponent<PageDescription>(7);
		__builder.AddComponentParameter(8, "Title", Error is null ? Localizer["Redirecting..."].ToString() : $"{Localizer["Redirecting..."]} {Localizer["to nowhere 😥"]}");
		__builder.CloseComponent();
		__builder.AddMarkupContent(9, "\n\t\t");

		__builder.OpenElement(10, "p");
		__builder.AddAttribute(11, "class", "tw:text-xs tw:text-on-surface-variant");
		__builder.OpenElement(12, "span");
		// Shows "N/A" when neither the route nor the query supplied a code.
		__builder.AddContent(13, Localizer["[{0}]", Localizer["InvitationCode"] + Localizer[":"] + " " + (InvitationCode ?? ic ?? "N/A")].ToString());
		__builder.CloseElement();

		__builder.CloseElement();

		if (Error is null) {
			__builder.OpenComponent<SLoading>(14);
			__builder.CloseComponent();
		}
		else {
			__builder.OpenElement(15, "p");
			__builder.AddAttribute(16, "class", "validation-message tw:font-semibold");
			__builder.AddContent(17, Error);
			__builder.CloseElement();
		}

		__builder.CloseElement();
		__builder.CloseElement();
	}
}
