/*
 * Read-only flags stating whether the app offers groups and data export.
 */
namespace Landeza.Client.SharedComponents.Services;

public interface IAppFeatures
{
    bool HasGroups { get; }
    bool HasDataExport { get; }
}
