/*
 * Padding choices for an expansion header, ranging from Default to None.
 */
namespace Landeza.Client.SharedComponents.Models.Enums
{
    public enum ExpansionHeaderPadding
    {
        Default,
        Compact,
        Inset,
        None
    }
}
