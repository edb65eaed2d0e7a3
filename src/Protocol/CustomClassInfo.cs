using System;
using MonoTouch.Design.IntegratedBuilder;

namespace MonoTouch.Design
{
	/// <summary>
	/// A class of the user's assemblies that documents can name as a customClass: its type, its
	/// Objective-C name, the properties the IDE lets the user set, and the object library item that
	/// places it.
	/// </summary>
	[Serializable]
	public class CustomClassInfo
	{
		[NonSerialized]
		Type type;
		string typeName;

		/// <summary>
		/// The managed type. Only its assembly-qualified name travels; the receiving side gets the
		/// type back when it can load it.
		/// </summary>
		public Type Type {
			get {
				if (type == null && typeName != null)
					type = Type.GetType (typeName, false);
				return type;
			}
			set {
				type = value;
				typeName = value == null ? null : value.AssemblyQualifiedName;
			}
		}

		public string ObjCTypeName { get; set; }

		public CustomPropertyInfo [] CustomProperties { get; set; }

		public CatalogItem CatalogItem { get; set; }

		public string ToolboxCategory { get; set; }

		/// <summary>
		/// What the class's static constructor threw, or null; instantiating the class rethrows it.
		/// </summary>
		public Exception StaticCtorException { get; set; }
	}
}
