// Stand-in for the PNG reading and writing behind UIKit's UIImage: an RGBA encoder (zlib, CRC-32) and the IHDR size reader.
using System.IO;
using System.IO.Compression;
using System.Text;

namespace UIKit {
	static class Png {
		static readonly byte [] Signature = { 137, 80, 78, 71, 13, 10, 26, 10 };
		static readonly uint [] crcTable = CreateCrcTable ();

		// True for data that starts with the PNG signature and an IHDR chunk; gives the width and height from it.
		public static bool ReadSize (byte [] data, out int width, out int height)
		{
			width = height = 0;
			// Only the first 33 bytes are checked: the signature, then the IHDR length, type, 13
			// data bytes and CRC. No chunk CRC or pixel data is read, so this gives a size without
			// decoding the image.
			if (data == null || data.Length < 33)
				return false;
			for (int i = 0; i < Signature.Length; i++)
				if (data [i] != Signature [i])
					return false;
			if (ReadUInt32 (data, 8) != 13 || Encoding.ASCII.GetString (data, 12, 4) != "IHDR")
				return false;
			var w = ReadUInt32 (data, 16);
			var h = ReadUInt32 (data, 20);
			if (w == 0 || h == 0 || w > int.MaxValue || h > int.MaxValue)
				return false;
			width = (int) w;
			height = (int) h;
			return true;
		}

		// An 8-bit RGBA PNG of straight-alpha pixels, rows top to bottom, no filtering.
		public static byte [] Encode (int width, int height, byte [] rgba)
		{
			using (var output = new MemoryStream ()) {
				output.Write (Signature, 0, Signature.Length);

				var header = new byte [13];
				WriteUInt32 (header, 0, (uint) width);
				WriteUInt32 (header, 4, (uint) height);
				header [8] = 8;   // bit depth
				header [9] = 6;   // colour type: RGBA
				header [10] = 0;  // deflate
				header [11] = 0;  // adaptive filtering
				header [12] = 0;  // no interlace
				WriteChunk (output, "IHDR", header);

				byte [] compressed;
				using (var ms = new MemoryStream ()) {
					using (var z = new ZLibStream (ms, CompressionLevel.Optimal, true)) {
						var stride = width * 4;
						var filter = new byte [1];
						for (int y = 0; y < height; y++) {
							z.Write (filter, 0, 1);
							z.Write (rgba, y * stride, stride);
						}
					}
					compressed = ms.ToArray ();
				}
				WriteChunk (output, "IDAT", compressed);
				WriteChunk (output, "IEND", new byte [0]);
				return output.ToArray ();
			}
		}

		static void WriteChunk (Stream output, string type, byte [] data)
		{
			var lengthBytes = new byte [4];
			WriteUInt32 (lengthBytes, 0, (uint) data.Length);
			output.Write (lengthBytes, 0, 4);
			var typeBytes = Encoding.ASCII.GetBytes (type);
			output.Write (typeBytes, 0, 4);
			output.Write (data, 0, data.Length);
			var crc = UpdateCrc (0xFFFFFFFFu, typeBytes, 0, 4);
			crc = UpdateCrc (crc, data, 0, data.Length) ^ 0xFFFFFFFFu;
			var crcBytes = new byte [4];
			WriteUInt32 (crcBytes, 0, crc);
			output.Write (crcBytes, 0, 4);
		}

		static uint [] CreateCrcTable ()
		{
			var table = new uint [256];
			for (uint n = 0; n < 256; n++) {
				var c = n;
				for (int k = 0; k < 8; k++)
					c = (c & 1) != 0 ? 0xEDB88320u ^ (c >> 1) : c >> 1;
				table [n] = c;
			}
			return table;
		}

		static uint UpdateCrc (uint crc, byte [] data, int offset, int count)
		{
			for (int i = offset; i < offset + count; i++)
				crc = crcTable [(crc ^ data [i]) & 0xFF] ^ (crc >> 8);
			return crc;
		}

		static uint ReadUInt32 (byte [] data, int offset)
		{
			return (uint) (data [offset] << 24 | data [offset + 1] << 16 | data [offset + 2] << 8 | data [offset + 3]);
		}

		static void WriteUInt32 (byte [] data, int offset, uint value)
		{
			data [offset] = (byte) (value >> 24);
			data [offset + 1] = (byte) (value >> 16);
			data [offset + 2] = (byte) (value >> 8);
			data [offset + 3] = (byte) value;
		}
	}
}
