/*
 * Holds a comparison's exclusions: types and property names to skip, both starting as empty arrays
 * rather than null.
 */
using System;

namespace PelnoNex.Service
{
    public class CompareSettings
    {
        public CompareSettings()
        {
            IgnoreTypes = new Type[0];
            IgnoreProperties = new string[0];
        }

        public Type[] IgnoreTypes { get; set; }
        public string[] IgnoreProperties { get; set; }
    }
}
