using System.Web.Script.Serialization;

namespace MelsaFen.Win.Helpers
{
    public class JsonConvertor
    {
        /// <summary>
        /// Deserialize the class from a json string.
        /// </summary>
        /// <typeparam name="T"></typeparam>
        /// <param name="json"></param>
        /// <returns></returns>
        public static T Deserialize<T>(string json)
        {
            // Malformed JSON, or input longer than the serializer's default MaxJsonLength, throws.
            var serializer = new JavaScriptSerializer();
            return serializer.Deserialize<T>(json);
        }
    }
}
