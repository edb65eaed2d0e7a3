using System.Drawing;
using System.IO.Compression;
using MonoTouch.Design;

namespace Tests;

public class XamlTests : IClassFixture<ServerTests.Http>
{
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

	RenderData Render (string xaml, params SizeF [] sizes)
	{
		var session = server.CreateSession ().Id;
		var context = new XamlRenderContext { ContentScale = 2, Sizes = sizes, Xaml = xaml };
		return server.Send<RenderData> (RequestVerb.Post, $"/1/session/{session}/xaml", context);
	}

	// The RGBA pixels of a PNG as the stand-in writes it: 8-bit RGBA, rows unfiltered.
	static (int Width, int Height, byte [] Pixels) Decode (byte [] png)
	{
		int At (int i) => png [i] << 24 | png [i + 1] << 16 | png [i + 2] << 8 | png [i + 3];
		var idat = new MemoryStream ();
		for (int i = 8; i < png.Length; i += At (i) + 12)
			if (System.Text.Encoding.ASCII.GetString (png, i + 4, 4) == "IDAT")
				idat.Write (png, i + 8, At (i));
		idat.Position = 0;
		var raw = new MemoryStream ();
		new ZLibStream (idat, CompressionMode.Decompress).CopyTo (raw);
		return (At (16), At (20), raw.ToArray ());
	}

	static Color Pixel ((int Width, int Height, byte [] Pixels) image, int x, int y)
	{
		var i = y * (image.Width * 4 + 1) + 1 + x * 4;
		return Color.FromArgb (image.Pixels [i + 3], image.Pixels [i], image.Pixels [i + 1], image.Pixels [i + 2]);
	}

	[Fact]
	public void RendersAPageAtEachSizeWithTheBoxesWhereFormsLaidThemOut ()
	{
		var data = Render (string.Format (Page, ""), new SizeF (200, 300), new SizeF (320, 480));

		Assert.Null (data.Exception);
		Assert.Equal (2, data.Images.Count);
		File.WriteAllBytes (Path.Combine (Path.GetTempPath (), "xaml-render.png"), data.Images [1]);
		foreach (var (png, width, height) in new [] { (data.Images [0], 200, 300), (data.Images [1], 320, 480) }) {
			var image = Decode (png);
			Assert.Equal ((width, height), (image.Width, image.Height));
			// Points times 2: red 0-40 across the width, blue 50-70 and 30 wide, white below and beside.
			Assert.Equal (Color.Red.ToArgb (), Pixel (image, width - 1, 79).ToArgb ());
			Assert.Equal (Color.White.ToArgb (), Pixel (image, 10, 90).ToArgb ());
			Assert.Equal (Color.Blue.ToArgb (), Pixel (image, 59, 100).ToArgb ());
			Assert.Equal (Color.White.ToArgb (), Pixel (image, 61, 100).ToArgb ());
			Assert.Equal (Color.White.ToArgb (), Pixel (image, width / 2, height - 1).ToArgb ());
		}
	}

	[Fact]
	public void AnswersWhyAPageCantBeBuilt ()
	{
		var session = server.CreateSession ().Id;
		var user = Path.Combine (AppContext.BaseDirectory, "UserAssembly.dll");
		server.Send<SerializableDictionary<CustomClassInfo>> (RequestVerb.Post, $"/1/session/{session}/assembly", new [] { new AssemblyResource { Name = "UserAssembly.dll", Content = File.ReadAllBytes (user) } });

		Assert.True (Render (string.Format (Page, " x:Class=\"UserAssembly.NoSuchPage\""), new SizeF (200, 300)).BaseClassNotFound);
		Assert.True (Render (string.Format (Page, " x:Class=\"UserAssembly.GreetingPage\""), new SizeF (200, 300)).XamarinFormsNoDefaultConstructor);
		var error = Render ("<ContentPage xmlns=\"http://xamarin.com/schemas/2014/forms\"><Label></ContentPage>", new SizeF (200, 300)).Exception;
		Assert.Contains ("Label", error.Message);
	}
}
