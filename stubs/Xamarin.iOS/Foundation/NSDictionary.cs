// Stand-in for the iOS SDK: NSDictionary and NSMutableDictionary, keyed by value-equal NSObjects, in insertion order.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;

namespace Foundation {
	public partial class NSDictionary : NSObject, IEnumerable<KeyValuePair<NSObject, NSObject>> {
		// Insertion order is kept, as enumeration reports it.
		internal readonly List<KeyValuePair<NSObject, NSObject>> entries = new List<KeyValuePair<NSObject, NSObject>> ();

		public NSDictionary ()
		{
		}

		internal NSDictionary (IEnumerable<KeyValuePair<NSObject, NSObject>> items)
		{
			foreach (var kv in items)
				Store (kv.Key, kv.Value);
		}

		public static NSDictionary FromObjectAndKey (NSObject obj, NSObject key)
		{
			var dict = new NSDictionary ();
			dict.Store (key, obj);
			return dict;
		}

		public static NSDictionary FromObjectsAndKeys (NSObject [] objects, NSObject [] keys)
		{
			if (objects.Length != keys.Length)
				throw new ArgumentException ("objects and keys arrays have different sizes");
			var dict = new NSDictionary ();
			for (int i = 0; i < keys.Length; i++)
				dict.Store (keys [i], objects [i]);
			return dict;
		}

		/// <summary>
		/// Keys are found by a linear scan calling Equals, so lookups slow as the count grows,
		/// unlike Foundation's hashed dictionary.
		/// </summary>
		int IndexOf (NSObject key)
		{
			for (int i = 0; i < entries.Count; i++)
				if (entries [i].Key.Equals (key))
					return i;
			return -1;
		}

		internal void Store (NSObject key, NSObject value)
		{
			if (key == null)
				throw new ArgumentNullException (nameof (key));
			if (value == null)
				throw new ArgumentNullException (nameof (value));
			var i = IndexOf (key);
			if (i >= 0)
				entries [i] = new KeyValuePair<NSObject, NSObject> (entries [i].Key, value);
			else
				entries.Add (new KeyValuePair<NSObject, NSObject> (key, value));
		}

		internal bool Delete (NSObject key)
		{
			var i = IndexOf (key);
			if (i < 0)
				return false;
			entries.RemoveAt (i);
			return true;
		}

		public nuint Count => (nuint) entries.Count;

		public bool ContainsKey (NSObject key)
		{
			return IndexOf (key) >= 0;
		}

		public bool TryGetValue (NSObject key, out NSObject value)
		{
			var i = IndexOf (key);
			value = i >= 0 ? entries [i].Value : null;
			return i >= 0;
		}

		public virtual NSObject this [NSObject key] {
			get {
				TryGetValue (key, out var value);
				return value;
			}
			set {
				throw new NotSupportedException ("An NSDictionary can't be changed");
			}
		}

		public NSObject this [string key] => this [new NSString (key)];

		public IEnumerator<KeyValuePair<NSObject, NSObject>> GetEnumerator ()
		{
			return entries.ToArray ().AsEnumerable ().GetEnumerator ();
		}

		IEnumerator IEnumerable.GetEnumerator ()
		{
			return GetEnumerator ();
		}
	}

	public partial class NSMutableDictionary : NSDictionary {
		public NSMutableDictionary ()
		{
		}

		public NSMutableDictionary (NSDictionary other)
			: base (other)
		{
		}

		public override NSObject this [NSObject key] {
			get { return base [key]; }
			set { Store (key, value); }
		}

		public new NSObject this [string key] {
			get { return base [new NSString (key)]; }
			set { Store (new NSString (key), value); }
		}

		public bool Remove (NSObject key)
		{
			return Delete (key);
		}
	}
}
