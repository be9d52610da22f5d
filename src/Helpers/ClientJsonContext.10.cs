#pragma warning disable
namespace Landeza.Client.SharedComponents.Helpers
{
    using System;
    using System.Text.Json;
    using System.Text.Json.Serialization;
    using System.Text.Json.Serialization.Metadata;
    [global::System.CodeDom.Compiler.GeneratedCodeAttribute("System.Text.Json.SourceGeneration", "10.0.15.2326")]
    [JsonSourceGenerationOptionsAttribute(GenerationMode = JsonSourceGenerationMode.Metadata)]
    [JsonSerializableAttribute(typeof(global::Microsoft.AspNetCore.Components.WebAssembly.Authentication.AccessToken))]
    [JsonSerializableAttribute(typeof(global::Landeza.Client.SharedComponents.Models.AppInfo))]
    [JsonSerializableAttribute(typeof(global::System.Collections.Generic.List<global::Landeza.Client.SharedComponents.Models.AppInfo>))]
    [JsonSerializableAttribute(typeof(global::System.Collections.Generic.IList<global::Landeza.Client.SharedComponents.Models.AppInfo>))]
    [JsonSerializableAttribute(typeof(global::Landeza.Client.SharedComponents.Models.LogsModels.ClientLogs))]
    [JsonSerializableAttribute(typeof(global::System.Collections.Generic.List<global::Landeza.Client.SharedComponents.Models.LogsModels.ClientLogs>))]
    [JsonSerializableAttribute(typeof(global::Landeza.Client.SharedComponents.Models.LogsModels.ClientLogException))]
    [JsonSerializableAttribute(typeof(global::Landeza.Client.SharedComponents.Models.DummyDbModel))]
    [JsonSerializableAttribute(typeof(global::Landeza.Client.SharedComponents.Models.ImportCounter))]
    [JsonSerializableAttribute(typeof(global::Landeza.Client.SharedComponents.Models.InvitationPopupForm))]
    [JsonSerializableAttribute(typeof(global::Landeza.Client.SharedComponents.Models.User.KnownUser))]
    [JsonSerializableAttribute(typeof(global::System.Collections.Generic.List<global::Landeza.Client.SharedComponents.Models.User.KnownUser>))]
    [JsonSerializableAttribute(typeof(global::Landeza.Client.SharedComponents.Models.NavigationItem))]
    [JsonSerializableAttribute(typeof(global::Landeza.Client.SharedComponents.Models.OnlineState))]
    [JsonSerializableAttribute(typeof(global::Landeza.Client.SharedComponents.Models.PrivateCacheData))]
    [JsonSerializableAttribute(typeof(global::Landeza.Client.SharedComponents.Models.PublicCacheData))]
    [JsonSerializableAttribute(typeof(global::Landeza.Client.SharedComponents.Models.ThemeSettings))]
    public partial class ClientJsonContext : JsonSerializerContext, IJsonTypeInfoResolver
    {
        public JsonTypeInfo<string> String => _String ??= (JsonTypeInfo<string>)Options.GetTypeInfo(typeof(string));
        private JsonTypeInfo<string> Create_String(JsonSerializerOptions options)
        {
            if (!TryGetTypeInfoForRuntimeCustomConverter<string>(options, out JsonTypeInfo<string> jsonTypeInfo))
            {
                jsonTypeInfo = JsonMetadataServices.CreateValueInfo<string>(options, JsonMetadataServices.StringConverter);
            }

            jsonTypeInfo.OriginatingResolver = this;
            return jsonTypeInfo;
        }

        public JsonTypeInfo<string[]> StringArray => _StringArray ??= (JsonTypeInfo<string[]>)Options.GetTypeInfo(typeof(string[]));
        private JsonTypeInfo<string[]> Create_StringArray(JsonSerializerOptions options)
        {
            if (!TryGetTypeInfoForRuntimeCustomConverter<string[]>(options, out JsonTypeInfo<string[]> jsonTypeInfo))
            {
                var collectionInfo = new JsonCollectionInfoValues<string[]>()
                {
                    ObjectCreator = default,
                    SerializeHandler = default,
                };

                jsonTypeInfo = JsonMetadataServices.CreateArrayInfo<string>(options, collectionInfo);
                jsonTypeInfo.NumberHandling = default;
            }

            jsonTypeInfo.OriginatingResolver = this;
            return jsonTypeInfo;
        }

        protected override JsonSerializerOptions GeneratedSerializerOptions { get; } = s_defaultOptions;
        private static readonly JsonSerializerOptions s_defaultOptions = new();

        public static ClientJsonContext Default { get; } = new(new JsonSerializerOptions(s_defaultOptions));

        /// <summary>
        /// Creates a new instance of <see cref="ClientJsonContext"/> without options.
        /// </summary>
        public ClientJsonContext() : base(null)
        {
        }

        /// <summary>
        /// Creates a new instance of <see cref="ClientJsonContext"/> using the provided <paramref name="options"/>.
        /// </summary>
        public ClientJsonContext(JsonSerializerOptions options) : base(options)
        {
        }

        private static bool TryGetTypeInfoForRuntimeCustomConverter<TJsonMetadataType>(JsonSerializerOptions options, out JsonTypeInfo<TJsonMetadataType> jsonTypeInfo)
        {
            JsonConverter converter = GetRuntimeConverterForType(typeof(TJsonMetadataType), options);
            if (converter != null)
            {
                jsonTypeInfo = JsonMetadataServices.CreateValueInfo<TJsonMetadataType>(options, converter);
                return true;
            }

            jsonTypeInfo = null;
            return false;
        }

        private static JsonConverter GetRuntimeConverterForType(Type type, JsonSerializerOptions options)
        {
            for (int i = 0; i < options.Converters.Count; i++)
            {
                JsonConverter? converter = options.Converters[i];
                if (converter?.CanConvert(type) == true)
                {
                    return ExpandConverter(type, converter, options, validateCanConvert: false);
                }
            }

            return null;
        }

        private static JsonConverter ExpandConverter(Type type, JsonConverter converter, JsonSerializerOptions options, bool validateCanConvert = true)
        {
            if (validateCanConvert && !converter.CanConvert(type))
            {
                throw new InvalidOperationException(string.Format("The converter '{0}' is not compatible with the type '{1}'.", converter.GetType(), type));
            }

            if (converter is JsonConverterFactory factory)
            {
                converter = factory.CreateConverter(type, options);
                if (converter is null || converter is JsonConverterFactory)
                {
                    throw new InvalidOperationException(string.Format("The converter '{0}' cannot return null or a JsonConverterFactory instance.", factory.GetType()));
                }
            }

            return converter;
        }

        /// <summary>
        /// Gets the <see cref="JsonTypeInfo"/> for the specified type if supported.
        /// </summary>
        public override JsonTypeInfo GetTypeInfo(Type type)
        {
            JsonTypeInfo? typeInfo;
            Options.TryGetTypeInfo(type, out typeInfo);
            return typeInfo;
        }

        JsonTypeInfo? IJsonTypeInfoResolver.GetTypeInfo(Type type, JsonSerializerOptions options)
        {
            if (type == typeof(bool))
            {
                return Create_Boolean(options);
            }

            if (type == typeof(global::BlazorZXingJs.MediaDeviceInfo))
            {
                return Create_MediaDeviceInfo(options);
            }

            if (type == typeof(global::Microsoft.AspNetCore.Components.WebAssembly.Authentication.AccessToken))
            {
                return Create_AccessToken(options);
            }

            if (type == typeof(global::Landeza.Client.SharedComponents.Models.AppInfo))
            {
                return Create_AppInfo(options);
            }

            if (type == typeof(global::Landeza.Client.SharedComponents.Models.DummyDbModel))
            {
                return Create_DummyDbModel(options);
            }

            if (type == typeof(global::Landeza.Client.SharedComponents.Models.Enums.AppsBaseTypeEnum))
            {
                return Create_AppsBaseTypeEnum(options);
            }

            if (type == typeof(global::Landeza.Client.SharedComponents.Models.Enums.AppsTypesFilterEnum))
            {
                return Create_AppsTypesFilterEnum(options);
            }

            if (type == typeof(global::Landeza.Client.SharedComponents.Models.ImportCounter))
            {
                return Create_ImportCounter(options);
            }

            if (type == typeof(global::Landeza.Client.SharedComponents.Models.InvitationPopupForm))
            {
                return Create_InvitationPopupForm(options);
            }

            if (type == typeof(global::Landeza.Client.SharedComponents.Models.LogsModels.ClientLogException))
            {
                return Create_ClientLogException(options);
            }

            if (type == typeof(global::Landeza.Client.SharedComponents.Models.LogsModels.ClientLogs))
            {
                return Create_ClientLogs(options);
            }

            if (type == typeof(global::Landeza.Client.SharedComponents.Models.NavigationItem))
            {
                return Create_NavigationItem(options);
            }

            if (type == typeof(global::Landeza.Client.SharedComponents.Models.OnlineState))
            {
                return Create_OnlineState(options);
            }

            if (type == typeof(global::Landeza.Client.SharedComponents.Models.PrivateCacheData))
            {
                return Create_PrivateCacheData(options);
            }

            if (type == typeof(global::Landeza.Client.SharedComponents.Models.PublicCacheData))
            {
                return Create_PublicCacheData(options);
            }

            if (type == typeof(global::Landeza.Client.SharedComponents.Models.ThemeSettings))
            {
                return Create_ThemeSettings(options);
            }

            if (type == typeof(global::Landeza.Client.SharedComponents.Models.User.KnownUser))
            {
                return Create_KnownUser(options);
            }

            if (type == typeof(global::Landeza.Shared.Data.ViewLanguage))
            {
                return Create_ViewLanguage(options);
            }

            if (type == typeof(global::Landeza.Shared.LogsModels.LogType))
            {
                return Create_LogType(options);
            }

            if (type == typeof(global::Landeza.Shared.User.UserForm))
            {
                return Create_UserForm(options);
            }

            if (type == typeof(global::System.Collections.Generic.IEnumerable<global::Landeza.Client.SharedComponents.Models.Enums.AppsTypesFilterEnum>))
            {
                return Create_IEnumerableAppsTypesFilterEnum(options);
            }

            if (type == typeof(global::System.Collections.Generic.IList<global::Landeza.Client.SharedComponents.Models.AppInfo>))
            {
                return Create_IListAppInfo(options);
            }

            if (type == typeof(global::System.Collections.Generic.IReadOnlyList<global::Landeza.Shared.LogsModels.LogType>))
            {
                return Create_IReadOnlyListLogType(options);
            }

            if (type == typeof(global::System.Collections.Generic.IReadOnlyList<string>))
            {
                return Create_IReadOnlyListString(options);
            }

            if (type == typeof(global::System.Collections.Generic.List<global::BlazorZXingJs.MediaDeviceInfo>))
            {
                return Create_ListMediaDeviceInfo(options);
            }

            if (type == typeof(global::System.Collections.Generic.List<global::Landeza.Client.SharedComponents.Models.AppInfo>))
            {
                return Create_ListAppInfo(options);
            }

            if (type == typeof(global::System.Collections.Generic.List<global::Landeza.Client.SharedComponents.Models.LogsModels.ClientLogs>))
            {
                return Create_ListClientLogs(options);
            }

            if (type == typeof(global::System.Collections.Generic.List<global::Landeza.Client.SharedComponents.Models.User.KnownUser>))
            {
                return Create_ListKnownUser(options);
            }

            if (type == typeof(global::System.Collections.Generic.List<global::Landeza.Shared.Data.ViewLanguage>))
            {
                return Create_ListViewLanguage(options);
            }

            if (type == typeof(global::System.Collections.Generic.List<string>))
            {
                return Create_ListString(options);
            }

            if (type == typeof(global::System.DateTime))
            {
                return Create_DateTime(options);
            }

            if (type == typeof(global::System.DateTimeOffset))
            {
                return Create_DateTimeOffset(options);
            }

            if (type == typeof(global::System.Guid))
            {
                return Create_Guid(options);
            }

            if (type == typeof(global::System.Guid?))
            {
                return Create_NullableGuid(options);
            }

            if (type == typeof(int))
            {
                return Create_Int32(options);
            }

            if (type == typeof(long))
            {
                return Create_Int64(options);
            }

            if (type == typeof(long?))
            {
                return Create_NullableInt64(options);
            }

            if (type == typeof(short))
            {
                return Create_Int16(options);
            }

            if (type == typeof(string))
            {
                return Create_String(options);
            }

            if (type == typeof(string[]))
            {
                return Create_StringArray(options);
            }

            return null;
        }
    }
}
