/*
 * Renders a loading card with a logo, an "authorizing" message framed by three dot spans on each
 * side, the running version and an empty error paragraph, plus a reload button hung below the
 * card. The button is built by a separate render fragment passed into a button group. Clicking it
 * reloads the current address in full.
 */
#nullable enable

using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Rendering;
using Microsoft.AspNetCore.Components.Web;
using Landeza.Client.SharedComponents.Components.Atoms;

namespace Landeza.Client.SharedComponents.Components;

public class AuthLoading : LocalizableComponentBase
{
	/// <summary>
	/// Set by dependency injection before rendering, so the default! placeholder only silences the
	/// nullable warning.
	/// </summary>
	[Inject] private NavigationManager NavigationManager { get; set; } = default!;

	/// <summary>
	/// Sequence numbers are fixed literals so the renderer can match frames between renders; keep
	/// each call's number stable when editing.
	/// </summary>
	protected override void BuildRenderTree(RenderTreeBuilder builder)
	{
		builder.OpenElement(0, "div");
		builder.AddAttribute(1, "class", "tw:flex tw:flex-col tw:w-full tw:md:max-w-sm tw:m-auto tw:p-3 tw:md:p-4");

		builder.OpenElement(2, "div");
		builder.AddAttribute(3, "class", "boot-card");

		builder.OpenComponent<Logo>(4);
		builder.AddComponentParameter(5, "CssClass", "tw:aspect-square tw:size-16");
		builder.CloseComponent();
		builder.AddMarkupContent(6, "\n\t\t");

		builder.OpenElement(7, "p");
		builder.AddAttribute(8, "class", "loadAnimation tw:text-base tw:font-semibold");
		builder.AddMarkupContent(9, "<span>.</span>\n\t\t\t");
		builder.AddMarkupContent(10, "<span>.</span>\n\t\t\t");
		builder.AddMarkupContent(11, "<span>.</span>\n\t\t\t");
		// Added with AddContent rather than as markup, so the localized text is HTML-encoded,
		// unlike the dot spans around it.
		builder.AddContent(12, (string)Localizer["authorizing"]);
		builder.AddMarkupContent(13, "\n\t\t\t");
		builder.AddMarkupContent(14, "<span>.</span>\n\t\t\t");
		builder.AddMarkupContent(15, "<span>.</span>\n\t\t\t");
		builder.AddMarkupContent(16, "<span>.</span>");
		builder.CloseElement();
		builder.AddMarkupContent(17, "\n\t\t");

		builder.OpenElement(18, "p");
		builder.AddAttribute(19, "class", "tw:text-xs tw:text-on-surface-variant");
		builder.AddContent(20, "v");
		builder.AddContent(21, CascadingState.RunningVersion);
		builder.CloseElement();
		builder.AddMarkupContent(22, "\n\t\t<p class=\"in-case-of-error validation-message\"></p>");

		builder.CloseElement();
		builder.AddMarkupContent(23, "\n\t");

		builder.OpenElement(24, "div");
		builder.AddAttribute(25, "class", "boot-hang");
		builder.OpenComponent<SButtonGroup>(26);
		builder.AddComponentParameter(27, "Edge", EdgeSide.Top);
		// The button is given to SButtonGroup as ChildContent; its sequence numbers belong to that
		// fragment's own builder.
		builder.AddAttribute(28, "ChildContent", (RenderFragment)RenderReloadButton);
		builder.CloseComponent();
		builder.CloseElement();

		builder.CloseElement();
	}

	private void RenderReloadButton(RenderTreeBuilder builder)
	{
		builder.OpenComponent<SButton>(29);
		builder.AddComponentParameter(30, "LeftIcon", "fasr fa-arrows-rotate fa-fw ");
		builder.AddComponentParameter(31, "Label", (string)Localizer["Reload"]);
		builder.AddComponentParameter(32, "Title", (string)Localizer["Force reload"]);
		builder.AddComponentParameter(33, "OnClick", EventCallback.Factory.Create<MouseEventArgs>(this, Reload));
		builder.CloseComponent();
	}

	private void Reload()
	{
		// Passing true forces a full browser load of the same URI instead of client-side routing,
		// which restarts the app.
		NavigationManager.NavigateTo(NavigationManager.Uri, true);
	}
}
