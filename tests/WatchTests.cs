/*
 * Renders a watch storyboard from `tests/Data` and checks each proxied model for errors, image
 * bytes and its laid-out frame.
 */
using System.Drawing;
using MonoTouch.Design;

namespace Tests;

public class WatchTests : IClassFixture<ServerTests.Http>
{
	readonly Server server;

	public WatchTests (ServerTests.Http http)
	{
		server = http.Server;
	}

	[Fact]
	public void RendersAWatchStoryboardFromTheGeneratedViews ()
	{
		var storyboard = (Storyboard) server.Render (Server.Data ("Watch/Interface.storyboard"));
		// Models are keyed by their document ids for the frame checks below.
		var models = storyboard.ToLookupDictionary ().Values.OfType<ProxiedUiKitObject> ().ToDictionary (m => m.Id);

		Assert.Equal (13, models.Count);
		foreach (var model in models.Values) {
			Assert.Null (model.Error);
			Assert.Equal (0x89, model.RenderedImage [0]);
		}
		// Stacked below the status bar (19 points) with 4 points between items; the glance asks for none.
		Assert.Equal (new RectangleF (0, 19, 44, 20), models ["lbl-01-abc"].Frame);
		// Stacking gives 19 + 20 (label height) + 4 = 43 for the button, then 43 + 40 + 4 = 87 for
		// the image. The image's x of 28 leaves equal margins of an 80-point width in 136.
		Assert.Equal (new RectangleF (0, 43, 136, 40), models ["btn-01-abc"].Frame);
		Assert.Equal (new RectangleF (0, 0, 136, 40), models ["grp-01-abc"].Frame);
		Assert.Equal (new RectangleF (28, 87, 80, 40), models ["img-01-abc"].Frame);
		Assert.Equal (new RectangleF (0, 136, 136, 30), models ["tbl-01-abc"].Frame);
		Assert.Equal (new RectangleF (0, 0, 136, 30), models ["row-01-abc"].Frame);
		Assert.Equal (new RectangleF (0, 59, 136, 40), models ["grp-04-abc"].Frame);
		// Writes the controller's image to the temp folder so it can be looked at; nothing is
		// asserted on it.
		File.WriteAllBytes (Path.Combine (Path.GetTempPath (), "watch-controller.png"), models ["AgC-eL-Hgc"].RenderedImage);
	}
}
