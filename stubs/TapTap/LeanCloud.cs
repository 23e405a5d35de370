// Stand-in for LeanCloud.Storage (the TapTap SDK's user store): an object with an id and named values.
using System.Collections.Generic;

namespace LeanCloud.Storage
{
    public class LCObject
    {
        protected readonly Dictionary<string, object> values = new Dictionary<string, object>();

        public string ObjectId { get; protected set; }

        public object this[string key]
        {
            get { return values.TryGetValue(key, out object value) ? value : null; }
        }
    }

    public class LCUser : LCObject
    {
    }
}
