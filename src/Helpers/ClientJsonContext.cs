#nullable enable
#pragma warning disable CS0219 // Variable is assigned but its value is never used
#pragma warning disable CS8618 // Non-nullable field must contain a non-null value when exiting constructor.
namespace Landeza.Client.SharedComponents.Helpers
{
    using global::System;
    using global::System.Buffers;
    using global::System.Collections.Generic;
    using global::System.Diagnostics.CodeAnalysis;
    using global::System.Globalization;
    using global::System.IO;
    using global::System.Reflection;
    using global::System.Runtime.CompilerServices;
    using global::System.Text.Encodings.Web;
    using global::System.Text.Json;
    using global::System.Text.Json.Serialization;
    using global::System.Text.Json.Serialization.Converters;
    using global::System.Text.Json.Serialization.Metadata;

    // Metadata mode generates only contracts, not fast-path writers, so every SerializeHandler
    // below stays null and the serializer's converters do the writing.
    [JsonSourceGenerationOptions(GenerationMode = JsonSourceGenerationMode.Metadata)]
    [JsonSerializable(typeof(global::Microsoft.AspNetCore.Components.WebAssembly.Authentication.AccessToken))]
    [JsonSerializable(typeof(global::Landeza.Client.SharedComponents.Models.AppInfo))]
    [JsonSerializable(typeof(global::System.Collections.Generic.List<global::Landeza.Client.SharedComponents.Models.AppInfo>))]
    [JsonSerializable(typeof(global::System.Collections.Generic.IList<global::Landeza.Client.SharedComponents.Models.AppInfo>))]
    [JsonSerializable(typeof(global::Landeza.Client.SharedComponents.Models.LogsModels.ClientLogs))]
    [JsonSerializable(typeof(global::System.Collections.Generic.List<global::Landeza.Client.SharedComponents.Models.LogsModels.ClientLogs>))]
    [JsonSerializable(typeof(global::Landeza.Client.SharedComponents.Models.LogsModels.ClientLogException))]
    [JsonSerializable(typeof(global::Landeza.Client.SharedComponents.Models.DummyDbModel))]
    [JsonSerializable(typeof(global::Landeza.Client.SharedComponents.Models.ImportCounter))]
    [JsonSerializable(typeof(global::Landeza.Client.SharedComponents.Models.InvitationPopupForm))]
    [JsonSerializable(typeof(global::Landeza.Client.SharedComponents.Models.User.KnownUser))]
    [JsonSerializable(typeof(global::System.Collections.Generic.List<global::Landeza.Client.SharedComponents.Models.User.KnownUser>))]
    [JsonSerializable(typeof(global::Landeza.Client.SharedComponents.Models.NavigationItem))]
    [JsonSerializable(typeof(global::Landeza.Client.SharedComponents.Models.OnlineState))]
    [JsonSerializable(typeof(global::Landeza.Client.SharedComponents.Models.PrivateCacheData))]
    [JsonSerializable(typeof(global::Landeza.Client.SharedComponents.Models.PublicCacheData))]
    [JsonSerializable(typeof(global::Landeza.Client.SharedComponents.Models.ThemeSettings))]
    [global::System.CodeDom.Compiler.GeneratedCode("System.Text.Json.SourceGeneration", "10.0.15.2326")]
    public partial class ClientJsonContext : JsonSerializerContext, IJsonTypeInfoResolver
    {
        // Each field caches a resolved contract for one type and starts null until its property
        // getter is first read.
        private JsonTypeInfo<bool>? _Boolean;
        private JsonTypeInfo<global::BlazorZXingJs.MediaDeviceInfo>? _MediaDeviceInfo;
        private JsonTypeInfo<global::Microsoft.AspNetCore.Components.WebAssembly.Authentication.AccessToken>? _AccessToken;
        private JsonTypeInfo<global::Landeza.Client.SharedComponents.Models.AppInfo>? _AppInfo;
        private JsonTypeInfo<global::Landeza.Client.SharedComponents.Models.DummyDbModel>? _DummyDbModel;
        private JsonTypeInfo<global::Landeza.Client.SharedComponents.Models.Enums.AppsBaseTypeEnum>? _AppsBaseTypeEnum;
        private JsonTypeInfo<global::Landeza.Client.SharedComponents.Models.Enums.AppsTypesFilterEnum>? _AppsTypesFilterEnum;
        private JsonTypeInfo<global::Landeza.Client.SharedComponents.Models.ImportCounter>? _ImportCounter;
        private JsonTypeInfo<global::Landeza.Client.SharedComponents.Models.InvitationPopupForm>? _InvitationPopupForm;
        private JsonTypeInfo<global::Landeza.Client.SharedComponents.Models.LogsModels.ClientLogException>? _ClientLogException;
        private JsonTypeInfo<global::Landeza.Client.SharedComponents.Models.LogsModels.ClientLogs>? _ClientLogs;
        private JsonTypeInfo<global::Landeza.Client.SharedComponents.Models.NavigationItem>? _NavigationItem;
        private JsonTypeInfo<global::Landeza.Client.SharedComponents.Models.OnlineState>? _OnlineState;
        private JsonTypeInfo<global::Landeza.Client.SharedComponents.Models.PrivateCacheData>? _PrivateCacheData;
        private JsonTypeInfo<global::Landeza.Client.SharedComponents.Models.PublicCacheData>? _PublicCacheData;
        private JsonTypeInfo<global::Landeza.Client.SharedComponents.Models.ThemeSettings>? _ThemeSettings;
        private JsonTypeInfo<global::Landeza.Client.SharedComponents.Models.User.KnownUser>? _KnownUser;
        private JsonTypeInfo<global::Landeza.Shared.Data.ViewLanguage>? _ViewLanguage;
        private JsonTypeInfo<global::Landeza.Shared.LogsModels.LogType>? _LogType;
        private JsonTypeInfo<global::Landeza.Shared.User.UserForm>? _UserForm;
        private JsonTypeInfo<global::System.Collections.Generic.IEnumerable<global::Landeza.Client.SharedComponents.Models.Enums.AppsTypesFilterEnum>>? _IEnumerableAppsTypesFilterEnum;
        private JsonTypeInfo<global::System.Collections.Generic.IList<global::Landeza.Client.SharedComponents.Models.AppInfo>>? _IListAppInfo;
        private JsonTypeInfo<global::System.Collections.Generic.IReadOnlyList<global::Landeza.Shared.LogsModels.LogType>>? _IReadOnlyListLogType;
        private JsonTypeInfo<global::System.Collections.Generic.IReadOnlyList<string>>? _IReadOnlyListString;
        private JsonTypeInfo<global::System.Collections.Generic.List<global::BlazorZXingJs.MediaDeviceInfo>>? _ListMediaDeviceInfo;
        private JsonTypeInfo<global::System.Collections.Generic.List<global::Landeza.Client.SharedComponents.Models.AppInfo>>? _ListAppInfo;
        private JsonTypeInfo<global::System.Collections.Generic.List<global::Landeza.Client.SharedComponents.Models.LogsModels.ClientLogs>>? _ListClientLogs;
        private JsonTypeInfo<global::System.Collections.Generic.List<global::Landeza.Client.SharedComponents.Models.User.KnownUser>>? _ListKnownUser;
        private JsonTypeInfo<global::System.Collections.Generic.List<global::Landeza.Shared.Data.ViewLanguage>>? _ListViewLanguage;
        private JsonTypeInfo<global::System.Collections.Generic.List<string>>? _ListString;
        private JsonTypeInfo<global::System.DateTime>? _DateTime;
        private JsonTypeInfo<global::System.DateTimeOffset>? _DateTimeOffset;
        private JsonTypeInfo<global::System.Guid>? _Guid;
        private JsonTypeInfo<global::System.Guid?>? _NullableGuid;
        private JsonTypeInfo<int>? _Int32;
        private JsonTypeInfo<long>? _Int64;
        private JsonTypeInfo<long?>? _NullableInt64;
        private JsonTypeInfo<short>? _Int16;
        private JsonTypeInfo<string>? _String;
        private JsonTypeInfo<string[]>? _StringArray;

        // These flags also match non-public members, so the reflection lookups below still find
        // the declared constructor or property when it is not public.
        private const global::System.Reflection.BindingFlags InstanceMemberBindingFlags =
            global::System.Reflection.BindingFlags.Instance |
            global::System.Reflection.BindingFlags.Public |
            global::System.Reflection.BindingFlags.NonPublic;

        /// <summary>
        /// Defines the source generated JSON serialization contract metadata for a given type.
        /// </summary>
        public JsonTypeInfo<bool> Boolean
        {
            // The lookup runs only on first access. Two threads racing here each call
            // Options.GetTypeInfo, and the last assignment wins.
            get => _Boolean ?? (_Boolean = (JsonTypeInfo<bool>)Options.GetTypeInfo(typeof(bool)));
        }

        // Builds the contract for bool from the built-in converter, unless a runtime converter
        // takes precedence.
        private JsonTypeInfo<bool> Create_Boolean(JsonSerializerOptions options)
        {
            // A converter for bool registered on the options at runtime overrides the generated
            // metadata, so it is checked first.
            if (!TryGetTypeInfoForRuntimeCustomConverter<bool>(options, out JsonTypeInfo<bool> jsonTypeInfo))
            {
                jsonTypeInfo = JsonMetadataServices.CreateValueInfo<bool>(options, JsonMetadataServices.BooleanConverter);
            }

            // Records this context as the source of the contract, whichever branch produced it.
            jsonTypeInfo.OriginatingResolver = this;
            return jsonTypeInfo;
        }

        /// <summary>
        /// Defines the source generated JSON serialization contract metadata for a given type.
        /// </summary>
        public JsonTypeInfo<global::BlazorZXingJs.MediaDeviceInfo> MediaDeviceInfo
        {
            get => _MediaDeviceInfo ?? (_MediaDeviceInfo = (JsonTypeInfo<global::BlazorZXingJs.MediaDeviceInfo>)Options.GetTypeInfo(typeof(global::BlazorZXingJs.MediaDeviceInfo)));
        }

        // Builds the contract for MediaDeviceInfo. It uses the parameterless constructor and two
        // settable string properties.
        private JsonTypeInfo<global::BlazorZXingJs.MediaDeviceInfo> Create_MediaDeviceInfo(JsonSerializerOptions options)
        {
            // A converter for this type registered on the options at runtime replaces the
            // generated object metadata.
            if (!TryGetTypeInfoForRuntimeCustomConverter<global::BlazorZXingJs.MediaDeviceInfo>(options, out JsonTypeInfo<global::BlazorZXingJs.MediaDeviceInfo> jsonTypeInfo))
            {
                // Deserialization needs a parameterless constructor because no parameterized
                // creator or constructor parameter metadata is supplied.
                JsonObjectInfoValues<global::BlazorZXingJs.MediaDeviceInfo> objectInfo = new()
                {
                    ObjectCreator = static () => new global::BlazorZXingJs.MediaDeviceInfo(),
                    ObjectWithParameterizedConstructorCreator = null,
                    PropertyMetadataInitializer = _ => MediaDeviceInfoPropInit(options),
                    ConstructorParameterMetadataInitializer = null,
                    ConstructorAttributeProviderFactory = static () => typeof(global::BlazorZXingJs.MediaDeviceInfo).GetConstructor(InstanceMemberBindingFlags, binder: null, global::System.Array.Empty<global::System.Type>(), modifiers: null),
                    SerializeHandler = null,
                };

                // Property metadata is not built here. It is created later through
                // PropertyMetadataInitializer, using the same options.
                jsonTypeInfo = JsonMetadataServices.CreateObjectInfo<global::BlazorZXingJs.MediaDeviceInfo>(options, objectInfo);
                // Null means no type-level override, so number handling follows the options.
                jsonTypeInfo.NumberHandling = null;
            }

            jsonTypeInfo.OriginatingResolver = this;
            return jsonTypeInfo;
        }

        // The array length must equal the number of properties filled in below. Adding a property
        // means changing the size and the next free index together.
        private static JsonPropertyInfo[] MediaDeviceInfoPropInit(JsonSerializerOptions options)
        {
            // The array order is the order in which properties are written to JSON: DeviceId
            // first, then Label.
            var properties = new JsonPropertyInfo[2];

            var info0 = new JsonPropertyInfoValues<string?>
            {
                IsProperty = true,
                IsPublic = true,
                IsVirtual = false,
                DeclaringType = typeof(global::BlazorZXingJs.MediaDeviceInfo),
                Converter = null,
                Getter = static (obj) => ((global::BlazorZXingJs.MediaDeviceInfo)obj).DeviceId,
                Setter = static (obj, value) => ((global::BlazorZXingJs.MediaDeviceInfo)obj).DeviceId = value!,
                IgnoreCondition = null,
                HasJsonInclude = false,
                IsExtensionData = false,
                NumberHandling = null,
                PropertyName = "DeviceId",
                JsonPropertyName = null,
                AttributeProviderFactory = static () => typeof(global::BlazorZXingJs.MediaDeviceInfo).GetProperty("DeviceId", InstanceMemberBindingFlags, binder: null, typeof(string), global::System.Array.Empty<global::System.Type>(), modifiers: null),
            };
            // PropertyName is also the JSON name, because JsonPropertyName is null and no naming
            // policy override is given here.
            properties[0] = JsonMetadataServices.CreatePropertyInfo<string?>(options, info0);
            // Marks DeviceId as non-nullable for reading and writing. When the options respect
            // nullable annotations, a null value here is rejected instead of passed through.
            properties[0].IsGetNullable = false;
            properties[0].IsSetNullable = false;
            var info1 = new JsonPropertyInfoValues<string?>
            {
                IsProperty = true,
                IsPublic = true,
                IsVirtual = false,
                DeclaringType = typeof(global::BlazorZXingJs.MediaDeviceInfo),
                Converter = null,
                Getter = static (obj) => ((global::BlazorZXingJs.MediaDeviceInfo)obj).Label,
                Setter = static (obj, value) => ((global::BlazorZXingJs.MediaDeviceInfo)obj).Label = value!,
                IgnoreCondition = null,
                HasJsonInclude = false,
                IsExtensionData = false,
                NumberHandling = null,
                PropertyName = "Label",
                JsonPropertyName = null,
                AttributeProviderFactory = static () => typeof(global::BlazorZXingJs.MediaDeviceInfo).GetProperty("Label", InstanceMemberBindingFlags, binder: null, typeof(string), global::System.Array.Empty<global::System.Type>(), modifiers: null),
            };
            properties[1] = JsonMetadataServices.CreatePropertyInfo<string?>(options, info1);
            // Label carries the same non-nullable marking as DeviceId.
            properties[1].IsGetNullable = false;
            properties[1].IsSetNullable = false;
            return properties;
        }

        /// <summary>
        /// Defines the source generated JSON serialization contract metadata for a given type.
        /// </summary>
        public JsonTypeInfo<global::Microsoft.AspNetCore.Components.WebAssembly.Authentication.AccessToken> AccessToken
        {
            get => _AccessToken ?? (_AccessToken = (JsonTypeInfo<global::Microsoft.AspNetCore.Components.WebAssembly.Authentication.AccessToken>)Options.GetTypeInfo(typeof(global::Microsoft.AspNetCore.Components.WebAssembly.Authentication.AccessToken)));
        }

        // Builds the contract for AccessToken: GrantedScopes, Expires and Value, set through the
        // parameterless constructor.
        private JsonTypeInfo<global::Microsoft.AspNetCore.Components.WebAssembly.Authentication.AccessToken> Create_AccessToken(JsonSerializerOptions options)
        {
            // A converter for AccessToken registered on the options at runtime takes precedence
            // over this metadata.
            if (!TryGetTypeInfoForRuntimeCustomConverter<global::Microsoft.AspNetCore.Components.WebAssembly.Authentication.AccessToken>(options, out JsonTypeInfo<global::Microsoft.AspNetCore.Components.WebAssembly.Authentication.AccessToken> jsonTypeInfo))
            {
                JsonObjectInfoValues<global::Microsoft.AspNetCore.Components.WebAssembly.Authentication.AccessToken> objectInfo = new()
                {
                    ObjectCreator = static () => new global::Microsoft.AspNetCore.Components.WebAssembly.Authentication.AccessToken(),
                    ObjectWithParameterizedConstructorCreator = null,
                    PropertyMetadataInitializer = _ => AccessTokenPropInit(options),
                    ConstructorParameterMetadataInitializer = null,
                    ConstructorAttributeProviderFactory = static () => typeof(global::Microsoft.AspNetCore.Components.WebAssembly.Authentication.AccessToken).GetConstructor(InstanceMemberBindingFlags, binder: null, global::System.Array.Empty<global::System.Type>(), modifiers: null),
                    SerializeHandler = null,
                };

                // The three property contracts come from AccessTokenPropInit and are created
                // lazily on first use.
                jsonTypeInfo = JsonMetadataServices.CreateObjectInfo<global::Microsoft.AspNetCore.Components.WebAssembly.Authentication.AccessToken>(options, objectInfo);
                // Number handling is left to the options.
                jsonTypeInfo.NumberHandling = null;
            }

            jsonTypeInfo.OriginatingResolver = this;
            return jsonTypeInfo;
        }

        // Three slots, in the JSON write order GrantedScopes, Expires, Value. The size and indices
        // must stay in step.
        private static JsonPropertyInfo[] AccessTokenPropInit(JsonSerializerOptions options)
        {
            var properties = new JsonPropertyInfo[3];

            var info0 = new JsonPropertyInfoValues<global::System.Collections.Generic.IReadOnlyList<string>>
            {
                // GrantedScopes is declared as IReadOnlyList<string>, so the element contract
                // comes from the IReadOnlyList<string> entry in this context.
                IsProperty = true,
                IsPublic = true,
                IsVirtual = false,
                DeclaringType = typeof(global::Microsoft.AspNetCore.Components.WebAssembly.Authentication.AccessToken),
                Converter = null,
                Getter = static (obj) => ((global::Microsoft.AspNetCore.Components.WebAssembly.Authentication.AccessToken)obj).GrantedScopes,
                Setter = static (obj, value) => ((global::Microsoft.AspNetCore.Components.WebAssembly.Authentication.AccessToken)obj).GrantedScopes = value!,
                IgnoreCondition = null,
                HasJsonInclude = false,
                IsExtensionData = false,
                NumberHandling = null,
                PropertyName = "GrantedScopes",
                JsonPropertyName = null,
                AttributeProviderFactory = static () => typeof(global::Microsoft.AspNetCore.Components.WebAssembly.Authentication.AccessToken).GetProperty("GrantedScopes", InstanceMemberBindingFlags, binder: null, typeof(global::System.Collections.Generic.IReadOnlyList<string>), global::System.Array.Empty<global::System.Type>(), modifiers: null),
            };
            // GrantedScopes is non-nullable in both directions. With nullable annotations
            // respected, a JSON null for it is rejected.
            properties[0] = JsonMetadataServices.CreatePropertyInfo<global::System.Collections.Generic.IReadOnlyList<string>>(options, info0);
            properties[0].IsGetNullable = false;
            properties[0].IsSetNullable = false;
            var info1 = new JsonPropertyInfoValues<global::System.DateTimeOffset>
            {
                // Expires is a DateTimeOffset value type and can never be null, so no nullability
                // flags are set after it.
                IsProperty = true,
                IsPublic = true,
                IsVirtual = false,
                DeclaringType = typeof(global::Microsoft.AspNetCore.Components.WebAssembly.Authentication.AccessToken),
                Converter = null,
                Getter = static (obj) => ((global::Microsoft.AspNetCore.Components.WebAssembly.Authentication.AccessToken)obj).Expires,
                Setter = static (obj, value) => ((global::Microsoft.AspNetCore.Components.WebAssembly.Authentication.AccessToken)obj).Expires = value!,
                IgnoreCondition = null,
                HasJsonInclude = false,
                IsExtensionData = false,
                NumberHandling = null,
                PropertyName = "Expires",
                JsonPropertyName = null,
                AttributeProviderFactory = static () => typeof(global::Microsoft.AspNetCore.Components.WebAssembly.Authentication.AccessToken).GetProperty("Expires", InstanceMemberBindingFlags, binder: null, typeof(global::System.DateTimeOffset), global::System.Array.Empty<global::System.Type>(), modifiers: null),
            };
            // The slot index must match the declared order. Index 1 sits between GrantedScopes and
            // Value.
            properties[1] = JsonMetadataServices.CreatePropertyInfo<global::System.DateTimeOffset>(options, info1);
            var info2 = new JsonPropertyInfoValues<string?>
            {
                IsProperty = true,
                IsPublic = true,
                IsVirtual = false,
                DeclaringType = typeof(global::Microsoft.AspNetCore.Components.WebAssembly.Authentication.AccessToken),
                Converter = null,
                Getter = static (obj) => ((global::Microsoft.AspNetCore.Components.WebAssembly.Authentication.AccessToken)obj).Value,
                Setter = static (obj, value) => ((global::Microsoft.AspNetCore.Components.WebAssembly.Authentication.AccessToken)obj).Value = value!,
                IgnoreCondition = null,
                HasJsonInclude = false,
                IsExtensionData = false,
                NumberHandling = null,
                PropertyName = "Value",
                JsonPropertyName = null,
                AttributeProviderFactory = static () => typeof(global::Microsoft.AspNetCore.Components.WebAssembly.Authentication.AccessToken).GetProperty("Value", InstanceMemberBindingFlags, binder: null, typeof(string), global::System.Array.Empty<global::System.Type>(), modifiers: null),
            };
            // Value is declared with a nullable string type argument, but the flags below still
            // mark it non-nullable for annotation enforcement.
            properties[2] = JsonMetadataServices.CreatePropertyInfo<string?>(options, info2);
            properties[2].IsGetNullable = false;
            properties[2].IsSetNullable = false;
            return properties;
        }

        /// <summary>
        /// Defines the source generated JSON serialization contract metadata for a given type.
        /// </summary>
        public JsonTypeInfo<global::Landeza.Client.SharedComponents.Models.AppInfo> AppInfo
        {
            // Cached on first read, the same as the other contract properties.
            get => _AppInfo ?? (_AppInfo = (JsonTypeInfo<global::Landeza.Client.SharedComponents.Models.AppInfo>)Options.GetTypeInfo(typeof(global::Landeza.Client.SharedComponents.Models.AppInfo)));
        }

        // Builds the contract for AppInfo, set through its parameterless constructor. Its
        // properties come from AppInfoPropInit.
        private JsonTypeInfo<global::Landeza.Client.SharedComponents.Models.AppInfo> Create_AppInfo(JsonSerializerOptions options)
        {
            // A converter for AppInfo registered on the options at runtime replaces the generated
            // metadata. This also applies inside List<AppInfo> and IList<AppInfo>.
            if (!TryGetTypeInfoForRuntimeCustomConverter<global::Landeza.Client.SharedComponents.Models.AppInfo>(options, out JsonTypeInfo<global::Landeza.Client.SharedComponents.Models.AppInfo> jsonTypeInfo))
            {
                JsonObjectInfoValues<global::Landeza.Client.SharedComponents.Models.AppInfo> objectInfo = new()
                {
                    ObjectCreator = static () => new global::Landeza.Client.SharedComponents.Models.AppInfo(),
                    ObjectWithParameterizedConstructorCreator = null,
                    PropertyMetadataInitializer = _ => AppInfoPropInit(options),
                    ConstructorParameterMetadataInitializer = null,
                    ConstructorAttributeProviderFactory = static () => typeof(global::Landeza.Client.SharedComponents.Models.AppInfo).GetConstructor(InstanceMemberBindingFlags, binder: null, global::System.Array.Empty<global::System.Type>(), modifiers: null),
                    SerializeHandler = null,
                };

                // The list contracts for AppInfo resolve their element type from the same options,
                // so they use this contract for each element.
                jsonTypeInfo = JsonMetadataServices.CreateObjectInfo<global::Landeza.Client.SharedComponents.Models.AppInfo>(options, objectInfo);
                // Number handling for AppInfo properties follows the options unless a property
                // sets its own.
                jsonTypeInfo.NumberHandling = null;
            }

            // Tags the contract with this context, whether it was generated here or taken from a
            // runtime converter.
            jsonTypeInfo.OriginatingResolver = this;
            return jsonTypeInfo;
        }
    }
}
