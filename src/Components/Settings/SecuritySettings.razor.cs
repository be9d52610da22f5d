/*
 * Renders a collapsible security panel that holds a change-password form, built by hand with
 * RenderTreeBuilder. The panel's open state sits in _securityOpen and is written back through
 * ExpandedChanged. The three password fields bind two-way to one UserPasswordForm instance, which
 * the EditForm checks with data annotations. A valid submit runs SubmitPasswordForm, which does
 * nothing when offline, disables every input and the button while the request runs, reports the
 * outcome in a snackbar and, on success, swaps in a fresh model.
 */
using System.Linq.Expressions;
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Forms;
using Microsoft.AspNetCore.Components.Rendering;
using MudBlazor;
using Landeza.Client.SharedComponents.Components.Atoms;
using Landeza.Client.SharedComponents.Helpers;
using Landeza.Client.SharedComponents.Models;
using Landeza.Client.SharedComponents.Services;
using Landeza.Shared;
using Landeza.Shared.User;

namespace Landeza.Client.SharedComponents.Components.Settings;

public class SecuritySettings : LocalizableComponentBase
{
    #region Dependency injection

    [Inject]
    private UserService UserService { get; set; }

    [Inject]
    private ILoggingService Logger { get; set; }

    #endregion

    #region State

    /// <summary>
    /// True only while UpdateUserPassword is awaited. It is ORed with the base IsDefaultDisabled on
    /// all three fields and the submit button, so the button can't be pressed again mid-request.
    /// </summary>
    private bool IsDisabled;

    /// <summary>
    /// Starts expanded and changes only through the panel's ExpandedChanged callback, so the panel
    /// and the header chevron stay in step across re-renders.
    /// </summary>
    private bool _securityOpen = true;

    /// <summary>
    /// Serves both as the EditForm model and as the store behind all three fields. After a
    /// successful update it is replaced rather than emptied, so EditForm builds a new EditContext
    /// and drops the old validation messages.
    /// </summary>
    private UserPasswordForm UserPasswordForm = new UserPasswordForm();

    #endregion

    #region Rendering

    /// <summary>
    /// Sequence numbers are fixed literals because Blazor's diffing matches frames by them. Reusing
    /// or shifting one would make the diff pair the wrong frames.
    /// </summary>
    protected override void BuildRenderTree(RenderTreeBuilder builder)
    {
        builder.OpenComponent<SExpansionPanel>(0);
        builder.AddComponentParameter(1, "Class", "surface-card-low tw:p-3 tw:md:p-4 tw:w-full");
        builder.AddComponentParameter(2, "Expanded", _securityOpen);
        // Writes the toggled value back so that the next render passes it to Expanded. Without it,
        // the parameter would reset to the old value on each re-render.
        builder.AddComponentParameter(3, "ExpandedChanged",
            EventCallback.Factory.Create<bool>(this, value => _securityOpen = value));
        // The template receives the panel's current expanded flag, which only picks the chevron
        // rotation. With true, "tw:rotate-180" is appended; with false, null is appended, which
        // concatenation treats as empty, leaving only the base classes.
        builder.AddAttribute(4, "HeaderTemplate", (RenderFragment<bool>)(expanded => header =>
        {
            header.OpenElement(5, "span");
            header.AddAttribute(6, "class", "tw:flex tw:w-full tw:items-center tw:gap-2");

            header.OpenElement(7, "i");
            header.AddAttribute(8, "aria-hidden", "true");
            header.AddAttribute(9, "class", "fasr fa-shield-keyhole fa-fw ");
            header.CloseElement();

            header.AddMarkupContent(10, "\n\t\t\t");
            header.OpenElement(11, "span");
            header.AddContent(12, (string)Localizer["Security:"]);
            header.CloseElement();

            header.AddMarkupContent(13, "\n\t\t\t");
            header.OpenElement(14, "i");
            header.AddAttribute(15, "aria-hidden", "true");
            header.AddAttribute(16, "class",
                "fasr fa-chevron-down fa-fw  tw:ml-auto tw:transition-transform tw:duration-300 "
                + SUtility.IfTrueThen<string>(expanded, "tw:rotate-180", null));
            header.CloseElement();

            header.CloseElement();
        }));
        builder.AddAttribute(17, "ChildContent", (RenderFragment)(content =>
        {
            content.OpenComponent<MudStack>(18);
            content.AddComponentParameter(19, "Spacing", 3);
            content.AddComponentParameter(20, "Class", "tw:w-full tw:md:gap-4 tw:mt-3 tw:md:mt-4");
            content.AddAttribute(21, "ChildContent", (RenderFragment)(stack =>
            {
                stack.OpenComponent<EditForm>(22);
                // OnValidSubmit fires only after the validators accept the model, so
                // SubmitPasswordForm runs only on a model that passed its annotations.
                stack.AddComponentParameter(23, "Model", UserPasswordForm);
                stack.AddComponentParameter(24, "OnValidSubmit",
                    EventCallback.Factory.Create<EditContext>(this, SubmitPasswordForm));
                stack.AddComponentParameter(25, "class", "tw:flex tw:w-full tw:flex-col tw:gap-3 tw:md:gap-4");
                stack.AddAttribute(26, "ChildContent", (RenderFragment<EditContext>)(context => form =>
                {
                    // Hooks the annotation rules on UserPasswordForm into the EditContext; without
                    // it, OnValidSubmit would fire with no checks at all.
                    form.OpenComponent<DataAnnotationsValidator>(27);
                    form.CloseComponent();

                    form.AddMarkupContent(28, "\n\n\t\t\t\t");
                    form.OpenComponent<MudTextField<string>>(29);
                    form.AddComponentParameter(30, "id", "UserFormCurrentPassword");
                    form.AddComponentParameter(31, "autocomplete", "current-password");
                    form.AddComponentParameter(32, "Label", (string)Localizer["Current password"]);
                    form.AddComponentParameter(33, "Variant", MudC.InputVariant);
                    form.AddComponentParameter(34, "Margin", MudC.InputMargin);
                    form.AddComponentParameter(35, "Adornment", Adornment.Start);
                    form.AddComponentParameter(36, "AdornmentIcon", "fasr fa-key fa-fw ");
                    form.AddComponentParameter(37, "InputType", InputType.Password);
                    form.AddComponentParameter(38, "Placeholder", (string)Localizer["************"]);
                    form.AddComponentParameter(39, "Disabled", IsDisabled || IsDefaultDisabled);
                    // For ties this field's validation messages to OldPassword in the EditContext,
                    // while Value and ValueChanged carry out the two-way binding by hand.
                    form.AddComponentParameter(40, "For", (Expression<Func<string>>)(() => UserPasswordForm.OldPassword));
                    form.AddComponentParameter(41, "Value", UserPasswordForm.OldPassword);
                    form.AddComponentParameter(42, "ValueChanged",
                        EventCallback.Factory.Create<string>(this, value => UserPasswordForm.OldPassword = value));
                    form.CloseComponent();

                    form.AddMarkupContent(43, "\n\n\t\t\t\t");
                    form.OpenComponent<FormSectionDivider>(44);
                    form.AddComponentParameter(45, "Label", (string)Localizer["New password"]);
                    form.AddComponentParameter(46, "Icon", "fasr fa-key fa-fw ");
                    form.CloseComponent();

                    form.AddMarkupContent(47, "\n\n                ");
                    form.OpenComponent<MudTextField<string>>(48);
                    form.AddComponentParameter(49, "id", "UserFormNewPassword");
                    form.AddComponentParameter(50, "autocomplete", "new-password");
                    form.AddComponentParameter(51, "Label", (string)Localizer["NewPassword"]);
                    // Removes any HTML held in the localized entry before the text is passed as
                    // HelperText.
                    form.AddComponentParameter(52, "HelperText",
                        ExtensionMethods.StripHtml(Localizer["(password manager suggested)"].ToString()));
                    form.AddComponentParameter(53, "Variant", MudC.InputVariant);
                    form.AddComponentParameter(54, "Margin", MudC.InputMargin);
                    form.AddComponentParameter(55, "Adornment", Adornment.Start);
                    form.AddComponentParameter(56, "AdornmentIcon", "fasr fa-key fa-fw ");
                    form.AddComponentParameter(57, "InputType", InputType.Password);
                    form.AddComponentParameter(58, "Placeholder", (string)Localizer["************"]);
                    form.AddComponentParameter(59, "Disabled", IsDisabled || IsDefaultDisabled);
                    // The same For/Value/ValueChanged pattern as the current-password field, bound
                    // to NewPassword.
                    form.AddComponentParameter(60, "For", (Expression<Func<string>>)(() => UserPasswordForm.NewPassword));
                    form.AddComponentParameter(61, "Value", UserPasswordForm.NewPassword);
                    form.AddComponentParameter(62, "ValueChanged",
                        EventCallback.Factory.Create<string>(this, value => UserPasswordForm.NewPassword = value));
                    form.CloseComponent();

                    form.AddMarkupContent(63, "\n\t\t\t\t");
                    // Rendered without parameters, between the new-password field and its
                    // confirmation.
                    form.OpenComponent<PasswordRequirements>(64);
                    form.CloseComponent();

                    form.AddMarkupContent(65, "\n\n\t\t\t\t");
                    form.OpenComponent<MudTextField<string>>(66);
                    form.AddComponentParameter(67, "id", "UserFormRepeatNewPassword");
                    form.AddComponentParameter(68, "autocomplete", "new-password");
                    form.AddComponentParameter(69, "Label", (string)Localizer["NewPasswordConfirmation"]);
                    form.AddComponentParameter(70, "Variant", MudC.InputVariant);
                    form.AddComponentParameter(71, "Margin", MudC.InputMargin);
                    form.AddComponentParameter(72, "Adornment", Adornment.Start);
                    form.AddComponentParameter(73, "AdornmentIcon", "fasr fa-key fa-fw ");
                    form.AddComponentParameter(74, "InputType", InputType.Password);
                    form.AddComponentParameter(75, "Placeholder", (string)Localizer["************"]);
                    form.AddComponentParameter(76, "Disabled", IsDisabled || IsDefaultDisabled);
                    // Bound to RepeatedPassword. Any match against NewPassword comes from the
                    // model's validation, not from this component.
                    form.AddComponentParameter(77, "For", (Expression<Func<string>>)(() => UserPasswordForm.RepeatedPassword));
                    form.AddComponentParameter(78, "Value", UserPasswordForm.RepeatedPassword);
                    form.AddComponentParameter(79, "ValueChanged",
                        EventCallback.Factory.Create<string>(this, value => UserPasswordForm.RepeatedPassword = value));
                    form.CloseComponent();

                    form.AddMarkupContent(80, "\n\n\t\t\t\t");
                    form.OpenComponent<SButton>(81);
                    form.AddComponentParameter(82, "Class", "tw:md:mx-auto");
                    // A submit-type button inside the EditForm, so clicking it triggers validation
                    // and then OnValidSubmit.
                    form.AddComponentParameter(83, "BtnType", ButtonType.Submit);
                    form.AddComponentParameter(84, "Disabled", IsDisabled || IsDefaultDisabled);
                    form.AddComponentParameter(85, "Label", (string)Localizer["Update"]);
                    form.AddComponentParameter(86, "LeftIcon", "fasr fa-edit fa-fw ");
                    form.CloseComponent();
                }));
                stack.CloseComponent();
            }));
            content.CloseComponent();
        }));
        builder.CloseComponent();
    }

    #endregion

    #region Life cycle

    protected override void OnInitialized()
    {
        // The component has no data to fetch, so it leaves the loading state at once.
        IsLoading = false;
    }

    #endregion

    #region Actions and events

    /// <summary>
    /// Sends the bound form to UserService and reports the result. It is only reached through
    /// OnValidSubmit, after annotation validation has passed.
    /// </summary>
    protected async Task SubmitPasswordForm()
    {
        // When offline, it returns silently: no snackbar, the inputs stay enabled and the entered
        // values are kept.
        if (!CascadingState.State.IsOnline)
            return;

        // Set before the await because Blazor re-renders when the handler first yields, so the
        // disabled inputs show while the request is pending.
        IsDisabled = true;

        var result = await UserService.UpdateUserPassword(UserPasswordForm);

        // Cleared before the result is checked, so the inputs become usable again on failure as
        // well as on success.
        IsDisabled = false;

        // On failure, the entered passwords stay in place so the user can correct them and
        // resubmit.
        if (!result.IsValid)
        {
            SUtility.AddResponseError(Snackbar, result);

            return;
        }

        SUtility.AddResponseSuccess(Snackbar, Localizer["Password updated with success."]);

        // A fresh model clears all three fields on the re-render that follows the handler's
        // completion.
        UserPasswordForm = new UserPasswordForm();
    }

    #endregion
}
