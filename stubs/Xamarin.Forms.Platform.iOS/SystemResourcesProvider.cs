// Stand-in for the Forms iOS platform assembly: the system styles that Application reads through DependencyService.
using Xamarin.Forms.Internals;

namespace Xamarin.Forms.Platform.iOS
{
	/// <summary>
	/// The Device.Styles label styles, at the sizes of the iOS text styles they stand for.
	/// </summary>
	class IOSSystemResourcesProvider : ISystemResourcesProvider
	{
		public IResourceDictionary GetSystemResources ()
		{
			var resources = new ResourceDictionary ();
			resources [Device.Styles.TitleStyleKey] = LabelStyle (NamedSize.Title);
			resources [Device.Styles.SubtitleStyleKey] = LabelStyle (NamedSize.Subtitle);
			resources [Device.Styles.BodyStyleKey] = LabelStyle (NamedSize.Body);
			resources [Device.Styles.CaptionStyleKey] = LabelStyle (NamedSize.Caption);
			resources [Device.Styles.ListItemTextStyleKey] = LabelStyle (NamedSize.Body);
			resources [Device.Styles.ListItemDetailTextStyleKey] = LabelStyle (NamedSize.Caption);
			return resources;
		}

		static Style LabelStyle (NamedSize size)
		{
			var style = new Style (typeof (Label));
			style.Setters.Add (new Setter { Property = Label.FontSizeProperty, Value = Device.GetNamedSize (size, typeof (Label)) });
			return style;
		}
	}
}
