/*
 * Resolves a resource name by asking a fixed chain of string localizers in turn and returning the
 * first match. Application localizers come first, then the pages, generic, field-name, errors and
 * common resources. When nothing matches, the indexers return the name itself as a found string.
 * Find instead marks that fallback as not found, so callers can tell the difference.
 */
using Microsoft.Extensions.Localization;
using Landeza.Client.SharedComponents.Models;
using Landeza.Client.SharedComponents.Resources;
using Landeza.Shared.Resources;

namespace Landeza.Client.SharedComponents.Services;

/// <summary>
/// Wrapper around multiple IStringLocalizers that's easier for code to consume, so the
/// code doesn't have to inject / know which localizer to use
/// </summary>
public class CoalescingStringLocalizer
{
    private readonly IStringLocalizer[] localizers;

    public CoalescingStringLocalizer(
        IEnumerable<AppStringLocalizer> appLocalizers
        , IStringLocalizer<PagesLoc> pLocalizer
        , IStringLocalizer<GenericResource> gLocalizer
        , IStringLocalizer<FieldsNameResource> fLocalizer
        , IStringLocalizer<ErrorsResource> eLocalizer
        , IStringLocalizer<CommonResource> cLocalizer)
    {
        // List order sets precedence: a key defined both by an app localizer and by CommonResource
        // resolves to the app localizer's value.
        List<IStringLocalizer> l = new();
        l.AddRange(appLocalizers.Select(app => app.Localizer));
        l.Add(pLocalizer);
        l.Add(gLocalizer);
        l.Add(fLocalizer);
        l.Add(eLocalizer);
        l.Add(cLocalizer);

        localizers = l.ToArray();
    }

    public LocalizedString this[string name]
    {
        get
        {
            foreach (var l in localizers)
            {
                var s = l[name];
                if (!s.ResourceNotFound)
                {
                    return s;
                }
            }
            return new LocalizedString(name, name, false);
        }
    }

    public LocalizedString Find(string name)
    {
        foreach (var l in localizers)
        {
            var s = l[name];
            if (!s.ResourceNotFound)
            {
                return s;
            }
        }
        return new LocalizedString(name, name, true);
    }

    public LocalizedString this[string name, params object[] arguments]
    {
        get
        {
            foreach (var l in localizers)
            {
                // Presence is checked without arguments, and then the same localizer formats the
                // value with them.
                if (!l[name].ResourceNotFound)
                {
                    return l[name, arguments];
                }
            }
            // The fallback formats the name itself, so "{0} items" with argument 3 gives "3
            // items". A name whose placeholders do not fit the arguments makes string.Format throw
            // FormatException.
            return new LocalizedString(name, string.Format(name, arguments), false);
        }
    }
}
