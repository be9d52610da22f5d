/*
 * Shows a popup message and returns the chosen answer; by default it offers one Ok button in the
 * Error style.
 */
using System.Threading;
using System.Threading.Tasks;
using Landeza.Client.SharedComponents.Models.Enums;

namespace Landeza.Client.SharedComponents.Services;

public interface ILandezaDialogService
{
    Task<PopupAnswer> ShowPopup(
        string message,
        PopupType popupType = PopupType.Ok,
        PopupStyle popupStyle = PopupStyle.Error,
        CancellationToken ct = default);
}
