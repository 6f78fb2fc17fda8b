/*
 * Evaluates a dotted path such as "Class.member.Method(3)" by reflection, so its last segment can
 * be read or written. eval splits the path and resolves the first segment as a type name, then
 * hands the rest to eval_recursive. eval_recursive walks one segment per call, turning each field
 * or property into its value through EvalCombination and looking up the next segment on that
 * value's runtime type. The final segment comes back as an EvalCombination of its owner and member
 * info, which get and set then use. Method segments are invoked while the path is walked, and any
 * unresolved segment makes the whole evaluation null.
 */
using UnityEngine;
using System;
using System.Reflection;
using System.Collections.Generic;

public class EvalUtils
{
    /// <summary>
    /// Logs and returns null when the path cannot be resolved; otherwise logs the value read before
    /// returning it.
    /// </summary>
    public static object get(string code)
    {
        EvalCombination eval_combination = eval(code);
        if(eval_combination == null) {
            Debug.Log("EvalUtils: get failed");
            return null;
        }
        object ret = eval_combination.get();
        Debug.Log(ret);
        return ret;
    }

    /// <summary>
    /// An unresolvable path is logged and nothing is written.
    /// </summary>
    public static void set(string code, object value)
    {
        EvalCombination eval_combination = eval(code);
        if(eval_combination == null) {
            Debug.Log("EvalUtils: set failed");
            return;
        }
        eval_combination.set(value);
    }

    private static EvalCombination eval(string code)
    {
        // A path needs at least a type and one member; a bare "Foo" returns null.
        if (code.Contains(".")) {
            List<string> codes = new List<string>(code.Split('.'));
            if (codes.Count > 1) {
                string first_class = codes[0];
                codes.RemoveAt(0);
                string first = codes[0];
                codes.RemoveAt(0);
                System.Type first_type = Type.GetType(first_class);
                // A class its simple name does not find (e.g. an engine class) fails cleanly.
                if (first_type == null) {
                    return null;
                }
                // The walk starts with no instance, so the first member is reached through the
                // type alone.
                return eval_recursive(null, first_type, first, codes);
            }
        }
        return null;
    }

    private static EvalCombination eval_recursive(object parent, System.Type class_type, string current, List<string> codes)
    {
        object instance = null;
        // Segments containing both "(" and ")" are invoked as methods; all others are looked up as
        // fields or properties.
        if (current.Contains("()")) {
            instance = eval_method(parent, class_type, current);
        } else if(current.Contains("(") && current.Contains(")")) {
            instance = eval_method(parent, class_type, current);
        } else {
            instance = eval_member(parent, class_type, current);
        }
        if (instance != null) {
            if (codes.Count > 0) {
                current = codes[0];
                codes.RemoveAt(0);
                // Only field and property infos need to be read here; a method call has already
                // produced the object to continue from.
                if (is_member(instance)) {
                    instance = new EvalCombination(parent, instance).get();
                }
                if (instance != null) {
                    // The next segment is searched on the runtime type of this value, so members
                    // declared on derived types are reachable.
                    return eval_recursive(instance, instance.GetType(), current, codes);
                }
            } else {
                // Last segment: for a field or property, info is its member info, so set can write
                // it; for a method, info is the call's return value.
                return new EvalCombination() { instance = parent, info = instance };
            }
        }
        // A null midway, such as a method returning null or an unknown member, ends the walk with
        // null.
        return null;
    }

    private static object eval_method(object instance, System.Type type, string current)
    {
        // Only one argument is supported: "Add(5)" splits into "Add" and "5)", and removing ")"
        // leaves "5".
        string[] splitted = current.Split ('(');
        string method_name = splitted [0];
        string _value = splitted [1].Replace (")", string.Empty);
        Debug.Log (method_name);
        // GetMethod with a name alone finds public methods only.
        MethodInfo method = type.GetMethod (method_name);
        if (method != null) {
            if (method.IsStatic) {
                if (_value == string.Empty) {
                    return method.Invoke (null, null);
                } else {
                    // An argument that parses as an int is passed as an int, otherwise as the raw
                    // string, so "Load(level1)" passes "level1".
                    int param_int = 0;
                    if (int.TryParse (_value, out param_int)) {
                        return method.Invoke (null, new object[]{ param_int });
                    } else {
                        return method.Invoke (null, new object[]{ _value });
                    }
                }
            } else {
                // Instance methods run on the object produced by the previous segment.
                if (_value == string.Empty) {
                    return method.Invoke (instance, null);
                } else {
                    int param_int = 0;
                    if (int.TryParse (_value, out param_int)) {
                        return method.Invoke (instance, new object[]{ param_int });
                    } else {
                        return method.Invoke (instance, new object[]{ _value });
                    }
                }
            }
        } else {
            Debug.LogError ("undefined method");
        }
        return null;
    }

    private static object eval_member(object instance, System.Type type, string current)
    {
        // Public fields are tried before public properties, so a field wins when both share a
        // name.
        object member = type.GetField(current);
        if(member != null) {
            return member;
        }
        member = type.GetProperty(current);
        if(member != null) {
            return member;
        }
        Debug.LogError("undefined member:" + (instance != null ? instance.ToString() : "null") + " " + type.Name + " " + current);
        return null;
    }


    /// <summary>
    /// Separates member infos, which still need reading, from plain values returned by method
    /// calls.
    /// </summary>
    private static bool is_member(object info)
    {
        FieldInfo fieldInfo = info as FieldInfo;
        if (fieldInfo != null) {
            return true;
        } else {
            PropertyInfo propertyInfo = info as PropertyInfo;
            if(propertyInfo != null) {
                return true;
            }
        }
        return false;
    }
}
