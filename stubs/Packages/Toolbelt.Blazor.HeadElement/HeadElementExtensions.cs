// Stand-in for package Toolbelt.Blazor.HeadElement, written from the library's callers: Title needs no service, so the registration adds nothing.
using Microsoft.Extensions.DependencyInjection;

namespace Toolbelt.Blazor.HeadElement.Services
{
    public interface IHeadElementHelper { }
}

namespace Toolbelt.Blazor.Extensions.DependencyInjection
{
    public static class HeadElementExtensions
    {
        public static IServiceCollection AddHeadElementHelper(this IServiceCollection services) => services;
    }
}
