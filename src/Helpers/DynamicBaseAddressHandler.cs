/*
 * Rewrites every outgoing HTTP request so its path and query are sent to a backend base address
 * taken from the client configuration in local storage. If no configuration is stored, the address
 * comes from the descriptor's default configuration.
 */
using Microsoft.Extensions.DependencyInjection;
using Microsoft.Extensions.Options;
using Landeza.Client.SharedComponents.Models;
using Landeza.Client.SharedComponents.Storage;
using System;
using System.Net.Http;
using System.Threading;
using System.Threading.Tasks;

namespace Landeza.Client.SharedComponents.Helpers
{
    public class DynamicBaseAddressHandler : DelegatingHandler
    {
        private readonly string _defaultBaseAddress;
        private readonly IServiceProvider _serviceProvider;

        public DynamicBaseAddressHandler(AppDescriptor descriptor, IServiceProvider serviceProvider)
        {
            _serviceProvider = serviceProvider;
            // Read once at construction and reused as the fallback for every request.
            _defaultBaseAddress = descriptor.DefaultConfiguration().BackendBaseAddress;
        }

        protected override async Task<HttpResponseMessage> SendAsync(HttpRequestMessage request, CancellationToken cancellationToken)
        {
            try
            {
                // The storage is resolved on every send, so a changed stored address applies to
                // the next request.
                var updatedStorage = _serviceProvider.GetRequiredService<IUpdatedStorage<DefaultDbDexieStorage>>();

                var settings = await updatedStorage.GetLocal<Landeza.Shared.ClientConfiguration>("ClientConfiguration", cancellationToken);
                var baseAddress = settings?.BackendBaseAddress ?? _defaultBaseAddress;
                Console.WriteLine("REQUEST_URI:[" + baseAddress + request.RequestUri?.PathAndQuery + "]");

                request.RequestUri = new Uri(baseAddress + request.RequestUri?.PathAndQuery);
            }
            catch
            {
                // Any failure falls back to the default address: a missing service, a failed
                // storage read, or a base address that does not form a valid URI.
                request.RequestUri = new Uri(_defaultBaseAddress + request.RequestUri?.PathAndQuery);
            }
            return await base.SendAsync(request, cancellationToken);
        }
    }
}
