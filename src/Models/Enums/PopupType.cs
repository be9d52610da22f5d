/*
 * Button sets a popup can show, from Ok alone to Yes, No and Cancel.
 */
namespace Landeza.Client.SharedComponents.Models.Enums;

public enum PopupType
{
    Ok,
    OkCancel,
    YesNo,
    YesNoCancel
}
