// Stand-in for the iOS SDK: properties that the storyboard parser sets by name from the attributes of the documents it is given; they only store the value.
using System;

namespace UIKit {
	public partial class UIView {
		public virtual UIViewContentMode ContentMode { get; set; }

		public virtual bool UserInteractionEnabled { get; set; } = true;

		public virtual bool MultipleTouchEnabled { get; set; }
	}

	public partial class UIControl {
		public virtual UIControlContentHorizontalAlignment HorizontalAlignment { get; set; }

		public virtual UIControlContentVerticalAlignment VerticalAlignment { get; set; }
	}

	public partial class UIButton {
		public virtual UILineBreakMode LineBreakMode { get; set; } = UILineBreakMode.MiddleTruncation;
	}

	public partial class UILabel {
		public virtual UILineBreakMode LineBreakMode { get; set; } = UILineBreakMode.TailTruncation;

		public virtual UIBaselineAdjustment BaselineAdjustment { get; set; }

		public virtual UIColor HighlightedTextColor { get; set; }
	}

	public partial class UIScrollView {
		public virtual bool AlwaysBounceVertical { get; set; }
	}

	public partial class UITableView {
		public virtual UITableViewCellSeparatorStyle SeparatorStyle { get; set; } = UITableViewCellSeparatorStyle.SingleLine;
	}

	public partial class UITableViewCell {
		public virtual UITableViewCellSelectionStyle SelectionStyle { get; set; } = UITableViewCellSelectionStyle.Blue;

		public virtual nfloat IndentationWidth { get; set; } = 10;
	}
}
