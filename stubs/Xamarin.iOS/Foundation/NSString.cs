// Stand-in for the iOS SDK: NSString, an immutable string with value equality.
using System;

namespace Foundation {
	public partial class NSString : NSObject {
		readonly string value;

		public NSString (string str)
		{
			value = str ?? throw new ArgumentNullException (nameof (str));
		}

		public static explicit operator NSString (string str) => str == null ? null : new NSString (str);
		public static explicit operator string (NSString str) => str?.value;

		public static bool operator == (NSString a, NSString b)
		{
			if (ReferenceEquals (a, b))
				return true;
			if (a is null || b is null)
				return false;
			return a.value == b.value;
		}

		public static bool operator != (NSString a, NSString b) => !(a == b);

		public override bool IsEqual (NSObject anObject)
		{
			return anObject is NSString other && other.value == value;
		}

		public override nuint GetNativeHash ()
		{
			return (nuint) (uint) StringComparer.Ordinal.GetHashCode (value);
		}

		public override string Description => value;

		public override string ToString ()
		{
			return value;
		}
	}
}
