namespace Landeza.Shared.Resources;

// Texts that DataAnnotations attributes look up by name (ErrorMessageResourceType /
// Display.ResourceType), in English. The classes are also the type arguments of the app's
// IStringLocalizer<T>.

public class ErrorsResource
{
    public static string Required => "The {0} field is required.";
    public static string Range => "The {0} field must be between {1} and {2}.";
    public static string InvalidPassword => "The password needs 7 to 128 characters, an upper-case and a lower-case letter, and no spaces.";
    public static string PasswordsDiffer => "The passwords do not match.";
    public static string UsernameOrEmailRequired => "Enter the username or the email.";
}

public class FieldsNameResource
{
    public static string Username => "Username";
    public static string Email => "Email";
    public static string Password => "Password";
    public static string OldPassword => "Current password";
    public static string NewPassword => "New password";
    public static string RepeatedPassword => "New password confirmation";
    public static string RecoveryCode => "Recovery code";
    public static string LanguageId => "Language";
    public static string SearchText => "Search";
    public static string InvitationCodeLink => "Invitation code or link";
    public static string GroupName => "Group name";
    public static string ChangeReason => "Reason for the change";
}

public class CommonResource;
