/*
 * Renders and drives a form for creating or editing a user group. The form has a name field, a
 * search box that checks usernames through UserService, and two linked lists: known users with
 * checkboxes, and the usernames chosen for the group. OnInitialized, SearchAndAdd, OnUserSelected
 * and RemoveSelectedUsername keep Form.Users and the IsSelected flags in AllUsers in step, so
 * ticking a name on the left lists it on the right, and removing it on the right unticks it.
 * SearchAndAdd sets DisabledInput while it looks names up, which locks the name field, the search
 * box and the submit button. A valid submit runs Submit, which saves through UserService and then
 * raises OnUpsert; Submit and the search do nothing while CascadingState reports offline.
 */
using Landeza.Client.SharedComponents.Components;
using Landeza.Client.SharedComponents.Components.Atoms;
using Landeza.Client.SharedComponents.Helpers;
using Landeza.Client.SharedComponents.Models;
using Landeza.Client.SharedComponents.Models.User;
using Landeza.Client.SharedComponents.Services;
using Landeza.Shared;
using Landeza.Shared.Resources;
using Landeza.Shared.User;
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Forms;
using Microsoft.AspNetCore.Components.Web;
using Microsoft.Extensions.Logging;
using System.ComponentModel.DataAnnotations;

namespace Landeza.Client.SharedComponents.Pages;

/// <summary>
/// Holds no data of its own beyond the transient UI fields below; the group being edited lives in
/// the Form parameter and is mutated in place.
/// </summary>
public class UpsertMyGroup : LocalizableComponentBase
{
	#region Properties - Members

	/// <summary>
	/// Text of the username search box, bound two-way; it may hold one name or several separated by
	/// commas, and SearchAndAdd trims it before use.
	/// </summary>
	[Required(ErrorMessageResourceType = typeof(ErrorsResource),
		ErrorMessageResourceName = nameof(ErrorsResource.Required))]
	[Display(Name = nameof(FieldsNameResource.SearchText), ResourceType = typeof(FieldsNameResource))]
	protected string SearchText;

	/// <summary>
	/// Error shown under the name field whenever it is non-null; Submit clears it at the start of
	/// each attempt and sets it when a new group's name is already taken.
	/// </summary>
	private string ErrorMessageGroupName;
	/// <summary>
	/// Error shown under the search box whenever it is non-null; SearchAndAdd sets it for lookup
	/// failures or unknown names and clears it after a search where every name was found.
	/// </summary>
	private string ErrorMessage;

	/// <summary>
	/// True only while SearchAndAdd is running; it disables the name field and submit button and
	/// makes the search box read-only, and SearchAndAdd also returns at once while it is set.
	/// </summary>
	private bool DisabledInput;

	#endregion

	#region Properties - Parameters

	/// <summary>
	/// The group being edited; Name is bound to the name field and Users is the list of chosen
	/// usernames, both changed in place by this component. Users must not be null, as OnInitialized
	/// reads it straight away.
	/// </summary>
	[Parameter] public UpsertUserGroupForm Form { get; set; }

	/// <summary>
	/// Switches only the title, submit label and submit icon between add and edit; the
	/// duplicate-name check in Submit uses Form.Id instead.
	/// </summary>
	[Parameter] public bool IsInsert { get; set; }

	/// <summary>
	/// Raised after the group was saved successfully, and not when saving fails or throws.
	/// </summary>
	[Parameter] public EventCallback OnUpsert { get; set; }

	[Parameter] public EventCallback OnCancel { get; set; }

	/// <summary>
	/// The parent's list object is used directly, so entries added or ticked here are also seen by
	/// the parent.
	/// </summary>
	[Parameter]
	public List<KnownUser> AllUsers { get; set; } = [];

	/// <summary>
	/// Read only by Submit, to reject a new group whose name is already used.
	/// </summary>
	[Parameter]
	public List<ViewUserGroup> ExistingGroups { get; set; } = [];

	#endregion

	#region Properties - Injected

	/// <summary>
	/// Provides UserNameExists for the search and UpsertUserGroup for saving.
	/// </summary>
	[Inject] private UserService UserService { get; set; }
	[Inject] private ILoggingService Logger { get; set; }

	#endregion

	#region Component - Events

	/// <summary>
	/// Builds the form markup; the integer arguments are sequence numbers that Blazor's diffing
	/// uses to match frames between renders, so each one stays a fixed literal.
	/// </summary>
	protected override void BuildRenderTree(Microsoft.AspNetCore.Components.Rendering.RenderTreeBuilder __builder)
	{
		__builder.OpenComponent<Microsoft.AspNetCore.Components.Forms.EditForm>(0);
		__builder.AddComponentParameter(1, "Model", global::Microsoft.AspNetCore.Components.CompilerServices.RuntimeHelpers.TypeCheck<object>(( Form )));
		// OnValidSubmit means Submit runs only after the DataAnnotationsValidator below has passed
		// the Form model.
		__builder.AddComponentParameter(2, "OnValidSubmit", global::Microsoft.AspNetCore.Components.CompilerServices.RuntimeHelpers.TypeCheck<Microsoft.AspNetCore.Components.EventCallback<Microsoft.AspNetCore.Components.Forms.EditContext>>(Microsoft.AspNetCore.Components.EventCallback.Factory.Create<Microsoft.AspNetCore.Components.Forms.EditContext>(this, new System.Func<System.Threading.Tasks.Task>(Submit))));
		__builder.AddComponentParameter(3, "class", "tw:w-full");
		__builder.AddAttribute(4, "ChildContent", (Microsoft.AspNetCore.Components.RenderFragment<Microsoft.AspNetCore.Components.Forms.EditContext>)((Microsoft.AspNetCore.Components.Forms.EditContext context) => (__builder2) =>
{
__builder2.OpenComponent<Microsoft.AspNetCore.Components.Forms.DataAnnotationsValidator>(5);
__builder2.CloseComponent();
__builder2.AddMarkupContent(6, "\n\t");
__builder2.OpenComponent<Landeza.Client.SharedComponents.Components.Atoms.EdgeCard>(7);
__builder2.AddComponentParameter(8, "TopLeftTag", "h3");
__builder2.AddComponentParameter(9, "BodyCss", "tw:flex tw:flex-col tw:gap-3 tw:md:gap-4 tw:py-2 tw:md:py-3");
__builder2.AddAttribute(10, "TopLeft", (Microsoft.AspNetCore.Components.RenderFragment)((__builder3) =>
{
__builder3.OpenElement(11, "i");
__builder3.AddAttribute(12, "aria-hidden", "true");
__builder3.AddAttribute(13, "class", "fasr fa-object-group fa-fw ");
__builder3.CloseElement();
__builder3.AddMarkupContent(14, "\n\t\t\t");
__builder3.OpenElement(15, "span");
// The title follows IsInsert, for example "Add group" when IsInsert is true.
__builder3.AddContent(16, Localizer[IsInsert ? "Add group" : "Edit group"]);
__builder3.CloseElement();
}
));
__builder2.AddAttribute(17, "ChildContent", (Microsoft.AspNetCore.Components.RenderFragment)((__builder3) =>
{
__builder3.OpenElement(18, "div");
__builder3.OpenComponent<MudBlazor.MudTextField<string>>(19);
__builder3.AddComponentParameter(20, "autocomplete", "off");
__builder3.AddComponentParameter(21, "id", "UpsertMyGroupName");
__builder3.AddComponentParameter(22, "Label", global::Microsoft.AspNetCore.Components.CompilerServices.RuntimeHelpers.TypeCheck<string>((Localizer["Name"])));
__builder3.AddComponentParameter(23, "Variant", global::Microsoft.AspNetCore.Components.CompilerServices.RuntimeHelpers.TypeCheck<MudBlazor.Variant>(MudC.InputVariant));
__builder3.AddComponentParameter(24, "Margin", global::Microsoft.AspNetCore.Components.CompilerServices.RuntimeHelpers.TypeCheck<MudBlazor.Margin>(MudC.InputMargin));
__builder3.AddComponentParameter(25, "Adornment", global::Microsoft.AspNetCore.Components.CompilerServices.RuntimeHelpers.TypeCheck<MudBlazor.Adornment>(MudBlazor.Adornment.Start));
__builder3.AddComponentParameter(26, "AdornmentIcon", global::Microsoft.AspNetCore.Components.CompilerServices.RuntimeHelpers.TypeCheck<string>("fasr fa-object-group fa-fw "));
__builder3.AddComponentParameter(27, "Placeholder", global::Microsoft.AspNetCore.Components.CompilerServices.RuntimeHelpers.TypeCheck<string>((Localizer["Group name"])));
// Locked while a search runs, so the name cannot change between the search and a submit.
__builder3.AddComponentParameter(28, "Disabled", global::Microsoft.AspNetCore.Components.CompilerServices.RuntimeHelpers.TypeCheck<bool>(DisabledInput));
__builder3.AddComponentParameter(29, "AutoFocus", global::Microsoft.AspNetCore.Components.CompilerServices.RuntimeHelpers.TypeCheck<bool>(true));
// Points validation messages for this field at Form.Name.
__builder3.AddComponentParameter(30, "For", global::Microsoft.AspNetCore.Components.CompilerServices.RuntimeHelpers.TypeCheck<System.Linq.Expressions.Expression<System.Func<string>>>(( () => Form.Name )));
__builder3.AddComponentParameter(31, "Value", global::Microsoft.AspNetCore.Components.CompilerServices.RuntimeHelpers.TypeCheck<string>(Form.Name));
// Two-way binding: each change writes straight into Form.Name.
__builder3.AddComponentParameter(32, "ValueChanged", global::Microsoft.AspNetCore.Components.CompilerServices.RuntimeHelpers.TypeCheck<Microsoft.AspNetCore.Components.EventCallback<string>>(Microsoft.AspNetCore.Components.EventCallback.Factory.Create<string>(this, global::Microsoft.AspNetCore.Components.CompilerServices.RuntimeHelpers.CreateInferredEventCallback(this, __value => Form.Name = __value, Form.Name))));
__builder3.CloseComponent();
// The duplicate-name error from Submit sits beneath the field and disappears once it is set back
// to null.
if (ErrorMessageGroupName != null)
{
__builder3.OpenElement(33, "span");
__builder3.AddAttribute(34, "class", "validation-message tw:pt-1");
__builder3.AddContent(35, ErrorMessageGroupName);
__builder3.CloseElement();
}
__builder3.CloseElement();
__builder3.AddMarkupContent(36, "\n\n\t\t\t");
__builder3.OpenElement(37, "div");
__builder3.OpenComponent<MudBlazor.MudTextField<string>>(38);
__builder3.AddComponentParameter(39, "autocomplete", "off");
__builder3.AddComponentParameter(40, "id", "UsernameSearch");
__builder3.AddComponentParameter(41, "Label", global::Microsoft.AspNetCore.Components.CompilerServices.RuntimeHelpers.TypeCheck<string>((Localizer["Usernames to search and add"])));
__builder3.AddComponentParameter(42, "HelperText", global::Microsoft.AspNetCore.Components.CompilerServices.RuntimeHelpers.TypeCheck<string>((Localizer["if found, will be added"])));
// Immediate: the text reaches SearchText as it is typed, so Enter searches what the field shows.
__builder3.AddComponentParameter(43, "Immediate", global::Microsoft.AspNetCore.Components.CompilerServices.RuntimeHelpers.TypeCheck<bool>(true));
// Enter in the search box goes through OnUserSearchKeyPress, which only searches for the Enter
// key.
__builder3.AddComponentParameter(43, "OnKeyDown", global::Microsoft.AspNetCore.Components.CompilerServices.RuntimeHelpers.TypeCheck<Microsoft.AspNetCore.Components.EventCallback<Microsoft.AspNetCore.Components.Web.KeyboardEventArgs>>(Microsoft.AspNetCore.Components.EventCallback.Factory.Create<Microsoft.AspNetCore.Components.Web.KeyboardEventArgs>(this, new System.Func<Microsoft.AspNetCore.Components.Web.KeyboardEventArgs, System.Threading.Tasks.Task>(OnUserSearchKeyPress))));
__builder3.AddComponentParameter(44, "Variant", global::Microsoft.AspNetCore.Components.CompilerServices.RuntimeHelpers.TypeCheck<MudBlazor.Variant>(MudC.InputVariant));
__builder3.AddComponentParameter(45, "Margin", global::Microsoft.AspNetCore.Components.CompilerServices.RuntimeHelpers.TypeCheck<MudBlazor.Margin>(MudC.InputMargin));
__builder3.AddComponentParameter(46, "Adornment", global::Microsoft.AspNetCore.Components.CompilerServices.RuntimeHelpers.TypeCheck<MudBlazor.Adornment>(MudBlazor.Adornment.End));
__builder3.AddComponentParameter(47, "AdornmentIcon", global::Microsoft.AspNetCore.Components.CompilerServices.RuntimeHelpers.TypeCheck<string>("fasr fa-magnifying-glass fa-fw "));
// Clicking the magnifying glass runs the same search as pressing Enter.
__builder3.AddComponentParameter(48, "OnAdornmentClick", global::Microsoft.AspNetCore.Components.CompilerServices.RuntimeHelpers.TypeCheck<Microsoft.AspNetCore.Components.EventCallback<Microsoft.AspNetCore.Components.Web.MouseEventArgs>>(Microsoft.AspNetCore.Components.EventCallback.Factory.Create<Microsoft.AspNetCore.Components.Web.MouseEventArgs>(this, new System.Func<System.Threading.Tasks.Task>(SearchAndAdd))));
__builder3.AddComponentParameter(49, "AdornmentAriaLabel", global::Microsoft.AspNetCore.Components.CompilerServices.RuntimeHelpers.TypeCheck<string>((Localizer["Search username"])));
__builder3.AddComponentParameter(50, "Placeholder", global::Microsoft.AspNetCore.Components.CompilerServices.RuntimeHelpers.TypeCheck<string>((Localizer["Some username here..."])));
// Read-only rather than disabled, so while offline or during a search the text stays visible but
// cannot be edited.
__builder3.AddComponentParameter(51, "ReadOnly", global::Microsoft.AspNetCore.Components.CompilerServices.RuntimeHelpers.TypeCheck<bool>(DisabledInput || !CascadingState.State.IsOnline));
__builder3.AddComponentParameter(52, "For", global::Microsoft.AspNetCore.Components.CompilerServices.RuntimeHelpers.TypeCheck<System.Linq.Expressions.Expression<System.Func<string>>>(( () => SearchText )));
__builder3.AddComponentParameter(53, "Value", global::Microsoft.AspNetCore.Components.CompilerServices.RuntimeHelpers.TypeCheck<string>(SearchText));
__builder3.AddComponentParameter(54, "ValueChanged", global::Microsoft.AspNetCore.Components.CompilerServices.RuntimeHelpers.TypeCheck<Microsoft.AspNetCore.Components.EventCallback<string>>(Microsoft.AspNetCore.Components.EventCallback.Factory.Create<string>(this, global::Microsoft.AspNetCore.Components.CompilerServices.RuntimeHelpers.CreateInferredEventCallback(this, __value => SearchText = __value, SearchText))));
__builder3.CloseComponent();
if (ErrorMessage != null)
{
__builder3.OpenElement(55, "span");
__builder3.AddAttribute(56, "class", "validation-message tw:pt-1");
__builder3.AddContent(57, ErrorMessage);
__builder3.CloseElement();
}
__builder3.CloseElement();
__builder3.AddMarkupContent(58, "\n\n\t\t\t");
__builder3.OpenComponent<MudBlazor.MudStack>(59);
__builder3.AddComponentParameter(60, "Row", global::Microsoft.AspNetCore.Components.CompilerServices.RuntimeHelpers.TypeCheck<bool>((true)));
__builder3.AddComponentParameter(61, "Breakpoint", global::Microsoft.AspNetCore.Components.CompilerServices.RuntimeHelpers.TypeCheck<MudBlazor.Breakpoint>(MudBlazor.Breakpoint.SmAndDown));
__builder3.AddComponentParameter(62, "Spacing", global::Microsoft.AspNetCore.Components.CompilerServices.RuntimeHelpers.TypeCheck<int>((3)));
__builder3.AddComponentParameter(63, "Class", "tw:w-full tw:md:gap-4");
__builder3.AddAttribute(64, "ChildContent", (Microsoft.AspNetCore.Components.RenderFragment)((__builder4) =>
{
__builder4.OpenElement(65, "fieldset");
__builder4.AddAttribute(66, "class", "fieldset tw:flex-1 tw:min-w-0");
__builder4.OpenElement(67, "legend");
__builder4.AddAttribute(68, "class", "fieldset-legend");
__builder4.AddContent(69, Localizer["All known users"]);
__builder4.CloseElement();
__builder4.AddMarkupContent(70, "\n\t\t\t\t\t");
__builder4.OpenComponent<Landeza.Client.SharedComponents.Components.Atoms.SList<global::Landeza.Client.SharedComponents.Models.User.KnownUser>>(71);
// Left list: every known user, including those added by SearchAndAdd during this edit.
__builder4.AddComponentParameter(72, "Items", global::Microsoft.AspNetCore.Components.CompilerServices.RuntimeHelpers.TypeCheck<System.Collections.Generic.IEnumerable<global::Landeza.Client.SharedComponents.Models.User.KnownUser>>((AllUsers)));
__builder4.AddComponentParameter(73, "Class", "tw:max-h-40 tw:overflow-y-auto");
__builder4.AddComponentParameter(74, "AriaLabel", global::Microsoft.AspNetCore.Components.CompilerServices.RuntimeHelpers.TypeCheck<string>((Localizer["All known users"])));
__builder4.AddAttribute(75, "ItemTemplate", (Microsoft.AspNetCore.Components.RenderFragment<global::Landeza.Client.SharedComponents.Models.User.KnownUser>)((user) => (__builder5) =>
{
__builder5.OpenComponent<MudBlazor.MudCheckBox<bool>>(76);
// The tick comes from the user's IsSelected flag, which the other handlers keep in step with
// Form.Users.
__builder5.AddComponentParameter(77, "Value", global::Microsoft.AspNetCore.Components.CompilerServices.RuntimeHelpers.TypeCheck<bool>(user.IsSelected));
// Each checkbox passes its own user to OnUserSelected, which updates both the flag and Form.Users.
__builder5.AddComponentParameter(78, "ValueChanged", global::Microsoft.AspNetCore.Components.CompilerServices.RuntimeHelpers.TypeCheck<Microsoft.AspNetCore.Components.EventCallback<bool>>(Microsoft.AspNetCore.Components.EventCallback.Factory.Create<bool>(this, (bool v) => OnUserSelected(v, user))));
__builder5.AddComponentParameter(79, "Label", global::Microsoft.AspNetCore.Components.CompilerServices.RuntimeHelpers.TypeCheck<string>(user.UserName));
__builder5.AddComponentParameter(80, "title", user.UserName);
__builder5.AddComponentParameter(81, "Dense", global::Microsoft.AspNetCore.Components.CompilerServices.RuntimeHelpers.TypeCheck<bool>(true));
__builder5.AddComponentParameter(82, "Color", global::Microsoft.AspNetCore.Components.CompilerServices.RuntimeHelpers.TypeCheck<MudBlazor.Color>(MudBlazor.Color.Primary));
__builder5.AddComponentParameter(83, "Disabled", global::Microsoft.AspNetCore.Components.CompilerServices.RuntimeHelpers.TypeCheck<bool>(IsDefaultDisabled));
__builder5.AddComponentParameter(84, "Class", "tw:min-w-0");
__builder5.CloseComponent();
}
));
__builder4.AddAttribute(85, "EmptyContent", (Microsoft.AspNetCore.Components.RenderFragment)((__builder5) =>
{
__builder5.OpenElement(86, "div");
__builder5.AddAttribute(87, "class", "surface-card-low");
__builder5.OpenComponent<Landeza.Client.SharedComponents.Components.Atoms.EmptyState>(88);
__builder5.AddComponentParameter(89, "Dense", global::Microsoft.AspNetCore.Components.CompilerServices.RuntimeHelpers.TypeCheck<bool>(true));
__builder5.AddComponentParameter(90, "IconCss", global::Microsoft.AspNetCore.Components.CompilerServices.RuntimeHelpers.TypeCheck<string>("fasr fa-user-group fa-fw "));
__builder5.AddComponentParameter(91, "Headline", global::Microsoft.AspNetCore.Components.CompilerServices.RuntimeHelpers.TypeCheck<string>((Localizer["No known users yet."])));
__builder5.AddComponentParameter(92, "Description", global::Microsoft.AspNetCore.Components.CompilerServices.RuntimeHelpers.TypeCheck<string>((Localizer["Search a username above to add people."])));
__builder5.CloseComponent();
__builder5.CloseElement();
}
));
__builder4.CloseComponent();
__builder4.CloseElement();
__builder4.AddMarkupContent(93, "\n\t\t\t\t");
__builder4.OpenElement(94, "fieldset");
__builder4.AddAttribute(95, "class", "fieldset tw:flex-1 tw:min-w-0");
__builder4.OpenElement(96, "legend");
__builder4.AddAttribute(97, "class", "fieldset-legend");
__builder4.AddContent(98, Localizer["Users for the group"]);
__builder4.CloseElement();
__builder4.AddMarkupContent(99, "\n\t\t\t\t\t");
__builder4.OpenComponent<Landeza.Client.SharedComponents.Components.Atoms.SList<string>>(100);
// Right list: the usernames that will be saved with the group, in the order Form.Users holds them.
__builder4.AddComponentParameter(101, "Items", global::Microsoft.AspNetCore.Components.CompilerServices.RuntimeHelpers.TypeCheck<System.Collections.Generic.IEnumerable<string>>((Form.Users)));
__builder4.AddComponentParameter(102, "Class", "tw:max-h-40 tw:overflow-y-auto");
__builder4.AddComponentParameter(103, "AriaLabel", global::Microsoft.AspNetCore.Components.CompilerServices.RuntimeHelpers.TypeCheck<string>((Localizer["Users for the group"])));
__builder4.AddComponentParameter(104, "RowTitle", (System.Func<string, string>)((username) => username));
__builder4.AddAttribute(105, "ItemTemplate", (Microsoft.AspNetCore.Components.RenderFragment<string>)((username) => (__builder5) =>
{
__builder5.OpenElement(106, "span");
__builder5.AddAttribute(107, "class", "tw:truncate");
__builder5.AddContent(108, username);
__builder5.CloseElement();
}
));
__builder4.AddAttribute(109, "RowActions", (Microsoft.AspNetCore.Components.RenderFragment<string>)((username) => (__builder5) =>
{
__builder5.OpenComponent<Landeza.Client.SharedComponents.Components.Atoms.SButtonIcon>(110);
__builder5.AddComponentParameter(111, "BtnVariant", global::Microsoft.AspNetCore.Components.CompilerServices.RuntimeHelpers.TypeCheck<MudBlazor.Variant>(MudBlazor.Variant.Text));
__builder5.AddComponentParameter(112, "BtnColor", global::Microsoft.AspNetCore.Components.CompilerServices.RuntimeHelpers.TypeCheck<MudBlazor.Color>(MudBlazor.Color.Error));
__builder5.AddComponentParameter(113, "BtnSize", global::Microsoft.AspNetCore.Components.CompilerServices.RuntimeHelpers.TypeCheck<MudBlazor.Size>(MudBlazor.Size.Small));
__builder5.AddComponentParameter(114, "SrLabel", global::Microsoft.AspNetCore.Components.CompilerServices.RuntimeHelpers.TypeCheck<string>((Localizer["Remove user"])));
__builder5.AddComponentParameter(115, "IconCss", global::Microsoft.AspNetCore.Components.CompilerServices.RuntimeHelpers.TypeCheck<string>("fasr fa-times fa-fw "));
// Each row's remove button passes its own username, so removal also unticks that user in the left
// list.
__builder5.AddComponentParameter(116, "OnClick", global::Microsoft.AspNetCore.Components.CompilerServices.RuntimeHelpers.TypeCheck<Microsoft.AspNetCore.Components.EventCallback<Microsoft.AspNetCore.Components.Web.MouseEventArgs>>(Microsoft.AspNetCore.Components.EventCallback.Factory.Create<Microsoft.AspNetCore.Components.Web.MouseEventArgs>(this, new System.Func<System.Threading.Tasks.Task>(() => RemoveSelectedUsername(username)))));
__builder5.CloseComponent();
}
));
__builder4.AddAttribute(117, "EmptyContent", (Microsoft.AspNetCore.Components.RenderFragment)((__builder5) =>
{
__builder5.OpenElement(118, "div");
__builder5.AddAttribute(119, "class", "surface-card-low");
__builder5.OpenComponent<Landeza.Client.SharedComponents.Components.Atoms.EmptyState>(120);
__builder5.AddComponentParameter(121, "Dense", global::Microsoft.AspNetCore.Components.CompilerServices.RuntimeHelpers.TypeCheck<bool>(true));
__builder5.AddComponentParameter(122, "IconCss", global::Microsoft.AspNetCore.Components.CompilerServices.RuntimeHelpers.TypeCheck<string>("fasr fa-object-group fa-fw "));
__builder5.AddComponentParameter(123, "Headline", global::Microsoft.AspNetCore.Components.CompilerServices.RuntimeHelpers.TypeCheck<string>((Localizer["Nobody in the group yet."])));
__builder5.AddComponentParameter(124, "Description", global::Microsoft.AspNetCore.Components.CompilerServices.RuntimeHelpers.TypeCheck<string>((Localizer["Tick users on the left to add them."])));
__builder5.CloseComponent();
__builder5.CloseElement();
}
));
__builder4.CloseComponent();
__builder4.CloseElement();
}
));
__builder3.CloseComponent();
}
));
__builder2.AddAttribute(125, "BottomRight", (Microsoft.AspNetCore.Components.RenderFragment)((__builder3) =>
{
__builder3.OpenComponent<Landeza.Client.SharedComponents.Components.Atoms.SButton>(126);
// Cancel does not check the online state; it only hands control back to the parent.
__builder3.AddComponentParameter(127, "OnClick", global::Microsoft.AspNetCore.Components.CompilerServices.RuntimeHelpers.TypeCheck<Microsoft.AspNetCore.Components.EventCallback<Microsoft.AspNetCore.Components.Web.MouseEventArgs>>(Microsoft.AspNetCore.Components.EventCallback.Factory.Create<Microsoft.AspNetCore.Components.Web.MouseEventArgs>(this, new System.Func<System.Threading.Tasks.Task>(Cancel))));
__builder3.AddComponentParameter(128, "BtnVariant", global::Microsoft.AspNetCore.Components.CompilerServices.RuntimeHelpers.TypeCheck<MudBlazor.Variant>(MudBlazor.Variant.Outlined));
__builder3.AddComponentParameter(129, "Label", global::Microsoft.AspNetCore.Components.CompilerServices.RuntimeHelpers.TypeCheck<string>((Localizer["Cancel"])));
__builder3.AddComponentParameter(130, "LeftIcon", global::Microsoft.AspNetCore.Components.CompilerServices.RuntimeHelpers.TypeCheck<string>(("fasr fa-times fa-fw ")));
__builder3.CloseComponent();
__builder3.AddMarkupContent(131, "\n\t\t\t");
__builder3.OpenComponent<Landeza.Client.SharedComponents.Components.Atoms.SButton>(132);
__builder3.AddComponentParameter(133, "BtnType", global::Microsoft.AspNetCore.Components.CompilerServices.RuntimeHelpers.TypeCheck<MudBlazor.ButtonType>(MudBlazor.ButtonType.Submit));
// Submit stays blocked while a search is adding names, so a half-finished list cannot be saved.
__builder3.AddComponentParameter(134, "Disabled", global::Microsoft.AspNetCore.Components.CompilerServices.RuntimeHelpers.TypeCheck<bool>(DisabledInput || IsDefaultDisabled));
__builder3.AddComponentParameter(135, "Label", global::Microsoft.AspNetCore.Components.CompilerServices.RuntimeHelpers.TypeCheck<string>((Localizer[IsInsert ? "Add" : "Update"])));
__builder3.AddComponentParameter(136, "LeftIcon", global::Microsoft.AspNetCore.Components.CompilerServices.RuntimeHelpers.TypeCheck<string>((IsInsert ? "fasr fa-plus fa-fw " : "fasr fa-edit fa-fw ")));
__builder3.CloseComponent();
}
));
__builder2.CloseComponent();
}
));
__builder.CloseComponent();
}

    #endregion

	/// <summary>
	/// Ticks each known user whose name is already in Form.Users, so an edited group opens with its
	/// members checked; for example, with Users = ["ann"], known user "ann" is ticked and "bob" is
	/// not.
	/// </summary>
	protected override void OnInitialized()
	{
		AllUsers.ForEach(ku => { ku.IsSelected = Form.Users.Contains(ku.UserName); });

		// Clears the inherited loading flag once the selection is prepared.
		IsLoading = false;
	}

	protected async Task Submit()
	{
		// Offline, the submit is dropped silently, with no message and no callback.
		if (!CascadingState.State.IsOnline)
			return;

		try
		{
			ErrorMessageGroupName = null;
			// Only a new group, one without an Id, is checked; the compare trims Form.Name and is
			// case-sensitive, so " Team " clashes with "Team" but "team" does not.
			if (!Form.Id.HasValue && ExistingGroups.Any(g => g.Name == Form.Name.Trim()))
			{
				// The message quotes the name as typed, untrimmed.
				ErrorMessageGroupName = Localizer["A group named '{0}' already exists.", Form.Name];
				return;
			}

			// Saves the whole form, name and Users list, in one call.
			WebResult result = await UserService.UpsertUserGroup(Form);

			// A failed save is logged and the form stays open; the exception from the result is
			// logged when present, otherwise one built from its error message.
			if (!result.IsValid)
			{
				await Logger.ProcessError(result.Exception ?? new Exception(result.ErrorMessage),
					nameof(UpsertMyGroup) + "." + nameof(Submit));
				return;
			}

			// The parent is told only after a successful save.
			await OnUpsert.InvokeAsync();
		}
		catch (Exception ex)
		{
			await Logger.ProcessError(ex, nameof(UpsertMyGroup) + "." + nameof(Submit));
		}
	}

	private async Task Cancel()
	{
		await OnCancel.InvokeAsync();
	}

	/// <summary>
	/// Keys other than Enter, and any key while offline, are ignored.
	/// </summary>
	private async Task OnUserSearchKeyPress(KeyboardEventArgs e)
	{
		if (!CascadingState.State.IsOnline)
			return;

		if (e.Key == "Enter")
		{
			await SearchAndAdd();
		}
	}

	protected async Task SearchAndAdd()
	{
		// Guards against a second search starting while one is already running, and against
		// searching offline.
		if (DisabledInput || !CascadingState.State.IsOnline)
			return;

		// Trimming first makes blank input, such as "   ", end the search with no lookup and no
		// change to the error.
		SearchText = SearchText?.Trim();
		if (string.IsNullOrEmpty(SearchText))
		{
			return;
		}

		DisabledInput = true;
		// The locked submit button is drawn before the names are added, also when every name is
		// already known and nothing else awaits; otherwise the Enter key also submits the form.
		await Task.Yield();

		// With a comma, each name is looked up in turn and all found names are added after the
		// loop; without one, the single name goes straight to the service.
		if (SearchText.Contains(','))
		{
			List<string> searches = SearchText.Split(',').ToList();
			// This removes the empty or blank pieces that come from doubled or trailing commas, such
			// as "ann,,bob, ".
			searches.RemoveAll(string.IsNullOrWhiteSpace);

			// Collects every name with whether it exists, so found names can be added and missing
			// ones reported together afterwards.
			List<(bool isFound, string search)> searchesResults = [];
			foreach (string search in searches)
			{
				string trimmedSearch = search.Trim();
				// A name already in AllUsers counts as found without a service call.
				if (AllUsers.Any(u => u.UserName == trimmedSearch))
				{
					searchesResults.Add((true, trimmedSearch));
					continue;
				}

				var result = await UserService.UserNameExists(trimmedSearch);
				// A failed lookup stops the whole batch: names found earlier in the same input are
				// not added, and the service's message replaces the error.
				if (result.IsInvalid)
				{
					ErrorMessage = result.ToString(Localizer);
					DisabledInput = false;
					return;
				}

				searchesResults.Add((result.Data, trimmedSearch));
			}

			// Unknown names are skipped here; they are only reported below.
			foreach (var searchResult in searchesResults.Where(sr => sr.isFound))
			{
				if (!AllUsers.Any(u => u.UserName == searchResult.search))
				{
					// A name that is new to the left list is added already ticked.
					AllUsers.Add(new KnownUser
					{
						UserName = searchResult.search,
						IsSelected = true
					});
				}

				if (!Form.Users.Contains(searchResult.search))
				{
					// A name is added to the group only when its left-list entry is ticked. New
					// entries are created ticked, but a known user who is currently unticked stays
					// out of Form.Users.
					if (AllUsers.FirstOrDefault(u => u.UserName == searchResult.search)?.IsSelected ?? false)
					{
						Form.Users.Add(searchResult.search);
					}
				}
			}

			// Lists all missing names in one message, for example "ann, zed" when both were not
			// found, or clears the message when every name was found.
			if (searchesResults.Any(sr => !sr.isFound))
			{
				ErrorMessage =
					$"{Localizer["The following usernames were not found:"]} {string.Join(", ", searchesResults.Where(sr => !sr.isFound).Select(sr => sr.search).ToArray())}";
			}
			else
			{
				ErrorMessage = null;
			}
		}
		else
		{
			// Single-name path: the service is asked even when the name is already known locally.
			var result = await UserService.UserNameExists(SearchText);
			if (result.IsInvalid)
			{
				ErrorMessage = result.ToString(Localizer);
				DisabledInput = false;
				// Redraws now so the unlocked input and the error show.
				StateHasChanged();
				return;
			}

			// An unknown name unlocks the input and reports it, and leaves both lists as they
			// were.
			if (!result.Data)
			{
				ErrorMessage = Localizer["Username '{0}' not found.", SearchText];
				DisabledInput = false;
				return;
			}

			// Checking first keeps a name from appearing twice in the group list when it is
			// searched again.
			if (!Form.Users.Contains(SearchText))
			{
				Form.Users.Add(SearchText);
			}

			// The left list gets a ticked entry for the new name, or its known entry is ticked, so
			// it matches the group list.
			KnownUser? knownUser = AllUsers.FirstOrDefault(u => u.UserName == SearchText);
			if (knownUser is null)
			{
				AllUsers.Add(new KnownUser
				{
					UserName = SearchText,
					IsSelected = true
				});
			}
			else
			{
				knownUser.IsSelected = true;
			}

			ErrorMessage = null;
		}

		// Reached only when the search finished without an early return; each early return above
		// unlocks the input itself.
		DisabledInput = false;

		// Redraws so the unlocked input, the updated lists and the error state all show together.
		StateHasChanged();
	}

	/// <summary>
	/// Handles a checkbox change in the left list, keeping the user's flag and Form.Users in step.
	/// </summary>
	private async Task OnUserSelected(bool value, KnownUser user)
	{
		try
		{
			// Logs each checkbox change at information level, naming the user.
			Logger.Process("SelectedUser:" + user.UserName, null, LogLevel.Information);

			user.IsSelected = value;

			if (user.IsSelected)
			{
				// Ticking puts the name first and replaces Form.Users with a new list, so the
				// right list shows newly ticked users at the top; for example, ["bob"] plus ann
				// gives ["ann","bob"].
				Form.Users = Form.Users.Prepend(user.UserName).ToList();
			}
			else
			{
				// Unticking removes the first matching entry from Form.Users.
				Form.Users.Remove(user.UserName);
			}
		}
		catch (Exception ex)
		{
			await Logger.ProcessError(ex, nameof(UpsertMyGroup) + "." + nameof(OnUserSelected));
		}
	}

	/// <summary>
	/// Removes a username from the group and unticks its left-list entry, when there is one.
	/// </summary>
	protected async Task RemoveSelectedUsername(string username)
	{
		try
		{
			Form.Users.Remove(username);
			// A username with no known-user entry only needed removing from Form.Users.
			if (!AllUsers.Any(u => u.UserName == username))
				return;

			int index = AllUsers.FindIndex(u => u.UserName == username);
			// The index is valid here because the check above confirmed a match exists.
			AllUsers[index].IsSelected = false;
		}
		catch (Exception ex)
		{
			await Logger.ProcessError(ex, nameof(UpsertMyGroup) + "." + nameof(RemoveSelectedUsername));
		}
	}
}
