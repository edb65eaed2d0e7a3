// Stand-in for the iOS SDK: NSData, bytes kept in unmanaged memory so that Bytes is a real pointer.
using System;
using System.IO;
using System.Runtime.InteropServices;
using System.Text;

namespace Foundation {
	public partial class NSData : NSObject {
		IntPtr bytes;
		readonly int length;

		internal NSData (byte [] data)
		{
			length = data.Length;
			bytes = Marshal.AllocHGlobal (Math.Max (length, 1));
			Marshal.Copy (data, 0, bytes, length);
		}

		public static NSData FromArray (byte [] buffer)
		{
			return new NSData (buffer);
		}

		public static NSData FromStream (Stream stream)
		{
			using (var copy = new MemoryStream ()) {
				stream.CopyTo (copy);
				return new NSData (copy.ToArray ());
			}
		}

		public static NSData FromString (string s)
		{
			return new NSData (Encoding.UTF8.GetBytes (s));
		}

		public nuint Length => (nuint) (uint) length;

		public IntPtr Bytes => bytes;

		protected override void Dispose (bool disposing)
		{
			if (bytes != IntPtr.Zero) {
				Marshal.FreeHGlobal (bytes);
				bytes = IntPtr.Zero;
			}
			base.Dispose (disposing);
		}
	}
}
