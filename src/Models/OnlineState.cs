/*
 * Connectivity flag, where IsOffline is always the inverse of IsOnline.
 */
namespace Landeza.Client.SharedComponents.Models;

public class OnlineState
{
    public bool StateHasChanged { get; set; }
    public bool IsOffline => !IsOnline;
    public bool IsOnline { get; set; } = true;
}
