using System.Net;
using System.Xml.Linq;
using MonoTouch.Design;

namespace Tests;

public class ConvertTests : IClassFixture<ServerTests.Http>
{
	const string ArchiveXib = """
		<?xml version="1.0" encoding="UTF-8"?>
		<archive type="com.apple.InterfaceBuilder3.CocoaTouch.XIB" version="8.00">
			<data>
				<array class="NSMutableArray" key="IBDocument.RootObjects" id="1000">
					<object class="IBProxyObject" id="841351856">
						<string key="IBProxiedObjectIdentifier">IBFilesOwner</string>
					</object>
					<object class="IBUIView" id="191373211">
						<string key="NSFrameSize">{320, 460}</string>
						<array class="NSMutableArray" key="NSSubviews">
							<object class="IBUILabel" id="525337436">
								<string key="NSFrame">{{20, 20.5}, {280, 21}}</string>
							</object>
						</array>
					</object>
				</array>
				<object class="IBObjectContainer" key="IBDocument.Objects">
					<object class="IBMutableOrderedSet" key="objectRecords">
						<array key="orderedObjects">
							<object class="IBObjectRecord">
								<int key="objectID">-1</int>
								<reference key="object" ref="841351856"/>
							</object>
						</array>
					</object>
					<dictionary class="NSMutableDictionary" key="flattenedProperties">
						<string key="-1.CustomClassName">MyController</string>
					</dictionary>
				</object>
			</data>
		</archive>
		""";

	readonly Server server;

	public ConvertTests (ServerTests.Http http)
	{
		server = http.Server;
	}

	string Post (string xml, string from = null)
	{
		return server.Send<string> (RequestVerb.Post, "/1/convert", xml, from == null ? null : new Dictionary<string, string> { ["from"] = from });
	}

	static string Frame (XElement element)
	{
		var rect = element.Element ("rect");
		return string.Join (" ", new [] { "key", "x", "y", "width", "height" }.Select (a => (string) rect.Attribute (a)));
	}

	[Fact]
	public void UpgradesAnArchiveXibToTheCurrentForm ()
	{
		var document = XDocument.Parse (Post (ArchiveXib)).Root;

		Assert.IsType<XibDocumentFormat> (FileFormat.GetFormat (document));
		var objects = document.Element ("objects").Elements ().ToArray ();
		Assert.Equal (new [] { "placeholder -1 MyController", "view 191373211 " },
			objects.Select (o => $"{o.Name} {(string) o.Attribute ("id")} {(string) o.Attribute ("customClass")}"));
		Assert.Equal ("frame 0.0 0.0 320 460", Frame (objects [1]));
		var label = objects [1].Element ("subviews").Element ("label");
		Assert.Equal ("525337436", (string) label.Attribute ("id"));
		Assert.Equal ("frame 20 20.5 280 21", Frame (label));
	}

	[Fact]
	public void UsesTheFormatNamedInFrom ()
	{
		// Named as the current xib form, the archive needs no conversion.
		Assert.Equal (ArchiveXib, Post (ArchiveXib, typeof (XibDocumentFormat).FullName));
		// A type that is no format is not built, and the document's own format is used.
		Assert.IsType<XibDocumentFormat> (FileFormat.GetFormat (XDocument.Parse (Post (ArchiveXib, "System.Text.StringBuilder")).Root));
	}

	[Fact]
	public void AnswersInvalidXmlWith400AndAFailedUpgradeWith500 ()
	{
		var invalid = server.Send (new CommandRequest<string> (RequestVerb.Post, "/1/convert", "<archive>"));
		var failed = server.Send (new CommandRequest<string> (RequestVerb.Post, "/1/convert", "<archive type=\"com.apple.InterfaceBuilder3.CocoaTouch.XIB\" version=\"8.00\"/>"));

		Assert.Equal (400, invalid.Status);
		// ibtool's error output goes back with the status.
		Assert.Equal (500, failed.Status);
		Assert.Equal ("ibtool could not upgrade the document: ibtool: error: The archive has no <data> element.", failed.Exception.Message);
	}

	[Fact]
	public void RecognisesTheFourFormsByRootTypeAndVersion ()
	{
		const string xib = "com.apple.InterfaceBuilder3.CocoaTouch.XIB", storyboard = "com.apple.InterfaceBuilder3.CocoaTouch.Storyboard.XIB";
		Type Format (string name, string type, string version) => FileFormat.GetFormat (new XElement (name, new XAttribute ("type", type), new XAttribute ("version", version))).GetType ();

		Assert.Equal (typeof (XibDocumentFormat), Format ("document", xib, "3.0"));
		Assert.Equal (typeof (StoryboardDocumentFormat), Format ("document", storyboard, "3.0"));
		Assert.Equal (typeof (XibArchiveFormat), Format ("archive", xib, "7.10"));
		Assert.Equal (typeof (StoryboardArchiveFormat), Format ("archive", storyboard, "8.00"));
		foreach (var unknown in new [] { ("plist", xib, "1.0"), ("document", xib, "2.0"), ("archive", "com.apple.InterfaceBuilder3.Cocoa.XIB", "8.00") }) {
			var ex = Assert.Throws<IPhoneDesignerException> (() => Format (unknown.Item1, unknown.Item2, unknown.Item3));
			Assert.Equal (HttpStatusCode.UnsupportedMediaType, ex.StatusCode);
		}
	}
}
