// Stand-in for the iOS SDK: Class, an interned native class handle that knows its managed type and superclass.
using System;
using System.Collections.Generic;
using System.Reflection;
using Foundation;

namespace ObjCRuntime {
	public partial class Class : INativeObject {
		static readonly object gate = new object ();
		static readonly HandleTable<Type> handles = new HandleTable<Type> ();
		static Dictionary<string, Type> typesByName;

		readonly IntPtr handle;

		public Class (string name)
		{
			var type = FindType (name);
			handle = type == null ? IntPtr.Zero : GetHandle (type);
		}

		public Class (Type type)
		{
			handle = GetHandle (type);
		}

		public Class (IntPtr handle)
		{
			this.handle = handle;
		}

		public IntPtr Handle => handle;

		public string Name => GetName (Type);

		public IntPtr SuperClass {
			get {
				var type = Type;
				return type == null || type.BaseType == null || type == typeof (NSObject) ? IntPtr.Zero : GetHandle (type.BaseType);
			}
		}

		internal Type Type => Lookup (handle);

		internal static IntPtr GetHandle (Type type) => handles.GetHandle (type);

		// The managed type of a class handle; null when the handle is not a class.
		internal static Type Lookup (IntPtr handle) => handles.Lookup (handle);

		// The native name: the [Register] name, or else the type's name.
		internal static string GetName (Type type)
		{
			if (type == null)
				return null;
			var reg = type.GetCustomAttribute<RegisterAttribute> (false);
			return reg != null && !string.IsNullOrEmpty (reg.Name) ? reg.Name : type.Name;
		}

		static Type FindType (string name)
		{
			lock (gate) {
				if (typesByName == null) {
					typesByName = new Dictionary<string, Type> ();
					AppDomain.CurrentDomain.AssemblyLoad += (s, e) => {
						lock (gate)
							AddTypes (e.LoadedAssembly);
					};
					foreach (var asm in AppDomain.CurrentDomain.GetAssemblies ())
						AddTypes (asm);
				}
				return typesByName.TryGetValue (name, out var type) ? type : null;
			}
		}

		static void AddTypes (Assembly asm)
		{
			Type [] types;
			try {
				types = asm.GetTypes ();
			} catch (ReflectionTypeLoadException e) {
				types = e.Types;
			}
			foreach (var t in types) {
				if (t == null || !typeof (NSObject).IsAssignableFrom (t))
					continue;
				var name = GetName (t);
				// The platform's own class keeps its name when a user type reuses it.
				if (!typesByName.ContainsKey (name) || t.Assembly == typeof (NSObject).Assembly)
					typesByName [name] = t;
			}
		}
	}
}
