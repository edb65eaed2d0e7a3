// Stand-in for the iOS SDK: NSValue and NSNumber, boxed values.
using System;
using System.Globalization;
using CoreGraphics;

namespace Foundation {
	public partial class NSValue : NSObject {
		readonly object boxed;
		readonly bool nonretained;

		internal NSValue (object value, bool nonretained = false)
		{
			boxed = value;
			this.nonretained = nonretained;
		}

		internal object Value => boxed;

		public static NSValue FromCGSize (CGSize size)
		{
			return new NSValue (size);
		}

		public static NSValue FromNonretainedObject (NSObject obj)
		{
			return new NSValue (obj, true);
		}

		public CGSize CGSizeValue => boxed is CGSize size ? size : default (CGSize);

		public NSObject NonretainedObjectValue => nonretained ? (NSObject) boxed : null;

		public override bool IsEqual (NSObject anObject)
		{
			if (!(anObject is NSValue other) || other.GetType () != GetType () || other.nonretained != nonretained)
				return false;
			return nonretained ? ReferenceEquals (boxed, other.boxed) : Equals (boxed, other.boxed);
		}

		public override nuint GetNativeHash ()
		{
			return (nuint) (uint) (nonretained ? System.Runtime.CompilerServices.RuntimeHelpers.GetHashCode (boxed) : boxed?.GetHashCode () ?? 0);
		}

		public override string Description => Convert.ToString (boxed, CultureInfo.InvariantCulture);
	}

	public partial class NSNumber : NSValue {
		NSNumber (object value)
			: base (value)
		{
		}

		public static NSNumber FromBoolean (bool value) => new NSNumber (value);
		public static NSNumber FromInt32 (int value) => new NSNumber (value);
		public static NSNumber FromFloat (float value) => new NSNumber (value);
		public static NSNumber FromDouble (double value) => new NSNumber (value);

		public static implicit operator NSNumber (int value) => FromInt32 (value);

		// Numbers compare by value whatever they were made from, as true == 1.
		public override bool IsEqual (NSObject anObject)
		{
			return anObject is NSNumber other && Convert.ToDouble (Value, CultureInfo.InvariantCulture) == Convert.ToDouble (other.Value, CultureInfo.InvariantCulture);
		}

		public override nuint GetNativeHash ()
		{
			return (nuint) (uint) Convert.ToDouble (Value, CultureInfo.InvariantCulture).GetHashCode ();
		}

		public override string Description => Value is bool b ? (b ? "1" : "0") : Convert.ToString (Value, CultureInfo.InvariantCulture);
	}
}
