/*
 * Notice page at /wechat saying that the WeChat browser is not supported. The page sets a head
 * title with the brand name and places a MudStack in the main container. Its content comes from
 * BuildNotice: a row of icons, a fixed Chinese paragraph and an English paragraph, and two
 * buttons, one per language. Both buttons link to the configured frontend base address in a new
 * tab. AddIcon and AddOpenButton take a starting sequence number and use the next few numbers
 * after it.
 */
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Rendering;
using MudBlazor;
using Landeza.Client.SharedComponents.Components;
using Landeza.Client.SharedComponents.Components.Atoms;
using Landeza.Client.SharedComponents.Services;
using Landeza.Shared;
using HeadTitle = Toolbelt.Blazor.HeadElement.Title;

namespace Landeza.Client.SharedComponents.Pages.Unwanted;

[Route("/wechat")]
public class WeChat : LocalizableComponentBase
{
	[Inject] private IAppShell AppShell { get; set; } = default!;

	protected override void BuildRenderTree(RenderTreeBuilder builder)
	{
		builder.OpenComponent<HeadTitle>(0);
		builder.AddAttribute(1, "ChildContent", (RenderFragment)(title =>
			title.AddContent(2, (string)Localizer["WeChat unsupported - {0}", AppShell.BrandName])));
		builder.CloseComponent();

		builder.OpenComponent<MainContainer>(4);
		builder.AddAttribute(5, "ChildContent", (RenderFragment)(container =>
		{
			container.OpenComponent<MudStack>(6);
			container.AddComponentParameter(7, "Spacing", 3);
			container.AddComponentParameter(8, "Class", "tw:w-full tw:md:gap-4 tw:md:max-w-(--tw-breakpoint-sm) tw:md:mx-auto");
			// BuildNotice is passed as a method group, so it runs each time the stack renders its
			// child content.
			container.AddAttribute(9, "ChildContent", (RenderFragment)BuildNotice);
			container.CloseComponent();
		}));
		builder.CloseComponent();
	}

	/// <summary>
	/// The sequence numbers continue from 10 so they do not repeat those used in BuildRenderTree.
	/// </summary>
	private void BuildNotice(RenderTreeBuilder builder)
	{
		builder.OpenElement(10, "p");
		builder.AddAttribute(11, "class", "tw:flex tw:gap-3 tw:md:gap-4 tw:justify-between tw:md:justify-around tw:items-center");
		builder.OpenElement(12, "span");
		builder.AddAttribute(13, "class", "fa-stack tw:w-24 fa-3x");
		// AddIcon uses sequence to sequence+2, so calls four apart do not overlap: 14–16, 18–20,
		// 22–24 and 26–28.
		AddIcon(builder, 14, FA.Stacked("fasr fa-comment fa-fw ", 1));
		// A text size class is appended to the helper's result, separated by a space.
		AddIcon(builder, 18, FA.AppendColour("fasr fa-ban fa-fw ", IconColour.Danger) + " tw:text-5xl");
		builder.CloseElement();
		AddIcon(builder, 22, "fasr fa-chevron-right fa-fw  tw:text-5xl");
		AddIcon(builder, 26, "fasr fa-arrow-up-from-bracket fa-fw  tw:text-7xl");
		builder.CloseElement();

		// Both notice lines are added as raw markup, not through Localizer, so each language
		// always appears whatever the current culture.
		builder.AddMarkupContent(30, "<p class=\"tw:text-center\">不支持微信，请在普通浏览器中打开网络应用。</p>");
		builder.AddMarkupContent(31, "<p class=\"tw:text-center\">WeChat is not supported, please open the web-app in a normal browser.</p>");

		builder.OpenElement(32, "p");
		builder.AddAttribute(33, "class", "tw:flex tw:gap-3 tw:md:gap-4 tw:flex-col tw:md:flex-row tw:items-center tw:justify-center");
		// AddOpenButton uses sequence to sequence+4, so 34–38 and 40–44 stay apart.
		AddOpenButton(builder, 34, "在浏览器中打开");
		AddOpenButton(builder, 40, "Open in browser");
		builder.CloseElement();
	}

	/// <summary>
	/// Static because it uses only its arguments; aria-hidden keeps the decorative icons out of
	/// assistive technology.
	/// </summary>
	private static void AddIcon(RenderTreeBuilder builder, int sequence, string css)
	{
		builder.OpenElement(sequence, "i");
		builder.AddAttribute(sequence + 1, "aria-hidden", "true");
		builder.AddAttribute(sequence + 2, "class", css);
		builder.CloseElement();
	}

	/// <summary>
	/// An instance method because it reads the frontend address from CascadingState; the target is
	/// passed as the plain string "_blank".
	/// </summary>
	private void AddOpenButton(RenderTreeBuilder builder, int sequence, string label)
	{
		builder.OpenComponent<SButton>(sequence);
		builder.AddComponentParameter(sequence + 1, "Href", CascadingState.ClientConfiguration.FrontendBaseAddress);
		builder.AddComponentParameter(sequence + 2, "Target", "_blank");
		builder.AddComponentParameter(sequence + 3, "LeftIcon", "fasr fa-arrow-up-from-bracket fa-fw ");
		builder.AddComponentParameter(sequence + 4, "Label", label);
		builder.CloseComponent();
	}
}
