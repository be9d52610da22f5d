/*
 * Renders an invitation sharing dialog with an optional clickable QR image, read-only link and
 * code fields, and download and close actions. Each optional part appears only when its value is
 * non-empty. Each time parameters are set while the dialog is visible, the status service is asked
 * whether the device is mobile and can share. That answer switches the field adornments between
 * clipboard copy and the native share sheet. Copy handlers set per-field flags that turn the
 * adornment into a check mark. Closing through the dialog or the Close button resets these flags
 * and passes visibility back to the parent through two-way binding.
 */
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Rendering;
using Microsoft.AspNetCore.Components.Web;
using Landeza.Client.SharedComponents.Models;
using Landeza.Client.SharedComponents.Helpers;
using MudBlazor;
using Landeza.Client.SharedComponents.Storage;
using Landeza.Client.SharedComponents.Services;
using Landeza.Client.SharedComponents.Components.Atoms;

namespace Landeza.Client.SharedComponents.Components.Popups;

/// <summary>
/// Dialog showing a reusable QR/link/code invitation block.
/// </summary>
public class SShareDialog : ComponentBase
{
    /// <summary>
    /// True only after a successful clipboard write of the link; cleared when OnVisibleChanged
    /// receives false.
    /// </summary>
    private bool _linkCopied;
    private bool _codeCopied;
    /// <summary>
    /// Recomputed only while visible, so it keeps its last value while the dialog is hidden.
    /// </summary>
    private bool _useShareSheet;

    [Inject]
    private CoalescingStringLocalizer Localizer { get; set; } = default!;

    [Inject]
    private ClipboardService Clipboard { get; set; } = default!;

    [Inject]
    private AppStatusService Status { get; set; } = default!;

    [Inject]
    private IExportService<DefaultDbDexieStorage> ExportService { get; set; } = default!;

    [Inject]
    private ILoggingService Logger { get; set; } = default!;
    
    /// <summary>
    /// Controls whether the dialog is visible.
    /// </summary>
    [Parameter]
    public bool Visible { get; set; }

    /// <summary>
    /// Raised when dialog visibility changes.
    /// </summary>
    [Parameter]
    public EventCallback<bool> VisibleChanged { get; set; }

    /// <summary>
    /// Dialog title.
    /// </summary>
    [Parameter]
    public string? Title { get; set; }

    /// <summary>
    /// Link to copy.
    /// </summary>
    [Parameter]
    public string? Link { get; set; }

    /// <summary>
    /// Code to copy.
    /// </summary>
    [Parameter]
    public string? Code { get; set; }

    /// <summary>
    /// QR image as Base64.
    /// </summary>
    [Parameter]
    public string? QrImageBase64 { get; set; }

    /// <summary>
    /// Downloaded PNG file name.
    /// </summary>
    [Parameter]
    public string QrFileName { get; set; } = "invitation.png";

    /// <summary>
    /// Title used when sharing the link through the native share sheet. Falls back to <see cref="Title"/>.
    /// </summary>
    [Parameter]
    public string? LinkShareTitle { get; set; }

    /// <summary>
    /// Title used when sharing the code through the native share sheet. Falls back to <see cref="Title"/>.
    /// </summary>
    [Parameter]
    public string? CodeShareTitle { get; set; }

    /// <inheritdoc />
    protected override void BuildRenderTree(RenderTreeBuilder builder)
    {
        builder.OpenComponent<SDialog>(0);
        builder.AddComponentParameter(1, "Visible", Visible);
        // Visibility changes from SDialog go through OnVisibleChanged, so the copied flags are
        // reset before the parent is notified.
        builder.AddComponentParameter(2, "VisibleChanged", EventCallback.Factory.Create<bool>(this, OnVisibleChanged));
        builder.AddComponentParameter(3, "Title", Title);
        builder.AddComponentParameter(4, "TitleIcon", "fasr fa-share fa-fw ");
        builder.AddAttribute(5, "ChildContent", (RenderFragment)(content =>
        {
            content.OpenComponent<MudStack>(6);
            content.AddComponentParameter(7, "Spacing", 3);
            content.AddComponentParameter(8, "AlignItems", AlignItems.Center);
            content.AddComponentParameter(9, "Class", "tw:w-full");
            content.AddAttribute(10, "ChildContent", (RenderFragment)(stack =>
            {
                // The QR button appears only when image data exists, which is why ExportQr can
                // assume QrImageBase64 is non-null.
                if (!string.IsNullOrEmpty(QrImageBase64))
                {
                    stack.OpenElement(11, "button");
                    stack.AddAttribute(12, "type", "button");
                    stack.AddAttribute(13, "class", "surface-card-mid tw:p-3 tw:cursor-pointer");
                    stack.AddAttribute(14, "title", (string)Localizer["Download the QR code"]);
                    // Clicking the image triggers the same download as the Download action button.
                    stack.AddAttribute(15, "onclick", EventCallback.Factory.Create<MouseEventArgs>(this, ExportQr));
                    stack.OpenElement(16, "img");
                    stack.AddAttribute(17, "src", SUtility.GetQrCodeBase64(QrImageBase64));
                    stack.AddAttribute(18, "width", "220");
                    stack.AddAttribute(19, "height", "220");
                    stack.AddAttribute(20, "alt", (string)Localizer["QR code of the invitation"]);
                    stack.AddAttribute(21, "class", "tw:block tw:size-55 tw:rounded-sm");
                    stack.CloseElement();
                    stack.CloseElement();
                }

                // The link field renders only for a non-empty Link, which keeps the null-forgiving
                // Link! in CopyLink from being reached with null.
                if (!string.IsNullOrEmpty(Link))
                {
                    stack.OpenComponent<MudTextField<string>>(22);
                    stack.AddComponentParameter(23, "autocomplete", "off");
                    stack.AddComponentParameter(24, "Value", Link);
                    stack.AddComponentParameter(25, "ReadOnly", true);
                    stack.AddComponentParameter(26, "Label", (string)Localizer["Invitation link"]);
                    stack.AddComponentParameter(27, "Variant", MudC.InputVariant);
                    stack.AddComponentParameter(28, "Margin", MudC.InputMargin);
                    stack.AddComponentParameter(29, "Adornment", Adornment.End);
                    // The adornment icon and label are recomputed on each render, so flag changes
                    // made in the handlers appear after the event callback re-renders this
                    // component.
                    stack.AddComponentParameter(30, "AdornmentIcon", ActionIcon(_linkCopied));
                    stack.AddComponentParameter(31, "AdornmentAriaLabel", ActionLabel((string)Localizer["Copy link to clipboard"]));
                    stack.AddComponentParameter(32, "OnAdornmentClick", EventCallback.Factory.Create<MouseEventArgs>(this, CopyLink));
                    stack.AddComponentParameter(33, "Class", "tw:w-full");
                    stack.CloseComponent();
                }

                // The code field mirrors the link field and has its own copied flag, so copying
                // one value leaves the other field's icon unchanged.
                if (!string.IsNullOrEmpty(Code))
                {
                    stack.OpenComponent<MudTextField<string>>(34);
                    stack.AddComponentParameter(35, "autocomplete", "off");
                    stack.AddComponentParameter(36, "Value", Code);
                    stack.AddComponentParameter(37, "ReadOnly", true);
                    stack.AddComponentParameter(38, "Label", (string)Localizer["Invitation code share"]);
                    stack.AddComponentParameter(39, "Variant", MudC.InputVariant);
                    stack.AddComponentParameter(40, "Margin", MudC.InputMargin);
                    stack.AddComponentParameter(41, "Adornment", Adornment.End);
                    stack.AddComponentParameter(42, "AdornmentIcon", ActionIcon(_codeCopied));
                    stack.AddComponentParameter(43, "AdornmentAriaLabel", ActionLabel((string)Localizer["Copy code to clipboard"]));
                    stack.AddComponentParameter(44, "OnAdornmentClick", EventCallback.Factory.Create<MouseEventArgs>(this, CopyCode));
                    stack.AddComponentParameter(45, "Class", "tw:w-full");
                    stack.CloseComponent();
                }
            }));
            content.CloseComponent();
        }));
        // The Download action shares the QR condition, but the Close action below is always
        // rendered.
        builder.AddAttribute(46, "Actions", (RenderFragment)(actions =>
        {
            if (!string.IsNullOrEmpty(QrImageBase64))
            {
                actions.OpenComponent<SButton>(47);
                actions.AddComponentParameter(48, "BtnVariant", Variant.Outlined);
                actions.AddComponentParameter(49, "LeftIcon", "fasr fa-download fa-fw ");
                actions.AddComponentParameter(50, "Label", (string)Localizer["Download the QR code"]);
                actions.AddComponentParameter(51, "OnClick", EventCallback.Factory.Create<MouseEventArgs>(this, ExportQr));
                actions.CloseComponent();
            }

            actions.OpenComponent<SButton>(52);
            actions.AddComponentParameter(53, "BtnVariant", Variant.Outlined);
            actions.AddComponentParameter(54, "LeftIcon", "fasr fa-times fa-fw ");
            actions.AddComponentParameter(55, "Label", (string)Localizer["Close"]);
            actions.AddComponentParameter(56, "HideLabelInMobile", true);
            actions.AddComponentParameter(57, "OnClick", EventCallback.Factory.Create<MouseEventArgs>(this, Close));
            actions.CloseComponent();
        }));
        builder.CloseComponent();
    }

    /// <inheritdoc />
    protected override async Task OnParametersSetAsync()
    {
        // Skipping while hidden avoids media and share checks for a dialog that is not shown.
        if (!Visible)
            return;

        // Both checks must pass. A desktop browser that can share still gets clipboard copy
        // because mobile is false.
        var mobile = await Status.IsMobileMedia();
        _useShareSheet = mobile && Status.CanShare();
    }

    /// <summary>
    /// A check mark wins over everything. Otherwise the share icon is used in share-sheet mode and
    /// the copy icon in all other cases. In share mode the copied flag is never set, so the share
    /// icon stays after sharing.
    /// </summary>
    private string ActionIcon(bool copied) => copied
        ? "fasr fa-check fa-fw "
        : _useShareSheet
            ? "fasr fa-share fa-fw "
            : "fasr fa-copy fa-fw ";

    /// <summary>
    /// In share mode every field gets the same localized Share label instead of its own copy label.
    /// </summary>
    private string ActionLabel(string copyLabel) => _useShareSheet ? (string)Localizer["Share"] : copyLabel;

    private async Task CopyLink()
    {
        try
        {
            // Share-sheet mode returns early, so _linkCopied stays false and no check mark
            // appears.
            if (_useShareSheet)
            {
                // LinkShareTitle falls back to Title, and the body text is empty. A Link that is
                // not an absolute URI makes the Uri constructor throw, and the catch below logs
                // that exception.
                await Status.ShareTextUrl(LinkShareTitle ?? Title!, "", new Uri(Link!));
                return;
            }

            await Clipboard.WriteTextAsync(Link!);
            // The flag is set only after the write succeeds. A failed write leaves the copy icon
            // showing.
            _linkCopied = true;
        }
        catch (Exception ex)
        {
            // The exception is logged with the method name as context and not rethrown, so the
            // dialog stays open and unchanged.
            await Logger.ProcessError(ex, "SShareDialog.CopyLink");
        }
    }
    
    private async Task CopyCode()
    {
        try
        {
            if (_useShareSheet)
            {
                // The code goes as plain share text with no URL, and its title falls back to Title
                // just as the link's does.
                await Status.ShareText(CodeShareTitle ?? Title!, Code!);
                return;
            }

            await Clipboard.WriteTextAsync(Code!);
            _codeCopied = true;
        }
        catch (Exception ex)
        {
            // As with the link, a failure is only logged and leaves the copied flag untouched.
            await Logger.ProcessError(ex, "SShareDialog.CopyCode");
        }
    }
    
    private async Task ExportQr()
    {
        // There is no try/catch here, unlike the copy handlers, so an export failure propagates
        // out of the click handler.
        await ExportService.ExportFile(QrFileName, QrImageBase64!, "image/png");
    }
    
    private async Task OnVisibleChanged(bool visible)
    {
        // Only closing clears the flags. On reopen, both fields show the copy or share icon again
        // instead of a stale check mark.
        if (!visible)
        {
            _linkCopied = false;
            _codeCopied = false;
        }

        // The local Visible is updated before the parent is notified, so this component's next
        // render already uses the new value even before the parent passes it back.
        Visible = visible;
        await VisibleChanged.InvokeAsync(visible);
    }

    /// <summary>
    /// Close takes the same path as closing from inside SDialog, so the flag reset and parent
    /// notification work the same way.
    /// </summary>
    private async Task Close() => await OnVisibleChanged(false);
}
