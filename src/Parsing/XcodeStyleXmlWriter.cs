using System.IO;
using System.Text;
using System.Xml;

namespace MonoTouch.Design
{
	/// <summary>
	/// Writes XML the way Xcode saves Interface Builder documents: a UTF-8 declaration, four-space
	/// indentation, one element per line and empty elements closed as "&lt;name/&gt;". The text
	/// reaches the TextWriter when the writer is closed.
	/// </summary>
	public class XcodeStyleXmlWriter : XmlTextWriter
	{
		readonly TextWriter output;
		readonly StringWriter buffer;

		public XcodeStyleXmlWriter (TextWriter output) : this (output, new Utf8StringWriter ())
		{
		}

		XcodeStyleXmlWriter (TextWriter output, StringWriter buffer) : base (buffer)
		{
			this.output = output;
			this.buffer = buffer;
			Formatting = Formatting.Indented;
			Indentation = 4;
		}

		// A document may be saved without a root element.
		public override void WriteEndDocument ()
		{
			if (WriteState != WriteState.Prolog)
				base.WriteEndDocument ();
		}

		public override void Close ()
		{
			base.Close ();
			output.Write (buffer.ToString ().Replace (" />", "/>"));
			output.Write ("\n");
			output.Flush ();
		}

		// The declaration names the encoding of the text it is written to.
		class Utf8StringWriter : StringWriter
		{
			public override Encoding Encoding {
				get { return Encoding.UTF8; }
			}
		}
	}
}
