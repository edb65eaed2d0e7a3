// Stand-in for UIKit's UIEdgeInsets and UIOffset: plain value structs.
using System;

namespace UIKit {
	public partial struct UIEdgeInsets {
		public nfloat Top;
		public nfloat Left;
		public nfloat Bottom;
		public nfloat Right;

		public UIEdgeInsets (nfloat top, nfloat left, nfloat bottom, nfloat right)
		{
			Top = top;
			Left = left;
			Bottom = bottom;
			Right = right;
		}

		public override string ToString ()
		{
			return string.Format ("{{{0}, {1}, {2}, {3}}}", Top, Left, Bottom, Right);
		}
	}

	public partial struct UIOffset {
		public nfloat Horizontal;
		public nfloat Vertical;

		public UIOffset (nfloat horizontal, nfloat vertical)
		{
			Horizontal = horizontal;
			Vertical = vertical;
		}

		public override string ToString ()
		{
			return string.Format ("{{{0}, {1}}}", Horizontal, Vertical);
		}
	}
}
