/*
 * Supplies shared equality comparers for NSObject, UIColor and AssemblyName, each exposed as a
 * static readonly instance of a private nested class. The UIColor comparer compares RGBA
 * components when both colors can yield them, and otherwise defers to the NSObject comparer, which
 * relies on native equality and hashing. Null handling is the same throughout: two nulls are
 * equal, a single null is unequal, and hashing null throws.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using Foundation;
using UIKit;

namespace MonoTouch.Design
{
    public static class Comparers
    {
        class NSObjectComparer : IEqualityComparer<NSObject>
        {
            public bool Equals(NSObject x, NSObject y)
            {
                // Two nulls count as equal; otherwise the native IsEqual of x decides.
                return x == null ? y == null : y != null && x.IsEqual(y);
            }

            public int GetHashCode(NSObject obj)
            {
                if (obj == null)
                    throw new ArgumentNullException(nameof(obj));
                // The native hash is cast to int, so natively equal objects still share a bucket.
                return (int)obj.GetNativeHash();
            }
        }
        public static readonly IEqualityComparer<NSObject> NSObject = new NSObjectComparer();

        class UIColorComparer : IEqualityComparer<UIColor>
        {
            public bool Equals(UIColor one, UIColor two)
            {
                if (one == null)
                    return two == null;
                else if (two == null)
                    return false;
                // Components are compared exactly, and only when both colors can yield RGBA; if
                // either cannot, equality falls back to native object equality.
                if (one.CanGetRGBA() && two.CanGetRGBA())
                {
                    nfloat oneRed, oneGreen, oneBlue, oneAlpha;
                    one.GetRGBA(out oneRed, out oneGreen, out oneBlue, out oneAlpha);
                    nfloat twoRed, twoGreen, twoBlue, twoAlpha;
                    two.GetRGBA(out twoRed, out twoGreen, out twoBlue, out twoAlpha);
                    return oneRed == twoRed && oneGreen == twoGreen && oneBlue == twoBlue && oneAlpha == twoAlpha;
                }

                return NSObject.Equals(one, two);
            }

            public int GetHashCode(UIColor obj)
            {
                if (obj == null)
                    throw new ArgumentNullException(nameof(obj));
                if (obj.CanGetRGBA())
                {
                    nfloat red, green, blue, alpha;
                    obj.GetRGBA(out red, out green, out blue, out alpha);
                    // Each component is truncated to int before the XOR, so components 0.5, 0.2,
                    // 0.9 and 1.0 give 0^0^0^1 = 1.
                    return (int)red ^ (int)green ^ (int)blue ^ (int)alpha;
                }
                return NSObject.GetHashCode(obj);
            }
        }
        public static readonly IEqualityComparer<UIColor> UIColor = new UIColorComparer();

        class AssemblyNameComparer : IEqualityComparer<AssemblyName>
        {
            public bool Equals(AssemblyName x, AssemblyName y)
            {
                if (x == null)
                    return y == null;
                else if (y == null)
                    return false;

                // Names compare ordinally, and cultures must both be null or be equal. The public
                // key token is checked only when neither name is retargetable and at least one
                // token is present, with a null token treated as empty, so a null token matches a
                // zero-length one.
                return string.Equals(x.Name, y.Name, StringComparison.Ordinal) &&
                         ((x.CultureInfo == null && y.CultureInfo == null) ||
                             (x.CultureInfo != null && x.CultureInfo.Equals (y.CultureInfo))) &&
                         ((!x.Flags.HasFlag(AssemblyNameFlags.Retargetable) && !y.Flags.HasFlag(AssemblyNameFlags.Retargetable)) &&
                             (x.GetPublicKeyToken() != null || y.GetPublicKeyToken() != null) ?
                             (x.GetPublicKeyToken() ?? new byte[0]).SequenceEqual(y.GetPublicKeyToken() ?? new byte[0]) :
                             true);
            }

            public int GetHashCode(AssemblyName obj)
            {
                if (obj == null)
                    throw new ArgumentNullException(nameof(obj));
                // Only name and culture feed the hash, because the token does not always take part
                // in equality.
                return obj.Name.GetHashCode() ^ (obj.CultureInfo != null ? obj.CultureInfo.GetHashCode() : 0);
            }
        }
        public static readonly IEqualityComparer<AssemblyName> AssemblyName = new AssemblyNameComparer();
    }
}
