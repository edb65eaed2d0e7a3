// Stand-in for the iOS SDK: the main-thread queue that the application's main loop runs.
using System;
using System.Collections.Concurrent;
using System.Runtime.ExceptionServices;
using System.Threading;

namespace Foundation {
	internal static class MainLoop {
		static readonly BlockingCollection<Action> queue = new BlockingCollection<Action> ();
		static int mainThreadId;

		public static bool IsRunning => Volatile.Read (ref mainThreadId) != 0;

		public static bool IsMainThread => Environment.CurrentManagedThreadId == Volatile.Read (ref mainThreadId);

		// Runs queued actions on the calling thread, which becomes the main thread, until the process ends.
		public static void Run ()
		{
			Volatile.Write (ref mainThreadId, Environment.CurrentManagedThreadId);
			foreach (var action in queue.GetConsumingEnumerable ())
				action ();
		}

		public static void Post (Action action)
		{
			queue.Add (action);
		}

		// Runs the action on the main thread and waits for it; inline when already on it, or while no loop runs.
		public static void Invoke (Action action)
		{
			if (!IsRunning || IsMainThread) {
				action ();
				return;
			}
			ExceptionDispatchInfo error = null;
			using (var done = new ManualResetEventSlim ()) {
				queue.Add (() => {
					try {
						action ();
					} catch (Exception e) {
						error = ExceptionDispatchInfo.Capture (e);
					} finally {
						done.Set ();
					}
				});
				done.Wait ();
			}
			error?.Throw ();
		}
	}
}
