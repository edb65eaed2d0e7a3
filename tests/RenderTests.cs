using System.Drawing;
using MonoTouch.Design;
using static Tests.Png;

namespace Tests;

public class RenderTests : IClassFixture<ServerTests.Http>
{
	readonly Server server;

	public RenderTests (ServerTests.Http http)
	{
		server = http.Server;
	}

	static ModelObject Post (Server on, string file, string session = null) => on.Render (Server.Data ("Render/" + file), session);

	[Fact]
	public void RendersAStoryboardIntoModelsWithTheDocumentsIdsFramesAndPictures ()
	{
		var storyboard = Assert.IsType<Storyboard> (Post (server, "Main.storyboard"));
		var models = storyboard.ToLookupDictionary ();

		Assert.Equal (new [] { "Nav-Ct-001", "Roo-Ct-001" }, storyboard.Scenes.Select (s => s.ViewController.Id));
		Assert.IsType<ProxiedNavigationController> (models ["Nav-Ct-001"]);
		Assert.All (models.Values, m => Assert.Null (m.Error));
		var frames = new Dictionary<string, RectangleF> {
			["Roo-Ct-001"] = new (0, 0, 375, 667), ["Roo-Vw-001"] = new (0, 0, 375, 667), ["Lbl-Vw-001"] = new (16, 80, 343, 21),
			["Btn-Vw-001"] = new (16, 117, 343, 30), ["Img-Vw-001"] = new (155.5f, 163, 64, 64), ["Tbl-Vw-001"] = new (0, 243, 375, 424),
			["Cel-Vw-001"] = new (0, 28, 375, 44), ["Nav-Br-001"] = new (0, 20, 375, 44),
		};
		Assert.Equal (frames, frames.Keys.ToDictionary (id => id, id => ((VisualObject) models [id]).Frame));
		// One picture per controller and per view of its root view, the size it renders at (the frame, or a scroll view's content) × 2.
		var rendered = storyboard.Scenes.Select (s => (VisualObject) s.ViewController).Concat (models ["Roo-Vw-001"].WalkChildren ().OfType<ProxiedView> ()).ToArray ();
		Assert.All (rendered, m => Assert.Equal (new Size ((int) m.ContentSize.Width * 2, (int) m.ContentSize.Height * 2), Png.Size (m.RenderedImage)));

		// The root controller shows the view parsed from the document, with the colours of its views.
		var png = ((VisualObject) models ["Roo-Ct-001"]).RenderedImage;
		File.WriteAllBytes (Path.Combine (Path.GetTempPath (), "render-root.png"), png);
		Assert.Equal (new [] { Red, Yellow, Green, Blue, Magenta },
			new [] { Pixel (png, 10, 470), Pixel (png, 40, 180), Pixel (png, 40, 260), Pixel (png, 40, 500), Pixel (png, 40, 562) });
	}

	[Fact]
	public void RendersAXibsTopLevelViewAndHidesTheViewsToHide ()
	{
		var xib = Assert.IsType<Xib> (Post (server, "View.xib"));
		var top = Assert.IsType<ProxiedView> (Assert.Single (xib.Objects));
		var models = xib.ToLookupDictionary ();

		Assert.All (models.Values, m => Assert.Null (m.Error));
		Assert.Equal (new RectangleF (0, 0, 240, 172), top.Frame);
		Assert.Equal (new [] { "Red-Vw-001", "Lbl-Vw-002", "Bar-Vw-001", "Bar-Ni-001", "Bar-Bi-001" }, top.WalkChildren ().OfType<ProxiedView> ().Select (v => v.Id));
		Assert.All (top.WalkChildren ().OfType<ProxiedView> ().Append (top), m => Assert.Equal (new Size ((int) m.Frame.Width * 2, (int) m.Frame.Height * 2), Png.Size (m.RenderedImage)));
		Assert.Equal (new [] { Blue, Red, Green, Yellow }, new [] { Pixel (top.RenderedImage, 10, 10), Pixel (top.RenderedImage, 60, 60), Pixel (top.RenderedImage, 300, 50), Pixel (top.RenderedImage, 10, 300) });
		// The placeholder intrinsic size is swizzled into what the native view reports.
		Assert.Equal (new SizeF (120, 30), ((ProxiedView) models ["Red-Vw-001"]).IntrinsicSize);

		// The IDE names the views to hide when it reloads part of a document loaded before.
		var session = server.CreateSession ().Id;
		Post (server, "View.xib", session: session);
		var optimised = $"<render xamarin-freeze-misplacements=\"False\"><optimised>{Server.Data ("Render/View.xib").Descendants ("view").First ()}</optimised></render>";
		var hidden = (ProxiedView) Assert.Single (server.Send<object []> (RequestVerb.Post, $"/1/session/{session}/xml", optimised, new Dictionary<string, string> { ["viewstohide"] = "Red-Vw-001,Lbl-Vw-002" }));
		Assert.Equal (new [] { Blue, Blue, Yellow }, new [] { Pixel (hidden.RenderedImage, 60, 60), Pixel (hidden.RenderedImage, 300, 50), Pixel (hidden.RenderedImage, 10, 300) });
	}

	[Fact]
	public void ShowsAnErrorPlaceholderForAViewThatThrowsWhileDrawing ()
	{
		var session = server.CreateSession ().Id;
		server.LoadUserAssembly (session);

		var top = (ProxiedView) Post (server, "Custom.xib", session: session).WalkChildren ().First ();
		var broken = top.Subviews [0];
		var button = top.Subviews [1];

		Assert.Equal ("BrokenView can't draw", broken.Error.Message);
		Assert.Equal ("F2BFBFFF", Pixel (broken.RenderedImage, 80, 80));
		Assert.Equal ("F2BFBFFF", Pixel (top.RenderedImage, 100, 100));
		// The custom button, made through buttonWithType:, draws as any button.
		Assert.Null (button.Error);
		Assert.Equal (Red, Pixel (top.RenderedImage, 300, 100));
	}

	[Fact]
	public void GivesWhatNoPartHandlesToTheUnknownNodeHooks ()
	{
		var xib = """
			<document type="com.apple.InterfaceBuilder3.CocoaTouch.XIB" version="3.0" targetRuntime="iOS.CocoaTouch">
				<objects>
					<view frobnication="YES" id="v1">
						<rect key="frame" x="0.0" y="0.0" width="10" height="10"/>
						<frobnicator key="gadget"/>
					</view>
				</objects>
			</document>
			""";

		var view = (ProxiedView) Assert.Single (((Xib) server.Render (xib)).Objects);
		var unknown = server.Send (new CommandRequest<string> (RequestVerb.Post, $"/1/session/{server.CreateSession ().Id}/xml", "<render xamarin-freeze-misplacements=\"False\"><full><frobnicator/></full></render>"));

		Assert.Null (view.Error);
		lock (server.Output) {
			Assert.Contains ("Could not find UIKit.UIView.frobnication", server.Output.ToString ());
			Assert.Contains ("Could not find UIKit.UIView.frobnicator", server.Output.ToString ());
		}
		Assert.Equal (500, unknown.Status);
		Assert.Equal ("Could not parse element 'frobnicator'", unknown.Exception.Message);
	}

	[Fact]
	public void AnswersInvalidXmlWith400 ()
	{
		var response = server.Send (new CommandRequest<string> (RequestVerb.Post, $"/1/session/{server.CreateSession ().Id}/xml", "<render><full>"));

		Assert.Equal (400, response.Status);
	}

	[Fact]
	public void UnderTheLegacyUIAPlainViewLosesTheStatusBarsHeight ()
	{
		using var legacy = new Server (unix: false, new Dictionary<string, string> { ["VIEW_AS"] = "Legacy" });

		var top = Assert.Single (((Xib) Post (legacy, "View.xib")).Objects);

		Assert.Equal (new RectangleF (0, 0, 240, 152), ((VisualObject) top).Frame);
	}
}
