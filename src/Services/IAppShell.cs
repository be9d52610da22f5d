/*
 * App branding contract: name, light and dark logo URLs, nav bar component type, and an
 * overridable default theme.
 */
using MudBlazor;
using Landeza.Client.SharedComponents.Services;

namespace Landeza.Client.SharedComponents.Services;

public interface IAppShell
{
  string BrandName { get; }
  string LogoLightUrl { get; }
  string LogoDarkUrl { get; }
  Type NavBarComponentType { get; }
  MudTheme Theme => Landeza.Client.SharedComponents.Theme.LandezaTheme.Theme;
}
