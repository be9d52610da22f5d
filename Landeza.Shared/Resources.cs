using System.Resources;

namespace Landeza.Shared.Resources;

// Texts in Resources/<class>.resx. DataAnnotations attributes read the static properties by name
// (ErrorMessageResourceType / Display.ResourceType); the classes are also the type arguments of
// the app's IStringLocalizer<T>, which reads the same .resx.

public class ErrorsResource
{
    /// <summary>
    /// The base name is the class's full name, so the .resx must be embedded in this assembly under
    /// that name. Lookups use the current UI culture.
    /// </summary>
    public static ResourceManager ResourceManager { get; } = new(typeof(ErrorsResource).FullName!, typeof(ErrorsResource).Assembly);

    /// <summary>
    /// Property names must equal the .resx keys, which the attributes reach through nameof. A
    /// missing key returns null despite the "!".
    /// </summary>
    public static string Required => ResourceManager.GetString(nameof(Required))!;
    public static string Range => ResourceManager.GetString(nameof(Range))!;
    public static string InvalidPassword => ResourceManager.GetString(nameof(InvalidPassword))!;
    public static string PasswordsDiffer => ResourceManager.GetString(nameof(PasswordsDiffer))!;
    public static string UsernameOrEmailRequired => ResourceManager.GetString(nameof(UsernameOrEmailRequired))!;
}

public class FieldsNameResource
{
    public static ResourceManager ResourceManager { get; } = new(typeof(FieldsNameResource).FullName!, typeof(FieldsNameResource).Assembly);

    public static string Username => ResourceManager.GetString(nameof(Username))!;
    public static string Email => ResourceManager.GetString(nameof(Email))!;
    public static string Password => ResourceManager.GetString(nameof(Password))!;
    public static string OldPassword => ResourceManager.GetString(nameof(OldPassword))!;
    public static string NewPassword => ResourceManager.GetString(nameof(NewPassword))!;
    public static string RepeatedPassword => ResourceManager.GetString(nameof(RepeatedPassword))!;
    public static string RecoveryCode => ResourceManager.GetString(nameof(RecoveryCode))!;
    public static string LanguageId => ResourceManager.GetString(nameof(LanguageId))!;
    public static string SearchText => ResourceManager.GetString(nameof(SearchText))!;
    public static string InvitationCodeLink => ResourceManager.GetString(nameof(InvitationCodeLink))!;
    public static string GroupName => ResourceManager.GetString(nameof(GroupName))!;
    public static string ChangeReason => ResourceManager.GetString(nameof(ChangeReason))!;
}

public class CommonResource;
