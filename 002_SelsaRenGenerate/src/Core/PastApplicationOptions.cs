/*
 * Declares an empty options class with only a parameterless constructor.
 */
namespace SelsaRen.Generate.Core
{
    public class PastApplicationOptions
    {
        public PastApplicationOptions()
        {
        }
    }
}
