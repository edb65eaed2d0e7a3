using System;
using System.Collections.Generic;
using System.Linq;
using System.Linq.Expressions;
using System.Reflection;

namespace MonoTouch.Design
{
	public enum InvokeMode
	{
		/// <summary>
		/// Every overload that accepts the arguments, least derived parameter types first.
		/// </summary>
		All,
	}

	public static class Expressions
	{
		/// <summary>
		/// The overloads of the method named in call (static or instance, any visibility, declared
		/// on the type the call is made on or a base type) that accept arguments of the given
		/// runtime types. The list runs from the least to the most derived parameter types, so
		/// handlers for a base type run before handlers for its subclasses. For an instance call
		/// on a constant target (such as this), the target's runtime type is searched, so
		/// overloads that a subclass adds are found too.
		/// </summary>
		public static List<MethodInfo> GetMethods (Type[] argumentTypes, Expression<Action> call, InvokeMode mode)
		{
			var methodCall = call.Body as MethodCallExpression;
			if (methodCall == null)
				throw new ArgumentException ("The expression must be a method call", "call");

			var method = methodCall.Method;
			var type = method.DeclaringType;
			var flags = BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.FlattenHierarchy;
			if (method.IsStatic) {
				flags |= BindingFlags.Static;
			} else {
				flags |= BindingFlags.Instance;
				var target = methodCall.Object as ConstantExpression;
				if (target != null && target.Value != null)
					type = target.Value.GetType ();
			}

			var candidates = new List<MethodInfo> ();
			for (var t = type; t != null; t = t.BaseType) {
				foreach (var m in t.GetMethods (flags | BindingFlags.DeclaredOnly)) {
					if (m.Name != method.Name || m.IsGenericMethodDefinition)
						continue;
					var ps = m.GetParameters ();
					if (ps.Length != argumentTypes.Length)
						continue;
					bool accepts = true;
					for (int i = 0; i < ps.Length && accepts; i++)
						accepts = argumentTypes [i] == null ? !ps [i].ParameterType.IsValueType : ps [i].ParameterType.IsAssignableFrom (argumentTypes [i]);
					if (!accepts)
						continue;
					// An override stands in for the virtual method it overrides, so each overload
					// is listed once, as its most derived implementation.
					if (candidates.Any (c => SameParameters (c, m)))
						continue;
					candidates.Add (m);
				}
			}

			// OrderBy is stable, so overloads of equal depth keep the order they were found in.
			return candidates
				.OrderBy (m => m.GetParameters ().Select (p => Depth (p.ParameterType)).ToArray (), Comparer<int[]>.Create (CompareDepths))
				.ToList ();
		}

		static bool SameParameters (MethodInfo a, MethodInfo b)
		{
			var pa = a.GetParameters ();
			var pb = b.GetParameters ();
			if (pa.Length != pb.Length)
				return false;
			for (int i = 0; i < pa.Length; i++) {
				if (pa [i].ParameterType != pb [i].ParameterType)
					return false;
			}
			return true;
		}

		static int CompareDepths (int[] a, int[] b)
		{
			for (int i = 0; i < a.Length; i++) {
				var c = a [i].CompareTo (b [i]);
				if (c != 0)
					return c;
			}
			return 0;
		}

		/// <summary>
		/// How many base types lie between a type and object; interfaces count as 0.
		/// </summary>
		static int Depth (Type type)
		{
			int depth = 0;
			for (var t = type.BaseType; t != null; t = t.BaseType)
				depth++;
			return depth;
		}
	}
}
