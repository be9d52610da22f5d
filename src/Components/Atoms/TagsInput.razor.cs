/*
 * Renders a tag editor with three parts: a card listing the current tags, each with a remove
 * button; a text field with an add button; and a second card of previous tags that are not yet in
 * Tags. The render tree is rebuilt from Tags on every render. Each handler is wrapped in an
 * EventCallback bound to this component, so the component re-renders after every add or remove.
 * Typed text is held in tagInput and reaches Tags through the Enter key or the add button. That
 * text is split as a list or taken as one tag, trimmed, and skipped if already present.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Rendering;
using Microsoft.AspNetCore.Components.Web;
using MudBlazor;
using Landeza.Client.SharedComponents.Helpers;
using Landeza.Client.SharedComponents.Models;
using Landeza.Shared;

namespace Landeza.Client.SharedComponents.Components.Atoms;

public class TagsInput : LocalizableComponentBase
{
    /// <summary>
    /// Shared by the current-tags list and the previous-tags list so both wrap and space their
    /// items the same way.
    /// </summary>
    private const string TagListCss = "tw:flex tw:flex-wrap tw:gap-2 tw:w-full";
    private const string HashtagIcon = "fasr fa-hashtag fa-fw ";
    private const string PlusIcon = "fasr fa-plus fa-fw ";

    /// <summary>
    /// Screen-reader label for the add button; when null, the localized "Add" is used.
    /// </summary>
    [Parameter]
    public string? BtnTitle { get; set; }
    /// <summary>
    /// Heading of the first card, and also the text field's aria-label, which falls back to
    /// TagInputPlaceholder when this is null.
    /// </summary>
    [Parameter]
    public string? TagsLabel { get; set; }
    [Parameter]
    public string? TagInputPlaceholder { get; set; }

    /// <summary>
    /// Edited in place: adds and removes change this list directly, and TagsChanged is never
    /// invoked by this component.
    /// </summary>
    [Parameter]
    public List<string> Tags { get; set; } = [];
    /// <summary>
    /// Suggestions shown as one-click additions; only entries not already in Tags are rendered.
    /// </summary>
    [Parameter]
    public List<string> PreviousTags { get; set; } = [];
    [Parameter]
    public EventCallback<List<string>> TagsChanged { get; set; }

    /// <summary>
    /// Text of the entry field, kept in step with the field through Value and ValueChanged; set to
    /// null after an add attempt, which clears the field.
    /// </summary>
    private string? tagInput { get; set; }
    /// <summary>
    /// Random suffix per component instance, passed as the text field's id.
    /// </summary>
    private string inputId = $"inputId{Random.Shared.Next()}";

    /// <summary>
    /// Sequence numbers here are fixed literals, which Blazor's diffing relies on to match elements
    /// between renders.
    /// </summary>
    protected override void BuildRenderTree(RenderTreeBuilder builder)
    {
        builder.OpenElement(0, "section");
        builder.AddAttribute(1, "class", "tw:flex tw:flex-col tw:w-full");

        builder.OpenComponent<EdgeCard>(2);
        builder.AddComponentParameter(3, "TopLeftTag", "span");
        builder.AddComponentParameter(4, "TopLeftCss", "");
        builder.AddComponentParameter(5, "Class", "tw:w-full");
        builder.AddComponentParameter(6, "BodyCss", "tw:flex tw:flex-col tw:gap-2 tw:md:gap-3");
        builder.AddAttribute(7, "TopLeft", (RenderFragment)(label => label.AddContent(0, TagsLabel)));
        builder.AddAttribute(8, "ChildContent", (RenderFragment)RenderCurrentTags);
        builder.CloseComponent();

        // Except returns a set difference without duplicates: PreviousTags [a, b, a] with Tags [b]
        // gives [a]. When the result is empty, the whole second card is left out.
        var remainingPreviousTags = PreviousTags.Except(Tags).ToList();
        if (remainingPreviousTags.Count > 0)
        {
            builder.OpenComponent<EdgeCard>(9);
            builder.AddComponentParameter(10, "TopLeftTag", "span");
            builder.AddComponentParameter(11, "TopLeftCss", "");
            // The negative top margin and square top corners make this card sit flush under the
            // first one.
            builder.AddComponentParameter(12, "Class", "tw:w-full tw:-mt-px tw:rounded-t-none");
            builder.AddAttribute(13, "TopLeft", (RenderFragment)(label => label.AddContent(0, (string)Localizer["Previous tags"])));
            // The lambda captures the list computed in this render, so the card shows exactly the
            // tags that made it appear.
            builder.AddAttribute(14, "ChildContent", (RenderFragment)(content => RenderPreviousTags(content, remainingPreviousTags)));
            builder.CloseComponent();
        }

        builder.CloseElement();
    }

    private void RenderCurrentTags(RenderTreeBuilder builder)
    {
        builder.OpenElement(0, "ul");
        builder.AddAttribute(1, "class", TagListCss);
        // With no tags, a single list item holding an empty-state prompt stands in for the tag
        // items.
        if (Tags.Count == 0)
        {
            builder.OpenElement(2, "li");
            builder.AddAttribute(3, "class", "tw:w-full");
            builder.OpenComponent<EmptyState>(4);
            builder.AddComponentParameter(5, "Dense", true);
            builder.AddComponentParameter(6, "IconCss", HashtagIcon);
            builder.AddComponentParameter(7, "Headline", (string)Localizer["0 tags"]);
            builder.AddComponentParameter(8, "Description", (string)Localizer["Type a tag and press Enter."]);
            builder.CloseComponent();
            builder.CloseElement();
        }
        else
        {
            // The remove icon class is built once per render rather than once per tag.
            var removeIcon = FA.AppendColour("fasr fa-times fa-fw ", IconColour.Danger);
            // Each iteration of foreach gets its own tag variable, so every remove button removes
            // the tag it was rendered with. All items share sequence 9, which RenderTagItem makes
            // possible by wrapping each item in a region.
            foreach (var tag in Tags)
                RenderTagItem(builder, 9, tag, removeIcon, (string)Localizer["Remove"], () => OnRemoveTagClicked(tag));
        }
        builder.CloseElement();

        // The entry row is rendered below the list in both the empty and non-empty cases.
        builder.OpenComponent<MudStack>(10);
        builder.AddComponentParameter(11, "Row", true);
        builder.AddComponentParameter(12, "AlignItems", AlignItems.Center);
        builder.AddComponentParameter(13, "Spacing", 2);
        builder.AddAttribute(14, "ChildContent", (RenderFragment)RenderTagEntry);
        builder.CloseComponent();
    }

    /// <summary>
    /// Enter in the text field goes to OnInputTagEnter and clicking the plus button goes to
    /// OnAddTagClicked; both read tagInput.
    /// </summary>
    private void RenderTagEntry(RenderTreeBuilder builder)
    {
        builder.OpenComponent<MudTextField<string>>(0);
        builder.AddComponentParameter(1, "autocomplete", "off");
        builder.AddComponentParameter(2, "id", inputId);
        builder.AddComponentParameter(3, "OnKeyUp", EventCallback.Factory.Create<KeyboardEventArgs>(this, OnInputTagEnter));
        builder.AddComponentParameter(4, "Variant", MudC.InputVariant);
        builder.AddComponentParameter(5, "Margin", MudC.InputMargin);
        builder.AddComponentParameter(6, "Adornment", Adornment.Start);
        builder.AddComponentParameter(7, "AdornmentIcon", HashtagIcon);
        builder.AddComponentParameter(8, "Class", "tw:flex-1");
        builder.AddComponentParameter(9, "aria-label", TagsLabel ?? TagInputPlaceholder);
        builder.AddComponentParameter(10, "Placeholder", TagInputPlaceholder);
        builder.AddComponentParameter(11, "Value", tagInput);
        builder.AddComponentParameter(12, "ValueChanged", EventCallback.Factory.Create<string>(this, value => tagInput = value));
        builder.CloseComponent();

        builder.OpenComponent<SButtonIcon>(13);
        builder.AddComponentParameter(14, "IconCss", PlusIcon);
        builder.AddComponentParameter(15, "SrLabel", BtnTitle ?? (string)Localizer["Add"]);
        builder.AddComponentParameter(16, "OnClick", EventCallback.Factory.Create<MouseEventArgs>(this, OnAddTagClicked));
        builder.CloseComponent();
    }

    /// <summary>
    /// Each previous tag gets a plus button that copies it into Tags through
    /// OnAddPreviousTagClicked.
    /// </summary>
    private void RenderPreviousTags(RenderTreeBuilder builder, IEnumerable<string> previousTags)
    {
        builder.OpenElement(0, "ul");
        builder.AddAttribute(1, "class", TagListCss);
        foreach (var previousTag in previousTags)
            RenderTagItem(builder, 2, previousTag, PlusIcon, (string)Localizer["Add"], () => OnAddPreviousTagClicked(previousTag));
        builder.CloseElement();
    }

    /// <summary>
    /// OpenRegion starts a fresh sequence scope, so the inner numbers 0 to 9 can repeat for every
    /// item emitted at the same outer sequence. The onClick Action is wrapped in an EventCallback
    /// on this component, so the list re-renders after the click.
    /// </summary>
    private void RenderTagItem(RenderTreeBuilder builder, int sequence, string tag, string iconCss, string srLabel, Action onClick)
    {
        builder.OpenRegion(sequence);
        builder.OpenElement(0, "li");
        builder.AddAttribute(1, "class", "tag tw:inline-flex tw:items-center tw:gap-1");
        builder.OpenElement(2, "span");
        builder.AddAttribute(3, "class", "tw:whitespace-nowrap");
        builder.AddContent(4, tag);
        builder.CloseElement();
        builder.OpenComponent<SButtonIcon>(5);
        builder.AddComponentParameter(6, "BtnVariant", Variant.Text);
        builder.AddComponentParameter(7, "IconCss", iconCss);
        builder.AddComponentParameter(8, "SrLabel", srLabel);
        builder.AddComponentParameter(9, "OnClick", EventCallback.Factory.Create<MouseEventArgs>(this, onClick));
        builder.CloseComponent();
        builder.CloseElement();
        builder.CloseRegion();
    }

    /// <summary>
    /// Only if the key that is pressed is Enter
    /// </summary>
    private void OnInputTagEnter(KeyboardEventArgs e)
    {
        // The check uses e.Code, the physical key, so both the main Enter key and the keypad Enter
        // are accepted; any other key returns with no change.
        switch (e.Code)
        {
            case "Enter":
            case "NumpadEnter":
                break;
            default:
                return;
        }

        // Null, empty or whitespace-only input is ignored.
        if (string.IsNullOrWhiteSpace(tagInput)) return;

        // Each piece of the list is trimmed and added only if absent. Contains checks the growing
        // list, so repeats inside the same input are added once: pieces " x", "y", "x" add x and
        // y.
        if (SUtility.IsList(tagInput))
        {
            foreach (var x in SUtility.SplitList(tagInput))
                if (!Tags.Contains(x.Trim()))
                    Tags.Add(x.Trim());

            // The input is cleared even when every piece was already present.
            tagInput = null;
        }
        else
        {
            // A single tag that already exists is not added again, but the field is still cleared.
            if (Tags.Contains(tagInput.Trim()))
            {
                tagInput = null;
                return;
            }

            Tags.Add(tagInput.Trim());
            tagInput = null;
        }
    }

    /// <summary>
    /// Runs the same parsing, de-duplication and clearing as the Enter handler, without the key
    /// check; the two must be changed together to stay consistent.
    /// </summary>
    private void OnAddTagClicked()
    {
        if (string.IsNullOrWhiteSpace(tagInput)) return;

        if (SUtility.IsList(tagInput))
        {
            foreach (var x in SUtility.SplitList(tagInput))
                if (!Tags.Contains(x.Trim()))
                    Tags.Add(x.Trim());

            tagInput = null;
        }
        else
        {
            if (Tags.Contains(tagInput.Trim()))
            {
                tagInput = null;
                return;
            }

            Tags.Add(tagInput.Trim());
            tagInput = null;
        }
    }

    /// <summary>
    /// Adds the trimmed previous tag unless it is empty or already present; tagInput is left
    /// untouched.
    /// </summary>
    private void OnAddPreviousTagClicked(string previousTag)
    {
        if (string.IsNullOrEmpty(previousTag)) return;

        if (Tags.Contains(previousTag.Trim())) return;

        Tags.Add(previousTag.Trim());
    }

    /// <summary>
    /// Removes the first matching entry. The removed text goes into the input only when the input
    /// is empty, so text the user is typing is never overwritten.
    /// </summary>
    private void OnRemoveTagClicked(string tag)
    {
        if (!Tags.Contains(tag)) return;
        Tags.Remove(tag);
        if (string.IsNullOrEmpty(tagInput))
        {
            tagInput = tag;
        }
    }
}
