// Stand-in for the iOS SDK: message sending, which finds the [Export] member of the receiver's managed type.
using System;
using System.Collections.Generic;
using System.Reflection;
using Foundation;

namespace ObjCRuntime {
	internal static class Dispatcher {
		const BindingFlags DeclaredInstance = BindingFlags.DeclaredOnly | BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic;
		const BindingFlags DeclaredStatic = BindingFlags.DeclaredOnly | BindingFlags.Static | BindingFlags.Public | BindingFlags.NonPublic;

		static readonly object gate = new object ();
		// What an [Export] selector names on a type: a method, or a property's getter or setter.
		static readonly Dictionary<(Type, string, bool), MethodBase> declared = new Dictionary<(Type, string, bool), MethodBase> ();

		static readonly HashSet<string> classBuiltins = new HashSet<string> { "alloc", "class", "respondsToSelector:", "instancesRespondToSelector:" };
		static readonly HashSet<string> instanceBuiltins = new HashSet<string> { "init", "class", "release", "respondsToSelector:" };

		// The member that `type` itself declares for the selector (static members answer class messages).
		internal static MethodBase FindDeclared (Type type, string selector, bool classSide)
		{
			lock (gate) {
				var key = (type, selector, classSide);
				if (!declared.TryGetValue (key, out var target)) {
					target = Scan (type, selector, classSide);
					declared [key] = target;
				}
				return target;
			}
		}

		static MethodBase Scan (Type type, string selector, bool classSide)
		{
			var flags = classSide ? DeclaredStatic : DeclaredInstance;
			foreach (var method in type.GetMethods (flags)) {
				var export = (ExportAttribute) Attribute.GetCustomAttribute (method, typeof (ExportAttribute), true);
				if (export != null && export.Selector == selector)
					return method;
			}
			foreach (var prop in type.GetProperties (flags)) {
				var export = (ExportAttribute) Attribute.GetCustomAttribute (prop, typeof (ExportAttribute), true);
				if (export == null)
					continue;
				if (export.Selector == selector && prop.GetMethod != null)
					return prop.GetMethod;
				if (prop.SetMethod != null && SetterName (export.Selector) == selector)
					return prop.SetMethod;
			}
			return null;
		}

		static string SetterName (string getter)
		{
			return "set" + char.ToUpperInvariant (getter [0]) + getter.Substring (1) + ":";
		}

		// The member for the selector on `type` or the nearest base that has one.
		internal static MethodBase Find (Type type, string selector, bool classSide)
		{
			for (var t = type; t != null; t = t.BaseType) {
				var target = FindDeclared (t, selector, classSide);
				if (target != null)
					return target;
			}
			return null;
		}

		internal static bool RespondsToSelector (IntPtr receiver, IntPtr sel)
		{
			var classType = Class.Lookup (receiver);
			if (classType != null)
				return Responds (classType, sel, true);
			var type = Runtime.GetObjectType (receiver);
			return type != null && Responds (type, sel, false);
		}

		internal static bool Responds (Type type, IntPtr sel, bool classSide)
		{
			var name = Selector.GetName (sel);
			if (name == null)
				return false;
			if ((classSide ? classBuiltins : instanceBuiltins).Contains (name))
				return true;
			return Find (type, name, classSide) != null || MethodTable.Find (type, sel, classSide) != null;
		}

		// Sends a message: built-in selectors first, then a replaced implementation, then the [Export] member.
		internal static object Send (IntPtr receiver, IntPtr sel, object [] args, Type returnType)
		{
			if (receiver == IntPtr.Zero)
				return Convert (null, returnType);
			var name = Selector.GetName (sel) ?? throw new InvalidOperationException (string.Format ("Unknown selector 0x{0:x}", sel.ToInt64 ()));
			var classType = Class.Lookup (receiver);
			var classSide = classType != null;
			var type = classType ?? Runtime.GetObjectType (receiver);
			if (type == null)
				throw new InvalidOperationException (string.Format ("-[? {0}]: message sent to an unknown object 0x{1:x}", name, receiver.ToInt64 ()));

			switch (name) {
			case "alloc" when classSide:
				return Convert (Runtime.Alloc (type), returnType);
			case "class":
				return Convert (classSide ? receiver : Class.GetHandle (type), returnType);
			// Nothing counts references here, so a release only gives back the zero value, where
			// the runtime would drop a reference and free the object once none remain.
			case "release" when !classSide:
				return Convert (null, returnType);
			case "respondsToSelector:":
				return Convert (Responds (type, (IntPtr) args [0], classSide), returnType);
			case "instancesRespondToSelector:" when classSide:
				return Convert (Responds (type, (IntPtr) args [0], false), returnType);
			}

			var method = MethodTable.Find (type, sel, classSide);
			var start = type;
			if (method != null) {
				var owner = MethodTable.OriginalOwner (method);
				if (owner == null)
					return Convert (MethodTable.CallImplementation (method.Imp, receiver, sel, args, returnType), returnType);
				start = owner.Type;
			}
			return Convert (Invoke (start, receiver, name, classSide, args, returnType), returnType);
		}

		// Runs what the class `start` (or its nearest base) implements for the selector.
		internal static object Invoke (Type start, IntPtr receiver, string name, bool classSide, object [] args, Type returnType)
		{
			var target = Find (start, name, classSide);
			if (target == null) {
				if (name == "init" && !classSide)
					return receiver;
				// A selector that nothing implements throws a managed InvalidOperationException
				// here, where the Objective-C runtime raises an NSInvalidArgumentException through
				// doesNotRecognizeSelector:.
				throw new InvalidOperationException (string.Format ("{0}[{1} {2}]: unrecognized selector sent to {3} 0x{4:x}",
					classSide ? "+" : "-", Class.GetName (start), name, classSide ? "class" : "instance", receiver.ToInt64 ()));
			}

			var parameters = target.GetParameters ();
			// objc_msgSend does not check how many arguments arrive, but this stub throws when the
			// count differs from the member's parameters.
			if (parameters.Length != args.Length)
				throw new InvalidOperationException (string.Format ("{0} takes {1} arguments, {2} were sent", name, parameters.Length, args.Length));
			var values = new object [args.Length];
			for (int i = 0; i < args.Length; i++)
				values [i] = ConvertArgument (args [i], parameters [i].ParameterType);

			try {
				if (classSide)
					return target.Invoke (null, values);
				var self = Runtime.GetNSObject (receiver);
				return target.Invoke (self, values);
			} catch (TargetInvocationException e) when (e.InnerException != null) {
				System.Runtime.ExceptionServices.ExceptionDispatchInfo.Capture (e.InnerException).Throw ();
				throw;
			}
		}

		static object ConvertArgument (object value, Type type)
		{
			if (value == null || type.IsInstanceOfType (value))
				return value;
			if (value is IntPtr ptr && typeof (INativeObject).IsAssignableFrom (type))
				return Runtime.GetNSObject (ptr);
			long number;
			switch (value) {
			case nint n: number = (long) n; break;
			case bool b: number = b ? 1 : 0; break;
			case int i: number = i; break;
			default: throw new InvalidCastException (string.Format ("Can't pass a {0} as a {1}", value.GetType (), type));
			}
			if (type.IsEnum)
				return Enum.ToObject (type, number);
			if (type == typeof (bool))
				return number != 0;
			return System.Convert.ChangeType (number, type);
		}

		// Turns what a member gave back into what the message's return type carries.
		internal static object Convert (object value, Type returnType)
		{
			if (returnType == typeof (void))
				return null;
			if (returnType == typeof (IntPtr)) {
				switch (value) {
				case null: return IntPtr.Zero;
				case IntPtr p: return p;
				case INativeObject o: return o.Handle;
				}
			} else if (value == null) {
				return Activator.CreateInstance (returnType);
			}
			if (returnType.IsInstanceOfType (value))
				return value;
			long number;
			switch (value) {
			case IntPtr p: number = p.ToInt64 (); break;
			case nint n: number = (long) n; break;
			case nuint u: number = (long) u; break;
			case bool b: number = b ? 1 : 0; break;
			case Enum e: number = System.Convert.ToInt64 (e); break;
			default: number = System.Convert.ToInt64 (value); break;
			}
			if (returnType == typeof (IntPtr))
				return new IntPtr (number);
			if (returnType == typeof (bool))
				return number != 0;
			return System.Convert.ChangeType (number, returnType);
		}
	}
}
