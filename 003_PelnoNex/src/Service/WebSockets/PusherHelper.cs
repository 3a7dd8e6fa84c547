/*
 * Static wrappers over Json.NET that apply the shared settings held by Internal:
 * MinimizedJsonSettings when reading JSON into typed or untyped objects, and
 * RealMinimizedJsonSettings when writing objects out as JSON.
 */
using FenveNor.Tacho.Commands;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using NGettext;
using System;

namespace PelnoNex.Service.WebSockets
{
    public class PusherHelper
    {
        public static T Deserialize<T>(String Content)
        {
            return JsonConvert.DeserializeObject<T>(Content, Internal.MinimizedJsonSettings);
        }
        public static Object Deserialize(String Content)
        {
            return JsonConvert.DeserializeObject(Content, Internal.MinimizedJsonSettings);
        }

        public static String GetJsonFromObject(Object data)
        {
            return JsonConvert.SerializeObject(data, Internal.RealMinimizedJsonSettings);
        }
    }
}
