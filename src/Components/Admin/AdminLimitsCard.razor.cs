/*
 * Shows a user's plan and limit values and lets an admin edit and save them. Display formats each
 * key from Keys against UserStats.Limits, StartEdit copies those limits into a form, and Submit
 * sends the form through UserService, then closes the editor and raises OnUpdated with the user id
 * so the parent can reload. The editor's open state is shared through UserStats.IsEditLimitsOpen,
 * so a parameter refresh during editing does not reset the form. Display and StartEdit both
 * require UserStats.Limits to be non-null.
 */
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Forms;
using MudBlazor;
using Landeza.Client.SharedComponents.Components.Atoms;
using Landeza.Client.SharedComponents.Helpers;
using Landeza.Client.SharedComponents.Models;
using Landeza.Client.SharedComponents.Services;
using Landeza.Shared;
using Landeza.Shared.User;
using System.Globalization;

namespace Landeza.Client.SharedComponents.Components.Admin;
public partial class AdminLimitsCard : LocalizableComponentBase
{
	/// <summary>
	/// Read for display and also written to: the edit flag on it is set and cleared here.
	/// </summary>
	[Parameter]
	public ViewUserStats UserStats { get; set; } = default!;

	/// <summary>
	/// Raised only after a successful save, with the edited user's id.
	/// </summary>
	[Parameter]
	public EventCallback<string> OnUpdated { get; set; }

	[Inject]
	private UserService UserService { get; set; } = default!;

	[Inject]
	private AppDescriptor Descriptor { get; set; } = default!;

	[Inject]
	private IEnumerable<IAppFeatures> Features { get; set; } = [];

	/// <summary>
	/// isEditing switches between view and edit mode; isSubmitting tracks the pending save;
	/// submitError holds the localized failure text.
	/// </summary>
	private bool isEditing;
	private bool isSubmitting;
	private string? submitError;
	private UpdateUserLimitsForm form = new();

	private DefaultPolicy? Limits => UserStats.Limits;

	// Limit fields shown, in a per-app order. Groups are included only
	// on apps that actually have groups.
	private IEnumerable<string> Keys
	{
		get
		{
			// The descriptor fixes which keys appear and their order.
			IEnumerable<string> keys = Descriptor.AdminLimitKeys;

			// If any registered feature reports groups, the group key is appended last; with none,
			// the descriptor's keys are used as they are.
			return Features.Any(feature => feature.HasGroups)
				? keys.Append("General_MaxAllowedGroups")
				: keys;
		}
	}

	// The account's current plan, or the free plan when it has none.
	private string PlanLine => string.IsNullOrWhiteSpace(UserStats.PlanKey)
		? Localizer["Free plan"]
		: Localizer[
			"Plan {0}, until {1}",
			CultureInfo.CurrentCulture.TextInfo.ToTitleCase(UserStats.PlanKey),
			UserStats.PlanPeriodEnd?.ToLocalTime().ToShortDateString() ?? string.Empty];

	protected override void OnInitialized()
	{
		// The card renders straight from its parameters, so it clears the inherited loading flag
		// at once.
		IsLoading = false;
	}

	protected override void OnParametersSet()
	{
		// Without this guard, a parent re-render while the editor is open would drop the admin
		// back to view mode.
		if (UserStats.IsEditLimitsOpen)
		{
			return;
		}

		this.isEditing = false;
	}

	/// <summary>
	/// Unknown keys render as an empty string, so a descriptor key with no case here shows a blank
	/// value rather than failing.
	/// </summary>
	private string Display(string key) => key switch
	{
		nameof(DefaultPolicy.Discussion_MaxMonthlyCreate) => Limits!.Discussion_MaxMonthlyCreate.ToDefaultLimit(Localizer["Unlimited"]),
		nameof(DefaultPolicy.Discussion_MaxAllowedUploadFiles) => Limits!.Discussion_MaxAllowedUploadFiles.ToDefaultLimit(Localizer["Unlimited"]),
		nameof(DefaultPolicy.Discussion_MaxAllowedFileSize) => Limits!.Discussion_MaxAllowedFileSize.ToDefaultLimitMBytesFromBytes(Localizer["Unlimited"]),
		nameof(DefaultPolicy.Discussion_ValidUploadFilesTypes) => string.Join(", ", Limits!.Discussion_ValidUploadFilesTypes ?? []),
		nameof(DefaultPolicy.PerspectiveExchange_MaxAllowedParticipants) => Limits!.PerspectiveExchange_MaxAllowedParticipants.ToDefaultLimit(Localizer["Unlimited"]),
		nameof(DefaultPolicy.PerspectiveExchange_MaxMonthlyCreate) => Limits!.PerspectiveExchange_MaxMonthlyCreate.ToDefaultLimit(Localizer["Unlimited"]),
		nameof(DefaultPolicy.PerspectiveExchange_PrivateSessionsEnabled) => Limits!.PerspectiveExchange_PrivateSessionsEnabled ? Localizer["Yes"] : Localizer["No"],
		nameof(DefaultPolicy.Timelines_MaxYearlyEvents) => Limits!.Timelines_MaxYearlyEvents.ToDefaultLimit(Localizer["Unlimited"]),
		nameof(DefaultPolicy.Timelines_MaxCategories) => Limits!.Timelines_MaxCategories.ToDefaultLimit(Localizer["Unlimited"]),
		nameof(DefaultPolicy.Workouts_MaxBackupSize) => Limits!.Workouts_MaxBackupSize.ToDefaultLimitMBytesFromBytes(Localizer["Unlimited"]),

		// Group policy limits.
		nameof(DefaultPolicy.General_MaxAllowedGroups) => Limits!.General_MaxAllowedGroups.ToDefaultLimit(Localizer["Unlimited"]),

		_ => string.Empty
	};

	private void StartEdit()
	{
		// A null type list becomes empty, so both the list and its text field start out blank.
		List<string> types = Limits!.Discussion_ValidUploadFilesTypes ?? [];

		this.form = new UpdateUserLimitsForm
		{
			UserId = UserStats.UserId,
			General_MaxAllowedGroups = Limits.General_MaxAllowedGroups,
			Discussion_MaxAllowedUploadFiles = Limits.Discussion_MaxAllowedUploadFiles,
			Discussion_MaxAllowedFileSize = Limits.Discussion_MaxAllowedFileSize,
			Discussion_MaxMonthlyCreate = Limits.Discussion_MaxMonthlyCreate,
			Discussion_ValidUploadFilesTypes = types.ToList(),
			Discussion_ValidUploadFilesTypesText = string.Join(", ", types),
			PerspectiveExchange_MaxAllowedParticipants = Limits.PerspectiveExchange_MaxAllowedParticipants,
			PerspectiveExchange_MaxMonthlyCreate = Limits.PerspectiveExchange_MaxMonthlyCreate,
			PerspectiveExchange_PrivateSessionsEnabled = Limits.PerspectiveExchange_PrivateSessionsEnabled,
			Timelines_MaxYearlyEvents = Limits.Timelines_MaxYearlyEvents,
			Timelines_MaxCategories = Limits.Timelines_MaxCategories,
			Workout_MaxBackupSize = Limits.Workouts_MaxBackupSize
		};

		this.submitError = null;
		this.isEditing = true;
		UserStats.IsEditLimitsOpen = true; // Keeps parameter updates from closing the editor.
	}

	private void CancelEdit()
	{
		this.isEditing = false;
		this.submitError = null;

		UserStats.IsEditLimitsOpen = false;
	}

	private void OnFileTypesChanged(string value)
	{
		// The raw text is kept as typed; only the parsed list is normalized.
		form.Discussion_ValidUploadFilesTypesText = value;

		// For example, " pdf, ,docx " gives ["pdf", "docx"]; a null value gives an empty list.
		form.Discussion_ValidUploadFilesTypes = (value ?? string.Empty)
			.Split(',', StringSplitOptions.TrimEntries | StringSplitOptions.RemoveEmptyEntries)
			.ToList();
	}

	private async Task Submit()
	{
		this.isSubmitting = true;
		this.submitError = null;

		// The flag stays true across the await, so it covers the whole request.
		WebResult result = await UserService.UpdateUserLimits(form);

		this.isSubmitting = false;

		if (result.IsInvalid)
		{
			// On failure the editor stays open with the form intact, so the admin can correct it
			// and resubmit.
			this.submitError = result.ToString(Localizer);

			return;
		}

		// Exit edit mode; the parent's refresh replaces the displayed values.
		this.isEditing = false;
		UserStats.IsEditLimitsOpen = false;

		SUtility.AddResponseSuccess(Snackbar, Localizer["Limits updated for {0}.", UserStats.UserName]);

		await OnUpdated.InvokeAsync(UserStats.UserId);
	}

	// The API stores file sizes in bytes; the field is edited in MB.
	private static readonly decimal BytesInMegaByte = 1048576; // 1024 * 1024

	/// <summary>
	/// Rounds to two decimals, for example 5242880 bytes gives 5.00 and 1500000 gives 1.43.
	/// </summary>
	private static decimal MegaBytes(long bytes) => Math.Round(bytes / BytesInMegaByte, 2);

	/// <summary>
	/// For example, 2.5 MB gives 2621440 bytes; fractional byte results are rounded to the nearest
	/// whole byte.
	/// </summary>
	private static long Bytes(decimal megaBytes) => (long)Math.Round(megaBytes * BytesInMegaByte);
}
