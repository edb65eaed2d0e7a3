using System;
using System.ComponentModel;
using Foundation;
using UIKit;

namespace UserAssembly
{
	/// <summary>
	/// A custom view for the designer: once awake, the colour set on it in the document fills it and its picture.
	/// </summary>
	[Register ("MyView"), DesignTimeVisible (true)]
	public class MyView : UIView
	{
		public MyView (IntPtr handle) : base (handle)
		{
		}

		[Export ("fill"), Browsable (true)]
		public UIColor Fill { get; set; }

		[Export ("picture")]
		public UIImageView Picture { get; set; }

		public override void AwakeFromNib ()
		{
			base.AwakeFromNib ();
			BackgroundColor = Fill;
			Picture.BackgroundColor = Fill;
		}
	}
}
