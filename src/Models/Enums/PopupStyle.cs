/*
 * Visual styles for a popup: info, warning or error.
 */
namespace Landeza.Client.SharedComponents.Models.Enums;

public enum PopupStyle
{
    Info,
    Warning,
    Error
}
