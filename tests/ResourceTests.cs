using System.Drawing;
using MonoTouch.Design;

namespace Tests;

public class ResourceTests : IClassFixture<ServerTests.Http>
{
	// A 1x1 red RGBA PNG.
	static readonly byte [] Png = Convert.FromBase64String ("iVBORw0KGgoAAAANSUhEUgAAAAEAAAABCAYAAAAfFcSJAAAADUlEQVR4nGP4z8DwHwAFAAH/iZk9HQAAAABJRU5ErkJggg==");
	const string Font = "/usr/share/fonts/truetype/dejavu/DejaVuSans.ttf";
	const string Xib = """
		<document type="com.apple.InterfaceBuilder3.CocoaTouch.XIB" version="3.0" targetRuntime="iOS.CocoaTouch" useAutolayout="YES">
			<objects>
				<view id="root">
					<rect key="frame" x="0.0" y="0.0" width="100" height="100"/>
					<subviews>
						<imageView image="dot.png" id="img">
							<rect key="frame" x="10" y="10" width="50" height="50"/>
						</imageView>
					</subviews>
				</view>
			</objects>
		</document>
		""";

	readonly Server server;

	public ResourceTests (ServerTests.Http http)
	{
		server = http.Server;
	}

	FontLibrary.FontInfo [] Post (string session, params ImageResource [] resources)
	{
		return server.Send<FontLibrary.FontInfo []> (RequestVerb.Post, $"/1/session/{session}/resources", resources);
	}

	[Fact]
	public void RendersAPostedImageAtItsSizeAndSkipsBytesThatAreNoImage ()
	{
		var session = server.CreateSession ().Id;

		Post (session,
			new ImageResource { Type = ImageResource.ResourceType.Image, ResourceName = "broken.png", Content = new byte [] { 1, 2, 3 }, Size = new SizeF (5, 5) },
			new ImageResource { Type = ImageResource.ResourceType.Image, ResourceName = "dot.png", Content = Png, Size = new SizeF (30, 20) });
		var imageView = (ProxiedView) server.Render (Xib, session).WalkChildren ().Single (m => m.Id == "img");
		Assert.Equal (new SizeF (30, 20), imageView.IntrinsicSize);
		lock (server.Output)
			Assert.Contains ("Could not load image resource 'broken.png'", server.Output.ToString ());
	}

	[Fact]
	public void RegistersAPostedFontOnce ()
	{
		var session = server.CreateSession ().Id;
		var font = new ImageResource { Type = ImageResource.ResourceType.Font, ResourceName = "DejaVuSans.ttf", Content = File.ReadAllBytes (Font) };

		Post (session, font);
		var fonts = Post (session, font);

		var info = Assert.Single (fonts);
		Assert.Equal ("DejaVu Sans", info.FontFamily);
		Assert.Equal (new [] { "DejaVuSans" }, info.AvailableStyles);
	}
}
