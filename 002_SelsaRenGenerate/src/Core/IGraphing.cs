using System.Drawing;

namespace SelsaRen.Generate.Core
{
    /// <summary>
    /// CreateBitmap builds an image only for tables, while GetBitmap may return a cached one. What
    /// owner and objectName mean depends on the object's origin, as listed on GetBitmap.
    /// </summary>
    public interface IGraphing
    {
        /// <summary>
        /// Create intersection bitmap using IDependencyGrapher
        /// </summary>
        /// <param name="owner">Schema name from which table lives</param>
        /// <param name="objectName">Table name</param>
        /// <returns>Return complete Bitmap if object name was table</returns>
        Image CreateBitmap(string owner, string objectName);

        /// <summary>
        /// Get bitmap for an object with knowing it's origin
        /// </summary>
        /// <param name="owner">Database name in case of BOTH origin, and table origin</param>
        /// <param name="objectName">Database name in case of BOTH origin, and column for column origin</param>
        /// <returns>Return cached/non cached bitmap</returns>
        /// <exception cref="System.ArgumentException">Throws exception if type of dependency object is not supported</exception>
        Image GetBitmap(string owner, string objectName);
    }
}
