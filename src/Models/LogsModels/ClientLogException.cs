/*
 * String-only snapshot of an exception for logging, which keeps just the inner exception's message
 * rather than the whole chain.
 */
namespace Landeza.Client.SharedComponents.Models.LogsModels;

public class ClientLogException
{
    public string? Type { get; set; }
    public string? HelpLink { get; set; }
    public string? HResult { get; set; }
    public string? Source { get; set; }
    public string? StackTrace { get; set; }
    public string? TargetSiteName { get; set; }
    public string? Message { get; set; }
    public string? InnerExceptionMessage { get; set; }
}
