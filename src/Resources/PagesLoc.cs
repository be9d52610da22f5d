/*
 * Declares an empty class PagesLoc with only a parameterless constructor.
 */
namespace Landeza.Client.SharedComponents.Resources
{
    public class PagesLoc
    {
        public PagesLoc()
        {

        }
    }
}
