/*
 * Theme mode flags plus colour indices for light and dark modes. The helpers choose the active
 * mode from either the system setting or the manual one, and StateHasChanged is left out of JSON.
 */
using System.ComponentModel.DataAnnotations;
using System.Text.Json.Serialization;
using Landeza.Shared.Resources;
using Landeza.Shared.User;

namespace Landeza.Client.SharedComponents.Models;

public class ThemeSettings
{
    [JsonIgnore]
    public bool StateHasChanged { get; set; }
    
    public bool PreferSystemTheming { get; set; }
    public bool SystemIsDarkMode { get; set; }
    public bool ThemeIsDarkMode { get; set; }
    
    /// <summary>
    /// Colour index validated to the range 0–359, and both modes default to 179.
    /// </summary>
    [Range(0, 359, ErrorMessageResourceType = typeof(ErrorsResource), ErrorMessageResourceName = "Range")]
    public short LightThemeIndexColour { get; set; } = 179;
    
    [Range(0, 359, ErrorMessageResourceType = typeof(ErrorsResource), ErrorMessageResourceName = "Range")]
    public short DarkThemeIndexColour { get; set; } = 179;
    
    /// <summary>
    /// When PreferSystemTheming is on, SystemIsDarkMode picks the index and ThemeIsDarkMode is
    /// ignored; otherwise ThemeIsDarkMode decides. For example, with the system preferred and dark,
    /// a dark index of 200 and a light index of 179, this returns 200.
    /// </summary>
    public short GetCurrentIndex()
    {
        if (PreferSystemTheming)
        {
            return SystemIsDarkMode ? DarkThemeIndexColour : LightThemeIndexColour;
        }
   
 
        return ThemeIsDarkMode ? DarkThemeIndexColour : LightThemeIndexColour;
    }
    
    /// <summary>
    /// Uses the same mode choice as GetCurrentIndex, so the result equals GetCurrentIndex() ==
    /// indexColour.
    /// </summary>
    public bool IsCurrentIndex(short indexColour)
    {
        return PreferSystemTheming 
            ? SystemIsDarkMode ? DarkThemeIndexColour == indexColour : LightThemeIndexColour == indexColour 
            : ThemeIsDarkMode ? DarkThemeIndexColour == indexColour : LightThemeIndexColour == indexColour;
    }

    public bool IsDark() => PreferSystemTheming ? SystemIsDarkMode : ThemeIsDarkMode;
    public string ThemedBackground() => IsDark() ? "#0A0A0A" : "#FAFAFA";
    
    /// <summary>
    /// The system preference wins, so the result is Auto whenever PreferSystemTheming is set,
    /// regardless of ThemeIsDarkMode.
    /// </summary>
    public ThemeType ThemeType()
    {
        return PreferSystemTheming ? Landeza.Shared.User.ThemeType.Auto : ThemeIsDarkMode ? Landeza.Shared.User.ThemeType.Dark : Landeza.Shared.User.ThemeType.Light;
    }
}
