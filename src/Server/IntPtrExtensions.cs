/*
 * Returns the pointer's address as a raw signed 64-bit integer.
 */
using System;

namespace MonoTouch.Design.Server
{
	internal static class IntPtrExtensions
	{
		public static unsafe long ToRawInt64 (this IntPtr ptr)
		{
			return (long) ptr.ToPointer ();
		}
	}
}
