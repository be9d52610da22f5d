/*
 * Renders a MudDataGrid with fixed read-only defaults: dense rows, no elevation, no column filters
 * and the current culture. Most parameters pass straight through. A few are derived: the class
 * list, hover enabled only when RowClick has a handler, and a fixed header with a height when
 * Fill, Capped or Height is set. After render the inner grid is stored in Grid so callers can
 * reach it.
 */
using System.ComponentModel;
using System.Globalization;
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Rendering;
using MudBlazor;
using Landeza.Client.SharedComponents.Helpers;
using Landeza.Client.SharedComponents.Models;

namespace Landeza.Client.SharedComponents.Components.Atoms;

/// <summary>
/// MudDataGrid preconfigurat amb les opcions habituals del projecte (dense, striped, només lectura).
/// </summary>
[CascadingTypeParameter(nameof(T))]
public class SDataGrid<T> : ComponentBase
{
    /// <summary>Atributs addicionals capturats i pasats directament a MudDataGrid.</summary>
    [Parameter(CaptureUnmatchedValues = true)]
    [EditorBrowsable(EditorBrowsableState.Never)]
    public Dictionary<string, object> Attributes { get; set; } = new();

    // Overridable params
    [Parameter] public IEnumerable<T> Items { get; set; } = [];
    [Parameter] public Func<T, bool>? QuickFilter { get; set; }
    [Parameter] public SortMode SortMode { get; set; } = SortMode.Single;
    [Parameter] public RenderFragment? Columns { get; set; }
    [Parameter] public RenderFragment? ColGroup { get; set; }
    [Parameter] public RenderFragment<CellContext<T>>? ChildRowContent { get; set; }
    [Parameter] public RenderFragment<CellContext<T>>? ChildRowRenderer { get; set; }
    [Parameter] public EventCallback<DataGridRowClickEventArgs<T>> RowClick { get; set; }
    [Parameter] public Func<T, int, string>? RowClassFunc { get; set; }
    [Parameter] public bool Nested { get; set; }
    [Parameter] public bool Striped { get; set; } = true;
    [Parameter] public bool Fill { get; set; }
    [Parameter] public bool Capped { get; set; }
    [Parameter] public string? Height { get; set; }
    [Parameter] public Breakpoint Breakpoint { get; set; } = Breakpoint.Sm;
    [Parameter] public bool Virtualize { get; set; }
    [Parameter] public float ItemSize { get; set; } = 50;
    [Parameter] public int OverscanCount { get; set; } = 3;
    [Parameter] public bool Loading { get; set; }
    [Parameter] public RenderFragment? LoadingContent { get; set; }
    [Parameter] public RenderFragment? NoRecordsContent { get; set; }
    [Parameter] public RenderFragment? PagerContent { get; set; }
    [Parameter] public RenderFragment? ToolBarContent { get; set; }
    [Parameter] public string? Class { get; set; }
    [Parameter] public int RowsPerPage { get; set; } = 20;

    /// <summary>Referència al component MudDataGrid intern, disponible després del primer render.</summary>
    public MudDataGrid<T> Grid { get; private set; } = null!;

    /// <summary>
    /// Joins the base class, the optional ones and Class with single spaces. Entries that are null
    /// or blank are dropped, so no doubled or trailing spaces appear.
    /// </summary>
    private string ComposedClass => string.Join(' ', new[]
    {
        "s-data-grid",
        SUtility.IfTrueThen(Nested, "s-data-grid-nested"),
        SUtility.IfTrueThen(Fill, "s-data-grid-fill"),
        SUtility.IfTrueThen(Capped, "s-data-grid-capped"),
        SUtility.IfTrueThen(RowClick.HasDelegate, "s-data-grid-clickable"),
        Class
    }.Where(css => !string.IsNullOrWhiteSpace(css)));

    protected override void BuildRenderTree(RenderTreeBuilder builder)
    {
        builder.OpenComponent<MudDataGrid<T>>(0);
        // Captured attributes go first so the explicit parameters that follow override any with
        // the same name.
        builder.AddMultipleAttributes(1, Attributes);
        builder.AddComponentParameter(2, "Items", Items);
        builder.AddComponentParameter(3, "QuickFilter", QuickFilter);
        builder.AddComponentParameter(4, "Columns", Columns);
        builder.AddComponentParameter(5, "ChildRowContent", ChildRowContent);
        builder.AddComponentParameter(6, "ChildRowRenderer", ChildRowRenderer);
        builder.AddComponentParameter(7, "ColGroup", ColGroup);
        builder.AddComponentParameter(8, "RowClick", RowClick);
        builder.AddComponentParameter(9, "RowClassFunc", RowClassFunc);
        builder.AddComponentParameter(10, "RowsPerPage", RowsPerPage);
        // Dense, elevation 0, read-only and no filters are fixed here and cannot be changed
        // through parameters. A matching entry in Attributes is overridden by these later values.
        builder.AddComponentParameter(11, "Dense", true);
        builder.AddComponentParameter(12, "Striped", Striped);
        // Hover highlighting follows RowClick.HasDelegate, the same test that adds the clickable
        // class, so rows only react visually when a click handler is bound.
        builder.AddComponentParameter(13, "Hover", RowClick.HasDelegate);
        builder.AddComponentParameter(14, "Elevation", 0);
        builder.AddComponentParameter(15, "ReadOnly", true);
        builder.AddComponentParameter(16, "Filterable", false);
        builder.AddComponentParameter(17, "SortMode", SortMode);
        builder.AddComponentParameter(18, "Breakpoint", Breakpoint);
        // The culture is read on each render, so a change to CultureInfo.CurrentCulture takes
        // effect at the next render.
        builder.AddComponentParameter(19, "Culture", CultureInfo.CurrentCulture);
        // The header is fixed when any one of Fill, Capped or an explicit Height applies.
        builder.AddComponentParameter(20, "FixedHeader", Fill || Capped || Height != null);
        // Fill overrides Height, so Fill true with Height "400px" sends "100%". Capped alone
        // leaves Height as given, possibly null.
        builder.AddComponentParameter(21, "Height", Fill ? "100%" : Height);
        builder.AddComponentParameter(22, "Virtualize", Virtualize);
        builder.AddComponentParameter(23, "ItemSize", ItemSize);
        builder.AddComponentParameter(24, "OverscanCount", OverscanCount);
        builder.AddComponentParameter(25, "Loading", Loading);
        builder.AddComponentParameter(26, "LoadingContent", LoadingContent);
        builder.AddComponentParameter(27, "NoRecordsContent", NoRecordsContent);
        builder.AddComponentParameter(28, "PagerContent", PagerContent);
        builder.AddComponentParameter(29, "ToolBarContent", ToolBarContent);
        builder.AddComponentParameter(30, "Class", ComposedClass);
        // Grid stays null until this capture runs during the first render. Reading it earlier,
        // such as in OnInitialized, yields null despite the non-nullable type.
        builder.AddComponentReferenceCapture(31, grid => Grid = (MudDataGrid<T>)grid);
        builder.CloseComponent();
    }
}
