// Stand-in for the iOS SDK: UIControl and the controls built on it (button, slider, segmented control, page control,
// text field, date picker, stepper, switch); each stores what is set on it.
using System;
using System.Collections.Generic;
using CoreGraphics;
using Foundation;
using ObjCRuntime;

namespace UIKit {
	[Register ("UIControl", true)]
	public partial class UIControl : UIView {
		public UIControl ()
		{
		}

		public UIControl (CGRect frame) : base (frame)
		{
		}

		protected internal UIControl (IntPtr handle) : base (handle)
		{
		}

		[Export ("enabled")]
		public virtual bool Enabled { get; set; } = true;

		[Export ("selected")]
		public virtual bool Selected { get; set; }

		[Export ("highlighted")]
		public virtual bool Highlighted { get; set; }

		[Export ("contentHorizontalAlignment")]
		public virtual UIControlContentHorizontalAlignment HorizontalAlignment { get; set; }

		[Export ("contentVerticalAlignment")]
		public virtual UIControlContentVerticalAlignment VerticalAlignment { get; set; }

		[Export ("state")]
		public virtual UIControlState State {
			get {
				var state = UIControlState.Normal;
				if (!Enabled)
					state |= UIControlState.Disabled;
				if (Selected)
					state |= UIControlState.Selected;
				if (Highlighted)
					state |= UIControlState.Highlighted;
				return state;
			}
		}
	}

	[Register ("UIButton", true)]
	public partial class UIButton : UIControl {
		// Per control state; a state with no value of its own shows the Normal one, as on iOS.
		readonly Dictionary<UIControlState, string> titles = new Dictionary<UIControlState, string> ();
		readonly Dictionary<UIControlState, NSAttributedString> attributedTitles = new Dictionary<UIControlState, NSAttributedString> ();
		readonly Dictionary<UIControlState, UIColor> titleColors = new Dictionary<UIControlState, UIColor> ();
		readonly Dictionary<UIControlState, UIColor> titleShadowColors = new Dictionary<UIControlState, UIColor> ();
		readonly Dictionary<UIControlState, UIImage> images = new Dictionary<UIControlState, UIImage> ();
		readonly Dictionary<UIControlState, UIImage> backgroundImages = new Dictionary<UIControlState, UIImage> ();

		UILabel titleLabel;
		UIImageView imageView;

		public UIButton ()
		{
			InitButton ();
		}

		public UIButton (CGRect frame) : base (frame)
		{
			InitButton ();
		}

		public UIButton (UIButtonType type)
		{
			InitButton ();
			ButtonType = type;
		}

		protected internal UIButton (IntPtr handle) : base (handle)
		{
			InitButton ();
			lock (pendingTypes) {
				UIButtonType type;
				if (pendingTypes.TryGetValue (handle, out type)) {
					ButtonType = type;
					pendingTypes.Remove (handle);
				}
			}
		}

		void InitButton ()
		{
			imageView = new UIImageView ();
			titleLabel = new UILabel ();
			AddSubview (imageView);
			AddSubview (titleLabel);
		}

		public static UIButton FromType (UIButtonType type)
		{
			return new UIButton (type);
		}

		// Button types of handles that "buttonWithType:" made and no instance has taken yet.
		static readonly Dictionary<IntPtr, UIButtonType> pendingTypes = new Dictionary<IntPtr, UIButtonType> ();

		// The native class method: it allocates a button whose managed instance comes later, through the
		// handle constructor of the receiving class (a custom subclass, for custom classes).
		[Export ("buttonWithType:")]
		static IntPtr ButtonWithType (UIButtonType type)
		{
			var handle = Runtime.Alloc (typeof (UIButton));
			lock (pendingTypes)
				pendingTypes [handle] = type;
			return handle;
		}

		[Export ("buttonType")]
		public virtual UIButtonType ButtonType { get; private set; }

		[Export ("titleLabel")]
		public virtual UILabel TitleLabel {
			get { return titleLabel; }
		}

		[Export ("imageView")]
		public virtual UIImageView ImageView {
			get { return imageView; }
		}

		[Export ("font")]
		public virtual UIFont Font {
			get { return titleLabel.Font; }
			set { titleLabel.Font = value; }
		}

		[Export ("lineBreakMode")]
		public virtual UILineBreakMode LineBreakMode {
			get { return titleLabel.LineBreakMode; }
			set { titleLabel.LineBreakMode = value; }
		}

		[Export ("contentEdgeInsets")]
		public virtual UIEdgeInsets ContentEdgeInsets { get; set; }

		[Export ("titleEdgeInsets")]
		public virtual UIEdgeInsets TitleEdgeInsets { get; set; }

		[Export ("imageEdgeInsets")]
		public virtual UIEdgeInsets ImageEdgeInsets { get; set; }

		[Export ("showsTouchWhenHighlighted")]
		public virtual bool ShowsTouchWhenHighlighted { get; set; }

		[Export ("adjustsImageWhenHighlighted")]
		public virtual bool AdjustsImageWhenHighlighted { get; set; } = true;

		[Export ("adjustsImageWhenDisabled")]
		public virtual bool AdjustsImageWhenDisabled { get; set; } = true;

		static T ForState<T> (Dictionary<UIControlState, T> values, UIControlState state) where T : class
		{
			T value;
			if (values.TryGetValue (state, out value) || values.TryGetValue (UIControlState.Normal, out value))
				return value;
			return null;
		}

		void Set<T> (Dictionary<UIControlState, T> values, T value, UIControlState state) where T : class
		{
			if (value == null)
				values.Remove (state);
			else
				values [state] = value;
			ShowState ();
		}

		// The title label and image view show what belongs to the current state.
		void ShowState ()
		{
			var state = State;
			titleLabel.Text = ForState (titles, state);
			titleLabel.AttributedText = ForState (attributedTitles, state);
			titleLabel.TextColor = ForState (titleColors, state);
			titleLabel.ShadowColor = ForState (titleShadowColors, state);
			imageView.Image = ForState (images, state);
		}

		[Export ("setTitle:forState:")]
		public virtual void SetTitle (string title, UIControlState forState)
		{
			Set (titles, title, forState);
		}

		[Export ("setAttributedTitle:forState:")]
		public virtual void SetAttributedTitle (NSAttributedString title, UIControlState state)
		{
			Set (attributedTitles, title, state);
		}

		[Export ("setTitleColor:forState:")]
		public virtual void SetTitleColor (UIColor color, UIControlState forState)
		{
			Set (titleColors, color, forState);
		}

		[Export ("setTitleShadowColor:forState:")]
		public virtual void SetTitleShadowColor (UIColor color, UIControlState forState)
		{
			Set (titleShadowColors, color, forState);
		}

		[Export ("setImage:forState:")]
		public virtual void SetImage (UIImage image, UIControlState forState)
		{
			Set (images, image, forState);
		}

		[Export ("setBackgroundImage:forState:")]
		public virtual void SetBackgroundImage (UIImage image, UIControlState forState)
		{
			Set (backgroundImages, image, forState);
		}

		[Export ("titleForState:")]
		public virtual string Title (UIControlState state)
		{
			return ForState (titles, state);
		}

		[Export ("titleColorForState:")]
		public virtual UIColor TitleColor (UIControlState state)
		{
			return ForState (titleColors, state);
		}

		[Export ("titleShadowColorForState:")]
		public virtual UIColor TitleShadowColor (UIControlState state)
		{
			return ForState (titleShadowColors, state);
		}

		[Export ("imageForState:")]
		public virtual UIImage ImageForState (UIControlState state)
		{
			return ForState (images, state);
		}

		[Export ("backgroundImageForState:")]
		public virtual UIImage BackgroundImageForState (UIControlState state)
		{
			return ForState (backgroundImages, state);
		}
	}

	[Register ("UISlider", true)]
	public partial class UISlider : UIControl {
		public UISlider ()
		{
		}

		public UISlider (CGRect frame) : base (frame)
		{
		}

		protected internal UISlider (IntPtr handle) : base (handle)
		{
		}

		float value;
		float minValue;
		float maxValue = 1;

		// As on iOS, the value stays within the range, and changing the range moves the value into it.
		[Export ("value")]
		public virtual float Value {
			get { return value; }
			set { this.value = Math.Min (Math.Max (value, minValue), maxValue); }
		}

		[Export ("minimumValue")]
		public virtual float MinValue {
			get { return minValue; }
			set {
				minValue = value;
				if (maxValue < minValue)
					maxValue = minValue;
				Value = this.value;
			}
		}

		[Export ("maximumValue")]
		public virtual float MaxValue {
			get { return maxValue; }
			set {
				maxValue = value;
				if (minValue > maxValue)
					minValue = maxValue;
				Value = this.value;
			}
		}

		[Export ("minimumValueImage")]
		public virtual UIImage MinValueImage { get; set; }

		[Export ("maximumValueImage")]
		public virtual UIImage MaxValueImage { get; set; }

		[Export ("continuous")]
		public virtual bool Continuous { get; set; } = true;

		[Export ("minimumTrackTintColor")]
		public virtual UIColor MinimumTrackTintColor { get; set; }

		[Export ("maximumTrackTintColor")]
		public virtual UIColor MaximumTrackTintColor { get; set; }

		[Export ("thumbTintColor")]
		public virtual UIColor ThumbTintColor { get; set; }
	}

	[Register ("UIPageControl", true)]
	public partial class UIPageControl : UIControl {
		public UIPageControl ()
		{
		}

		public UIPageControl (CGRect frame) : base (frame)
		{
		}

		protected internal UIPageControl (IntPtr handle) : base (handle)
		{
		}

		nint currentPage;
		nint pages;

		// As on iOS, the current page stays between 0 and the last page.
		[Export ("currentPage")]
		public virtual nint CurrentPage {
			get { return currentPage; }
			set { currentPage = (nint) Math.Max (0, Math.Min ((long) value, (long) pages - 1)); }
		}

		[Export ("numberOfPages")]
		public virtual nint Pages {
			get { return pages; }
			set {
				pages = (nint) Math.Max (0, (long) value);
				CurrentPage = currentPage;
			}
		}

		[Export ("hidesForSinglePage")]
		public virtual bool HidesForSinglePage { get; set; }

		[Export ("pageIndicatorTintColor")]
		public virtual UIColor PageIndicatorTintColor { get; set; }

		[Export ("currentPageIndicatorTintColor")]
		public virtual UIColor CurrentPageIndicatorTintColor { get; set; }
	}

	[Register ("UITextField", true)]
	public partial class UITextField : UIControl {
		public UITextField ()
		{
		}

		public UITextField (CGRect frame) : base (frame)
		{
		}

		protected internal UITextField (IntPtr handle) : base (handle)
		{
		}

		[Export ("text")]
		public virtual string Text { get; set; }

		[Export ("placeholder")]
		public virtual string Placeholder { get; set; }

		[Export ("font")]
		public virtual UIFont Font { get; set; }

		[Export ("textColor")]
		public virtual UIColor TextColor { get; set; }

		[Export ("textAlignment")]
		public virtual UITextAlignment TextAlignment { get; set; }

		[Export ("borderStyle")]
		public virtual UITextBorderStyle BorderStyle { get; set; }

		[Export ("adjustsFontSizeToFitWidth")]
		public virtual bool AdjustsFontSizeToFitWidth { get; set; }

		[Export ("minimumFontSize")]
		public virtual nfloat MinimumFontSize { get; set; }

		[Export ("clearButtonMode")]
		public virtual UITextFieldViewMode ClearButtonMode { get; set; }

		[Export ("autocapitalizationType")]
		public virtual UITextAutocapitalizationType AutocapitalizationType { get; set; }

		[Export ("autocorrectionType")]
		public virtual UITextAutocorrectionType AutocorrectionType { get; set; }

		[Export ("keyboardType")]
		public virtual UIKeyboardType KeyboardType { get; set; }

		[Export ("secureTextEntry")]
		public virtual bool SecureTextEntry { get; set; }
	}

	[Register ("UIDatePicker", true)]
	public partial class UIDatePicker : UIControl {
		public UIDatePicker ()
		{
		}

		public UIDatePicker (CGRect frame) : base (frame)
		{
		}

		protected internal UIDatePicker (IntPtr handle) : base (handle)
		{
		}

		[Export ("datePickerMode")]
		public virtual UIDatePickerMode Mode { get; set; } = UIDatePickerMode.DateAndTime;

		[Export ("date")]
		public virtual NSDate Date { get; set; }

		[Export ("minimumDate")]
		public virtual NSDate MinimumDate { get; set; }

		[Export ("maximumDate")]
		public virtual NSDate MaximumDate { get; set; }

		[Export ("locale")]
		public virtual NSLocale Locale { get; set; }

		[Export ("minuteInterval")]
		public virtual nint MinuteInterval { get; set; } = 1;

		[Export ("countDownDuration")]
		public virtual double CountDownDuration { get; set; }
	}

	[Register ("UIStepper", true)]
	public partial class UIStepper : UIControl {
		public UIStepper ()
		{
		}

		public UIStepper (CGRect frame) : base (frame)
		{
		}

		protected internal UIStepper (IntPtr handle) : base (handle)
		{
		}

		[Export ("value")]
		public virtual double Value { get; set; }

		[Export ("minimumValue")]
		public virtual double MinimumValue { get; set; }

		[Export ("maximumValue")]
		public virtual double MaximumValue { get; set; } = 100;

		[Export ("stepValue")]
		public virtual double StepValue { get; set; } = 1;

		[Export ("continuous")]
		public virtual bool Continuous { get; set; } = true;

		[Export ("autorepeat")]
		public virtual bool AutoRepeat { get; set; } = true;

		[Export ("wraps")]
		public virtual bool Wraps { get; set; }
	}

	[Register ("UISwitch", true)]
	public partial class UISwitch : UIControl {
		public UISwitch ()
		{
		}

		public UISwitch (CGRect frame) : base (frame)
		{
		}

		protected internal UISwitch (IntPtr handle) : base (handle)
		{
		}

		[Export ("on")]
		public virtual bool On { get; set; }

		[Export ("onTintColor")]
		public virtual UIColor OnTintColor { get; set; }

		[Export ("thumbTintColor")]
		public virtual UIColor ThumbTintColor { get; set; }
	}
}
