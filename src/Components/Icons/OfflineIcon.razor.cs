/*
 * Renders one decorative server icon whose tooltip and colour classes depend on the cascaded
 * online flag. The flag is read again on every render, and the offline state adds a pulsing error
 * colour.
 */
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Rendering;
using Landeza.Client.SharedComponents.Helpers;

namespace Landeza.Client.SharedComponents.Components.Icons;

/// <summary>
/// Static icon showing whether the client is online or offline.
/// </summary>
public class OfflineIcon : LocalizableComponentBase
{
    private const string online = "tw:text-success";
    private const string offline = "tw:text-error tw:animate-pulse";

    /// <inheritdoc />
    protected override void BuildRenderTree(RenderTreeBuilder builder)
    {
        var isOnline = CascadingState.State.IsOnline;

        builder.OpenElement(0, "i");
        // Screen readers skip this icon, so the localized title tooltip is its only text cue.
        builder.AddAttribute(1, "aria-hidden", "true");
        builder.AddAttribute(2, "title", (string)Localizer[isOnline ? "You're online" : "You're offline"]);
        builder.AddAttribute(3, "class", "fasr fa-server fa-fw  " + SUtility.IfTrueThen(isOnline, online, offline));
        builder.CloseElement();
    }
}
