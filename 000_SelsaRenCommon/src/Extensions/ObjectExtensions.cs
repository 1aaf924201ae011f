/*
 * Adds an IsNull extension that tells whether any object reference is null.
 */
namespace SelsaRen.Common.Extensions
{
    public static class ObjectExtensions
    {
        public static bool IsNull(this object value)
        {
            return value == null;
        }
    }
}
