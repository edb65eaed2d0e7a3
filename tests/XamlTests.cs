/*
 * Sends XAML render requests with a content scale of 2 and checks the returned PNGs pixel by
 * pixel. Other requests check the flags and exceptions the server returns when a page can't be
 * built. One test loads the user assembly and a generated companion assembly into a session, then
 * renders a page whose view is built from XAML sent alongside it.
 */
using System.Drawing;
using System.Reflection;
using System.Reflection.Emit;
using MonoTouch.Design;
using static Tests.Png;

namespace Tests;

public class XamlTests : IClassFixture<ServerTests.Http>
{
	/// <summary>
	/// `{0}` takes extra attributes for the root element, such as `x:Class`. The template has no
	/// other braces, so `string.Format` leaves the rest unchanged.
	/// </summary>
	const string Page = """
		<ContentPage xmlns="http://xamarin.com/schemas/2014/forms" xmlns:x="http://schemas.microsoft.com/winfx/2009/xaml"{0}>
			<StackLayout Spacing="10">
				<BoxView Color="Red" HeightRequest="40" />
				<BoxView Color="Blue" HeightRequest="20" WidthRequest="30" HorizontalOptions="Start" />
				<Label Text="Hello" />
			</StackLayout>
		</ContentPage>
		""";

	readonly Server server;

	public XamlTests (ServerTests.Http http)
	{
		server = http.Server;
	}

	/// <summary>
	/// Each call renders in a fresh session, one image per requested size.
	/// </summary>
	RenderData Render (string xaml, params SizeF [] sizes)
	{
		var session = server.CreateSession ().Id;
		var context = new XamlRenderContext { ContentScale = 2, Sizes = sizes, Xaml = xaml };
		return server.Send<RenderData> (RequestVerb.Post, $"/1/session/{session}/xaml", context);
	}

	[Fact]
	public void RendersAPageAtEachSizeWithTheBoxesWhereFormsLaidThemOut ()
	{
		var data = Render (string.Format (Page, ""), new SizeF (200, 300), new SizeF (320, 480));

		Assert.Null (data.Exception);
		Assert.Equal (2, data.Images.Count);
		File.WriteAllBytes (Path.Combine (Path.GetTempPath (), "xaml-render.png"), data.Images [1]);
		foreach (var (png, width, height) in new [] { (data.Images [0], 200, 300), (data.Images [1], 320, 480) }) {
			Assert.Equal (new Size (width, height), Png.Size (png));
			// Points times 2: red 0-40 across the width, blue 50-70 and 30 wide, white below and beside.
			Assert.Equal (new [] { Red, White, Blue, White, White },
				new [] { Pixel (png, width - 1, 79), Pixel (png, 10, 90), Pixel (png, 59, 100), Pixel (png, 61, 100), Pixel (png, width / 2, height - 1) });
		}
	}

	[Fact]
	public void AnswersWhyAPageCantBeBuilt ()
	{
		server.LoadUserAssembly (server.CreateSession ().Id);

		Assert.True (Render (string.Format (Page, " x:Class=\"UserAssembly.NoSuchPage\""), new SizeF (200, 300)).BaseClassNotFound);
		Assert.True (Render (string.Format (Page, " x:Class=\"UserAssembly.GreetingPage\""), new SizeF (200, 300)).XamarinFormsNoDefaultConstructor);
		// The `Label` element is never closed, so the XAML is malformed and the error message
		// names it.
		var error = Render ("<ContentPage xmlns=\"http://xamarin.com/schemas/2014/forms\"><Label></ContentPage>", new SizeF (200, 300)).Exception;
		Assert.Contains ("Label", error.Message);
	}

	[Fact]
	public void BuildsTheUsersViewsFromTheirOwnXaml ()
	{
		var session = server.CreateSession ().Id;
		server.LoadUserAssembly (session);
		// An assembly whose name holds the toolkit's, as a design-time companion's does.
		var companion = new PersistedAssemblyBuilder (new AssemblyName ("Xamarin.Forms.Core.Design"), typeof (object).Assembly);
		companion.DefineDynamicModule ("Xamarin.Forms.Core.Design").DefineType ("Empty").CreateType ();
		var dll = new MemoryStream ();
		companion.Save (dll);
		server.Send<SerializableDictionary<CustomClassInfo>> (RequestVerb.Post, $"/1/session/{session}/assembly", new [] { new AssemblyResource { Name = "Xamarin.Forms.Core.Design.dll", Content = dll.ToArray () } });
		const string view = "<ContentView xmlns=\"http://xamarin.com/schemas/2014/forms\" xmlns:x=\"http://schemas.microsoft.com/winfx/2009/xaml\" x:Class=\"UserAssembly.{0}\"><BoxView Color=\"Red\" /></ContentView>";

		// WelcomePage shows a GreetingView; the XAML of a class it doesn't use names one that isn't there.
		var data = server.Send<RenderData> (RequestVerb.Post, $"/1/session/{session}/xaml", new XamlRenderContext {
			ContentScale = 2, Sizes = new [] { new SizeF (200, 300) }, Xaml = string.Format (Page, " x:Class=\"UserAssembly.WelcomePage\""),
			ExtraXamls = new Dictionary<string, List<string>> { ["UserAssembly"] = new List<string> { string.Format (view, "NoSuchView"), string.Format (view, "GreetingView") } },
		});

		Assert.Null (data.Exception);
		Assert.Equal (Red, Pixel (Assert.Single (data.Images), 100, 100));
	}
}
