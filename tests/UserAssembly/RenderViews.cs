using System;
using System.ComponentModel;
using CoreGraphics;
using Foundation;
using UIKit;

namespace UserAssembly
{
	/// <summary>
	/// A custom view whose drawing fails, as user code may.
	/// </summary>
	[Register ("BrokenView"), DesignTimeVisible (true)]
	public class BrokenView : UIView
	{
		public BrokenView (IntPtr handle) : base (handle)
		{
		}

		public override void Draw (CGRect rect)
		{
			throw new InvalidOperationException ("BrokenView can't draw");
		}
	}

	/// <summary>
	/// A custom button, which the designer creates with the document's button type.
	/// </summary>
	[Register ("RoundButton"), DesignTimeVisible (true)]
	public class RoundButton : UIButton
	{
		public RoundButton (IntPtr handle) : base (handle)
		{
		}
	}
}
