// Part of the Unity engine stand-in: AndroidJavaClass/AndroidJavaObject, dispatched to C# classes named like the Java ones.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;

namespace UnityEngine
{
	public class AndroidJavaException : Exception
	{
		public AndroidJavaException(string message) : base(message) { }
	}

	/// <summary>A Java object: the C# object standing in for it (null for a class), and its class.</summary>
	public class AndroidJavaObject : IDisposable
	{
		internal Type type;
		internal object obj;
		const BindingFlags any = BindingFlags.Public | BindingFlags.IgnoreCase;

		internal AndroidJavaObject(object o) { obj = o; type = o.GetType(); }
		public AndroidJavaObject(string className, params object[] args)
		{
			type = Android.java_class(className);
			obj = Activator.CreateInstance(type, unwrap(args));
		}
		protected AndroidJavaObject(Type type) { this.type = type; }

		static object[] unwrap(object[] args) => (args ?? new object[0]).Select(a => a is AndroidJavaObject j ? j.obj : a).ToArray();
		static T wrap<T>(object r)
		{
			if (typeof(T) == typeof(AndroidJavaObject)) return (T)(object)(r == null ? null : r as AndroidJavaObject ?? new AndroidJavaObject(r));
			return r == null ? default : (T)Convert.ChangeType(r, typeof(T));
		}
		object member(BindingFlags flags, string name, object target, object[] args)
		{
			// Names are matched ignoring case here, whereas Java method and field lookup through
			// Unity is case-sensitive.
			try { return type.InvokeMember(name, any | flags, null, target, unwrap(args)); }
			catch (TargetInvocationException e) { throw e.InnerException; }
			catch (MissingMemberException) { throw new AndroidJavaException("java.lang.NoSuchMethodError: " + name + " in " + type.FullName); }
		}

		public void Call(string methodName, params object[] args) => member(BindingFlags.InvokeMethod | BindingFlags.Instance, methodName, obj, args);
		public T Call<T>(string methodName, params object[] args) => wrap<T>(member(BindingFlags.InvokeMethod | BindingFlags.Instance, methodName, obj, args));
		public void CallStatic(string methodName, params object[] args) => member(BindingFlags.InvokeMethod | BindingFlags.Static, methodName, null, args);
		public T CallStatic<T>(string methodName, params object[] args) => wrap<T>(member(BindingFlags.InvokeMethod | BindingFlags.Static, methodName, null, args));
		public T GetStatic<T>(string fieldName) => wrap<T>(member(BindingFlags.GetField | BindingFlags.GetProperty | BindingFlags.Static, fieldName, null, null));
		/// <summary>
		/// Does nothing in this stub; in Unity, Dispose releases the Java reference that the object
		/// holds.
		/// </summary>
		public void Dispose() { }
	}

	public class AndroidJavaClass : AndroidJavaObject
	{
		public AndroidJavaClass(string className) : base(Android.java_class(className)) { }
	}

	internal static class Android
	{
		static readonly Dictionary<string, Type> classes = new Dictionary<string, Type>();
		static bool loaded_all;

		/// <summary>The C# class whose full name is the Java class name (inner classes with '$'), or AndroidJavaException.</summary>
		internal static Type java_class(string name)
		{
			lock (classes)
			{
				if (!classes.TryGetValue(name, out var t))
					classes[name] = t = find_type(a => a.GetType(name.Replace('$', '+')));
				return t ?? throw new AndroidJavaException("java.lang.ClassNotFoundException: " + name);
			}
		}

		/// <summary>Searches the loaded assemblies, then (once) loads the other dlls next to the program and searches again.</summary>
		internal static Type find_type(Func<Assembly, Type> pick)
		{
			for (int pass = 0; pass < 2; pass++)
			{
				var asms = AppDomain.CurrentDomain.GetAssemblies().OrderBy(a => a == typeof(Object).Assembly ? 0 : 1);
				foreach (var a in asms)
				{
					if (a.IsDynamic) continue;
					try { var t = pick(a); if (t != null) return t; } catch (ReflectionTypeLoadException) { }
				}
				if (loaded_all) break;
				loaded_all = true;
				var have = new HashSet<string>(AppDomain.CurrentDomain.GetAssemblies().Where(a => !a.IsDynamic).Select(a => a.GetName().Name));
				foreach (var dll in Directory.GetFiles(AppContext.BaseDirectory, "*.dll"))
					if (!have.Contains(Path.GetFileNameWithoutExtension(dll)))
						try { Assembly.LoadFrom(dll); } catch (Exception) { }
			}
			return null;
		}
	}
}
