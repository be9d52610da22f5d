/*
 * Post-configures remote authentication options so that, for the default-named options only, the
 * user role claim falls back to "role" when none has been set.
 */
using Microsoft.AspNetCore.Components.WebAssembly.Authentication;
using Microsoft.Extensions.Options;

namespace Landeza.Client.SharedComponents.Services;

public class ApiAuthorizationOptionsConfiguration : IPostConfigureOptions<RemoteAuthenticationOptions<ApiAuthorizationProviderOptions>>
{
    public static void Configure(RemoteAuthenticationOptions<ApiAuthorizationProviderOptions> options)
    {
        // ??= keeps a role claim that is already configured.
        options.UserOptions.RoleClaim ??= "role";
    }

    public void PostConfigure(string name, RemoteAuthenticationOptions<ApiAuthorizationProviderOptions> options)
    {
        if(string.Equals(name, Options.DefaultName))
        {
            Configure(options);
        }
    }
}
