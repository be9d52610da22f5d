/*
 * Collects error text from three sources and renders it as one bulleted list inside a dense
 * MudAlert. The sources are the validation messages of the cascading EditContext, AdditionalError
 * and each non-empty entry of AdditionalErrors. With no errors it renders a MudSpacer, or nothing
 * if IsSpacerRequired is false. OnParametersSet subscribes to the EditContext's validation-state
 * event so the list refreshes when validation changes. It moves that subscription when a different
 * EditContext cascades in, and Dispose removes it.
 */
using System.Diagnostics.CodeAnalysis;
using MudBlazor;
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Forms;
using Microsoft.AspNetCore.Components.Rendering;

namespace Landeza.Client.SharedComponents.Components.Atoms;

// Displays validation messages and additional errors in a consistent box
public class ErrorViewer : ComponentBase, IDisposable
{
    [CascadingParameter]
    private EditContext EditContext { get; set; }

    [Parameter]
    public string? AdditionalError { get; set; }

    [Parameter]
    [NotNull]
    public IEnumerable<string> AdditionalErrors { get; set; } = Array.Empty<string>();

    /// <summary>
    /// A missing EditContext counts as having no validation messages.
    /// </summary>
    private bool hasValidationMessages => EditContext?.GetValidationMessages().Any() ?? false;

    private bool hasCustomSingleError => !string.IsNullOrEmpty(AdditionalError);

    /// <summary>
    /// Null or empty entries are ignored, so a list of blanks still counts as no content.
    /// </summary>
    private bool hasCustomErrors => AdditionalErrors.Any(e => !string.IsNullOrEmpty(e));

    // Define if validation message or additional errors
    private bool _hasContent => hasValidationMessages || hasCustomSingleError || hasCustomErrors;

    [Parameter]
    [NotNull]
    public string?
        Icon
    { get; set;
    } = "fasr fa-robot fa-fw ";

    [Parameter]
    [NotNull]
    public Severity Severity { get; set; } = Severity.Error;

    [Parameter]
    public bool IsSpacerRequired { get; set; } = true;

    /// <summary>
    /// Remembers which EditContext currently holds the subscription, so the component can detect a
    /// replacement and unsubscribe from the right instance.
    /// </summary>
    private EditContext? _previousEditContext;

    /// <summary>
    /// The exact delegate that was added is kept, because removing an event handler needs that same
    /// delegate.
    /// </summary>
    private EventHandler<ValidationStateChangedEventArgs>? _handler;

    protected override void BuildRenderTree(RenderTreeBuilder __builder)
    {
        // --- BEGIN COMPONENT MARKUP ---
        if (_hasContent)
        {
            __builder.OpenComponent<MudAlert>(0);
            __builder.AddComponentParameter(1, "Severity", Severity);
            __builder.AddComponentParameter(2, "Dense", true);
            __builder.AddComponentParameter(3, "Class", "tw:text-sm");
            __builder.AddComponentParameter(4, "Icon", Icon);
            __builder.AddAttribute(5, "ChildContent", (RenderFragment)(__builder2 =>
            {
                __builder2.OpenElement(6, "ul");
                __builder2.AddAttribute(7, "class", "tw:list-inside");
                if (hasValidationMessages)
                {
                    // Messages are fetched again here rather than cached, so the list reflects the
                    // EditContext's state at render time.
                    foreach (var errorMessage in EditContext!.GetValidationMessages())
                    {
                        __builder2.OpenElement(8, "li");
                        __builder2.AddContent(9, errorMessage);
                        __builder2.CloseElement();
                    }
                }

                if (!string.IsNullOrEmpty(AdditionalError))
                {
                    __builder2.OpenElement(10, "li");
                    // Cast to MarkupString, so the text is inserted as HTML markup rather than
                    // encoded as plain text.
                    __builder2.AddContent(11, (MarkupString)AdditionalError);
                    __builder2.CloseElement();
                }

                // Applies the same filter as hasCustomErrors, so only non-empty entries become
                // list items.
                foreach (string error in AdditionalErrors.Where(e => !string.IsNullOrEmpty(e)))
                {
                    __builder2.OpenElement(12, "li");
                    __builder2.AddContent(13, (MarkupString)error);
                    __builder2.CloseElement();
                }

                __builder2.CloseElement();
            }));
            __builder.CloseComponent();
        }
        else if (IsSpacerRequired)
        {
            // Keeps a placeholder in the layout when there is nothing to show.
            __builder.OpenComponent<MudSpacer>(14);
            __builder.CloseComponent();
        }

        // --- END COMPONENT MARKUP ---
    }

    protected override void OnParametersSet()
    {
        // Detach listener if the cascading EditContext is replaced
        if (!ReferenceEquals(EditContext, _previousEditContext))
        {
            // Unsubscribes from the old context before any new subscription, so events from the
            // old context no longer re-render this component.
            DetachListener();
            if (EditContext is not null)
            {
                // InvokeAsync dispatches the re-render onto the renderer's synchronization
                // context, because the event may be raised from outside a render cycle.
                _handler = (_, _) => InvokeAsync(StateHasChanged);
                EditContext.OnValidationStateChanged += _handler;
            }

            // Recorded even when the new context is null, so a later non-null context is still
            // treated as a change.
            _previousEditContext = EditContext;
        }
    }

    private void DetachListener()
    {
        if (_previousEditContext is not null && _handler is not null)
        {
            _previousEditContext.OnValidationStateChanged -= _handler;
        }
    }

    /// <summary>
    /// Disposal removes the subscription on the last recorded context.
    /// </summary>
    public void Dispose() => DetachListener();
}
