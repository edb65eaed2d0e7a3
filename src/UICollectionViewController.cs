/*
 * Drives a design-time collection view from the XML element held by a ParseContext. The
 * flow-layout delegate sizes each item from its cell's optional customSize element. The data
 * source dequeues native cells and section header and footer views, re-parses each one's XML onto
 * the dequeued view, and records any error on the matching proxied model object. The extension
 * methods find cell elements as the children of a "cells" child element, and item indexes map to
 * those children in document order.
 */
using System;
using System.Drawing;
using System.Linq;
using System.Xml.Linq;
using CoreGraphics;
using Foundation;
using UIKit;
using Xamarin.Designer;

namespace MonoTouch.Design {
	public class DesignCollectionViewDelegateFlowLayout : UICollectionViewDelegateFlowLayout
	{
		ParseContext context;
		
		public DesignCollectionViewDelegateFlowLayout (ParseContext context)
		{
			this.context = context;
		}
		
		public override CGSize GetSizeForItem (UICollectionView collectionView, UICollectionViewLayout layout, NSIndexPath indexPath)
		{
			// The cell's XML element is found by the item index, in the same way the data source
			// finds it.
			var cell = context.CellElement (indexPath);
			var customSizeElement = cell.ElementByKey ("customSize");
			if (customSizeElement != null) {
				// customSize is parsed in a child context, and its result must be a SizeF or the
				// cast throws.
				var obj = context.Parser.ParseCore (new ParseContext (context, customSizeElement));
				var size = (SizeF) obj;
				return new CGSize (size.Width, size.Height);
			}

			// Without customSize the layout's uniform ItemSize is used, so this delegate assumes a
			// flow layout.
			return ((UICollectionViewFlowLayout)layout).ItemSize;
		}
	}
	
	public class DesignCollectionViewSource : UICollectionViewDataSource
	{
		/// <summary>
		/// These are fallback reuse identifiers: the Default ids stand in for a missing
		/// reuseIdentifier attribute, and the Placeholder ids are used when no header or footer
		/// element exists.
		/// </summary>
		public const string DefaultCellId = "__defaultCell";
		public const string DefaultHeaderId = "__defaultHeader";
		public const string DefaultFooterId = "__defaultFooter";
		public const string PlaceholderHeaderId = "__placeholderHeader";
		public const string PlaceholderFooterId = "__placeholderFooter";
		
		ParseContext context;
		
		public DesignCollectionViewSource (ParseContext context)
		{
			this.context = context;
		}
		
		public override UICollectionViewCell GetCell (UICollectionView collectionView, NSIndexPath indexPath)
		{
			ProxiedException error = null;
			var cell = context.CellElement (indexPath);
			
			var reuseIdentifier = cell.AttributeOrDefault ("reuseIdentifier");
			// A missing identifier is not fatal: the error is kept and the cell is still dequeued
			// under DefaultCellId, so it still renders.
			if (string.IsNullOrWhiteSpace (reuseIdentifier)) {
				error = new ProxiedException ("Collection view cells must have reuse identifiers.");
				reuseIdentifier = DefaultCellId;
			}
			
			var native = (UICollectionViewCell) collectionView.DequeueReusableCell ((NSString) reuseIdentifier, indexPath);
			
			// The dequeued view may have served another item before, so the cell's XML is applied
			// to it again on every call.
			Reparse (cell, native, error);
			
			// The proxied subview is picked by the same item index, so Subviews must be in the
			// same order as the cell elements.
			var proxied = ((ProxiedCollectionView)context.ModelObject).Subviews [(int)indexPath.Item];
			proxied.SetError (error);
			
			AddWhiteBorder (native);
			return native;
		}
		
		public override UICollectionReusableView GetViewForSupplementaryElement (UICollectionView collectionView,
		                                       NSString elementKind, NSIndexPath indexPath)
		{
			XElement element;
			string reuseIdentifier = null;
			string defaultId = null;
			ProxiedException error = null;
			UICollectionElementKindSection section;
			
			// For header and footer kinds, a missing element means a plain
			// UICollectionReusableView is registered and used under the placeholder id. An
			// existing element leaves reuseIdentifier null, so it is read from the element below.
			if (elementKind == UICollectionElementKindSectionKey.Header) {
				section = UICollectionElementKindSection.Header;
				
				element = context.AsXElement.ElementByKey ("sectionHeaderView");
				if (element == null) {
					reuseIdentifier = PlaceholderHeaderId;
					collectionView.RegisterClassForSupplementaryView (typeof (UICollectionReusableView), UICollectionElementKindSection.Header, (NSString) reuseIdentifier);
				} else {
					defaultId = DefaultHeaderId;
				}
			} else if (elementKind == UICollectionElementKindSectionKey.Footer) {
				section = UICollectionElementKindSection.Footer;
				
				element = context.AsXElement.ElementByKey ("sectionFooterView");
				if (element == null) {
					reuseIdentifier = PlaceholderFooterId;
					collectionView.RegisterClassForSupplementaryView (typeof (UICollectionReusableView), UICollectionElementKindSection.Footer, (NSString) reuseIdentifier);
				} else {
					defaultId = DefaultFooterId;
				}
			} else {
				// Only header and footer supplementary kinds are handled, and any other kind
				// throws.
				throw new NotImplementedException (elementKind.ToString ());
			}
			
			// This block is skipped for placeholders, because reuseIdentifier was already set
			// there and element is null.
			if (string.IsNullOrWhiteSpace (reuseIdentifier)) {
				reuseIdentifier = element.AttributeOrDefault ("reuseIdentifier");
				if (string.IsNullOrWhiteSpace (reuseIdentifier)) {
					error = new ProxiedException ("Collection view header or footer views must have reuse identifiers.");
					reuseIdentifier = defaultId;
				}
			}
			
			var native = collectionView.DequeueReusableSupplementaryView (section, (NSString) reuseIdentifier, indexPath);
			
			// Placeholder views get no parsing, no error and no border, and are returned blank.
			if (element != null) {
				Reparse (element, native, error);
				
				ProxiedCollectionReusableView proxied = null;
				switch (section) {
				case UICollectionElementKindSection.Header: proxied = ((ProxiedCollectionView)context.ModelObject).HeaderView; break;
				case UICollectionElementKindSection.Footer: proxied = ((ProxiedCollectionView)context.ModelObject).FooterView; break;
				}
				proxied.SetError (error);
				
				AddWhiteBorder (native);
			}
			
			return native;
		}
		
		public override nint NumberOfSections (UICollectionView collectionView)
		{
			return 1;
		}
		
		public override nint GetItemsCount (UICollectionView collectionView, nint section)
		{
			return context.CellCount ();
		}
		
		void Reparse (XElement cell, UIView native, ProxiedException error)
		{
			// Every id in the element's subtree is dropped from context.Cache, so the parse below
			// does not find entries stored under those ids by an earlier pass.
			foreach (var element in cell.DescendantsAndSelf ()) {
				var id = element.GetId ();
				if (id != null) {
					context.Cache.Remove (id);
				}
			}
			
			// The frame entry is removed before parsing, so the parse does not apply a frame to
			// the dequeued view.
			cell.RemoveByKey ("frame");
			var cellContext = new ParseContext (context, cell);
			context.Parser.ParseCore (cellContext, native, error);
		}
		
		static void AddWhiteBorder (UIView view)
		{
			view.Layer.BorderColor = UIColor.White.CGColor;
			view.Layer.BorderWidth = 1;
		}
	}
	
	static class ParseContextCollectionViewEx
	{
		public static XElement CellsElement (this ParseContext context)
		{
			// Returns null when the context element has no "cells" child.
			return context.AsXElement.Element ("cells");
		}
		
		public static int CellCount (this ParseContext context)
		{
			var cells = context.CellsElement ();
			// A missing "cells" element counts as zero items rather than throwing.
			return cells == null ? 0 : cells.Elements().Count ();
		}
		
		public static XElement CellElement (this ParseContext context, NSIndexPath indexPath)
		{
			// Requires the "cells" element and an in-range index, because ElementAt throws
			// otherwise.
			return context.CellsElement().Elements().ElementAt ((int)indexPath.Item);
		}
	}
}
