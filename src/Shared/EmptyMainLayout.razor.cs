/*
 * Lays out a page with no navigation bar: a ThemeManager that takes its settings from the cascaded
 * CascadingState's Theme, then a main element that holds the routed page's Body. An ancestor has
 * to supply a CascadingState value, because the parameter is matched by type.
 */
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Rendering;
using Landeza.Client.SharedComponents.Components;
using Landeza.Client.SharedComponents.Components.Theme;

namespace Landeza.Client.SharedComponents.Shared;

/// <summary>
/// Layout without the navigation bar: the theme manager and the page body only.
/// </summary>
public class EmptyMainLayout : LayoutComponentBase
{
	[CascadingParameter]
	private CascadingState CascadingState { get; set; } = default!;

	/// <inheritdoc />
	protected override void BuildRenderTree(RenderTreeBuilder builder)
	{
		builder.OpenComponent<ThemeManager>(0);
		// The parameter is bound by its name at render time. If ThemeManager has no parameter
		// called "ThemeSettings", Blazor throws instead of ignoring the value.
		builder.AddComponentParameter(1, "ThemeSettings", CascadingState.Theme);
		builder.CloseComponent();
		builder.AddMarkupContent(2, "\n\n");
		builder.OpenElement(3, "main");
		// flex-1 together with min-h-0 lets main fill the remaining height of a flex parent and
		// shrink below its content's height.
		builder.AddAttribute(4, "class", "tw:flex tw:flex-col tw:flex-1 tw:min-h-0 tw:w-full tw:bg-surface tw:p-3 tw:md:p-4");
		builder.AddContent(5, Body);
		builder.CloseElement();
	}
}
