// Stand-in for package Append.Blazor.Notifications, written from the library's callers: they only call the registration.
using Microsoft.Extensions.DependencyInjection;

namespace Append.Blazor.Notifications;

public static class NotificationsExtensions
{
    public static IServiceCollection AddNotifications(this IServiceCollection services) => services;
}
