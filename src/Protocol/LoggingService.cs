using System;

namespace MonoTouch.Design
{
	/// <summary>
	/// Writes the server's log lines to standard error, each with its time and level.
	/// </summary>
	public static class LoggingService
	{
		public static void LogInfo (string format, params object [] args)
		{
			Write ("INFO", Format (format, args));
		}

		public static void LogWarning (string format, params object [] args)
		{
			Write ("WARNING", Format (format, args));
		}

		public static void LogError (string format, params object [] args)
		{
			Write ("ERROR", Format (format, args));
		}

		public static void LogError (string message, Exception ex)
		{
			Write ("ERROR", message + " " + ex);
		}

		// A message with no arguments is written as it is, so braces in it need no escaping.
		static string Format (string format, object [] args)
		{
			if (args == null || args.Length == 0)
				return format;
			return string.Format (format, args);
		}

		static void Write (string level, string message)
		{
			Console.Error.WriteLine ("{0:HH:mm:ss.fff} [{1}] {2}", DateTime.Now, level, message);
		}
	}
}
