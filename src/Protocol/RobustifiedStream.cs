using System;
using System.IO;

namespace MonoTouch.Design
{
	/// <summary>
	/// Wraps a network stream (an HTTP body or a Unix socket) for BinaryFormatter: a read is
	/// repeated until it has all the bytes asked for or the stream ends, since a socket hands over
	/// what has arrived so far; the stream answers that it can't seek, and disposing it flushes and
	/// closes the inner stream, which completes an HTTP response.
	/// </summary>
	public class RobustifiedStream : Stream
	{
		Stream inner;

		public RobustifiedStream (Stream inner)
		{
			this.inner = inner;
		}

		public override bool CanRead {
			get { return inner.CanRead; }
		}

		public override bool CanSeek {
			get { return false; }
		}

		public override bool CanWrite {
			get { return inner.CanWrite; }
		}

		public override long Length {
			get { throw new NotSupportedException (); }
		}

		public override long Position {
			get { throw new NotSupportedException (); }
			set { throw new NotSupportedException (); }
		}

		public override int Read (byte [] buffer, int offset, int count)
		{
			int total = 0;
			while (total < count) {
				int read = inner.Read (buffer, offset + total, count - total);
				if (read <= 0)
					break;
				total += read;
			}
			return total;
		}

		public override void Write (byte [] buffer, int offset, int count)
		{
			inner.Write (buffer, offset, count);
		}

		public override void Flush ()
		{
			inner.Flush ();
		}

		public override long Seek (long offset, SeekOrigin origin)
		{
			throw new NotSupportedException ();
		}

		public override void SetLength (long value)
		{
			throw new NotSupportedException ();
		}

		protected override void Dispose (bool disposing)
		{
			if (disposing && inner != null) {
				try {
					inner.Flush ();
				} finally {
					inner.Dispose ();
					inner = null;
				}
			}
			base.Dispose (disposing);
		}
	}
}
