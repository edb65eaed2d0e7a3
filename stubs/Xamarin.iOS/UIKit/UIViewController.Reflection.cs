// Stand-in for the iOS SDK: UIViewController properties that the storyboard parser sets by name from controller attributes.
using System;
using Foundation;

namespace UIKit {
	public enum UIModalPresentationStyle : long {
		FullScreen = 0,
		PageSheet,
		FormSheet,
		CurrentContext,
		Custom,
		OverFullScreen,
		OverCurrentContext,
		Popover,
		None = -1,
	}

	public enum UIModalTransitionStyle : long {
		CoverVertical = 0,
		FlipHorizontal,
		CrossDissolve,
		PartialCurl,
	}

	public partial class UIViewController {
		[Export ("hidesBottomBarWhenPushed")]
		public virtual bool HidesBottomBarWhenPushed { get; set; }

		[Export ("automaticallyAdjustsScrollViewInsets")]
		public virtual bool AutomaticallyAdjustsScrollViewInsets { get; set; } = true;

		[Export ("extendedLayoutIncludesOpaqueBars")]
		public virtual bool ExtendedLayoutIncludesOpaqueBars { get; set; }

		[Export ("definesPresentationContext")]
		public virtual bool DefinesPresentationContext { get; set; }

		[Export ("providesPresentationContextTransitionStyle")]
		public virtual bool ProvidesPresentationContextTransitionStyle { get; set; }

		[Export ("modalPresentationStyle")]
		public virtual UIModalPresentationStyle ModalPresentationStyle { get; set; }

		[Export ("modalTransitionStyle")]
		public virtual UIModalTransitionStyle ModalTransitionStyle { get; set; }

		[Export ("restorationIdentifier")]
		public virtual string RestorationIdentifier { get; set; }
	}
}
