using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;

namespace MonoTouch.Design
{
	/// <summary>
	/// How the parser builds the model: which model class an element gets, how child elements
	/// and attributes land in the model's members, and the ParseElement overloads that fill the
	/// members subclasses read right after calling them.
	/// </summary>
	public partial class Parser
	{
		/// <summary>
		/// The model class for the context's element: a document is a Storyboard or a Xib by its
		/// type; in a watch storyboard the WatchKit classes come first; otherwise
		/// "Proxied" + the element name, then the element name itself ("scene" gives Scene); then
		/// "Proxied" + the name of the native object's class or a base class without its
		/// two-letter prefix (a UIView subclass gives ProxiedView). A native object that is a
		/// model is its own model.
		/// </summary>
		Type GetModelType (ParseContext context, object native)
		{
			if (native is ModelObject)
				return native.GetType ();

			var name = context.LocalName;
			if (name == "document") {
				var type = context.AsXElement.AttributeOrDefault ("type", "");
				return type.IndexOf ("Storyboard", StringComparison.Ordinal) >= 0 ? typeof (Storyboard) : typeof (Xib);
			}

			var pascal = name.ToPascalCase ();
			var candidates = new List<string> ();
			if (context.IsWatchKitStoryboard) {
				switch (name) {
				case "glanceController":
					candidates.Add ("ProxiedWKGlanceController");
					break;
				case "notificationController":
					candidates.Add ("ProxiedWKUserNotificationInterfaceController");
					break;
				case "imageView":
					candidates.Add ("ProxiedWKInterfaceImage");
					break;
				}
				candidates.Add ("ProxiedWKInterface" + pascal);
			}
			candidates.Add ("Proxied" + pascal);
			candidates.Add (pascal);
			switch (name) {
			case "viewControllerLayoutGuide":
				candidates.Add ("LayoutGuide");
				break;
			case "tableViewCellContentView":
			case "collectionViewCellContentView":
				candidates.Add ("ProxiedView");
				break;
			}

			foreach (var candidate in candidates) {
				var type = FindModelType (candidate);
				if (type != null)
					return type;
			}

			for (var t = native == null ? null : native.GetType (); t != null && t != typeof (object); t = t.BaseType) {
				if (t.Name.Length > 2 && char.IsUpper (t.Name [0]) && char.IsUpper (t.Name [1])) {
					var type = FindModelType ("Proxied" + t.Name.Substring (2));
					if (type != null)
						return type;
				}
			}
			return null;
		}

		static Type FindModelType (string name)
		{
			Type type;
			lock (ModelTypes) {
				if (!ModelTypes.TryGetValue (name, out type)) {
					type = typeof (ModelObject).Assembly.GetType ("MonoTouch.Design." + name);
					if (type != null && (type.IsAbstract || !typeof (ModelObject).IsAssignableFrom (type) || type.GetConstructor (BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.Instance, null, Type.EmptyTypes, null) == null))
						type = null;
					ModelTypes [name] = type;
				}
			}
			return type;
		}

		ModelObject CreateModelObject (ParseContext context, object native)
		{
			var model = native as ModelObject;
			if (model != null)
				return model;
			var type = GetModelType (context, native);
			return type == null ? null : (ModelObject) Activator.CreateInstance (type, true);
		}

		/// <summary>
		/// Parses a child element for the model: its model when it has one, else its value.
		/// Elements that yield nothing give null and are not reported.
		/// </summary>
		object ParseForModel (ParseContext context)
		{
			var value = ParseCore (context, false);
			return context.HasOwnModel ? context.ModelObject : value;
		}

		IEnumerable<object> ParseChildrenForModel (ParseContext context)
		{
			return context.AsXElement.Elements ().ToArray ()
				.Select (e => ParseForModel (new ParseContext (context, e)))
				.Where (v => v != null)
				.ToList ();
		}

		/// <summary>
		/// Puts the node into the model member it names (the key of a child element, else its
		/// name; also the plural of the name). Containers the model has no member for: "items",
		/// "segments", "prototypes", "sections" and "cells" fill Subviews, "rootItem" and
		/// "contentGroup" fill Group; a scene's objects and the children of a model that is a
		/// collection join the model through their Parent, and the model reads its outlets and
		/// segues from the connections element itself. Answers whether the model has a member for
		/// the node, even one it could not set.
		/// </summary>
		bool BindModel (ModelObject model, string name, ParseContext context)
		{
			var element = context.AsXElement;
			var property = FindModelProperty (model, name);
			if (property == null && element != null)
				property = FindModelProperty (model, SubviewContainers.Contains (name) ? "Subviews" : GroupKeys.Contains (name) ? "Group" : null);
			if (property != null) {
				BindProperty (model, property, context);
				return true;
			}
			if (element == null)
				return false;

			if (name == "objects" && model is Scene) {
				ParseChildrenForModel (context);
				return true;
			}
			if (model is IEnumerable) {
				ParseForModel (context);
				return true;
			}
			return name == "connections";
		}

		PropertyInfo FindModelProperty (ModelObject model, string name)
		{
			if (string.IsNullOrEmpty (name))
				return null;
			return XmlPropertyToClrProperty (model, name) ?? XmlPropertyToClrProperty (model, name + "s");
		}

		/// <summary>
		/// An attribute sets the member to its text converted to the member's type; a list element
		/// (no key, no model of its own) of a collection member has its children parsed for the
		/// model, and for Subviews they become the view's subviews; any other element sets the
		/// member to its model or value.
		/// </summary>
		void BindProperty (ModelObject model, PropertyInfo property, ParseContext context)
		{
			var attr = context.AsXAttribute;
			if (attr != null) {
				object value;
				try {
					value = ChangeType (attr.Value, property.PropertyType);
				} catch (Exception) {
					// A text the member's type cannot hold is left to the model, which keeps the
					// element and can read the attribute itself.
					return;
				}
				SetMember (model, property, value);
				return;
			}

			var type = property.PropertyType;
			if (type != typeof (string) && typeof (IEnumerable).IsAssignableFrom (type) && context.AsXElement.Attribute ("key") == null && GetModelType (context, null) == null) {
				var items = ParseChildrenForModel (context);
				if (property.Name == "Subviews" && model is ProxiedView)
					BindSubviews ((ProxiedView) model, items);
				return;
			}
			SetMember (model, property, ParseForModel (context));
		}

		static void BindSubviews (ProxiedView model, IEnumerable<object> items)
		{
			model.SetSubviews (items.OfType<ProxiedView> ().ToArray ());
		}

		/// <summary>
		/// Sets a model member by name.
		/// </summary>
		static void SetMember (object target, string name, object value)
		{
			var property = target.GetType ().GetProperty (name, BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.Instance);
			if (property != null)
				SetMember (target, property, value);
		}

		/// <summary>
		/// Sets the member through its setter of any visibility when the value is of its type.
		/// Members without a setter read their value from the element or the model's children.
		/// </summary>
		static void SetMember (object target, PropertyInfo property, object value)
		{
			var setter = property.GetSetMethod (true);
			if (setter != null && property.PropertyType.IsInstanceOfType (value))
				setter.Invoke (target, new [] { value });
		}

		/// <summary>
		/// Binds the model member the node names; true when the model has one.
		/// </summary>
		bool BindNamed (ModelObject model, ParseContext context, string member)
		{
			var property = FindModelProperty (model, member);
			if (property == null)
				return false;
			BindProperty (model, property, context);
			return true;
		}

		/// <summary>
		/// Binds the node's children to Subviews.
		/// </summary>
		bool BindSubviews (ProxiedView model, ParseContext context)
		{
			if (context.AsXElement == null)
				return false;
			BindSubviews (model, ParseChildrenForModel (context));
			return true;
		}

		/// <summary>
		/// A cell's content view element as a view model of its own.
		/// </summary>
		ProxiedView ParseContentView (ParseContext context)
		{
			var subcontext = context.CreateSubcontext ();
			ParseCore (subcontext, null, null);
			return subcontext.HasOwnModel ? subcontext.ModelObject as ProxiedView : null;
		}

		protected virtual bool ParseElement (Storyboard model, ParseContext context)
		{
			return false;
		}

		protected virtual bool ParseElement (ProxiedNavigationItem model, ParseContext context)
		{
			if (context.AsXElement == null)
				return false;
			switch (context.ElementKey ?? context.LocalName) {
			case "leftBarButtonItem":
			case "leftBarButtonItems":
				return BindNamed (model, context, "LeftBarButtonItems");
			case "rightBarButtonItem":
			case "rightBarButtonItems":
				return BindNamed (model, context, "RightBarButtonItems");
			case "titleView":
				return BindNamed (model, context, "TitleView");
			}
			return false;
		}

		protected virtual bool ParseElement (ProxiedNavigationBar model, ParseContext context)
		{
			return context.LocalName == "items" && BindSubviews (model, context);
		}

		protected virtual bool ParseElement (ProxiedTabBar model, ParseContext context)
		{
			return context.LocalName == "items" && BindSubviews (model, context);
		}

		protected virtual bool ParseElement (ProxiedNavigationController model, ParseContext context)
		{
			return false;
		}

		protected virtual bool ParseElement (ProxiedSearchBar model, ParseContext context)
		{
			return false;
		}

		protected virtual bool ParseElement (ProxiedTextView model, ParseContext context)
		{
			return false;
		}

		protected virtual bool ParseElement (ProxiedTableView model, ParseContext context)
		{
			if (context.AsXElement == null)
				return false;
			switch (context.ElementKey ?? context.LocalName) {
			case "tableHeaderView":
				return BindNamed (model, context, "TableHeaderView");
			case "tableFooterView":
				return BindNamed (model, context, "TableFooterView");
			case "prototypes":
			case "sections":
				return BindSubviews (model, context);
			}
			return false;
		}

		/// <summary>
		/// The content view becomes the cell's only subview.
		/// </summary>
		protected virtual bool ParseElement (ProxiedTableViewCell model, ParseContext context)
		{
			if (context.ElementKey != "contentView")
				return false;
			var contentView = ParseContentView (context);
			model.SetSubviews (contentView == null ? new ProxiedView [0] : new [] { contentView });
			return true;
		}

		protected virtual bool ParseElement (ProxiedTabBarController model, ParseContext context)
		{
			return false;
		}

		protected virtual bool ParseElement (ProxiedCollectionView model, ParseContext context)
		{
			if (context.AsXElement == null)
				return false;
			switch (context.ElementKey ?? context.LocalName) {
			case "cells":
				return BindNamed (model, context, "Cells");
			case "backgroundView":
				return BindNamed (model, context, "BackgroundView");
			case "sectionHeaderView":
				return BindNamed (model, context, "HeaderView");
			case "sectionFooterView":
				return BindNamed (model, context, "FooterView");
			}
			return false;
		}

		/// <summary>
		/// The content view's subviews become the cell's subviews.
		/// </summary>
		protected virtual bool ParseElement (ProxiedCollectionViewCell model, ParseContext context)
		{
			if (context.ElementKey != "contentView")
				return false;
			var contentView = ParseContentView (context);
			model.SetSubviews (contentView == null ? new ProxiedView [0] : contentView.Subviews);
			return true;
		}

		protected virtual bool ParseElement (ProxiedToolbar model, ParseContext context)
		{
			return context.LocalName == "items" && BindSubviews (model, context);
		}

		protected virtual bool ParseElement (ProxiedViewController model, ParseContext context)
		{
			if (context.AsXElement == null)
				return false;
			switch (context.ElementKey ?? context.LocalName) {
			case "view":
				return BindNamed (model, context, "View");
			case "tabBarItem":
				return BindNamed (model, context, "TabBarItem");
			case "toolbarItems":
				return BindNamed (model, context, "ToolbarItems");
			}
			return false;
		}

		protected virtual bool ParseElement (ProxiedPageViewController model, ParseContext context)
		{
			return false;
		}

		protected virtual bool ParseElement (ProxiedSegmentedControl model, ParseContext context)
		{
			return context.LocalName == "segments" && BindSubviews (model, context);
		}

		protected virtual bool ParseElement (ProxiedActivityIndicatorView model, ParseContext context)
		{
			return false;
		}

		protected virtual bool ParseElement (ProxiedButton model, ParseContext context)
		{
			return false;
		}

		/// <summary>
		/// The frame element sets the model's frame; answering false lets the native object take
		/// its frame too.
		/// </summary>
		protected virtual bool ParseElement (VisualObject model, ParseContext context)
		{
			if (context.ElementKey == "frame")
				model.SetFrame (context.AsXElement.AsRect ());
			return false;
		}

		/// <summary>
		/// Subviews and constraints go to the model; the native views are joined by subclasses.
		/// </summary>
		protected virtual bool ParseElement (ProxiedView model, ParseContext context)
		{
			if (context.AsXElement == null || context.ElementKey != null)
				return false;
			switch (context.LocalName) {
			case "subviews":
				return BindSubviews (model, context);
			case "constraints":
				return BindNamed (model, context, "Constraints");
			}
			return false;
		}

		protected virtual bool ParseElement (ProxiedDatePicker model, ParseContext context)
		{
			return false;
		}

		/// <summary>
		/// The custom view becomes the item's only subview; the width goes to the model.
		/// </summary>
		protected virtual bool ParseElement (ProxiedBarButtonItem model, ParseContext context)
		{
			if (context.ElementKey == "customView") {
				var view = ParseForModel (context.CreateSubcontext ()) as ProxiedView;
				model.SetSubviews (view == null ? new ProxiedView [0] : new [] { view });
				return true;
			}
			if (context.AttributeName == "width")
				return BindNamed (model, context, "Width");
			return false;
		}

		protected virtual bool ParseElement (ProxiedTapGestureRecognizer model, ParseContext context)
		{
			return false;
		}

		protected virtual bool ParseElement (ProxiedLongPressGestureRecognizer model, ParseContext context)
		{
			return false;
		}
	}
}
