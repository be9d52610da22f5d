/*
 * Stands in for a part of the page that failed. On initialization it reports the exception through
 * CascadingState.ProcessError, then shows an empty-state message with a button that fully reloads
 * the app.
 */
using System;
using System.Threading.Tasks;
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Rendering;
using Microsoft.AspNetCore.Components.Web;
using MudBlazor;

namespace Landeza.Client.SharedComponents.Components.Atoms;

#nullable disable

public class UIException : LocalizableComponentBase
{
    [Inject] private NavigationManager Navigation { get; set; }

    [Parameter]
    public Exception Context { get; set; }

    /// <summary>
    /// Optional message logged with the exception; the exception text is used when it is not set.
    /// </summary>
    [Parameter]
    public string ErrorMessage { get; set; }

    /// <summary>
    /// Runs once per component instance. When ErrorMessage is null, Context.ToString() is passed,
    /// which includes the exception type, message and stack trace, so Context must be set in that
    /// case.
    /// </summary>
    protected override async Task OnInitializedAsync()
    {
        await CascadingState.ProcessError(Context, ErrorMessage ?? Context.ToString());
    }

    protected override void BuildRenderTree(RenderTreeBuilder builder)
    {
        builder.OpenComponent<EmptyState>(0);
        builder.AddComponentParameter(1, "Dense", true);
        builder.AddComponentParameter(2, "IconCss", "fasr fa-triangle-exclamation fa-fw ");
        builder.AddComponentParameter(3, "Headline", (string)Localizer["This part of the page stopped working."]);
        builder.AddComponentParameter(4, "Description", (string)Localizer["Something went wrong. The details are in the logs under Settings."]);
        builder.AddAttribute(5, "Actions", (RenderFragment)RenderReloadAction);
        builder.CloseComponent();
    }

    private void RenderReloadAction(RenderTreeBuilder builder)
    {
        builder.OpenComponent<SButton>(0);
        builder.AddComponentParameter(1, "BtnVariant", Variant.Outlined);
        builder.AddComponentParameter(2, "LeftIcon", "fasr fa-arrows-rotate fa-fw ");
        builder.AddComponentParameter(3, "Label", (string)Localizer["Reload the app"]);
        // forceLoad: true makes the browser request the current URL again instead of routing on
        // the client, which restarts the app.
        builder.AddComponentParameter(4, "OnClick", EventCallback.Factory.Create<MouseEventArgs>(this, () => Navigation.NavigateTo(Navigation.Uri, forceLoad: true)));
        builder.CloseComponent();
    }
}
