/*
 * Prefills an existing form object from JSON. The text is deserialized into a fresh instance of
 * the form type. Only simple scalar properties holding a non-default value are copied onto the
 * target. Failure comes with a short message for empty input, a null target, malformed JSON, a
 * null result, or when nothing was copied.
 */
using System.Reflection;
using System.Text.Json;
using Landeza.Shared.Json;

namespace Landeza.Client.SharedComponents.Services;

public static class FormPrefill
{
  /// <summary>
  /// Property names match case-insensitively, and comments and trailing commas in the input are
  /// tolerated.
  /// </summary>
  private static readonly JsonSerializerOptions JsonOptions = LandezaJson.Use(new JsonSerializerOptions
  {
    PropertyNameCaseInsensitive = true,
    ReadCommentHandling = JsonCommentHandling.Skip,
    AllowTrailingCommas = true,
  });

  public static bool TryMergeFromJson<TForm>(string json, TForm target, out string error)
    where TForm : class
  {
    error = null;
    if (string.IsNullOrWhiteSpace(json))
    {
      error = "Empty payload";
      return false;
    }

    if (target == null)
    {
      error = "Target is null";
      return false;
    }

    TForm incoming;
    try
    {
      incoming = JsonSerializer.Deserialize<TForm>(json, JsonOptions);
    }
    catch (JsonException jx)
    {
      // jx.Path locates the offending token in the input.
      error = "Invalid JSON at " + jx.Path;
      return false;
    }

    if (incoming == null)
    {
      error = "Deserialized to null";
      return false;
    }

    var properties = typeof(TForm).GetProperties(BindingFlags.Instance | BindingFlags.Public);
    var applied = 0;

    foreach (var prop in properties)
    {
      if (!prop.CanRead || !prop.CanWrite)
        continue;
      if (prop.GetIndexParameters().Length > 0)
        continue;

      // Nested objects and collections are skipped.
      if (!IsSupportedScalar(prop.PropertyType))
        continue;

      var value = prop.GetValue(incoming);
      // Zero, false, null and blank strings count as absent, so JSON cannot clear a field:
      // {"age":0,"name":"Ann"} changes only name.
      if (IsDefaultOrEmpty(value, prop.PropertyType))
        continue;

      prop.SetValue(target, value);
      applied++;
    }

    if (applied == 0)
    {
      error = "No applicable fields";
      return false;
    }

    return true;
  }

  private static bool IsSupportedScalar(Type type)
  {
    var underlying = Nullable.GetUnderlyingType(type) ?? type;
    return underlying.IsPrimitive
        || underlying.IsEnum
        || underlying == typeof(string)
        || underlying == typeof(decimal)
        || underlying == typeof(DateTime)
        || underlying == typeof(DateTimeOffset)
        || underlying == typeof(TimeSpan)
        || underlying == typeof(Guid);
  }

  private static bool IsDefaultOrEmpty(object value, Type declaredType)
  {
    if (value == null)
      return true;

    if (value is string s)
      return string.IsNullOrWhiteSpace(s);

    var underlying = Nullable.GetUnderlyingType(declaredType) ?? declaredType;

    if (underlying.IsValueType)
    {
      // A nullable int holding 0 arrives boxed as a plain int, so it is compared with the
      // underlying type's default and skipped too.
      var zero = Activator.CreateInstance(underlying);
      return Equals(value, zero);
    }

    if (value is System.Collections.ICollection coll)
      return coll.Count == 0;

    return false;
  }
}
