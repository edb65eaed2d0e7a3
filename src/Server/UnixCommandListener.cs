/*
 * Accepts Unix socket connections one at a time on a thread-pool thread. Each client's request is
 * read, passed to HandleRequestOnMainThread, and the client is disposed once that call returns.
 */
using System;
using System.Threading;

using Mono.Unix;

namespace MonoTouch.Design.Server
{
	public class UnixCommandListener : CommandListener
	{
		class UnixContext : RequestContext
		{
			UnixClient client;

			public UnixContext (UnixClient client)
			{
				this.client = client;
				// The request is read as soon as the context is built, before the context is
				// handed on.
				DeserializeRequest (new RobustifiedStream (client.GetStream ()));
			}
			
			public override void SendResponse (CommandResponse response)
			{
				SerializeResponse (new RobustifiedStream (client.GetStream ()), response);
			}
		}
		
		UnixListener listener;

		public UnixCommandListener (string port)
		{
			LoggingService.LogInfo ("Listener setup on end point: {0}", port);
			listener = new UnixListener (port);
		}

		public override void Listen ()
		{
			listener.Start ();
			ThreadPool.QueueUserWorkItem (AcceptLoop);
		}

		void AcceptLoop (object state)
		{
			// A failure with one client is logged and the loop moves on to the next connection;
			// the loop never exits.
			while (true) {
				try {
					using (var client = listener.AcceptUnixClient ()) {
						var now = DateTime.Now;

						var ctx = new UnixContext (client);
						HandleRequestOnMainThread (ctx);

						LoggingService.LogInfo ("Total time required to handle request: {0}ms", (int) (DateTime.Now - now).TotalMilliseconds);
					}
				} catch (Exception ex) {
					LoggingService.LogError ("Failed to retrieve request", ex);
				}
			}
		}
	}
}
