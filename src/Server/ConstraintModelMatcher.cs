/*
 * Collects Auto Layout constraint conflicts during layout and flags the model objects they belong
 * to. The static constructor replaces the
 * engine:willBreakConstraint:dueToMutuallyExclusiveConstraints: method on UIView and UIWindow so
 * conflicts are recorded directly into the most recently constructed matcher; when that
 * replacement is unavailable or recording fails, needsAslParse is set and ParseLogsIfNecessary
 * later reads the ASL log lines written since startTime. The expected order is to construct a
 * matcher before layout, call ParseLogsIfNecessary, then call MatchConflictsWithModel with the
 * model root. Two caches keyed by native handle avoid repeated walks of the model tree.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;

using UIKit;

using MonoTouch.Design.Server.Proxies;

namespace MonoTouch.Design.Server
{
	public class ConstraintModelMatcher
	{
    /// <summary>
    /// True if the replacement succeeded on either class; shared by every instance.
    /// </summary>
    static bool canSwizzle;
    /// <summary>
    /// The callback is static and writes into whichever matcher was constructed last, so only one
    /// matcher receives conflicts at a time.
    /// </summary>
    static ConstraintModelMatcher current;
    
    static ConstraintModelMatcher ()
    {
      const string selectorName = "engine:willBreakConstraint:dueToMutuallyExclusiveConstraints:";
      var selector = ObjCRuntime.Selector.GetHandle (selectorName);

      canSwizzle |= NativeExtensions.SwizzleInstanceMethod (
          new ObjCRuntime.Class ("UIView"),
          selector,
          SwizzledConstraintConflictLogger
          );

      canSwizzle |= NativeExtensions.SwizzleInstanceMethod (
          new ObjCRuntime.Class ("UIWindow"),
          selector,
          SwizzledConstraintConflictLogger
          );

      if (!canSwizzle)
      {
        LoggingService.LogWarning ("Unable to swizzle {0} - falling back to ASL", selectorName);
      }
    }

		/// <summary>
		/// Keys are native handles as Int64; this cache is filled as a side effect of
		/// FindProxiedView's walk.
		/// </summary>
		private readonly Dictionary<long, ProxiedView> handleViewCache = new Dictionary<long, ProxiedView> ();
		private readonly Dictionary<long, Constraint> handleConstraintCache = new Dictionary<long, Constraint> ();
		private readonly List<ConflictingConstraint> conflicts = new List<ConflictingConstraint>();
    private DateTime startTime;
    private bool needsAslParse;

    public ConstraintModelMatcher ()
    {
      current = this;
      // Lower bound for the ASL lines read by ParseLogsIfNecessary.
      startTime = DateTime.Now;
    }

    /// <summary>
    /// Records each conflicting constraint's native class name and handle, with the handles of its
    /// first and second items as hints, e.g. a constraint between a label and its superview gives
    /// two hint ids; on success it returns without calling the original, and on failure it marks
    /// the matcher for ASL parsing and calls the original so the conflict is still logged.
    /// </summary>
    private static void SwizzledConstraintConflictLogger (
        IMP3 original,
        IntPtr id,
        IntPtr sel,
        IntPtr engine,
        IntPtr brokenConstraint,
        IntPtr conflictingConstraints
        )
    {
      try
      {
        var array = ObjCRuntime.Runtime.GetNSObject (conflictingConstraints) as Foundation.NSArray;

        if (array != null && current != null)
        {
          var viewIds = new List<long> ();

          for (nuint i = 0; i < array.Count; i++)
          {
            var constraint = array.GetItem<NSLayoutConstraint> (i);
            var conflict = new ConflictingConstraint (
                constraint.GetNativeClass ().Name,
                constraint.Handle.ToRawInt64 ());

            if (constraint.FirstItem != null)
            {
              viewIds.Add (constraint.FirstItem.Handle.ToRawInt64 ());
            }

            if (constraint.SecondItem != null)
            {
              viewIds.Add (constraint.SecondItem.Handle.ToRawInt64 ());
            }

            conflict.HintViewIds = viewIds.ToArray ();
            current.conflicts.Add (conflict);
            // The list is reused across iterations and cleared so each conflict carries only its
            // own items.
            viewIds.Clear ();
          }

          return;
        }
        else
        {
          LoggingService.LogWarning ("Unable to record conflicting constraint in SwizzledConstraintConflictLogger (falling back to ASL)");
        }
      }
      catch (Exception ex)
      {
        LoggingService.LogWarning ("Unable to record conflicting constraint in SwizzledConstraintConflictLogger (falling back to ASL): {0}", ex);
      }

      if (current != null)
      {
        current.needsAslParse = true;
      }

      original (id, sel, engine, brokenConstraint, conflictingConstraints);
    }

    public void ParseLogsIfNecessary ()
    {
      // The log scan is skipped only when the replacement is installed and no recording has
      // failed.
      if (canSwizzle && !needsAslParse) return;

      var logs = GetConstraintLogLines (startTime);
      foreach (var log in logs)
      {
        var constraints = ExtractConstraintDefinitions (log);
        foreach (var constraint in constraints)
        {
          try
          {
            // Each extracted definition becomes one conflict; definitions the parser rejects are
            // logged and skipped.
            conflicts.Add (ConstraintEngineOutputParser.ParseLine (new StringReader (constraint)));
          }
          catch (ConstraintEngineOutputParser.ParseException ex)
          {
            LoggingService.LogWarning ("A constraint failure couldn't be parsed correctly: \"{0}\". Reason: {1}",
                constraint, ex.Message);
          }
        }
      }
    }

		public void MatchConflictsWithModel (ModelObject root)
		{
			if (root == null) return;

			try 
			{
				// The first exception stops matching the remaining conflicts and is stored on the
				// root through SetError.
				foreach (var c in conflicts)
				{
					MatchConflictWithModel (root, c);
				}
			}
			catch (Exception ex) 
			{
				root.SetError (ex);
			}
		}

		void MatchConflictWithModel (ModelObject root, ConflictingConstraint conflict)
		{
			switch (conflict.ConstraintType) 
			{
			case ConflictingConstraint.Type.AutoresizingMask:
				MatchAutoresizingMaskConflictWithModel (root, conflict);
				break;
			case ConflictingConstraint.Type.Layout:
				MatchLayoutConflictWithModel (root, conflict);
				break;
			case ConflictingConstraint.Type.Unknown:
				// Unknown conflicts are ignored; any other unhandled type throws, which
				// MatchConflictsWithModel records on the root.
				break;
			default:
				throw new NotImplementedException ();
			}
		}

    void MatchAutoresizingMaskConflictWithModel (ModelObject root, ConflictingConstraint conflict)
    {
      long viewHandle = 0;
      ProxiedView proxiedView = null;

      // A single hint is taken as the view; with several, the first one still translating its
      // autoresizing mask into constraints is chosen, and if none does the conflict is only
      // logged.
      if (conflict.HintViewIds.Length == 1)
      {
        viewHandle = conflict.HintViewIds [0];
      }
      else
      {
        // Find a view that isn't being laid out by Auto Layout. Unless there is no such view, choose it.
        foreach (var viewId in conflict.HintViewIds)
        {
          ProxiedView candidateProxiedView;
          if (!handleViewCache.TryGetValue (viewId, out candidateProxiedView))
          {
            candidateProxiedView = FindProxiedView (root, viewId);
          }

          if (candidateProxiedView != null && candidateProxiedView.TranslatesAutoresizingMaskIntoConstraints)
          {
            proxiedView = candidateProxiedView;
            break;
          }
        }
      }

      // viewHandle is set only in the single-hint case; the cache is tried before walking the
      // tree.
      if (viewHandle != 0 && !handleViewCache.TryGetValue (viewHandle, out proxiedView))
      {
        proxiedView = FindProxiedView (root, viewHandle);
      }

      if (proxiedView == null)
      {
        LoggingService.LogWarning ("Couldn't match autoresizing mask constraint conflict with a view: {0}", conflict);
        return;
      }

      proxiedView.AutoresizingMaskConflictWithConstraints = true;
    }

		void MatchLayoutConflictWithModel (ModelObject root, ConflictingConstraint conflict)
		{
			Constraint constraint;
			// Lookups are cached even when nothing is found, so a handle is searched for, and
			// IsConflicting set, only once per matcher.
			if (!handleConstraintCache.TryGetValue (conflict.ConstraintHandle, out constraint))
			{
				// The stored handle is turned back into the managed constraint and compared by
				// reference with each model constraint's ProxiedObject.
				var nativeConstraint = (NSLayoutConstraint) ObjCRuntime.Runtime.GetNSObject (new IntPtr (conflict.ConstraintHandle));
				constraint = root.WalkChildren ().OfType<Constraint> ().FirstOrDefault (c => c.ProxiedObject == nativeConstraint);
				if (constraint == null)
				{
					LoggingService.LogWarning ("Unable to find proxied constraint for {0}", conflict);
				}
				else
				{
					constraint.IsConflicting = true;
				}
				handleConstraintCache [conflict.ConstraintHandle] = constraint;
			}
		}

    /// <summary>
    /// Every UIView-backed ProxiedView passed on the way is cached, so views earlier in the walk
    /// are later found without walking again.
    /// </summary>
    ProxiedView FindProxiedView (ModelObject root, long nativeHandle)
    {
      foreach (var v in root.WalkChildren ().OfType<ProxiedView> ())
      {
        if (!(v.ProxiedObject is UIView))
          continue;

        var handle = ((UIView)v.ProxiedObject).Handle.ToRawInt64 ();
        handleViewCache [handle] = v;
        if (handle == nativeHandle)
        {
          return v;
        }
      }
      return null;
    }

    static IEnumerable<string[]> GetConstraintLogLines (DateTime after)
    {
      // Keeps only entries the parser recognises as constraint engine output and splits each into
      // its non-empty lines.
      return Asl.GetLogLines (after, null)
          .Where (ConstraintEngineOutputParser.IsConstraintEngineOutputLog)
          .Select (l => l.Split (new[] { Environment.NewLine }, StringSplitOptions.RemoveEmptyEntries))
          .ToArray ();
    }

    /// <summary>
    /// Yields the lines between a "(" line and the first ")" line, removing a leading quote and a
    /// trailing quote or quote-comma, e.g. "&lt;NSLayoutConstraint ...&gt;", becomes
    /// &lt;NSLayoutConstraint ...&gt;; lines before "(" are ignored.
    /// </summary>
    static IEnumerable<string> ExtractConstraintDefinitions (string[] lines)
    {
      // Logging is messy, so we'll just look for a parenthesis starting a line to try to isolate a set
      // of constraints
      bool constraintFound = false;
      foreach (var lineOriginal in lines)
      {
        var line = lineOriginal.Trim ();
        if (line == ")")
        {
          // That's the end of the constraints
          break;
        }

        if (constraintFound)
        {
          var trimStart = line.StartsWith ("\"") ? 1 : 0;
          var trimEnd = line.EndsWith ("\",") ? 2 : line.EndsWith ("\"") ? 1 : 0;
          yield return line.Substring (trimStart, line.Length - trimStart - trimEnd);
        }

        if (line == "(")
        {
          constraintFound = true;
        }
      }
    }
	}
}
