using System.Collections.Generic;

namespace Amf
{
    /// <summary>
    /// An Amf3 array: the associative part holds the named entries, the dense part the indexed ones.
    /// </summary>
    public class Amf3Array
    {
        public Dictionary<string, object> AssociativeArray = new Dictionary<string, object>();
        public List<object> DenseArray = new List<object>();
    }
}
