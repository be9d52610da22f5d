// Stand-in for package Toolbelt.Blazor.HeadElement, written from the library's callers: sets the page title through Blazor's PageTitle.
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Rendering;
using Microsoft.AspNetCore.Components.Web;

namespace Toolbelt.Blazor.HeadElement;

public class Title : ComponentBase
{
    [Parameter] public RenderFragment? ChildContent { get; set; }

    protected override void BuildRenderTree(RenderTreeBuilder builder)
    {
        builder.OpenComponent<PageTitle>(0);
        builder.AddComponentParameter(1, nameof(PageTitle.ChildContent), ChildContent);
        builder.CloseComponent();
    }
}
