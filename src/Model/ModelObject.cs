using System;
using System.Collections.Generic;
using System.Drawing;
using System.Linq;
using System.Runtime.Serialization;
using System.Xml.Linq;
using Xamarin.Designer;

namespace MonoTouch.Design
{
	/// <summary>
	/// A node of the document model. The parser creates one per model element (parameterless
	/// constructor, then Element and Parent are set); values that only depend on the element's own
	/// attributes are read when Element is set, values that depend on the surroundings (frames,
	/// installation, metrics) are read lazily and kept in fields before the model is serialised,
	/// since the element itself does not travel.
	/// </summary>
	[Serializable]
	public class ModelObject
	{
		[NonSerialized]
		XElement element;
		string id;
		string key;
		string elementName;
		string containerName;
		ModelObject parent;
		readonly List<ModelObject> children = new List<ModelObject> ();
		ProxiedException error;

		/// <summary>
		/// Setting a parent also records this object among the parent's children (once), so the
		/// parser only has to set Parent; moving it to another parent takes it out of the old
		/// one's children. Clearing it, as RequestContext does around serialisation, leaves the
		/// parent's child list alone.
		/// </summary>
		public ModelObject Parent {
			get { return parent; }
			set {
				if (value != null && parent != null && parent != value)
					parent.children.Remove (this);
				parent = value;
				if (value != null && !value.children.Contains (this))
					value.children.Add (this);
			}
		}

		public XElement Element {
			get { return element; }
			set {
				element = value;
				id = value == null ? null : ((string) value.Attribute ("id") ?? (string) value.Attribute ("sceneID"));
				key = value == null ? null : (string) value.Attribute ("key");
				elementName = value?.Name.LocalName;
				containerName = value?.Parent?.Name.LocalName;
				OnElementChanged ();
			}
		}

		/// <summary>
		/// The element's id; for a scene, its sceneID.
		/// </summary>
		public string Id {
			get { return id; }
		}

		/// <summary>
		/// The element's "key" attribute, which names the slot the object fills in its parent
		/// ("view", "navigationItem", "tableHeaderView", …).
		/// </summary>
		internal string Key {
			get { return key; }
		}

		internal string ElementName {
			get { return elementName; }
		}

		/// <summary>
		/// The local name of the element that holds this one ("subviews", "items", "cells", …).
		/// </summary>
		internal string ContainerName {
			get { return containerName; }
		}

		internal IList<ModelObject> Children {
			get { return children; }
		}

		/// <summary>
		/// The document this object belongs to, found through the parents; a document is its own.
		/// </summary>
		public IosDocument Storyboard {
			get {
				for (var m = this; m != null; m = m.parent) {
					var doc = m as IosDocument;
					if (doc != null)
						return doc;
				}
				return null;
			}
		}

		public virtual SizeClass CurrentSizeClass {
			get {
				var doc = Storyboard;
				return doc == null ? SizeClass.Any : doc.CurrentSizeClass;
			}
		}

		public ProxiedException Error {
			get { return error; }
		}

		public void SetError (Exception e)
		{
			error = e == null ? null : new ProxiedException (e);
		}

		public void SetError (ProxiedException e)
		{
			error = e;
		}

		/// <summary>
		/// Every descendant, depth first in document order; the object itself is not included.
		/// </summary>
		public IEnumerable<ModelObject> WalkChildren ()
		{
			foreach (var child in children.ToArray ()) {
				yield return child;
				foreach (var descendant in child.WalkChildren ())
					yield return descendant;
			}
		}

		/// <summary>
		/// Maps the id of this object and of every descendant to its model.
		/// </summary>
		public IDictionary<string, ModelObject> ToLookupDictionary ()
		{
			var dict = new Dictionary<string, ModelObject> ();
			foreach (var m in new [] { this }.Concat (WalkChildren ())) {
				if (!string.IsNullOrEmpty (m.Id) && !dict.ContainsKey (m.Id))
					dict [m.Id] = m;
			}
			return dict;
		}

		internal T ChildByKey<T> (string key) where T : ModelObject
		{
			return children.OfType<T> ().FirstOrDefault (c => c.Key == key);
		}

		/// <summary>
		/// Called when Element is set, to read the values that depend on the element alone.
		/// </summary>
		protected virtual void OnElementChanged ()
		{
		}

		/// <summary>
		/// Called before serialisation: values read lazily from the element are stored in fields.
		/// </summary>
		protected virtual void KeepElementValues ()
		{
		}

		[OnSerializing]
		void OnSerializing (StreamingContext context)
		{
			if (element != null)
				KeepElementValues ();
		}
	}

	/// <summary>
	/// A model with a frame, in its superview's coordinates.
	/// </summary>
	[Serializable]
	public class VisualObject : ModelObject
	{
		RectangleF? frame;
		RectangleF? constrainedFrame;
		SizeF? contentSize;

		/// <summary>
		/// The frame set by the renderer, or the one the document gives (for the current size
		/// class when its variation has one).
		/// </summary>
		public RectangleF Frame {
			get { return frame ?? ReadFrame (); }
		}

		public void SetFrame (RectangleF value)
		{
			frame = value;
		}

		/// <summary>
		/// The frame the constraints give while constraints are being updated; the frame until then.
		/// </summary>
		public RectangleF ConstrainedFrame {
			get { return constrainedFrame ?? Frame; }
			set { constrainedFrame = value; }
		}

		/// <summary>
		/// What has to be subtracted from the rendered frame to get the document frame back.
		/// </summary>
		public RectangleF DocumentFrameDelta { get; set; }

		/// <summary>
		/// The size rendered into RenderedImage; the frame size unless a scroll view's content
		/// is larger.
		/// </summary>
		public SizeF ContentSize {
			get { return contentSize ?? Frame.Size; }
			set { contentSize = value; }
		}

		/// <summary>
		/// PNG bytes of the rendered object.
		/// </summary>
		public byte [] RenderedImage { get; set; }

		protected virtual RectangleF ReadFrame ()
		{
			var xml = Element;
			if (xml == null)
				return RectangleF.Empty;

			var sizeClass = CurrentSizeClass;
			if (sizeClass != SizeClass.Any) {
				var variation = SizeClass.FindVariation (xml, sizeClass);
				var inVariation = variation == null ? null : ReadRect (variation);
				if (inVariation.HasValue)
					return inVariation.Value;
			}
			return ReadRect (xml) ?? RectangleF.Empty;
		}

		/// <summary>
		/// A "frame" rect, or a "frameInset" rect whose missing width or height comes from the
		/// superview's size less the insets.
		/// </summary>
		RectangleF? ReadRect (XElement xml)
		{
			var rect = xml.GetRect ("frame");
			if (rect.HasValue)
				return rect;

			var inset = xml.ElementByKey ("frameInset");
			if (inset != null && inset.Name.LocalName == "rect") {
				var superSize = (Parent as VisualObject)?.Frame.Size ?? SizeF.Empty;
				float minX = inset.AttributeOrDefault ("minX", 0f), minY = inset.AttributeOrDefault ("minY", 0f);
				float width = inset.AttributeOrDefault ("width", superSize.Width - minX - inset.AttributeOrDefault ("maxX", 0f));
				float height = inset.AttributeOrDefault ("height", superSize.Height - minY - inset.AttributeOrDefault ("maxY", 0f));
				return new RectangleF (minX, minY, width, height);
			}
			return null;
		}

		protected override void KeepElementValues ()
		{
			base.KeepElementValues ();
			if (!frame.HasValue)
				frame = ReadFrame ();
		}
	}
}
