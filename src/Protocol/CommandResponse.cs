using System;

namespace MonoTouch.Design
{
	/// <summary>
	/// The answer to a command: an HTTP-style status, and the failure when there was one.
	/// </summary>
	[Serializable]
	public class CommandResponse
	{
		public string ContentType { get; set; }

		public int Status { get; set; }

		public Xamarin.Designer.ProxiedException Exception { get; set; }
	}

	/// <summary>
	/// An answer that carries a result.
	/// </summary>
	[Serializable]
	public class CommandResponse<T> : CommandResponse
	{
		public T Payload { get; set; }
	}
}
