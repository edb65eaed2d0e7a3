/*
 * Gives callers fixed-shape static message-send methods whose names spell the return type first,
 * then the argument types that follow the receiver and selector. Each method passes its arguments
 * on unchanged and returns whatever the matching ObjCRuntime.Messaging method returns. The class
 * keeps no state, so the calls need no set order.
 */
using System;
using CoreGraphics;

namespace MonoTouch.Design
{
	/// <summary>
	/// objc_msgSend entry points with fixed argument shapes; each forwards to the runtime's
	/// ObjCRuntime.Messaging method of the same name.
	/// </summary>
	public static class MessagingCompat
	{
		public static IntPtr IntPtr_objc_msgSend (IntPtr receiver, IntPtr selector)
		{
			return ObjCRuntime.Messaging.IntPtr_objc_msgSend (receiver, selector);
		}

		/// <summary>
		/// The argument stays a nint, so its width follows the process's pointer size, unlike the
		/// int overload below.
		/// </summary>
		public static IntPtr IntPtr_objc_msgSend_nint (IntPtr receiver, IntPtr selector, System.nint arg1)
		{
			return ObjCRuntime.Messaging.IntPtr_objc_msgSend_nint (receiver, selector, arg1);
		}

		public static IntPtr IntPtr_objc_msgSend_int (IntPtr receiver, IntPtr selector, int arg1)
		{
			return ObjCRuntime.Messaging.IntPtr_objc_msgSend_int (receiver, selector, arg1);
		}

		public static IntPtr IntPtr_objc_msgSend_bool_bool (IntPtr receiver, IntPtr selector, bool arg1, bool arg2)
		{
			return ObjCRuntime.Messaging.IntPtr_objc_msgSend_bool_bool (receiver, selector, arg1, arg2);
		}

		/// <summary>
		/// The rectangle goes by value as the first argument, ahead of the pointer argument.
		/// </summary>
		public static IntPtr IntPtr_objc_msgSend_CGRect_IntPtr (IntPtr receiver, IntPtr selector, CGRect arg1, IntPtr arg2)
		{
			return ObjCRuntime.Messaging.IntPtr_objc_msgSend_CGRect_IntPtr (receiver, selector, arg1, arg2);
		}

		/// <summary>
		/// The native answer comes back already as a C# bool.
		/// </summary>
		public static bool bool_objc_msgSend (IntPtr receiver, IntPtr selector)
		{
			return ObjCRuntime.Messaging.bool_objc_msgSend (receiver, selector);
		}

		public static bool bool_objc_msgSend_IntPtr (IntPtr receiver, IntPtr selector, IntPtr arg1)
		{
			return ObjCRuntime.Messaging.bool_objc_msgSend_IntPtr (receiver, selector, arg1);
		}

		public static int int_objc_msgSend (IntPtr receiver, IntPtr selector)
		{
			return ObjCRuntime.Messaging.int_objc_msgSend (receiver, selector);
		}

		/// <summary>
		/// No result is returned, so this form suits only selectors whose answer the caller
		/// ignores.
		/// </summary>
		public static void void_objc_msgSend (IntPtr receiver, IntPtr selector)
		{
			ObjCRuntime.Messaging.void_objc_msgSend (receiver, selector);
		}

		public static void void_objc_msgSend_bool (IntPtr receiver, IntPtr selector, bool arg1)
		{
			ObjCRuntime.Messaging.void_objc_msgSend_bool (receiver, selector, arg1);
		}

		public static void void_objc_msgSend_int_bool (IntPtr receiver, IntPtr selector, int arg1, bool arg2)
		{
			ObjCRuntime.Messaging.void_objc_msgSend_int_bool (receiver, selector, arg1, arg2);
		}

		/// <summary>
		/// The rectangle comes back through the out parameter rather than as a return value, as the
		/// stret form requires.
		/// </summary>
		public static void CGRect_objc_msgSend_stret_IntPtr (out CGRect result, IntPtr receiver, IntPtr selector, IntPtr arg1)
		{
			ObjCRuntime.Messaging.CGRect_objc_msgSend_stret_IntPtr (out result, receiver, selector, arg1);
		}
	}
}
