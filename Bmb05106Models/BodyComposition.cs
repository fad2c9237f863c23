/*
 * Wraps a list of DataItem results in one object.
 */
using System.Collections.Generic;

namespace Bmb05106Models
{
    public class BodyComposition
    {
        public List<DataItem> BodyCompositions { get; set; }
    }
}
