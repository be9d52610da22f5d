/*
 * The two base kinds of app: communication or tool.
 */
namespace Landeza.Client.SharedComponents.Models.Enums;

public enum AppsBaseTypeEnum
{
    Communication,
    Tool
}
