// Stand-in for the iOS SDK: NSArray and NSMutableArray, ordered lists of objects.
using System;
using System.Collections.Generic;

namespace Foundation {
	public partial class NSArray : NSObject {
		internal readonly List<NSObject> items = new List<NSObject> ();

		internal NSArray ()
		{
		}

		public static NSArray FromNSObjects (params NSObject [] items)
		{
			var array = new NSArray ();
			array.items.AddRange (items);
			return array;
		}

		public nuint Count => (nuint) items.Count;

		public T GetItem<T> (nuint index) where T : NSObject
		{
			return (T) items [(int) index];
		}

		public IntPtr ValueAt (nuint idx)
		{
			var item = items [(int) idx];
			return item == null ? IntPtr.Zero : item.Handle;
		}
	}

	public partial class NSMutableArray : NSArray {
		public NSMutableArray ()
		{
		}

		public void Add (NSObject obj)
		{
			items.Add (obj ?? throw new ArgumentNullException (nameof (obj)));
		}
	}
}
