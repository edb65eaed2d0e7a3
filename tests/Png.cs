using System.Drawing;
using System.IO.Compression;

namespace Tests;

/// <summary>
/// Reads the PNGs the stand-in writes: 8-bit RGBA rows, each with filter byte 0.
/// </summary>
static class Png
{
	public const string Red = "FF0000FF", Green = "00FF00FF", Blue = "0000FFFF", Yellow = "FFFF00FF", Magenta = "FF00FFFF", White = "FFFFFFFF";

	static int At (byte [] png, int i) => png [i] << 24 | png [i + 1] << 16 | png [i + 2] << 8 | png [i + 3];

	public static Size Size (byte [] png) => new (At (png, 16), At (png, 20));

	// The RGBA of the pixel at (x, y), in pixels (points × 2, the scale the server renders at).
	public static string Pixel (byte [] png, int x, int y)
	{
		var idat = new MemoryStream ();
		for (int i = 8; i < png.Length; i += At (png, i) + 12)
			if (System.Text.Encoding.ASCII.GetString (png, i + 4, 4) == "IDAT")
				idat.Write (png, i + 8, At (png, i));
		idat.Position = 0;
		var rows = new MemoryStream ();
		new ZLibStream (idat, CompressionMode.Decompress).CopyTo (rows);
		var row = y * (Size (png).Width * 4 + 1);
		Assert.Equal (0, rows.GetBuffer () [row]);
		return Convert.ToHexString (rows.GetBuffer (), row + 1 + x * 4, 4);
	}
}
