/*
 * Reads JSON text into instances of a requested type through reflection, and writes objects back
 * as compact JSON. create parses the text and hands the root token to read, which switches on the
 * token type: strings, booleans and numbers are converted to the target type, arrays go to
 * read_list and objects go to read_object. read_object and read_list call read again for each
 * field or item. Each reader returns false rather than throwing when a value does not fit, and the
 * caller then leaves its field alone. write walks the other way, tracking the reference objects on
 * the current path so that a cycle ends.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Reflection;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using UnityEngine;

namespace simple_json
{
	/// <summary>
	/// Public fields to and from JSON, keys = field names. Reading is lenient: a value that does not
	/// fit its field (an id string for an object field, "rgba(...)" for a Color, a bool for a string,
	/// a list with an item that does not fit...) or a null leaves the field at its initial value, and
	/// unknown keys are ignored, so one JSON fills both a typed class and its *Reader twin.
	/// Malformed JSON throws; a root that does not fit T gives default(T).
	/// </summary>
	public static class JsonFill
	{
		public static T create<T>(string json)
		{
			JToken token;
			// DateParseHandling.None keeps ISO-looking text as String tokens. As Date tokens they
			// would match no case in read, so string fields would stay unset.
			using (JsonTextReader reader = new JsonTextReader(new StringReader(json)) { DateParseHandling = DateParseHandling.None })
			{
				token = JToken.ReadFrom(reader);
			}
			object value;
			// A root that fails to read gives default(T), for example null for a class or 0 for an
			// int.
			return read(token, typeof(T), out value) ? (T)value : default(T);
		}

		public static T create_from_resource<T>(string path)
		{
			TextAsset asset = Resources.Load(path) as TextAsset;
			if (asset == null)
			{
				Debug.Log("JsonFill: no resource " + path);
				return default(T);
			}
			return create<T>(asset.text);
		}

		/// <summary>
		/// Engine objects (GameObject, components, textures) and delegates are left out; Vector3,
		/// Color and other structs are written as objects of their fields; an object met again inside
		/// itself is written as null.
		/// </summary>
		public static string instance_to_json_string(object obj)
		{
			return write(obj, new HashSet<object>(ReferenceEqualityComparer.Instance)).ToString(Formatting.None);
		}

		static bool read(JToken token, Type type, out object value)
		{
			value = null;
			// An int? target is read as int; a JSON null token matches no case below, so it
			// returns false and the field keeps its value.
			type = Nullable.GetUnderlyingType(type) ?? type;
			switch (token.Type)
			{
				case JTokenType.String:
					string text = (string)token;
					if (type == typeof(string) || type == typeof(object))
					{
						value = text;
					}
					else if (type.IsEnum && Enum.IsDefined(type, text))
					{
						value = Enum.Parse(type, text);
					}
					// An enum name must match a defined member exactly, e.g. "blue" for a member
					// Blue fails and leaves value null.
					return value != null;
				case JTokenType.Boolean:
					if (type == typeof(bool) || type == typeof(object))
					{
						value = (bool)token;
					}
					return value != null;
				case JTokenType.Integer:
				case JTokenType.Float:
					object number = ((JValue)token).Value;
					if (type == typeof(object))
					{
						value = number;
						return true;
					}
					Type target = type.IsEnum ? Enum.GetUnderlyingType(type) : type;
					bool real = target == typeof(float) || target == typeof(double) || target == typeof(decimal);
					// Whole targets take only Integer tokens: 2.5 into an int fails, while 3 into
					// a float passes as real; bool and char are excluded.
					bool whole = target.IsPrimitive && target != typeof(bool) && target != typeof(char) && token.Type == JTokenType.Integer;
					if (!real && !whole)
					{
						return false;
					}
					try
					{
						// An out-of-range number, such as 300 into a byte, throws here and is
						// reported as not fitting.
						value = Convert.ChangeType(number, target, CultureInfo.InvariantCulture);
					}
					catch (Exception)
					{
						return false;
					}
					if (type.IsEnum)
					{
						// Enum.ToObject does not check membership, so 7 for an enum with no member
						// 7 still gives that value.
						value = Enum.ToObject(type, value);
					}
					return true;
				case JTokenType.Array:
					return read_list((JArray)token, type, out value);
				case JTokenType.Object:
					return read_object((JObject)token, type, out value);
			}
			return false;
		}

		static bool read_list(JArray array, Type type, out object value)
		{
			value = null;
			Type item_type;
			// Only arrays and concrete generic IList types qualify, so an IList<T> or
			// IEnumerable<T> field is never filled.
			if (type.IsArray)
			{
				item_type = type.GetElementType();
			}
			else if (type.IsGenericType && typeof(IList).IsAssignableFrom(type) && !type.IsAbstract)
			{
				item_type = type.GetGenericArguments()[0];
			}
			else
			{
				return false;
			}

			IList list = (IList)Activator.CreateInstance(typeof(List<>).MakeGenericType(item_type));
			foreach (JToken item in array)
			{
				object item_value;
				// A null item is kept only for reference item types; in a List<int> it reaches
				// read, fails, and the whole list is rejected.
				if (item.Type == JTokenType.Null && !item_type.IsValueType)
				{
					item_value = null;
				}
				else if (!read(item, item_type, out item_value))
				{
					return false;
				}
				list.Add(item_value);
			}
			if (type.IsArray)
			{
				Array result = Array.CreateInstance(item_type, list.Count);
				list.CopyTo(result, 0);
				value = result;
			}
			else if (type == list.GetType())
			{
				value = list;
			}
			else
			{
				IList result = (IList)Activator.CreateInstance(type);
				foreach (object item in list)
				{
					result.Add(item);
				}
				value = result;
			}
			return true;
		}

		static bool read_object(JObject obj, Type type, out object value)
		{
			value = null;
			// IEnumerable excludes dictionaries too, so a JSON object never fills a dictionary
			// field.
			if (type.IsPrimitive || type.IsEnum || type == typeof(string) || type.IsAbstract || type.IsInterface
				|| typeof(IEnumerable).IsAssignableFrom(type) || typeof(UnityEngine.Object).IsAssignableFrom(type) || typeof(Delegate).IsAssignableFrom(type))
			{
				return false;
			}
			// A class needs a parameterless constructor, which may be private; structs can always
			// be created.
			if (!type.IsValueType && type.GetConstructor(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic, null, Type.EmptyTypes, null) == null)
			{
				return false;
			}

			// Running the constructor applies field initialisers, so keys missing from the JSON
			// leave those defaults.
			value = Activator.CreateInstance(type, true);
			foreach (FieldInfo field in type.GetFields(BindingFlags.Instance | BindingFlags.Public))
			{
				// The JObject indexer matches keys case-sensitively against the public field
				// names.
				JToken token = obj[field.Name];
				object field_value;
				if (token != null && !field.IsInitOnly && read(token, field.FieldType, out field_value))
				{
					field.SetValue(value, field_value);
				}
			}
			return true;
		}

		static bool left_out(Type type)
		{
			return typeof(UnityEngine.Object).IsAssignableFrom(type) || typeof(Delegate).IsAssignableFrom(type);
		}

		static JToken write(object obj, HashSet<object> open)
		{
			if (obj == null)
			{
				return JValue.CreateNull();
			}
			Type type = obj.GetType();
			if (obj is string || type.IsPrimitive || obj is decimal || obj is DateTime)
			{
				return new JValue(obj);
			}
			if (type.IsEnum)
			{
				return new JValue(Convert.ToInt64(obj));
			}
			// Structs are not tracked. open holds only the objects on the current path, so an
			// object seen twice side by side is written twice; only a cycle becomes null.
			if (!type.IsValueType && !open.Add(obj))
			{
				return JValue.CreateNull();
			}

			JToken result;
			// Dictionaries are tested before IEnumerable because they are enumerable too; each key
			// is written through ToString.
			if (obj is IDictionary)
			{
				JObject dictionary = new JObject();
				foreach (DictionaryEntry entry in (IDictionary)obj)
				{
					if (entry.Value == null || !left_out(entry.Value.GetType()))
					{
						dictionary[entry.Key.ToString()] = write(entry.Value, open);
					}
				}
				result = dictionary;
			}
			else if (obj is IEnumerable)
			{
				JArray array = new JArray();
				foreach (object item in (IEnumerable)obj)
				{
					if (item == null || !left_out(item.GetType()))
					{
						array.Add(write(item, open));
					}
				}
				result = array;
			}
			else
			{
				JObject fields = new JObject();
				foreach (FieldInfo field in type.GetFields(BindingFlags.Instance | BindingFlags.Public))
				{
					// Fields are filtered by declared type, while dictionary values and list items
					// are filtered by their runtime type.
					if (!left_out(field.FieldType))
					{
						fields[field.Name] = write(field.GetValue(obj), open);
					}
				}
				result = fields;
			}
			open.Remove(obj);
			return result;
		}
	}
}
