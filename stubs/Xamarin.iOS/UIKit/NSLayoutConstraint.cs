// Stand-in for UIKit's NSLayoutConstraint and IUILayoutSupport: constraints are recorded on views, never solved.
using System;
using Foundation;
using ObjCRuntime;

namespace UIKit {
	public interface IUILayoutSupport : INativeObject, IDisposable {
		nfloat Length { get; }
	}

	[Register ("NSLayoutConstraint", true)]
	public partial class NSLayoutConstraint : NSObject {
		IntPtr firstItem, secondItem;

		public static NSLayoutConstraint Create (NSObject view1, NSLayoutAttribute attribute1, NSLayoutRelation relation, NSObject view2, NSLayoutAttribute attribute2, nfloat multiplier, nfloat constant)
		{
			return Create ((INativeObject) view1, attribute1, relation, view2, attribute2, multiplier, constant);
		}

		public static NSLayoutConstraint Create (INativeObject view1, NSLayoutAttribute attribute1, NSLayoutRelation relation, INativeObject view2, NSLayoutAttribute attribute2, nfloat multiplier, nfloat constant)
		{
			if (view1 == null)
				throw new ArgumentNullException (nameof (view1));
			// Only the two items and the constant are kept in this stub; UIKit also keeps both
			// attributes, the relation and the multiplier.
			return new NSLayoutConstraint {
				firstItem = view1.Handle,
				secondItem = view2 == null ? IntPtr.Zero : view2.Handle,
				Constant = constant,
			};
		}

		public virtual NSObject FirstItem {
			get { return Runtime.GetNSObject (firstItem); }
		}

		public virtual NSObject SecondItem {
			get { return Runtime.GetNSObject (secondItem); }
		}

		public virtual nfloat Constant { get; set; }

		public virtual float Priority { get; set; } = 1000;

		// The view the constraint is installed on.
		internal UIView Owner { get; set; }
	}
}
