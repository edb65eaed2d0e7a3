using System;
using System.Reflection;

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
			// The `true` argument lets Activator use a non-public parameterless constructor of the
			// Platform type.
			var type = XamarinFormsPlatform.GetType(PlatformAssemblyName + ".Platform");
			var platform = Activator.CreateInstance(type, true);
            return platform;
		}

		public override void Init()
		{
			// Forms.Init is static, so it is invoked with a null target and no arguments.
			var type = XamarinFormsPlatform.GetType("Xamarin.Forms.Forms");
			var methodinfo = type.GetMethod("Init");
			methodinfo.Invoke(null, null);
		}
	}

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
