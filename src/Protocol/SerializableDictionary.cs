using System;
using System.Collections.Generic;
using System.Runtime.Serialization;

namespace MonoTouch.Design
{
	/// <summary>
	/// A dictionary keyed by string that BinaryFormatter can carry to the IDE.
	/// </summary>
	[Serializable]
	public class SerializableDictionary<T> : Dictionary<string, T>
	{
		public SerializableDictionary ()
		{
		}

		protected SerializableDictionary (SerializationInfo info, StreamingContext context) : base (info, context)
		{
		}
	}
}
