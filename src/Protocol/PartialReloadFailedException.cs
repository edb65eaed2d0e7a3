using System;

namespace MonoTouch.Design
{
	/// <summary>
	/// Thrown when a partial (optimised) reload can't be applied, e.g. when no full document was
	/// loaded before it; the IDE then sends the full document.
	/// </summary>
	[Serializable]
	public class PartialReloadFailedException : Exception
	{
		public PartialReloadFailedException ()
			: base ("A partial reload needs a fully loaded document")
		{
		}

		public PartialReloadFailedException (string message) : base (message)
		{
		}
	}
}
