/*
 * Shows a message popup inside SDialog. The message is preceded by an icon chosen from PopupStyle,
 * and a row of buttons is chosen from PopupType. Each button handler closes the cascaded MudBlazor
 * dialog instance. Yes, No and Ok close it with an Ok result that carries a PopupAnswer, while
 * Cancel closes it with a cancelled result. Because of this, the caller can read the choice from
 * the result's data or from its cancelled flag.
 */
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Rendering;
using Microsoft.AspNetCore.Components.Web;
using MudBlazor;
using Landeza.Client.SharedComponents.Components.Atoms;
using Landeza.Client.SharedComponents.Models.Enums;
using Landeza.Client.SharedComponents.Services;
using Landeza.Shared;

namespace Landeza.Client.SharedComponents.Components.Popups
{
	public class LandezaDialog : ComponentBase
	{
		#region Dependency injection
		[Inject]
		private CoalescingStringLocalizer Localizer { get; set; }
		#endregion

		/// <summary>
		/// MudBlazor supplies this instance when the popup is opened as a dialog, and every button
		/// handler below closes the popup through it.
		/// </summary>
		[CascadingParameter]
		private IMudDialogInstance MudDialog { get; set; }

		[Parameter]
		public PopupType PopupType { get; set; }

		[Parameter]
		public PopupStyle PopupStyle { get; set; } = PopupStyle.Error;

		[Parameter]
		public string Message { get; set; }

		protected override void BuildRenderTree(RenderTreeBuilder builder)
		{
			builder.OpenComponent<SDialog>(0);
			// Each sequence number stays fixed to its place in the source so that Blazor's diffing
			// can match frames between renders, so a new frame needs a new unused number.
			builder.AddAttribute(1, "ChildContent", (RenderFragment)(contentBuilder =>
			{
				contentBuilder.OpenElement(2, "p");
				contentBuilder.AddAttribute(3, "class", "tw:flex tw:items-start tw:gap-3 tw:md:gap-4 tw:text-base tw:leading-normal tw:break-words tw:text-on-surface");
				contentBuilder.OpenElement(4, "i");
				contentBuilder.AddAttribute(5, "class", $"{MessageIconCss} tw:shrink-0");
				contentBuilder.AddAttribute(6, "aria-hidden", "true");
				contentBuilder.CloseElement();
				contentBuilder.AddMarkupContent(7, "\n\t\t\t");
				contentBuilder.OpenElement(8, "span");
				contentBuilder.AddAttribute(9, "class", "tw:min-w-0");
				// The cast to MarkupString makes Blazor insert Message as HTML, so any tags in it
				// render instead of showing as text.
				contentBuilder.AddContent(10, (MarkupString)Message);
				contentBuilder.CloseElement();
				contentBuilder.CloseElement();
			}));

			builder.AddAttribute(11, "Actions", (RenderFragment)(actionsBuilder =>
			{
				// The branches emit buttons in a fixed order: OkCancel gives Cancel then Ok, YesNo
				// gives No then Yes, YesNoCancel gives Cancel, No, Yes, and Ok gives Ok alone. The
				// first button gets autofocus.
				if (PopupType == PopupType.OkCancel || PopupType == PopupType.YesNoCancel)
				{
					actionsBuilder.OpenComponent<SButton>(12);
					actionsBuilder.AddComponentParameter(13, "OnClick", EventCallback.Factory.Create<MouseEventArgs>(this, Cancel));
					actionsBuilder.AddComponentParameter(14, "BtnVariant", Variant.Outlined);
					actionsBuilder.AddComponentParameter(15, "autofocus", true);
					actionsBuilder.AddComponentParameter(16, "Label", (string)Localizer["Cancel"]);
					actionsBuilder.AddComponentParameter(17, "LeftIcon", "fasr fa-times fa-fw ");
					actionsBuilder.CloseComponent();
				}

				if (PopupType == PopupType.YesNo)
				{
					actionsBuilder.OpenComponent<SButton>(18);
					actionsBuilder.AddComponentParameter(19, "OnClick", EventCallback.Factory.Create<MouseEventArgs>(this, No));
					actionsBuilder.AddComponentParameter(20, "BtnVariant", Variant.Outlined);
					actionsBuilder.AddComponentParameter(21, "autofocus", true);
					actionsBuilder.AddComponentParameter(22, "Label", (string)Localizer["No"]);
					actionsBuilder.AddComponentParameter(23, "LeftIcon", "fasr fa-times fa-fw ");
					actionsBuilder.CloseComponent();
				}

				// In YesNoCancel the Cancel button already has autofocus, so this No button has
				// none and uses its own sequence numbers.
				if (PopupType == PopupType.YesNoCancel)
				{
					actionsBuilder.OpenComponent<SButton>(24);
					actionsBuilder.AddComponentParameter(25, "OnClick", EventCallback.Factory.Create<MouseEventArgs>(this, No));
					actionsBuilder.AddComponentParameter(26, "BtnVariant", Variant.Outlined);
					actionsBuilder.AddComponentParameter(27, "Label", (string)Localizer["No"]);
					actionsBuilder.AddComponentParameter(28, "LeftIcon", "fasr fa-times fa-fw ");
					actionsBuilder.CloseComponent();
				}

				if (PopupType == PopupType.YesNo || PopupType == PopupType.YesNoCancel)
				{
					actionsBuilder.OpenComponent<SButton>(29);
					actionsBuilder.AddComponentParameter(30, "OnClick", EventCallback.Factory.Create<MouseEventArgs>(this, Yes));
					actionsBuilder.AddComponentParameter(31, "Label", (string)Localizer["Yes"]);
					actionsBuilder.AddComponentParameter(32, "LeftIcon", "fasr fa-check fa-fw ");
					actionsBuilder.CloseComponent();
				}

				if (PopupType == PopupType.Ok || PopupType == PopupType.OkCancel)
				{
					actionsBuilder.OpenComponent<SButton>(33);
					actionsBuilder.AddComponentParameter(34, "OnClick", EventCallback.Factory.Create<MouseEventArgs>(this, Ok));
					actionsBuilder.AddComponentParameter(35, "Label", (string)Localizer["Ok"]);
					actionsBuilder.AddComponentParameter(36, "LeftIcon", "fasr fa-check fa-fw ");
					actionsBuilder.CloseComponent();
				}
			}));
			builder.CloseComponent();
		}

		/// <summary>
		/// The base icon classes first get a colour from FA.AppendColour, and then fa-2x is added
		/// to the result.
		/// </summary>
		private string MessageIconCss =>
			PopupStyle switch
			{
				PopupStyle.Info => FA.AddCssClassToIcon(FA.AppendColour("fasr fa-circle-info fa-fw ", IconColour.Primary), "fa-2x"),
				PopupStyle.Warning => FA.AddCssClassToIcon(FA.AppendColour("fasr fa-triangle-exclamation fa-fw ", IconColour.Secondary), "fa-2x"),
				PopupStyle.Error => FA.AddCssClassToIcon(FA.AppendColour("fasr fa-circle-xmark fa-fw ", IconColour.Error), "fa-2x"),
				_ => FA.AddCssClassToIcon(FA.AppendColour("fasr fa-circle-xmark fa-fw ", IconColour.Error), "fa-2x"),
			};

		/// <summary>
		/// Yes, No and Ok all return DialogResult.Ok and differ only in the PopupAnswer they carry
		/// as data.
		/// </summary>
		private void Yes()
		{
			MudDialog.Close(DialogResult.Ok(PopupAnswer.Yes));
		}

		private void No()
		{
			MudDialog.Close(DialogResult.Ok(PopupAnswer.No));
		}

		private void Ok()
		{
			MudDialog.Close(DialogResult.Ok(PopupAnswer.Ok));
		}

		private void Cancel()
		{
			// This is the only handler that gives a cancelled result, so a caller that checks
			// Canceled cannot tell Cancel from No.
			MudDialog.Close(DialogResult.Cancel());
		}
	}
}
