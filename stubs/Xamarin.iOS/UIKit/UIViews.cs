// Stand-in for the iOS SDK: plain UIKit views (activity indicator, progress, picker, text view, search bar, web view,
// visual effect view) and the visual effects; each stores what is set on it.
using System;
using CoreGraphics;
using Foundation;

namespace UIKit {
	[Register ("UIActivityIndicatorView", true)]
	public partial class UIActivityIndicatorView : UIView {
		public UIActivityIndicatorView ()
		{
		}

		public UIActivityIndicatorView (CGRect frame) : base (frame)
		{
		}

		public UIActivityIndicatorView (UIActivityIndicatorViewStyle style)
		{
			ActivityIndicatorViewStyle = style;
		}

		protected internal UIActivityIndicatorView (IntPtr handle) : base (handle)
		{
		}

		[Export ("activityIndicatorViewStyle")]
		public virtual UIActivityIndicatorViewStyle ActivityIndicatorViewStyle { get; set; } = UIActivityIndicatorViewStyle.White;

		[Export ("hidesWhenStopped")]
		public virtual bool HidesWhenStopped { get; set; } = true;

		[Export ("color")]
		public virtual UIColor Color { get; set; }

		[Export ("isAnimating")]
		public virtual bool IsAnimating { get; private set; }

		[Export ("startAnimating")]
		public virtual void StartAnimating ()
		{
			IsAnimating = true;
			if (HidesWhenStopped)
				Hidden = false;
		}

		[Export ("stopAnimating")]
		public virtual void StopAnimating ()
		{
			IsAnimating = false;
			if (HidesWhenStopped)
				Hidden = true;
		}
	}

	[Register ("UIProgressView", true)]
	public partial class UIProgressView : UIView {
		public UIProgressView ()
		{
		}

		public UIProgressView (CGRect frame) : base (frame)
		{
		}

		public UIProgressView (UIProgressViewStyle style)
		{
			Style = style;
		}

		protected internal UIProgressView (IntPtr handle) : base (handle)
		{
		}

		[Export ("progressViewStyle")]
		public virtual UIProgressViewStyle Style { get; set; }

		float progress;

		// As on iOS, progress stays between 0 and 1.
		[Export ("progress")]
		public virtual float Progress {
			get { return progress; }
			set { progress = Math.Min (Math.Max (value, 0), 1); }
		}

		[Export ("progressTintColor")]
		public virtual UIColor ProgressTintColor { get; set; }

		[Export ("trackTintColor")]
		public virtual UIColor TrackTintColor { get; set; }
	}

	[Register ("UIPickerView", true)]
	public partial class UIPickerView : UIView {
		nint [] selectedRows = new nint [0];

		public UIPickerView ()
		{
		}

		public UIPickerView (CGRect frame) : base (frame)
		{
		}

		protected internal UIPickerView (IntPtr handle) : base (handle)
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

		[Export ("numberOfComponents")]
		public virtual nint NumberOfComponents {
			get { return selectedRows.Length; }
		}

		[Export ("selectRow:inComponent:animated:")]
		public virtual void Select (nint row, nint component, bool animated)
		{
			selectedRows [(int) component] = row;
		}

		[Export ("selectedRowInComponent:")]
		public virtual nint SelectedRowInComponent (nint component)
		{
			return selectedRows [(int) component];
		}
	}

	[Register ("UIPickerViewModel")]
	public partial class UIPickerViewModel : NSObject {
		public UIPickerViewModel ()
		{
		}

		protected UIPickerViewModel (IntPtr handle) : base (handle)
		{
		}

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

		public UITextView (CGRect frame) : base (frame)
		{
		}

		protected internal UITextView (IntPtr handle) : base (handle)
		{
		}

		[Export ("text")]
		public virtual string Text { get; set; }

		[Export ("attributedText")]
		public virtual NSAttributedString AttributedText { get; set; }

		[Export ("font")]
		public virtual UIFont Font { get; set; }

		[Export ("textColor")]
		public virtual UIColor TextColor { get; set; }

		[Export ("textAlignment")]
		public virtual UITextAlignment TextAlignment { get; set; }

		[Export ("editable")]
		public virtual bool Editable { get; set; } = true;

		[Export ("selectable")]
		public virtual bool Selectable { get; set; } = true;

		[Export ("dataDetectorTypes")]
		public virtual UIDataDetectorType DataDetectorTypes { get; set; }
	}

	[Register ("UISearchBar", true)]
	public partial class UISearchBar : UIView {
		public UISearchBar ()
		{
		}

		public UISearchBar (CGRect frame) : base (frame)
		{
		}

		protected internal UISearchBar (IntPtr handle) : base (handle)
		{
		}

		[Export ("scopeButtonTitles")]
		public virtual string [] ScopeButtonTitles { get; set; }

		[Export ("text")]
		public virtual string Text { get; set; }

		[Export ("placeholder")]
		public virtual string Placeholder { get; set; }

		[Export ("prompt")]
		public virtual string Prompt { get; set; }

		[Export ("barStyle")]
		public virtual UIBarStyle BarStyle { get; set; }

		[Export ("barTintColor")]
		public virtual UIColor BarTintColor { get; set; }

		[Export ("translucent")]
		public virtual bool Translucent { get; set; } = true;

		[Export ("showsCancelButton")]
		public virtual bool ShowsCancelButton { get; set; }

		[Export ("showsScopeBar")]
		public virtual bool ShowsScopeBar { get; set; }
	}

	[Register ("UIWebView", true)]
	public partial class UIWebView : UIView {
		public UIWebView ()
		{
		}

		public UIWebView (CGRect frame) : base (frame)
		{
		}

		protected internal UIWebView (IntPtr handle) : base (handle)
		{
		}

		[Export ("scalesPageToFit")]
		public virtual bool ScalesPageToFit { get; set; }
	}

	[Register ("UIVisualEffect", true)]
	public partial class UIVisualEffect : NSObject {
		public UIVisualEffect ()
		{
		}

		protected UIVisualEffect (IntPtr handle) : base (handle)
		{
		}
	}

	[Register ("UIBlurEffect", true)]
	public partial class UIBlurEffect : UIVisualEffect {
		public UIBlurEffect ()
		{
		}

		protected UIBlurEffect (IntPtr handle) : base (handle)
		{
		}

		public UIBlurEffectStyle Style { get; private set; }

		[Export ("effectWithStyle:")]
		public static UIBlurEffect FromStyle (UIBlurEffectStyle style)
		{
			return new UIBlurEffect { Style = style };
		}
	}

	[Register ("UIVisualEffectView", true)]
	public partial class UIVisualEffectView : UIView {
		UIView contentView;

		public UIVisualEffectView ()
		{
			InitEffectView ();
		}

		public UIVisualEffectView (UIVisualEffect effect)
		{
			InitEffectView ();
			Effect = effect;
		}

		public UIVisualEffectView (CGRect frame) : base (frame)
		{
			InitEffectView ();
		}

		protected internal UIVisualEffectView (IntPtr handle) : base (handle)
		{
			InitEffectView ();
		}

		void InitEffectView ()
		{
			contentView = new UIView (Bounds);
			contentView.AutoresizingMask = UIViewAutoresizing.FlexibleDimensions;
			AddSubview (contentView);
		}

		[Export ("effect")]
		public virtual UIVisualEffect Effect { get; set; }

		[Export ("contentView")]
		public virtual UIView ContentView {
			get { return contentView; }
		}

		public override void LayoutSubviews ()
		{
			base.LayoutSubviews ();
			contentView.Frame = Bounds;
		}
	}
}
