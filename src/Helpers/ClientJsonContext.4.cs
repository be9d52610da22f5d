#pragma warning disable CS0219 // Variable is assigned but its value is never used
#pragma warning disable IDE0060 // Remove unused parameter

namespace Landeza.Client.SharedComponents.Helpers;
using System;
using System.Text.Json;
using System.Text.Json.Serialization;
using System.Text.Json.Serialization.Metadata;
using Microsoft.AspNetCore.Components.WebAssembly.Authentication;
using Landeza.Client.SharedComponents.Models;
using Landeza.Client.SharedComponents.Models.LogsModels;
using Landeza.Client.SharedComponents.Models.User;

public partial class ClientJsonContext : JsonSerializerContext, IJsonTypeInfoResolver
{
    /// <summary>
    /// Builds the eight property descriptors for ClientLogException. The JSON layer creates the
    /// descriptors once per options instance and caches them with that instance's metadata, so
    /// changing this method affects every later serialize and deserialize call.
    /// </summary>
    private static JsonPropertyInfo[] ClientLogExceptionPropInit(JsonSerializerOptions options)
    {
        // The array length must equal the number of entries filled below, because an unfilled slot
        // stays null. Slot order sets the order in which properties are written: Type first and
        // InnerExceptionMessage last.
        var props = new JsonPropertyInfo[8];
        var info0 = new JsonPropertyInfoValues<string>
        {
            IsProperty = true,
            IsPublic = true,
            IsVirtual = false,
            DeclaringType = typeof(global::Landeza.Client.SharedComponents.Models.LogsModels.ClientLogException),
            Converter = null,
            Getter = static obj => ((global::Landeza.Client.SharedComponents.Models.LogsModels.ClientLogException)obj).Type,
            Setter = static (obj, value) => ((global::Landeza.Client.SharedComponents.Models.LogsModels.ClientLogException)obj).Type = value!,
            IgnoreCondition = null,
            HasJsonInclude = false,
            IsExtensionData = false,
            NumberHandling = null,
            PropertyName = "Type",
            JsonPropertyName = null,
            AttributeProviderFactory = static () => typeof(global::Landeza.Client.SharedComponents.Models.LogsModels.ClientLogException).GetProperty("Type", global::System.Reflection.BindingFlags.Public | global::System.Reflection.BindingFlags.NonPublic | global::System.Reflection.BindingFlags.Instance, null, typeof(string), global::System.Array.Empty<global::System.Type>(), null)!,
        };
        // CreatePropertyInfo binds each descriptor to these options. A descriptor built for one
        // options instance must not be reused with another.
        props[0] = JsonMetadataServices.CreatePropertyInfo(options, info0);
        var info1 = new JsonPropertyInfoValues<string>
        {
            IsProperty = true,
            IsPublic = true,
            IsVirtual = false,
            DeclaringType = typeof(global::Landeza.Client.SharedComponents.Models.LogsModels.ClientLogException),
            Converter = null,
            Getter = static obj => ((global::Landeza.Client.SharedComponents.Models.LogsModels.ClientLogException)obj).HelpLink,
            Setter = static (obj, value) => ((global::Landeza.Client.SharedComponents.Models.LogsModels.ClientLogException)obj).HelpLink = value!,
            IgnoreCondition = null,
            HasJsonInclude = false,
            IsExtensionData = false,
            NumberHandling = null,
            PropertyName = "HelpLink",
            JsonPropertyName = null,
            AttributeProviderFactory = static () => typeof(global::Landeza.Client.SharedComponents.Models.LogsModels.ClientLogException).GetProperty("HelpLink", global::System.Reflection.BindingFlags.Public | global::System.Reflection.BindingFlags.NonPublic | global::System.Reflection.BindingFlags.Instance, null, typeof(string), global::System.Array.Empty<global::System.Type>(), null)!,
        };
        props[1] = JsonMetadataServices.CreatePropertyInfo(options, info1);
        // The type passed to GetProperty must match the property's declared type exactly.
        // Otherwise the lookup returns null, and the trailing ! hides that, so attribute-based
        // features silently see no attributes.
        var info2 = new JsonPropertyInfoValues<string>
        {
            IsProperty = true,
            IsPublic = true,
            IsVirtual = false,
            DeclaringType = typeof(global::Landeza.Client.SharedComponents.Models.LogsModels.ClientLogException),
            Converter = null,
            Getter = static obj => ((global::Landeza.Client.SharedComponents.Models.LogsModels.ClientLogException)obj).HResult,
            Setter = static (obj, value) => ((global::Landeza.Client.SharedComponents.Models.LogsModels.ClientLogException)obj).HResult = value!,
            IgnoreCondition = null,
            HasJsonInclude = false,
            IsExtensionData = false,
            NumberHandling = null,
            PropertyName = "HResult",
            JsonPropertyName = null,
            AttributeProviderFactory = static () => typeof(global::Landeza.Client.SharedComponents.Models.LogsModels.ClientLogException).GetProperty("HResult", global::System.Reflection.BindingFlags.Public | global::System.Reflection.BindingFlags.NonPublic | global::System.Reflection.BindingFlags.Instance, null, typeof(string), global::System.Array.Empty<global::System.Type>(), null)!,
        };
        props[2] = JsonMetadataServices.CreatePropertyInfo(options, info2);
        var info3 = new JsonPropertyInfoValues<string>
        {
            IsProperty = true,
            IsPublic = true,
            IsVirtual = false,
            DeclaringType = typeof(global::Landeza.Client.SharedComponents.Models.LogsModels.ClientLogException),
            Converter = null,
            Getter = static obj => ((global::Landeza.Client.SharedComponents.Models.LogsModels.ClientLogException)obj).Source,
            Setter = static (obj, value) => ((global::Landeza.Client.SharedComponents.Models.LogsModels.ClientLogException)obj).Source = value!,
            IgnoreCondition = null,
            HasJsonInclude = false,
            IsExtensionData = false,
            NumberHandling = null,
            PropertyName = "Source",
            JsonPropertyName = null,
            AttributeProviderFactory = static () => typeof(global::Landeza.Client.SharedComponents.Models.LogsModels.ClientLogException).GetProperty("Source", global::System.Reflection.BindingFlags.Public | global::System.Reflection.BindingFlags.NonPublic | global::System.Reflection.BindingFlags.Instance, null, typeof(string), global::System.Array.Empty<global::System.Type>(), null)!,
        };
        props[3] = JsonMetadataServices.CreatePropertyInfo(options, info3);
        var info4 = new JsonPropertyInfoValues<string>
        {
            IsProperty = true,
            IsPublic = true,
            IsVirtual = false,
            DeclaringType = typeof(global::Landeza.Client.SharedComponents.Models.LogsModels.ClientLogException),
            Converter = null,
            Getter = static obj => ((global::Landeza.Client.SharedComponents.Models.LogsModels.ClientLogException)obj).StackTrace,
            Setter = static (obj, value) => ((global::Landeza.Client.SharedComponents.Models.LogsModels.ClientLogException)obj).StackTrace = value!,
            IgnoreCondition = null,
            HasJsonInclude = false,
            IsExtensionData = false,
            NumberHandling = null,
            PropertyName = "StackTrace",
            JsonPropertyName = null,
            AttributeProviderFactory = static () => typeof(global::Landeza.Client.SharedComponents.Models.LogsModels.ClientLogException).GetProperty("StackTrace", global::System.Reflection.BindingFlags.Public | global::System.Reflection.BindingFlags.NonPublic | global::System.Reflection.BindingFlags.Instance, null, typeof(string), global::System.Array.Empty<global::System.Type>(), null)!,
        };
        props[4] = JsonMetadataServices.CreatePropertyInfo(options, info4);
        var info5 = new JsonPropertyInfoValues<string>
        {
            IsProperty = true,
            IsPublic = true,
            IsVirtual = false,
            DeclaringType = typeof(global::Landeza.Client.SharedComponents.Models.LogsModels.ClientLogException),
            Converter = null,
            Getter = static obj => ((global::Landeza.Client.SharedComponents.Models.LogsModels.ClientLogException)obj).TargetSiteName,
            Setter = static (obj, value) => ((global::Landeza.Client.SharedComponents.Models.LogsModels.ClientLogException)obj).TargetSiteName = value!,
            IgnoreCondition = null,
            HasJsonInclude = false,
            IsExtensionData = false,
            NumberHandling = null,
            PropertyName = "TargetSiteName",
            JsonPropertyName = null,
            AttributeProviderFactory = static () => typeof(global::Landeza.Client.SharedComponents.Models.LogsModels.ClientLogException).GetProperty("TargetSiteName", global::System.Reflection.BindingFlags.Public | global::System.Reflection.BindingFlags.NonPublic | global::System.Reflection.BindingFlags.Instance, null, typeof(string), global::System.Array.Empty<global::System.Type>(), null)!,
        };
        props[5] = JsonMetadataServices.CreatePropertyInfo(options, info5);
        var info6 = new JsonPropertyInfoValues<string>
        {
            IsProperty = true,
            IsPublic = true,
            IsVirtual = false,
            DeclaringType = typeof(global::Landeza.Client.SharedComponents.Models.LogsModels.ClientLogException),
            Converter = null,
            Getter = static obj => ((global::Landeza.Client.SharedComponents.Models.LogsModels.ClientLogException)obj).Message,
            Setter = static (obj, value) => ((global::Landeza.Client.SharedComponents.Models.LogsModels.ClientLogException)obj).Message = value!,
            IgnoreCondition = null,
            HasJsonInclude = false,
            IsExtensionData = false,
            NumberHandling = null,
            PropertyName = "Message",
            JsonPropertyName = null,
            AttributeProviderFactory = static () => typeof(global::Landeza.Client.SharedComponents.Models.LogsModels.ClientLogException).GetProperty("Message", global::System.Reflection.BindingFlags.Public | global::System.Reflection.BindingFlags.NonPublic | global::System.Reflection.BindingFlags.Instance, null, typeof(string), global::System.Array.Empty<global::System.Type>(), null)!,
        };
        props[6] = JsonMetadataServices.CreatePropertyInfo(options, info6);
        var info7 = new JsonPropertyInfoValues<string>
        {
            IsProperty = true,
            IsPublic = true,
            IsVirtual = false,
            DeclaringType = typeof(global::Landeza.Client.SharedComponents.Models.LogsModels.ClientLogException),
            Converter = null,
            Getter = static obj => ((global::Landeza.Client.SharedComponents.Models.LogsModels.ClientLogException)obj).InnerExceptionMessage,
            Setter = static (obj, value) => ((global::Landeza.Client.SharedComponents.Models.LogsModels.ClientLogException)obj).InnerExceptionMessage = value!,
            IgnoreCondition = null,
            HasJsonInclude = false,
            IsExtensionData = false,
            NumberHandling = null,
            PropertyName = "InnerExceptionMessage",
            JsonPropertyName = null,
            AttributeProviderFactory = static () => typeof(global::Landeza.Client.SharedComponents.Models.LogsModels.ClientLogException).GetProperty("InnerExceptionMessage", global::System.Reflection.BindingFlags.Public | global::System.Reflection.BindingFlags.NonPublic | global::System.Reflection.BindingFlags.Instance, null, typeof(string), global::System.Array.Empty<global::System.Type>(), null)!,
        };
        props[7] = JsonMetadataServices.CreatePropertyInfo(options, info7);
        return props;
    }
    /// <summary>
    /// The first access resolves through Options so the full resolver chain, including any custom
    /// converter, decides the result. The ??= then caches it on this instance, so later changes
    /// cannot affect this property. The cast holds because GetTypeInfo returns metadata for exactly
    /// the requested type.
    /// </summary>
    public JsonTypeInfo<global::Landeza.Client.SharedComponents.Models.LogsModels.ClientLogs> ClientLogs => this._ClientLogs ??= (JsonTypeInfo<global::Landeza.Client.SharedComponents.Models.LogsModels.ClientLogs>)Options.GetTypeInfo(typeof(global::Landeza.Client.SharedComponents.Models.LogsModels.ClientLogs));
    private JsonTypeInfo<global::Landeza.Client.SharedComponents.Models.LogsModels.ClientLogs> Create_ClientLogs(JsonSerializerOptions options)
    {
        // If the options already carry a converter for ClientLogs, that converter's metadata wins
        // and the object metadata below is never built. This keeps a converter added at startup
        // from being bypassed by this context.
        if (!TryGetTypeInfoForRuntimeCustomConverter<global::Landeza.Client.SharedComponents.Models.LogsModels.ClientLogs>(options, out JsonTypeInfo<global::Landeza.Client.SharedComponents.Models.LogsModels.ClientLogs> jsonTypeInfo))
        {
            var objectInfo = new JsonObjectInfoValues<global::Landeza.Client.SharedComponents.Models.LogsModels.ClientLogs>
            {
                // Deserialization always calls the public parameterless constructor first and then
                // assigns each property through its setter. Any default set in the constructor
                // survives for keys missing from the JSON.
                ObjectCreator = static () => new global::Landeza.Client.SharedComponents.Models.LogsModels.ClientLogs(),
                ObjectWithParameterizedConstructorCreator = null,
                PropertyMetadataInitializer = _ => ClientLogsPropInit(options),
                ConstructorParameterMetadataInitializer = null,
                ConstructorAttributeProviderFactory = static () => typeof(global::Landeza.Client.SharedComponents.Models.LogsModels.ClientLogs).GetConstructor(global::System.Reflection.BindingFlags.Public | global::System.Reflection.BindingFlags.NonPublic | global::System.Reflection.BindingFlags.Instance, null, global::System.Array.Empty<global::System.Type>(), null),
                SerializeHandler = null
            };
            jsonTypeInfo = JsonMetadataServices.CreateObjectInfo<global::Landeza.Client.SharedComponents.Models.LogsModels.ClientLogs>(options, objectInfo);
            // Null means no per-type override, so number handling falls back to whatever the
            // options specify.
            jsonTypeInfo.NumberHandling = null;
        }
        // This is set on both branches, including the custom-converter one, so the options can
        // tell this context produced the metadata and reuse it rather than resolving again.
        jsonTypeInfo.OriginatingResolver = this;
        return jsonTypeInfo;
    }
    private static JsonPropertyInfo[] ClientLogsPropInit(JsonSerializerOptions options)
    {
        // Five slots, filled in order: Id, Where, WarningMessage, Exception and TimeStamp. The
        // length and the indices must stay in step.
        var props = new JsonPropertyInfo[5];
        var info0 = new JsonPropertyInfoValues<int>
        {
            IsProperty = true,
            IsPublic = true,
            IsVirtual = false,
            DeclaringType = typeof(global::Landeza.Client.SharedComponents.Models.LogsModels.ClientLogs),
            Converter = null,
            Getter = static obj => ((global::Landeza.Client.SharedComponents.Models.LogsModels.ClientLogs)obj).Id,
            Setter = static (obj, value) => ((global::Landeza.Client.SharedComponents.Models.LogsModels.ClientLogs)obj).Id = value!,
            IgnoreCondition = JsonIgnoreCondition.WhenWritingDefault,
            HasJsonInclude = false,
            IsExtensionData = false,
            NumberHandling = null,
            PropertyName = "Id",
            JsonPropertyName = null,
            AttributeProviderFactory = static () => typeof(global::Landeza.Client.SharedComponents.Models.LogsModels.ClientLogs).GetProperty("Id", global::System.Reflection.BindingFlags.Public | global::System.Reflection.BindingFlags.NonPublic | global::System.Reflection.BindingFlags.Instance, null, typeof(int), global::System.Array.Empty<global::System.Type>(), null)!,
        };
        props[0] = JsonMetadataServices.CreatePropertyInfo(options, info0);
        var info1 = new JsonPropertyInfoValues<string>
        {
            IsProperty = true,
            IsPublic = true,
            IsVirtual = false,
            DeclaringType = typeof(global::Landeza.Client.SharedComponents.Models.LogsModels.ClientLogs),
            Converter = null,
            Getter = static obj => ((global::Landeza.Client.SharedComponents.Models.LogsModels.ClientLogs)obj).Where,
            Setter = static (obj, value) => ((global::Landeza.Client.SharedComponents.Models.LogsModels.ClientLogs)obj).Where = value!,
            IgnoreCondition = null,
            HasJsonInclude = false,
            IsExtensionData = false,
            NumberHandling = null,
            PropertyName = "Where",
            JsonPropertyName = null,
            AttributeProviderFactory = static () => typeof(global::Landeza.Client.SharedComponents.Models.LogsModels.ClientLogs).GetProperty("Where", global::System.Reflection.BindingFlags.Public | global::System.Reflection.BindingFlags.NonPublic | global::System.Reflection.BindingFlags.Instance, null, typeof(string), global::System.Array.Empty<global::System.Type>(), null)!,
        };
        props[1] = JsonMetadataServices.CreatePropertyInfo(options, info1);
        var info2 = new JsonPropertyInfoValues<string>
        {
            IsProperty = true,
            IsPublic = true,
            IsVirtual = false,
            DeclaringType = typeof(global::Landeza.Client.SharedComponents.Models.LogsModels.ClientLogs),
            Converter = null,
            Getter = static obj => ((global::Landeza.Client.SharedComponents.Models.LogsModels.ClientLogs)obj).WarningMessage,
            Setter = static (obj, value) => ((global::Landeza.Client.SharedComponents.Models.LogsModels.ClientLogs)obj).WarningMessage = value!,
            IgnoreCondition = null,
            HasJsonInclude = false,
            IsExtensionData = false,
            NumberHandling = null,
            PropertyName = "WarningMessage",
            JsonPropertyName = null,
            AttributeProviderFactory = static () => typeof(global::Landeza.Client.SharedComponents.Models.LogsModels.ClientLogs).GetProperty("WarningMessage", global::System.Reflection.BindingFlags.Public | global::System.Reflection.BindingFlags.NonPublic | global::System.Reflection.BindingFlags.Instance, null, typeof(string), global::System.Array.Empty<global::System.Type>(), null)!,
        };
        props[2] = JsonMetadataServices.CreatePropertyInfo(options, info2);
        // The nested exception's shape comes from the ClientLogException metadata resolved through
        // the same options, not from this block. A null Exception is written as JSON null, and a
        // JSON null is read back as null.
        var info3 = new JsonPropertyInfoValues<global::Landeza.Client.SharedComponents.Models.LogsModels.ClientLogException>
        {
            IsProperty = true,
            IsPublic = true,
            IsVirtual = false,
            DeclaringType = typeof(global::Landeza.Client.SharedComponents.Models.LogsModels.ClientLogs),
            Converter = null,
            Getter = static obj => ((global::Landeza.Client.SharedComponents.Models.LogsModels.ClientLogs)obj).Exception,
            Setter = static (obj, value) => ((global::Landeza.Client.SharedComponents.Models.LogsModels.ClientLogs)obj).Exception = value!,
            IgnoreCondition = null,
            HasJsonInclude = false,
            IsExtensionData = false,
            NumberHandling = null,
            PropertyName = "Exception",
            JsonPropertyName = null,
            AttributeProviderFactory = static () => typeof(global::Landeza.Client.SharedComponents.Models.LogsModels.ClientLogs).GetProperty("Exception", global::System.Reflection.BindingFlags.Public | global::System.Reflection.BindingFlags.NonPublic | global::System.Reflection.BindingFlags.Instance, null, typeof(global::Landeza.Client.SharedComponents.Models.LogsModels.ClientLogException), global::System.Array.Empty<global::System.Type>(), null)!,
        };
        props[3] = JsonMetadataServices.CreatePropertyInfo(options, info3);
        // The default DateTime converter writes ISO 8601 round-trip text and keeps the Kind. A UTC
        // value carries a trailing Z and a local value carries its offset, so the Kind a value had
        // when stored decides how it reads back.
        var info4 = new JsonPropertyInfoValues<System.DateTime>
        {
            IsProperty = true,
            IsPublic = true,
            IsVirtual = false,
            DeclaringType = typeof(global::Landeza.Client.SharedComponents.Models.LogsModels.ClientLogs),
            Converter = null,
            Getter = static obj => ((global::Landeza.Client.SharedComponents.Models.LogsModels.ClientLogs)obj).TimeStamp,
            Setter = static (obj, value) => ((global::Landeza.Client.SharedComponents.Models.LogsModels.ClientLogs)obj).TimeStamp = value!,
            IgnoreCondition = null,
            HasJsonInclude = false,
            IsExtensionData = false,
            NumberHandling = null,
            PropertyName = "TimeStamp",
            JsonPropertyName = null,
            AttributeProviderFactory = static () => typeof(global::Landeza.Client.SharedComponents.Models.LogsModels.ClientLogs).GetProperty("TimeStamp", global::System.Reflection.BindingFlags.Public | global::System.Reflection.BindingFlags.NonPublic | global::System.Reflection.BindingFlags.Instance, null, typeof(System.DateTime), global::System.Array.Empty<global::System.Type>(), null)!,
        };
        props[4] = JsonMetadataServices.CreatePropertyInfo(options, info4);
        return props;
    }
    /// <summary>
    /// This works the same way as ClientLogs: resolved once through Options on first access and
    /// cached per context instance.
    /// </summary>
    public JsonTypeInfo<global::Landeza.Client.SharedComponents.Models.NavigationItem> NavigationItem => this._NavigationItem ??= (JsonTypeInfo<global::Landeza.Client.SharedComponents.Models.NavigationItem>)Options.GetTypeInfo(typeof(global::Landeza.Client.SharedComponents.Models.NavigationItem));
}
