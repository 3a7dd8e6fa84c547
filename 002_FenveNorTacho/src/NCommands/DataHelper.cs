using System;

namespace FenveNor.Tacho
{
    public static class DataHelper
    {
        /// <summary>
        /// DateTime.MinValue is used as the marker for "not set".
        /// </summary>
        public static bool CheckSholdSerializeDateTime(DateTime Field) { return Field != DateTime.MinValue; }

        /// <summary>
        /// For the newer format: null or empty becomes null, so the property is omitted.
        /// </summary>
        public static string GetSetStringValue(string v)
        {
            if (String.IsNullOrEmpty(v)) return null;
            return v;
        }
        /// <summary>
        /// For the older format: null or empty becomes "", never null.
        /// </summary>
        public static string GetSetStringValue2(string v)
        {
            if (String.IsNullOrEmpty(v)) return "";
            return v;
        }
    }
}
