using Xamarin.Forms;

namespace UserAssembly
{
	/// <summary>
	/// A page that can only be built with a greeting, so XAML naming it as x:Class can't be rendered.
	/// </summary>
	public class GreetingPage : ContentPage
	{
		public GreetingPage (string greeting)
		{
			Title = greeting;
		}
	}
}
