/*
 * Wraps the caller's ChildContent in an SExpansionPanel titled by SummaryLabel, and keeps the
 * panel's open state in the component itself. The panel starts expanded. When the panel reports a
 * toggle, the new state is stored locally. The outer div's class can then change when the panel is
 * collapsed and IsEmptyContent is set.
 */
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Rendering;
using Landeza.Client.SharedComponents.Helpers;

namespace Landeza.Client.SharedComponents.Components.Atoms;

public class DetailsInputs : ComponentBase
{
    /// <summary>
    /// Starts true, so the panel is expanded on first render; only the ExpandedChanged callback
    /// changes it afterwards.
    /// </summary>
    private bool _open = true;

    [Parameter]
    public string SummaryLabel { get; set; }

    [Parameter]
    public bool IsEmptyContent { get; set; }

    [Parameter]
    public RenderFragment ChildContent { get; set; }

    protected override void BuildRenderTree(RenderTreeBuilder __builder)
    {
        // --- BEGIN COMPONENT MARKUP ---
        __builder.OpenElement(0, "div");
        // The state-dependent class applies only while IsEmptyContent is true and the panel is
        // closed.
        __builder.AddAttribute(1, "class", SUtility.IfTrueThen(IsEmptyContent && (!_open), "tw:text-on-surface-variant"));
        __builder.OpenComponent<SExpansionPanel>(2);
        __builder.AddComponentParameter(3, "Label", SummaryLabel);
        __builder.AddComponentParameter(4, "Expanded", _open);
        // Created with this component as receiver, so after _open is written the component
        // re-renders and the outer class above is recomputed.
        __builder.AddComponentParameter(5, "ExpandedChanged", EventCallback.Factory.Create<bool>(this, __value => _open = __value));
        __builder.AddAttribute(
            6,
            "ChildContent",
            (RenderFragment)(__builder2 =>
            {
                __builder2.OpenElement(7, "section");
                
                __builder2.AddAttribute(8, "class", "tw:block tw:mt-1 tw:md:mt-2 tw:w-full");
                
                __builder2.AddContent(9, ChildContent);
                
                __builder2.CloseElement();
            }
            ));
        __builder.CloseComponent();
        __builder.CloseElement();
        // --- END COMPONENT MARKUP ---
    }
}
