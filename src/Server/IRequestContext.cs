using System.IO;
using System.Runtime.Serialization.Formatters.Binary;
using System.Collections.Generic;
using System.Linq;

namespace MonoTouch.Design.Server
{
    /// <summary>
    /// Pairs an incoming command with the way to send its response.
    /// </summary>
    public interface IRequestContext
    {
        CommandRequest Request { get; }
        void SendResponse(CommandResponse response);
    }

	internal abstract class RequestContext : IRequestContext
	{
		static readonly BinaryFormatter serializer = new BinaryFormatter ();

		public CommandRequest Request { get; private set; }

		protected void DeserializeRequest (Stream stream)
		{
			lock (serializer) {
				Request = (CommandRequest) serializer.Deserialize (stream);
			}
		}

		protected void SerializeResponse (Stream stream, CommandResponse untypedResponse)
		{
			if (untypedResponse is CommandResponse<object[]>) {
				var response = (CommandResponse<object[]>) untypedResponse;

				var parents = new Queue<ModelObject> ();
				foreach (var p in response.Payload.OfType<ModelObject> ()) {
					parents.Enqueue (p.Parent);
					p.Parent = null;
				}

				lock (serializer) {
					serializer.Serialize (stream, response);
				}
				
				foreach (var p in response.Payload.OfType<ModelObject> ()) {
					p.Parent = parents.Dequeue ();
				}
			} else {
				lock (serializer) {
					serializer.Serialize (stream, untypedResponse);
				}
			}
		}
		
		public abstract void SendResponse (CommandResponse response);
	}
}
