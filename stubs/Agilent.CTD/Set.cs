// Stand-in for the calibration library's set type: a collection without duplicates, made from
// any sequence.
using System.Collections.Generic;

namespace Agilent.CTD.Utility
{
    public class Set<T> : HashSet<T>
    {
        public Set(IEnumerable<T> items) : base(items)
        {
        }
    }
}
