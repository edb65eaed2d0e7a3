// Stand-in for the iOS SDK: UIControl and the controls built on it (button, slider, segmented control, page control,
// text field, date picker, stepper, switch); each stores what is set on it.
using System;
using System.Collections.Generic;
using Foundation;
using ObjCRuntime;

namespace UIKit {
	[Register ("UIControl", true)]
	public partial class UIControl : UIView {
		public UIControl ()
		{
		}

		protected internal UIControl (IntPtr handle) : base (handle)
		{
		}
	}

	[Register ("UIButton", true)]
	public partial class UIButton : UIControl {
		// Per control state; a state with no value of its own shows the Normal one, as on iOS.
		readonly Dictionary<UIControlState, string> titles = new Dictionary<UIControlState, string> ();
		readonly Dictionary<UIControlState, UIColor> titleColors = new Dictionary<UIControlState, UIColor> ();
		readonly Dictionary<UIControlState, UIColor> titleShadowColors = new Dictionary<UIControlState, UIColor> ();
		readonly Dictionary<UIControlState, UIImage> images = new Dictionary<UIControlState, UIImage> ();
		readonly Dictionary<UIControlState, UIImage> backgroundImages = new Dictionary<UIControlState, UIImage> ();

		public UIButton ()
		{
		}

		public UIButton (UIButtonType type)
		{
			ButtonType = type;
		}

		protected internal UIButton (IntPtr handle) : base (handle)
		{
			lock (pendingTypes) {
				UIButtonType type;
				if (pendingTypes.TryGetValue (handle, out type)) {
					ButtonType = type;
					pendingTypes.Remove (handle);
				}
			}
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

		static T ForState<T> (Dictionary<UIControlState, T> values, UIControlState state) where T : class
		{
			T value;
			if (values.TryGetValue (state, out value) || values.TryGetValue (UIControlState.Normal, out value))
				return value;
			return null;
		}

		static void Set<T> (Dictionary<UIControlState, T> values, T value, UIControlState state) where T : class
		{
			if (value == null)
				values.Remove (state);
			else
				values [state] = value;
		}

		[Export ("setTitle:forState:")]
		public virtual void SetTitle (string title, UIControlState forState)
		{
			Set (titles, title, forState);
		}

		// Nothing here reads an attributed title back, so it is not kept.
		[Export ("setAttributedTitle:forState:")]
		public virtual void SetAttributedTitle (NSAttributedString title, UIControlState state)
		{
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
		float value;
		float minValue;
		float maxValue = 1;

		public UISlider ()
		{
		}

		protected UISlider (IntPtr handle) : base (handle)
		{
		}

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
	}

	[Register ("UIPageControl", true)]
	public partial class UIPageControl : UIControl {
		nint currentPage;
		nint pages;

		public UIPageControl ()
		{
		}

		protected UIPageControl (IntPtr handle) : base (handle)
		{
		}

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
	}

	[Register ("UITextField", true)]
	public partial class UITextField : UIControl {
		public UITextField ()
		{
		}

		protected UITextField (IntPtr handle) : base (handle)
		{
		}

		[Export ("adjustsFontSizeToFitWidth")]
		public virtual bool AdjustsFontSizeToFitWidth { get; set; }

		[Export ("autocapitalizationType")]
		public virtual UITextAutocapitalizationType AutocapitalizationType { get; set; }
	}

	[Register ("UIDatePicker", true)]
	public partial class UIDatePicker : UIControl {
		public UIDatePicker ()
		{
		}

		protected UIDatePicker (IntPtr handle) : base (handle)
		{
		}

		[Export ("datePickerMode")]
		public virtual UIDatePickerMode Mode { get; set; } = UIDatePickerMode.DateAndTime;
	}

	[Register ("UIStepper", true)]
	public partial class UIStepper : UIControl {
		public UIStepper ()
		{
		}

		protected UIStepper (IntPtr handle) : base (handle)
		{
		}
	}

	[Register ("UISwitch", true)]
	public partial class UISwitch : UIControl {
		public UISwitch ()
		{
		}

		protected UISwitch (IntPtr handle) : base (handle)
		{
		}
	}
}
