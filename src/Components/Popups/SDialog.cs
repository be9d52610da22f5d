using System.Threading.Tasks;
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Rendering;
using Microsoft.AspNetCore.Components.Web;
using MudBlazor;
using Landeza.Client.SharedComponents.Components.Atoms;
using Landeza.Client.SharedComponents.Services;

namespace Landeza.Client.SharedComponents.Components.Popups
{
	/// <summary>
	/// Wraps MudDialog in an EdgeCard with an optional title, close button and actions slot.
	/// </summary>
	public class SDialog : ComponentBase
	{
		#region Dependency injection
		[Inject]
		private CoalescingStringLocalizer Localizer { get; set; }
		#endregion

		/// The SDialog gives us an MD MudDialog that can easily be used as both a dialog box and as a sidebar
		/// If we're opening it as a dialog, then we've simply got to pass it in a reference to a dialog instance
		/// to get it working properly as a standalone dialog with its own backdrop.
		/// Whereas if we want it as a sidebar, we open it without a dialog instance reference, and instead bind
		/// it on two-way binding to a bool field in the page where we want the sidebar displayed.
		[CascadingParameter]
		private IMudDialogInstance DialogInstance { get; set; }

		[Parameter]
		public bool Visible { get; set; }

		[Parameter]
		public EventCallback<bool> VisibleChanged { get; set; }

		[Parameter]
		public string Title { get; set; }

		[Parameter]
		public string TitleIcon { get; set; }

		[Parameter]
		public bool ShowClose { get; set; }

		[Parameter]
		public RenderFragment ChildContent { get; set; }

		[Parameter]
		public RenderFragment? Actions { get; set; }

		[Parameter]
		public string Class { get; set; }

		/// <summary>
		/// DefaultOptions builds a new instance on every read, so changing one dialog's options
		/// never affects another.
		/// </summary>
		[Parameter]
		public DialogOptions Options { get; set; } = DefaultOptions;

		[Parameter]
		public string BodyCss { get; set; } = "tw:py-2 tw:md:py-3";

		/// <summary>
		/// Escape closes the dialog but a backdrop click does not. The MudDialog header is turned
		/// off because the title is drawn in the card's top-left slot instead.
		/// </summary>
		public static DialogOptions DefaultOptions =>
			new DialogOptions
			{
				CloseOnEscapeKey = true,
				BackdropClick = false,
				BackgroundClass = "s-backdrop",
				MaxWidth = MaxWidth.Large,
				FullWidth = true,
				NoHeader = true
			};

		protected override void BuildRenderTree(RenderTreeBuilder builder)
		{
			builder.OpenComponent<MudDialog>(0);
			builder.AddComponentParameter(1, "Visible", Visible);
			builder.AddComponentParameter(2, "VisibleChanged", EventCallback.Factory.Create(this, VisibleChanged));
			builder.AddComponentParameter(3, "Options", Options);
			builder.AddComponentParameter(4, "Gutters", false);
			builder.AddComponentParameter(5, "Class", "s-dialog " + Class);
			// The title is also the accessible name, even when no visible title is rendered.
			builder.AddComponentParameter(6, "AriaLabel", Title);
			builder.AddAttribute(7, "DialogContent", (RenderFragment)(contentBuilder =>
			{
				contentBuilder.OpenComponent<EdgeCard>(8);
				contentBuilder.AddComponentParameter(9, "TopLeftTag", "h2");
				// A null or whitespace-only title leaves the heading slot empty rather than
				// rendering an empty h2.
				contentBuilder.AddComponentParameter(10, "TopLeft", string.IsNullOrWhiteSpace(Title) ? null : TitleFragment);
				contentBuilder.AddComponentParameter(11, "TopRight", ShowClose ? CloseFragment : null);
				contentBuilder.AddComponentParameter(12, "BottomRight", Actions);
				contentBuilder.AddComponentParameter(13, "BodyCss", BodyCss);
				contentBuilder.AddAttribute(14, "ChildContent", (RenderFragment)(cardBuilder =>
				{
					cardBuilder.AddContent(15, ChildContent);
				}));
				contentBuilder.CloseComponent();
			}));
			builder.CloseComponent();
		}

		private RenderFragment TitleFragment =>
			builder =>
			{
				if (!string.IsNullOrWhiteSpace(TitleIcon))
				{
					builder.OpenElement(16, "i");
					// The icon is decorative, so the title text alone carries the meaning for
					// screen readers.
					builder.AddAttribute(17, "aria-hidden", "true");
					builder.AddAttribute(18, "class", TitleIcon);
					builder.CloseElement();
				}
				builder.OpenElement(19, "span");
				builder.AddAttribute(20, "class", "tw:min-w-0");
				builder.AddContent(21, Title);
				builder.CloseElement();
			};

		private RenderFragment CloseFragment =>
			builder =>
			{
				builder.OpenComponent<SButtonIcon>(22);
				builder.AddComponentParameter(23, "BtnVariant", Variant.Outlined);
				builder.AddComponentParameter(24, "IconCss", "fasr fa-times fa-fw ");
				builder.AddComponentParameter(25, "SrLabel", (string)Localizer["Close"]);
				builder.AddComponentParameter(26, "OnClick", EventCallback.Factory.Create<MouseEventArgs>(this, Close));
				builder.CloseComponent();
			};

		/// <summary>
		/// Without a dialog instance this is sidebar mode: hide it and notify the bound parent.
		/// With an instance, it is cancelled so the opener receives a cancelled result.
		/// </summary>
		public async Task Close()
		{
			// If it's not a dialog (e.g. a sidebar)
			if (DialogInstance == null)
			{
				// Set locally before notifying, so this component hides itself even if the parent
				// does not pass the value back.
				Visible = false;
				await VisibleChanged.InvokeAsync(false);
			}
			else
			{
				DialogInstance.Cancel();
			}
		}
	}
}
