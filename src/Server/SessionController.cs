/*
 * Hosts a design session that parses storyboard and xib XML into live UIKit or WatchKit model
 * objects for rendering. The static constructor runs once per process: it locates the Xcode bundle
 * and the Xamarin.iOS assembly folder, sets the render scale, and hooks assembly resolution. Each
 * instance then builds a DesignSession snapshot and owns the custom classes, images and fonts used
 * while parsing. LoadFullXml sets up the root parse context that LoadOptimisedXml and later
 * LoadXml calls build on, while LoadBatchedXml builds its own document context each time. Fonts,
 * the data pack, locales, the Xcode version and the window are cached statically and shared by
 * every instance.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Runtime.InteropServices;
using Foundation;
using MonoTouch.Design;
using MonoTouch.Design.Server;
using ObjCRuntime;
using UIKit;
using System.Reflection;
using System.Xml.Linq;
using TouchUnit.Bindings;

namespace MonoTouch.Design.Server
{
	public partial class SessionController
	{
		/// <summary>
		/// Process-wide paths, set once by the static constructor; the public getters below expose
		/// them.
		/// </summary>
		static string xcodeAppRoot;
		static string xcodeDeveloperRoot;
		static string monotouchAssemblyRoot;
		/// <summary>
		/// Maps each assembly name found under the Xamarin.iOS folder to its file, so the
		/// AssemblyResolve hook can load it on demand.
		/// </summary>
		static Dictionary<AssemblyName, string> gacAssemblyPaths;

		CustomClassManager customClassManager;
		DesignSession session;
		ImageResourceManager imageResources;
		/// <summary>
		/// Root context of the current full document; null until the first LoadXml, and reset by
		/// LoadFullXml.
		/// </summary>
		ParseContext rootContext;
		static UIWindow reusableWindow;
		FontLibrary cachedFonts;

		public static string XcodeAppRoot { get { return xcodeAppRoot; } }
		public static string XcodeDeveloperRoot { get { return xcodeDeveloperRoot; } }
		public static string MonoTouchAssemblyRoot { get { return monotouchAssemblyRoot; } }

		/// <summary>
		/// Returns the primary variable as is; otherwise the first set fallback is cut back to its
		/// .app bundle. For example, "/Applications/Xcode.app/Contents/Developer/Platforms/X" finds
		/// ".app/Contents/Developer" at the ".app", and index + 4 keeps "/Applications/Xcode.app".
		/// A fallback set without that marker (or with it at index 0) gives the default bundle
		/// path, and nothing set at all throws.
		/// </summary>
		static string TryGetXcodeAppRoot (string primaryEnvVar, params string [] fallbackEnvVars)
		{
			string xcodeAppRoot = Environment.GetEnvironmentVariable (primaryEnvVar);

			if (!string.IsNullOrEmpty (xcodeAppRoot))
				return xcodeAppRoot;

			foreach (var fallbackEnvVar in fallbackEnvVars) {
				xcodeAppRoot = Environment.GetEnvironmentVariable (fallbackEnvVar);

				if (!string.IsNullOrEmpty (xcodeAppRoot)) {
					int index = xcodeAppRoot.IndexOf (".app/Contents/Developer", StringComparison.Ordinal);
					if (index > 0) {
						xcodeAppRoot = xcodeAppRoot.Substring (0, index + 4);
					} else {
						xcodeAppRoot = "/Applications/Xcode.app";
					}

					LoggingService.LogWarning ("Environment variable '{0}' was not set, defaulting to {1}", primaryEnvVar, xcodeAppRoot);

					return xcodeAppRoot;
				}
			}

			throw new NotSupportedException ("Cannot auto-detect the current xcode app bundle.");
		}

		/// <summary>
		/// Unlike the Xcode lookup, this never throws: an unset or empty variable falls back to the
		/// given default with a warning.
		/// </summary>
		static string TryGetMonoTouchAssemblyRoot (string primaryEnvVar, string fallbackDefault)
		{
			string envVal = Environment.GetEnvironmentVariable (primaryEnvVar);

			if (string.IsNullOrEmpty (envVal)) {
				envVal = fallbackDefault;
				LoggingService.LogWarning ("Environment variable '{0}' was not set, defaulting to {1}", primaryEnvVar, envVal);
			}

			return envVal;
		}

		/// <summary>
		/// The order matters: the Xcode root must exist before the developer root and
		/// ReadXcodeVersion use it, and the assembly root must exist before it is scanned.
		/// </summary>
		static SessionController ()
		{
			xcodeAppRoot = TryGetXcodeAppRoot ("XCODE_APP_ROOT", new [] { "IOS_SIMULATOR_PLATFORM_RUNTIME_ROOT", "IPHONE_SIMULATOR_ROOT" });
			xcodeDeveloperRoot = Path.Combine (XcodeAppRoot, "Contents", "Developer");
			monotouchAssemblyRoot = TryGetMonoTouchAssemblyRoot ("MONOTOUCH_ASSEMBLY_ROOT", "/Library/Frameworks/Xamarin.iOS.framework/Versions/Current/lib/mono/Xamarin.iOS");

			SetScaleFactor ();
			var device = PlatformInfo.Host.Name.ToDeviceFamily ();
			Catalog.SelectXcodeVersion (ReadXcodeVersion (), device);
			try {
				// The first file seen for a name wins, and duplicates are skipped; a file that is
				// not a readable assembly is logged and the scan goes on.
				gacAssemblyPaths = new Dictionary<AssemblyName, string> (Comparers.AssemblyName);
				foreach (var dllFile in Directory.EnumerateFiles (MonoTouchAssemblyRoot, "*.dll", SearchOption.AllDirectories)) {
					try {
						var assemblyName = AssemblyName.GetAssemblyName (dllFile);
						if (!gacAssemblyPaths.ContainsKey (assemblyName)) {
							gacAssemblyPaths.Add (assemblyName, dllFile);
						}
					} catch {
						LoggingService.LogError ("Assembly '{0}' could not be loaded from the GAC", dllFile);
					}
				}
			} catch (Exception e) {
				LoggingService.LogError ("Couldn't enumerate GAC assemblies: ", e);
			}

			// Stays registered for the life of the process; names not found in the map return
			// null.
			AppDomain.CurrentDomain.AssemblyResolve += (s, e) => {
				string assemblyPath;
				if (gacAssemblyPaths.TryGetValue (new AssemblyName (e.Name), out assemblyPath)) {
					var newAssembly = Assembly.LoadFile (assemblyPath);
					LoggingService.LogInfo ("Loaded `{0}` from the GAC from path `{1}`", newAssembly.GetName (), assemblyPath);
					return newAssembly;
				}
				return null;
			};
		}

		/// <summary>
		/// IosVersion is null when the device's system version string does not parse.
		/// LoadedAssemblies keeps only file names, and assemblies with an empty Location are
		/// dropped.
		/// </summary>
		public SessionController (string id)
		{
			Version ios;
			Session = new DesignSession (id)
			{ IosVersion = Version.TryParse (UIDevice.CurrentDevice.SystemVersion, out ios) ? ios : null,
				XcodeVersion = ReadXcodeVersion (),
				DataPack = FetchExtraDataPack (DataPack.IosDesignerData),
				FontLibrary = FontLibrary,
				LocaleRegistry = GetLocaleRegistry (),
				DefaultPredefinedColors = GetDefaultPredefinedColors (),
				LoadedAssemblies = AppDomain.CurrentDomain.GetAssemblies ()
					.Select (a =>  Path.GetFileName (a.Location))
					.Where (a => !string.IsNullOrEmpty (a))
					.ToArray ()
			};
			ImageResources = new ImageResourceManager ();
			CustomClassManager = new CustomClassManager ();
		}

		/// <summary>
		/// Its body is empty; calling it forces the static constructor to run, so paths, scale
		/// factor and resolution are set up ahead of the first session.
		/// </summary>
		public static void Init ()
		{
		}

		/// <summary>
		/// tvOS hosts render at 1x and all others at 2x; FORCE_RETINA_QUALITY_FACTOR overrides both
		/// and must hold an integer, since int.Parse throws otherwise.
		/// </summary>
		static void SetScaleFactor ()
		{
			if (PlatformInfo.Host.Name == PlatformName.TvOS) {
				Renderer.ScaleFactor = 1;
			} else {
				Renderer.ScaleFactor = 2;
			}

			if (Environment.GetEnvironmentVariable ("FORCE_RETINA_QUALITY_FACTOR") != null) {
				Renderer.ScaleFactor = int.Parse (Environment.GetEnvironmentVariable ("FORCE_RETINA_QUALITY_FACTOR"));
			}

			LoggingService.LogInfo ("Retina scale factor set to: {0}", Renderer.ScaleFactor);
		}

		public CustomClassManager CustomClassManager {
			get { return customClassManager; }
			private set { this.customClassManager = value; }
		}

		/// <summary>
		/// Watch documents get the WatchKit parser and every other family the UIKit one; also
		/// handed to rendering contexts as their parser factory.
		/// </summary>
		ServerParser GetServerParser (DeviceFamily family)
		{
			if (family == DeviceFamily.Watch)
				return new WatchKitParser ();
			return new UIKitParser ();
		}

		public DesignSession Session {
			get { return session; }
			private set { this.session = value; }
		}

		public ImageResourceManager ImageResources {
			get { return imageResources; }
			private set { this.imageResources = value; }
		}

		public ParseContext RootContext {
			get { return rootContext; }
			private set { this.rootContext = value; }
		}
		/// <summary>
		/// Works in two passes: every resource is loaded from bytes first, then types are scanned.
		/// The resolver snapshots the AppDomain after the first pass, so the assemblies just loaded
		/// can satisfy each other's dependencies during GetTypes. A bad assembly is logged and
		/// skipped in either pass without stopping the rest.
		/// </summary>
		public void LoadAssemblies (AssemblyResource [] resources)
		{
			var loadedAssemblies = new List<Assembly> ();
			foreach (var assemblyResource in resources) {
				try {
					LoggingService.LogInfo ("Loading assembly `{0}' ...", assemblyResource.Name);
					var assembly = Assembly.Load (assemblyResource.Content, assemblyResource.Symbols);
					loadedAssemblies.Add (assembly);
				} catch (Exception e) {
					LoggingService.LogInfo ("\tCould not load assembly `{0}'...{1}{2}", assemblyResource.Name, Environment.NewLine, e);
				}
			}

			var allAssemblies = AppDomain.CurrentDomain.GetAssemblies ();

			ResolveEventHandler resolveAssembly = (object s, ResolveEventArgs e) => {
				foreach (var a in allAssemblies) {
					if (Comparers.AssemblyName.Equals (new AssemblyName (e.Name), a.GetName ())) {
						LoggingService.LogInfo ("\t- Using `{0}' to satisfy dependency `{1}'", a.GetName (), e.Name);
						return a;
					}
				}

				LoggingService.LogWarning ("\t- Could not resolve dependency `{0}'", e.Name);

				return null;
			};
			AppDomain.CurrentDomain.AssemblyResolve += resolveAssembly;
			try {
				foreach (var loadedAssembly in loadedAssemblies) {
					try {
						LoggingService.LogInfo ("Loading custom controls from `{0}' ...", loadedAssembly.FullName);
						foreach (var type in loadedAssembly.GetTypes ()) {
							var customClass = CustomClassManager.Add (type);
							if (customClass != null) {
								LoggingService.LogInfo ("\tLoaded: {0} / {1}", customClass.ObjCTypeName, customClass.Type.FullName);
							}
						}
						ImageResources.RegisterAssembly (loadedAssembly);
						LoggingService.LogInfo ("\tSuccessfully loaded custom controls from `{0}'", loadedAssembly.FullName);
					} catch (Exception e) {
						LoggingService.LogError ("\tCould not load custom controls from `{0}': {1}", loadedAssembly.FullName, e);
					}
				} 
			} finally {
				// Removed in finally so this snapshot-based resolver never outlives the call.
				AppDomain.CurrentDomain.AssemblyResolve -= resolveAssembly;
			}
		}

		/// <summary>
		/// Created and made key on first access, then shared by every parse context in the process.
		/// </summary>
		public static UIWindow ReusableWindow {
			get {
				if (reusableWindow == null) {
					reusableWindow = new UIWindow ();
					reusableWindow.MakeKeyAndVisible ();
				}
				return reusableWindow;
			}
		}

		public object LoadFullXml (XElement xml, bool freezeMisplacements = false, string [] viewsToHide = null)
		{
			// Clearing the root makes LoadXml build a fresh root context from this document.
			rootContext = null;
			return LoadXml (xml, freezeMisplacements, viewsToHide);
		}

		/// <summary>
		/// Requires RootContext from an earlier full load. Each element is parsed and swapped into
		/// the storyboard by id before loading, so references between the updated top-levels
		/// resolve. Results are put back in input order by finding each result's element in the
		/// input array.
		/// </summary>
		public object [] LoadOptimisedXml (XElement [] xml, bool freezeMisplacements = false, string [] viewsToHide = null)
		{
			IEnumerable<ModelObject> models = xml.Select (e => new Parser ().Parse (e, RootContext.TargetRuntime)).ToArray ();
			foreach (var m in models) {
				RootContext.Storyboard.ReplaceToplevelById (m.Id, m);
			}

			if (RootContext.Storyboard is Storyboard) {
				// setup pseudo tracking scene relations for parser
				models = ModelObjectSorter.SortBySegue (models, (Storyboard) RootContext.Storyboard);
			}

			return models.Select  (m => (ModelObject) LoadXml (m.Element, freezeMisplacements, viewsToHide))
				.OrderBy (t => Array.IndexOf (xml, t.Element))
				.ToArray<object> ();
		}

		object LoadXml (XElement xml, string [] viewsToHide = null)
		{
			return LoadXml (xml, false, viewsToHide);
		}

		/// <summary>
		/// A view marked misplaced in the XML for that size class keeps its frame. Otherwise
		/// freezing forces an update. Without freezing, only a non-Any size class whose variation
		/// is missing or has no frame rect is updated; for example, Any with nothing misplaced
		/// gives false.
		/// </summary>
		bool ShouldUpdateFrameFromConstraints (bool freezeMisplacements, SizeClass sizeClass, ProxiedView view)
		{
			var variation = view.GetVariation (sizeClass);
			var xml = sizeClass == SizeClass.Any ? view.Element : variation;
			if (xml != null && xml.AttributeOrDefault ("misplaced", false))
				return false;
			if (freezeMisplacements)
				return true;
			return sizeClass != SizeClass.Any
				&& (variation == null || !variation.GetRect ("frame").HasValue);
		}

		/// <summary>
		/// Xcode 8 format documents are returned untouched. Otherwise every proxied view that
		/// qualifies gets its frame from constraints, and if any frame changed, the XML is parsed
		/// again in a fresh root-level context with a cleared cache.
		/// </summary>
		object MaybeFixMisplacedViews (XElement xml, object obj, bool freezeMisplacements, string [] viewsToHide = null)
		{
			var modelObj = (ModelObject) obj;
			if (modelObj?.Storyboard?.IsXcode8Format == true) {
				return obj;
			}
			var misplaced = false;

			var currentSizeClass = modelObj.CurrentSizeClass;

			foreach (var v in modelObj.WalkChildren ().OfType<ProxiedView> ()) {
				if (!ShouldUpdateFrameFromConstraints (freezeMisplacements, currentSizeClass, v))
					continue;
				misplaced |= v.UpdateFrameFromConstraints ();
			}
			if (misplaced) {
				LoggingService.LogInfo ("Fixing misplaced elements");
				var ctx = new ParseContext (RootContext, xml, viewsToHide: viewsToHide) { IsRoot = true };
				ctx.Cache.Clear ();
				obj = LoadXmlCore (ctx);
			}
			return obj;
		}

		/// <summary>
		/// The first call makes the root context from this XML; later calls parse in a child of it.
		/// The cache is cleared each time so no objects are reused from an earlier parse.
		/// </summary>
		object LoadXml (XElement xml, bool freezeMisplacements, string [] viewsToHide = null)
		{
			object loaded = null;
			ParseContext ctx;
			if (RootContext == null) {
				ctx = RootContext = CreateParseContext (xml);
			} else {
				ctx = new ParseContext (RootContext, xml, viewsToHide: viewsToHide) { IsRoot = true };
			}
			ctx.Cache.Clear ();
			loaded = LoadXmlCore (ctx);
			loaded = MaybeFixMisplacedViews (xml, loaded, freezeMisplacements, viewsToHide);

			// document content (scenes against Storyboard) are persistent and not reloaded each time.
			var model = loaded as ModelObject;
			// Xib top-levels other than the document itself, and storyboard scenes, replace their
			// entry by id, so the document keeps the latest copy.
			if ((RootContext.Storyboard is Xib && !(model is IosDocument)) || (RootContext.Storyboard is Storyboard && model is Scene)) {
				RootContext.Storyboard.ReplaceToplevelById (model.Id, model);
			}

			return loaded;
		}

		/// <summary>
		/// Builds a throwaway document context each call and never touches RootContext.
		/// </summary>
		public object LoadBatchedXml (XElement documentContext, XElement xml, string [] viewsToHide = null)
		{
			var documentCtx = CreateParseContext (documentContext);
			var ctx = new ParseContext (documentCtx, xml, viewsToHide: viewsToHide) { IsRoot = true };
			ctx.Cache.Clear ();
			object loaded = LoadXmlCore (ctx);

			var loadedModel = loaded as ModelObject;
			if (loadedModel != null && loadedModel.Parent == documentCtx.Storyboard) {
				// no need to load it every time, clear the parent to avoid removing it and let the Storyboard handle it.
				loadedModel.Parent = null;
			}

			return loaded;
		}

		object LoadXmlCore (ParseContext ctx)
		{
			// Makes this controller's image resources current before parsing, since the parser is
			// chosen per call from the context's target runtime.
			ImageResources.SetCurrent ();
			var loaded = GetServerParser (ctx.TargetRuntime).Parse (ctx);

			// document content (scenes against Storyboard) are persistent and not re-rendered each time, their body comes from the ctx instead.
			if (ctx.ModelObject != null) {
				loaded = ctx.ModelObject;
			}
			return loaded;
		}

		/// <summary>
		/// Images are decoded, scaled to the entry's size and stored by resource name; a decode or
		/// scale failure is logged and that entry skipped. Fonts are registered, and other resource
		/// types are ignored.
		/// </summary>
		public void PostResources (params ImageResource [] entries)
		{
			foreach (var entry in entries) {
				if (entry.Type == ImageResource.ResourceType.Image) {
					var data = NSData.FromArray (entry.Content);
					var image = UIKit.UIImage.LoadFromData (data);
					if (image == null) {
						LoggingService.LogError ("Could not load image resource '{0}'", entry.ResourceName);
						continue;
					}
					image = image.Scale ((CoreGraphics.CGSize) entry.Size);
					if (image == null) {
						LoggingService.LogError ("Could not scale image resource '{0}' to size '{1}'", entry.ResourceName, entry.Size);
						continue;
					}
					ImageResources.SetImage (entry.ResourceName, image);
					continue;
				}

				if (entry.Type == ImageResource.ResourceType.Font) {
					RegisterCustomFont (entry.Content, entry.ResourceName);
				}
			}
		}

		ParseContext CreateParseContext (XElement document)
		{
			var ctx = ParseContext.CreateRenderingContext (document, GetServerParser);
			ctx.Controller = this;
			ctx.CustomClassManager = CustomClassManager;
			ctx.Window = ReusableWindow;
			return ctx;
		}

		/// <summary>
		/// Cached after the first read; a failed read caches 0.0, so it is not retried and any
		/// minimum-version check against it fails.
		/// </summary>
		public static Version ReadXcodeVersion ()
		{
			if (cachedXcodeVersion == null) {
				try {
					cachedXcodeVersion = DesignSession.ReadXcodeVersion (XcodeAppRoot);
				} catch (Exception e) {
					LoggingService.LogError ("Could not parse the Info.plist containing the Xcode version:", e);
					cachedXcodeVersion = new Version (0, 0);
				}
			}
			return cachedXcodeVersion;
		}

		static DataPackEntry [] cachedDataPack;
		/// <summary>
		/// Each tuple is a minimum Xcode version and a folder under Contents. A folder is skipped
		/// when the current version is lower, e.g. 9.0 against 10.0, or when it is missing. Files
		/// with the listed extensions or with no extension are left out. The result is cached, so
		/// later calls ignore their argument.
		/// </summary>
		static DataPackEntry [] FetchExtraDataPack (Tuple <Version, string> [] directories)
		{
			if (cachedDataPack == null) {
				var entries = new List<DataPackEntry> ();
				var exceptions = new System.Collections.Generic.HashSet<string> (new [] { ".pdf", ".nib", ".lproj", ".tiff", ".png", ".icns", string.Empty });
				var currentVersion = ReadXcodeVersion ();
				foreach (var t in directories) {
					if (currentVersion < t.Item1)
						continue;
					var directory = Path.Combine (XcodeAppRoot, "Contents", t.Item2);
					if (!Directory.Exists (directory)) {
						LoggingService.LogWarning ("Error fetching extra data pack from Xcode {0} at ({1})", currentVersion, directory);
						continue;
					}
					entries.AddRange (Directory.EnumerateFiles (directory)
					                  .Where (f => !exceptions.Contains (Path.GetExtension (f)))
					                  .Select (f => new DataPackEntry { Filename = Path.GetFileName (f), Content = File.ReadAllBytes (f) }));
				}
				cachedDataPack = entries.ToArray ();
			}
			return cachedDataPack;
		}

		/// <summary>
		/// Extra retains used below to keep CoreGraphics objects alive.
		/// </summary>
		[DllImport ("/System/Library/Frameworks/CoreGraphics.framework/CoreGraphics")]
		static extern IntPtr CGFontRetain (IntPtr font);

		[DllImport ("/System/Library/Frameworks/CoreGraphics.framework/CoreGraphics")]
		static extern IntPtr CGDataProviderRetain (IntPtr provider);

		static Version cachedXcodeVersion;

		/// <summary>
		/// Process-wide, keyed by resource name, so each font is registered with CoreText at most
		/// once.
		/// </summary>
		static readonly Dictionary<string, FontLibrary.FontInfo> FontResources = new Dictionary<string, FontLibrary.FontInfo> ();
		/// <summary>
		/// Holds the font byte arrays so they stay referenced after registration.
		/// </summary>
		static readonly HashSet<byte []> FontBuffers = new HashSet<byte []> ();

		static FontLibrary.FontInfo RegisterFontAndGetFontInfo (byte [] data)
		{
			var provider = new CoreGraphics.CGDataProvider (data, 0, data.Length);
			// The CGDataProvider frees the buffer when the provider is released. This causes strange
			// crashes in CoreText. Retain this to have it leak (but not crash).
			CGDataProviderRetain (provider.Handle);
			// The font also gets an extra retain, so it stays alive after registration.
			var font = CoreGraphics.CGFont.CreateFromProvider (provider);
			CGFontRetain (font.Handle);
			NSError error = null;
			var result = CoreText.CTFontManager.RegisterGraphicsFont (font, out error);
			// A false result with no error object is not treated as a failure here.
			if (!result && error != null) {
				LoggingService.LogError ("Error loading custom font: {0}", error.LocalizedDescription);
				return null;
			}

			// get the font name
			var fontInfo = new FontLibrary.FontInfo ();
			// The family is looked up by full name first, then by PostScript name; if neither
			// finds installed styles, the font counts as invalid.
			fontInfo.FontFamily = font.FullName;
			fontInfo.AvailableStyles = UIFont.FontNamesForFamilyName (fontInfo.FontFamily);

			if (fontInfo.AvailableStyles.Any ())
				return fontInfo;

			fontInfo.AvailableStyles = UIFont.FontNamesForFamilyName (font.PostScriptName);

			if (fontInfo.AvailableStyles.Any ()) {
				fontInfo.FontFamily = font.PostScriptName;
				return fontInfo;
			}

			// Couldn't find the font, treat as invalid
			return null;
		}

		/// <summary>
		/// Only the "System" entry gets weight-based styles, and only on watchOS, tvOS or iOS 8.2
		/// and later; every other case yields just "Regular".
		/// </summary>
		string [] GetSystemFontStyles (string name)
		{
			if (name != "System")
				return new [] { "Regular" };
			if (ServerParser.IsWatchOS || ServerParser.IsTVOS || ServerParser.AtLeastiOS82)
				return Enum.GetNames (typeof (UIFontWeight)).Except ("Bold").ToArray ();
			return new [] { "Regular" };
		}

		/// <summary>
		/// Only the first post of a name registers it; each post then adds the font to this
		/// controller's user fonts, and Distinct keeps repeats out.
		/// </summary>
		void RegisterCustomFont (byte [] data, string name)
		{
			try {
				if (!FontResources.ContainsKey (name)) {
					var fontInfo = RegisterFontAndGetFontInfo (data);
					if (fontInfo != null) {
						FontBuffers.Add (data);
						FontResources.Add (name, fontInfo);
					} else {
						LoggingService.LogError ("Custom font '{0}' could not be loaded", name);
					}
				}

				var userFonts = this.FontLibrary.UserFonts;
				this.FontLibrary.UserFonts = userFonts.Concat (new [] { FontResources [name] }).Distinct ().ToArray ();
			} catch {
				LoggingService.LogError ("Custom font '{0}' could not be loaded", name);
			}
		}

		static SerializableDictionary<string> cachedLocales;
		/// <summary>
		/// Built once per process: identifiers sorted, each mapped to its display name in the
		/// system locale.
		/// </summary>
		static SerializableDictionary<string> GetLocaleRegistry ()
		{
			if (cachedLocales == null) {
				cachedLocales = new SerializableDictionary<string> ();
				var locales = NSLocale.AvailableLocaleIdentifiers;
				Array.Sort (locales);
				foreach (var locale in locales) {
					cachedLocales.Add (locale, NSLocale.SystemLocale.GetIdentifierDisplayName (locale));
				}
			}
			return cachedLocales;
		}

		/// <summary>
		/// The first six entries carry a named system colour; the last five have a null name and
		/// only a title.
		/// </summary>
		static PredefinedColor [] GetDefaultPredefinedColors ()
		{
			return new [] {
				PredefinedColor.New ("darkTextColor", "Dark text color", UIColorConverter.ColorToString (UIColor.DarkTextColor, true)),
				PredefinedColor.New ("lightTextColor", "Light text color", UIColorConverter.ColorToString (UIColor.LightTextColor, true)),
				PredefinedColor.New ("groupTableViewBackgroundColor", "Group TableView Background color", UIColorConverter.ColorToString(UIColor.GroupTableViewBackgroundColor, true)),
				PredefinedColor.New ("tableCellGroupedBackgroundColor", "Table Cell Grouped Background color", UIColorConverter.ColorToString(UIColor.GroupTableViewBackgroundColor, true)),
				PredefinedColor.New ("scrollViewTexturedBackgroundColor", "Scrollview Textured Background color", UIColorConverter.ColorToString(UIColor.FromRGB(0.43f, 0.44f, 0.47f), false)),
				PredefinedColor.New ("viewFlipsideBackgroundColor", "View flipside Background color", UIColorConverter.ColorToString(UIColor.FromRGB(0.09f, 0.09f, 0.11f), false)),
				PredefinedColor.New (null, "Black Color", UIColorConverter.ColorToString(UIColor.Black, true)),
				PredefinedColor.New (null, "Dark Gray Color", UIColorConverter.ColorToString(UIColor.DarkGray, true)),
				PredefinedColor.New (null, "Light Gray Color", UIColorConverter.ColorToString(UIColor.LightGray, true)),
				PredefinedColor.New (null, "White Color", UIColorConverter.ColorToString(UIColor.White, true)),
				PredefinedColor.New (null, "Clear Color", UIColorConverter.ColorToString(UIColor.Clear, true)),
			};
		}

		public FontLibrary FontLibrary {
			get {
				// Built on first use. The system fonts are offered on the host's device families
				// (an iOS host renders both iPhone and iPad documents); the user fonts start as
				// those posted so far, since a font is registered for the whole process.
				if (cachedFonts == null) {
					var family = PlatformInfo.Host.Name.ToDeviceFamily ();
					var devices = family == DeviceFamily.iPhone ? new [] { DeviceFamily.iPhone, DeviceFamily.Pad } : new [] { family };
					cachedFonts = new FontLibrary {
						SystemFonts = new [] {
							SystemFont ("System", UIFont.SystemFontOfSize (UIFonts.SystemFontSize), devices),
							SystemFont ("System Bold", UIFont.BoldSystemFontOfSize (UIFonts.SystemFontSize), devices),
							SystemFont ("System Italic", UIFont.ItalicSystemFontOfSize (UIFonts.SystemFontSize), devices),
						},
						UserFonts = FontResources.Values.OrderBy (ToFamilyName).ToArray (),
					};
				}
				return cachedFonts;
			}
		}

		/// <summary>
		/// Styles come from GetSystemFontStyles, so only the "System" entry can list more than
		/// "Regular".
		/// </summary>
		FontLibrary.SystemFontInfo SystemFont (string name, UIFont font, DeviceFamily [] devices)
		{
			return new FontLibrary.SystemFontInfo () {
				Name = name,
				FontFamily = font.FamilyName,
				FontStyles = GetSystemFontStyles (name),
				SupportedDevices = devices
			};
		}
		static string ToFamilyName (FontLibrary.FontInfo f)
		{
			return f.FontFamily;
		}

		static string ToName (FontLibrary.FontInfo font)
		{
			return font.FontFamily;
		}

		static string ToTitle (string style)
		{
			return style;
		}
	}
}
