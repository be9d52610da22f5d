using System.Threading.Tasks;
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Rendering;
using Landeza.Client.SharedComponents.Helpers;
using Landeza.Client.SharedComponents.Models.Enums;

namespace Landeza.Client.SharedComponents.Components.Atoms;

/// <summary>
/// Collapsible panel item whose header shows the label and a chevron that turns half a circle while
/// open. It keeps its own open state, so it works with or without two-way binding.
/// </summary>
public class SExpansionPanelItem : ComponentBase
{
    /// <summary>
    /// The open state that is actually rendered. It changes on a header click even when no
    /// ExpandedChanged is bound.
    /// </summary>
    private bool _expanded;
    /// <summary>
    /// The last Expanded value received from the parent. A re-render that passes the same value
    /// therefore leaves the local state alone.
    /// </summary>
    private bool _lastExpandedParam;

    protected override void BuildRenderTree(RenderTreeBuilder __builder)
    {
        __builder.OpenComponent<MudBlazor.MudExpansionPanel>(0);
        __builder.AddComponentParameter(1, "Expanded", _expanded);
        // Routes header clicks through OnExpandedChanged so the local state updates before the
        // parent hears of it.
        __builder.AddComponentParameter(2, "ExpandedChanged", EventCallback.Factory.Create<bool>(this, OnExpandedChanged));
        // The stock toggle icon is hidden because the header draws its own chevron.
        __builder.AddComponentParameter(3, "HideIcon", true);
        __builder.AddComponentParameter(4, "Gutters", false);
        __builder.AddComponentParameter(5, "Dense", true);
        __builder.AddComponentParameter(6, "KeepContentAlive", KeepContentAlive);
        __builder.AddComponentParameter(7, "Disabled", Disabled);
        __builder.AddComponentParameter(8, "HeaderClass", HeaderCss);
        __builder.AddAttribute(9, "TitleContent", (RenderFragment)(__builder2 =>
        {
            if (HeaderTemplate != null)
            {
                // The template gets the current open state, so a custom header can draw its own
                // indicator.
                __builder2.AddContent(10, HeaderTemplate(_expanded));
            }
            else
            {
                __builder2.OpenElement(11, "span");
                __builder2.AddAttribute(12, "class", "tw:flex tw:w-full tw:items-center");
                __builder2.OpenElement(13, "span");
                __builder2.AddContent(14, Label);
                __builder2.CloseElement();
                __builder2.AddMarkupContent(15, "\n\t\t\t\t");
                __builder2.OpenElement(16, "i");
                __builder2.AddAttribute(17, "aria-hidden", "true");
                // Rotates the chevron while open, and the transition classes animate the turn.
                // IfTrueThen adds the rotation class only when _expanded is true.
                __builder2.AddAttribute(18, "class", "fasr fa-chevron-down fa-fw  tw:ml-auto tw:transition-transform tw:duration-300 " + SUtility.IfTrueThen(_expanded, "tw:rotate-180"));
                __builder2.CloseElement();
                __builder2.CloseElement();
            }
        }));
        __builder.AddAttribute(19, "ChildContent", (RenderFragment)(__builder2 =>
        {
            __builder2.AddContent(20, ChildContent);
        }));
        __builder.CloseComponent();
    }

    [Parameter] public string Label { get; set; }
    [Parameter] public RenderFragment ChildContent { get; set; }

    /// <summary>
    /// Defines the content of the header. If defined, it is used instead of 
    /// the Label parameter.
    /// </summary>
    [Parameter] public RenderFragment<bool> HeaderTemplate { get; set; }

    /// <summary>
    /// If true, expand the panel, otherwise collapse it. Setting this
    /// parameter lets you use the panel in two-way-binding scenarios.
    /// </summary>
    [Parameter] public bool Expanded { get; set; } = false;

    /// <summary>
    /// A callback that updates the bound value of Expanded.
    /// </summary>
    [Parameter] public EventCallback<bool> ExpandedChanged { get; set; }

    /// <summary>
    /// If set, the content of the panel will still be rendered when collapsed, but 
    /// hidden using styling.
    /// </summary>
    [Parameter] public bool KeepContentAlive { get; set; }

    /// <summary>
    /// If true, disables the expansion panel so that the user can't expand or collapse 
    /// the panel by clicking on the header.
    /// </summary>
    [Parameter] public bool Disabled { get; set; }

    /// <summary>
    /// Controls the padding of the expansion panel header — the clickable row holding the title and
    /// expand arrow. Use <see cref="ExpansionHeaderPadding.Compact"/> when nesting a panel inside another panel
    /// so the vertical gaps don't compound, or
    /// <see cref="ExpansionHeaderPadding.None"/> to have no padding at all and apply your own.
    /// </summary>
    [Parameter] public ExpansionHeaderPadding HeaderPadding { get; set; }

    // The header row's classes, with the padding keyed off HeaderPadding above.
    private string HeaderCss => "section-title tw:flex tw:items-center tw:gap-2 tw:min-h-0 " + HeaderPadding switch
    {
        ExpansionHeaderPadding.Compact => "tw:pb-1",
        ExpansionHeaderPadding.Inset => "tw:px-2 tw:md:px-3 tw:py-1 tw:md:py-2",
        ExpansionHeaderPadding.None => "tw:p-0",
        _ => "tw:py-1 tw:md:py-2",
    };

    /// <summary>
    /// Copies Expanded into the local state only when the parent's value really changed. Otherwise
    /// an unrelated parent re-render would undo a click made without binding.
    /// </summary>
    protected override void OnParametersSet()
    {
        if (Expanded != _lastExpandedParam)
        {
            _lastExpandedParam = Expanded;
            _expanded = Expanded;
        }
    }

    /// <summary>
    /// Updates the local state first, so the panel toggles even with no ExpandedChanged delegate
    /// bound.
    /// </summary>
    private async Task OnExpandedChanged(bool value)
    {
        _expanded = value;

        if (ExpandedChanged.HasDelegate)
        {
            await ExpandedChanged.InvokeAsync(value);
        }
    }
}
