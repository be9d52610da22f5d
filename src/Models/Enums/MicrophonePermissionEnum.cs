/*
 * Microphone permission states: unknown, prompt, granted or denied.
 */
namespace Landeza.Client.SharedComponents.Models.Enums
{
	public enum MicrophonePermissionEnum
	{
		Unknown,
		Prompt,
		Granted,
		Denied
	}
}
