using System.Collections.Generic;

namespace Bmb05106Models
{
    /// <summary>
    /// One item of a body-composition reply: its name, unit and value, the description and tips
    /// given for it, its level and the reference ranges (Stand) that level is judged against.
    /// </summary>
    public class DataItem
    {
        public string Name { get; set; }
        public string Unit { get; set; }
        public string Value { get; set; }
        public string Description { get; set; }
        public string Tips { get; set; }
        public string Level { get; set; }
        public List<string> Stand { get; set; }
    }
}
