using FenveNor.Tacho.Commands;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using NGettext;
using MIVEVIOUtils;
using System;

namespace PelnoNex.Service.WebSockets
{
    public class PusherHelper
    {
        public static T Deserialize<T>(String Content)
        {
            return JsonConvert.DeserializeObject<T>(Content, Worker.Internal.MinimizedJsonSettings);
        }
        public static Object Deserialize(String Content)
        {
            return JsonConvert.DeserializeObject(Content, Worker.Internal.MinimizedJsonSettings);
        }

        /// <summary>
        /// Serialises with RealMinimizedJsonSettings. The Deserialize methods above use
        /// MinimizedJsonSettings instead.
        /// </summary>
        public static String GetJsonFromObject(Object data)
        {
            return JsonConvert.SerializeObject(data, Worker.Internal.RealMinimizedJsonSettings);
        }
    }
}
