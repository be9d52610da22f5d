/*
 * Renders a settings page with one switch that decides whether the scanner starts as soon as its
 * page opens. OnInitialized copies the stored flag from CascadingState.PublicCache into a local
 * field and then clears IsLoading, so the render tree replaces the loading indicator with the
 * settings card. Toggling the switch writes the new value to both the local field and the public
 * cache, then saves the cache through CascadingState without asking the cascade to re-render.
 */
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Rendering;
using MudBlazor;
using Landeza.Client.SharedComponents.Components;
using Landeza.Client.SharedComponents.Models;
using Landeza.Client.SharedComponents.Services;
using Landeza.Client.SharedComponents.Storage;

namespace Landeza.Client.SharedComponents.Pages;

[Route("/scan/settings")]
public class ScanSettings : LocalizableComponentBase {
    [Inject]
    private IAppShell AppShell { get; set; } = default!;

    [Inject]
    private IUpdatedStorage<DefaultDbDexieStorage> UpdatedStorage { get; set; } = default!;

    /// <summary>
    /// Starts as true, but OnInitialized overwrites it with the cached value before the first
    /// render, so the switch never shows this default.
    /// </summary>
    private bool IsScanOnByDefault = true;

    protected override void BuildRenderTree(RenderTreeBuilder __builder) {
        __builder.OpenComponent<global::Toolbelt.Blazor.HeadElement.Title>(0);
        __builder.AddAttribute(1, "ChildContent", (global::Microsoft.AspNetCore.Components.RenderFragment)((__builder2) => {
            // The localized title has its {0} placeholder filled with the brand name from
            // AppShell.
            __builder2.AddContent(2, (string)(Localizer["Scan settings - {0}", AppShell.BrandName]));
        }
        ));
        __builder.CloseComponent();
        __builder.AddMarkupContent(3, "\n\n");
        __builder.OpenComponent<global::Landeza.Client.SharedComponents.Components.MainContainer>(4);
        __builder.AddAttribute(5, "ChildContent", (global::Microsoft.AspNetCore.Components.RenderFragment)((__builder2) => {
            // While IsLoading is true, only a full-area loading indicator renders; OnInitialized
            // sets it to false once the flag has been read.
            if (IsLoading)
            {
                __builder2.OpenComponent<global::Landeza.Client.SharedComponents.Components.Atoms.SLoading>(6);
                __builder2.AddComponentParameter(7, "Fill", (object)(true));
                __builder2.CloseComponent();
            }
            else
            {
                __builder2.OpenComponent<global::MudBlazor.MudStack>(8);
                __builder2.AddComponentParameter(9, "Spacing", (object)(3));
                __builder2.AddComponentParameter(10, "Class", "tw:md:gap-4 tw:w-full");
                __builder2.AddAttribute(11, "ChildContent", (global::Microsoft.AspNetCore.Components.RenderFragment)((__builder3) => {
                    __builder3.OpenComponent<global::Landeza.Client.SharedComponents.Components.Atoms.PageDescription>(12);
                    __builder3.AddComponentParameter(13, "Title", (string)(Localizer["Scan settings"]));
                    __builder3.AddComponentParameter(14, "SubTitle", (string)(Localizer["The scanner reads invitation and share codes with the camera; decide whether it starts as soon as the page opens."]));
                    __builder3.CloseComponent();
                    __builder3.AddMarkupContent(15, "\n\n            ");
                    __builder3.OpenElement(16, "section");
                    __builder3.AddAttribute(17, "class", "surface-card-low tw:flex tw:flex-col tw:gap-2 tw:p-3 tw:md:p-4");
                    __builder3.OpenElement(18, "h3");
                    __builder3.AddAttribute(19, "class", "section-title tw:mb-2");
                    __builder3.OpenElement(20, "i");
                    __builder3.AddAttribute(21, "aria-hidden", "true");
                    __builder3.AddAttribute(22, "class", "fasr fa-camera fa-fw  tw:mr-2");
                    __builder3.CloseElement();
                    __builder3.AddContent(23, (string)(Localizer["Camera"]));
                    __builder3.CloseElement();
                    __builder3.AddMarkupContent(24, "\n\n\t\t\t\t");
                    __builder3.OpenComponent<global::MudBlazor.MudSwitch<bool>>(25);
                    // This is a one-way binding: Value comes from the field, and ValueChanged
                    // routes each change to OnScanOnChanged. Because the EventCallback is created
                    // with this component as its receiver, the component re-renders after the
                    // handler returns.
                    __builder3.AddComponentParameter(26, "Value", (object)(IsScanOnByDefault));
                    __builder3.AddComponentParameter(27, "ValueChanged", (object)(EventCallback.Factory.Create<bool>(this, OnScanOnChanged)));
                    __builder3.AddComponentParameter(28, "Color", (object)(global::MudBlazor.Color.Primary));
                    __builder3.AddComponentParameter(29, "Label", (string)(Localizer["IsScanOnByDefault"]));
                    __builder3.CloseComponent();
                    __builder3.AddMarkupContent(30, "\n                ");
                    __builder3.OpenElement(31, "p");
                    __builder3.AddAttribute(32, "class", "tw:text-xs tw:text-on-surface-variant");
                    __builder3.AddContent(33, (string)(Localizer["When off, the camera stays idle until you tap the scan button, which saves battery and avoids permission prompts."]));
                    __builder3.CloseElement();
                    __builder3.CloseElement();
                }
                ));
                __builder2.CloseComponent();
            }
        }
        ));
        __builder.CloseComponent();
    }

    protected override void OnInitialized() {
        // Refreshes the main layout with the scan navigation items; the null-conditional skips the
        // call when no MainLayout is cascaded.
        CascadingState.MainLayout?.Refresh(SuperAppScanNavigation.Items, false, true);
        IsScanOnByDefault = CascadingState.PublicCache.IsScanOnByDefault;
        IsLoading = false;
    }

    private void OnScanOnChanged(bool value) {
        // The chained assignment keeps the local field and the cached object in step in a single
        // statement.
        CascadingState.PublicCache.IsScanOnByDefault = IsScanOnByDefault = value;
        // Saves the updated cache without a cascading re-render; the switch still redraws because
        // the EventCallback re-renders this component.
        CascadingState.UpdatePublicCacheNoStateHasChanged(CascadingState.PublicCache);
    }
}
