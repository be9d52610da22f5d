/*
 * Admin-only page that lists every account with its registration date, latest sign-in, plan and
 * status, and lets an administrator ban or unban accounts and download a data backup. On start it
 * shows the cached list from local storage, then fetches fresh stats from the user service and
 * writes them back under the same cache key. Ban toggles use that same cache key. The search text
 * feeds one predicate, Matches, which drives both the grid's quick filter and the visible-account
 * count. Clicking a row expands an inline detail panel. When that panel reports changed limits,
 * the whole list is reloaded with the row kept open.
 */
namespace Landeza.Client.SharedComponents.Pages;

using System.Net.Http.Json;
using System.Text.Json;
using System.Text.Json.Serialization;
using Components;
using Components.Admin;
using Components.Atoms;
using Helpers;
using Markdig;
using Microsoft.AspNetCore.Authorization;
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Authorization;
using Microsoft.AspNetCore.Components.Rendering;
using Microsoft.AspNetCore.Components.Web;
using Models;
using Models.Enums;
using MudBlazor;
using Services;
using Landeza.Shared;
using Landeza.Shared.User;
using Storage;

[Authorize(Policy = "isAdmin")]
[Route("/admin/activities")]
public class AdminActivities : LocalizableComponentBase
{
	[Inject] private IAppShell AppShell { get; set; }
	[Inject] private UserService UserService { get; set; }
	[Inject] private DataService DataService { get; set; }
	[Inject] private IExportService<DefaultDbDexieStorage> ExportService { get; set; }
	/// <summary>
	/// Holds the cached stats list under the key "UserStatsCacheOnly". It is read once during
	/// initialisation and rewritten after every successful reload and every successful ban toggle.
	/// </summary>
	[Inject] private IUpdatedStorage<DefaultDbDexieStorage> UpdatedStorage { get; set; }

	/// <summary>
	/// Besides the server data, each item carries UI state (IsOpen, IsEditLimitsOpen), so the list
	/// doubles as the store of which rows are expanded.
	/// </summary>
	private List<ViewUserStats> viewUsersStats = new();
	/// <summary>
	/// Kept non-null because OnSearchChanged coalesces null to empty, which lets Matches call Trim
	/// without a null check.
	/// </summary>
	private string search = string.Empty;
	/// <summary>
	/// Set only while a ban or unban request is running. Any non-null value disables the ban
	/// buttons on every row, not just the affected one, so two requests cannot overlap.
	/// </summary>
	private string? busyUserId;
	/// <summary>
	/// Uses the same predicate as the grid's QuickFilter, so the count matches the rows shown; with
	/// 10 accounts of which 3 contain "ann", it reads "3 accounts". It is recomputed on every
	/// render.
	/// </summary>
	private int VisibleCount => viewUsersStats.Count(Matches);

	protected override void BuildRenderTree(RenderTreeBuilder __builder)
	{
		__builder.OpenComponent<Toolbelt.Blazor.HeadElement.Title>(0);
		__builder.AddAttribute(1, "ChildContent", (RenderFragment)(__builder2 =>
		{
			__builder2.AddContent(2, (string)Localizer["Admin activities - {0}", AppShell.BrandName]);
		}));
		__builder.CloseComponent();
		__builder.AddMarkupContent(3, "\n\n");
		__builder.OpenComponent<MainContainer>(4);
		__builder.AddAttribute(5, "ChildContent", (RenderFragment)(__builder2 =>
		{
			__builder2.OpenComponent<MudStack>(6);
			__builder2.AddComponentParameter(7, "Spacing", 3);
			__builder2.AddComponentParameter(8, "Class", "tw:md:gap-4 tw:w-full tw:h-full");
			__builder2.AddAttribute(9, "ChildContent", (RenderFragment)(__builder3 =>
			{
				__builder3.OpenComponent<PageDescription>(10);
				__builder3.AddComponentParameter(11, "Title", (string)Localizer["Activities"]);
				__builder3.AddComponentParameter(12, "SubTitle", (string)Localizer["Accounts, limits and sign-in history of this app."]);
				__builder3.AddAttribute(13, "Actions", (RenderFragment)(__builder4 =>
				{
					__builder4.OpenComponent<SButton>(14);
					__builder4.AddComponentParameter(15, "BtnVariant", Variant.Outlined);
					__builder4.AddComponentParameter(16, "LeftIcon", "fasr fa-arrows-rotate fa-fw ");
					__builder4.AddComponentParameter(17, "Label", (string)Localizer["Reload"]);
					__builder4.AddComponentParameter(18, "HideLabelInMobile", true);
					__builder4.AddComponentParameter(19, "Disabled", IsDefaultDisabled);
					// Called without a user id, so only rows that are already open stay open after
					// the reload.
					__builder4.AddComponentParameter(20, "OnClick", EventCallback.Factory.Create<MouseEventArgs>(this, () => ReloadStats()));
					__builder4.CloseComponent();
					__builder4.AddMarkupContent(21, "\n\t\t\t\t");
					__builder4.OpenComponent<SActionMenu>(22);
					__builder4.AddAttribute(23, "ChildContent", (RenderFragment)(__builder5 =>
					{
						__builder5.OpenComponent<SMenuItem>(24);
						__builder5.AddComponentParameter(25, "IconCss", "fasr fa-download fa-fw ");
						__builder5.AddComponentParameter(26, "Label", (string)Localizer["Download a backup of this app's data"]);
						__builder5.AddComponentParameter(27, "Disabled", IsDefaultDisabled);
						__builder5.AddComponentParameter(28, "OnClick", EventCallback.Factory.Create<MouseEventArgs>(this, DownloadBackup));
						__builder5.CloseComponent();
					}));
					__builder4.CloseComponent();
				}));
				__builder3.CloseComponent();
				__builder3.AddMarkupContent(29, "\n\n\t\t");
				__builder3.OpenComponent<MudStack>(30);
				__builder3.AddComponentParameter(31, "Row", true);
				__builder3.AddComponentParameter(32, "AlignItems", AlignItems.Center);
				__builder3.AddComponentParameter(33, "Spacing", 2);
				__builder3.AddComponentParameter(34, "Class", "tw:w-full");
				__builder3.AddAttribute(35, "ChildContent", (RenderFragment)(__builder4 =>
				{
					__builder4.OpenComponent<MudTextField<string>>(36);
					__builder4.AddComponentParameter(37, "autocomplete", "off");
					__builder4.AddComponentParameter(38, "Class", "tw:flex-1");
					__builder4.AddComponentParameter(39, "Value", search);
					// With Immediate set, this fires on each keystroke, so the grid filter and
					// count update while typing.
					__builder4.AddComponentParameter(40, "ValueChanged", EventCallback.Factory.Create<string>(this, OnSearchChanged));
					__builder4.AddComponentParameter(41, "Immediate", true);
					__builder4.AddComponentParameter(42, "Variant", MudC.SearchVariant);
					__builder4.AddComponentParameter(43, "Margin", MudC.InputMargin);
					__builder4.AddComponentParameter(44, "Adornment", Adornment.End);
					__builder4.AddComponentParameter(45, "AdornmentIcon", "fasr fa-magnifying-glass fa-fw ");
					__builder4.AddComponentParameter(46, "AdornmentColor", MudC.SearchAdornmentColor);
					__builder4.AddComponentParameter(47, "Placeholder", (string)Localizer["username..."]);
					__builder4.AddComponentParameter(48, "AdornmentAriaLabel", (string)Localizer["Search accounts by username"]);
					__builder4.AddComponentParameter(49, "aria-label", Localizer["Search accounts by username"]);
					__builder4.CloseComponent();
					__builder4.AddMarkupContent(50, "\n\t\t\t");
					__builder4.OpenElement(51, "p");
					__builder4.AddAttribute(52, "class", "tw:shrink-0 tw:text-xs tw:text-on-surface-variant");
					__builder4.AddContent(53, (string)Localizer["{0} accounts", VisibleCount]);
					__builder4.CloseElement();
				}));
				__builder3.CloseComponent();
				__builder3.AddMarkupContent(54, "\n\n\t\t");
				__builder3.OpenElement(55, "div");
				__builder3.AddAttribute(56, "class", "tw:flex-1 tw:min-h-0");
				// The full-size spinner appears only when there is nothing to show yet. If cached
				// rows exist, the grid stays visible and uses its own Loading state during the
				// refresh.
				if (viewUsersStats.Count == 0 && IsLoading)
				{
					__builder3.OpenComponent<SLoading>(57);
					__builder3.AddComponentParameter(58, "Fill", true);
					__builder3.CloseComponent();
				}
				else
				{
					__builder3.OpenComponent<SDataGrid<ViewUserStats>>(59);
					__builder3.AddComponentParameter(60, "Fill", true);
					__builder3.AddComponentParameter(61, "Items", (IEnumerable<ViewUserStats>)viewUsersStats);
					// Rows are filtered client-side by username; the underlying list is never
					// shortened.
					__builder3.AddComponentParameter(62, "QuickFilter", new Func<ViewUserStats, bool>(Matches));
					__builder3.AddComponentParameter(63, "Loading", IsLoading);
					__builder3.AddComponentParameter(64, "RowClick", EventCallback.Factory.Create<DataGridRowClickEventArgs<ViewUserStats>>(this, OnRowClick));
					__builder3.AddComponentParameter(65, "RowClassFunc", new Func<ViewUserStats, int, string>(RowClass));
					// Supplies an extra row under each item; DetailRow returns null for closed
					// items so they get none.
					__builder3.AddComponentParameter(66, "ChildRowRenderer", new RenderFragment<CellContext<ViewUserStats>>(DetailRow));
					__builder3.AddAttribute(67, "Columns", (RenderFragment)(__builder4 =>
					{
						__builder4.OpenComponent<TemplateColumn<ViewUserStats>>(68);
						__builder4.AddComponentParameter(69, "Title", (string)Localizer["Username"]);
						__builder4.AddComponentParameter(70, "SortBy", new Func<ViewUserStats, object>(userStats => userStats.UserName));
						__builder4.AddAttribute(71, "CellTemplate", (RenderFragment<CellContext<ViewUserStats>>)(context => __builder5 =>
						{
							__builder5.OpenElement(72, "span");
							__builder5.AddAttribute(73, "class", "tw:inline-flex tw:max-w-full tw:flex-wrap tw:items-center tw:gap-2");
							__builder5.OpenElement(74, "span");
							// Deleted accounts keep their row but render the name in the muted
							// text colour.
							__builder5.AddAttribute(75, "class", "tw:break-words tw:font-semibold " + SUtility.IfTrueThen<string>(context.Item.IsDeleted, "tw:text-on-surface-variant", null));
							__builder5.AddContent(76, context.Item.UserName);
							__builder5.CloseElement();
							if (context.Item.IsAdmin)
							{
								__builder5.OpenElement(77, "span");
								__builder5.AddAttribute(78, "class", "tag");
								__builder5.AddContent(79, (string)Localizer["Administrator account"]);
								__builder5.CloseElement();
							}
							__builder5.CloseElement();
						}));
						__builder4.CloseComponent();
						__builder4.AddMarkupContent(80, "\n\t\t\t\t\t\t");
						__builder4.OpenComponent<TemplateColumn<ViewUserStats>>(81);
						__builder4.AddComponentParameter(82, "Title", (string)Localizer["Registered"]);
						__builder4.AddComponentParameter(83, "CellClass", "tw:whitespace-nowrap");
						__builder4.AddComponentParameter(84, "SortBy", new Func<ViewUserStats, object>(userStats => userStats.UserCreationDate));
						// Newest registrations come first by default.
						__builder4.AddComponentParameter(85, "InitialDirection", SortDirection.Descending);
						__builder4.AddAttribute(86, "CellTemplate", (RenderFragment<CellContext<ViewUserStats>>)(context => __builder5 =>
						{
							__builder5.AddContent(87, ShortDate(context.Item.UserCreationDate));
						}));
						__builder4.CloseComponent();
						__builder4.AddMarkupContent(88, "\n\t\t\t\t\t\t");
						__builder4.OpenComponent<TemplateColumn<ViewUserStats>>(89);
						__builder4.AddComponentParameter(90, "Title", (string)Localizer["Latest activity"]);
						__builder4.AddComponentParameter(91, "CellClass", "tw:whitespace-nowrap");
						// Sorts on the raw timestamp rather than the displayed text. Accounts with
						// no sign-ins sort as DateTime.MinValue, so they land at the bottom when
						// descending.
						__builder4.AddComponentParameter(92, "SortBy", new Func<ViewUserStats, object>(userStats => LatestActivity(userStats)));
						__builder4.AddAttribute(93, "CellTemplate", (RenderFragment<CellContext<ViewUserStats>>)(context => __builder5 =>
						{
							__builder5.AddContent(94, LatestActivityLabel(context.Item));
						}));
						__builder4.CloseComponent();
						__builder4.AddMarkupContent(95, "\n\t\t\t\t\t\t");
						__builder4.OpenComponent<TemplateColumn<ViewUserStats>>(96);
						__builder4.AddComponentParameter(97, "Title", (string)Localizer["Plan"]);
						// A missing plan sorts as an empty string, so free accounts group before
						// any named plan in ascending order.
						__builder4.AddComponentParameter(98, "SortBy", new Func<ViewUserStats, object>(userStats => userStats.PlanKey ?? string.Empty));
						__builder4.AddAttribute(99, "CellTemplate", (RenderFragment<CellContext<ViewUserStats>>)(context => __builder5 =>
						{
							__builder5.OpenElement(100, "span");
							__builder5.AddAttribute(101, "class", "tag");
							__builder5.AddContent(102, PlanLabel(context.Item));
							__builder5.CloseElement();
						}));
						__builder4.CloseComponent();
						__builder4.AddMarkupContent(103, "\n\t\t\t\t\t\t");
						__builder4.OpenComponent<TemplateColumn<ViewUserStats>>(104);
						__builder4.AddComponentParameter(105, "Title", (string)Localizer["Status"]);
						// Sorts by the localized label, so the order of Active, Banned and Deleted
						// depends on the current language.
						__builder4.AddComponentParameter(106, "SortBy", new Func<ViewUserStats, object>(userStats => StatusLabel(userStats)));
						__builder4.AddAttribute(107, "CellTemplate", (RenderFragment<CellContext<ViewUserStats>>)(context => __builder5 =>
						{
							__builder5.OpenElement(108, "span");
							// Error colouring needs banned and not deleted, matching StatusLabel,
							// where Deleted wins over Banned.
							__builder5.AddAttribute(109, "class", "tag " + SUtility.IfTrueThen<string>(context.Item.IsBanned && !context.Item.IsDeleted, "tw:text-error", null));
							__builder5.AddContent(110, StatusLabel(context.Item));
							__builder5.CloseElement();
						}));
						__builder4.CloseComponent();
						__builder4.AddMarkupContent(111, "\n\t\t\t\t\t\t");
						__builder4.OpenComponent<TemplateColumn<ViewUserStats>>(112);
						__builder4.AddComponentParameter(113, "Sortable", (bool?)false);
						__builder4.AddComponentParameter(114, "HeaderClass", "s-cell-end");
						__builder4.AddComponentParameter(115, "CellClass", "s-cell-end");
						__builder4.AddAttribute(116, "HeaderTemplate", (RenderFragment<HeaderContext<ViewUserStats>>)(context => __builder5 =>
						{
							__builder5.OpenElement(117, "span");
							__builder5.AddAttribute(118, "class", "tw:sr-only");
							__builder5.AddContent(119, (string)Localizer["Actions"]);
							__builder5.CloseElement();
						}));
						__builder4.AddAttribute(120, "CellTemplate", (RenderFragment<CellContext<ViewUserStats>>)(context => __builder5 =>
						{
							__builder5.OpenElement(121, "span");
							__builder5.AddAttribute(122, "class", "tw:inline-flex tw:items-center tw:justify-end tw:gap-2");
							// Stops clicks on the action buttons from also reaching the grid's
							// RowClick, which would toggle the detail row a second time.
							__builder5.AddEventStopPropagationAttribute(123, "onclick", true);
							if (CanBan(context.Item))
							{
								__builder5.OpenComponent<SButton>(124);
								__builder5.AddComponentParameter(125, "BtnVariant", Variant.Outlined);
								__builder5.AddComponentParameter(126, "BtnColor", Color.Error);
								__builder5.AddComponentParameter(127, "HideLabelInMobile", true);
								// Icon and label show the action that will happen: unlock when
								// banned, ban otherwise.
								__builder5.AddComponentParameter(128, "LeftIcon", SUtility.IfTrueThen<string>(context.Item.IsBanned, "fasr fa-unlock fa-fw ", "fasr fa-ban fa-fw "));
								__builder5.AddComponentParameter(129, "Label", (string)SUtility.IfTrueThen(context.Item.IsBanned, Localizer["Unban"], Localizer["Ban"]));
								__builder5.AddComponentParameter(130, "Disabled", busyUserId != null || IsDefaultDisabled);
								__builder5.AddComponentParameter(131, "OnClick", EventCallback.Factory.Create<MouseEventArgs>(this, () => ToggleBan(context.Item)));
								__builder5.CloseComponent();
							}
							__builder5.OpenComponent<SButtonIcon>(132);
							__builder5.AddComponentParameter(133, "BtnVariant", Variant.Text);
							__builder5.AddComponentParameter(134, "IconCss", SUtility.IfTrueThen<string>(context.Item.IsOpen, "fasr fa-chevron-down fa-fw ", "fasr fa-chevron-right fa-fw "));
							__builder5.AddComponentParameter(135, "SrLabel", (string)SUtility.IfTrueThen(context.Item.IsOpen, Localizer["Hide details"], Localizer["Show details"]));
							__builder5.AddComponentParameter(136, "OnClick", EventCallback.Factory.Create<MouseEventArgs>(this, () => ToggleDetail(context.Item)));
							__builder5.CloseComponent();
							__builder5.CloseElement();
						}));
						__builder4.CloseComponent();
					}));
					__builder3.AddAttribute(137, "NoRecordsContent", (RenderFragment)(__builder4 =>
					{
						// Empty content is shown when the grid has no rows after filtering. An
						// empty list means there are no accounts at all. Otherwise the search
						// matched nothing, so that message offers to clear the search.
						if (viewUsersStats.Count == 0)
						{
							__builder4.OpenComponent<EmptyState>(138);
							__builder4.AddComponentParameter(139, "IconCss", "fasr fa-users fa-fw ");
							__builder4.AddComponentParameter(140, "Headline", (string)Localizer["No accounts yet."]);
							__builder4.AddComponentParameter(141, "Description", (string)Localizer["Accounts appear here after their first sign-up on this app."]);
							__builder4.CloseComponent();
							return;
						}
						__builder4.OpenComponent<EmptyState>(142);
						__builder4.AddComponentParameter(143, "Dense", true);
						__builder4.AddComponentParameter(144, "IconCss", "fasr fa-magnifying-glass fa-fw ");
						__builder4.AddComponentParameter(145, "ContainerCss", "tw:p-3 tw:md:p-4");
						__builder4.AddComponentParameter(146, "Headline", (string)Localizer["No account found with username containing '{0}'", search]);
						__builder4.AddComponentParameter(147, "Description", (string)Localizer["Try another word, or clear the search."]);
						__builder4.AddAttribute(148, "Actions", (RenderFragment)(__builder5 =>
						{
							__builder5.OpenComponent<SButtonIcon>(149);
							__builder5.AddComponentParameter(150, "BtnVariant", Variant.Outlined);
							__builder5.AddComponentParameter(151, "IconCss", "fasr fa-times fa-fw ");
							__builder5.AddComponentParameter(152, "SrLabel", (string)Localizer["Clear the search"]);
							// Clearing goes through the same handler as typing, so search becomes
							// empty and Matches accepts every row again.
							__builder5.AddComponentParameter(153, "OnClick", EventCallback.Factory.Create<MouseEventArgs>(this, () => OnSearchChanged(string.Empty)));
							__builder5.CloseComponent();
						}));
						__builder4.CloseComponent();
					}));
					__builder3.CloseComponent();
				}
				__builder3.CloseElement();
			}));
			__builder2.CloseComponent();
		}));
		__builder.CloseComponent();
	}

	protected override async Task OnInitializedAsync()
	{
		// Swaps the layout's navigation to the admin item set before any data loads.
		CascadingState.MainLayout?.Refresh(SuperAppAdminNavigation.Items, false, true);
		// Shows the last cached list right away so the page is not blank while the request is in
		// flight.
		viewUsersStats = await UpdatedStorage.GetAll<ViewUserStats>("UserStatsCacheOnly");
		foreach (ViewUserStats userStats in viewUsersStats)
		{
			// Resets stored UI flags so the page always opens with every row collapsed, whatever
			// state was cached.
			userStats.IsOpen = false;
			userStats.IsEditLimitsOpen = false;
		}
		// Replaces the cached rows with server data. Because the open flags were just cleared, no
		// rows are reopened here.
		await ReloadStats();
	}

	/// <summary>
	/// Fetches fresh stats and replaces the list while preserving which rows are expanded.
	/// reopenUserId adds one more row to keep open, used after a detail panel changes limits.
	/// </summary>
	private async Task ReloadStats(string? reopenUserId = null)
	{
		IsLoading = true;
		// Renders immediately so the loading state is visible before the await.
		StateHasChanged();
		WebResult? webResult = await UserService.GetUsersStats();
		// Cleared before the validity check so a failed request does not leave the grid stuck in
		// its loading state.
		IsLoading = false;
		if (webResult.IsInvalid)
		{
			// On failure the previous list, including its open rows, stays on screen and the cache
			// is not touched.
			SUtility.AddResponseError(Snackbar, webResult);
			return;
		}
		// Open state is captured by UserId before the list is replaced, since the new items come
		// from the result and are matched only by id.
		HashSet<string> openUserIds = viewUsersStats.Where(userStats => userStats.IsOpen).Select(userStats => userStats.UserId).ToHashSet();
		if (reopenUserId != null)
		{
			// For example, if rows A and B are open and reopenUserId is C, then A, B and C are
			// expanded after the reload.
			openUserIds.Add(reopenUserId);
		}
		// If the result data is missing or of another type, the list becomes empty rather than
		// throwing.
		IEnumerable<ViewUserStats> users = webResult.Data as IEnumerable<ViewUserStats> ?? [];
		viewUsersStats = users.ToList();
		foreach (ViewUserStats userStats in viewUsersStats)
		{
			userStats.IsOpen = openUserIds.Contains(userStats.UserId);
		}
		// Persists the fresh list, with its restored open flags, so the next visit starts from it.
		await UpdatedStorage.SetAll("UserStatsCacheOnly", viewUsersStats, false, false);
	}

	private void OnSearchChanged(string value)
	{
		// Stores the raw text; trimming happens later in Matches, so the box keeps the user's
		// spaces.
		search = value ?? string.Empty;
	}

	private void ToggleDetail(ViewUserStats userStats)
	{
		userStats.IsOpen = !userStats.IsOpen;
	}

	private void OnRowClick(DataGridRowClickEventArgs<ViewUserStats> args)
	{
		// Row clicks and the chevron button share the same toggle, so both stay in sync.
		ToggleDetail(args.Item!);
	}

	/// <summary>
	/// Open rows get a highlight class, and the row index does not affect the result.
	/// </summary>
	private static string RowClass(ViewUserStats userStats, int index) => userStats.IsOpen ? "s-row-active" : string.Empty;

	/// <summary>
	/// Builds the expanded detail row for one item. The single cell spans the full width through a
	/// large colspan, so the layout does not depend on the column count.
	/// </summary>
	private RenderFragment? DetailRow(CellContext<ViewUserStats> context)
	{
		if (!context.Item.IsOpen)
		{
			return null;
		}
		return __builder2 =>
		{
			__builder2.OpenElement(154, "tr");
			__builder2.AddAttribute(155, "class", "mud-table-row s-row-detail");
			__builder2.OpenElement(156, "td");
			__builder2.AddAttribute(157, "class", "mud-table-cell");
			__builder2.AddAttribute(158, "colspan", "1000");
			__builder2.OpenComponent<AdminUserDetail>(159);
			__builder2.AddComponentParameter(160, "UserStats", context.Item);
			// Lets the detail panel trigger a full reload after it saves limits for a user.
			__builder2.AddComponentParameter(161, "OnLimitsUpdated", EventCallback.Factory.Create<string>(this, OnLimitsUpdated));
			__builder2.CloseComponent();
			__builder2.CloseElement();
			__builder2.CloseElement();
		};
	}

	/// <summary>
	/// Passes the user id so that row stays expanded even though the whole list is replaced.
	/// </summary>
	private Task OnLimitsUpdated(string userId) => ReloadStats(userId);

	/// <summary>
	/// A blank or whitespace-only search matches everything. Otherwise it is a trimmed,
	/// case-insensitive substring test, so " Ann " matches "joANNa". A null username only matches a
	/// blank search.
	/// </summary>
	private bool Matches(ViewUserStats userStats)
	{
		if (string.IsNullOrWhiteSpace(search))
		{
			return true;
		}
		string userName = userStats.UserName ?? string.Empty;
		return userName.Contains(search.Trim(), StringComparison.OrdinalIgnoreCase);
	}

	/// <summary>
	/// Latest activity is the newest OccurrenceDate among the sign-in entries. DateTime.MinValue
	/// serves as the "no sign-ins" marker that both the label and the sort rely on.
	/// </summary>
	private static DateTime LatestActivity(ViewUserStats userStats)
	{
		if (userStats.IPs == null || userStats.IPs.Count == 0)
		{
			return DateTime.MinValue;
		}
		return userStats.IPs.Max(signIn => signIn.OccurrenceDate);
	}

	/// <summary>
	/// Converts to the browser's local time before formatting in the current culture's short date
	/// pattern.
	/// </summary>
	private static string ShortDate(DateTime date) => date.ToLocalTime().ToShortDateString();

	private string LatestActivityLabel(ViewUserStats userStats)
	{
		DateTime latestActivity = LatestActivity(userStats);
		// The MinValue marker shows as "Never". Real dates use the culture's general short date
		// and time pattern.
		return latestActivity == DateTime.MinValue ? Localizer["Never"] : latestActivity.ToLocalTime().ToString("g");
	}

	private string PlanLabel(ViewUserStats userStats)
	{
		if (!string.IsNullOrWhiteSpace(userStats.PlanKey))
		{
			// Title-cases the plan key, so "pro" shows as "Pro until" followed by the period end
			// date. With no end date, the date part is empty.
			return Localizer["{0} until {1}", System.Globalization.CultureInfo.CurrentCulture.TextInfo.ToTitleCase(userStats.PlanKey), userStats.PlanPeriodEnd?.ToLocalTime().ToShortDateString() ?? string.Empty];
		}
		return Localizer["Free"];
	}

	/// <summary>
	/// Order matters: a deleted account reads "Deleted" even if it is also banned.
	/// </summary>
	private string StatusLabel(ViewUserStats userStats) => userStats switch
	{
		{ IsDeleted: true } => Localizer["Deleted"],
		{ IsBanned: true } => Localizer["Banned"],
		_ => Localizer["Active"]
	};

	/// <summary>
	/// Hides the ban button for administrators, deleted accounts and the signed-in admin's own row.
	/// If no current user is known, only the first two checks restrict it.
	/// </summary>
	private bool CanBan(ViewUserStats userStats)
	{
		return !userStats.IsAdmin && !userStats.IsDeleted && userStats.UserId != CascadingState.User?.UserId;
	}

	/// <summary>
	/// Asks for confirmation, calls ban or unban according to the current flag, then flips the flag
	/// locally instead of reloading the whole list.
	/// </summary>
	private async Task ToggleBan(ViewUserStats userStats)
	{
		string question = userStats.IsBanned ?
			Localizer["Unban {0}? The account can sign in again right away.", userStats.UserName]
			: Localizer["Ban {0}? The account is signed out within a minute and cannot sign in until it is unbanned.", userStats.UserName];
		PopupAnswer answer = await DialogService.ShowPopup(question, PopupType.YesNo, PopupStyle.Warning);
		if (answer != PopupAnswer.Yes)
		{
			return;
		}
		busyUserId = userStats.UserId;
		// Renders right away so every ban button is disabled while the request runs.
		StateHasChanged();
		WebResult? webResult = userStats.IsBanned
			? await UserService.UnbanUser(userStats.UserId)
			: await UserService.BanUser(userStats.UserId);
		// Cleared before the result check so the buttons re-enable after a failure as well.
		busyUserId = null;
		if (webResult.IsInvalid)
		{
			// On failure IsBanned is left unchanged, so the row still shows its real state.
			SUtility.AddResponseError(Snackbar, webResult);
			return;
		}
		userStats.IsBanned = !userStats.IsBanned;
		SUtility.AddResponseSuccess(Snackbar, userStats.IsBanned
			? Localizer["{0} is banned.", userStats.UserName]
			: Localizer["{0} can sign in again.", userStats.UserName]);
		// Rewrites the cache so the changed status survives a revisit before the next successful
		// reload.
		await UpdatedStorage.SetAll("UserStatsCacheOnly", viewUsersStats, false, false);
	}

	/// <summary>
	/// Warns that the export contains sensitive account data, then downloads it as a JSON file. A
	/// null or empty payload is reported as an error and nothing is saved.
	/// </summary>
	private async Task DownloadBackup()
	{
		PopupAnswer answer = await DialogService.ShowPopup(Localizer["The backup holds every account of this app, including emails and password hashes. Download it?"],
			PopupType.YesNo, PopupStyle.Warning);
		if (answer != PopupAnswer.Yes)
		{
			return;
		}
		byte[]? data = await DataService.GetData();
		if (data == null || data.Length == 0)
		{
			SUtility.AddResponseError(Snackbar, Localizer["The backup could not be downloaded."]);
			return;
		}
		// The name is the lowercased brand, then "-backup-", then a UTC timestamp with hyphens and
		// an underscore instead of colons, so it is valid as a file name.
		string fileName = $"{AppShell.BrandName.ToLowerInvariant()}-backup-{DateTime.UtcNow:yyyy-MM-dd_HH-mm-ss}.json";
		await ExportService.ExportData(fileName, data, "application/json");
	}
}
