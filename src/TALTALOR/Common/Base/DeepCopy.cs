using System.Text.Json;

namespace TALTALOR.Common.Base
{
    public static class DeepCopy
    {
        /// <summary>
        /// A copy that shares nothing with the original, made by a JSON round trip.
        /// </summary>
        public static T DeepCopyObject<T>(T obj)
        {
            return JsonSerializer.Deserialize<T>(JsonSerializer.Serialize(obj));
        }
    }
}
