using System;
using System.Net;

namespace MonoTouch.Design
{
	/// <summary>
	/// A failure that answers a command with its own status code and message rather than a 500.
	/// </summary>
	[Serializable]
	public class IPhoneDesignerException : Exception
	{
		public IPhoneDesignerException (HttpStatusCode statusCode, string message) : base (message)
		{
			StatusCode = statusCode;
		}

		public HttpStatusCode StatusCode { get; private set; }
	}
}
