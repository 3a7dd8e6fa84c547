namespace mivevio.reader.api
{
    using Newtonsoft.Json;

    /// <summary>
    /// Json.NET front for the models: it reads their [DataContract]/[DataMember] names, leaves out
    /// default values where EmitDefaultValue is false and honours the ShouldSerializeX methods;
    /// byte[] travels as base64.
    /// </summary>
    public static class JsonHelper
    {
        public static T DeserializeToClass<T>(this string json)
        {
            return JsonConvert.DeserializeObject<T>(json);
        }

        public static string SerializeObjectAsJsonString(object obj)
        {
            return JsonConvert.SerializeObject(obj, Formatting.Indented);
        }

        /// <summary>
        /// The same without white space, as the frames on the reader link carry it.
        /// </summary>
        public static string SerializeObjectAsMinJsonString(object obj)
        {
            return JsonConvert.SerializeObject(obj, Formatting.None);
        }
    }
}
