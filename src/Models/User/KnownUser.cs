/*
 * Pairs a user name with a selected flag.
 */
namespace Landeza.Client.SharedComponents.Models.User;

public class KnownUser
{
    public string? UserName { get; set; }
    public bool IsSelected { get; set; }
}
