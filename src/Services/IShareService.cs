/*
 * Invitation-code handling: checks whether a code is supported, fetches its configuration, builds
 * a share link, checks the private cache, applies a fetched result to the public cache, and picks
 * the route after a scan.
 */
using System.Threading;
using System.Threading.Tasks;
using Landeza.Client.SharedComponents.Models;
using Landeza.Shared;

namespace Landeza.Client.SharedComponents.Services;

public interface IShareService
{
    bool CanScan { get; }
    bool CanHandle(string invitationCode);
    Task<WebResult> GetInvitationConfiguration(string invitationCode, CancellationToken ct = default);
    string GetInvitationCodeLink(string invitationCode);
    bool HasCachedInvitation(PrivateCacheData privateCache, string invitationCode);
    void ApplyInvitationResult(WebResult configurationResult, PublicCacheData publicCache);
    string ResolvePostScanRoute(string invitationCode, PublicCacheData publicCache, bool isAuthenticated);
}
