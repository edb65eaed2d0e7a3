/*
 * Reads commands from a stream and writes replies back through one BinaryFormatter shared by every
 * context, whose binder limits the types a request may name. A transport subclass calls
 * DeserializeRequest once to fill Request, then implements SendResponse by passing its stream to
 * SerializeResponse. Each use of the shared formatter is locked on it so that concurrent contexts
 * never use it at once.
 */
using System;
using System.IO;
using System.Reflection;
using System.Runtime.Serialization;
using System.Runtime.Serialization.Formatters.Binary;
using System.Collections.Generic;
using System.Linq;

namespace MonoTouch.Design.Server
{
    public interface IRequestContext
    {
        CommandRequest Request { get; }
        void SendResponse(CommandResponse response);
    }

	internal abstract class RequestContext : IRequestContext
	{
		static readonly BinaryFormatter serializer = new BinaryFormatter { Binder = new ProtocolBinder () };

		/// <summary>
		/// Reads only the types a command is made of: this program's own, primitives, strings and
		/// enums, the System.Drawing structs, the generic collections and arrays of these. Any other
		/// type that a request names fails the read. Assemblies are found by simple name.
		/// </summary>
		class ProtocolBinder : SerializationBinder
		{
			public override Type BindToType (string assemblyName, string typeName)
			{
				var type = Type.GetType (typeName + ", " + assemblyName, name => Assembly.Load (name.Name), null, false);
				if (type == null || !IsProtocolType (type))
					throw new SerializationException ("Not a type of the protocol: " + typeName);
				return type;
			}

			/// <summary>
			/// Arrays are judged by their element type, and a generic type also needs every type
			/// argument to pass: List&lt;string&gt; passes, while List&lt;Type&gt; fails because
			/// Type is neither this program's, a primitive, nor from System.Collections.Generic.
			/// </summary>
			static bool IsProtocolType (Type type)
			{
				if (type.IsArray)
					return IsProtocolType (type.GetElementType ());
				if (type.IsGenericType && !type.GetGenericArguments ().All (IsProtocolType))
					return false;
				return type.Assembly == typeof (CommandRequest).Assembly || type.Assembly == typeof (System.Drawing.SizeF).Assembly
					|| type.IsPrimitive || type.IsEnum || type == typeof (string)
					|| (type.Assembly == typeof (object).Assembly && type.Namespace == "System.Collections.Generic");
			}
		}

		public CommandRequest Request { get; private set; }

		protected void DeserializeRequest (Stream stream)
		{
			lock (serializer) {
				Request = (CommandRequest) serializer.Deserialize (stream);
			}
		}

		protected void SerializeResponse (Stream stream, CommandResponse untypedResponse)
		{
			// Only an object[] payload gets this treatment. Each top-level ModelObject in it has
			// its Parent cleared before writing, so the formatter does not follow the parent into
			// the stream, and the parent is restored afterwards. The queue works because OfType
			// yields the same items in the same order both times. ModelObjects nested deeper keep
			// their parents.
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
