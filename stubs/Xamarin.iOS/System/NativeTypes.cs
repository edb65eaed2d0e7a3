// Stand-in for the iOS SDK: the native-size numbers nfloat, nint and nuint (64-bit: double, long, ulong).
using System.Globalization;

namespace System {
	[Serializable]
	public partial struct nfloat : IComparable<nfloat>, IEquatable<nfloat> {
		readonly double v;

		public nfloat (double value)
		{
			v = value;
		}

		public static implicit operator nfloat (int value) => new nfloat (value);
		public static implicit operator nfloat (float value) => new nfloat (value);
		public static explicit operator nfloat (double value) => new nfloat (value);
		public static implicit operator double (nfloat value) => value.v;
		public static explicit operator float (nfloat value) => (float) value.v;
		public static explicit operator int (nfloat value) => (int) value.v;
		public static explicit operator byte (nfloat value) => (byte) value.v;

		public static nfloat operator - (nfloat a) => new nfloat (-a.v);
		public static nfloat operator + (nfloat a, nfloat b) => new nfloat (a.v + b.v);
		public static nfloat operator - (nfloat a, nfloat b) => new nfloat (a.v - b.v);
		public static nfloat operator * (nfloat a, nfloat b) => new nfloat (a.v * b.v);
		public static nfloat operator / (nfloat a, nfloat b) => new nfloat (a.v / b.v);
		public static bool operator == (nfloat a, nfloat b) => a.v == b.v;
		public static bool operator != (nfloat a, nfloat b) => a.v != b.v;
		public static bool operator < (nfloat a, nfloat b) => a.v < b.v;
		public static bool operator > (nfloat a, nfloat b) => a.v > b.v;
		public static bool operator <= (nfloat a, nfloat b) => a.v <= b.v;
		public static bool operator >= (nfloat a, nfloat b) => a.v >= b.v;

		public int CompareTo (nfloat other) => v.CompareTo (other.v);
		public bool Equals (nfloat other) => v.Equals (other.v);
		public override bool Equals (object obj) => obj is nfloat other && Equals (other);
		public override int GetHashCode () => v.GetHashCode ();
		public override string ToString () => v.ToString (CultureInfo.CurrentCulture);
	}

	[Serializable]
	public partial struct nint : IComparable<nint>, IEquatable<nint> {
		/// <summary>
		/// Xamarin's nint also defines arithmetic, bitwise and comparison operators. This stub has
		/// none of them, so such expressions on nint do not compile against it.
		/// </summary>
		readonly long v;

		public nint (long value)
		{
			v = value;
		}

		public static implicit operator nint (int value) => new nint (value);
		public static explicit operator nint (long value) => new nint (value);
		public static explicit operator int (nint value) => (int) value.v;
		public static explicit operator long (nint value) => value.v;

		public int CompareTo (nint other) => v.CompareTo (other.v);
		public bool Equals (nint other) => v == other.v;
		public override bool Equals (object obj) => obj is nint other && Equals (other);
		public override int GetHashCode () => v.GetHashCode ();
		public override string ToString () => v.ToString (CultureInfo.CurrentCulture);
	}

	[Serializable]
	public partial struct nuint : IComparable<nuint>, IEquatable<nuint> {
		/// <summary>
		/// Xamarin's nuint likewise has the full operator set, but here only ++, &lt; and &gt;
		/// exist.
		/// </summary>
		readonly ulong v;

		public nuint (ulong value)
		{
			v = value;
		}

		public static implicit operator nuint (uint value) => new nuint (value);
		public static explicit operator nuint (int value) => new nuint ((ulong) value);
		public static explicit operator nuint (long value) => new nuint ((ulong) value);
		public static implicit operator ulong (nuint value) => value.v;
		public static explicit operator int (nuint value) => (int) value.v;
		public static explicit operator long (nuint value) => (long) value.v;

		public static nuint operator ++ (nuint a) => new nuint (a.v + 1);
		public static bool operator < (nuint a, nuint b) => a.v < b.v;
		public static bool operator > (nuint a, nuint b) => a.v > b.v;

		public int CompareTo (nuint other) => v.CompareTo (other.v);
		public bool Equals (nuint other) => v == other.v;
		public override bool Equals (object obj) => obj is nuint other && Equals (other);
		public override int GetHashCode () => v.GetHashCode ();
		public override string ToString () => v.ToString (CultureInfo.CurrentCulture);
	}
}
