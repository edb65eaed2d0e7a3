/*
 * Starts the renderer server as a separate `dotnet` process and talks to it over loopback HTTP or
 * a Unix domain socket. Each request is a `CommandRequest` serialized with `BinaryFormatter`, and
 * each reply is deserialized as a `CommandResponse`. The constructor picks an endpoint, starts the
 * process and blocks until a `/ping` gets an answer, so callers can send at once. The process's
 * stdout and stderr are collected in `Output`, and non-200 answers show it in their exceptions.
 * `Dispose` kills the process tree and removes the socket file.
 */
using System.Diagnostics;
using System.Reflection;
using System.Net.Http;
using System.Net.Sockets;
using System.Runtime.Serialization.Formatters.Binary;
using System.Xml.Linq;
using MonoTouch.Design;

namespace Tests;

/// <summary>
/// The renderer server, started the way the IDE starts it (a process with HTTP_PORT or UNIX_PORT),
/// and a BinaryFormatter client for it.
/// </summary>
public sealed class Server : IDisposable
{
	/// <summary>
	/// `Single` throws unless the test assembly carries exactly one `RepositoryRoot` metadata
	/// attribute.
	/// </summary>
	public static readonly string Root = Path.GetFullPath (typeof (Server).Assembly.GetCustomAttributes<System.Reflection.AssemblyMetadataAttribute> ().Single (a => a.Key == "RepositoryRoot").Value);
	/// <summary>
	/// Offsetting by process id keeps test processes running side by side on different ports:
	/// process 4321 starts at 18821, and its first server gets 18822.
	/// </summary>
	static int nextPort = 18500 + Environment.ProcessId % 1000;

	readonly Process process;
	readonly string port;
	readonly bool unix;
	public readonly System.Text.StringBuilder Output = new ();

	public Server () : this (unix: false)
	{
	}

	public Server (bool unix, IDictionary<string, string> environment = null)
	{
		this.unix = unix;
		// A Unix endpoint is a fresh socket file path under the temp folder; an HTTP endpoint
		// takes the next port atomically, so fixtures built in parallel never share one.
		port = unix ? Path.Combine (Path.GetTempPath (), $"designer-{Guid.NewGuid ():N}.sock") : Interlocked.Increment (ref nextPort).ToString ();
		process = Start (unix ? "UNIX_PORT" : "HTTP_PORT", port, environment, Output);
		WaitUntilListening ();
	}

	public static Process Start (string portVariable, string port, IDictionary<string, string> environment, System.Text.StringBuilder output)
	{
		var info = new ProcessStartInfo ("dotnet", Path.Combine (AppContext.BaseDirectory, "MonoTouch.Design.Server.dll")) {
			RedirectStandardOutput = true,
			RedirectStandardError = true,
			UseShellExecute = false,
		};
		// Both inherited variables are cleared so that only `portVariable` is set. A null
		// `portVariable` leaves the server with neither.
		info.Environment.Remove ("UNIX_PORT");
		info.Environment.Remove ("HTTP_PORT");
		if (portVariable != null)
			info.Environment [portVariable] = port;
		info.Environment ["XCODE_APP_ROOT"] = Path.Combine (Root, "stubs", "Xcode.app");
		info.Environment ["MONOTOUCH_ASSEMBLY_ROOT"] = AppContext.BaseDirectory;
		info.Environment ["HOME"] = Path.Combine (Path.GetTempPath (), "designer-home");
		// Caller entries are applied last, so they override the defaults above.
		foreach (var pair in environment ?? new Dictionary<string, string> ())
			info.Environment [pair.Key] = pair.Value;
		var process = new Process { StartInfo = info };
		// Output events arrive on pool threads, so every append and every read of the builder
		// takes its lock.
		process.OutputDataReceived += (s, e) => { lock (output) output.AppendLine (e.Data); };
		process.ErrorDataReceived += (s, e) => { lock (output) output.AppendLine (e.Data); };
		process.Start ();
		process.BeginOutputReadLine ();
		process.BeginErrorReadLine ();
		return process;
	}

	/// <summary>
	/// Retries the ping every 200 ms. The exception filter stops catching once 60 seconds pass or
	/// the process exits, so the last failure then propagates. Any answer counts as ready, because
	/// `Send` does not check the status.
	/// </summary>
	void WaitUntilListening ()
	{
		var deadline = DateTime.Now.AddSeconds (60);
		while (true) {
			try {
				Send (new CommandRequest (RequestVerb.Get, "/ping"));
				return;
			} catch (Exception) when (DateTime.Now < deadline && !process.HasExited) {
				Thread.Sleep (200);
			}
		}
	}

	public CommandResponse Send (CommandRequest request)
	{
		var formatter = new BinaryFormatter ();
		var body = new MemoryStream ();
		formatter.Serialize (body, request);
		// Rewinds the serialized body; without this, `CopyTo` and `StreamContent` would send
		// nothing.
		body.Position = 0;
		if (unix) {
			// One connection per request: the body is written, then the reply is read back from
			// the same stream.
			using var socket = new Socket (AddressFamily.Unix, SocketType.Stream, ProtocolType.Unspecified);
			socket.Connect (new UnixDomainSocketEndPoint (port));
			using var stream = new NetworkStream (socket);
			body.CopyTo (stream);
			return (CommandResponse) formatter.Deserialize (stream);
		}
		using var client = new HttpClient { Timeout = TimeSpan.FromMinutes (2) };
		// The URL is always the root; the verb and route travel inside the serialized request.
		var answer = client.PostAsync ($"http://127.0.0.1:{port}/", new StreamContent (body)).Result;
		return (CommandResponse) formatter.Deserialize (answer.Content.ReadAsStream ());
	}

	public T Send<T> (RequestVerb verb, string path, object payload = null, IDictionary<string, string> parameters = null)
	{
		// With a payload, the request is a `CommandRequest<>` closed over the payload's runtime
		// type, built through reflection.
		var request = payload == null ? new CommandRequest (verb, path, parameters)
			: (CommandRequest) Activator.CreateInstance (typeof (CommandRequest<>).MakeGenericType (payload.GetType ()), verb, path, payload, parameters);
		var response = Send (request);
		if (response.Status != 200)
			lock (Output)
				throw new InvalidOperationException ($"{response.Status}: {response.Exception?.Message}\n{Output}");
		// Throws `InvalidCastException` if the server answered with a payload type other than `T`.
		return ((CommandResponse<T>) response).Payload;
	}

	public DesignSession CreateSession ()
	{
		return Send<DesignSession> (RequestVerb.Get, "/1/session");
	}

	// The model of a whole document (an element, or its XML), rendered in the session or in a new one.
	public ModelObject Render (object document, string session = null)
	{
		var xml = $"<render xamarin-freeze-misplacements=\"False\"><full>{document}</full></render>";
		// `document` is formatted into the XML, so an `XElement` contributes its markup.
		// `Assert.Single` requires exactly one returned model.
		return (ModelObject) Assert.Single (Send<object []> (RequestVerb.Post, $"/1/session/{session ?? CreateSession ().Id}/xml", xml));
	}

	public void LoadUserAssembly (string session)
	{
		var dll = File.ReadAllBytes (Path.Combine (AppContext.BaseDirectory, "UserAssembly.dll"));
		// The returned class dictionary is discarded; only the status check in `Send<T>` matters
		// here.
		Send<SerializableDictionary<CustomClassInfo>> (RequestVerb.Post, $"/1/session/{session}/assembly", new [] { new AssemblyResource { Name = "UserAssembly.dll", Content = dll } });
	}

	// A document under tests/Data.
	public static XElement Data (string path) => XElement.Load (Path.Combine (Root, "tests", "Data", path));

	public void Dispose ()
	{
		try {
			// `Kill(true)` ends the whole process tree. The catch covers a process that already
			// exited.
			process.Kill (true);
			process.WaitForExit ();
		} catch (InvalidOperationException) {
		}
		if (unix)
			File.Delete (port);
	}
}
