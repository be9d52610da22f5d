/*
 * Shows a fallback page at /error that needs no sign-in, with an EmptyState inside a
 * MainContainer. The description is the "ErrorMessage" local storage entry when one is stored, and
 * a localized default otherwise. The single action reloads the whole app from its root.
 */
using Landeza.Client.SharedComponents.Components;
using Landeza.Client.SharedComponents.Components.Atoms;
using Landeza.Client.SharedComponents.Shared;

using Blazored.LocalStorage;

using Microsoft.AspNetCore.Authorization;
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Rendering;
using Microsoft.AspNetCore.Components.Web;

namespace Landeza.Client.SharedComponents.Pages;

[Route("/error")]
[AllowAnonymous]
public class Error() : LocalizableComponentBase
{
	[Inject] private ISyncLocalStorageService Storage { get; set; } = default!;
	[Inject] private NavigationManager Navigation { get; set; } = default!;

	/// <inheritdoc />
	protected override void OnInitialized() => IsLoading = false;

	/// <inheritdoc />
	protected override void BuildRenderTree(RenderTreeBuilder __builder) {
		__builder.OpenComponent<MainContainer>(0);
		__builder.AddAttribute(1, "ChildContent", (RenderFragment)(__builder2 => {
			__builder2.OpenComponent<EmptyState>(2);
			__builder2.AddComponentParameter(3, "ContainerCss", "tw:h-full");
			__builder2.AddComponentParameter(4, "IconCss", "fasr fa-triangle-exclamation fa-fw ");
			__builder2.AddComponentParameter(5, "Headline", Localizer["Something went wrong."].ToString());
			// The entry is read synchronously on every render. A null result, as when the entry is
			// absent, falls back to the localized reload hint.
			__builder2.AddComponentParameter(6, "Description", Storage.GetItem<string>("ErrorMessage") ?? Localizer["The app hit an unexpected error. Reloading usually fixes it."].ToString());
			__builder2.AddAttribute(7, "Actions", (RenderFragment)(__builder3 => {
				__builder3.OpenComponent<SButton>(8);
				__builder3.AddComponentParameter(9, "LeftIcon", "fasr fa-arrows-rotate fa-fw ");
				__builder3.AddComponentParameter(10, "Label", Localizer["Reload the app"].ToString());
				// forceLoad makes the browser request "/" afresh instead of routing in place, so
				// the app restarts with fresh in-memory state.
				__builder3.AddComponentParameter(11, "OnClick", EventCallback.Factory.Create<MouseEventArgs>(this, () => Navigation.NavigateTo("/", forceLoad: true)));
				__builder3.CloseComponent();
			}));
			__builder2.CloseComponent();
		}));
		__builder.CloseComponent();
	}
}
