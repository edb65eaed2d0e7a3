// Stand-in for the iOS SDK: the smaller Foundation types (time zone, index path, attributed strings, defaults, errors, pools).
using System;
using System.Collections.Generic;
using System.Text;

namespace Foundation {
	// Nothing here reads a time zone back, so it keeps nothing.
	public partial class NSTimeZone : NSObject {
		public NSTimeZone (string name, NSData data)
		{
		}
	}

	public partial class NSIndexPath : NSObject {
		readonly int [] indexes;

		internal NSIndexPath (params int [] indexes)
		{
			this.indexes = indexes;
		}

		public static NSIndexPath FromItemSection (nint item, nint section)
		{
			return new NSIndexPath ((int) section, (int) item);
		}

		public int Section => indexes [0];

		public int Row => indexes [1];

		public nint Item => indexes [1];

		public override bool IsEqual (NSObject anObject)
		{
			return anObject is NSIndexPath other && other.indexes.SequenceEqual (indexes);
		}

		public override nuint GetNativeHash ()
		{
			return (nuint) (uint) HashCode.Combine (indexes [0], indexes [1]);
		}
	}

	public partial class NSAttributedString : NSObject {
		// Runs of text with the attributes that apply to them.
		internal readonly List<KeyValuePair<string, NSDictionary>> runs = new List<KeyValuePair<string, NSDictionary>> ();

		internal NSAttributedString ()
		{
		}

		public NSAttributedString (string str, NSDictionary attributes)
		{
			runs.Add (new KeyValuePair<string, NSDictionary> (str, attributes));
		}

		public string Value {
			get {
				var sb = new StringBuilder ();
				foreach (var run in runs)
					sb.Append (run.Key);
				return sb.ToString ();
			}
		}

		public override string Description => Value;
	}

	public partial class NSMutableAttributedString : NSAttributedString {
		public NSMutableAttributedString ()
		{
		}

		public void Append (NSAttributedString attrString)
		{
			runs.AddRange (attrString.runs);
		}
	}

	public partial class NSUserDefaults : NSObject {
		static readonly NSUserDefaults standard = new NSUserDefaults ();

		NSUserDefaults ()
		{
		}

		public static NSUserDefaults StandardUserDefaults => standard;

		// Nothing here reads defaults, so registered ones are not kept.
		public void RegisterDefaults (NSDictionary registrationDictionary)
		{
		}
	}

	public partial class NSError : NSObject {
		internal NSError (string localizedDescription)
		{
			LocalizedDescription = localizedDescription;
		}

		public string LocalizedDescription { get; }
	}

	public partial class NSAutoreleasePool : NSObject {
		public NSAutoreleasePool ()
		{
		}
	}

	public enum NSDateFormatterStyle : ulong {
		None,
		Short,
		Medium,
		Long,
		Full,
	}
}
