using Landeza.Client.SharedComponents.Models;
using Landeza.Client.SharedComponents.Models.Enums;
using Landeza.Client.SharedComponents.Models.LogsModels;
using Landeza.Client.SharedComponents.Models.User;
using System.Collections.Generic;
using System.Text.Json.Serialization;
using Microsoft.AspNetCore.Components.WebAssembly.Authentication;

namespace Landeza.Client.SharedComponents.Helpers;

// Metadata mode generates type metadata only, no fast-path serializers, so serialization goes
// through the converter pipeline but never needs runtime reflection. A model type not listed below
// cannot be saved or loaded through this context. List<T> and IList<T> are distinct entries
// because metadata is resolved by exact declared type. A collection typed some other way, such as
// IEnumerable<AppInfo>, would fail at runtime until it is added here.
[JsonSourceGenerationOptions(
	GenerationMode = JsonSourceGenerationMode.Metadata)]
[JsonSerializable(typeof(AccessToken), GenerationMode = JsonSourceGenerationMode.Metadata)]
[JsonSerializable(typeof(AppInfo), GenerationMode = JsonSourceGenerationMode.Metadata)]
[JsonSerializable(typeof(List<AppInfo>), GenerationMode = JsonSourceGenerationMode.Metadata)]
[JsonSerializable(typeof(IList<AppInfo>), GenerationMode = JsonSourceGenerationMode.Metadata)]
[JsonSerializable(typeof(ClientLogs), GenerationMode = JsonSourceGenerationMode.Metadata)]
[JsonSerializable(typeof(List<ClientLogs>), GenerationMode = JsonSourceGenerationMode.Metadata)]
[JsonSerializable(typeof(ClientLogException), GenerationMode = JsonSourceGenerationMode.Metadata)]
[JsonSerializable(typeof(DummyDbModel), GenerationMode = JsonSourceGenerationMode.Metadata)]
[JsonSerializable(typeof(ImportCounter), GenerationMode = JsonSourceGenerationMode.Metadata)]
[JsonSerializable(typeof(InvitationPopupForm), GenerationMode = JsonSourceGenerationMode.Metadata)]
[JsonSerializable(typeof(KnownUser), GenerationMode = JsonSourceGenerationMode.Metadata)]
[JsonSerializable(typeof(List<KnownUser>), GenerationMode = JsonSourceGenerationMode.Metadata)]
[JsonSerializable(typeof(NavigationItem), GenerationMode = JsonSourceGenerationMode.Metadata)]
[JsonSerializable(typeof(OnlineState), GenerationMode = JsonSourceGenerationMode.Metadata)]
[JsonSerializable(typeof(PrivateCacheData), GenerationMode = JsonSourceGenerationMode.Metadata)]
[JsonSerializable(typeof(PublicCacheData), GenerationMode = JsonSourceGenerationMode.Metadata)]
[JsonSerializable(typeof(ThemeSettings), GenerationMode = JsonSourceGenerationMode.Metadata)]
public partial class ClientJsonContext : JsonSerializerContext
{

}
