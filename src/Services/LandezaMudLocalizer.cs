/*
 * Lets MudBlazor components look up their UI strings through the app's CoalescingStringLocalizer
 * by forwarding every indexer lookup to its Find method.
 */
using MudBlazor;
using Landeza.Client.SharedComponents.Services;

namespace Landeza.Client.SharedComponents.Services;

public sealed class LandezaMudLocalizer : MudLocalizer
{
    private readonly CoalescingStringLocalizer _localizer;

    public LandezaMudLocalizer(CoalescingStringLocalizer localizer)
    {
        _localizer = localizer;
    }

    public override LocalizedString this[string key]
        => _localizer.Find(key);
}
