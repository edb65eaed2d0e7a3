// Stand-in for the iOS SDK: UICollectionView with its flow layout, data source, delegate, reusable views and layout attributes.
// The flow layout places a section header, the items in lines and a section footer; the collection view asks its data
// source for the cells and supplementary views and puts them where the layout says.
using System;
using System.Collections.Generic;
using CoreGraphics;
using Foundation;

namespace UIKit {
	public static partial class UICollectionElementKindSectionKey {
		public static readonly NSString Header = new NSString ("UICollectionElementKindSectionHeader");
		public static readonly NSString Footer = new NSString ("UICollectionElementKindSectionFooter");

		internal static NSString For (UICollectionElementKindSection kind)
		{
			return kind == UICollectionElementKindSection.Header ? Header : Footer;
		}
	}

	[Register ("UICollectionViewLayoutAttributes", true)]
	public partial class UICollectionViewLayoutAttributes : NSObject {
		[Export ("frame")]
		public virtual CGRect Frame { get; set; }

		[Export ("indexPath")]
		public virtual NSIndexPath IndexPath { get; set; }
	}

	[Register ("UICollectionViewLayout", true)]
	public partial class UICollectionViewLayout : NSObject {
		public UICollectionViewLayout ()
		{
		}

		protected UICollectionViewLayout (IntPtr handle) : base (handle)
		{
		}

		[Export ("collectionView")]
		public virtual UICollectionView CollectionView { get; internal set; }

		// The base layout places nothing.
		[Export ("layoutAttributesForItemAtIndexPath:")]
		public virtual UICollectionViewLayoutAttributes LayoutAttributesForItem (NSIndexPath indexPath)
		{
			return null;
		}

		[Export ("layoutAttributesForSupplementaryViewOfKind:atIndexPath:")]
		public virtual UICollectionViewLayoutAttributes LayoutAttributesForSupplementaryView (NSString kind, NSIndexPath indexPath)
		{
			return null;
		}
	}

	[Register ("UICollectionViewFlowLayout", true)]
	public partial class UICollectionViewFlowLayout : UICollectionViewLayout {
		[Export ("itemSize")]
		public virtual CGSize ItemSize { get; set; } = new CGSize (50, 50);

		[Export ("headerReferenceSize")]
		public virtual CGSize HeaderReferenceSize { get; set; }

		[Export ("footerReferenceSize")]
		public virtual CGSize FooterReferenceSize { get; set; }

		[Export ("sectionInset")]
		public virtual UIEdgeInsets SectionInset { get; set; }

		[Export ("minimumInteritemSpacing")]
		public virtual nfloat MinimumInteritemSpacing { get; set; } = 10;

		[Export ("minimumLineSpacing")]
		public virtual nfloat MinimumLineSpacing { get; set; } = 10;

		[Export ("scrollDirection")]
		public virtual UICollectionViewScrollDirection ScrollDirection { get; set; }

		// Geometry of one section, worked out in the scrolling direction ("along") and across it.
		class SectionLayout {
			public CGRect Header;
			public CGRect Footer;
			public List<CGRect> Items = new List<CGRect> ();
		}

		CGSize SizeForItem (UICollectionView collectionView, NSIndexPath indexPath)
		{
			var flowDelegate = collectionView.WeakDelegate as UICollectionViewDelegateFlowLayout;
			return flowDelegate != null ? flowDelegate.GetSizeForItem (collectionView, this, indexPath) : ItemSize;
		}

		// Each section in turn: the header, then the items in lines that fill the width across the scrolling
		// direction (inside the section inset, at least the inter-item spacing apart), then the footer.
		List<SectionLayout> Compute ()
		{
			var sections = new List<SectionLayout> ();
			var collectionView = CollectionView;
			if (collectionView == null)
				return sections;
			bool vertical = ScrollDirection == UICollectionViewScrollDirection.Vertical;
			var bounds = collectionView.Bounds;
			double across = vertical ? (double) bounds.Width : (double) bounds.Height;
			var inset = SectionInset;
			double insetBefore = vertical ? (double) inset.Top : (double) inset.Left;
			double insetAfter = vertical ? (double) inset.Bottom : (double) inset.Right;
			double insetStart = vertical ? (double) inset.Left : (double) inset.Top;
			double insetEnd = vertical ? (double) inset.Right : (double) inset.Bottom;

			double along = 0;
			var sectionCount = collectionView.NumberOfSectionsInternal ();
			for (int s = 0; s < sectionCount; s++) {
				var section = new SectionLayout ();
				// The header size, footer size and section inset are the layout's own values for
				// every section. UIKit first asks a delegate that implements the per-section
				// flow-layout methods; this stub asks the delegate only for item sizes.
				var header = HeaderReferenceSize;
				double headerLength = vertical ? (double) header.Height : (double) header.Width;
				section.Header = Rect (vertical, along, 0, headerLength, across);
				along += headerLength + insetBefore;

				var itemCount = collectionView.NumberOfItemsInternal (s);
				double lineStart = insetStart;
				double lineThickness = 0;
				bool lineEmpty = true;
				for (int i = 0; i < itemCount; i++) {
					var size = SizeForItem (collectionView, NSIndexPath.FromItemSection (i, s));
					double itemAcross = vertical ? (double) size.Width : (double) size.Height;
					double itemAlong = vertical ? (double) size.Height : (double) size.Width;
					// Items are packed from the start of the line at exactly the minimum
					// inter-item spacing, and a full line keeps its spare room at its end. UIKit's
					// flow layout spreads that room between the items of a full line instead.
					// Example: 320 points across, no inset, 50-point items. Five items end at 5·50
					// + 4·10 = 290; a sixth would end at 290 + 10 + 50 = 350 > 320, so it starts a
					// new line.
					if (!lineEmpty && lineStart + (double) MinimumInteritemSpacing + itemAcross > across - insetEnd) {
						along += lineThickness + (double) MinimumLineSpacing;
						lineStart = insetStart;
						lineThickness = 0;
						lineEmpty = true;
					}
					if (!lineEmpty)
						lineStart += (double) MinimumInteritemSpacing;
					section.Items.Add (Rect (vertical, along, lineStart, itemAlong, itemAcross));
					lineStart += itemAcross;
					lineThickness = Math.Max (lineThickness, itemAlong);
					lineEmpty = false;
				}
				along += lineThickness + insetAfter;

				var footer = FooterReferenceSize;
				double footerLength = vertical ? (double) footer.Height : (double) footer.Width;
				section.Footer = Rect (vertical, along, 0, footerLength, across);
				along += footerLength;
				sections.Add (section);
			}
			return sections;
		}

		static CGRect Rect (bool vertical, double along, double across, double alongLength, double acrossLength)
		{
			return vertical
				? new CGRect ((nfloat) across, (nfloat) along, (nfloat) acrossLength, (nfloat) alongLength)
				: new CGRect ((nfloat) along, (nfloat) across, (nfloat) alongLength, (nfloat) acrossLength);
		}

		// Whether a header or footer takes any room in the scrolling direction, so that one is shown.
		internal bool HasSupplementaryView (UICollectionElementKindSection kind)
		{
			var size = kind == UICollectionElementKindSection.Header ? HeaderReferenceSize : FooterReferenceSize;
			return (ScrollDirection == UICollectionViewScrollDirection.Vertical ? size.Height : size.Width) > 0;
		}

		internal CGSize ContentSize ()
		{
			var sections = Compute ();
			var bounds = CollectionView.Bounds;
			if (sections.Count == 0)
				return new CGSize (0, 0);
			var last = sections [sections.Count - 1].Footer;
			return ScrollDirection == UICollectionViewScrollDirection.Vertical
				? new CGSize (bounds.Width, last.Bottom)
				: new CGSize (last.Right, bounds.Height);
		}

		public override UICollectionViewLayoutAttributes LayoutAttributesForItem (NSIndexPath indexPath)
		{
			var sections = Compute ();
			var section = (int) indexPath.Section;
			var item = (int) indexPath.Item;
			if (section >= sections.Count || item >= sections [section].Items.Count)
				return null;
			return new UICollectionViewLayoutAttributes { Frame = sections [section].Items [item], IndexPath = indexPath };
		}

		public override UICollectionViewLayoutAttributes LayoutAttributesForSupplementaryView (NSString kind, NSIndexPath indexPath)
		{
			var sections = Compute ();
			var section = (int) indexPath.Section;
			if (section >= sections.Count)
				return null;
			var frame = kind == UICollectionElementKindSectionKey.Header ? sections [section].Header : sections [section].Footer;
			return new UICollectionViewLayoutAttributes { Frame = frame, IndexPath = indexPath };
		}
	}

	[Register ("UICollectionViewDataSource")]
	public partial class UICollectionViewDataSource : NSObject {
		[Export ("numberOfSectionsInCollectionView:")]
		public virtual nint NumberOfSections (UICollectionView collectionView)
		{
			return 1;
		}

		[Export ("collectionView:numberOfItemsInSection:")]
		public virtual nint GetItemsCount (UICollectionView collectionView, nint section)
		{
			return 0;
		}

		[Export ("collectionView:cellForItemAtIndexPath:")]
		public virtual UICollectionViewCell GetCell (UICollectionView collectionView, NSIndexPath indexPath)
		{
			return null;
		}

		[Export ("collectionView:viewForSupplementaryElementOfKind:atIndexPath:")]
		public virtual UICollectionReusableView GetViewForSupplementaryElement (UICollectionView collectionView, NSString elementKind, NSIndexPath indexPath)
		{
			return null;
		}
	}

	[Register ("UICollectionViewDelegateFlowLayout")]
	public partial class UICollectionViewDelegateFlowLayout : NSObject {
		[Export ("collectionView:layout:sizeForItemAtIndexPath:")]
		public virtual CGSize GetSizeForItem (UICollectionView collectionView, UICollectionViewLayout layout, NSIndexPath indexPath)
		{
			var flowLayout = layout as UICollectionViewFlowLayout;
			return flowLayout != null ? flowLayout.ItemSize : new CGSize (0, 0);
		}
	}

	[Register ("UICollectionReusableView", true)]
	public partial class UICollectionReusableView : UIView {
		public UICollectionReusableView ()
		{
		}

		protected UICollectionReusableView (IntPtr handle) : base (handle)
		{
		}

		[Export ("reuseIdentifier")]
		public virtual NSString ReuseIdentifier { get; internal set; }
	}

	[Register ("UICollectionViewCell", true)]
	public partial class UICollectionViewCell : UICollectionReusableView {
		readonly UIView contentView;

		public UICollectionViewCell ()
		{
			contentView = new UIView (Bounds);
			AddSubview (contentView);
		}

		protected UICollectionViewCell (IntPtr handle) : base (handle)
		{
			contentView = new UIView (Bounds);
			AddSubview (contentView);
		}

		[Export ("contentView")]
		public virtual UIView ContentView {
			get { return contentView; }
		}

		public override void LayoutSubviews ()
		{
			base.LayoutSubviews ();
			contentView.Frame = Bounds;
		}
	}

	[Register ("UICollectionView", true)]
	public partial class UICollectionView : UIScrollView {
		readonly Dictionary<string, Type> cellClasses = new Dictionary<string, Type> ();
		readonly Dictionary<Tuple<UICollectionElementKindSection, string>, Type> supplementaryClasses = new Dictionary<Tuple<UICollectionElementKindSection, string>, Type> ();
		readonly List<Tuple<UICollectionReusableView, NSIndexPath, NSString>> shown = new List<Tuple<UICollectionReusableView, NSIndexPath, NSString>> ();
		UICollectionViewLayout layout;
		UIView backgroundView;
		bool loaded;

		public UICollectionView (CGRect frame, UICollectionViewLayout layout) : base (frame)
		{
			CollectionViewLayout = layout;
		}

		protected UICollectionView (IntPtr handle) : base (handle)
		{
		}

		[Export ("collectionViewLayout")]
		public virtual UICollectionViewLayout CollectionViewLayout {
			get { return layout; }
			set {
				if (layout != null && layout.CollectionView == this)
					layout.CollectionView = null;
				layout = value;
				if (layout != null)
					layout.CollectionView = this;
				SetNeedsLayout ();
			}
		}

		[Export ("dataSource")]
		public virtual UICollectionViewDataSource DataSource { get; set; }

		[Export ("delegate")]
		public virtual NSObject WeakDelegate { get; set; }

		[Export ("backgroundView")]
		public virtual UIView BackgroundView {
			get { return backgroundView; }
			set {
				if (backgroundView != null && backgroundView.Superview == this)
					backgroundView.RemoveFromSuperview ();
				backgroundView = value;
				if (value != null) {
					InsertSubview (value, 0);
					value.Frame = Bounds;
				}
			}
		}

		internal int NumberOfSectionsInternal ()
		{
			return DataSource == null ? 0 : (int) DataSource.NumberOfSections (this);
		}

		internal int NumberOfItemsInternal (int section)
		{
			return DataSource == null ? 0 : (int) DataSource.GetItemsCount (this, section);
		}

		public void RegisterClassForCell (Type cellType, string reuseIdentifier)
		{
			cellClasses [reuseIdentifier] = cellType;
		}

		public void RegisterClassForSupplementaryView (Type cellType, UICollectionElementKindSection section, string reuseIdentifier)
		{
			supplementaryClasses [Tuple.Create (section, reuseIdentifier)] = cellType;
		}

		public void RegisterClassForSupplementaryView (Type cellType, UICollectionElementKindSection section, NSString reuseIdentifier)
		{
			RegisterClassForSupplementaryView (cellType, section, reuseIdentifier.ToString ());
		}

		UICollectionReusableView Dequeue (string reuseIdentifier, Type type)
		{
			// A new view is made on every call and none is ever reused, unlike UIKit, which hands
			// back queued views. The registered type also needs a public parameterless constructor
			// here, while UIKit creates it with initWithFrame:.
			var view = (UICollectionReusableView) Activator.CreateInstance (type);
			view.ReuseIdentifier = new NSString (reuseIdentifier);
			return view;
		}

		// As on iOS, an identifier with no registered class is an error.
		[Export ("dequeueReusableCellWithReuseIdentifier:forIndexPath:")]
		public virtual NSObject DequeueReusableCell (NSString reuseIdentifier, NSIndexPath indexPath)
		{
			var id = reuseIdentifier.ToString ();
			Type type;
			// A missing registration throws a managed InvalidOperationException here, where UIKit
			// raises an Objective-C NSInternalInconsistencyException.
			if (!cellClasses.TryGetValue (id, out type))
				throw new InvalidOperationException ("could not dequeue a view of kind: UICollectionElementKindCell with identifier " + id + " - must register a nib or a class for the identifier");
			return Dequeue (id, type);
		}

		[Export ("dequeueReusableSupplementaryViewOfKind:withReuseIdentifier:forIndexPath:")]
		public virtual UICollectionReusableView DequeueReusableSupplementaryView (UICollectionElementKindSection kind, NSString reuseIdentifier, NSIndexPath indexPath)
		{
			var id = reuseIdentifier.ToString ();
			Type type;
			if (!supplementaryClasses.TryGetValue (Tuple.Create (kind, id), out type))
				throw new InvalidOperationException ("could not dequeue a view of kind: " + UICollectionElementKindSectionKey.For (kind) + " with identifier " + id + " - must register a nib or a class for the identifier");
			return Dequeue (id, type);
		}

		[Export ("layoutAttributesForItemAtIndexPath:")]
		public virtual UICollectionViewLayoutAttributes GetLayoutAttributesForItem (NSIndexPath indexPath)
		{
			return layout?.LayoutAttributesForItem (indexPath);
		}

		[Export ("layoutAttributesForSupplementaryElementOfKind:atIndexPath:")]
		public virtual UICollectionViewLayoutAttributes GetLayoutAttributesForSupplementaryElement (NSString kind, NSIndexPath indexPath)
		{
			return layout?.LayoutAttributesForSupplementaryView (kind, indexPath);
		}

		// Loads the content the first time, then puts every view where the layout says.
		public override void LayoutSubviews ()
		{
			base.LayoutSubviews ();
			if (backgroundView != null)
				backgroundView.Frame = Bounds;
			// Cells and supplementary views are asked for once, at the first layout, and for every
			// item, not only the visible ones as in UIKit. Later layouts only move the views
			// already made.
			if (!loaded)
				LoadContent ();
			foreach (var item in shown) {
				var attributes = item.Item3 == null ? GetLayoutAttributesForItem (item.Item2) : GetLayoutAttributesForSupplementaryElement (item.Item3, item.Item2);
				if (attributes != null)
					item.Item1.Frame = attributes.Frame;
			}
			var flow = layout as UICollectionViewFlowLayout;
			// Only a flow layout sets the content size in this stub; UIKit asks any layout for its
			// collectionViewContentSize. With another layout, ContentSize here stays as it was.
			if (flow != null)
				ContentSize = flow.ContentSize ();
		}

		// Asks the data source for each section's header (when the flow layout gives it a size), cells and footer.
		void LoadContent ()
		{
			loaded = true;
			var source = DataSource;
			if (source == null)
				return;
			var flow = layout as UICollectionViewFlowLayout;
			var sectionCount = NumberOfSectionsInternal ();
			for (int s = 0; s < sectionCount; s++) {
				var sectionPath = NSIndexPath.FromItemSection (0, s);
				if (flow != null && flow.HasSupplementaryView (UICollectionElementKindSection.Header))
					Show (source.GetViewForSupplementaryElement (this, UICollectionElementKindSectionKey.Header, sectionPath), sectionPath, UICollectionElementKindSectionKey.Header);
				var itemCount = NumberOfItemsInternal (s);
				for (int i = 0; i < itemCount; i++) {
					var path = NSIndexPath.FromItemSection (i, s);
					Show (source.GetCell (this, path), path, null);
				}
				if (flow != null && flow.HasSupplementaryView (UICollectionElementKindSection.Footer))
					Show (source.GetViewForSupplementaryElement (this, UICollectionElementKindSectionKey.Footer, sectionPath), sectionPath, UICollectionElementKindSectionKey.Footer);
			}
		}

		void Show (UICollectionReusableView view, NSIndexPath indexPath, NSString kind)
		{
			if (view == null)
				return;
			AddSubview (view);
			shown.Add (Tuple.Create (view, indexPath, kind));
		}
	}
}
