/*
 * Wraps a single SExpansionPanelItem in a flat, dense MudExpansionPanels container without
 * gutters, and forwards all of its own parameters to that item. Expanded and ExpandedChanged pass
 * through together, so binding on this component reaches the item.
 */
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Rendering;
using MudBlazor;
using Landeza.Client.SharedComponents.Models.Enums;

namespace Landeza.Client.SharedComponents.Components.Atoms;

public class SExpansionPanel : ComponentBase
{
    [Parameter] public string? Label { get; set; }
    [Parameter] public RenderFragment? ChildContent { get; set; }
    [Parameter] public RenderFragment<bool>? HeaderTemplate { get; set; }
    [Parameter] public bool Expanded { get; set; }
    [Parameter] public EventCallback<bool> ExpandedChanged { get; set; }
    [Parameter] public bool KeepContentAlive { get; set; }
    [Parameter] public bool Disabled { get; set; }
    [Parameter] public string? Class { get; set; }
    /// <summary>
    /// Without a value, HeaderPadding is the enum's zero value.
    /// </summary>
    [Parameter] public ExpansionHeaderPadding HeaderPadding { get; set; }

    protected override void BuildRenderTree(RenderTreeBuilder builder)
    {
        builder.OpenComponent<MudExpansionPanels>(0);
        builder.AddComponentParameter(1, "Elevation", 0);
        builder.AddComponentParameter(2, "Gutters", false);
        builder.AddComponentParameter(3, "Dense", true);
        // A null Class leaves "s-expansion " with a trailing space.
        builder.AddComponentParameter(4, "Class", "s-expansion " + Class);
        builder.AddAttribute(5, "ChildContent", (RenderFragment)BuildPanelItem);
        builder.CloseComponent();
    }

    private void BuildPanelItem(RenderTreeBuilder builder)
    {
        builder.OpenComponent<SExpansionPanelItem>(6);
        builder.AddComponentParameter(7, "Label", Label);
        builder.AddComponentParameter(8, "HeaderTemplate", HeaderTemplate);
        builder.AddComponentParameter(9, "Expanded", Expanded);
        builder.AddComponentParameter(10, "ExpandedChanged", ExpandedChanged);
        builder.AddComponentParameter(11, "KeepContentAlive", KeepContentAlive);
        builder.AddComponentParameter(12, "Disabled", Disabled);
        builder.AddComponentParameter(13, "HeaderPadding", HeaderPadding);
        // ChildContent is wrapped in a new fragment, so the item always receives a non-null
        // ChildContent. When the outer ChildContent is null, AddContent renders nothing.
        builder.AddAttribute(14, "ChildContent", (RenderFragment)(content => content.AddContent(15, ChildContent)));
        builder.CloseComponent();
    }
}
