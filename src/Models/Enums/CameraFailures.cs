namespace Landeza.Client.SharedComponents.Models.Enums;

/// <summary>
/// Translates a DOMException <c>name</c> from a camera access failure
/// into a <see cref="CameraFailure"/> value the UI can switch on.
/// </summary>
public static class CameraFailures
{
    /// <summary>
    /// Several names map to one category so newer and older DOMException names land together; null
    /// or unknown names give Other.
    /// </summary>
    public static CameraFailure FromDomException(string name) => name switch
    {
        // No camera present or constraints could not be satisfied.
        "NotFoundError"
            or "DevicesNotFoundError"
            or "OverconstrainedError"
            or "ConstraintNotSatisfiedError" => CameraFailure.NotFound,

        // Access is denied.
        "SecurityError"
            or "NotAllowedError"
            or "PermissionDeniedError" => CameraFailure.NotAllowed,

        // The camera could not be started.
        "TrackStartError"
            or "NotReadableError"
            or "AbortError" => CameraFailure.InUse,

        _ => CameraFailure.Other,
    };
}
