/*
 * Shows a MudBlazor dialog built from the LandezaDialog component and turns how it closed into a
 * PopupAnswer. The message, type and style are passed as typed component parameters. The dialog
 * opens with an empty title and SDialog.DefaultOptions, and the call waits until the user closes
 * it.
 */
using MudBlazor;
using Landeza.Client.SharedComponents.Components.Popups;
using Landeza.Client.SharedComponents.Models.Enums;
using Landeza.Client.SharedComponents.Services;

namespace Landeza.Client.SharedComponents.Services;

public class LandezaDialogService : ILandezaDialogService
{
    private readonly IDialogService _dialogService;

    public LandezaDialogService(IDialogService dialogService)
    {
        _dialogService = dialogService;
    }

    public async Task<PopupAnswer> ShowPopup(string message,
                                             PopupType popupType = PopupType.Ok,
                                             PopupStyle popupStyle = PopupStyle.Error,
                                             CancellationToken ct = default)
    {
        DialogParameters<LandezaDialog> props = new()
                                               {
                                                   { x => x.Message, message },
                                                   { x => x.PopupType, popupType },
                                                   { x => x.PopupStyle, popupStyle }
                                               };

        IDialogReference dialog = await _dialogService.ShowAsync<LandezaDialog>(
            string.Empty, props, SDialog.DefaultOptions);
        
        var result = await dialog.Result;

        // A null result and a canceled close both give Cancel, so callers can't tell them apart.
        if (result == null || result.Canceled)
        {
            return PopupAnswer.Cancel;
        }

        // Data that is not a PopupAnswer, including null, falls back to the enum's default value
        // rather than Cancel.
        return result.Data is PopupAnswer answer
                   ? answer
                   : default;
    }
}
