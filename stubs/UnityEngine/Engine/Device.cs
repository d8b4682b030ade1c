// Stand-in for the Unity engine: device services with no counterpart on this machine: Android's Java bridge,
// the on-screen keyboard and the mouse cursor. They keep what they are given and print what they are asked to do.
using System;
using System.Collections.Generic;

namespace UnityEngine
{
	// a Java object of Android: there is no Java here; calls are printed and give empty objects or values
	public class AndroidJavaObject
	{
		public readonly string className;

		// every call made on any Java object, in order ("class.method(args)")
		public static readonly List<string> calls = new List<string>();

		public AndroidJavaObject(string className, params object[] args)
		{
			this.className = className;
		}

		public void Call(string methodName, params object[] args)
		{
			Record(methodName, args);
		}

		public ReturnType Call<ReturnType>(string methodName, params object[] args)
		{
			Record(methodName, args);
			return Empty<ReturnType>(methodName);
		}

		internal void Record(string methodName, object[] args)
		{
			string call = className + "." + methodName + "(" + string.Join(", ", args) + ")";
			calls.Add(call);
			Console.Out.WriteLine("AndroidJava: " + call);
		}

		// a Java object stands for the result; a string is the field's or method's name; other values are default
		internal static ReturnType Empty<ReturnType>(string name)
		{
			if (typeof(ReturnType) == typeof(AndroidJavaObject)) return (ReturnType)(object)new AndroidJavaObject(name);
			if (typeof(ReturnType) == typeof(string)) return (ReturnType)(object)name;
			return default(ReturnType);
		}
	}

	public class AndroidJavaClass : AndroidJavaObject
	{
		public AndroidJavaClass(string className) : base(className)
		{
		}

		public FieldType GetStatic<FieldType>(string fieldName)
		{
			return Empty<FieldType>(className + "." + fieldName);
		}

		public ReturnType CallStatic<ReturnType>(string methodName, params object[] args)
		{
			Record(methodName, args);
			return Empty<ReturnType>(className + "." + methodName);
		}
	}

	// the on-screen keyboard: the caller (host, test) types into the open one and closes it
	public class TouchScreenKeyboard
	{
		// the keyboard last opened, for the caller to type into
		public static TouchScreenKeyboard current;

		public string text;
		public bool done;
		public bool wasCanceled;

		private TouchScreenKeyboard(string text)
		{
			this.text = text;
		}

		public static TouchScreenKeyboard Open(string text)
		{
			current = new TouchScreenKeyboard(text ?? string.Empty);
			return current;
		}
	}

	public static class Cursor
	{
		public static bool visible = true;
	}

	// the script's field is saved with its object (no effect here: objects are not saved)
	[AttributeUsage(AttributeTargets.Field)]
	public sealed class SerializeField : Attribute
	{
	}

	// adding the script adds these components first when the object has none
	[AttributeUsage(AttributeTargets.Class, AllowMultiple = true)]
	public sealed class RequireComponent : Attribute
	{
		internal readonly Type requiredType;

		public RequireComponent(Type requiredComponent)
		{
			requiredType = requiredComponent;
		}
	}

	public class Rigidbody : Component
	{
		public bool isKinematic;
	}
}
