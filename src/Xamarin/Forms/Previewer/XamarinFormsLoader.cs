/*
 * Loads Xamarin.Forms XAML by reflection, with no Forms type referenced at compile time.
 * LoadFromXaml resolves the x:Class types of the app XAML and the main XAML, installs a static
 * lookup from types to XAML text, and constructs them. It then turns the result into a Page, gives
 * it a platform object and a renderer, and returns both. Forms methods are found by name and
 * signature, cached as delegates and checked for in the constructor. The caller then uses Layout
 * and GetNativeView on the returned page and renderer, and the iOS subclass supplies the platform
 * assembly name, the platform object and Forms initialisation.
 */
using System.IO;
using System.Linq;
using System.Reflection;
using System.Xml;
using System;
using System.Linq.Expressions;
using System.Collections.Generic;
using MonoTouch.Design;

namespace Xamarin.Forms.Previewer {

	/// <summary>
	/// Pairs the Forms page with the renderer created for it; both are untyped objects since Forms
	/// types are reached only by reflection.
	/// </summary>
	public struct ViewRender
	{
		public object View { get; set; }
		public object Renderer { get; set; }
	}

	public abstract class XamarinFormsLoader {
		Delegate createRendererDelegate;
		Delegate loadFromXamlDelegate;
		Delegate setRendererDelegate;
		PropertyInfo xamlFileProvider;

		public abstract string PlatformAssemblyName { get; }

		public abstract void Init ();

		protected abstract object CreateXamarinFormsPlatform ();

		/// <summary>
		/// A missing entry point throws XamarinFormsTooOldException. These getters call the
		/// abstract PlatformAssemblyName from the base constructor, so an override must not rely on
		/// anything set in the subclass constructor body.
		/// </summary>
		public XamarinFormsLoader ()
		{
			if (CreateRendererDelegate == null || SetRendererDelegate == null || LoadFromXamlDelegate == null || XamlFileProvider == null) {
				throw new XamarinFormsTooOldException ();
			}
		}

		/// <summary>
		/// Looks for a static Create(string, bool), public or not; when it is absent the field
		/// stays null and the search repeats on each access.
		/// </summary>
		Delegate LoadFromXamlDelegate
		{
			get {
				if (loadFromXamlDelegate == null) {
					var t_xamlloader = XamarinFormsXaml.GetType ("Xamarin.Forms.Xaml.XamlLoader");
					var m_create = t_xamlloader.GetMethods (BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.Static)
						.FirstOrDefault (t => t.Name == "Create" && t.GetParameters ().Length == 2
											&& t.GetParameters () [0].ParameterType == typeof (string) && t.GetParameters () [1].ParameterType == typeof (bool));
					if (m_create != null) {
						loadFromXamlDelegate = m_create.CreateDelegate ();
					}
				}
				return loadFromXamlDelegate;
			}
		}

		/// <summary>
		/// GetMethod finds only a public CreateRenderer; when it is missing the delegate stays
		/// null, and when it is an instance method CreateDelegate throws.
		/// </summary>
		Delegate CreateRendererDelegate {
			get {
				if (createRendererDelegate == null) {
					var t_platform = XamarinFormsPlatform.GetType (PlatformAssemblyName + ".Platform");
					var m_createRenderer = t_platform.GetMethod ("CreateRenderer");
					createRendererDelegate = m_createRenderer?.CreateDelegate ();
				}
				return createRendererDelegate;
			}
		}

		Delegate SetRendererDelegate {
			get {
				if (setRendererDelegate == null) {
					var t_platform = XamarinFormsPlatform.GetType (PlatformAssemblyName + ".Platform");
					var m_setRenderer = t_platform.GetMethod ("SetRenderer");
					setRendererDelegate = m_setRenderer?.CreateDelegate ();
				}
				return setRendererDelegate;
			}
		}

		Assembly XamarinFormsCore {
			get {
				return GetOrLoadAssembly ("Xamarin.Forms.Core");
			}
		}

		public Assembly XamarinFormsPlatform {
			get {
				return GetOrLoadAssembly (PlatformAssemblyName);
			}
		}

		Assembly XamarinFormsXaml {
			get {
				return GetOrLoadAssembly ("Xamarin.Forms.Xaml");
			}
		}

		PropertyInfo XamlFileProvider {
			get { 
				if (xamlFileProvider == null) {
					xamlFileProvider = XamarinFormsXaml.GetType ("Xamarin.Forms.Xaml.Internals.XamlLoader")?.GetProperty ("XamlFileProvider");
				}
				return xamlFileProvider;
			}
		}

		/// <summary>
		/// SingleOrDefault throws if two loaded assemblies share the simple name.
		/// </summary>
		static Assembly GetOrLoadAssembly (string assemblyName)
		{
			// Matches the simple name exactly; if none is loaded it is loaded by name.
			var asm = AppDomain.CurrentDomain.GetAssemblies ().SingleOrDefault (t => t.GetName ().Name == assemblyName);
			asm = asm ?? Assembly.Load (assemblyName);
			return asm;
		}

		/// <summary>
		/// Calls the page's one public Layout(Rectangle) overload with a rectangle at the origin;
		/// width 320 and height 568 give (0, 0, 320, 568). Single throws unless exactly one such
		/// overload exists.
		/// </summary>
		public void Layout (object page, double width, double height)
		{
			var rectangleType = XamarinFormsCore.GetType ("Xamarin.Forms.Rectangle");
			var layoutMethod = page.GetType ().GetMethods ().Where (t => t.Name == "Layout" && t.GetParameters ().Length == 1 && t.GetParameters () [0].ParameterType == rectangleType).Single ();
			var rectangle = Activator.CreateInstance (rectangleType);
			rectangleType.GetProperty ("X").SetValue (rectangle, 0.0);
			rectangleType.GetProperty ("Y").SetValue (rectangle, 0.0);
			rectangleType.GetProperty ("Width").SetValue (rectangle, width);
			rectangleType.GetProperty ("Height").SetValue (rectangle, height);
			layoutMethod.Invoke (page, new object [] { rectangle });
		}

		object CreatePageRenderer (object page)
		{
			return CreateRendererDelegate.DynamicInvoke (page);
		}

		public void Registrar_RegisterAll ()
		{
			var t_registrar = XamarinFormsCore.GetType ("Xamarin.Forms.Registrar");
			var registrarParams = new [] {
				XamarinFormsPlatform.GetType ("Xamarin.Forms.ExportRendererAttribute"),
				XamarinFormsPlatform.GetType ("Xamarin.Forms.ExportCellAttribute"),
				XamarinFormsPlatform.GetType ("Xamarin.Forms.ExportImageSourceHandlerAttribute")
			};
			// Single throws unless exactly one non-public static RegisterAll(Type[]) exists.
			var methods = t_registrar.GetMethods (BindingFlags.Static | BindingFlags.NonPublic);
			var registrarRegisterAll = methods.Single (t => t.Name == "RegisterAll" && t.GetParameters ().Length == 1 && t.GetParameters () [0].ParameterType == typeof (Type [])
							);
			try {
				// Clear all the effects in case we're doing a second refresh
				var t_effects = t_registrar.GetProperty ("Effects", BindingFlags.Static | BindingFlags.NonPublic);
				// Any failure reading or clearing Effects is ignored, so registration still runs.
				var effects = (IDictionary<string, Type>)t_effects.GetValue (null, null);
				effects.Clear ();
			} catch { }
			// The outer array is the argument list, holding the one Type[] of export attributes.
			registrarRegisterAll.Invoke (null, new Type [] [] {
				registrarParams
			});
		}

		void SetPageRenderer (object page, object renderer)
		{
			SetRendererDelegate.DynamicInvoke (page, renderer);
		}

		void SetPlatform (object page)
		{
			// Finds Platform whether public or not and assigns a new platform object on each call.
			var prop = page.GetType ().GetProperty ("Platform", BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.Instance);
			prop.SetValue (page, CreateXamarinFormsPlatform ());
		}

		/// <summary>
		/// Hook run on the finished page before its platform is set; it does nothing here.
		/// </summary>
		protected virtual void SetContext (object page)
		{
		}

		public ViewRender LoadFromXaml (XamlRenderContext context)
		{ 
			// Load AppXaml file
			if (!string.IsNullOrEmpty (context.AppXaml)) {
				// The app XAML is constructed only for what its construction does; the instance is
				// dropped.
				var appXamlType = GetXamlFormType (context.AppXaml, context.XamlAssembly); 
				InstantiateObject (appXamlType, context.AppXaml, context.ExtraXamls);
			}

			// Load Xaml file
			var topLevelType = GetXamlFormType (context.Xaml, context.XamlAssembly); 
			var page = InstantiateObject (topLevelType, context.Xaml, context.ExtraXamls);

			var viewCellType = XamarinFormsCore.GetType ("Xamarin.Forms.ViewCell");
			if (page.GetType ().IsSubclassOf (viewCellType)) {
				// This is not a page. Lets make it one.
				var viewProp = page.GetType ().GetProperty ("View", BindingFlags.Instance | BindingFlags.Public);
				page = viewProp.GetValue (page);
			}
			var pageType = XamarinFormsCore.GetType ("Xamarin.Forms.Page");
			// Anything that is not a Page, including a ViewCell's content, becomes the Content of
			// a new ContentPage.
			if (!page.GetType ().IsSubclassOf (pageType)) {
				var contentPageType = XamarinFormsCore.GetType ("Xamarin.Forms.ContentPage");
				var contentPage = Activator.CreateInstance (contentPageType);
				var contentProp = contentPageType.GetProperty ("Content", BindingFlags.Instance | BindingFlags.Public);
				contentProp.SetValue (contentPage, page);
				page = contentPage;
			}

			// The page gets its platform before a renderer is created for it, and SetRenderer then
			// attaches that renderer back to the page.
			SetContext (page);
			SetPlatform (page);

			var renderer = CreatePageRenderer (page);
			SetPageRenderer (page, renderer);
		
			return new ViewRender { Renderer = renderer, View = page };
		}

		object InstantiateObject (Type topLevelType, string xaml, System.Collections.Generic.Dictionary<string, System.Collections.Generic.List<string>> xamls)
		{
			// With an x:Class type, the lookup is stored in the static XamlFileProvider before the
			// parameterless constructor runs, so it is in place during construction and stays set
			// until the next load replaces it.
			if (topLevelType != null) {
				// XAML lookup for the type being built: the top-level type gets this XAML, other
				// types get the first extra XAML whose x:Class resolves to them, skipping those whose
				// class isn't loaded, and anything else gets null.
				Func<Type, string> xamlForType = current_type => {
					if(current_type != null) {
						if (current_type == topLevelType) {
							return xaml;
						} else {
							// Keys are assembly names, passed to GetXamlFormType to resolve each
							// entry's x:Class, and every lookup parses these XAMLs again.
							foreach (KeyValuePair<string, List<string>> child in xamls) {
								foreach (var current_xaml in child.Value) {
									Type t;
									try {
										t = GetXamlFormType (current_xaml, child.Key);
									} catch (XamarinFormsBaseClassNotFoundException) {
										continue;
									}
									if (t != null && t == current_type) {
										return current_xaml;
									}
								}
							}
						}
					}
					return null;
				};
				XamlFileProvider.SetValue (null, xamlForType);
				var defaultConstructor = topLevelType.GetConstructor (Type.EmptyTypes);
				if (defaultConstructor != null) {
					return Activator.CreateInstance (topLevelType);
				} else {
					throw new XamarinFormsDefaultConstructorNotFoundException ();
				}
			} else {
				// Without an x:Class, the XAML goes to the Forms Create(string, bool) with true as
				// the second argument.
				return LoadFromXamlDelegate.DynamicInvoke (xaml, true);
			}
		}

		/// <summary>
		/// Returns null when the document has no root or no x:Class in either the 2006 or the 2009
		/// XAML namespace, and throws XamarinFormsBaseClassNotFoundException when x:Class names a
		/// type that cannot be found.
		/// </summary>
		Type GetXamlFormType (string xaml, string assemblyName)
		{
			string rootType = null;

			using (var sr = new StringReader (xaml)) {
				var doc = new XmlDocument ();
				// A null resolver keeps external entities and DTDs from being fetched.
				doc.XmlResolver = null;
				doc.Load (sr);
				var nsmgr = new XmlNamespaceManager (doc.NameTable);
				nsmgr.AddNamespace ("x", "http://schemas.microsoft.com/winfx/2006/xaml");
				nsmgr.AddNamespace ("x2009", "http://schemas.microsoft.com/winfx/2009/xaml");
				nsmgr.AddNamespace ("f", "http://xamarin.com/schemas/2014/forms");
				var root = doc.SelectSingleNode ("/*", nsmgr);
				if (root != null) {
					var x_class = root.Attributes ["Class", "http://schemas.microsoft.com/winfx/2006/xaml"] ?? root.Attributes ["Class", "http://schemas.microsoft.com/winfx/2009/xaml"];
					if (x_class == null)
						return null;
					rootType = x_class.Value;
					Type topLevel;
					// With no assembly name every loaded assembly is searched and the first match
					// wins; otherwise only the first loaded assembly with that simple name is
					// asked, and it is not loaded if absent.
					if (string.IsNullOrEmpty (assemblyName)) {
						topLevel = AppDomain.CurrentDomain.GetAssemblies ().Select (asm => asm.GetType (rootType)).Where (t => t != null).FirstOrDefault ();
					} else {
						topLevel = AppDomain.CurrentDomain.GetAssemblies ().Where (n => n.GetName ().Name == assemblyName).FirstOrDefault ()?.GetType (rootType);
					}

					if (topLevel == null) {
						throw new XamarinFormsBaseClassNotFoundException ();
					}
					return topLevel;
				}
				return null;
			}
		}

		public object GetNativeView (object vcRenderer)
		{
			return vcRenderer.GetType ().GetProperty ("NativeView").GetValue (vcRenderer);
		}
	}

	public static class MethodExtensions {
		/// <summary>
		/// Builds the delegate type from the parameter types plus the return type, so a static
		/// (string, bool) method returning T becomes Func&lt;string, bool, T&gt; and a void one
		/// becomes an Action; callers invoke it with DynamicInvoke.
		/// </summary>
		public static Delegate CreateDelegate (this MethodInfo method)
		{
			if (method == null)
				throw new ArgumentNullException (nameof (method));

			if (!method.IsStatic)
				throw new ArgumentException ("The provided method must be static.", nameof (method));

			var delegateType = Expression.GetDelegateType (method.GetParameters ().Select (p => p.ParameterType).Concat (new [] { method.ReturnType }).ToArray ());
			return method.CreateDelegate (delegateType);
		}
	}
}

namespace Xamarin.Forms.Previewer
{
	public class XamarinFormsLoaderiOS : XamarinFormsLoader
	{
		public XamarinFormsLoaderiOS() : base()
		{
		}

		public override string PlatformAssemblyName
		{
			get => "Xamarin.Forms.Platform.iOS";
		}

		protected override object CreateXamarinFormsPlatform()
		{
			var type = XamarinFormsPlatform.GetType(PlatformAssemblyName + ".Platform");
			// Passing true allows a non-public parameterless constructor.
			return Activator.CreateInstance(type, true);
		}

		/// <summary>
		/// Calls the static parameterless Forms.Init, once, from XamlToPng's Loader getter.
		/// </summary>
		public override void Init()
		{
			var type = XamarinFormsPlatform.GetType("Xamarin.Forms.Forms");
			var methodinfo = type.GetMethod("Init");
			methodinfo.Invoke(null, null);
		}
	}

	/// <summary>
	/// Thrown when a reflected entry point is missing; RenderOneXaml rethrows it, like the two
	/// exceptions below, without wrapping.
	/// </summary>
	public class XamarinFormsTooOldException : Exception
	{
		public XamarinFormsTooOldException () : base()
		{
		}
	}

	public class XamarinFormsDefaultConstructorNotFoundException : Exception
	{
		public XamarinFormsDefaultConstructorNotFoundException () : base()
		{
		}
	}

	public class XamarinFormsBaseClassNotFoundException : Exception
	{
		public XamarinFormsBaseClassNotFoundException () : base()
		{
		}
	}
}
