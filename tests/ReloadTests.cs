using System.Drawing;
using System.Xml.Linq;
using MonoTouch.Design;

namespace Tests;

public class ReloadTests : IClassFixture<ServerTests.Http>
{
	readonly Server server;
	// Scenes: a navigation controller whose root is vc1 (box1 placed by its constraints below the top layout guide,
	// kept1 marked misplaced), and vc2 with a simulated navigation bar, tab bar and 4-inch screen.
	readonly XElement document = Server.Data ("Reload/Bars.storyboard");

	public ReloadTests (ServerTests.Http http)
	{
		server = http.Server;
	}

	string NewSession () => $"/1/session/{server.CreateSession ().Id}/xml";

	static string Render (string part, XElement content, bool freeze = false) => $"<render xamarin-freeze-misplacements=\"{freeze}\"><{part}>{content}</{part}></render>";

	XElement Scene (string id) => document.Descendants ("scene").Single (s => (string) s.Attribute ("sceneID") == id);

	static T Find<T> (object model, string id) where T : ModelObject => (T) ((ModelObject) model).ToLookupDictionary () [id];

	[Fact]
	public void ReloadsOneSceneIntoTheFullyLoadedDocument ()
	{
		var path = NewSession ();
		var beforeFull = server.Send (new CommandRequest<string> (RequestVerb.Post, path, Render ("optimised", Scene ("s1"))));
		server.Send<object []> (RequestVerb.Post, path, Render ("full", document));
		var broken = server.Send (new CommandRequest<string> (RequestVerb.Post, path, Render ("optimised", new XElement ("nothing"))));

		Scene ("navScene").Descendants ("navigationController").Single ().SetAttributeValue ("navigationBarHidden", "YES");
		var navigation = server.Send<object []> (RequestVerb.Post, path, Render ("optimised", Scene ("navScene")));
		Scene ("s1").Descendants ("rect").Single (r => (string) r.Parent.Attribute ("id") == "box1").SetAttributeValue ("width", "150");
		var scene = server.Send<object []> (RequestVerb.Post, path, Render ("optimised", Scene ("s1"))).Single ();

		Assert.Equal (500, beforeFull.Status);
		Assert.Equal (typeof (PartialReloadFailedException).FullName, beforeFull.Exception.TypeName);
		Assert.Equal ("A partial reload needs a fully loaded document", beforeFull.Exception.Message);
		Assert.Equal ("An error occurred during optimised reloading", broken.Exception.Message);
		Assert.Equal ("navScene", Assert.IsType<Scene> (navigation.Single ()).Id);
		Assert.Equal (new RectangleF (50, 100, 150, 50), Find<ProxiedView> (scene, "box1").Frame);
		// vc1's navigation bar comes from the navigation controller scene the document now holds: hidden, so
		// only the status bar is above the top layout guide.
		Assert.Equal (20, Find<LayoutGuide> (scene, "top1").Length);
		Assert.NotNull (Find<ProxiedViewController> (scene, "vc1").RenderedImage);
	}

	[Fact]
	public void RendersEachBatchElementInItsDocumentContext ()
	{
		var batch = $"<render><batch>{Scene ("s1")}{Scene ("s2")}</batch><documentContext>{document}</documentContext></render>";

		var scenes = server.Send<object []> (RequestVerb.Post, NewSession (), batch);

		Assert.Equal (new [] { "s1", "s2" }, scenes.Cast<Scene> ().Select (s => s.Id));
		Assert.Equal (new RectangleF (0, 0, 320, 568), Find<ProxiedViewController> (scenes [1], "vc2").Frame);
		// Shown inside a navigation controller (status and navigation bars above) inside a tab bar controller;
		// vc1 gets its navigation bar from the navigation controller scene of the document context.
		Assert.Equal ((64f, 49f), (Find<LayoutGuide> (scenes [1], "top2").Length, Find<LayoutGuide> (scenes [1], "bottom2").Length));
		Assert.Equal ((64f, 0f), (Find<LayoutGuide> (scenes [0], "top1").Length, Find<LayoutGuide> (scenes [0], "bottom1").Length));
		Assert.NotNull (Find<ProxiedViewController> (scenes [0], "vc1").RenderedImage);
	}

	[Fact]
	public void FreezingMisplacementsPutsViewsWhereTheirConstraintsSay ()
	{
		var path = NewSession ();

		var kept = server.Send<object []> (RequestVerb.Post, path, Render ("full", document)).Single ();
		var fixedUp = server.Send<object []> (RequestVerb.Post, path, Render ("full", document, freeze: true)).Single ();

		Assert.Equal (new RectangleF (50, 100, 100, 50), Find<ProxiedView> (kept, "box1").Frame);
		// leading 20 to the root view, top 8 below the top layout guide (status and navigation bars: 64)
		Assert.Equal (new RectangleF (20, 72, 100, 50), Find<ProxiedView> (fixedUp, "box1").Frame);
		Assert.Equal (new RectangleF (200, 300, 60, 60), Find<ProxiedView> (fixedUp, "kept1").Frame);
		// parsed and rendered again with the new frame
		Assert.NotEqual (Find<ProxiedViewController> (kept, "vc1").RenderedImage, Find<ProxiedViewController> (fixedUp, "vc1").RenderedImage);
	}
}
