/*
 * Renders an admin detail panel for one user from the ViewUserStats passed in as UserStats. It
 * shows account facts, a limits card, a list of limit changes, a paged sign-in history and, when
 * any exist, activity snapshots. The list properties rebuild their sorted lists from UserStats
 * each time they are read, and they turn null collections into empty ones so the empty checks
 * work. The showSnapshots field is the only state the component keeps, and its toggle button flips
 * it to show or hide the table of earlier snapshots. Limit updates from the nested limits card go
 * straight out through OnLimitsUpdated.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using Landeza.Client.SharedComponents.Components.Atoms;
using Landeza.Client.SharedComponents.Helpers;
using Landeza.Shared;
using Microsoft.AspNetCore.Components;
using MudBlazor;
using Landeza.Shared.User;

namespace Landeza.Client.SharedComponents.Components.Admin
{
	/// <summary>
	/// Localizer and Snackbar are used here but declared nowhere in this class, so they come from
	/// LocalizableComponentBase or its own bases.
	/// </summary>
	public class AdminUserDetail : LocalizableComponentBase
	{
		/// <summary>
		/// Rows per page in the sign-in grid, and also the limit above which a pager is shown. For
		/// example, 25 sign-ins give a pager with 20 rows on the first page, while 20 or fewer give
		/// no pager at all.
		/// </summary>
		private const int SignInsPageSize = 20;

		/// <summary>
		/// Page sizes offered by the pager. The first entry equals SignInsPageSize, so the pager's
		/// initial choice matches the rows the grid starts with; keep the two in step.
		/// </summary>
		private static readonly int[] SignInPageSizes = { 20, 50, 100 };

		/// <summary>
		/// Starts false, so earlier snapshots are hidden at first. Only the toggle button flips it,
		/// and as a field it keeps its value when UserStats changes.
		/// </summary>
		private bool showSnapshots;

		/// <summary>
		/// Marked default!, so it is assumed to be set before the first render; every section reads
		/// it, and a null value would throw.
		/// </summary>
		[Parameter]
		public ViewUserStats UserStats { get; set; } = default!;

		/// <summary>
		/// Not handled here, only passed on as the limits card's OnUpdated callback.
		/// </summary>
		[Parameter]
		public EventCallback<string> OnLimitsUpdated { get; set; }

		/// <summary>
		/// Used only by CopyUserId.
		/// </summary>
		[Inject]
		private Services.ClipboardService Clipboard { get; set; } = default!;

		/// <summary>
		/// A null CurrentPolicies gives a fresh empty list, so the Count check and the loop during
		/// rendering never see null.
		/// </summary>
		private List<string> Policies => UserStats.CurrentPolicies ?? new List<string>();

		/// <summary>
		/// Sorted newest first on every read. The render reads it twice (Count, then foreach), so
		/// the sort runs twice for each render.
		/// </summary>
		private List<ViewLimitChange> LimitChanges =>
			(UserStats.LimitChanges ?? new List<ViewLimitChange>())
				.OrderByDescending(change => change.ChangedOn)
				.ToList();

		/// <summary>
		/// Same null handling and newest-first order as LimitChanges. The grid gets this already
		/// sorted, and its Date column also starts out sorted descending, so the two orders agree.
		/// </summary>
		private List<ViewUserStatsIPPoint> SignIns =>
			(UserStats.IPs ?? new List<ViewUserStatsIPPoint>())
				.OrderByDescending(signIn => signIn.OccurrenceDate)
				.ToList();

		/// <summary>
		/// Pager content for the sign-in grid, fed the fixed page-size choices. It is attached only
		/// when there are more sign-ins than fit on one page.
		/// </summary>
		private Microsoft.AspNetCore.Components.RenderFragment SignInsPager => (__builder2) =>
		{
			__builder2.OpenComponent<MudBlazor.MudDataGridPager<ViewUserStatsIPPoint>>(157);
			__builder2.AddComponentParameter(158, "PageSizeOptions", Microsoft.AspNetCore.Components.CompilerServices.RuntimeHelpers.TypeCheck<int[]>(SignInPageSizes));
			__builder2.CloseComponent();
		};

		/// <summary>
		/// Counts?.Count &gt; 0 is false for both a null and an empty Counts, so such snapshots are
		/// dropped. Every remaining snapshot has a non-null Counts, which CountKeys, CountLabel and
		/// the render rely on. Index 0 is the latest snapshot that has counts.
		/// </summary>
		private List<ViewUserStatsDataPoint> Snapshots =>
			(UserStats.DataPoints ?? new List<ViewUserStatsDataPoint>())
				.Where(snapshot => snapshot.Counts?.Count > 0)
				.OrderByDescending(snapshot => snapshot.DataPointCreationDate)
				.ToList();

		/// <summary>
		/// Every snapshot but the latest, for the earlier-snapshots grid. Its size is
		/// Snapshots.Count - 1, which the toggle label also shows.
		/// </summary>
		private List<ViewUserStatsDataPoint> EarlierSnapshots => Snapshots.Skip(1).ToList();

		/// <summary>
		/// Union of count keys across the given snapshots, each key once. It reads Counts without a
		/// null check, so it needs lists already filtered like Snapshots.
		/// </summary>
		private static List<string> CountKeys(List<ViewUserStatsDataPoint> snapshots) =>
			snapshots.SelectMany(snapshot => snapshot.Counts.Keys).Distinct().ToList();

		/// <summary>
		/// Gives an empty string when a snapshot lacks the key, so a key missing from an older
		/// snapshot shows a blank cell rather than a zero.
		/// </summary>
		private static string CountLabel(ViewUserStatsDataPoint snapshot, string key) =>
			snapshot.Counts.TryGetValue(key, out var count) ? count.ToDefaultCount() : string.Empty;

		/// <summary>
		/// Maps known event codes to localized labels and passes any other code through as raw
		/// text. The Event column sorts by this too, so sorting follows the shown label rather than
		/// the code.
		/// </summary>
		private string SignInLabel(string occurrenceType) => occurrenceType switch
		{
			"OrdinarySignUp" => Localizer["Signed up"],
			"OrdinaryLogin" => Localizer["Signed in"],
			"OrdinaryLogout" => Localizer["Signed out"],
			"InvitationSignUp" => Localizer["Signed up from an invitation"],
			"InvitationLogin" => Localizer["Signed in from an invitation"],
			_ => occurrenceType,
		};

		/// <summary>
		/// The success message is shown only after the clipboard write completes. If the write
		/// throws, the snackbar line is never reached.
		/// </summary>
		private async Task CopyUserId()
		{
			await Clipboard.WriteTextAsync(UserStats.UserId);
			SUtility.AddResponseSuccess(Snackbar, Localizer["User id copied."]);
		}

		/// <summary>
		/// Builds the panel as a grid that is one column wide by default and two from the md
		/// breakpoint up. The sections appear in this order: account, limits card, limit changes,
		/// sign-in history and the activity section, which is conditional.
		/// </summary>
		protected override void BuildRenderTree(Microsoft.AspNetCore.Components.Rendering.RenderTreeBuilder __builder)
		{
			__builder.OpenElement(0, "div");
			__builder.AddAttribute(1, "class", "surface-card-low tw:grid tw:grid-cols-1 tw:gap-3 tw:p-3 tw:md:grid-cols-2 tw:md:gap-4 tw:md:p-4");
			__builder.OpenElement(2, "section");
			__builder.AddAttribute(3, "class", "surface-card tw:flex tw:flex-col tw:gap-2 tw:p-2 tw:md:p-3");
			__builder.OpenElement(4, "h3");
			__builder.AddAttribute(5, "class", "section-title");
			__builder.AddContent(6, Localizer["Account"]);
			__builder.CloseElement();
			__builder.AddMarkupContent(7, "\n\t\t");
			__builder.OpenElement(8, "dl");
			__builder.AddAttribute(9, "class", "tw:grid tw:grid-cols-[auto_minmax(0,1fr)] tw:items-center tw:gap-x-3 tw:gap-y-1 tw:text-xs tw:md:text-sm");
			__builder.OpenElement(10, "dt");
			__builder.AddAttribute(11, "class", "tw:font-semibold");
			__builder.AddContent(12, Localizer["User id"]);
			__builder.CloseElement();
			__builder.AddMarkupContent(13, "\n\t\t\t");
			__builder.OpenElement(14, "dd");
			__builder.AddAttribute(15, "class", "tw:min-w-0");
			__builder.OpenElement(16, "span");
			__builder.AddAttribute(17, "class", "tw:inline-flex tw:max-w-full tw:items-center tw:gap-1");
			__builder.OpenElement(18, "span");
			__builder.AddAttribute(19, "class", "tw:truncate tw:font-mono");
			__builder.AddContent(20, UserStats.UserId);
			__builder.CloseElement();
			__builder.AddMarkupContent(21, "\n\t\t\t\t\t");
			__builder.OpenComponent<Landeza.Client.SharedComponents.Components.Atoms.SButtonIcon>(22);
			__builder.AddComponentParameter(23, "BtnVariant", Microsoft.AspNetCore.Components.CompilerServices.RuntimeHelpers.TypeCheck<global::MudBlazor.Variant>(global::MudBlazor.Variant.Text));
			__builder.AddComponentParameter(24, "IconCss", Microsoft.AspNetCore.Components.CompilerServices.RuntimeHelpers.TypeCheck<string?>("fasr fa-copy fa-fw "));
			__builder.AddComponentParameter(25, "SrLabel", Microsoft.AspNetCore.Components.CompilerServices.RuntimeHelpers.TypeCheck<string?>(Localizer["Copy the user id"]));
			__builder.AddComponentParameter(26, "OnClick", Microsoft.AspNetCore.Components.CompilerServices.RuntimeHelpers.TypeCheck<Microsoft.AspNetCore.Components.EventCallback<Microsoft.AspNetCore.Components.Web.MouseEventArgs>>(Microsoft.AspNetCore.Components.EventCallback.Factory.Create<Microsoft.AspNetCore.Components.Web.MouseEventArgs>(this, CopyUserId)));
			__builder.CloseComponent();
			__builder.CloseElement();
			__builder.CloseElement();
			__builder.AddMarkupContent(27, "\n\t\t\t");
			__builder.OpenElement(28, "dt");
			__builder.AddAttribute(29, "class", "tw:font-semibold");
			__builder.AddContent(30, Localizer["Registered"]);
			__builder.CloseElement();
			__builder.AddMarkupContent(31, "\n\t\t\t");
			__builder.OpenElement(32, "dd");
			// Converted to local time and formatted with "g", the short date plus short time of
			// the current culture.
			__builder.AddContent(33, UserStats.UserCreationDate.ToLocalTime().ToString("g"));
			__builder.CloseElement();
			// The deletion row appears only for deleted users. A deleted user with no DeletionDate
			// shows the localized "N/A".
			if (UserStats.IsDeleted)
			{
				__builder.OpenElement(34, "dt");
				__builder.AddAttribute(35, "class", "tw:font-semibold");
				__builder.AddContent(36, Localizer["Deleted on"]);
				__builder.CloseElement();
				__builder.AddMarkupContent(37, "\n\t\t\t\t");
				__builder.OpenElement(38, "dd");
				__builder.AddContent(39, UserStats.DeletionDate?.ToLocalTime().ToString("g") ?? Localizer["N/A"]);
				__builder.CloseElement();
			}
			__builder.OpenElement(40, "dt");
			__builder.AddAttribute(41, "class", "tw:font-semibold");
			__builder.AddContent(42, Localizer["Policies"]);
			__builder.CloseElement();
			__builder.AddMarkupContent(43, "\n\t\t\t");
			__builder.OpenElement(44, "dd");
			__builder.AddAttribute(45, "class", "tw:min-w-0");
			// An empty policy list shows a muted "None" instead of an empty list element.
			if (Policies.Count == 0)
			{
				__builder.OpenElement(46, "span");
				__builder.AddAttribute(47, "class", "tw:text-on-surface-variant");
				__builder.AddContent(48, Localizer["None"]);
				__builder.CloseElement();
			}
			else
			{
				__builder.OpenElement(49, "ul");
				__builder.AddAttribute(50, "class", "tw:flex tw:flex-wrap tw:gap-1");
				foreach (var policy in Policies)
				{
					__builder.OpenElement(51, "li");
					__builder.AddAttribute(52, "class", "tag");
					__builder.AddContent(53, policy);
					__builder.CloseElement();
				}
				__builder.CloseElement();
			}
			__builder.CloseElement();
			__builder.CloseElement();
			__builder.CloseElement();
			__builder.AddMarkupContent(54, "\n\n\t");
			// The card gets the same UserStats. Its OnUpdated is wired to this component's
			// OnLimitsUpdated, so whoever set that parameter receives the card's string payload.
			__builder.OpenComponent<AdminLimitsCard>(55);
			__builder.AddComponentParameter(56, "UserStats", Microsoft.AspNetCore.Components.CompilerServices.RuntimeHelpers.TypeCheck<Landeza.Shared.User.ViewUserStats>(UserStats));
			__builder.AddComponentParameter(57, "OnUpdated", Microsoft.AspNetCore.Components.CompilerServices.RuntimeHelpers.TypeCheck<Microsoft.AspNetCore.Components.EventCallback<string>>(Microsoft.AspNetCore.Components.EventCallback.Factory.Create<string>(this, OnLimitsUpdated)));
			__builder.CloseComponent();
			__builder.AddMarkupContent(58, "\n\n\t");
			__builder.OpenElement(59, "section");
			__builder.AddAttribute(60, "class", "surface-card tw:flex tw:flex-col tw:gap-2 tw:p-2 tw:md:p-3");
			__builder.OpenElement(61, "h3");
			__builder.AddAttribute(62, "class", "section-title");
			__builder.AddContent(63, Localizer["Limit changes"]);
			__builder.CloseElement();
			// With no limit changes, a dense empty state explains what would appear here.
			if (LimitChanges.Count == 0)
			{
				__builder.OpenComponent<Landeza.Client.SharedComponents.Components.Atoms.EmptyState>(64);
				__builder.AddComponentParameter(65, "Dense", Microsoft.AspNetCore.Components.CompilerServices.RuntimeHelpers.TypeCheck<bool>(true));
				__builder.AddComponentParameter(66, "IconCss", Microsoft.AspNetCore.Components.CompilerServices.RuntimeHelpers.TypeCheck<string?>("fasr fa-clock fa-fw "));
				__builder.AddComponentParameter(67, "Headline", Microsoft.AspNetCore.Components.CompilerServices.RuntimeHelpers.TypeCheck<string?>(Localizer["No limit changes yet."]));
				__builder.AddComponentParameter(68, "Description", Microsoft.AspNetCore.Components.CompilerServices.RuntimeHelpers.TypeCheck<string?>(Localizer["Plan activations and manual edits appear here with their reason."]));
				__builder.CloseComponent();
			}
			else
			{
				__builder.OpenElement(69, "ul");
				__builder.AddAttribute(70, "class", "tw:flex tw:flex-col tw:divide-y tw:divide-black/10 tw:dark:divide-white/10 tw:text-xs tw:md:text-sm");
				foreach (var change in LimitChanges)
				{
					__builder.OpenElement(71, "li");
					__builder.AddAttribute(72, "class", "tw:flex tw:flex-col tw:gap-1 tw:py-2");
					__builder.OpenElement(73, "span");
					__builder.AddAttribute(74, "class", "tw:text-on-surface-variant");
					__builder.AddContent(75, change.ChangedOn.ToLocalTime().ToString("g"));
					__builder.CloseElement();
					__builder.AddMarkupContent(76, "\n\t\t\t\t\t\t");
					__builder.OpenElement(77, "span");
					__builder.AddAttribute(78, "class", "tw:break-words");
					__builder.AddContent(79, change.Reason);
					__builder.CloseElement();
					__builder.CloseElement();
				}
				__builder.CloseElement();
			}
			__builder.CloseElement();
			__builder.AddMarkupContent(80, "\n\n\t");
			__builder.OpenElement(81, "section");
			__builder.AddAttribute(82, "class", "surface-card tw:flex tw:flex-col tw:gap-2 tw:p-2 tw:md:p-3");
			__builder.OpenElement(83, "h3");
			__builder.AddAttribute(84, "class", "section-title");
			__builder.AddContent(85, Localizer["Sign-in history"]);
			__builder.CloseElement();
			// With no sign-ins, an empty state replaces the grid entirely, so the grid only ever
			// receives a non-empty list.
			if (SignIns.Count == 0)
			{
				__builder.OpenComponent<Landeza.Client.SharedComponents.Components.Atoms.EmptyState>(86);
				__builder.AddComponentParameter(87, "Dense", Microsoft.AspNetCore.Components.CompilerServices.RuntimeHelpers.TypeCheck<bool>(true));
				__builder.AddComponentParameter(88, "IconCss", Microsoft.AspNetCore.Components.CompilerServices.RuntimeHelpers.TypeCheck<string?>("fasr fa-sign-in fa-fw "));
				__builder.AddComponentParameter(89, "Headline", Microsoft.AspNetCore.Components.CompilerServices.RuntimeHelpers.TypeCheck<string?>(Localizer["No sign-ins recorded."]));
				__builder.AddComponentParameter(90, "Description", Microsoft.AspNetCore.Components.CompilerServices.RuntimeHelpers.TypeCheck<string?>(Localizer["Sign-ups, sign-ins and sign-outs appear here with the address they came from."]));
				__builder.CloseComponent();
			}
			else
			{
				__builder.OpenComponent<Landeza.Client.SharedComponents.Components.Atoms.SDataGrid<ViewUserStatsIPPoint>>(91);
				__builder.AddComponentParameter(92, "Nested", Microsoft.AspNetCore.Components.CompilerServices.RuntimeHelpers.TypeCheck<bool>(true));
				__builder.AddComponentParameter(93, "Items", Microsoft.AspNetCore.Components.CompilerServices.RuntimeHelpers.TypeCheck<System.Collections.Generic.IEnumerable<Landeza.Shared.User.ViewUserStatsIPPoint>>(SignIns));
				__builder.AddComponentParameter(94, "RowsPerPage", Microsoft.AspNetCore.Components.CompilerServices.RuntimeHelpers.TypeCheck<int>(SignInsPageSize));
				// Passing default leaves the grid without pager content when all sign-ins fit on
				// one page.
				__builder.AddComponentParameter(95, "PagerContent", SignIns.Count > SignInsPageSize ? SignInsPager : default);
				__builder.AddAttribute(96, "Columns", (Microsoft.AspNetCore.Components.RenderFragment)((__builder2) => {
					__builder2.OpenComponent<MudBlazor.TemplateColumn<ViewUserStatsIPPoint>>(97);
					__builder2.AddComponentParameter(98, "Title", Microsoft.AspNetCore.Components.CompilerServices.RuntimeHelpers.TypeCheck<string?>(Localizer["Date"]));
					__builder2.AddComponentParameter(99, "CellClass", "tw:whitespace-nowrap");
					// Sorts on the raw date, not on the formatted text, so the order stays
					// chronological whatever the culture's date format.
					__builder2.AddComponentParameter(100, "SortBy", (System.Func<Landeza.Shared.User.ViewUserStatsIPPoint, object>)((ViewUserStatsIPPoint signIn) => signIn.OccurrenceDate));
					__builder2.AddComponentParameter(101, "InitialDirection", Microsoft.AspNetCore.Components.CompilerServices.RuntimeHelpers.TypeCheck<MudBlazor.SortDirection>(MudBlazor.SortDirection.Descending));
					__builder2.AddAttribute(102, "CellTemplate", (Microsoft.AspNetCore.Components.RenderFragment<MudBlazor.CellContext<ViewUserStatsIPPoint>>)((context) => (__builder3) => {
						__builder3.AddContent(103, context.Item.OccurrenceDate.ToLocalTime().ToString("g"));
					}));
					__builder2.CloseComponent();
					__builder2.AddMarkupContent(104, "\n\t\t\t\t\t");
					__builder2.OpenComponent<MudBlazor.TemplateColumn<ViewUserStatsIPPoint>>(105);
					__builder2.AddComponentParameter(106, "Title", Microsoft.AspNetCore.Components.CompilerServices.RuntimeHelpers.TypeCheck<string?>(Localizer["Event"]));
					__builder2.AddComponentParameter(107, "CellClass", "tw:whitespace-nowrap");
					// Sorting uses the same localized label the cell shows, so the order matches
					// what the user reads.
					__builder2.AddComponentParameter(108, "SortBy", (System.Func<Landeza.Shared.User.ViewUserStatsIPPoint, object>)((ViewUserStatsIPPoint signIn) => SignInLabel(signIn.OccurrenceType)));
					__builder2.AddAttribute(109, "CellTemplate", (Microsoft.AspNetCore.Components.RenderFragment<MudBlazor.CellContext<ViewUserStatsIPPoint>>)((context) => (__builder3) => {
						__builder3.AddContent(110, SignInLabel(context.Item.OccurrenceType));
					}));
					__builder2.CloseComponent();
					__builder2.AddMarkupContent(111, "\n\t\t\t\t\t");
					__builder2.OpenComponent<MudBlazor.PropertyColumn<ViewUserStatsIPPoint, string>>(112);
					// A plain property column bound to the IP string; the monospace class with
					// break-all lets long addresses wrap at any character.
					__builder2.AddComponentParameter(113, "Property", (System.Linq.Expressions.Expression<System.Func<Landeza.Shared.User.ViewUserStatsIPPoint, string>>)(signIn => signIn.IP));
					__builder2.AddComponentParameter(114, "Title", Microsoft.AspNetCore.Components.CompilerServices.RuntimeHelpers.TypeCheck<string?>(Localizer["Address"]));
					__builder2.AddComponentParameter(115, "CellClass", "tw:font-mono tw:break-all");
					__builder2.CloseComponent();
				}));
				__builder.CloseComponent();
			}
			__builder.CloseElement();
			// The whole activity section is left out when no snapshot has counts.
			if (Snapshots.Count > 0)
			{
				var latest = Snapshots[0];
				// Keys come from all snapshots, the latest included, so the earlier grid has a
				// column for every key ever seen, even one the latest lacks.
				var countKeys = CountKeys(Snapshots);
				__builder.OpenElement(116, "section");
				__builder.AddAttribute(117, "class", "surface-card tw:flex tw:flex-col tw:gap-2 tw:p-2 tw:md:col-span-2 tw:md:p-3");
				__builder.OpenElement(118, "h3");
				__builder.AddAttribute(119, "class", "section-title");
				// The heading shows only the date of the latest snapshot, in local time and short
				// date form.
				__builder.AddContent(120, Localizer["Activity on {0}", latest.DataPointCreationDate.ToLocalTime().ToShortDateString()]);
				__builder.CloseElement();
				__builder.AddMarkupContent(121, "\n\t\t\t");
				__builder.OpenElement(122, "ul");
				__builder.AddAttribute(123, "class", "tw:grid tw:grid-cols-2 tw:gap-2 tw:md:grid-cols-4 tw:md:gap-3");
				// Only keys present in the latest snapshot get a tile, in the order of countKeys.
				foreach (var key in countKeys.Where(latest.Counts.ContainsKey))
				{
					__builder.OpenElement(124, "li");
					__builder.AddAttribute(125, "class", "surface-card-low tw:flex tw:flex-col tw:gap-1 tw:p-2 tw:md:p-3");
					__builder.OpenElement(126, "span");
					__builder.AddAttribute(127, "class", "tw:text-xl tw:font-bold tw:leading-tight tw:text-on-surface");
					// The indexer cannot miss here, because the loop is filtered by ContainsKey on
					// the same dictionary.
					__builder.AddContent(128, latest.Counts[key].ToDefaultCount());
					__builder.CloseElement();
					__builder.AddMarkupContent(129, "\n\t\t\t\t\t\t");
					__builder.OpenElement(130, "span");
					__builder.AddAttribute(131, "class", "tw:text-xs tw:text-on-surface-variant");
					__builder.AddContent(132, Localizer[key]);
					__builder.CloseElement();
					__builder.CloseElement();
				}
				__builder.CloseElement();
				// The toggle and the earlier grid appear only when at least one earlier snapshot
				// exists.
				if (Snapshots.Count > 1)
				{
					__builder.OpenComponent<Landeza.Client.SharedComponents.Components.Atoms.SButton>(133);
					__builder.AddComponentParameter(134, "BtnVariant", Microsoft.AspNetCore.Components.CompilerServices.RuntimeHelpers.TypeCheck<global::MudBlazor.Variant>(global::MudBlazor.Variant.Text));
					__builder.AddComponentParameter(135, "Class", Microsoft.AspNetCore.Components.CompilerServices.RuntimeHelpers.TypeCheck<string?>("tw:self-start"));
					__builder.AddComponentParameter(136, "RightIcon", Microsoft.AspNetCore.Components.CompilerServices.RuntimeHelpers.TypeCheck<string?>(SUtility.IfTrueThen(showSnapshots, "fasr fa-chevron-down fa-fw ", "fasr fa-chevron-right fa-fw ")));
					// The label counts the earlier snapshots; for example, 4 snapshots with counts
					// give "Earlier snapshots (3)".
					__builder.AddComponentParameter(137, "Label", Microsoft.AspNetCore.Components.CompilerServices.RuntimeHelpers.TypeCheck<string?>(SUtility.IfTrueThen(showSnapshots, Localizer["Hide earlier snapshots"], Localizer["Earlier snapshots ({0})", Snapshots.Count - 1])));
					// The callback flips the field, and the event callback then makes the
					// component render again with the grid shown or hidden.
					__builder.AddComponentParameter(138, "OnClick", Microsoft.AspNetCore.Components.CompilerServices.RuntimeHelpers.TypeCheck<Microsoft.AspNetCore.Components.EventCallback<Microsoft.AspNetCore.Components.Web.MouseEventArgs>>(Microsoft.AspNetCore.Components.EventCallback.Factory.Create<Microsoft.AspNetCore.Components.Web.MouseEventArgs>(this, () => showSnapshots = !showSnapshots)));
					__builder.CloseComponent();
					if (showSnapshots)
					{
						__builder.OpenComponent<Landeza.Client.SharedComponents.Components.Atoms.SDataGrid<ViewUserStatsDataPoint>>(139);
						__builder.AddComponentParameter(140, "Nested", Microsoft.AspNetCore.Components.CompilerServices.RuntimeHelpers.TypeCheck<bool>(true));
						__builder.AddComponentParameter(141, "Items", Microsoft.AspNetCore.Components.CompilerServices.RuntimeHelpers.TypeCheck<System.Collections.Generic.IEnumerable<Landeza.Shared.User.ViewUserStatsDataPoint>>(EarlierSnapshots));
						__builder.AddAttribute(142, "Columns", (Microsoft.AspNetCore.Components.RenderFragment)((__builder2) => {
							__builder2.OpenComponent<MudBlazor.TemplateColumn<ViewUserStatsDataPoint>>(143);
							__builder2.AddComponentParameter(144, "Title", Microsoft.AspNetCore.Components.CompilerServices.RuntimeHelpers.TypeCheck<string?>(Localizer["Date"]));
							__builder2.AddComponentParameter(145, "CellClass", "tw:whitespace-nowrap");
							__builder2.AddComponentParameter(146, "SortBy", (System.Func<Landeza.Shared.User.ViewUserStatsDataPoint, object>)((ViewUserStatsDataPoint snapshot) => snapshot.DataPointCreationDate));
							__builder2.AddComponentParameter(147, "InitialDirection", Microsoft.AspNetCore.Components.CompilerServices.RuntimeHelpers.TypeCheck<MudBlazor.SortDirection>(MudBlazor.SortDirection.Descending));
							__builder2.AddAttribute(148, "CellTemplate", (Microsoft.AspNetCore.Components.RenderFragment<MudBlazor.CellContext<ViewUserStatsDataPoint>>)((context) => (__builder3) => {
								__builder3.AddContent(149, context.Item.DataPointCreationDate.ToLocalTime().ToShortDateString());
							}));
							__builder2.CloseComponent();
							// One column per key, so the column set follows the keys gathered from
							// all snapshots.
							foreach (var key in countKeys)
							{
								__builder2.OpenComponent<MudBlazor.TemplateColumn<ViewUserStatsDataPoint>>(150);
								__builder2.AddComponentParameter(151, "Title", Microsoft.AspNetCore.Components.CompilerServices.RuntimeHelpers.TypeCheck<string?>(Localizer[key]));
								__builder2.AddComponentParameter(152, "HeaderClass", "s-cell-end");
								__builder2.AddComponentParameter(153, "CellClass", "s-cell-end");
								// A missing key sorts as the default value of the count type,
								// while CountLabel shows a blank cell for it.
								__builder2.AddComponentParameter(154, "SortBy", (System.Func<Landeza.Shared.User.ViewUserStatsDataPoint, object>)((ViewUserStatsDataPoint snapshot) => snapshot.Counts.GetValueOrDefault(key)));
								__builder2.AddAttribute(155, "CellTemplate", (Microsoft.AspNetCore.Components.RenderFragment<MudBlazor.CellContext<ViewUserStatsDataPoint>>)((context) => (__builder3) => {
									__builder3.AddContent(156, CountLabel(context.Item, key));
								}));
								// Keys each column by its count key, so columns keep their
								// identity when keys are added or removed between renders.
								__builder2.SetKey(key);
								__builder2.CloseComponent();
							}
						}));
						// Keys the grid by its joined column keys. For example, keys "a" and "b"
						// give "a|b", and a new key "c" gives "a|b|c", so a change in the key set
						// replaces the grid instead of updating it in place.
						__builder.SetKey(string.Join('|', countKeys));
						__builder.CloseComponent();
					}
				}
				__builder.CloseElement();
			}
			__builder.CloseElement();
		}
	}
}
