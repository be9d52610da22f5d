/*
 * Declares a delegate type that looks up an IDbStorage by string key, possibly returning null.
 */
using MudBlazor;
using Landeza.Client.SharedComponents.Storage;

namespace Landeza.Client.SharedComponents.Helpers;

public static class DbHelper
{
    public delegate IDbStorage? DbResolver(string key);
}
