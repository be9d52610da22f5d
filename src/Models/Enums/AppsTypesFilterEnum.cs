/*
 * Filter values that pair an app kind with its online, offline or login capability.
 */
namespace Landeza.Client.SharedComponents.Models.Enums;

public enum AppsTypesFilterEnum
{
    Tool_OnlineCapable,
    Tool_OfflineCapable,
    Tool_OfflineReadOnlyCapable,

    CommService_Anon_OnlineCapable,
    CommService_Login_OnlineCapable,
}
