using System;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Net;
using System.Xml.Linq;

namespace MonoTouch.Design
{
	/// <summary>
	/// A form of Interface Builder document, recognised by its root element's name and its type
	/// and version attributes: the older "archive" form of xib and storyboard files, and the current
	/// "document" form. A document in an older form is upgraded by Xcode's ibtool.
	/// </summary>
	public abstract class FileFormat
	{
		internal const string XibType = "com.apple.InterfaceBuilder3.CocoaTouch.XIB";
		internal const string StoryboardType = "com.apple.InterfaceBuilder3.CocoaTouch.Storyboard.XIB";
		internal const string CurrentDocumentVersion = "3.0";

		static readonly FileFormat [] formats = {
			new XibDocumentFormat (),
			new StoryboardDocumentFormat (),
			new XibArchiveFormat (),
			new StoryboardArchiveFormat (),
		};

		readonly string rootName;
		readonly string documentType;
		readonly string extension;

		/// <param name="rootName">The name of the root element (archive or document).</param>
		/// <param name="documentType">The root element's type attribute.</param>
		/// <param name="extension">The file extension ibtool needs to tell a xib from a storyboard.</param>
		protected FileFormat (string rootName, string documentType, string extension)
		{
			this.rootName = rootName;
			this.documentType = documentType;
			this.extension = extension;
		}

		/// <summary>
		/// Whether this is the form the current Xcode writes, which needs no conversion; only it
		/// is told apart by its version too.
		/// </summary>
		bool IsCurrent {
			get { return rootName == "document"; }
		}

		bool Matches (XElement root)
		{
			return root.Name.LocalName == rootName && (string) root.Attribute ("type") == documentType
				&& (!IsCurrent || (string) root.Attribute ("version") == CurrentDocumentVersion);
		}

		/// <summary>
		/// The format of the document whose root element is <paramref name="root"/>. An unknown
		/// form answers the command with 415.
		/// </summary>
		public static FileFormat GetFormat (XElement root)
		{
			var format = formats.FirstOrDefault (f => f.Matches (root));
			if (format == null)
				throw new IPhoneDesignerException (HttpStatusCode.UnsupportedMediaType, string.Format ("Unsupported document format: <{0} type=\"{1}\" version=\"{2}\">",
					root.Name.LocalName, (string) root.Attribute ("type"), (string) root.Attribute ("version")));
			return format;
		}

		/// <summary>
		/// Answers <paramref name="xml"/> in the current form: unchanged when it is already, else
		/// as upgraded by running <paramref name="ibtoolPath"/> (ibtool --upgrade --write OUTPUT
		/// INPUT). A failing ibtool answers the command with 500 and its error output.
		/// </summary>
		public string TryConvert (string ibtoolPath, string xml)
		{
			if (IsCurrent)
				return xml;

			var directory = Path.Combine (Path.GetTempPath (), "convert-" + Guid.NewGuid ().ToString ("N"));
			Directory.CreateDirectory (directory);
			try {
				var input = Path.Combine (directory, "input" + extension);
				var output = Path.Combine (directory, "output" + extension);
				File.WriteAllText (input, xml);

				var info = new ProcessStartInfo (ibtoolPath) {
					UseShellExecute = false,
					RedirectStandardOutput = true,
					RedirectStandardError = true,
				};
				info.ArgumentList.Add ("--upgrade");
				info.ArgumentList.Add ("--write");
				info.ArgumentList.Add (output);
				info.ArgumentList.Add (input);

				string errors;
				int exitCode;
				using (var process = Process.Start (info)) {
					// Both pipes are drained before waiting, so a chatty tool can't block on a full pipe.
					var stdout = process.StandardOutput.ReadToEndAsync ();
					errors = process.StandardError.ReadToEnd ();
					stdout.Wait ();
					process.WaitForExit ();
					exitCode = process.ExitCode;
				}

				if (exitCode != 0 || !File.Exists (output)) {
					LoggingService.LogError ("ibtool could not upgrade the {0} document (exit code {1}): {2}", GetType ().Name, exitCode, errors);
					throw new IPhoneDesignerException (HttpStatusCode.InternalServerError, "ibtool could not upgrade the document: " + errors.Trim ());
				}
				return File.ReadAllText (output);
			} finally {
				Directory.Delete (directory, true);
			}
		}
	}

	/// <summary>
	/// A xib in the current document form.
	/// </summary>
	public class XibDocumentFormat : FileFormat
	{
		public XibDocumentFormat () : base ("document", XibType, ".xib")
		{
		}
	}

	/// <summary>
	/// A storyboard in the current document form.
	/// </summary>
	public class StoryboardDocumentFormat : FileFormat
	{
		public StoryboardDocumentFormat () : base ("document", StoryboardType, ".storyboard")
		{
		}
	}

	/// <summary>
	/// A xib in the older archive form (any archive version).
	/// </summary>
	public class XibArchiveFormat : FileFormat
	{
		public XibArchiveFormat () : base ("archive", XibType, ".xib")
		{
		}
	}

	/// <summary>
	/// A storyboard in the older archive form (any archive version).
	/// </summary>
	public class StoryboardArchiveFormat : FileFormat
	{
		public StoryboardArchiveFormat () : base ("archive", StoryboardType, ".storyboard")
		{
		}
	}
}
