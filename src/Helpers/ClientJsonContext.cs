using Microsoft.AspNetCore.Components.WebAssembly.Authentication;
using Landeza.Client.SharedComponents.Models;
using Landeza.Client.SharedComponents.Models.Enums;
using Landeza.Client.SharedComponents.Models.LogsModels;
using Landeza.Client.SharedComponents.Models.User;
using System.Text.Json.Serialization;

namespace Landeza.Client.SharedComponents.Helpers;

[JsonSourceGenerationOptions(GenerationMode = JsonSourceGenerationMode.Metadata)]
[JsonSerializable(typeof(AccessToken))]
[JsonSerializable(typeof(AppInfo))]
[JsonSerializable(typeof(List<AppInfo>))]
[JsonSerializable(typeof(IList<AppInfo>))]
[JsonSerializable(typeof(ClientLogs))]
[JsonSerializable(typeof(List<ClientLogs>))]
[JsonSerializable(typeof(ClientLogException))]
[JsonSerializable(typeof(DummyDbModel))]
[JsonSerializable(typeof(ImportCounter))]
[JsonSerializable(typeof(InvitationPopupForm))]
[JsonSerializable(typeof(KnownUser))]
[JsonSerializable(typeof(List<KnownUser>))]
[JsonSerializable(typeof(NavigationItem))]
[JsonSerializable(typeof(OnlineState))]
[JsonSerializable(typeof(PrivateCacheData))]
[JsonSerializable(typeof(PublicCacheData))]
[JsonSerializable(typeof(ThemeSettings))]
public partial class ClientJsonContext : JsonSerializerContext;
