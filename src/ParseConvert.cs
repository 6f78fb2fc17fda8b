/*
 * Copies data between plain C# objects and Parse.ParseObject records using reflection.
 * from_instance walks an object's public fields and then its public properties. It filters each
 * value through get_field_value or get_property_value and stores what remains under the member's
 * own name. to_instance goes the other way, for public fields only. A member named parse_object is
 * never written to the record, but on the way back it receives the record itself, so a loaded
 * object keeps a link to its source.
 */
using UnityEngine;
using System.Collections.Generic;
using System.Reflection;
using System;

using Parse;


public class ParseConvert
{

	public ParseConvert ()
	{
	}

	public static  Parse.ParseObject from_instance(object instance, ParseObject parse = null)
	{
		return convert_object_to_parse (instance, parse);

	}

	private static Parse.ParseObject convert_object_to_parse(object instance, ParseObject parse)
	{
		if (instance == null) {
			return null;

		}
		System.Type type = instance.GetType ();

		if (parse == null) {
			// Without a target record, a new one is created whose class name is the runtime type's
			// short name without namespace, so an instance of a type named Score maps to class
			// Score.
			parse = new ParseObject (type.Name);
		}

		foreach (FieldInfo field in type.GetFields()) {
			var value = get_field_value(instance, field);
			if (value != null) {
				if(field.Name != "parse_object"){
					parse[field.Name] = value;
				}
			}
		}

		// Properties are written after fields, so a property sharing a field's name overwrites
		// that field's value in the record.
		foreach (PropertyInfo property in type.GetProperties()) {
			var value = get_property_value(instance, property);
			if (value != null) {
				if(property.Name != "parse_object"){
					parse[property.Name] = value;
				}
			}
		}

		return parse;

	}

	public static object get_field_value(object instance, FieldInfo field)
	{
		object value = null;
		// Types are matched by their short Name. The int, float and bool branches always yield a
		// boxed value, so these members are written even when zero or false; a null string is
		// dropped.
		if (field.FieldType.Name == "Int32") { //value type
			value = (int)field.GetValue (instance);
		} else if (field.FieldType.Name == "Single") {
			value = (float)field.GetValue (instance);		
		} else if (field.FieldType.Name == "Boolean") {
			value = (bool)field.GetValue (instance);		
		} else if (field.FieldType.Name == "String") {
			value = (string)field.GetValue (instance);
		} else if (field.FieldType.Name == "List`1" || (field.FieldType.BaseType != null && field.FieldType.BaseType.Name == "List`1")) {
		} else {
			value = field.GetValue (instance);
			// Anything else, including nullable numbers whose Name is Nullable`1, is kept only
			// when it is a ParseObject or ParseFile or derives from one.
			if(!is_acceptable(value)){
				value = null;
			}
		}

		return value;
	}
	
	public static object get_property_value(object instance, PropertyInfo property)
	{
		object value = null;
		
		if (property.PropertyType.Name == "Int32") { //value type
			value = (int)property.GetValue (instance,null);
		} else if (property.PropertyType.Name == "Single") {
			value = (float)property.GetValue (instance,null);		
		} else if (property.PropertyType.Name == "Boolean") {
			value = (bool)property.GetValue (instance,null);		
		} else if (property.PropertyType.Name == "String") {
			value = (string)property.GetValue (instance,null);
		} else if (property.PropertyType.Name == "List`1" || (property.PropertyType.BaseType != null && property.PropertyType.BaseType.Name == "List`1")) {
		} else {
			value = property.GetValue (instance,null);
			if(!is_acceptable(value)){
				value = null;
			}
		}
		
		return value;
	}

	/// <summary>
	/// Null gives false, so null references in this branch are dropped too.
	/// </summary>
	static private bool is_acceptable(object instance)
	{
		if (instance != null) {
			System.Type instance_type = instance.GetType ();
			
			if (instance_type == typeof(Parse.ParseObject)) {
				return true;
			}
			
			if (instance_type.IsSubclassOf (typeof(Parse.ParseObject))) {
				return true;
			}
			
			if (instance_type == typeof(Parse.ParseFile)) {
				return true;
			}
		
			if (instance_type.IsSubclassOf (typeof(Parse.ParseFile))) {
				return true;
			}
		}

		return false;
	}

	public static T to_instance<T>(Parse.ParseObject parse) where T : new()
	{
		var instace = new T ();
		convert_parse_to_object (instace, parse);
		System.Type type = instace.GetType ();

		return instace;
	}

	private static void convert_parse_to_object(object instance, Parse.ParseObject parse)
	{
		System.Type type = instance.GetType ();
		foreach (FieldInfo field in type.GetFields()) {
			// Values are assigned as stored in the record, with no conversion, and only public
			// fields are filled; properties are not read back.
			if(parse.ContainsKey(field.Name)){
				field.SetValue(instance, parse[field.Name]);
			}
			
			if(field.Name == "parse_object"){
				field.SetValue(instance, parse);
			}
		}
	}


}
