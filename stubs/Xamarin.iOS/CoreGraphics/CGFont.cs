// Stand-in for the iOS SDK: CGDataProvider and CGFont; a font's names come from the `name` table of its file.
using System;
using System.Text;
using ObjCRuntime;

namespace CoreGraphics {
	public partial class CGDataProvider : INativeObject {
		readonly IntPtr handle = Runtime.NewHandle ();

		public CGDataProvider (byte [] buffer, int offset, int count)
		{
			Data = new byte [count];
			Array.Copy (buffer, offset, Data, 0, count);
		}

		public IntPtr Handle => handle;

		internal byte [] Data { get; }
	}

	public partial class CGFont : INativeObject {
		readonly IntPtr handle = Runtime.NewHandle ();

		CGFont (string familyName, string fullName, string postScriptName)
		{
			FamilyName = familyName;
			FullName = fullName;
			PostScriptName = postScriptName;
		}

		public IntPtr Handle => handle;

		public string FullName { get; }

		public string PostScriptName { get; }

		internal string FamilyName { get; }

		// Null when the data is not a TrueType/OpenType font (or collection) with a readable name table.
		public static CGFont CreateFromProvider (CGDataProvider provider)
		{
			var data = provider.Data;
			try {
				int font = 0;
				if (Tag (data, 0) == "ttcf")
					font = (int) U32 (data, 12);
				int numTables = U16 (data, font + 4);
				for (int i = 0; i < numTables; i++) {
					int record = font + 12 + i * 16;
					if (Tag (data, record) == "name")
						return FromNameTable (data, (int) U32 (data, record + 8));
				}
			} catch (Exception e) when (e is IndexOutOfRangeException || e is ArgumentException) {
				// A table that points past the end of the data: not a font.
			}
			return null;
		}

		static CGFont FromNameTable (byte [] data, int table)
		{
			int count = U16 (data, table + 2);
			int strings = table + U16 (data, table + 4);
			// nameID -> (rank, text): the US English Windows (UTF-16BE) entry wins, then other Unicode ones, then Macintosh Roman.
			var found = new (int rank, string text) [26];
			for (int i = 0; i < count; i++) {
				int r = table + 6 + i * 12;
				int platform = U16 (data, r), encoding = U16 (data, r + 2), language = U16 (data, r + 4), nameId = U16 (data, r + 6);
				int length = U16 (data, r + 8), offset = U16 (data, r + 10);
				if (nameId >= found.Length)
					continue;
				int rank;
				string text;
				if (platform == 3 && (encoding == 1 || encoding == 10 || encoding == 0)) {
					rank = language == 0x409 ? 4 : 3;
					text = Encoding.BigEndianUnicode.GetString (data, strings + offset, length);
				} else if (platform == 0) {
					rank = 2;
					text = Encoding.BigEndianUnicode.GetString (data, strings + offset, length);
				} else if (platform == 1 && encoding == 0) {
					rank = language == 0 ? 1 : 0;
					text = Encoding.Latin1.GetString (data, strings + offset, length);
				} else {
					continue;
				}
				if (rank > found [nameId].rank || found [nameId].text == null)
					found [nameId] = (rank, text);
			}
			// Typographic family (16) before the legacy family (1).
			var family = found [16].text ?? found [1].text;
			var full = found [4].text ?? family;
			var postScript = found [6].text ?? full?.Replace (" ", "");
			if (family == null && full == null)
				return null;
			return new CGFont (family ?? full, full, postScript);
		}

		static string Tag (byte [] d, int o) => Encoding.ASCII.GetString (d, o, 4);
		static int U16 (byte [] d, int o) => (d [o] << 8) | d [o + 1];
		static uint U32 (byte [] d, int o) => ((uint) d [o] << 24) | ((uint) d [o + 1] << 16) | ((uint) d [o + 2] << 8) | d [o + 3];
	}
}
