/*
 * Whether a form adds a new item or edits an existing one.
 */
namespace Landeza.Client.SharedComponents.Models.Enums;

public enum FormActionEnum
{
	Add,
	Edit
}
