/*
 * Support page at /support/main. It loads no data: it sets a head title that includes the brand
 * name and shows an empty-state panel. The panel's only action is a button link to the configured
 * about address, opened in a blank target. Initialization only clears the loading flag.
 */
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Rendering;
using Landeza.Client.SharedComponents.Components;
using Landeza.Client.SharedComponents.Components.Atoms;
using Landeza.Client.SharedComponents.Services;
using Landeza.Shared;
using HeadTitle = Toolbelt.Blazor.HeadElement.Title;

namespace Landeza.Client.SharedComponents.Pages.Support;

[Route("/support/main")]
public class SupportGeneral : LocalizableComponentBase
{
	[Inject] private IAppShell AppShell { get; set; } = default!;

	protected override void BuildRenderTree(RenderTreeBuilder builder)
	{
		// The sequence numbers are fixed per source position, as Blazor's diffing needs; gaps such
		// as the missing 3 are allowed.
		builder.OpenComponent<HeadTitle>(0);
		builder.AddAttribute(1, "ChildContent", (RenderFragment)(title =>
			title.AddContent(2, (string)Localizer["Support - {0}", AppShell.BrandName])));
		builder.CloseComponent();

		builder.OpenComponent<MainContainer>(4);
		builder.AddAttribute(5, "ChildContent", (RenderFragment)(container =>
		{
			container.OpenComponent<EmptyState>(6);
			container.AddComponentParameter(7, "ContainerCss", "tw:h-full");
			container.AddComponentParameter(8, "IconCss", "fasr fa-comments fa-fw ");
			container.AddComponentParameter(9, "Headline", (string)Localizer["Need a hand?"]);
			container.AddComponentParameter(10, "Description", (string)Localizer["Questions, bugs and ideas are welcome: the about page lists every way to reach us, and each message gets an answer."]);
			// Actions is passed as a nested render fragment, so the button renders inside the
			// empty state's action area.
			container.AddAttribute(11, "Actions", (RenderFragment)(actions =>
			{
				actions.OpenComponent<SButtonLink>(12);
				// The address is read from the cascading client configuration on each render.
				actions.AddComponentParameter(13, "Href", CascadingState.ClientConfiguration.AboutLink);
				actions.AddComponentParameter(14, "Target", SButtonLink.LinkTarget.Blank);
				actions.AddComponentParameter(15, "LeftIcon", "fasr fa-info fa-fw ");
				actions.AddComponentParameter(16, "Label", (string)Localizer["About the app"]);
				actions.CloseComponent();
			}));
			container.CloseComponent();
		}));
		builder.CloseComponent();
	}

	/// <summary>
	/// Completes synchronously because nothing is loaded.
	/// </summary>
	protected override Task OnInitializedAsync()
	{
		IsLoading = false;
		return Task.CompletedTask;
	}
}
