using System;
using System.Collections.Generic;
using System.Linq;
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Rendering;
using Microsoft.AspNetCore.Components.Web;
using Landeza.Client.SharedComponents.Helpers;

namespace Landeza.Client.SharedComponents.Components.Atoms;

/// <summary>
/// A lightweight, Fluent-style list of rows — less visual weight than a styled DataGrid for small item sets
/// such as shortcuts, messages, tags or menu entries. Renders native markup with the project's Tailwind
/// classes (no elevation, no cell borders, striped rows). Render <see cref="ItemTemplate"/>
/// inside:
/// <code>
/// &lt;SList Items="_rows" Context="row" Class="tw:max-w-xl"&gt;
///     &lt;ItemTemplate&gt;@row.Name&lt;/ItemTemplate&gt;
/// &lt;/SList&gt;
/// </code>
/// </summary>
public class SList<T> : ComponentBase
{
    /// <summary>The items to display, in order.</summary>
    [Parameter]
    public IEnumerable<T> Items { get; set; } = Array.Empty<T>();

    /// <summary>The content of each row.</summary>
    [Parameter]
    public RenderFragment<T> ItemTemplate { get; set; }

    /// <summary>
    /// Optional extra content rendered at the end of each row — typically a set of <c>SButtonIcon</c>s. It sits
    /// alongside the row's main content (link/button/div) rather than nested inside it
    /// (e.g. <c>&lt;RowActions&gt;&lt;SButtonIcon OnClick="() =&gt; Edit(context)" /&gt;&lt;/RowActions&gt;</c>).
    /// </summary>
    [Parameter]
    public RenderFragment<T> RowActions { get; set; }

    /// <summary>Optional content rendered instead of the list when <see cref="Items"/> is empty (or null).</summary>
    [Parameter]
    public RenderFragment EmptyContent { get; set; }

    /// <summary>
    /// Optional predicate flagging a row as current/selected (e.g. the section matching the current URL);
    /// flagged rows get the <c>active</c> treatment.
    /// </summary>
    [Parameter]
    public Func<T, bool> IsActive { get; set; }

    /// <summary>
    /// Optional navigation URL for a row; when set, the row renders as a link.
    /// Takes precedence over <see cref="OnClick"/>.
    /// </summary>
    [Parameter]
    public Func<T, string> Href { get; set; }

    /// <summary>Optional callback fired when a row is clicked (ignored when <see cref="Href"/> is set).</summary>
    [Parameter]
    public EventCallback<T> OnClick { get; set; }

    /// <summary>Optional per-row tooltip (e.g. the field help text of a form settings row).</summary>
    [Parameter]
    public Func<T, string> RowTitle { get; set; }

    /// <summary>
    /// If true, the list is rendered with <c>Virtualize</c>, which renders only the rows currently in view — use
    /// this for large item sets (e.g. a directory of a thousand users). Provide <see cref="ItemSize"/> as a
    /// reasonable estimate so the virtualized scroll area is sized correctly. Leave false for small lists.
    /// </summary>
    [Parameter]
    public bool Virtualize { get; set; }

    /// <summary>
    /// Estimates the height, in pixels, of a row when <see cref="Virtualize"/> is set.
    /// </summary>
    [Parameter]
    public float ItemSize { get; set; } = 48;

    /// <summary>Accessible label announced for the list.</summary>
    [Parameter]
    public string AriaLabel { get; set; }

    /// <summary>Optional extra classes appended to the wrapper (so callers can size/position it).</summary>
    [Parameter]
    public string Class { get; set; }

    /// <summary>
    /// A snapshot of Items rebuilt on every parameter set. Each item carries its position, which
    /// drives the striping.
    /// </summary>
    private List<Row> _rows = new();

    protected override void OnParametersSet()
    {
        // A null Items list counts as empty, so EmptyContent is shown instead of an exception
        // being thrown.
        _rows = (Items ?? Array.Empty<T>()).Select((item, index) => new Row(item, index)).ToList();
    }

    // Zebra striping, with the active row flagged so the current entry stands apart.
    private string RowCss(Row row)
    {
        // Odd indexes get the stripe class, so rows 1, 3 and 5 are shaded and rows 0, 2 and 4 are
        // not. A missing IsActive predicate means no row is active. The unused branches add a
        // null, so the class string can end in spaces.
        return "list-row " + (row.Index % 2 == 1 ? "list-row-stripe" : null)
            + " " + ((IsActive?.Invoke(row.Item) ?? false) ? "active" : null);
    }

    // Shared row markup, so the small set renders eagerly and the
    // virtualized one reuses the exact same code in its item template.
    private RenderFragment RowMarkup(Row row) => __builder =>
    {
        __builder.OpenElement(11, "div");
        __builder.AddAttribute(12, "role", "listitem");
        __builder.AddAttribute(13, "class", RowCss(row));
        __builder.AddAttribute(14, "title", RowTitle?.Invoke(row.Item));
        // Href wins over OnClick. When both are set, the row is a link and the callback never
        // fires.
        if (Href != null)
        {
            __builder.OpenElement(15, "a");
            __builder.AddAttribute(16, "class", "list-row-main");
            __builder.AddAttribute(17, "href", Href(row.Item));
            __builder.AddContent(18, ItemTemplate(row.Item));
            __builder.CloseElement();
        }
        else if (OnClick.HasDelegate)
        {
            __builder.OpenElement(19, "button");
            // type="button" keeps a click from submitting an enclosing form.
            __builder.AddAttribute(20, "type", "button");
            __builder.AddAttribute(21, "class", "list-row-main");
            __builder.AddAttribute(22, "onclick", EventCallback.Factory.Create<MouseEventArgs>(this, () => OnClick.InvokeAsync(row.Item)));
            __builder.AddContent(23, ItemTemplate(row.Item));
            __builder.CloseElement();
        }
        else
        {
            __builder.OpenElement(24, "div");
            __builder.AddAttribute(25, "class", "list-row-main");
            __builder.AddContent(26, ItemTemplate(row.Item));
            __builder.CloseElement();
        }
        // The actions sit beside the main element rather than inside it. A button inside the link
        // or button would be invalid nesting, and its clicks would also trigger the row.
        if (RowActions != null)
        {
            __builder.OpenElement(27, "div");
            __builder.AddAttribute(28, "class", "list-row-actions");
            __builder.AddContent(29, RowActions(row.Item));
            __builder.CloseElement();
        }
        __builder.CloseElement();
    };

    protected override void BuildRenderTree(RenderTreeBuilder __builder)
    {
        // An empty list renders only EmptyContent, which may be null, and omits the list wrapper
        // and its role entirely.
        if (_rows.Count == 0)
        {
            __builder.AddContent(0, EmptyContent);
            return;
        }

        __builder.OpenElement(1, "div");
        __builder.AddAttribute(2, "class", "s-list " + Class);
        __builder.AddAttribute(3, "role", "list");
        __builder.AddAttribute(4, "aria-label", AriaLabel);
        if (Virtualize)
        {
            __builder.OpenComponent<Microsoft.AspNetCore.Components.Web.Virtualization.Virtualize<Row>>(5);
            // Virtualize receives the Row wrappers rather than the raw items, so a row keeps its
            // absolute index and its stripe as it scrolls.
            __builder.AddComponentParameter(6, "Items", _rows);
            // ItemSize is only an estimate. A poor value makes the scroll area jump as the real
            // rows are measured.
            __builder.AddComponentParameter(7, "ItemSize", ItemSize);
            __builder.AddComponentParameter(8, "ItemContent", (RenderFragment<Row>)(row => __builder2 =>
            {
                __builder2.AddContent(9, RowMarkup(row));
            }));
            __builder.CloseComponent();
        }
        else
        {
            foreach (var row in _rows)
            {
                __builder.AddContent(10, RowMarkup(row));
            }
        }
        __builder.CloseElement();
    }

    private sealed record Row(T Item, int Index);
}
