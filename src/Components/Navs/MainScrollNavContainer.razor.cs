/*
 * Wraps the caller's tab content in a horizontal MudStack with no spacing. The stack scrolls
 * sideways, has a bottom border in light and dark themes, and is marked as an ARIA tablist.
 */
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Rendering;
using MudBlazor;
using Landeza.Client.SharedComponents.Models;

namespace Landeza.Client.SharedComponents.Components.Navs;

/// <summary>
/// Main page navigation container for segmented tabs.
/// </summary>
public class MainScrollNavContainer : ComponentBase
{
    /// <summary>
    /// Tabs.
    /// </summary>
    [Parameter]
    public RenderFragment? ChildContent { get; set; }

    /// <inheritdoc />
    protected override void BuildRenderTree(RenderTreeBuilder builder)
    {
        builder.OpenComponent<MudStack>(0);
        builder.AddComponentParameter(1, "Row", true);
        builder.AddComponentParameter(2, "Spacing", 0);
        builder.AddComponentParameter(3, "Class", "tw:overflow-x-auto no-scrollbar tw:border-b tw:border-black/10 tw:dark:border-white/10");
        // MudStack has no role parameter, so this value reaches the markup only through
        // MudBlazor's captured unmatched attributes.
        builder.AddComponentParameter(4, "role", "tablist");
        // ChildContent is wrapped in a new fragment, and a null ChildContent adds nothing, which
        // leaves an empty stack.
        builder.AddAttribute(5, "ChildContent", (RenderFragment)(content => content.AddContent(6, ChildContent)));
        builder.CloseComponent();
    }
}
