/*
 * Runs the scan page, where a visitor turns an invitation QR code or pasted link into navigation
 * to the matching shared item. A code can arrive by three routes. The live camera reader raises
 * OnBarcodeRead into ReadQrCode. A chosen picture is read in ReadFileQrCode, turned into a data
 * URI and handed to Status for decoding, and text can reach the page through the JS-invokable
 * QrCodeDecodeResult. The form's valid submit is the third route. All three routes end in
 * FindSharedItem. FindSharedItem extracts the code, asks the first IShareService that accepts it,
 * then updates the public cache and navigates. The flags IsScanEnabled, IsDisabled, CameraFailure,
 * IsInviteFound and the two error messages are shared by every handler and decide what each render
 * fragment draws.
 */
using System.Linq.Expressions;
using BlazorZXingJs;
using Microsoft.AspNetCore.Authorization;
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Authorization;
using Microsoft.AspNetCore.Components.Forms;
using Microsoft.AspNetCore.Components.Rendering;
using Microsoft.AspNetCore.Components.Web;
using Microsoft.Extensions.DependencyInjection;
using Microsoft.Extensions.Logging;
using Microsoft.JSInterop;
using MudBlazor;
using Landeza.Client.SharedComponents.Components;
using Landeza.Client.SharedComponents.Components.Atoms;
using Landeza.Client.SharedComponents.Helpers;
using Landeza.Client.SharedComponents.Models;
using Landeza.Client.SharedComponents.Models.Enums;
using Landeza.Client.SharedComponents.Services;
using Landeza.Client.SharedComponents.Storage;
using Landeza.Shared;

namespace Landeza.Client.SharedComponents.Pages;

/// <summary>
/// Routed page component whose markup is built by hand in BuildRenderTree. Every sequence number is
/// a fixed literal and restarts inside each fragment, so Blazor's diff can match frames between
/// renders.
/// </summary>
[Route("/scan")]
public class Scan : LocalizableComponentBase
{
    #region Injected

    [Inject]
    private IAppShell AppShell { get; set; } = null!;

    [Inject]
    private IAuthenticationService AuthenticationService { get; set; } = null!;

    [Inject]
    private AppStatusService Status { get; set; } = null!;

    [Inject]
    private ILoggingService Logger { get; set; } = null!;

    [Inject]
    private NavigationManager Navigation { get; set; } = null!;

    [Inject]
    private IUpdatedStorage<DefaultDbDexieStorage> UpdatedStorage { get; set; } = null!;

    [Inject]
    private IJSRuntime JsRuntime { get; set; } = null!;

    [Inject]
    private IServiceProvider ServiceProvider { get; set; } = null!;

    #endregion Injected

    #region Parameters

    /// <summary>
    /// Page's own query value, read only in FindSharedItem. When it is non-empty, any https link
    /// counts as an invitation link there.
    /// </summary>
    [Parameter, SupplyParameterFromQuery]
    public string? ic { get; set; }

    #endregion Parameters

    #region State Definition

    /// <summary>
    /// Starts true and is replaced by AuthenticationService in OnInitializedAsync. It decides
    /// whether cached invitations may be used and is passed to ResolvePostScanRoute.
    /// </summary>
    private bool IsAuthenticated = true;
    /// <summary>
    /// Expansion state of the link panel; it widens the panel with flex-1 and rotates the header
    /// chevron.
    /// </summary>
    private bool _invitationOpen;
    /// <summary>
    /// While true, the submit button is disabled and ResultContent shows "Searching...". It is set
    /// when the camera is switched on, until StartVideo reports, and around picture decoding and
    /// lookups.
    /// </summary>
    private bool IsDisabled;
    /// <summary>
    /// True while the camera reader should be rendered; CameraCardBody, CameraTagLabel, the hint
    /// and the device select all read it.
    /// </summary>
    private bool IsScanEnabled;
    /// <summary>
    /// Message under the camera buttons for a scan that gave empty text; FindSharedItem clears it.
    /// </summary>
    private string? CaptureErrorMessage;
    /// <summary>
    /// Takes precedence over every other state in ResultContent; set for unreadable pictures,
    /// invalid links and failed lookups.
    /// </summary>
    private string? InvitationErrorMessage;
    private bool IsInviteFound;
    private bool IsMobile;
    /// <summary>
    /// Loaded once in OnInitializedAsync and passed to HasCachedInvitation so a known invitation
    /// can skip the server call.
    /// </summary>
    private PrivateCacheData PrivateCacheData = null!;
    /// <summary>
    /// Filled by the component reference capture in ScanPreview. It stays null until the camera has
    /// been rendered at least once, which is why both disposal sites check it.
    /// </summary>
    private MultiFormatReader? MultiFormatReaderRef;
    /// <summary>
    /// Created in OnInitializedAsync and disposed in DisposeAsync. QrCodeDecodeResult is the only
    /// [JSInvokable] member here, and this reference is the handle script code needs to reach it.
    /// </summary>
    private DotNetObjectReference<Scan>? invitationPopupReference;
    private MediaTrackConstraints VideoProperties;

    // Camera failure handling is driven by events rather than Blazor pages, so the failure
    // is held in our own state and rendered in place of the camera preview.
    private CameraFailure CameraFailure = CameraFailure.None;

    /// <summary>
    /// Passed as the reader's Format so only QR codes are reported.
    /// </summary>
    private readonly BarcodeFormat[] QrCodeFormat = [BarcodeFormat.QrCode];
    private InvitationPopupForm InvitationForm = new();

    /// <summary>
    /// Id of the camera in use: set by StartVideo or by the device select, and fed back to the
    /// reader as VideoDeviceId.
    /// </summary>
    private string? QrCodeInputDevice;
    /// <summary>
    /// Label shown in the camera tag; looked up from the cached device list in StartVideo.
    /// </summary>
    private string? QrCodeInputDeviceLabel;

    #endregion State Definition

    #region Render

    /// <summary>
    /// Root render: the page title, formatted with the brand name, then MainContainer holding
    /// PageContent.
    /// </summary>
    protected override void BuildRenderTree(RenderTreeBuilder __builder)
    {
        __builder.OpenComponent<Toolbelt.Blazor.HeadElement.Title>(0);
        __builder.AddAttribute(1, "ChildContent", (RenderFragment)(title =>
            title.AddContent(2, Localizer["Scan - {0}", AppShell.BrandName].ToString())));
        __builder.CloseComponent();

        __builder.OpenComponent<MainContainer>(3);
        __builder.AddAttribute(4, "ChildContent", PageContent);
        __builder.CloseComponent();
    }

    /// <summary>
    /// Page layout: description, a grid with the camera card and the invitation form side by side,
    /// then the result section.
    /// </summary>
    private RenderFragment PageContent => builder =>
    {
        builder.OpenComponent<MudStack>(0);
        builder.AddAttribute(1, "Spacing", 3);
        builder.AddAttribute(2, "Class", "tw:md:gap-4 tw:w-full");
        builder.AddAttribute(3, "ChildContent", (RenderFragment)(stack =>
        {
            stack.OpenComponent<PageDescription>(4);
            stack.AddAttribute(5, "Title", Localizer["Scan"].ToString());
            stack.AddAttribute(6, "SubTitle", Localizer["Point the camera at an invitation code, or paste the link."].ToString());
            stack.CloseComponent();

            stack.OpenElement(7, "div");
            // One column on small screens and two from the md breakpoint on, so the camera card
            // and form stack on phones.
            stack.AddAttribute(8, "class", "tw:grid tw:grid-cols-1 tw:md:grid-cols-2 tw:gap-3 tw:md:gap-4");

            stack.OpenComponent<EdgeCard>(9);
            stack.AddAttribute(10, "Class", "tw:w-full tw:overflow-hidden");
            stack.AddAttribute(11, "TopLeft", CameraTag);
            // Passing null leaves the card's bottom slot empty. The hint only appears while
            // scanning and with no camera failure.
            stack.AddAttribute(12, "BottomLeft", IsScanEnabled && CameraFailure is CameraFailure.None ? CameraHint : null);
            stack.AddAttribute(13, "BodyCss", "tw:flex tw:flex-col tw:gap-2 tw:flex-1 tw:px-0! tw:md:px-0!");
            stack.AddAttribute(14, "ChildContent", CameraCardBody);
            stack.CloseComponent();

            stack.OpenComponent<EditForm>(15);
            stack.AddAttribute(16, "id", "tryInvitation");
            stack.AddAttribute(17, "Model", InvitationForm);
            // FindSharedItem runs only after the DataAnnotationsValidator inside the form accepts
            // the model. Creating the callback with this re-renders the page after it completes.
            stack.AddAttribute(18, "OnValidSubmit", EventCallback.Factory.Create<EditContext>(this, FindSharedItem));
            stack.AddAttribute(19, "class", "tw:flex tw:flex-col tw:gap-3 tw:md:gap-4");
            stack.AddAttribute(20, "ChildContent", (RenderFragment<EditContext>)InvitationFormContent);
            stack.CloseComponent();

            stack.CloseElement();

            // Result section whose body is chosen by ResultContent.
            stack.OpenElement(21, "div");
            stack.OpenElement(22, "h3");
            stack.AddAttribute(23, "class", "section-title tw:mb-2");
            stack.AddContent(24, Localizer["Result:"].ToString());
            stack.CloseElement();

            stack.OpenComponent<MudStack>(25);
            stack.AddAttribute(26, "Row", true);
            stack.AddAttribute(27, "Justify", Justify.Center);
            stack.AddAttribute(28, "AlignItems", AlignItems.Center);
            stack.AddAttribute(29, "Spacing", 0);
            stack.AddAttribute(30, "Class", "surface-card-low tw:min-h-24 tw:p-2 tw:md:p-3");
            stack.AddAttribute(31, "ChildContent", ResultContent);
            stack.CloseComponent();
            stack.CloseElement();
        }));
        builder.CloseComponent();
    };

    /// <summary>
    /// Picks one of three bodies in order: the failure state if CameraFailure is set, else the live
    /// reader if scanning, else the camera-off prompt.
    /// </summary>
    private RenderFragment CameraCardBody => builder =>
    {
        if (CameraFailure is not CameraFailure.None)
        {
            builder.AddContent(0, CameraFailureState(CameraFailure));
            return;
        }

        if (IsScanEnabled)
        {
            // Wraps the reader so an exception thrown while rendering it is shown through
            // UIException in the card, not across the whole page.
            builder.OpenComponent<ErrorBoundary>(1);
            builder.AddAttribute(2, "ChildContent", ScanPreview);
            builder.AddAttribute(3, "ErrorContent", (RenderFragment<Exception>)(exception => error =>
            {
                error.OpenComponent<UIException>(4);
                error.AddAttribute(5, "Context", exception);
                error.CloseComponent();
            }));
            builder.CloseComponent();

            // Only users who meet the "isAdmin" policy see the raw device id under the preview.
            builder.OpenComponent<AuthorizeView>(6);
            builder.AddAttribute(7, "Policy", "isAdmin");
            builder.AddAttribute(8, "ChildContent", (RenderFragment<AuthenticationState>)(authState => debug =>
            {
                debug.OpenElement(9, "p");
                debug.AddAttribute(10, "class", "tw:text-xxs tw:text-on-surface-variant tw:px-3");
                debug.AddContent(11, QrCodeInputDevice);
                debug.CloseElement();
            }));
            builder.CloseComponent();
            return;
        }

        builder.AddContent(12, CameraOffState);
    };

    /// <summary>
    /// Live QR reader. Its events feed StartVideo and ReadQrCode, and its own no-device and
    /// forbidden slots reuse the failure states.
    /// </summary>
    private RenderFragment ScanPreview => builder =>
    {
        builder.OpenComponent<MultiFormatReader>(0);
        builder.AddAttribute(1, "class", "tw:w-full tw:aspect-video");
        builder.AddAttribute(2, "Format", QrCodeFormat);
        // Each decoded string goes to ReadQrCode, which forwards non-empty text to FindSharedItem.
        builder.AddAttribute(3, "OnBarcodeRead", EventCallback.Factory.Create<string>(this, async (string code) => await ReadQrCode(code)));
        builder.AddAttribute(4, "OnStartVideo", EventCallback.Factory.Create<MultiFormatReaderStartEventArgs>(this, StartVideo));
        builder.AddAttribute(5, "VideoDeviceId", QrCodeInputDevice);
        builder.AddAttribute(6, "VideoProperties", (MediaTrackConstraints?)VideoProperties);
        // Requested frame size: 400 by 200 on mobile and 800 by 400 elsewhere; the height follows
        // the same flag.
        builder.AddAttribute(7, "VideoWidth", SUtility.IfTrueThen(IsMobile, 400, 800));
        builder.AddAttribute(8, "VideoHeight", SUtility.IfTrueThen(IsMobile, 200, 400));
        // Fragments the reader itself shows when it finds no camera or is refused; they are built
        // with fixed failure kinds, not the current CameraFailure.
        builder.AddAttribute(9, "NoVideoDevices", CameraFailureState(CameraFailure.NotFound));
        builder.AddAttribute(10, "VideoForbidden", CameraFailureState(CameraFailure.NotAllowed));
        // Keeps the rendered reader so EnableDisableScan and DisposeAsync can dispose it.
        builder.AddComponentReferenceCapture(11, reference => MultiFormatReaderRef = (MultiFormatReader)reference);
        builder.CloseComponent();
    };

    /// <summary>
    /// Shown while scanning is off and nothing failed; its button calls the same toggle as the
    /// form's camera button.
    /// </summary>
    private RenderFragment CameraOffState => builder =>
    {
        builder.OpenComponent<MudStack>(0);
        builder.AddAttribute(1, "Justify", Justify.Center);
        builder.AddAttribute(2, "AlignItems", AlignItems.Center);
        builder.AddAttribute(3, "Spacing", 0);
        builder.AddAttribute(4, "Class", "tw:w-full tw:aspect-video");
        builder.AddAttribute(5, "ChildContent", (RenderFragment)(stack =>
        {
            stack.OpenComponent<EmptyState>(6);
            stack.AddAttribute(7, "IconCss", SUtility.IfTrueThen(IsMobile, "fasr fa-camera-slash fa-fw ", "fasr fa-camera-web-slash fa-fw "));
            stack.AddAttribute(8, "Headline", Localizer[IsMobile ? "Camera OFF" : "Webcam OFF"].ToString());
            stack.AddAttribute(9, "Description", Localizer["Turn the camera on to scan a code, or choose a picture of it."].ToString());
            stack.AddAttribute(10, "Actions", (RenderFragment)(actions =>
            {
                actions.OpenComponent<SButton>(11);
                actions.AddAttribute(12, "LeftIcon", SUtility.IfTrueThen(IsMobile, "fasr fa-camera fa-fw ", "fasr fa-camera-web fa-fw "));
                actions.AddAttribute(13, "Label", Localizer["Turn the camera on"].ToString());
                actions.AddAttribute(14, "OnClick", EventCallback.Factory.Create<MouseEventArgs>(this, EnableDisableScan));
                actions.CloseComponent();
            }));
            stack.CloseComponent();
        }));
        builder.CloseComponent();
    };

    /// <summary>
    /// Form body: validator, optional camera select, camera and picture buttons, capture message,
    /// then the collapsible link panel.
    /// </summary>
    private RenderFragment InvitationFormContent(EditContext context) => builder =>
    {
        builder.OpenComponent<DataAnnotationsValidator>(0);
        builder.CloseComponent();

        // The select is only offered while scanning and once StartVideo has cached at least one
        // device; MudHidden hides it at small breakpoints and below.
        if (IsScanEnabled && CascadingState.PublicCache.QrCodeDevices.Count > 0)
        {
            builder.OpenComponent<MudHidden>(1);
            builder.AddAttribute(2, "Breakpoint", Breakpoint.SmAndDown);
            builder.AddAttribute(3, "ChildContent", DeviceSelect);
            builder.CloseComponent();
        }

        builder.OpenComponent<MudStack>(4);
        builder.AddAttribute(5, "Row", true);
        builder.AddAttribute(6, "Wrap", Wrap.Wrap);
        builder.AddAttribute(7, "Spacing", 2);
        builder.AddAttribute(8, "ChildContent", (RenderFragment)(buttons =>
        {
            buttons.OpenComponent<SButton>(9);
            buttons.AddAttribute(10, "BtnVariant", IsScanEnabled ? Variant.Filled : Variant.Outlined);
            buttons.AddAttribute(11, "OnClick", EventCallback.Factory.Create<MouseEventArgs>(this, EnableDisableScan));
            // bool.ToString gives "True"/"False", so it is lowered to the "true"/"false" values
            // aria-pressed expects.
            buttons.AddAttribute(12, "aria-pressed", IsScanEnabled.ToString().ToLowerInvariant());
            buttons.AddAttribute(13, "LeftIcon", IsScanEnabled
                ? SUtility.IfTrueThen(IsMobile, "fasr fa-camera fa-fw ", "fasr fa-camera-web fa-fw ")
                : SUtility.IfTrueThen(IsMobile, "fasr fa-camera-slash fa-fw ", "fasr fa-camera-web-slash fa-fw "));
            buttons.AddAttribute(14, "Label", Localizer[IsScanEnabled
                ? IsMobile ? "Camera ON" : "Webcam ON"
                : IsMobile ? "Camera OFF" : "Webcam OFF"].ToString());
            buttons.CloseComponent();

            buttons.OpenComponent<SButtonFile>(15);
            buttons.AddAttribute(16, "BtnVariant", Variant.Outlined);
            buttons.AddAttribute(17, "Accept", "image/png, image/jpeg");
            buttons.AddAttribute(18, "Label", Localizer["Select a picture of the QR Code"].ToString());
            buttons.AddAttribute(19, "LeftIconCss", "fasr fa-image fa-fw ");
            // A chosen picture goes to ReadFileQrCode; the same handler serves the picker in the
            // failure state.
            buttons.AddAttribute(20, "Load", EventCallback.Factory.Create<IBrowserFile>(this, ReadFileQrCode));
            buttons.CloseComponent();
        }));
        builder.CloseComponent();

        builder.OpenElement(21, "p");
        builder.AddAttribute(22, "class", "validation-message");
        builder.AddContent(23, CaptureErrorMessage);
        builder.CloseElement();

        builder.OpenComponent<SExpansionPanel>(24);
        // SUtility.IfTrueThen adds flex-1 only when open, so the open panel fills the remaining
        // height of the form column.
        builder.AddAttribute(25, "Class", "surface-card-low tw:p-3 tw:md:p-4 tw:mt-auto tw:transition-all " + SUtility.IfTrueThen(_invitationOpen, "tw:flex-1", null));
        builder.AddAttribute(26, "Expanded", _invitationOpen);
        // Keeps _invitationOpen in step with the panel so the width class and chevron follow it.
        builder.AddAttribute(27, "ExpandedChanged", EventCallback.Factory.Create<bool>(this, value => _invitationOpen = value));
        builder.AddAttribute(28, "HeaderTemplate", (RenderFragment<bool>)InvitationPanelHeader);
        builder.AddAttribute(29, "ChildContent", InvitationPanelBody);
        builder.CloseComponent();
    };

    /// <summary>
    /// Camera picker built from the device list that StartVideo cached.
    /// </summary>
    private RenderFragment DeviceSelect => builder =>
    {
        builder.OpenElement(0, "div");
        builder.AddAttribute(1, "class", "tw:shrink-0 tw:w-full");
        builder.OpenComponent<MudSelect<string>>(2);
        builder.AddAttribute(3, "Label", Localizer["Selected camera"].ToString());
        builder.AddAttribute(4, "Variant", MudC.InputVariant);
        builder.AddAttribute(5, "Margin", MudC.InputMargin);
        builder.AddAttribute(6, "Adornment", Adornment.Start);
        builder.AddAttribute(7, "AdornmentIcon", "fasr fa-camera-web fa-fw ");
        builder.AddAttribute(8, "Value", QrCodeInputDevice);
        // Changing the value only updates the field. The reader receives the new id as
        // VideoDeviceId on the next render.
        builder.AddAttribute(9, "ValueChanged", EventCallback.Factory.Create<string>(this, value => QrCodeInputDevice = value));
        builder.AddAttribute(10, "ChildContent", (RenderFragment)(items =>
        {
            foreach (MediaDeviceInfo device in CascadingState.PublicCache.QrCodeDevices)
            {
                items.OpenComponent<MudSelectItem<string>>(11);
                items.AddAttribute(12, "Value", device.DeviceId);
                items.AddAttribute(13, "ChildContent", (RenderFragment)(item => item.AddContent(14, device.Label)));
                // Keys each item by the device object so items keep their identity when the cached
                // list is replaced.
                items.SetKey(device);
                items.CloseComponent();
            }
        }));
        builder.CloseComponent();
        builder.CloseElement();
    };

    /// <summary>
    /// Panel header; the expanded flag passed in rotates the chevron by 180 degrees.
    /// </summary>
    private RenderFragment InvitationPanelHeader(bool expanded) => builder =>
    {
        builder.OpenElement(0, "span");
        builder.AddAttribute(1, "class", "tw:flex tw:w-full tw:items-center tw:gap-2");
        builder.OpenElement(2, "i");
        builder.AddAttribute(3, "aria-hidden", "true");
        builder.AddAttribute(4, "class", "fasr fa-link fa-fw ");
        builder.CloseElement();
        builder.OpenElement(5, "span");
        builder.AddContent(6, Localizer["InvitationCodeLink"].ToString());
        builder.CloseElement();
        builder.OpenElement(7, "i");
        builder.AddAttribute(8, "aria-hidden", "true");
        builder.AddAttribute(9, "class", "fasr fa-chevron-down fa-fw  tw:ml-auto tw:transition-transform tw:duration-300 " + SUtility.IfTrueThen(expanded, "tw:rotate-180", null));
        builder.CloseElement();
        builder.CloseElement();
    };

    private RenderFragment InvitationPanelBody => builder =>
    {
        builder.OpenComponent<MudStack>(0);
        builder.AddAttribute(1, "Spacing", 2);
        builder.AddAttribute(2, "Class", "tw:md:gap-3 tw:mt-3");
        builder.AddAttribute(3, "ChildContent", (RenderFragment)(stack =>
        {
            stack.OpenComponent<MudTextField<string>>(4);
            stack.AddAttribute(5, "id", "invitationCodeLink");
            stack.AddAttribute(6, "Variant", MudC.InputVariant);
            stack.AddAttribute(7, "Margin", MudC.InputMargin);
            stack.AddAttribute(8, "Adornment", Adornment.Start);
            stack.AddAttribute(9, "AdornmentIcon", "fasr fa-link fa-fw ");
            stack.AddAttribute(10, "Placeholder", Localizer["Paste here an invitation URL or code"].ToString());
            // Offline, the link can still be seen but not edited, matching FindSharedItem's early
            // return when offline.
            stack.AddAttribute(11, "ReadOnly", !CascadingState.State.IsOnline);
            // For ties the field to the model property so validation messages for
            // InvitationCodeLink appear under it.
            stack.AddAttribute(12, "For", (Expression<Func<string>>)(() => InvitationForm.InvitationCodeLink));
            stack.AddAttribute(13, "Lines", 5);
            stack.AddAttribute(14, "Value", InvitationForm.InvitationCodeLink);
            stack.AddAttribute(15, "ValueChanged", EventCallback.Factory.Create<string>(this, value => InvitationForm.InvitationCodeLink = value));
            stack.CloseComponent();

            stack.OpenComponent<SButton>(16);
            stack.AddAttribute(17, "BtnType", ButtonType.Submit);
            stack.AddAttribute(18, "Class", "tw:w-full");
            // Disabled while a lookup or camera start is in progress, or when the base component's
            // IsDefaultDisabled is set.
            stack.AddAttribute(19, "Disabled", IsDisabled || IsDefaultDisabled);
            // The form attribute links the button to the EditForm with id "tryInvitation", so it
            // submits that form.
            stack.AddAttribute(20, "form", "tryInvitation");
            stack.AddAttribute(21, "SrLabel", Localizer["Try invitation"].ToString());
            stack.AddAttribute(22, "LeftIcon", "fasr fa-link fa-fw ");
            stack.AddAttribute(23, "Label", Localizer["Try invitation"].ToString());
            stack.CloseComponent();
        }));
        builder.CloseComponent();
    };

    /// <summary>
    /// Chooses one state in priority order. If InvitationErrorMessage is set and IsDisabled is also
    /// true, the error still wins. Otherwise IsDisabled shows "Searching...", no found invite shows
    /// the empty hint, and a found invite shows the loading line.
    /// </summary>
    private RenderFragment ResultContent => builder =>
    {
        if (InvitationErrorMessage != null)
        {
            builder.OpenComponent<EmptyState>(0);
            builder.AddAttribute(1, "Dense", true);
            builder.AddAttribute(2, "IconCss", FA.AppendColour("fasr fa-times fa-fw ", IconColour.Danger));
            builder.AddAttribute(3, "Headline", InvitationErrorMessage);
            builder.AddAttribute(4, "Description", Localizer["Check the code and try again."].ToString());
            builder.CloseComponent();
            return;
        }

        if (IsDisabled)
        {
            builder.AddContent(5, ProgressLine(Localizer["Searching..."].ToString()));
            return;
        }

        if (!IsInviteFound)
        {
            builder.OpenComponent<EmptyState>(6);
            builder.AddAttribute(7, "Dense", true);
            builder.AddAttribute(8, "IconCss", "fasr fa-ban fa-fw ");
            builder.AddAttribute(9, "Headline", Localizer["No sharing or invites found yet"].ToString());
            builder.AddAttribute(10, "Description", Localizer["Scan a code with the camera, pick a picture of it, or paste an invitation link above."].ToString());
            builder.CloseComponent();
            return;
        }

        builder.AddContent(11, ProgressLine(Localizer["Invitation found, loading..."].ToString()));
    };

    /// <summary>
    /// Static helper: a small indeterminate spinner next to the given text, used for both progress
    /// states.
    /// </summary>
    private static RenderFragment ProgressLine(string text) => builder =>
    {
        builder.OpenComponent<MudStack>(0);
        builder.AddAttribute(1, "Row", true);
        builder.AddAttribute(2, "AlignItems", AlignItems.Center);
        builder.AddAttribute(3, "Spacing", 2);
        builder.AddAttribute(4, "Class", "tw:text-sm tw:font-semibold tw:text-on-surface-variant");
        builder.AddAttribute(5, "ChildContent", (RenderFragment)(stack =>
        {
            stack.OpenComponent<MudProgressCircular>(6);
            stack.AddAttribute(7, "Indeterminate", true);
            stack.AddAttribute(8, "Size", Size.Small);
            stack.AddAttribute(9, "Color", Color.Default);
            stack.CloseComponent();
            stack.OpenElement(10, "span");
            stack.AddContent(11, text);
            stack.CloseElement();
        }));
        builder.CloseComponent();
    };

    #endregion Render

    #region Load & Dispose

    /// <summary>
    /// Loads everything the first render depends on, then clears IsLoading so the base component
    /// shows the page.
    /// </summary>
    protected override async Task OnInitializedAsync()
    {
        Logger.Process("INITIALIZING_ ASYNC {0}", nameof(Scan), LogLevel.Information);

        CascadingState.MainLayout?.Refresh(SuperAppScanNavigation.Items, false, true);

        // Reads the private cache under the key "PrivateCacheData" from local storage.
        PrivateCacheData = await UpdatedStorage.GetLocal<PrivateCacheData>("PrivateCacheData");
        IsAuthenticated = await AuthenticationService.IsAuthenticated();
        // If the public cache says scanning starts on, the reader is rendered on the first paint.
        IsScanEnabled = CascadingState.PublicCache.IsScanOnByDefault;
        IsMobile = await Status.IsMobileMedia();
        // Offline, the page starts disabled, so the submit button cannot be used.
        IsDisabled = !CascadingState.State.IsOnline;

        invitationPopupReference = DotNetObjectReference.Create(this);
        // Registers this component with script code under "invitationPopupInstanceReference"
        // before the first render.
        InitInvitationPopupInstance(invitationPopupReference);

        IsLoading = false;
    }

    private void InitInvitationPopupInstance(DotNetObjectReference<Scan> reference)
    {
        ((IJSInProcessRuntime)JsRuntime).InvokeVoid("invitationPopupInstanceReference", reference);
    }

    /// <summary>
    /// Releases the camera reader if it was ever created, then the JS reference, then the base
    /// component's resources.
    /// </summary>
    public override async ValueTask DisposeAsync()
    {
        Logger.Process("DISPOSING_ ASYNC {0}", nameof(Scan), LogLevel.Information);

        if (MultiFormatReaderRef != null)
            await MultiFormatReaderRef.DisposeAsync();
        invitationPopupReference?.Dispose();

        await base.DisposeAsync();
    }

    #endregion Load & Dispose

    #region Scan Qr Code

    /// <summary>
    /// Toggles the camera and clears any earlier failure. Turning it off disposes the reader and
    /// re-enables the form. Turning it on marks the page busy until StartVideo reports that the
    /// preview runs or failed.
    /// </summary>
    private async Task EnableDisableScan()
    {
        CameraFailure = CameraFailure.None;
        IsScanEnabled = !IsScanEnabled;
        if (!IsScanEnabled)
        {
            if (MultiFormatReaderRef is not null)
                await MultiFormatReaderRef.DisposeAsync();
            IsDisabled = false;
        }
        else
            IsDisabled = true;
    }

    /// <summary>
    /// Same as switching the camera on, but without toggling, so the failure state's button always
    /// restarts the reader.
    /// </summary>
    private void RetryCamera()
    {
        CameraFailure = CameraFailure.None;
        IsScanEnabled = true;
        IsDisabled = true;
    }

    /// <summary>
    /// The overlay tag on the camera card: the device label while the preview runs, a loading
    /// text while we wait for it, the cause when it could not start, or "Camera OFF"/"Webcam OFF"
    /// when the preview has been stopped.
    /// </summary>
    private RenderFragment CameraTag => __builder =>
    {
        __builder.OpenElement(0, "i");
        __builder.AddAttribute(1, "aria-hidden", "true");
        __builder.AddAttribute(2, "class", SUtility.IfTrueThen(IsMobile, "fasr fa-camera fa-fw ", "fasr fa-camera-web fa-fw "));
        __builder.CloseElement();
        __builder.OpenElement(3, "span");
        __builder.AddAttribute(4, "class", "tw:truncate");
        __builder.AddContent(5, CameraTagLabel);
        __builder.CloseElement();
    };

    /// <summary>
    /// The bottom hint on the camera card, asking to point the QR Code at the camera above.
    /// Hidden while a camera failure takes over the card body.
    /// </summary>
    private RenderFragment CameraHint => __builder =>
    {
        __builder.OpenElement(0, "span");
        __builder.AddAttribute(1, "class", "tw:inline-flex tw:items-center tw:gap-2 tw:font-semibold");
        __builder.OpenElement(2, "i");
        __builder.AddAttribute(3, "aria-hidden", "true");
        __builder.AddAttribute(4, "class", "fasr fa-info fa-fw ");
        __builder.CloseElement();
        __builder.AddContent(5, Localizer["Point the QR Code to the Camera above"].ToString());
        __builder.OpenElement(6, "i");
        __builder.AddAttribute(7, "aria-hidden", "true");
        __builder.AddAttribute(8, "class", "fasr fa-chevron-up fa-fw ");
        __builder.CloseElement();
        __builder.CloseElement();
    };

    /// <summary>
    /// Text beside the camera icon. With no failure and scanning on, it is the device label, or
    /// "...loading camera" until StartVideo sets the label. With scanning off, it is the off text
    /// for mobile or desktop. With a failure, it is the localized failure headline, so NotAllowed
    /// shows "Camera access is blocked".
    /// </summary>
    private string CameraTagLabel
        => CameraFailure is CameraFailure.None
            ? IsScanEnabled
                ? QrCodeInputDeviceLabel ?? Localizer["...loading camera"].ToString()
                : Localizer[IsMobile ? "Camera OFF" : "Webcam OFF"].ToString()
            : Localizer[CameraFailureHeadline(CameraFailure)].ToString();

    /// <summary>
    /// Localization keys for each failure kind; Other and any unlisted value fall through to the
    /// generic message.
    /// </summary>
    private static string CameraFailureHeadline(CameraFailure failure) => failure switch
    {
        CameraFailure.NotFound => "No camera found",
        CameraFailure.NotAllowed => "Camera access is blocked",
        CameraFailure.InUse => "The camera is busy",
        _ => "The camera could not start"
    };

    /// <summary>
    /// Longer guidance paired with CameraFailureHeadline. Every branch offers choosing a picture,
    /// which the failure state also provides as a button.
    /// </summary>
    private static string CameraFailureDescription(CameraFailure failure) => failure switch
    {
        CameraFailure.NotFound => "Connect a camera and try again, or choose a picture of the QR code instead.",
        CameraFailure.NotAllowed => "Allow camera access in the browser's site settings and try again, or choose a picture of the QR code instead.",
        CameraFailure.InUse => "Another app or tab is using the camera. Close it and try again, or choose a picture of the QR code instead.",
        _ => "Try again, or choose a picture of the QR code instead."
    };

    /// <summary>
    /// The preview cannot start, for the reason reported: no camera, blocked, or already
    /// in use by something else.
    /// </summary>
    private RenderFragment CameraFailureState(CameraFailure failure) => __builder =>
    {
        __builder.OpenComponent<MudStack>(0);
        __builder.AddAttribute(1, "Justify", Justify.Center);
        __builder.AddAttribute(2, "AlignItems", AlignItems.Center);
        __builder.AddAttribute(3, "Spacing", 0);
        __builder.AddAttribute(4, "Class", "tw:w-full tw:aspect-video");
        __builder.AddAttribute(5, "ChildContent", (RenderFragment)(stack =>
        {
            stack.OpenComponent<EmptyState>(6);
            stack.AddAttribute(7, "IconCss", SUtility.IfTrueThen(IsMobile, "fasr fa-camera-slash fa-fw ", "fasr fa-camera-web-slash fa-fw "));
            stack.AddAttribute(8, "Headline", Localizer[CameraFailureHeadline(failure)].ToString());
            stack.AddAttribute(9, "Description", Localizer[CameraFailureDescription(failure)].ToString());
            stack.AddAttribute(10, "Actions", (RenderFragment)(actions =>
            {
                actions.OpenComponent<SButtonFile>(11);
                actions.AddAttribute(12, "Accept", "image/png, image/jpeg");
                actions.AddAttribute(13, "Label", Localizer["Choose a picture"].ToString());
                actions.AddAttribute(14, "LeftIconCss", "fasr fa-image fa-fw ");
                actions.AddAttribute(15, "Load", EventCallback.Factory.Create<IBrowserFile>(this, ReadFileQrCode));
                actions.CloseComponent();

                actions.OpenComponent<SButton>(16);
                actions.AddAttribute(17, "BtnVariant", Variant.Outlined);
                actions.AddAttribute(18, "LeftIcon", "fasr fa-arrows-rotate fa-fw ");
                actions.AddAttribute(19, "Label", Localizer["Try again"].ToString());
                actions.AddAttribute(20, "OnClick", EventCallback.Factory.Create<MouseEventArgs>(this, RetryCamera));
                actions.CloseComponent();
            }));
            stack.CloseComponent();
        }));
        __builder.CloseComponent();
    };

    /// <summary>
    /// Handles the reader's start event. On error, it records the failure and turns scanning off.
    /// On success, it refreshes the cached device list, records the active device and label, and
    /// releases IsDisabled. Any exception is logged and not rethrown.
    /// </summary>
    private async Task StartVideo(MultiFormatReaderStartEventArgs args)
    {
        try
        {
            // On mobile, between 18:00 and 09:00 as SUtility.TimeBetween judges it, the torch flag
            // is set on the constraints used for later renders.
            if (IsMobile && SUtility.TimeBetween(DateTime.Now, new TimeSpan(18, 0, 0), new TimeSpan(9, 0, 0)))
                VideoProperties.Torch = true;

            // A DOM exception name means the browser refused or could not open the camera; it is
            // logged with its message before the state changes.
            if (args.DOMExceptionName is not null)
            {
                await CascadingState.ProcessError(
                    new Exception(args.DOMExceptionName + ": " + args.DOMExceptionMessage),
                    "Scan.StartVideo"
                    );

                // Maps the DOM exception name to a CameraFailure kind so the card can explain the
                // cause.
                CameraFailure = CameraFailures.FromDomException(args.DOMExceptionName);
                IsScanEnabled = false;
                IsDisabled = false;
                StateHasChanged(); // The render is triggered by a .NET event, Not by the UI.
                return;
            }

            // Only the count is compared. If the cache holds 2 devices and the reader reports 3,
            // the list is replaced. Two different lists of the same size leave the cache
            // unchanged.
            if (args.DeviceList is not null
           && (CascadingState.PublicCache.QrCodeDevices.Count is 0 || CascadingState.PublicCache.QrCodeDevices.Count != args.DeviceList.Count))
            {
                CascadingState.PublicCache.QrCodeDevices = args.DeviceList;
                // The cache is stored without a cascading re-render; this page re-renders anyway
                // because the event callback was created with this.
                CascadingState.UpdatePublicCacheNoStateHasChanged(CascadingState.PublicCache);
            }

            // The label comes from the freshly cached list. An id with no match, or a null label,
            // falls back to the localized "[Device without name/label]".
            if (args.DeviceId is not null)
            {
                QrCodeInputDevice = args.DeviceId;
                QrCodeInputDeviceLabel = CascadingState.PublicCache.QrCodeDevices
                                                .FirstOrDefault(d => d.DeviceId == QrCodeInputDevice)?.Label
                                                ?? Localizer["[Device without name/label]"];
            }

            // The preview runs, so the submit and the result panel are released.
            IsDisabled = false;
        }
        catch (Exception ex)
        {
            await Logger.ProcessError(ex, "Scan.StartVideo");
        }
    }

    /// <summary>
    /// Called for each code the camera decodes. It puts the text into the form and looks it up, or
    /// sets the capture message when the text is empty.
    /// </summary>
    private async ValueTask ReadQrCode(string code)
    {
        IsDisabled = true;
        CaptureErrorMessage = null;
        InvitationForm.InvitationCodeLink = code;
        IsDisabled = false;

        // Empty text from the reader is treated as a failed scan. StateHasChanged is called
        // directly so the message appears at once.
        if (string.IsNullOrEmpty(InvitationForm.InvitationCodeLink))
        {
            CaptureErrorMessage = Localizer["Can't process the image, QrCode not found"];
            IsDisabled = false;
            StateHasChanged();
            return;
        }

        // The same lookup a form submit runs, using the text just stored in InvitationForm.
        await FindSharedItem();
        IsDisabled = false;
    }

    #endregion Scan Qr Code

    #region Upload QR Code from image

    /// <summary>
    /// Receives the QR image as an IBrowserFile from the file picker and decodes it.
    /// </summary>
    private async Task ReadFileQrCode(IBrowserFile file)
    {
        // The page shows "Searching..." while the picture is read and handed off, and is
        // re-enabled afterwards whether or not that step failed.
        IsDisabled = true;

        // The file is read with a limit of 512000 bytes (500 KiB). A larger picture makes the
        // stream throw when it is opened, and the error is logged in
        // StartDecodeBarcodeFromStreamAsync.
        await StartDecodeBarcodeFromStreamAsync(file);

        IsDisabled = false;
    }

    /// <summary>
    /// Reads an uploaded QR image from its stream, converts it to a base64 data URI
    /// and passes it on to be decoded.
    /// </summary>
    private async ValueTask StartDecodeBarcodeFromStreamAsync(IBrowserFile file)
    {
        try
        {
            // The whole picture is buffered in memory because the base64 conversion needs the
            // complete byte array.
            await using var ms = new MemoryStream();
            await file.OpenReadStream(512000).CopyToAsync(ms);

            // For a PNG the prefix is "data:image/png;base64,", followed by the encoded bytes.
            string dataUri = "data:" + file.ContentType + ";base64," + Convert.ToBase64String(ms.ToArray());
            // Nothing returned by this call is used here, so the decoded text has to reach the
            // page by another route.
            Status.DecodeBase64QrCode(dataUri);
        }
        catch (Exception ex)
        {
            await Logger.ProcessError(ex, "Scan.StartDecodeBarcodeFromStreamAsync");
        }
    }

    #endregion Upload QR Code from image

    #region on QR Code Read result #

    /// <summary>
    /// Entry point callable from JavaScript through the DotNetObjectReference. It receives decoded
    /// text, or an error string that starts with "[E]".
    /// </summary>
    [JSInvokable]
    public async Task QrCodeDecodeResult(string result)
    {
        IsDisabled = true;
        InvitationErrorMessage = null;

        // Empty text and "[E]"-prefixed text both count as a failed decode. Only the non-empty
        // case is logged, and the user sees the same "QrCode not found" message in the result
        // panel.
        if (string.IsNullOrEmpty(result) || result.StartsWith("[E]"))
        {
            if (!string.IsNullOrEmpty(result))
                await Logger.ProcessError(result, "Scan.QrCodeDecodeResult");

            InvitationErrorMessage = Localizer["Can't process the image, QrCode not found"];
            IsDisabled = false;
            // A JS-invoked call is not a Blazor UI event, so without StateHasChanged the message
            // would not be drawn.
            StateHasChanged();
            return;
        }

        // Decoded text is placed in the form so FindSharedItem and the text field both see it.
        InvitationForm.InvitationCodeLink = result;
        await FindSharedItem();
        IsDisabled = false;
        // Re-renders for the same reason as above, after the lookup has set its result flags.
        StateHasChanged();
    }

    #endregion on QR Code Read result #

    #region find shared item

    /// <summary>
    /// Turns the form text into an invitation code and resolves it. If the code is cached for a
    /// signed-in user, it navigates at once. Otherwise it loads the configuration from the matching
    /// share service, merges it into the public cache and navigates to the route the service picks.
    /// Failures set InvitationErrorMessage.
    /// </summary>
    private async Task FindSharedItem()
    {
        // Old messages are cleared first so a new attempt never shows a stale error.
        InvitationErrorMessage = null;
        CaptureErrorMessage = null;

        // Offline it returns with no message; the text field is read-only offline and the submit
        // button starts disabled.
        if (!CascadingState.State.IsOnline)
            return;

        try
        {
            if (string.IsNullOrEmpty(InvitationForm.InvitationCodeLink))
                return;

            // Resolve the invitation code. A URL carries it as a query value (.../?ic=<code>)
            // or after ".../invite/"; any other text is taken as the code itself.
            string invitationCode;
            if (InvitationForm.InvitationCodeLink.StartsWith("https://"))
            {
                bool isUri = Uri.TryCreate(InvitationForm.InvitationCodeLink, UriKind.Absolute, out Uri? uri);
                // If the page was opened with its own ic value, every https text passes this
                // check, even one that is not a well-formed URI.
                bool isInviteCode = !string.IsNullOrEmpty(ic) || InvitationForm.InvitationCodeLink.Contains("invite");

                // Rejected only when the text is neither a well-formed absolute URI nor an
                // invitation link by the check above.
                if (!isUri && !isInviteCode)
                {
                    InvitationErrorMessage = Localizer["Invitation link not valid."];
                    return;
                }

                // The ic query value wins. Without it, the text after the last "invite/" is taken:
                // a path ending in "invite/ABC" gives "ABC". Split returns the whole string when
                // "invite/" is absent, so a valid link with neither form yields the full link as
                // the code.
                invitationCode = System.Web.HttpUtility.ParseQueryString(uri?.Query ?? "")["ic"]
                                  ?? InvitationForm.InvitationCodeLink.Split("invite/")[^1];
            }
            else
            {
                invitationCode = InvitationForm.InvitationCodeLink;
            }

            // Pick the share service that deals with this code, if any.
            var service = ServiceProvider.GetServices<IShareService>().FirstOrDefault(s => s.CanHandle(invitationCode));
            // No service recognises the code, so it is reported as an invalid link and nothing is
            // marked found.
            if (service is null)
            {
                IsDisabled = false;
                IsInviteFound = false;
                InvitationErrorMessage = Localizer["Invitation link not valid."];
                return;
            }

            // A signed-in user with this invitation already in the private cache goes straight to
            // the service's link with no server round trip.
            if (IsAuthenticated && service.HasCachedInvitation(PrivateCacheData, invitationCode))
            {
                IsDisabled = false;
                IsInviteFound = true;
                Navigation.NavigateTo(service.GetInvitationCodeLink(invitationCode), forceLoad: false, replace: false);
                return;
            }

            // The form field is replaced by the bare code, so a pasted link shows as just the code
            // after the lookup.
            InvitationForm.InvitationCodeLink = invitationCode;

            // Server lookup through the chosen service; its result decides between the error and
            // the found path.
            Landeza.Shared.WebResult result = await service.GetInvitationConfiguration(invitationCode);

            if (!result.IsValid)
            {
                // The error text comes from the result itself, localized through the page's
                // Localizer.
                InvitationErrorMessage = result.ToString(Localizer);
                IsDisabled = false;
                IsInviteFound = false;
                StateHasChanged();
                return;
            }

            IsDisabled = false;
            IsInviteFound = true;

            // The service knows how to merge its own configuration into the shared cache.
            service.ApplyInvitationResult(result, CascadingState.PublicCache);
            // Saved without a cascading re-render because the page navigates away on the next
            // line.
            CascadingState.UpdatePublicCacheNoStateHasChanged(CascadingState.PublicCache);

            // The service picks the destination from the code, the updated cache and whether the
            // user is signed in.
            Navigation.NavigateTo(service.ResolvePostScanRoute(invitationCode, CascadingState.PublicCache, IsAuthenticated), forceLoad: false, replace: false);

        }
        catch (Exception ex)
        {
            // Exceptions are logged and not rethrown. ReadQrCode and QrCodeDecodeResult clear
            // IsDisabled after this method returns.
            await Logger.ProcessError(ex, "Scan.FindSharedItem");
        }
    }

  
    #endregion find shared item
}
