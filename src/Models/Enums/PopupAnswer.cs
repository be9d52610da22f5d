/*
 * The button a user chose to close a popup.
 */
namespace Landeza.Client.SharedComponents.Models.Enums;

public enum PopupAnswer
{
    Ok,
    Cancel,
    Yes,
    No,
}
