/*
 * Tracks one import step's data type and index, and whether it succeeded, which defaults to true.
 */
namespace Landeza.Client.SharedComponents.Models;

public class ImportCounter
{
    public string? DataType { get; set; }
    public int Index { get; set; }
    public bool IsSuccess { get; set; } = true;
}
