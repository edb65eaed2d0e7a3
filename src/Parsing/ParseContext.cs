using System;
using System.Collections.Generic;
using System.Xml.Linq;
using MonoTouch.Design.Server;

namespace MonoTouch.Design
{
	/// <summary>
	/// The node being parsed (an element or an attribute) and the state of the parse around it.
	/// A context made from a parent inherits the parent's parser, session, window, document,
	/// target runtime and views to hide unless it sets its own, and shares the parent's cache of
	/// native objects by element id.
	/// </summary>
	public class ParseContext
	{
		static readonly string[] NoViews = new string [0];

		readonly ParseContext parent;
		readonly IDictionary<string, object> cache;
		readonly string[] viewsToHide;

		Parser parser;
		SessionController controller;
		CustomClassManager customClassManager;
		object window;
		IosDocument storyboard;
		DeviceFamily? targetRuntime;

		internal ParseContext (XObject node, DeviceFamily targetRuntime)
		{
			XObject = node;
			this.targetRuntime = targetRuntime;
			cache = new Dictionary<string, object> ();
		}

		public ParseContext (ParseContext parent, XObject node, string[] viewsToHide = null)
		{
			this.parent = parent;
			this.viewsToHide = viewsToHide;
			XObject = node;
			cache = parent.cache;
			ModelObject = parent.ModelObject;
			ParentModel = parent.ModelObject;
		}

		/// <summary>
		/// The root context for rendering a document: its target runtime comes from the
		/// document's targetRuntime and type attributes, and its document model (Storyboard and
		/// ModelObject) from a model-only parse, until a rendering parse of the document replaces it.
		/// </summary>
		public static ParseContext CreateRenderingContext (XElement document, Func<DeviceFamily, ServerParser> parserFactory)
		{
			var targetRuntime = IosDocument.ParseTargetRuntime (document.AttributeOrDefault ("targetRuntime"), document.AttributeOrDefault ("type"));
			var model = new Parser ().Parse (document, targetRuntime);
			var context = new ParseContext (document, targetRuntime) {
				IsRoot = true,
				ModelObject = model,
			};
			context.storyboard = model as IosDocument;
			context.parser = parserFactory (targetRuntime);
			return context;
		}

		/// <summary>
		/// A context for the same node whose ModelObject can be set apart from this one's.
		/// </summary>
		public ParseContext CreateSubcontext ()
		{
			return new ParseContext (this, XObject);
		}

		public XObject XObject { get; private set; }

		public XElement AsXElement {
			get { return XObject as XElement; }
		}

		public XAttribute AsXAttribute {
			get { return XObject as XAttribute; }
		}

		public string LocalName {
			get {
				if (AsXElement != null)
					return AsXElement.Name.LocalName;
				if (AsXAttribute != null)
					return AsXAttribute.Name.LocalName;
				return null;
			}
		}

		/// <summary>
		/// The element's "key" attribute; null for attributes and elements without a key.
		/// </summary>
		public string ElementKey {
			get { return AsXElement != null ? AsXElement.AttributeOrDefault ("key") : null; }
		}

		public string AttributeName {
			get { return AsXAttribute != null ? AsXAttribute.Name.LocalName : null; }
		}

		/// <summary>
		/// Starts as the parent's model; parsing an element that has a model sets it to that model.
		/// </summary>
		public ModelObject ModelObject { get; set; }

		/// <summary>
		/// True once this context's element got a model of its own.
		/// </summary>
		internal bool HasOwnModel { get; set; }

		/// <summary>
		/// The parent context's model when this context was made.
		/// </summary>
		public ModelObject ParentModel { get; private set; }

		public Parser Parser {
			get { return parser ?? (parent != null ? parent.Parser : null); }
			internal set { parser = value; }
		}

		public IDictionary<string, object> Cache {
			get { return cache; }
		}

		public SessionController Controller {
			get { return controller ?? (parent != null ? parent.Controller : null); }
			set { controller = value; }
		}

		public CustomClassManager CustomClassManager {
			get { return customClassManager ?? (parent != null ? parent.CustomClassManager : null); }
			set { customClassManager = value; }
		}

		public object Window {
			get { return window ?? (parent != null ? parent.Window : null); }
			set { window = value; }
		}

		/// <summary>
		/// The document being parsed (a Storyboard or a Xib), null when none is known.
		/// </summary>
		public IosDocument Storyboard {
			get { return storyboard ?? (parent != null ? parent.Storyboard : null); }
			internal set { storyboard = value; }
		}

		public DeviceFamily TargetRuntime {
			get { return targetRuntime ?? (parent != null ? parent.TargetRuntime : DeviceFamily.iPhone); }
		}

		public bool IsWatchKitStoryboard {
			get { return TargetRuntime == DeviceFamily.Watch; }
		}

		/// <summary>
		/// Set on the context a load starts from.
		/// </summary>
		public bool IsRoot { get; set; }

		/// <summary>
		/// Ids of the views drawn fully transparent; never null.
		/// </summary>
		public ICollection<string> ViewsToHide {
			get { return viewsToHide ?? (parent != null ? parent.ViewsToHide : NoViews); }
		}
	}
}
