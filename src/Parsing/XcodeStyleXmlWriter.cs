using System;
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
	public class XcodeStyleXmlWriter : XmlWriter
	{
		readonly TextWriter output;
		readonly StringBuilder buffer = new StringBuilder ();
		readonly XmlWriter inner;
		string declaration;
		int depth;
		bool closed;

		public XcodeStyleXmlWriter (TextWriter output)
		{
			this.output = output;
			inner = XmlWriter.Create (new StringWriter (buffer), new XmlWriterSettings {
				Indent = true,
				IndentChars = "    ",
				NewLineChars = "\n",
				NewLineHandling = NewLineHandling.Replace,
				OmitXmlDeclaration = true,
				ConformanceLevel = ConformanceLevel.Fragment,
			});
		}

		public override void Close ()
		{
			if (closed)
				return;
			closed = true;
			inner.Close ();
			var body = buffer.ToString ().Replace (" />", "/>");
			if (declaration != null) {
				output.Write (declaration);
				output.Write ("\n");
			}
			output.Write (body);
			if (body.Length > 0)
				output.Write ("\n");
			output.Flush ();
		}

		protected override void Dispose (bool disposing)
		{
			if (disposing)
				Close ();
			base.Dispose (disposing);
		}

		public override WriteState WriteState {
			get { return inner.WriteState; }
		}

		public override void Flush ()
		{
			inner.Flush ();
		}

		public override string LookupPrefix (string ns)
		{
			return inner.LookupPrefix (ns);
		}

		public override void WriteBase64 (byte[] buffer, int index, int count)
		{
			inner.WriteBase64 (buffer, index, count);
		}

		public override void WriteCData (string text)
		{
			inner.WriteCData (text);
		}

		public override void WriteCharEntity (char ch)
		{
			inner.WriteCharEntity (ch);
		}

		public override void WriteChars (char[] buffer, int index, int count)
		{
			inner.WriteChars (buffer, index, count);
		}

		public override void WriteComment (string text)
		{
			inner.WriteComment (text);
		}

		public override void WriteDocType (string name, string pubid, string sysid, string subset)
		{
			inner.WriteDocType (name, pubid, sysid, subset);
		}

		public override void WriteEndAttribute ()
		{
			inner.WriteEndAttribute ();
		}

		public override void WriteEndDocument ()
		{
			while (depth > 0)
				WriteEndElement ();
		}

		public override void WriteEndElement ()
		{
			inner.WriteEndElement ();
			depth--;
		}

		public override void WriteEntityRef (string name)
		{
			inner.WriteEntityRef (name);
		}

		public override void WriteFullEndElement ()
		{
			inner.WriteFullEndElement ();
			depth--;
		}

		public override void WriteProcessingInstruction (string name, string text)
		{
			inner.WriteProcessingInstruction (name, text);
		}

		public override void WriteRaw (char[] buffer, int index, int count)
		{
			inner.WriteRaw (buffer, index, count);
		}

		public override void WriteRaw (string data)
		{
			inner.WriteRaw (data);
		}

		public override void WriteStartAttribute (string prefix, string localName, string ns)
		{
			inner.WriteStartAttribute (prefix, localName, ns);
		}

		/// <summary>
		/// The declaration is written apart from the body, so a document may also be saved
		/// without a root element.
		/// </summary>
		public override void WriteStartDocument ()
		{
			declaration = "<?xml version=\"1.0\" encoding=\"UTF-8\"?>";
		}

		public override void WriteStartDocument (bool standalone)
		{
			declaration = string.Format ("<?xml version=\"1.0\" encoding=\"UTF-8\" standalone=\"{0}\"?>", standalone ? "yes" : "no");
		}

		public override void WriteStartElement (string prefix, string localName, string ns)
		{
			inner.WriteStartElement (prefix, localName, ns);
			depth++;
		}

		public override void WriteString (string text)
		{
			inner.WriteString (text);
		}

		public override void WriteSurrogateCharEntity (char lowChar, char highChar)
		{
			inner.WriteSurrogateCharEntity (lowChar, highChar);
		}

		public override void WriteWhitespace (string ws)
		{
			inner.WriteWhitespace (ws);
		}
	}
}
