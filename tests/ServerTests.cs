/*
 * xUnit class fixture around an HTTP `Server`, shared by the tests in a class and reused by the
 * watch and XAML tests. Its own tests cover session creation, unknown routes, the Unix socket
 * transport and startup with no port.
 */
using MonoTouch.Design;

namespace Tests;

public class ServerTests : IClassFixture<ServerTests.Http>
{
	public class Http : IDisposable
	{
		/// <summary>
		/// xUnit creates this fixture once per test class and disposes it after the class's last
		/// test, so the tests in a class share one server.
		/// </summary>
		public readonly Server Server = new ();
		public void Dispose () => Server.Dispose ();
	}

	readonly Server server;

	public ServerTests (Http http)
	{
		server = http.Server;
	}

	[Fact]
	public void CreatesASessionFromThisMachine ()
	{
		var first = server.CreateSession ();
		var second = server.CreateSession ();

		Assert.NotEqual (first.Id, second.Id);
		Assert.True (first.IosVersion >= new Version (10, 0));
		Assert.Equal (new Version (8, 3), first.XcodeVersion);
		Assert.NotEmpty (first.DefaultPredefinedColors);
		Assert.Contains ("MonoTouch.Design.Server.dll", first.LoadedAssemblies);
		Assert.NotNull (first.FontLibrary);
	}

	[Fact]
	public void AnswersAnUnknownRouteWith404 ()
	{
		// A bare request with no session route must come back as a 404 response rather than as a
		// thrown exception.
		var response = server.Send (new CommandRequest (RequestVerb.Post, "/1/session/none/xml"));

		Assert.Equal (404, response.Status);
		Assert.Equal ("Couldn't Post /1/session/none/xml", response.Exception.Message);
	}

	[Fact]
	public void AnswersTheSameOverAUnixSocket ()
	{
		// Starts a separate server on its own socket file, which the `using` disposes when the
		// test ends.
		using var unix = new Server (unix: true);

		var session = unix.CreateSession ();
		var response = unix.Send (new CommandRequest (RequestVerb.Get, "/2/nothing"));
		// A request carrying a type outside the protocol is not read: the connection closes unanswered.
		Assert.ThrowsAny<Exception> (() => unix.Send (new CommandRequest<Version> (RequestVerb.Get, "/1/session", new Version (1, 0))));

		Assert.Equal (36, session.Id.Length);
		Assert.Equal (404, response.Status);
	}

	[Fact]
	public void EndsWithSuccessWithoutAPort ()
	{
		var output = new System.Text.StringBuilder ();
		using var process = Server.Start (null, null, null, output);

		Assert.True (process.WaitForExit (60000));
		// The parameterless wait also waits for the redirected output to be fully read, so the
		// message check sees every line.
		process.WaitForExit ();
		Assert.Equal (0, process.ExitCode);
		lock (output)
			Assert.Contains ("You must specify either the `UNIX_PORT` or `HTTP_PORT`", output.ToString ());
	}
}
