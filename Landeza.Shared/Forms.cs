using System.ComponentModel.DataAnnotations;
using Landeza.Shared.Resources;

namespace Landeza.Shared.User
{
    /// <summary>
    /// The password rules PasswordRequirements shows: 7 to 128 characters, an upper- and a
    /// lower-case letter, no white space.
    /// </summary>
    public class PasswordRulesAttribute : RegularExpressionAttribute
    {
        /// <summary>
        /// The lookaheads need one lower-case and one upper-case letter. They use Unicode
        /// categories, so non-Latin letters count. The anchored \S{7,128} limits the whole value to
        /// 7–128 non-space characters. RegularExpressionAttribute passes null and empty strings,
        /// which is why the properties also carry Required.
        /// </summary>
        public PasswordRulesAttribute() : base(@"^(?=.*\p{Ll})(?=.*\p{Lu})\S{7,128}$")
        {
            // The message is read from ErrorsResource.InvalidPassword by name, so the resource key
            // must exist.
            ErrorMessageResourceType = typeof(ErrorsResource);
            ErrorMessageResourceName = nameof(ErrorsResource.InvalidPassword);
        }
    }

    /// <summary>
    /// Used both to sign in and to sign up; the theme fields carry the visitor's current theme.
    /// </summary>
    public class LoginForm
    {
        [Required(ErrorMessageResourceType = typeof(ErrorsResource), ErrorMessageResourceName = nameof(ErrorsResource.Required))]
        [Display(Name = nameof(FieldsNameResource.Username), ResourceType = typeof(FieldsNameResource))]
        public string Username { get; set; } = "";

        [Required(ErrorMessageResourceType = typeof(ErrorsResource), ErrorMessageResourceName = nameof(ErrorsResource.Required))]
        [Display(Name = nameof(FieldsNameResource.Password), ResourceType = typeof(FieldsNameResource))]
        public string Password { get; set; } = "";

        /// <summary>
        /// These four fields carry no validation attributes.
        /// </summary>
        public short LightThemeIndexColour { get; set; }
        public short DarkThemeIndexColour { get; set; }
        public bool PreferSystemTheming { get; set; }
        public bool ThemeIsDarkMode { get; set; }
    }

    public class UserForm : BaseForm
    {
        [Required(ErrorMessageResourceType = typeof(ErrorsResource), ErrorMessageResourceName = nameof(ErrorsResource.Required))]
        [Display(Name = nameof(FieldsNameResource.Username), ResourceType = typeof(FieldsNameResource))]
        public string Username { get; set; } = "";

        /// <summary>
        /// Optional; needed only for password recovery.
        /// </summary>
        public string Email { get; set; } = "";
    }

    public class UserPasswordForm
    {
        /// <summary>
        /// No PasswordRules here, because only the new password has to meet them.
        /// </summary>
        [Required(ErrorMessageResourceType = typeof(ErrorsResource), ErrorMessageResourceName = nameof(ErrorsResource.Required))]
        [Display(Name = nameof(FieldsNameResource.OldPassword), ResourceType = typeof(FieldsNameResource))]
        public string OldPassword { get; set; } = "";

        [Required(ErrorMessageResourceType = typeof(ErrorsResource), ErrorMessageResourceName = nameof(ErrorsResource.Required))]
        [PasswordRules]
        [Display(Name = nameof(FieldsNameResource.NewPassword), ResourceType = typeof(FieldsNameResource))]
        public string NewPassword { get; set; } = "";

        [Required(ErrorMessageResourceType = typeof(ErrorsResource), ErrorMessageResourceName = nameof(ErrorsResource.Required))]
        [Compare(nameof(NewPassword), ErrorMessageResourceType = typeof(ErrorsResource), ErrorMessageResourceName = nameof(ErrorsResource.PasswordsDiffer))]
        [Display(Name = nameof(FieldsNameResource.RepeatedPassword), ResourceType = typeof(FieldsNameResource))]
        public string RepeatedPassword { get; set; } = "";
    }

    /// <summary>
    /// Sets a new password through a recovery code.
    /// </summary>
    public class NewPasswordForm
    {
        [Required(ErrorMessageResourceType = typeof(ErrorsResource), ErrorMessageResourceName = nameof(ErrorsResource.Required))]
        [Display(Name = nameof(FieldsNameResource.RecoveryCode), ResourceType = typeof(FieldsNameResource))]
        public string RecoveryCode { get; set; } = "";

        [Required(ErrorMessageResourceType = typeof(ErrorsResource), ErrorMessageResourceName = nameof(ErrorsResource.Required))]
        [PasswordRules]
        [Display(Name = nameof(FieldsNameResource.NewPassword), ResourceType = typeof(FieldsNameResource))]
        public string NewPassword { get; set; } = "";

        [Required(ErrorMessageResourceType = typeof(ErrorsResource), ErrorMessageResourceName = nameof(ErrorsResource.Required))]
        [Compare(nameof(NewPassword), ErrorMessageResourceType = typeof(ErrorsResource), ErrorMessageResourceName = nameof(ErrorsResource.PasswordsDiffer))]
        [Display(Name = nameof(FieldsNameResource.RepeatedPassword), ResourceType = typeof(FieldsNameResource))]
        public string RepeatedPassword { get; set; } = "";
    }

    /// <summary>
    /// Asks for a recovery link by user name or by e-mail: one of the two is needed, and filling
    /// one disables the other.
    /// </summary>
    public class PasswordRecoveryForm : IValidatableObject
    {
        [Display(Name = nameof(FieldsNameResource.Username), ResourceType = typeof(FieldsNameResource))]
        public string Username { get; set; } = "";

        [Display(Name = nameof(FieldsNameResource.Email), ResourceType = typeof(FieldsNameResource))]
        public string Email { get; set; } = "";

        /// <summary>
        /// Both flags are derived from the other field. With both fields filled, both report
        /// disabled.
        /// </summary>
        public bool IsUsernameDisabled => !string.IsNullOrWhiteSpace(Email);

        public bool IsEmailDisabled => !string.IsNullOrWhiteSpace(Username);

        public IEnumerable<ValidationResult> Validate(ValidationContext validationContext)
        {
            // White space alone counts as empty. The error names both members so both fields show
            // it. Filling both fields passes.
            if (string.IsNullOrWhiteSpace(Username) && string.IsNullOrWhiteSpace(Email))
                yield return new ValidationResult(ErrorsResource.UsernameOrEmailRequired, [nameof(Username), nameof(Email)]);
        }
    }

    /// <summary>
    /// Creates a group (no Id) or updates one; Users holds user names.
    /// </summary>
    public class UpsertUserGroupForm
    {
        /// <summary>
        /// Null means the group is created.
        /// </summary>
        public Guid? Id { get; set; }

        [Required(ErrorMessageResourceType = typeof(ErrorsResource), ErrorMessageResourceName = nameof(ErrorsResource.Required))]
        [Display(Name = nameof(FieldsNameResource.GroupName), ResourceType = typeof(FieldsNameResource))]
        public string Name { get; set; } = "";

        /// <summary>
        /// Duplicate names are not checked here.
        /// </summary>
        public List<string> Users { get; set; } = [];
    }

    /// <summary>
    /// An admin's change of a user's limits (sizes in bytes), with its reason.
    /// </summary>
    public class UpdateUserLimitsForm
    {
        /// <summary>
        /// Carries no Required attribute, unlike ChangeReason.
        /// </summary>
        public string UserId { get; set; } = "";

        /// <summary>
        /// Required fails on null, empty and white-space-only strings alike.
        /// </summary>
        [Required(ErrorMessageResourceType = typeof(ErrorsResource), ErrorMessageResourceName = nameof(ErrorsResource.Required))]
        [Display(Name = nameof(FieldsNameResource.ChangeReason), ResourceType = typeof(FieldsNameResource))]
        public string? ChangeReason { get; set; }

        /// <summary>
        /// The same limits as DefaultPolicy, where a type's MaxValue means unlimited.
        /// </summary>
        public int Discussion_MaxMonthlyCreate { get; set; }
        public short Discussion_MaxAllowedUploadFiles { get; set; }
        public int Discussion_MaxAllowedFileSize { get; set; }
        public List<string> Discussion_ValidUploadFilesTypes { get; set; } = [];
        /// <summary>
        /// The edited text of Discussion_ValidUploadFilesTypes.
        /// </summary>
        public string? Discussion_ValidUploadFilesTypesText { get; set; }
        public int PerspectiveExchange_MaxAllowedParticipants { get; set; }
        public int PerspectiveExchange_MaxMonthlyCreate { get; set; }
        public bool PerspectiveExchange_PrivateSessionsEnabled { get; set; }
        public int Timelines_MaxYearlyEvents { get; set; }
        public int Timelines_MaxCategories { get; set; }
        public long Workout_MaxBackupSize { get; set; }
        public int General_MaxAllowedGroups { get; set; }
    }
}

namespace Landeza.Shared.ValidatorAttributes
{
    /// <summary>
    /// Required only while another property of the object equals the given value.
    /// </summary>
    [AttributeUsage(AttributeTargets.Property | AttributeTargets.Field)]
    public class RequiredIfAttribute(string propertyName, object desiredValue) : RequiredAttribute
    {
        public string PropertyName { get; } = propertyName;
        public object DesiredValue { get; } = desiredValue;

        /// <summary>
        /// Tells validators this check needs the context, because it reads the object being
        /// validated.
        /// </summary>
        public override bool RequiresValidationContext => true;

        protected override ValidationResult? IsValid(object? value, ValidationContext validationContext)
        {
            // A name that matches no public property yields null. The field is then required only
            // when DesiredValue is null.
            var other = validationContext.ObjectType.GetProperty(PropertyName)?.GetValue(validationContext.ObjectInstance);
            // Boxed values compare by value and type. An enum must be passed as that enum, not as
            // its int, or the check never applies.
            if (!Equals(other, DesiredValue))
                return ValidationResult.Success;
            // The usual Required rules then apply: null, empty and white-space-only strings fail.
            return base.IsValid(value, validationContext);
        }
    }
}
