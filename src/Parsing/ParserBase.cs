using System;
using System.Collections.Generic;
using System.Drawing;
using System.Globalization;
using System.Linq;
using System.Reflection;
using System.Runtime.ExceptionServices;
using System.Xml.Linq;
using Xamarin.Designer;

namespace MonoTouch.Design
{
	/// <summary>
	/// Walks an Interface Builder document. For each element it creates the native object
	/// (InstantiateNativeObject, then WrapViewForRendering) and the model object for the element
	/// name, caches the native object under the element's id, then walks the element's
	/// attributes and child elements. Each node goes first to the ParseElement overloads for the
	/// native object's and then the model's runtime type (most derived first, until one answers
	/// true), then to the native object's CLR property (XmlPropertyToClrProperty, values through
	/// ParseFromXml, ChangeType and XmlToEnum), then to the model's member of that name; what is
	/// left goes to ParseUnknownProperty. An element that yields no value, native object or
	/// model goes to ParseUnknownElement.
	///
	/// On its own (new Parser ()) it creates no native objects and builds the model only.
	/// </summary>
	public partial class Parser
	{
		static readonly Dictionary<Tuple<Type, Type>, MethodInfo[]> ParseElementMethods = new Dictionary<Tuple<Type, Type>, MethodInfo[]> ();
		static readonly Dictionary<string, Type> ModelTypes = new Dictionary<string, Type> ();

		/// <summary>
		/// Container elements whose children are the model's Subviews when the model has no
		/// member of the container's name.
		/// </summary>
		static readonly HashSet<string> SubviewContainers = new HashSet<string> { "items", "segments", "prototypes", "sections", "cells" };

		/// <summary>
		/// Keys under which an element holds the model's Group.
		/// </summary>
		static readonly HashSet<string> GroupKeys = new HashSet<string> { "rootItem", "contentGroup" };

		public Parser ()
		{
		}

		/// <summary>
		/// Parses the element into the model only and returns the element's model.
		/// </summary>
		public ModelObject Parse (XElement element, DeviceFamily targetRuntime)
		{
			var context = new ParseContext (element, targetRuntime);
			Parse (context);
			return context.ModelObject;
		}

		/// <summary>
		/// Parses the context's element; context.ModelObject is then the element's model. Returns
		/// the native object (the model when there is none) or the value the element stands for.
		/// </summary>
		public virtual object Parse (ParseContext context)
		{
			context.Parser = this;
			return ParseCore (context);
		}

		public object ParseCore (ParseContext context)
		{
			return ParseCore (context, true);
		}

		object ParseCore (ParseContext context, bool reportUnknown)
		{
			if (context.Parser == null)
				context.Parser = this;

			var element = context.AsXElement;
			if (element == null)
				return context.XObject.GetValue ();

			object value;
			if (ParseFromXml (context, out value))
				return value;

			ProxiedException error;
			var native = InstantiateNativeObject (context, out error);
			if (native != null)
				native = WrapViewForRendering (native);

			if (native == null && GetModelType (context, null) == null) {
				if (reportUnknown && error == null)
					ParseUnknownElement (context);
				return null;
			}

			return ParseCore (context, native, error);
		}

		/// <summary>
		/// Parses the context's element into the given native object (null for a model-only
		/// parse): creates the element's model, sets context.ModelObject to it, records error on
		/// it, caches the native object by the element's id and walks the element.
		/// </summary>
		public object ParseCore (ParseContext context, object native, ProxiedException error)
		{
			if (context.Parser == null)
				context.Parser = this;

			var element = context.AsXElement;
			var model = CreateModelObject (context, native);
			if (model != null) {
				model.Element = element;
				model.Parent = context.ParentModel;
				if (native != null && !ReferenceEquals (native, model))
					SetMember (model, "ProxiedObject", native);
				context.ModelObject = model;
				context.HasOwnModel = true;
				if (model is IosDocument)
					context.Storyboard = (IosDocument) model;
				if (error != null)
					model.SetError (error);
			}

			var id = element.GetId ();
			if (native != null && !string.IsNullOrEmpty (id))
				context.Cache [id] = native;

			var result = native ?? model;
			if (result != null && !ShouldSkip (result, context))
				ParseElementsAndAttributes (context, result);
			return result;
		}

		/// <summary>
		/// Walks the attributes (except key and id), then the child elements, in document order.
		/// A node that throws records the error on the element's model and the walk goes on.
		/// </summary>
		protected virtual void ParseElementsAndAttributes (ParseContext context, object result)
		{
			var element = context.AsXElement;
			var model = context.HasOwnModel ? context.ModelObject : null;

			foreach (var attr in element.Attributes ().ToArray ()) {
				var name = attr.Name.LocalName;
				if (attr.IsNamespaceDeclaration || name == "key" || name == "id")
					continue;
				ParseNode (new ParseContext (context, attr), result, model);
			}

			foreach (var child in element.Elements ().ToArray ())
				ParseNode (new ParseContext (context, child), result, model);
		}

		void ParseNode (ParseContext context, object result, ModelObject model)
		{
			try {
				if (DispatchParseElement (result, model, context))
					return;

				var name = context.ElementKey ?? context.LocalName;
				if (!ReferenceEquals (result, model) && SetProperty (result, name, context))
					return;
				if (model != null && BindModel (model, name, context))
					return;

				ParseUnknownProperty (result, context);
			} catch (Exception ex) {
				var owner = model ?? context.ParentModel;
				if (owner == null)
					throw;
				LoggingService.LogError (string.Format ("Could not parse '{0}' of '{1}'", context.LocalName, context.XObject.Parent?.Name.LocalName), ex);
				owner.SetError (ex);
			}
		}

		/// <summary>
		/// Offers the node to the ParseElement overloads for the native object's runtime type,
		/// then for the model's, each time from the most derived parameter type down, and stops at
		/// the first that answers true.
		/// </summary>
		bool DispatchParseElement (object native, ModelObject model, ParseContext context)
		{
			if (native != null && !ReferenceEquals (native, model) && InvokeParseElement (native, context))
				return true;
			return model != null && InvokeParseElement (model, context);
		}

		bool InvokeParseElement (object target, ParseContext context)
		{
			MethodInfo[] methods;
			var key = Tuple.Create (GetType (), target.GetType ());
			lock (ParseElementMethods) {
				if (!ParseElementMethods.TryGetValue (key, out methods)) {
					var found = Expressions.GetMethods (new [] { target.GetType (), typeof (ParseContext) }, () => ParseElement ((VisualObject) null, null), InvokeMode.All);
					found.Reverse ();
					methods = found.ToArray ();
					ParseElementMethods [key] = methods;
				}
			}

			var args = new object [] { target, context };
			foreach (var method in methods) {
				try {
					if ((bool) method.Invoke (this, args))
						return true;
				} catch (TargetInvocationException ex) {
					ExceptionDispatchInfo.Capture (ex.InnerException).Throw ();
				}
			}
			return false;
		}

		/// <summary>
		/// Sets the writable CLR property the node names on the native object.
		/// </summary>
		bool SetProperty (object result, string name, ParseContext context)
		{
			var property = XmlPropertyToClrProperty (result, name);
			if (property == null || property.GetSetMethod () == null || property.GetIndexParameters ().Length > 0)
				return false;

			var value = ParseValue (context, property.PropertyType);
			property.SetValue (result, value, null);
			return true;
		}

		/// <summary>
		/// The node's value as the given type: an attribute's text through ParseFromXml or
		/// ChangeType; an element through ParseCore (or, for an array type, each child element
		/// through ParseCore) and ChangeType.
		/// </summary>
		object ParseValue (ParseContext context, Type type)
		{
			object value;
			var attr = context.AsXAttribute;
			if (attr != null) {
				if (ParseFromXml (context, type, out value))
					return value;
				return ChangeType (attr.Value, type);
			}

			if (type.IsArray && type != typeof (byte[]) && !ParseFromXml (context, out value) && GetModelType (context, null) == null) {
				var elementType = type.GetElementType ();
				var items = context.AsXElement.Elements ()
					.Select (e => ConvertValue (ParseCore (new ParseContext (context, e)), elementType))
					.Where (v => v != null)
					.ToArray ();
				var array = Array.CreateInstance (elementType, items.Length);
				Array.Copy (items, array, items.Length);
				return array;
			}

			return ConvertValue (ParseCore (context), type);
		}

		object ConvertValue (object value, Type type)
		{
			if (value == null || type.IsInstanceOfType (value))
				return value;
			return ChangeType (value, type);
		}

		/// <summary>
		/// Converts a value to a type: enums from their XML text or underlying number, YES/NO to
		/// bool, everything else through Convert with the invariant culture.
		/// </summary>
		protected virtual object ChangeType (object value, Type type)
		{
			if (value == null || type.IsInstanceOfType (value))
				return value;
			var underlying = Nullable.GetUnderlyingType (type) ?? type;
			if (underlying.IsEnum) {
				if (value is string)
					return XmlToEnum (underlying, (string) value);
				return Enum.ToObject (underlying, value);
			}
			if (underlying == typeof (bool) && value is string)
				return StringComparer.OrdinalIgnoreCase.Equals ("YES", (string) value);
			return Convert.ChangeType (value, underlying, CultureInfo.InvariantCulture);
		}

		/// <summary>
		/// The public instance property whose name matches, ignoring case.
		/// </summary>
		protected virtual PropertyInfo XmlPropertyToClrProperty (object value, string localName)
		{
			return value.GetType ().GetProperties (BindingFlags.Public | BindingFlags.Instance)
				.FirstOrDefault (p => p.Name.Equals (localName, StringComparison.OrdinalIgnoreCase));
		}

		/// <summary>
		/// The enum member whose name matches the XML text, ignoring case.
		/// </summary>
		protected virtual object XmlToEnum (Type enumType, string value)
		{
			return Enum.Parse (enumType, value, true);
		}

		/// <summary>
		/// Value elements known from their name alone; the base knows none.
		/// </summary>
		protected virtual bool ParseFromXml (ParseContext context, out object result)
		{
			result = null;
			return false;
		}

		/// <summary>
		/// The node's value as type: a null type (the "nil" element) is null; attributes give
		/// strings, YES/NO booleans, enums and numbers; elements give rect, size and point
		/// geometry, numbers from their value attribute, and strings from their text.
		/// </summary>
		protected virtual bool ParseFromXml (ParseContext context, Type type, out object result)
		{
			result = null;
			if (type == null)
				return true;

			var number = type.IsPrimitive && type != typeof (char) && type != typeof (IntPtr) && type != typeof (UIntPtr);
			var attr = context.AsXAttribute;
			if (attr != null) {
				if (type == typeof (string)) {
					result = attr.Value;
					return true;
				}
				if (type == typeof (bool)) {
					result = StringComparer.OrdinalIgnoreCase.Equals ("YES", attr.Value);
					return true;
				}
				if (type.IsEnum) {
					result = XmlToEnum (type, attr.Value);
					return true;
				}
				if (number) {
					result = Convert.ChangeType (attr.Value, type, CultureInfo.InvariantCulture);
					return true;
				}
				return false;
			}

			var element = context.AsXElement;
			if (element == null)
				return false;
			if (type == typeof (RectangleF)) {
				result = element.AsRect ();
				return true;
			}
			if (type == typeof (SizeF)) {
				result = element.AsSize ();
				return true;
			}
			if (type == typeof (PointF)) {
				result = new PointF (element.AttributeOrDefault ("x", 0f), element.AttributeOrDefault ("y", 0f));
				return true;
			}
			if (type == typeof (string)) {
				result = element.Value;
				return true;
			}
			if (type == typeof (bool) && element.Attribute ("value") != null) {
				result = element.AttributeOrDefault ("value", false);
				return true;
			}
			if (number && element.Attribute ("value") != null) {
				result = Convert.ChangeType (element.Attribute ("value").Value, type, CultureInfo.InvariantCulture);
				return true;
			}
			return false;
		}

		/// <summary>
		/// The native object for the context's element; the base creates none and returns null.
		/// </summary>
		protected virtual object InstantiateNativeObject (ParseContext context, out ProxiedException error)
		{
			error = null;
			return null;
		}

		protected virtual object WrapViewForRendering (object view)
		{
			return view;
		}

		/// <summary>
		/// Called for a node that no ParseElement overload, native property or model member took.
		/// </summary>
		protected virtual void ParseUnknownProperty (object result, ParseContext context)
		{
		}

		/// <summary>
		/// Called for an element that yields no value, native object or model.
		/// </summary>
		protected virtual void ParseUnknownElement (ParseContext context)
		{
		}

		/// <summary>
		/// True when the parsed object's attributes and children are not to be walked.
		/// </summary>
		protected virtual bool ShouldSkip (object result, ParseContext context)
		{
			return false;
		}
	}
}
