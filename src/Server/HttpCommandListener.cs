/*
 * Accepts command requests over HTTP on the given port for any host name. Each request is wrapped
 * in an HttpContext, which reads and deserializes the body, and is then passed to the base class's
 * main-thread handler. The reply is written back as a binary body.
 */
using System;
using System.IO;
using System.Net;
using System.Linq;

namespace MonoTouch.Design.Server {
	public class HttpCommandListener : CommandListener
	{
		private HttpListener listener;
		
		public HttpCommandListener (string port) : base()
		{
			this.listener = new HttpListener();
			// The "*" host means the prefix matches requests sent to any host name on this port.
			this.listener.Prefixes.Add ("http://*:" + port + "/");
		}
		
		public override void Listen ()
		{
			this.listener.Start();
			// Starts the asynchronous accept loop, and HandleRequest re-arms it each time it runs.
			this.listener.BeginGetContext (HandleRequest, null);
		}
		
		private void HandleRequest (IAsyncResult iar)
		{
			var ctx = this.listener.EndGetContext (iar);
			
			// Setup for next
			this.listener.BeginGetContext (HandleRequest, null);
			
			HandleRequestOnMainThread (new HttpContext (ctx));
		}
		
		private class HttpContext : RequestContext
		{
			private HttpListenerContext ctx;
			public HttpContext (HttpListenerContext ctx)
			{
				this.ctx = ctx;
				// The request body is read here, on the listener callback thread, before the
				// context is handed on to the main-thread handler.
				DeserializeRequest (new RobustifiedStream (ctx.Request.InputStream));
			}
			
			public override void SendResponse (CommandResponse response)
			{
				using (var ms = new MemoryStream ()) {
					
					// The response is serialized into memory first so its length is known and
					// ContentLength64 can be set before any body bytes are written.
					SerializeResponse (ms, response);
					ctx.Response.ContentType = "application/octet-stream";
					ctx.Response.ContentLength64 = ms.Length;
				
					using (var rs = new RobustifiedStream (ctx.Response.OutputStream))
						rs.Write (ms.ToArray(), 0, (int)ms.Length);
				}
			}
		}
	}
}
