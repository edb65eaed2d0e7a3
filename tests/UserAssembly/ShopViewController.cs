using System;
using System.ComponentModel;
using Foundation;
using UIKit;

namespace UserAssembly
{
	/// <summary>
	/// A custom view controller for the designer: once awake, the accent set on it in the document fills its view.
	/// </summary>
	[Register ("ShopViewController"), DesignTimeVisible (true)]
	public class ShopViewController : UIViewController
	{
		public ShopViewController (IntPtr handle) : base (handle)
		{
		}

		[Export ("accent"), Browsable (true)]
		public UIColor Accent { get; set; }

		public override void AwakeFromNib ()
		{
			base.AwakeFromNib ();
			View.BackgroundColor = Accent;
		}
	}
}
