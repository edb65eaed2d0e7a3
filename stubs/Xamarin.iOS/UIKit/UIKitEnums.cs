// Stand-in for the iOS SDK: the UIKit enumerations, with the member names that storyboard XML values map onto.
using System;

namespace UIKit {
	[Flags]
	public enum UIControlState : ulong {
		Normal = 0,
		Highlighted = 1 << 0,
		Disabled = 1 << 1,
		Selected = 1 << 2,
		Focused = 1 << 3,
		Application = 0x00FF0000,
		Reserved = 0xFF000000,
	}

	[Flags]
	public enum UIViewAutoresizing : ulong {
		None = 0,
		FlexibleLeftMargin = 1 << 0,
		FlexibleWidth = 1 << 1,
		FlexibleRightMargin = 1 << 2,
		FlexibleTopMargin = 1 << 3,
		FlexibleHeight = 1 << 4,
		FlexibleBottomMargin = 1 << 5,
		FlexibleMargins = FlexibleLeftMargin | FlexibleTopMargin | FlexibleRightMargin | FlexibleBottomMargin,
		FlexibleDimensions = FlexibleHeight | FlexibleWidth,
		All = FlexibleMargins | FlexibleDimensions,
	}

	public enum UIViewContentMode : long {
		ScaleToFill,
		ScaleAspectFit,
		ScaleAspectFill,
		Redraw,
		Center,
		Top,
		Bottom,
		Left,
		Right,
		TopLeft,
		TopRight,
		BottomLeft,
		BottomRight,
	}

	public enum UIKeyboardType : long {
		Default,
		ASCIICapable,
		Alphabet = ASCIICapable,
		NumbersAndPunctuation,
		Url,
		NumberPad,
		PhonePad,
		NamePhonePad,
		EmailAddress,
		DecimalPad,
		Twitter,
		WebSearch,
		AsciiCapableNumberPad,
	}

	public enum UITableViewCellSeparatorStyle : long {
		None,
		SingleLine,
		SingleLineEtched,
		DoubleLineEtched,
	}

	// Each name has its own value: the XML maps (XmlEnumMapper) reverse these names by ToString, so two names
	// sharing a value would collide there.
	public enum UIStatusBarStyle : long {
		Default = 0,
		LightContent = 1,
		BlackOpaque = 2,
		/// <summary>
		/// UIKit gives BlackTranslucent the value 1, the same as LightContent, and gives 3 to
		/// DarkContent, which this stub lacks; here BlackTranslucent has 3 instead.
		/// </summary>
		BlackTranslucent = 3,
	}

	public enum UITableViewCellStyle : long {
		Default,
		Value1,
		Value2,
		Subtitle,
	}

	public enum UITableViewStyle : long {
		Plain,
		Grouped,
	}

	public enum UITableViewCellSelectionStyle : long {
		None,
		Blue,
		Gray,
		Default,
	}

	public enum UITableViewCellAccessory : long {
		None,
		DisclosureIndicator,
		DetailDisclosureButton,
		Checkmark,
		DetailButton,
	}

	public enum UILineBreakMode : long {
		WordWrap = 0,
		CharacterWrap,
		Clip,
		HeadTruncation,
		TailTruncation,
		MiddleTruncation,
	}

	public enum UITextAlignment : long {
		Left,
		Center,
		Right,
		Justified,
		Natural,
	}

	public enum UIBaselineAdjustment : long {
		AlignBaselines = 0,
		AlignCenters,
		None,
	}

	[Flags]
	public enum UIDataDetectorType : ulong {
		None = 0,
		PhoneNumber = 1 << 0,
		Link = 1 << 1,
		Address = 1 << 2,
		CalendarEvent = 1 << 3,
		ShipmentTrackingNumber = 1 << 4,
		FlightNumber = 1 << 5,
		LookupSuggestion = 1 << 6,
		All = ulong.MaxValue,
	}

	[Flags]
	public enum UIRectEdge : ulong {
		None = 0,
		Top = 1 << 0,
		Left = 1 << 1,
		Bottom = 1 << 2,
		Right = 1 << 3,
		All = Top | Left | Bottom | Right,
	}

	public enum UIButtonType : long {
		Custom = 0,
		System = 1,
		RoundedRect = System,
		DetailDisclosure,
		InfoLight,
		InfoDark,
		ContactAdd,
	}

	public enum UIBarButtonSystemItem : long {
		Done,
		Cancel,
		Edit,
		Save,
		Add,
		FlexibleSpace,
		FixedSpace,
		Compose,
		Reply,
		Action,
		Organize,
		Bookmarks,
		Search,
		Refresh,
		Stop,
		Camera,
		Trash,
		Play,
		Pause,
		Rewind,
		FastForward,
		Undo,
		Redo,
		PageCurl,
	}

	public enum UIBarButtonItemStyle : long {
		Plain,
		Bordered,
		Done,
	}

	public enum UITabBarSystemItem : long {
		More,
		Favorites,
		Featured,
		TopRated,
		Recents,
		Contacts,
		History,
		Bookmarks,
		Search,
		Downloads,
		MostRecent,
		MostViewed,
	}

	public enum UIBarStyle : long {
		Default,
		Black,
		BlackOpaque = 1,
		BlackTranslucent = 2,
	}

	public enum UIUserInterfaceIdiom : long {
		Unspecified = -1,
		Phone,
		Pad,
		TV,
		CarPlay,
	}

	public enum UIDeviceOrientation : long {
		Unknown,
		Portrait,
		PortraitUpsideDown,
		LandscapeLeft,
		LandscapeRight,
		FaceUp,
		FaceDown,
	}

	public enum UIInterfaceOrientation : long {
		Unknown = 0,
		Portrait = 1,
		PortraitUpsideDown = 2,
		LandscapeLeft = 4,
		LandscapeRight = 3,
	}

	public enum UIPageViewControllerTransitionStyle : long {
		PageCurl,
		Scroll,
	}

	public enum UIPageViewControllerNavigationOrientation : long {
		Horizontal,
		Vertical,
	}

	public enum UIPageViewControllerSpineLocation : long {
		None,
		Min,
		Mid,
		Max,
	}

	public enum UIPageViewControllerNavigationDirection : long {
		Forward,
		Reverse,
	}

	public enum UISplitViewControllerDisplayMode : long {
		Automatic,
		PrimaryHidden,
		AllVisible,
		PrimaryOverlay,
	}

	public enum UITextAutocapitalizationType : long {
		None,
		Words,
		Sentences,
		AllCharacters,
	}

	public enum UITextAutocorrectionType : long {
		Default,
		No,
		Yes,
	}

	public enum UITextBorderStyle : long {
		None,
		Line,
		Bezel,
		RoundedRect,
	}

	public enum UITextFieldViewMode : long {
		Never,
		WhileEditing,
		UnlessEditing,
		Always,
	}

	public enum UILayoutConstraintAxis : long {
		Horizontal,
		Vertical,
	}

	public enum UIStackViewAlignment : long {
		Fill,
		Leading,
		Top = Leading,
		FirstBaseline,
		Center,
		Trailing,
		Bottom = Trailing,
		LastBaseline,
	}

	public enum UIStackViewDistribution : long {
		Fill,
		FillEqually,
		FillProportionally,
		EqualSpacing,
		EqualCentering,
	}

	public enum UIDatePickerMode : long {
		Time,
		Date,
		DateAndTime,
		CountDownTimer,
	}

	public enum UIBlurEffectStyle : long {
		ExtraLight,
		Light,
		Dark,
		ExtraDark,
		Regular,
		Prominent,
	}

	public enum UIActivityIndicatorViewStyle : long {
		WhiteLarge,
		White,
		Gray,
	}

	public enum UIProgressViewStyle : long {
		Default,
		Bar,
	}

	public enum UISegmentedControlStyle : long {
		Plain,
		Bordered,
		Bar,
		Bezeled,
	}

	public enum UIControlContentHorizontalAlignment : long {
		Center,
		Left,
		Right,
		Fill,
		Leading,
		Trailing,
	}

	public enum UIControlContentVerticalAlignment : long {
		Center,
		Top,
		Bottom,
		Fill,
	}

	public enum UIScrollViewIndicatorStyle : long {
		Default,
		Black,
		White,
	}

	public enum UIScrollViewKeyboardDismissMode : long {
		None,
		OnDrag,
		Interactive,
	}

	public enum UICollectionViewScrollDirection : long {
		Vertical,
		Horizontal,
	}

	public enum UICollectionElementKindSection {
		Header,
		Footer,
	}

	[Flags]
	public enum UISwipeGestureRecognizerDirection : ulong {
		Right = 1 << 0,
		Left = 1 << 1,
		Up = 1 << 2,
		Down = 1 << 3,
	}

	public enum NSLayoutAttribute : long {
		NoAttribute = 0,
		Left = 1,
		Right,
		Top,
		Bottom,
		Leading,
		Trailing,
		Width,
		Height,
		CenterX,
		CenterY,
		Baseline,
		LastBaseline = Baseline,
		FirstBaseline,
		LeftMargin,
		RightMargin,
		TopMargin,
		BottomMargin,
		LeadingMargin,
		TrailingMargin,
		CenterXWithinMargins,
		CenterYWithinMargins,
	}

	public enum NSLayoutRelation : long {
		LessThanOrEqual = -1,
		Equal = 0,
		GreaterThanOrEqual = 1,
	}

	public enum NSWritingDirection : long {
		Natural = -1,
		LeftToRight = 0,
		RightToLeft = 1,
	}
}
