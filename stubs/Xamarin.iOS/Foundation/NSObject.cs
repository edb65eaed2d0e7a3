// Stand-in for the iOS SDK: NSObject, the root of every object with a native handle.
using System;
using System.Globalization;
using System.Threading.Tasks;
using CoreGraphics;
using ObjCRuntime;

namespace Foundation {
	public partial class NSObject : INativeObject, IDisposable {
		IntPtr handle;

		public NSObject () : this (IntPtr.Zero)
		{
		}

		protected NSObject (IntPtr handle)
		{
			this.handle = handle == IntPtr.Zero ? Runtime.NewHandle () : handle;
			Runtime.Register (this, this.handle);
		}

		public virtual IntPtr Handle => handle;

		public Class Class => new Class (GetType ());

		public virtual string Description => string.Format (CultureInfo.InvariantCulture, "<{0}: 0x{1:x}>", Class.GetName (GetType ()), handle.ToInt64 ());

		public override string ToString ()
		{
			return Description;
		}

		public virtual bool IsEqual (NSObject anObject)
		{
			return ReferenceEquals (this, anObject);
		}

		public virtual nuint GetNativeHash ()
		{
			return (nuint) handle.ToInt64 ();
		}

		public override bool Equals (object obj)
		{
			return obj is NSObject other && IsEqual (other);
		}

		public override int GetHashCode ()
		{
			return (int) GetNativeHash ();
		}

		public virtual bool RespondsToSelector (Selector sel)
		{
			return Dispatcher.RespondsToSelector (Handle, sel.Handle);
		}

		public virtual void AwakeFromNib ()
		{
		}

		// The stand-in keeps no retain counts, so a retain changes nothing.
		public NSObject DangerousRetain ()
		{
			return this;
		}

		public void InvokeOnMainThread (Action action)
		{
			MainLoop.Invoke (action);
		}

		// Sends the selector from the main loop once the delay has passed, with the argument when
		// the selector takes one (the receiver ignores it otherwise, as in Objective-C).
		public virtual void PerformSelector (Selector selector, NSObject withObject, double afterDelay)
		{
			var receiver = Handle;
			var sel = selector.Handle;
			var arg = withObject == null ? IntPtr.Zero : withObject.Handle;
			var args = selector.Name.Contains (':') ? new object [] { arg } : new object [0];
			Action send = () => Dispatcher.Send (receiver, sel, args, typeof (void));
			if (afterDelay <= 0)
				MainLoop.Post (send);
			else
				Task.Delay (TimeSpan.FromSeconds (afterDelay)).ContinueWith (t => MainLoop.Post (send));
		}

		public static NSObject FromObject (object obj)
		{
			switch (obj) {
			case null:
				return null;
			case NSObject o:
				return o;
			case string s:
				return new NSString (s);
			case bool b:
				return NSNumber.FromBoolean (b);
			case int i:
				return NSNumber.FromInt32 (i);
			case float f:
				return NSNumber.FromFloat (f);
			case double d:
				return NSNumber.FromDouble (d);
			case nfloat nf:
				return NSNumber.FromDouble (nf);
			case CGSize size:
				return NSValue.FromCGSize (size);
			}
			throw new ArgumentException (string.Format ("Don't know how to turn a {0} into an NSObject", obj.GetType ()));
		}

		public void Dispose ()
		{
			Dispose (true);
			GC.SuppressFinalize (this);
		}

		// Disposing drops the handle from the object table; the handle itself stays readable.
		protected virtual void Dispose (bool disposing)
		{
			Runtime.Unregister (handle);
		}
	}
}
