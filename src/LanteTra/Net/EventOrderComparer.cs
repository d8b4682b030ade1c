/*
 * Orders Hashtable items by their "exord" value for non-generic sorts. Null and non-Hashtable
 * items come first, then items without "exord".
 */
using System.Collections;

namespace LanteTra.Net {
    internal class EventOrderComparer : IComparer {
        public static IComparer comparer = new EventOrderComparer();
        int IComparer.Compare(object x, object y)
        {
            Hashtable ha = x as Hashtable;
            Hashtable hb = y as Hashtable;
            if(ha == null && hb == null) { return 0; }
            if (ha == null) { return -1; }
            if (hb == null) { return 1; }
            object oa = ha["exord"];
            object ob = hb["exord"];
            if (oa == null && ob == null) { return 0; }
            if (oa == null) { return -1; }
            if (ob == null) { return 1; }
            // The values are compared as integers, not strings, so "9" sorts before "10". A value
            // that is not an integer throws FormatException during the sort.
            return int.Parse(oa.ToString()).CompareTo(int.Parse(ob.ToString()));
        }       
    }
}
