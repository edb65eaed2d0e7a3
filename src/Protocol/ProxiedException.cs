using System;

namespace Xamarin.Designer
{
	/// <summary>
	/// A serialisable snapshot of an exception: its type and message. It carries a failure back to
	/// the IDE, which need not be able to load the exception's own type.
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
		}

		/// <summary>
		/// The full name of the exception's type, or null when the error was created from a
		/// message alone.
		/// </summary>
		public string TypeName { get; private set; }

		public string Message { get; private set; }
	}
}
