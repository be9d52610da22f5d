/*
 * Alert severity levels, from Default through Info and Warning to Danger.
 */
namespace Landeza.Client.SharedComponents.Models.Enums;

public enum AlertType
{
    Default,
    Info,
    Warning,
    Danger
}
