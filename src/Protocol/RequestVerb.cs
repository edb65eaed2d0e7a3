using System;

namespace MonoTouch.Design
{
	/// <summary>
	/// The verb of a command sent to the server; routes match on it together with the path.
	/// </summary>
	[Serializable]
	public enum RequestVerb
	{
		Get,
		Post,
	}
}
