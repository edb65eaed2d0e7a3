using System;
using System.Collections.Generic;

namespace MonoTouch.Design
{
	/// <summary>
	/// A command from the IDE: what to do (Verb and Path) and its optional named parameters. It
	/// travels through BinaryFormatter, so what it holds must be serialisable.
	/// </summary>
	[Serializable]
	public class CommandRequest
	{
		public CommandRequest (RequestVerb verb, string path, IDictionary<string, string> parameters = null)
		{
			Verb = verb;
			Path = path;
			Parameters = parameters;
		}

		public RequestVerb Verb { get; set; }

		public string Path { get; set; }

		/// <summary>
		/// Named parameters of the command, or null when it has none.
		/// </summary>
		public IDictionary<string, string> Parameters { get; set; }

		public override string ToString ()
		{
			return string.Format ("{0} {1}", Verb, Path);
		}
	}

	/// <summary>
	/// A command that carries a body, e.g. the XML of a document or the resources to register.
	/// </summary>
	[Serializable]
	public class CommandRequest<T> : CommandRequest
	{
		public CommandRequest (RequestVerb verb, string path, T payload, IDictionary<string, string> parameters = null)
			: base (verb, path, parameters)
		{
			Payload = payload;
		}

		public T Payload { get; set; }
	}
}
