// Stand-in for the iOS SDK: objc_msgSend in the signatures the designer sends with.
using System;
using CoreGraphics;

namespace ObjCRuntime {
	public static partial class Messaging {
		/// <summary>
		/// In Xamarin these methods are P/Invokes of objc_msgSend and objc_msgSend_stret in
		/// libobjc. This stub instead passes the receiver, the selector and the boxed arguments to
		/// the managed Dispatcher, then unboxes its answer.
		/// </summary>
		public static IntPtr IntPtr_objc_msgSend (IntPtr receiver, IntPtr selector)
		{
			return (IntPtr) Dispatcher.Send (receiver, selector, new object [0], typeof (IntPtr));
		}

		public static IntPtr IntPtr_objc_msgSend_nint (IntPtr receiver, IntPtr selector, nint arg1)
		{
			return (IntPtr) Dispatcher.Send (receiver, selector, new object [] { arg1 }, typeof (IntPtr));
		}

		public static bool bool_objc_msgSend_IntPtr (IntPtr receiver, IntPtr selector, IntPtr arg1)
		{
			return (bool) Dispatcher.Send (receiver, selector, new object [] { arg1 }, typeof (bool));
		}

		public static IntPtr IntPtr_objc_msgSend_CGRect_IntPtr (IntPtr receiver, IntPtr selector, CGRect arg1, IntPtr arg2)
		{
			return (IntPtr) Dispatcher.Send (receiver, selector, new object [] { arg1, arg2 }, typeof (IntPtr));
		}

		public static void void_objc_msgSend (IntPtr receiver, IntPtr selector)
		{
			Dispatcher.Send (receiver, selector, new object [0], typeof (void));
		}

		public static int int_objc_msgSend (IntPtr receiver, IntPtr selector)
		{
			return (int) Dispatcher.Send (receiver, selector, new object [0], typeof (int));
		}

		public static bool bool_objc_msgSend (IntPtr receiver, IntPtr selector)
		{
			return (bool) Dispatcher.Send (receiver, selector, new object [0], typeof (bool));
		}

		public static void void_objc_msgSend_bool (IntPtr receiver, IntPtr selector, bool arg1)
		{
			Dispatcher.Send (receiver, selector, new object [] { arg1 }, typeof (void));
		}

		public static IntPtr IntPtr_objc_msgSend_int (IntPtr receiver, IntPtr selector, int arg1)
		{
			return (IntPtr) Dispatcher.Send (receiver, selector, new object [] { arg1 }, typeof (IntPtr));
		}

		public static void CGRect_objc_msgSend_stret_IntPtr (out CGRect retval, IntPtr receiver, IntPtr selector, IntPtr arg1)
		{
			retval = (CGRect) Dispatcher.Send (receiver, selector, new object [] { arg1 }, typeof (CGRect));
		}

		public static IntPtr IntPtr_objc_msgSend_bool_bool (IntPtr receiver, IntPtr selector, bool arg1, bool arg2)
		{
			return (IntPtr) Dispatcher.Send (receiver, selector, new object [] { arg1, arg2 }, typeof (IntPtr));
		}

		public static void void_objc_msgSend_int_bool (IntPtr receiver, IntPtr selector, int arg1, bool arg2)
		{
			Dispatcher.Send (receiver, selector, new object [] { arg1, arg2 }, typeof (void));
		}
	}
}
