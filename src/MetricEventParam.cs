/*
 * A named metric parameter whose value is either a plain object or a Hashtable built from nested
 * parameters.
 */
using System.Collections;

public struct MetricEventParam
{
    public string name;
    public object value;

    public MetricEventParam(string name, object value) 
    {
        this.name = name;
        this.value = value;
    }

    public MetricEventParam(string name, params MetricEventParam[] childrens) 
    {
        this.name = name;
        var resoult = new Hashtable(childrens.Length);
        for (int a = 0; a < childrens.Length; a++)
        {
            // Children are keyed by name. A repeated name keeps the last value, and a null name
            // throws from Hashtable.
            resoult[childrens[a].name] = childrens[a].value;
        }
        this.value = resoult;
    }
}
