/*
 * Records one mismatched property: its name, its type and the two compared values.
 */
using System;

namespace PelnoNex.Service
{
    public class Difference
    {
        /// <summary>
        /// Leaves every property null. ToString then prints "null" for both values and the type,
        /// and an empty string for the name.
        /// </summary>
        public Difference()
        {
        }

        public Difference(string propName, object value1, object value2, Type type)
        {
            PropertyName = propName;
            Value1 = value1;
            Value2 = value2;
            PropertyType = type;
        }

        public string PropertyName { get; set; }
        public Type PropertyType { get; set; }
        public object Value1 { get; set; }
        public object Value2 { get; set; }

        /// <summary>
        /// For example, ("Age", 3, null, typeof(int)) prints "Property: Age Value1: 3 Value2: null
        /// Type: System.Int32".
        /// </summary>
        public override string ToString()
        {
            return $"Property: {PropertyName} Value1: {Value1 ?? "null"} Value2: {Value2 ?? "null"}" +
                   $" Type: {(PropertyType != null ? PropertyType.FullName : "null")}";
        }
    }
}
