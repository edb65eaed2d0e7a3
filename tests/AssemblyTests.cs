using MonoTouch.Design;

namespace Tests;

public class AssemblyTests : IClassFixture<ServerTests.Http>
{
	readonly Server server;

	public AssemblyTests (ServerTests.Http http)
	{
		server = http.Server;
	}

	const string Xib = """
<document type="com.apple.InterfaceBuilder3.CocoaTouch.XIB" version="3.0" targetRuntime="iOS.CocoaTouch" useAutolayout="YES">
	<objects>
		<view id="v1" customClass="MyView">
			<rect key="frame" x="0.0" y="0.0" width="40" height="30"/>
			<color key="backgroundColor" white="1" alpha="1" colorSpace="calibratedWhite"/>
			<subviews>
				<imageView image="dot.png" id="i1">
					<rect key="frame" x="0.0" y="0.0" width="20" height="20"/>
				</imageView>
			</subviews>
			<connections>
				<outlet property="picture" destination="i1" id="o1"/>
			</connections>
			<userDefinedRuntimeAttributes>
				<userDefinedRuntimeAttribute type="color" keyPath="fill">
					<color key="value" red="1" green="0.0" blue="0.0" alpha="1" colorSpace="calibratedRGB"/>
				</userDefinedRuntimeAttribute>
			</userDefinedRuntimeAttributes>
		</view>
		<label id="l1" customClass="MyView">
			<rect key="frame" x="0.0" y="0.0" width="42" height="21"/>
		</label>
	</objects>
</document>
""";

	const string Storyboard = """
<document type="com.apple.InterfaceBuilder3.CocoaTouch.Storyboard.XIB" version="3.0" targetRuntime="iOS.CocoaTouch" useAutolayout="YES" initialViewController="s1">
	<scenes>
		<scene sceneID="c1">
			<objects>
				<viewController id="s1" customClass="ShopViewController" sceneMemberID="viewController">
					<view key="view" id="sv1">
						<rect key="frame" x="0.0" y="0.0" width="375" height="667"/>
						<color key="backgroundColor" white="1" alpha="1" colorSpace="calibratedWhite"/>
					</view>
					<userDefinedRuntimeAttributes>
						<userDefinedRuntimeAttribute type="color" keyPath="accent">
							<color key="value" red="0.0" green="0.0" blue="1" alpha="1" colorSpace="calibratedRGB"/>
						</userDefinedRuntimeAttribute>
					</userDefinedRuntimeAttributes>
				</viewController>
			</objects>
		</scene>
	</scenes>
</document>
""";

	[Fact]
	public void LoadsTheCustomClassesOfTheAssembliesThatLoadAndRendersThemAwake ()
	{
		var session = server.CreateSession ();
		var dll = Path.Combine (AppContext.BaseDirectory, "UserAssembly");
		var classes = server.Send<SerializableDictionary<CustomClassInfo>> (RequestVerb.Post, $"/1/session/{session.Id}/assembly", new [] {
			new AssemblyResource { Name = "Broken.dll", Content = new byte [] { 1, 2, 3 } },
			new AssemblyResource { Name = "UserAssembly.dll", Content = File.ReadAllBytes (dll + ".dll"), Symbols = File.ReadAllBytes (dll + ".pdb") },
		});

		lock (server.Output)
			Assert.Contains ("Could not load assembly `Broken.dll'", server.Output.ToString ());
		var myView = classes ["MyView"];
		Assert.Equal (("MyView", "UserAssembly.MyView"), (myView.ObjCTypeName, myView.Type.FullName));
		var fill = Assert.Single (myView.CustomProperties);
		Assert.Equal (("fill", "Fill", "color"), (fill.Name, fill.DisplayName, fill.Format));
		Assert.Equal ("My View", myView.CatalogItem.Name);
		Assert.Equal ("MyView", (string) myView.CatalogItem.Snippet.CreateFragmentElements () [0].Attribute ("customClass"));

		var views = server.Render (Xib, session.Id).WalkChildren ().OfType<ProxiedView> ().ToDictionary (v => v.Id);

		// AwakeFromNib, in MyView only, fills the view and its outlet with the runtime attribute's colour.
		File.WriteAllBytes (Path.Combine (Path.GetTempPath (), "assembly-myview.png"), views ["v1"].RenderedImage);
		Assert.Null (views ["v1"].Error);
		Assert.Equal (Png.Red, Png.Pixel (views ["v1"].RenderedImage, 0, 0));
		Assert.Equal (Png.Red, Png.Pixel (views ["i1"].RenderedImage, 0, 0));
		// dot.png is the assembly's embedded 3×2 image.
		Assert.Equal (new System.Drawing.SizeF (3, 2), views ["i1"].IntrinsicSize);
		Assert.Equal ("Custom class of type 'UserAssembly.MyView' is not a subclass of 'UIKit.UILabel'", views ["l1"].Error.Message);

		// A custom view controller is listed and renders as its scene's controller, awake with the runtime attribute's colour.
		Assert.Equal ("accent", Assert.Single (classes ["ShopViewController"].CustomProperties).Name);
		var shop = Assert.IsType<Storyboard> (server.Render (Storyboard, session.Id)).Scenes.Single ().ViewController;
		Assert.Equal ("UserAssembly.ShopViewController", classes [shop.CustomClass].Type.FullName);
		Assert.Null (shop.Error);
		Assert.Equal (Png.Blue, Png.Pixel (shop.RenderedImage, 100, 600));
	}
}
