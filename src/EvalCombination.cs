/*
 * Pairs an object with a reflected field or property, so that member can be read or written
 * through one handle. When info is neither a FieldInfo nor a PropertyInfo, info itself acts as the
 * stored value, and get and set work on it directly.
 */
using System.Reflection;

public class EvalCombination
{
    public object instance;
    public object info;

    public EvalCombination() { }

    public EvalCombination(object instance, object info)
    {
        this.instance = instance;
        this.info = info;
    }

    public object get()
    {
        if (info is FieldInfo)
            return ((FieldInfo)info).GetValue(instance);

        if (info is PropertyInfo)
            return ((PropertyInfo)info).GetValue(instance, null);

        return info;
    }

    public void set(object value)
    {
        if (info is FieldInfo)
            ((FieldInfo)info).SetValue(instance, value);
        else if (info is PropertyInfo)
            ((PropertyInfo)info).SetValue(instance, value, null);
        else
            info = value;
    }
}
