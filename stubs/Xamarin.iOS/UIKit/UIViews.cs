// Stand-in for the iOS SDK: plain UIKit views (activity indicator, progress, picker, text view, search bar, web view,
// visual effect view) and the visual effects; each stores what is set on it.
using System;
using Foundation;

namespace UIKit {
	[Register ("UIActivityIndicatorView", true)]
	public partial class UIActivityIndicatorView : UIView {
		public UIActivityIndicatorView ()
		{
		}

		protected UIActivityIndicatorView (IntPtr handle) : base (handle)
		{
		}

		[Export ("hidesWhenStopped")]
		public virtual bool HidesWhenStopped { get; set; } = true;

		/// <summary>
		/// This only unhides the view and runs no animation.
		/// </summary>
		[Export ("startAnimating")]
		public virtual void StartAnimating ()
		{
			if (HidesWhenStopped)
				Hidden = false;
		}
	}

	[Register ("UIProgressView", true)]
	public partial class UIProgressView : UIView {
		public UIProgressView ()
		{
		}

		protected UIProgressView (IntPtr handle) : base (handle)
		{
		}
	}

	[Register ("UIPickerView", true)]
	public partial class UIPickerView : UIView {
		nint [] selectedRows = new nint [0];

		public UIPickerView ()
		{
		}

		protected UIPickerView (IntPtr handle) : base (handle)
		{
		}

		[Export ("showsSelectionIndicator")]
		public virtual bool ShowSelectionIndicator { get; set; }

		UIPickerViewModel model;

		// Setting the model reads how many components it has; each starts on row 0.
		public UIPickerViewModel Model {
			get { return model; }
			set {
				model = value;
				selectedRows = new nint [model == null ? 0 : (int) Math.Max (0, (long) model.GetComponentCount (this))];
			}
		}

		[Export ("selectRow:inComponent:animated:")]
		public virtual void Select (nint row, nint component, bool animated)
		{
			selectedRows [(int) component] = row;
		}
	}

	[Register ("UIPickerViewModel")]
	public partial class UIPickerViewModel : NSObject {
		[Export ("numberOfComponentsInPickerView:")]
		public virtual nint GetComponentCount (UIPickerView pickerView)
		{
			return 0;
		}

		[Export ("pickerView:numberOfRowsInComponent:")]
		public virtual nint GetRowsInComponent (UIPickerView pickerView, nint component)
		{
			return 0;
		}

		[Export ("pickerView:titleForRow:forComponent:")]
		public virtual string GetTitle (UIPickerView pickerView, nint row, nint component)
		{
			return null;
		}
	}

	[Register ("UITextView", true)]
	public partial class UITextView : UIScrollView {
		public UITextView ()
		{
		}

		protected UITextView (IntPtr handle) : base (handle)
		{
		}

		[Export ("font")]
		public virtual UIFont Font { get; set; }
	}

	[Register ("UISearchBar", true)]
	public partial class UISearchBar : UIView {
		public UISearchBar ()
		{
		}

		protected UISearchBar (IntPtr handle) : base (handle)
		{
		}

		[Export ("scopeButtonTitles")]
		public virtual string [] ScopeButtonTitles { get; set; }
	}

	[Register ("UIWebView", true)]
	public partial class UIWebView : UIView {
		public UIWebView ()
		{
		}

		protected UIWebView (IntPtr handle) : base (handle)
		{
		}
	}

	[Register ("UIVisualEffect", true)]
	public partial class UIVisualEffect : NSObject {
	}

	[Register ("UIBlurEffect", true)]
	public partial class UIBlurEffect : UIVisualEffect {
		/// <summary>
		/// The style argument is ignored here, while UIKit returns an effect of the given style.
		/// </summary>
		[Export ("effectWithStyle:")]
		public static UIBlurEffect FromStyle (UIBlurEffectStyle style)
		{
			return new UIBlurEffect ();
		}
	}

	[Register ("UIVisualEffectView", true)]
	public partial class UIVisualEffectView : UIView {
		public UIVisualEffectView ()
		{
		}

		/// <summary>
		/// The effect is not stored here, while UIKit's view keeps it as its Effect.
		/// </summary>
		public UIVisualEffectView (UIVisualEffect effect)
		{
		}
	}
}
