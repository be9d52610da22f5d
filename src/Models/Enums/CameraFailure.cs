/*
 * Reasons a camera could not be used, with None as the first value.
 */
namespace Landeza.Client.SharedComponents.Models.Enums;

public enum CameraFailure
{
	None,
	NotFound,
	NotAllowed,
	InUse,
	Other
}
