/*
 * A single logout operation that can be cancelled through a token.
 */
using System.Threading;
using System.Threading.Tasks;

namespace Landeza.Client.SharedComponents.Services;

public interface ILogoutService
{
    Task Logout(CancellationToken ct = default);
}
