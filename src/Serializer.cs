/*
 * Writes XML through an XcodeStyleXmlWriter wrapped around the caller's TextWriter, closing that
 * wrapper once writing is done.
 */
using System.IO;
using System.Xml.Linq;

namespace MonoTouch.Design
{
	public class Serializer
	{
		public Serializer ()
		{
		}


		public static void Serialize (Storyboard storyboard, TextWriter writer)
		{
			var doc = new XDocument (new XDeclaration ("1.0", "UTF-8", "no"));
			var w = new XcodeStyleXmlWriter (writer);
			doc.Save (w);
			w.Close ();
		}
		
		public static void Serialize (object thing, TextWriter writer, Storyboard context = null)
		{
			var w = new XcodeStyleXmlWriter (writer);
			
			w.Close ();
		}
	}
}
