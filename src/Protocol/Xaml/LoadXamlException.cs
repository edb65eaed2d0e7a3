using System;

namespace MonoTouch.Design.XamlViewer
{
	/// <summary>
	/// The toolkit failed to build the page from the posted XAML; the toolkit's own error is the
	/// inner exception.
	/// </summary>
	public class LoadXamlException : Exception
	{
		public LoadXamlException (Exception inner) : base (inner.Message, inner)
		{
		}
	}
}
