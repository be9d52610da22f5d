/*
 * Authentication operations: check the session, log in, sign up and log out. Login and sign-up
 * both take a LoginForm and report through a WebResult, and Logout's deleteDb flag defaults to
 * true.
 */
using System.Threading;
using System.Threading.Tasks;
using Landeza.Shared;
using Landeza.Shared.User;

namespace Landeza.Client.SharedComponents.Services;

public interface IAuthenticationService
{
    ValueTask<bool> IsAuthenticated(CancellationToken ct = default);
    Task<WebResult> Login(LoginForm loginForm, CancellationToken ct = default);
    Task<WebResult> SignUp(LoginForm signUpForm, CancellationToken ct = default);
    Task Logout(bool deleteDb = true, CancellationToken ct = default);
}
