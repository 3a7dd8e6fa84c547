/*
 * Plain property bag with a parameterless constructor for serializers; d is a DateTime and the
 * other eight properties are strings.
 */
using System;

namespace FenveNor.Tacho.Container
{
    public class AddUDs
    {
        public AddUDs()
        {

        }
        public String k { get; set; }
        public String a { get; set; }
        public String v { get; set; }
        public String da { get; set; }
        public String ua { get; set; }
        public String dt { get; set; }
        public String ud { get; set; }
        public DateTime d { get; set; }
        public String i { get; set; }
    }
}
