// Stand-in for UIKit's NSLayoutConstraint and IUILayoutSupport: constraints are recorded on views, never solved.
using System;
using Foundation;
using ObjCRuntime;

namespace UIKit {
	public interface IUILayoutSupport : INativeObject, IDisposable {
		[Export ("length")]
		nfloat Length { get; }
	}

	[Register ("NSLayoutConstraint", true)]
	public partial class NSLayoutConstraint : NSObject {
		IntPtr firstItem, secondItem;

		public NSLayoutConstraint ()
		{
		}

		protected NSLayoutConstraint (IntPtr handle) : base (handle)
		{
		}

		public static NSLayoutConstraint Create (NSObject view1, NSLayoutAttribute attribute1, NSLayoutRelation relation, NSObject view2, NSLayoutAttribute attribute2, nfloat multiplier, nfloat constant)
		{
			return Create ((INativeObject) view1, attribute1, relation, view2, attribute2, multiplier, constant);
		}

		public static NSLayoutConstraint Create (INativeObject view1, NSLayoutAttribute attribute1, NSLayoutRelation relation, INativeObject view2, NSLayoutAttribute attribute2, nfloat multiplier, nfloat constant)
		{
			if (view1 == null)
				throw new ArgumentNullException (nameof (view1));
			return new NSLayoutConstraint {
				firstItem = view1.Handle,
				secondItem = view2 == null ? IntPtr.Zero : view2.Handle,
				FirstAttribute = attribute1,
				SecondAttribute = view2 == null ? NSLayoutAttribute.NoAttribute : attribute2,
				Relation = relation,
				Multiplier = multiplier,
				Constant = constant,
			};
		}

		[Export ("firstItem")]
		public virtual NSObject FirstItem {
			get { return Runtime.GetNSObject (firstItem); }
		}

		[Export ("secondItem")]
		public virtual NSObject SecondItem {
			get { return Runtime.GetNSObject (secondItem); }
		}

		[Export ("firstAttribute")]
		public virtual NSLayoutAttribute FirstAttribute { get; private set; }

		[Export ("secondAttribute")]
		public virtual NSLayoutAttribute SecondAttribute { get; private set; }

		[Export ("relation")]
		public virtual NSLayoutRelation Relation { get; private set; }

		[Export ("multiplier")]
		public virtual nfloat Multiplier { get; private set; } = 1;

		[Export ("constant")]
		public virtual nfloat Constant { get; set; }

		[Export ("priority")]
		public virtual float Priority { get; set; } = 1000;

		// The view the constraint is installed on.
		internal UIView Owner { get; set; }

		// Activating installs the constraint on the closest common ancestor of its items.
		[Export ("isActive")]
		public virtual bool Active {
			get { return Owner != null; }
			set {
				if (value == Active)
					return;
				if (!value) {
					Owner.RemoveConstraint (this);
					return;
				}
				var first = FirstItem as UIView;
				var second = SecondItem as UIView;
				var owner = first == null ? second : (second == null ? first : CommonAncestor (first, second));
				if (owner == null)
					throw new InvalidOperationException ("Unable to activate a constraint whose items have no common ancestor.");
				owner.AddConstraint (this);
			}
		}

		static UIView CommonAncestor (UIView a, UIView b)
		{
			for (var x = a; x != null; x = x.Superview)
				for (var y = b; y != null; y = y.Superview)
					if (x == y)
						return x;
			return null;
		}
	}
}
