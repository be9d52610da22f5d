/*
 * Holds a single integer Id and nothing else.
 */
namespace Landeza.Client.SharedComponents.Models;

public class DummyDbModel
{
    public int Id { get; set; }
}
