// Stand-in for the iOS SDK: NSDate, seconds since the reference date 2001-01-01 00:00:00 UTC.
using System;
using System.Globalization;

namespace Foundation {
	public partial class NSDate : NSObject {
		static readonly DateTime referenceDate = new DateTime (2001, 1, 1, 0, 0, 0, DateTimeKind.Utc);

		readonly double seconds;

		NSDate (double seconds)
		{
			this.seconds = seconds;
		}

		public static NSDate FromTimeIntervalSinceReferenceDate (double secs)
		{
			return new NSDate (secs);
		}

		public double SecondsSinceReferenceDate => seconds;

		public override bool IsEqual (NSObject anObject)
		{
			return anObject is NSDate other && other.seconds == seconds;
		}

		public override nuint GetNativeHash ()
		{
			return (nuint) (uint) seconds.GetHashCode ();
		}

		public override string Description => referenceDate.AddSeconds (seconds).ToString ("yyyy-MM-dd HH:mm:ss +0000", CultureInfo.InvariantCulture);
	}
}
