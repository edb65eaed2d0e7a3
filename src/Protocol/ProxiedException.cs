using System;

namespace Xamarin.Designer
{
	/// <summary>
	/// A serialisable snapshot of an exception: its type, message and stack trace, and those of
	/// its inner exception. It carries a failure back to the IDE, which need not be able to load
	/// the exception's own type.
	/// </summary>
	[Serializable]
	public class ProxiedException
	{
		public ProxiedException (string message)
		{
			Message = message;
		}

		public ProxiedException (Exception inner)
		{
			TypeName = inner.GetType ().FullName;
			Message = inner.Message;
			StackTrace = inner.StackTrace;
			if (inner.InnerException != null)
				InnerException = new ProxiedException (inner.InnerException);
		}

		/// <summary>
		/// The full name of the exception's type, or null when the error was created from a
		/// message alone.
		/// </summary>
		public string TypeName { get; private set; }

		public string Message { get; private set; }

		public string StackTrace { get; private set; }

		public ProxiedException InnerException { get; private set; }

		public override string ToString ()
		{
			var text = TypeName == null ? Message : TypeName + ": " + Message;
			if (InnerException != null)
				text += " ---> " + InnerException;
			if (StackTrace != null)
				text += Environment.NewLine + StackTrace;
			return text;
		}
	}
}
