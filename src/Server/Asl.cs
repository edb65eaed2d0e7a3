/*
 * Reads message text from the system log through native ASL calls. GetLogLines builds a query with
 * a whole-second lower bound and an optional upper bound, runs the search, and walks the response
 * one message at a time. It filters each result again by seconds and nanoseconds, so only messages
 * strictly between the two instants are yielded. Results are produced lazily, and the native
 * handles are released in the finally block.
 */
using System;
using System.Diagnostics;
using System.Runtime.InteropServices;
using System.Collections.Generic;

namespace MonoTouch.Design.Server
{
	public static class Asl
	{
		const string Library = "libSystem.dylib";

		const string AslKeyTime = "Time";
		const string AslKeyTimeNsec = "TimeNanoSec";
		const string AskKeyHost = "Host";
		const string AslKeySender = "Sender";
		const string AslKeyPid = "PID";
		const string AslKeyMsg = "Message";
		const string AslKeyMsgId = "ASLMessageID";
		const string AslKeyRefPid = "RefPID";
		const string AslKeyRefProc = "RefProc";
	    const string AslKeyAuxiliaryTitle = "ASLAuxTitle";

		/// <summary>
		/// Equal bounds give an empty sequence without searching. Example: after at 100.4 s past
		/// the epoch gives query_start 100 and start_time_nsec of about 400000000. The native query
		/// returns messages from second 100 on, so a message at 100.3 s is dropped by the
		/// nanosecond check and one at 100.5 s is yielded.
		/// </summary>
		public static IEnumerable<string> GetLogLines (DateTime after, DateTime? before = null)
		{
			var sw = Stopwatch.StartNew ();
			if (before != null && before == after)
				yield break;

			var query_start = ConvertToUnixTimestamp (after, out var start_time_nsec);
			var query_end = 0L;
			var query_end_nsec = 0L;
			if (before != null)
				query_end = ConvertToUnixTimestamp ((DateTime)before, out query_end_nsec);

			var query = CreateObject (AslType.Query);
			SetQuery (query, AslKeyTime, query_start.ToString (), AslOperator.GreaterOrEqual);
			if (before != null) 
				SetQuery (query, AslKeyTime, query_end.ToString (), AslOperator.LessOrEqual);

			var response = IntPtr.Zero;
			var message = IntPtr.Zero;

			try {
				response = Search (IntPtr.Zero, query);

				while ((message = GetNextMessageFromResponse (response)) != IntPtr.Zero) {
					var m_time_s = long.Parse (GetFieldAsString (message, AslKeyTime));
					var m_time_nano_s = long.Parse (GetFieldAsString (message, AslKeyTimeNsec));

					if (m_time_s < query_start)
						continue;

					if (m_time_s == query_start && m_time_nano_s <= start_time_nsec)
						continue;

					if (before != null) {
						if (m_time_s > query_end)
							continue;

						if (m_time_s == query_end && m_time_nano_s >= query_end_nsec)
							continue;
					}

					// Yields null when a matching message has no Message field.
					yield return GetFieldAsString (message, AslKeyMsg);
				}				
			} finally {
				// Runs when the loop ends or when a caller stops early and disposes the
				// enumerator. The query created before the try is freed here too.
				if (response != IntPtr.Zero)
					FreeResponse (response);
				else if (message != IntPtr.Zero)
					FreeMessage (message);
				FreeMessage (query);
				sw.Stop ();
				LoggingService.LogInfo ("ASL Search took {0}ms", sw.ElapsedMilliseconds);
			}
		}

		static long ConvertToUnixTimestamp (DateTime dt, out long nanoSecs, bool roundUp = false)
		{
			// Local times are converted to UTC first. The return value is the floor of the seconds
			// and nanoSecs is the truncated fraction, e.g. 1.25 s gives 1 and 250000000. With
			// roundUp the return value would be the ceiling (2), but callers here leave it false.
			var d = (dt.ToUniversalTime () - DateTime.UnixEpoch).TotalSeconds;
			nanoSecs = (long)((d - Math.Truncate (d)) * 1e9);
			return (long)(roundUp ? Math.Ceiling (d) : Math.Floor (d));
		}

		static string GetFieldAsString (IntPtr message, string field)
		{
			var ptr = GetField (message, field);
			// asl_get yields zero for a key the message lacks, which becomes null here.
			return ptr != IntPtr.Zero ? Marshal.PtrToStringAuto (ptr) : null;
		}

		static string lastMessageId = null;

		[DllImport (Library, EntryPoint = "asl_new")]
		extern static IntPtr CreateObject (AslType type);

		[DllImport (Library, EntryPoint = "asl_set_query")]
		extern static void SetQuery (IntPtr query, string key, string value, AslOperator op);

		[DllImport (Library, EntryPoint = "asl_search")]
		extern static IntPtr Search (IntPtr client, IntPtr query);

		[DllImport (Library, EntryPoint = "asl_get")]
		extern static IntPtr GetField (IntPtr message, string key);
	
		[DllImport (Library, EntryPoint = "aslresponse_next")]
		extern static IntPtr GetNextMessageFromResponse (IntPtr response);

		[DllImport (Library, EntryPoint = "aslresponse_free")]
		extern static void FreeResponse (IntPtr response);

		[DllImport (Library, EntryPoint = "asl_free")]
		extern static void FreeMessage (IntPtr message);

		enum AslType : uint
		{
			Message	= 0,
			Query	= 1,
		}

		/// <summary>
		/// The low three bits form the comparison, and Equal, Greater and Less combine into
		/// GreaterOrEqual and so on. The higher bits change how values are matched. GetLogLines
		/// passes GreaterOrEqual and LessOrEqual with time strings.
		/// </summary>
		[Flags]
		enum AslOperator : uint
		{
			CaseFold	= 0x00000010,
			Prefix		= 0x00000020,
			Suffix		= 0x00000040 | 0x00000020,
			Substring	= 0x00000040 | 0x00000020,
			Numeric		= 0x00000080,
			Regex		= 0x00000100,
			Equal		= 0x00000001,
			Greater		= 0x00000002,
			GreaterOrEqual	= 0x00000002 | 0x00000001,
			Less		= 0x00000004,
			LessOrEqual	= 0x00000004 | 0x00000001,
			NotEqual	= 0x00000004 | 0x00000002,
			True		= 0x00000004 | 0x00000002 | 0x00000001,
		}

		enum AslStatus : uint {
			OK			= 0,
			InvalidArg		= 1,
			InvalidStore		= 2,
			InvalidString		= 3,
			InvalidId		= 4,
			InvalidMessage		= 5,
			NotFound		= 6,
			ReadFailed		= 7,
			WriteFailed		= 8,
			NoMemory		= 9,
			AccessDenied		= 10,
			ReadOnly		= 11,
			WriteOnly		= 12,
			MatchFailed		= 13,
			NoRecords		= 14,
			Failed			= 9999,
		} 
	}
}
