/*
 * Hosts the designer's command server: Create picks a Unix-socket or HTTP listener from
 * environment variables, and each incoming request is passed through HandleRequestOnMainThread to
 * HandleRequest. HandleRequest builds a Router, offers it every route in turn, and the first
 * handler whose verb and path prefix match produces the response that the Router sends when it is
 * disposed. Per-session routes are generated from the shared sessions dictionary, so a client must
 * first GET /1/session to obtain an id before it can post XML, resources, assemblies or XAML for
 * that session. Handlers signal client errors by throwing HttpException, which the Router turns
 * into an error response.
 */
using System;
using System.IO;
using System.Collections.Generic;
using System.Drawing;
using System.Linq;
using System.Runtime.Serialization.Formatters.Binary;
using System.Xml.Linq;
using Foundation;
using MonoTouch.Design.XamlViewer;

using Xamarin.Forms.Previewer;

namespace MonoTouch.Design.Server
{
	public abstract class CommandListener 
	{
		/// <summary>
		/// Carries an HTTP status code so Router.Route can answer with that code and message
		/// instead of the generic 500.
		/// </summary>
		class HttpException : Exception {
			public HttpException (int statusCode, string message) : base (message) 
			{
				StatusCode = statusCode;
			}

			public int StatusCode { get; private set; }
		}
		
		/// <summary>
		/// Maps each GUID session id to its controller; both readers and writers lock the
		/// dictionary itself.
		/// </summary>
		Dictionary<string, SessionController> sessions;
		
		public CommandListener ()
		{
			sessions = new Dictionary<string, SessionController> ();
		}

		public event EventHandler AssembliesLoaded;
		
		/// <summary>
		/// Walks from MyDocuments up through every parent directory and returns true as soon as the
		/// marker file exists in any of them, e.g. /home/user/Documents, then /home/user, /home, /,
		/// stopping when GetDirectoryName yields null or empty above the root.
		/// </summary>
		static bool UseHttpListener {
			get {
				for(var myDocuments = System.Environment.GetFolderPath (Environment.SpecialFolder.MyDocuments); !string.IsNullOrEmpty (myDocuments); myDocuments = Path.GetDirectoryName (myDocuments)) {
					if (File.Exists (Path.Combine (myDocuments, "xamarin-ios-designer-enable-http")))
						return true;
				}

				return false;
			}
		}

		/// <summary>
		/// Precedence is UNIX_PORT, then HTTP_PORT, then port 8085 if the marker file is found;
		/// with none of these it logs an error and returns null, so callers must handle a null
		/// listener.
		/// </summary>
		public static CommandListener Create ()
		{
			string localportEnv = Environment.GetEnvironmentVariable ("UNIX_PORT");
			if (localportEnv != null)
				return new UnixCommandListener (localportEnv);

			string httpportEnv = Environment.GetEnvironmentVariable ("HTTP_PORT");
			if (httpportEnv == null) {
				if (UseHttpListener) {
					httpportEnv = "8085";
				} else {
					LoggingService.LogError ("You must specify either the `UNIX_PORT` or `HTTP_PORT` environment variable to launch the renderer");
					return null;
				}
			}

			return new HttpCommandListener (httpportEnv);
		}

		public abstract void Listen ();

		internal void HandleRequestOnMainThread (IRequestContext ctx)
		{
			// HandleRequest is queued through NativeExtensions.SafeInvokeOnMainThread rather than
			// run on the listener's own thread.
			NativeExtensions.SafeInvokeOnMainThread (() => HandleRequest (ctx));
		}

		void HandleRequest (IRequestContext ctx)
		{
			// Disposing the Router is what sends the response, so every route must be registered
			// inside this using block.
			using (var r = new Router (ctx)) {
				r.Route<DesignSession> (RequestVerb.Get, "/1/session", CreateSession);
				r.Route<string> (RequestVerb.Post, "/1/convert", ConvertXml);

				// Session routes are rebuilt on every request from the current dictionary, so a
				// session's xml, resources, assembly and xaml paths exist only after CreateSession
				// has added it; the matching SessionController is handed to the handler as its
				// second argument.
				lock (sessions) {
					foreach (var item in sessions) {

						r.Route<SessionController, object []> (RequestVerb.Post, string.Format ("/1/session/{0}/xml", item.Key), LoadXml, item.Value);
						r.Route<SessionController, FontLibrary.FontInfo []> (RequestVerb.Post, string.Format ("/1/session/{0}/resources", item.Key), PostResources, item.Value);
						r.Route<SessionController, SerializableDictionary<CustomClassInfo>> (RequestVerb.Post, string.Format ("/1/session/{0}/assembly", item.Key), LoadAssembly, item.Value);
						r.Route<SessionController, RenderData> (RequestVerb.Post, string.Format ("/1/session/{0}/xaml", item.Key), RenderXaml, item.Value);
					}
				}

				// No route matched both verb and path prefix, so a 404 is set here and sent when
				// the Router is disposed.
				if (!r.RouteFound) {
					LoggingService.LogError ("Unrecognized request: {0} {1}", ctx.Request.Verb, ctx.Request.Path);
					r.ErrorResponse (404, string.Format ("Couldn't {0} {1}", ctx.Request.Verb, ctx.Request.Path));
				}
			}
		}

		/// <summary>
		/// Draws GUIDs until one is not already a key, registers a new controller under it and
		/// returns that controller's Session; the unused parameter only fits the delegate shape
		/// Route expects.
		/// </summary>
		DesignSession CreateSession (CommandRequest request, object unused)
		{
			lock (sessions) {
				string sessionId;
				do {
					sessionId = Guid.NewGuid ().ToString ();
				} while (sessions.ContainsKey (sessionId));
				
				var controller = new SessionController (sessionId);
				sessions.Add (sessionId, controller);
				return controller.Session;
			}
		}

		RenderData RenderXaml (CommandRequest untypedRequest, SessionController controller)
		{
			// Tell the image library to duplicate resources with "@2x" appended if an identically named image can't be found
			controller.ImageResources.DuplicateImages = true;

			// This sets up the ImageSource.FromFile handler
			controller.ImageResources.SetCurrent ();

			// This cast sits outside the try, so a wrongly typed payload reaches Router.Route's
			// generic handler and becomes a 500, whereas failures inside the try are returned as
			// RenderData with status 200.
			var request = (CommandRequest<XamlRenderContext>) untypedRequest;
			
			try {
				var context = request.Payload;
				
				Renderer.ScaleFactor = context.ContentScale;

				// Sizes arrive in pixels and are divided by ContentScale into points, e.g.
				// 750x1334 at scale 2 becomes 375x667.
				context = context.WithSizes (context.Sizes.Select (s => new SizeF (s.Width / context.ContentScale, s.Height / context.ContentScale)));
				var filenames = XamlToPng.RenderXamls (context);
				return new RenderData (filenames);
			} catch (XamarinFormsBaseClassNotFoundException) {
				return new RenderData { BaseClassNotFound = true };
			} catch (XamarinFormsTooOldException) {
				return new RenderData { XamarinFormsTooOld = true };
			} catch (XamarinFormsDefaultConstructorNotFoundException) {
				return new RenderData { XamarinFormsNoDefaultConstructor = true };
			}catch (LoadXamlException ex) {
				// The inner exception is what gets proxied back, not the LoadXamlException
				// wrapper.
				return new RenderData (new Xamarin.Designer.ProxiedException (ex.InnerException));
			} catch (Exception ex) {
				return new RenderData (new Xamarin.Designer.ProxiedException (ex));
			}
		}

		object [] LoadXml (CommandRequest untypedRequest, SessionController controller)
		{
			var request = untypedRequest as CommandRequest<string>;

			if (request == null) {
				LoggingService.LogError ("Invalid request: {0}", request);
				throw new HttpException (400, "Bad request");
			}

			// viewstohide is a comma-separated list with empty entries dropped, e.g. "a,,b" gives
			// ["a", "b"]; when absent it stays null.
			string [] viewsToHide = null;
			if (request.Parameters != null && request.Parameters.ContainsKey ("viewstohide"))
				viewsToHide = request.Parameters ["viewstohide"].Split (new [] { ',' }, StringSplitOptions.RemoveEmptyEntries);

			XElement root;
			try {
				root = XDocument.Parse (request.Payload).Root;
			} catch (System.Xml.XmlException ex) {
				LoggingService.LogError ("Invalid XML posted to LoadXml:", ex);
				throw new HttpException (400, "Bad request");
			}

			// A batch child takes priority: every element in it is reloaded against the first
			// child of documentContext, giving one result per element; otherwise full and
			// optimised are handled, and when both are present the optimised results replace the
			// full ones.
			if (root.Name == "render") {
				object [] results = null;
				var batch = root.Element ("batch");
				if (batch != null) {
					var documentContext = root.Element ("documentContext").Elements ().First ();
					var now = DateTime.Now;
					results = (from e in batch.Elements () select controller.LoadBatchedXml (documentContext, e, viewsToHide)).ToArray ();
					LoggingService.LogInfo ("Performed batched reload in {0}ms", (int) (DateTime.Now - now).TotalMilliseconds);
					return results;
				}

				var full = root.Element ("full");
				var optimised = root.Element ("optimised");
				// The attribute must be present and parse as a boolean, otherwise bool.Parse
				// throws and the request ends as a 500.
				var freezeMisplacements = bool.Parse ((string) root.Attribute ("xamarin-freeze-misplacements"));

				// Without a full document, a partial reload needs a RootContext left by an earlier
				// full load.
				if (full == null && controller.RootContext == null) {
					throw new PartialReloadFailedException ();
				}

				if (full != null) {
					var now = DateTime.Now;
					// The full element must hold exactly one child; Single throws on zero or
					// several.
					results = new [] { controller.LoadFullXml (full.Elements ().Single (), freezeMisplacements, viewsToHide) };
					LoggingService.LogInfo ("Reloaded full xml in {0}ms", (int) (DateTime.Now - now).TotalMilliseconds);
				}

				if (optimised != null) {
					var now = DateTime.Now;

					try {
						results = controller.LoadOptimisedXml (optimised.Elements ().ToArray (), freezeMisplacements, viewsToHide);
					} catch (Exception ex) {
						LoggingService.LogError ("An error occurred during optimised reloading", ex);
						throw new PartialReloadFailedException ("An error occurred during optimised reloading");
					}

					LoggingService.LogInfo ("Reloaded partial xml in {0}ms", (int) (DateTime.Now - now).TotalMilliseconds);
				}

				if (results != null)
					return results;
			}

			// Reached when the root is not render or when it holds neither batch, full nor
			// optimised.
			throw new NotSupportedException ("Invalid render command sent to the server");
		}

		FontLibrary.FontInfo [] PostResources (CommandRequest untypedRequest, SessionController controller)
		{
			var request = untypedRequest as CommandRequest<ImageResource []>;

			if (request == null) {
				LoggingService.LogError ("Invalid request: {0}", request);
				throw new HttpException (400, "Bad request");
			}

			controller.PostResources (request.Payload);
			// Replies with the session's user fonts as they stand after the posted resources are
			// applied.
			return controller.FontLibrary.UserFonts;
		}

		SerializableDictionary<CustomClassInfo> LoadAssembly (CommandRequest untypedRequest, SessionController controller)
		{
			var request = untypedRequest as CommandRequest<AssemblyResource []>;

			if (request == null) {
				LoggingService.LogError ("Invalid request: {0}", request);
				throw new HttpException (400, "Bad request");
			}

			controller.LoadAssemblies (request.Payload);
			// The registrar is refreshed after the assemblies load and before the session's custom
			// classes are returned.
			XamlToPng.RefreshXamarinFormsRegistrar ();
			return controller.CustomClassManager.Classes;
		}

		string ConvertXml (CommandRequest untypedRequest, object unused)
		{
			var request = untypedRequest as CommandRequest<string>;

			if (request == null) {
				LoggingService.LogError ("Invalid request: {0}", request);
				throw new HttpException (400, "Bad request");
			}

			var inputString = request.Payload;
			XElement root;
			try {
				root = XDocument.Parse (inputString).Root;
			} catch (System.Xml.XmlException ex) {
				LoggingService.LogError ("Invalid XML posted to ConvertXml:", ex);
				throw new HttpException (400, "Bad request");
			}

			FileFormat format;
			string formatName;
			Type t;
			// The optional from parameter names a type through Type.GetType; it is used only if it
			// resolves and derives from FileFormat, and is created through its parameterless
			// constructor, otherwise the format is chosen from the root element.
			if (request.Parameters != null && request.Parameters.TryGetValue ("from", out formatName) && (t = Type.GetType (formatName, throwOnError: false)) != null && typeof (FileFormat).IsAssignableFrom (t)) {
				format = (FileFormat) Activator.CreateInstance (t);
			} else {
				format = FileFormat.GetFormat (root);
			}

			// Conversion is given the ibtool path under
			// SessionController.XcodeDeveloperRoot/usr/bin.
			return format.TryConvert (Path.Combine (SessionController.XcodeDeveloperRoot, "usr", "bin", "ibtool"), inputString);
		}

		/// <summary>
		/// Holds one pending response per request; each call to Route, ErrorResponse or
		/// ExceptionResponse overwrites it, and Dispose sends whatever is left.
		/// </summary>
		class Router : IDisposable
		{
			IRequestContext ctx;
			CommandResponse response;
			
			public Router (IRequestContext ctx)
			{
				this.ctx = ctx;
			}
			
			public bool RouteFound { get; private set; }
			
			public void Route<TReturn> (RequestVerb method, string path, Func<CommandRequest, object, TReturn> action) where TReturn : class
			{
				// Session-less routes reuse the two-argument overload with a null session.
				this.Route<object, TReturn> (method, path, action, null);
			}
			
			public void Route<TSession, TReturn> (RequestVerb method, string path, Func<CommandRequest, TSession, TReturn> action, TSession session) where TReturn : class where TSession : class
			{
				// A route matches on exact verb and a path prefix, so "/1/session/abc/xml" matches
				// the route built for session abc.
				if (ctx.Request.Verb != method)
					return;

				if (!ctx.Request.Path.StartsWith (path))
					return;

				try {
					// Set before the handler runs so a throwing handler still counts as found and
					// its error is not replaced by the 404 in HandleRequest.
					RouteFound = true;

					var ret = action (ctx.Request, session);
					if (ret != null) {
						response = new CommandResponse<TReturn> ()
						{
							ContentType = "application/octet-stream",
							Status = 200,
							Payload = ret
						};
					} else {
						// A null handler result becomes a 204 with no payload.
						response = new CommandResponse () 
						{
							Status = 204 // No content, don't parse!
						};
					}
				} catch (HttpException ex) {
					ErrorResponse (ex.StatusCode, ex.Message);
				} catch (IPhoneDesignerException ex) {
					ErrorResponse ((int) ex.StatusCode, ex.Message);
				} catch (Exception ex) {
					LoggingService.LogError ("UNHANDLED EXCEPTION:", ex);
					ExceptionResponse (500, ex);
				}
			}
			
			public void ErrorResponse (int code, string message)
			{
				response = new CommandResponse<string> () { Status = code, Exception = new Xamarin.Designer.ProxiedException (new ApplicationException (message)), Payload = message };
			}
			
			public void ExceptionResponse (int code, Exception e)
			{
				response = new CommandResponse () { Status = code, Exception = new Xamarin.Designer.ProxiedException (e) };
			}
			
			public void Dispose ()
			{
				// Failures while sending are swallowed so disposal never throws out of
				// HandleRequest.
				try {
					if (response != null)
						ctx.SendResponse (response);
				} catch { }
			}
		}
		
	}
}
