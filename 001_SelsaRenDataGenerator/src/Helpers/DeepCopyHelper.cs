using System.IO;
using System.Runtime.Serialization.Formatters.Binary;

namespace SelsaRen.DataGenerator.Helpers
{
    public static class DeepCopyHelper
    {
        /// <summary>
        /// A copy of a (serializable) generator that shares nothing with it
        /// </summary>
        public static T DeepCopy<T>(T source)
        {
            var formatter = new BinaryFormatter();
            using (var stream = new MemoryStream())
            {
                formatter.Serialize(stream, source);
                stream.Position = 0;
                return (T)formatter.Deserialize(stream);
            }
        }
    }
}
