/*
 * Form model for entering an invitation code link and, when needed, a password. Its labels and
 * validation messages come from shared resource classes.
 */
using System.ComponentModel.DataAnnotations;
using Landeza.Shared.Resources;
using Landeza.Shared.ValidatorAttributes;

namespace Landeza.Client.SharedComponents.Models;

public class InvitationPopupForm
{
    public bool InvitationCodeRequiresPassword { get; set; }

    [Display(Name = "InvitationCodeLink", ResourceType = typeof(FieldsNameResource))]
    [Required(ErrorMessageResourceType = typeof(ErrorsResource), ErrorMessageResourceName = "Required")]
    public string? InvitationCodeLink { get; set; }

    /// <summary>
    /// Password is required only when InvitationCodeRequiresPassword is true, so that flag must be
    /// set before validation runs, and DataType marks the field as a password.
    /// </summary>
    [Display(Name = "Password", ResourceType = typeof(FieldsNameResource))]
    [DataType(DataType.Password, ErrorMessageResourceType = typeof(ErrorsResource), ErrorMessageResourceName = "InvalidPassword")]
    [RequiredIf("InvitationCodeRequiresPassword", true, ErrorMessageResourceType = typeof(ErrorsResource), ErrorMessageResourceName = "Required")]
    public string? Password { get; set; }
}
