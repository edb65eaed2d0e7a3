using System;
using System.Globalization;
using System.Linq;

namespace MonoTouch.Design
{
	/// <summary>
	/// A constraint attribute. The margin variants of the document ("leadingMargin",
	/// "centerXWithinMargins", …) are the base attribute combined with its AlignAll flag, so the
	/// plain values stay below 0x100 and every combination is distinct.
	/// </summary>
	[Flags]
	public enum LayoutAttribute
	{
		NotAnAttribute = 0,
		Left = 1,
		Right = 2,
		Top = 3,
		Bottom = 4,
		Leading = 5,
		Trailing = 6,
		Width = 7,
		Height = 8,
		CenterX = 9,
		CenterY = 10,
		Baseline = 11,
		FirstBaseline = 12,

		AlignAllLeft = 1 << 8,
		AlignAllRight = 1 << 9,
		AlignAllTop = 1 << 10,
		AlignAllBottom = 1 << 11,
		AlignAllLeading = 1 << 12,
		AlignAllTrailing = 1 << 13,
		AlignAllCenterX = 1 << 14,
		AlignAllCenterY = 1 << 15,
	}

	/// <summary>
	/// Same values as NSLayoutRelation.
	/// </summary>
	public enum LayoutRelation
	{
		LessThanOrEqual = -1,
		Equal = 0,
		GreaterThanOrEqual = 1,
	}

	/// <summary>
	/// Layout variables of a view. Width and Height are the bounds variables under the names the
	/// designer uses.
	/// </summary>
	[Flags]
	public enum ConstraintTypeFlags
	{
		MinX = 1,
		MinY = 2,
		BoundsWidth = 4,
		BoundsHeight = 8,
		Width = BoundsWidth,
		Height = BoundsHeight,
	}

	/// <summary>
	/// A &lt;constraint&gt; element. Its Parent is the view whose &lt;constraints&gt; list holds
	/// it; a constraint without firstItem applies to that view.
	/// </summary>
	[Serializable]
	public class Constraint : ModelObject
	{
		[NonSerialized]
		object proxiedObject;
		bool? installed;

		public object ProxiedObject {
			get { return proxiedObject; }
			set { proxiedObject = value; }
		}

		public bool IsConflicting { get; set; }

		public string FirstItem { get; private set; }
		public string SecondItem { get; private set; }
		public LayoutAttribute FirstAttribute { get; private set; }
		public LayoutAttribute SecondAttribute { get; private set; }
		public LayoutRelation Relation { get; private set; }
		public float Multiplier { get; private set; } = 1;
		public float Constant { get; private set; }

		public ProxiedView ParentView {
			get { return Parent as ProxiedView; }
		}

		/// <summary>
		/// Whether the holding view's variations install the constraint for the current size class.
		/// </summary>
		public bool Installed {
			get { return installed ?? ProxiedView.IsInstalled (ParentView?.Element, "constraints", Id, CurrentSizeClass); }
		}

		/// <summary>
		/// The id of the view the constraint's first item stands for.
		/// </summary>
		internal string FirstItemOrHolder {
			get { return string.IsNullOrEmpty (FirstItem) ? ParentView?.Id : FirstItem; }
		}

		public static bool HasConstraintsAffecting (ProxiedView view)
		{
			return view != null && view.GetSupportingConstraints ().Any (c => c.Installed);
		}

		protected override void OnElementChanged ()
		{
			var xml = Element;
			FirstItem = xml.AttributeOrDefault ("firstItem");
			SecondItem = xml.AttributeOrDefault ("secondItem");
			FirstAttribute = ParseAttribute (xml.AttributeOrDefault ("firstAttribute"));
			SecondAttribute = ParseAttribute (xml.AttributeOrDefault ("secondAttribute"));
			switch (xml.AttributeOrDefault ("relation")) {
			case "lessThanOrEqual": Relation = LayoutRelation.LessThanOrEqual; break;
			case "greaterThanOrEqual": Relation = LayoutRelation.GreaterThanOrEqual; break;
			default: Relation = LayoutRelation.Equal; break;
			}
			Multiplier = ParseMultiplier (xml.AttributeOrDefault ("multiplier"));
			Constant = xml.AttributeOrDefault ("constant", 0f);
		}

		protected override void KeepElementValues ()
		{
			base.KeepElementValues ();
			installed = Installed;
		}

		/// <summary>
		/// "2" or a ratio such as "16:9".
		/// </summary>
		static float ParseMultiplier (string value)
		{
			if (string.IsNullOrEmpty (value))
				return 1;
			var parts = value.Split (':');
			float a, b;
			if (parts.Length == 2 && float.TryParse (parts [0], NumberStyles.Float, CultureInfo.InvariantCulture, out a)
			    && float.TryParse (parts [1], NumberStyles.Float, CultureInfo.InvariantCulture, out b) && b != 0)
				return a / b;
			return float.TryParse (value, NumberStyles.Float, CultureInfo.InvariantCulture, out a) ? a : 1;
		}

		internal static LayoutAttribute ParseAttribute (string value)
		{
			switch (value) {
			case "left": return LayoutAttribute.Left;
			case "right": return LayoutAttribute.Right;
			case "top": return LayoutAttribute.Top;
			case "bottom": return LayoutAttribute.Bottom;
			case "leading": return LayoutAttribute.Leading;
			case "trailing": return LayoutAttribute.Trailing;
			case "width": return LayoutAttribute.Width;
			case "height": return LayoutAttribute.Height;
			case "centerX": return LayoutAttribute.CenterX;
			case "centerY": return LayoutAttribute.CenterY;
			case "baseline":
			case "lastBaseline": return LayoutAttribute.Baseline;
			case "firstBaseline": return LayoutAttribute.FirstBaseline;
			case "leftMargin": return LayoutAttribute.AlignAllLeft | LayoutAttribute.Left;
			case "rightMargin": return LayoutAttribute.AlignAllRight | LayoutAttribute.Right;
			case "topMargin": return LayoutAttribute.AlignAllTop | LayoutAttribute.Top;
			case "bottomMargin": return LayoutAttribute.AlignAllBottom | LayoutAttribute.Bottom;
			case "leadingMargin": return LayoutAttribute.AlignAllLeading | LayoutAttribute.Leading;
			case "trailingMargin": return LayoutAttribute.AlignAllTrailing | LayoutAttribute.Trailing;
			case "centerXWithinMargins": return LayoutAttribute.AlignAllCenterX | LayoutAttribute.CenterX;
			case "centerYWithinMargins": return LayoutAttribute.AlignAllCenterY | LayoutAttribute.CenterY;
			default: return LayoutAttribute.NotAnAttribute;
			}
		}
	}
}
