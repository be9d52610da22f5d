/*
 * Renders the password recovery page entirely in code: a head title carrying the shell's brand
 * name, then a centered stack with a description and an EditForm over NewPasswordForm. The form
 * holds two password inputs bound two-way to that model, the requirements panel, validation and
 * error output, an optional success alert and a submit button. A valid submit calls ChangePassword
 * with the form's EditContext. FormIsDisabled, ErrorMessage and SuccessMessage are read on each
 * render, so their changes show up when the component re-renders. Each nested part is its own
 * builder method, handed to its parent as a RenderFragment.
 */
using System;
using System.Linq.Expressions;
using Microsoft.AspNetCore.Authorization;
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Forms;
using Microsoft.AspNetCore.Components.Rendering;
using MudBlazor;
using Landeza.Client.SharedComponents.Components;
using Landeza.Client.SharedComponents.Components.Atoms;
using Landeza.Client.SharedComponents.Models;
using Landeza.Client.SharedComponents.Services;
using Title = Toolbelt.Blazor.HeadElement.Title;

namespace Landeza.Client.SharedComponents.Pages;

/// <summary>
/// The template needs one more path segment, which is bound by name to rc, so a bare
/// /password-recovery does not match this route.
/// </summary>
[Route("/password-recovery/{rc}")]
public class PasswordRecovery : PasswordRecoveryBase
{
    /// <summary>
    /// Font icon classes shared by both password fields as their start adornment.
    /// </summary>
    private const string FieldIcon = "fasr fa-key fa-fw ";
    /// <summary>
    /// Used as a localizer key, so both fields' placeholders go through translation.
    /// </summary>
    private const string FieldPlaceholder = "************";

    [Inject] private IAppShell AppShell { get; set; } = null!;

    /// <summary>
    /// Sequence numbers are fixed literals that stay unique across this method and every nested
    /// builder. Blazor's diffing uses them to match frames between renders, so reusing or computing
    /// them can mismatch elements.
    /// </summary>
    protected override void BuildRenderTree(RenderTreeBuilder builder)
    {
        builder.OpenComponent<Title>(0);
        // The brand name fills {0}: with BrandName "Demo" and the format as written, the title
        // reads "Password recovery - Demo".
        builder.AddAttribute(1, "ChildContent", (RenderFragment)(title =>
            title.AddContent(2, (string)Localizer["Password recovery - {0}", AppShell.BrandName])));
        builder.CloseComponent();
        builder.AddMarkupContent(3, "\n\n");
        builder.OpenComponent<MainContainer>(4);
        // The method group becomes the fragment, so the stack is only built when MainContainer
        // renders its child content.
        builder.AddAttribute(5, "ChildContent", (RenderFragment)BuildContainerContent);
        builder.CloseComponent();
    }

    private void BuildContainerContent(RenderTreeBuilder container)
    {
        container.OpenComponent<MudStack>(6);
        container.AddComponentParameter(7, "Spacing", 3);
        container.AddComponentParameter(8, "Class", "tw:md:gap-4 tw:w-full tw:max-w-prose tw:mx-auto");
        container.AddAttribute(9, "ChildContent", (RenderFragment)BuildStackContent);
        container.CloseComponent();
    }

    private void BuildStackContent(RenderTreeBuilder stack)
    {
        stack.OpenComponent<PageDescription>(10);
        stack.AddComponentParameter(11, "Title", (string)Localizer["Choose a new password."]);
        stack.AddComponentParameter(12, "SubTitle",
            (string)Localizer["Pick a strong password you do not use elsewhere; a password manager is recommended."]);
        stack.CloseComponent();
        stack.AddMarkupContent(13, "\n\n        ");

        stack.OpenComponent<EditForm>(14);
        stack.AddComponentParameter(15, "Model", NewPasswordForm);
        // OnValidSubmit fires only after validation of NewPasswordForm reports no errors, so
        // ChangePassword never runs on an invalid model.
        stack.AddComponentParameter(16, "OnValidSubmit",
            EventCallback.Factory.Create<EditContext>(this, ChangePassword));
        stack.AddComponentParameter(17, "class", "tw:flex tw:flex-col tw:gap-2 tw:md:gap-3 tw:p-3 tw:md:p-4 surface-card");
        // The EditContext argument is ignored, and the form content reads NewPasswordForm directly
        // instead.
        stack.AddAttribute(18, "ChildContent", (RenderFragment<EditContext>)(context => BuildFormContent));
        stack.CloseComponent();
    }

    private void BuildFormContent(RenderTreeBuilder form)
    {
        // Enables data-annotation validation on the model, which both the For bindings and the
        // validation message depend on.
        form.OpenComponent<DataAnnotationsValidator>(19);
        form.CloseComponent();
        form.AddMarkupContent(20, "\n\n            ");

        form.OpenElement(21, "fieldset");
        // When FormIsDisabled is true, the browser disables every control inside the fieldset.
        // When it is false, Blazor omits the attribute entirely.
        form.AddAttribute(22, "disabled", FormIsDisabled);
        form.AddAttribute(23, "class", "tw:flex tw:flex-col tw:gap-2 tw:md:gap-3");

        form.OpenComponent<MudTextField<string>>(24);
        form.AddComponentParameter(25, "autocomplete", "new-password");
        form.AddComponentParameter(26, "id", "UserFormNewPassword");
        form.AddComponentParameter(27, "Label", (string)Localizer["NewPassword"]);
        form.AddComponentParameter(28, "Variant", MudC.InputVariant);
        form.AddComponentParameter(29, "Margin", MudC.InputMargin);
        form.AddComponentParameter(30, "Adornment", Adornment.Start);
        form.AddComponentParameter(31, "AdornmentIcon", FieldIcon);
        form.AddComponentParameter(32, "InputType", InputType.Password);
        form.AddComponentParameter(33, "Placeholder", (string)Localizer[FieldPlaceholder]);
        // The For expression links this input to the validation messages for NewPassword in the
        // EditContext.
        form.AddComponentParameter(34, "For", (Expression<Func<string>>)(() => NewPasswordForm.NewPassword));
        form.AddComponentParameter(35, "Value", NewPasswordForm.NewPassword);
        // Writing each change back to the model, with Value, gives two-way binding, so validation
        // and the next render see the typed text.
        form.AddComponentParameter(36, "ValueChanged",
            EventCallback.Factory.Create<string>(this, value => NewPasswordForm.NewPassword = value));
        form.CloseComponent();
        form.AddMarkupContent(37, "\n                ");

        form.OpenComponent<PasswordRequirements>(38);
        form.CloseComponent();
        form.AddMarkupContent(39, "\n\n                ");

        form.OpenComponent<MudTextField<string>>(40);
        form.AddComponentParameter(41, "autocomplete", "new-password");
        form.AddComponentParameter(42, "id", "UserFormRepeatNewPassword");
        form.AddComponentParameter(43, "Label", (string)Localizer["NewPasswordConfirmation"]);
        form.AddComponentParameter(44, "Variant", MudC.InputVariant);
        form.AddComponentParameter(45, "Margin", MudC.InputMargin);
        form.AddComponentParameter(46, "Adornment", Adornment.Start);
        form.AddComponentParameter(47, "AdornmentIcon", FieldIcon);
        form.AddComponentParameter(48, "InputType", InputType.Password);
        form.AddComponentParameter(49, "Placeholder", (string)Localizer[FieldPlaceholder]);
        form.AddComponentParameter(50, "For", (Expression<Func<string>>)(() => NewPasswordForm.RepeatedPassword));
        form.AddComponentParameter(51, "Value", NewPasswordForm.RepeatedPassword);
        form.AddComponentParameter(52, "ValueChanged",
            EventCallback.Factory.Create<string>(this, value => NewPasswordForm.RepeatedPassword = value));
        form.CloseComponent();
        form.AddMarkupContent(53, "\n\n                ");

        // No input here edits RecoveryCode, so its validation errors are shown through this
        // message.
        form.OpenComponent<ValidationMessage<string>>(54);
        form.AddComponentParameter(55, "For", (Expression<Func<string>>)(() => NewPasswordForm.RecoveryCode));
        form.CloseComponent();
        form.AddMarkupContent(56, "\n                ");

        form.OpenComponent<ErrorViewer>(57);
        form.AddComponentParameter(58, "AdditionalError", ErrorMessage);
        form.AddComponentParameter(59, "IsSpacerRequired", false);
        form.CloseComponent();

        // Only a null value hides the alert, so an empty string still renders an empty success
        // box.
        if (SuccessMessage != null)
        {
            form.OpenComponent<MudAlert>(60);
            form.AddComponentParameter(61, "Severity", Severity.Success);
            form.AddComponentParameter(62, "Dense", true);
            form.AddComponentParameter(63, "Class", "tw:text-sm");
            form.AddAttribute(64, "ChildContent", (RenderFragment)(alert => alert.AddContent(65, SuccessMessage)));
            form.CloseComponent();
        }

        form.OpenComponent<MudStack>(66);
        form.AddComponentParameter(67, "Row", true);
        form.AddComponentParameter(68, "Justify", Justify.Center);
        form.AddComponentParameter(69, "Spacing", 0);
        form.AddComponentParameter(70, "Class", "tw:w-full");
        form.AddAttribute(71, "ChildContent", (RenderFragment)BuildSubmitButton);
        form.CloseComponent();

        // Closes the fieldset opened before the first field, so its disabled state also covers the
        // submit row.
        form.CloseElement();
    }

    private void BuildSubmitButton(RenderTreeBuilder buttons)
    {
        buttons.OpenComponent<SButton>(72);
        buttons.AddComponentParameter(73, "BtnType", ButtonType.Submit);
        // The button is disabled both by this parameter and by sitting inside the disabled
        // fieldset.
        buttons.AddComponentParameter(74, "Disabled", FormIsDisabled);
        buttons.AddComponentParameter(75, "LeftIcon", "fasr fa-paper-plane fa-fw ");
        buttons.AddComponentParameter(76, "Label", (string)Localizer["Submit"]);
        buttons.CloseComponent();
    }
}
