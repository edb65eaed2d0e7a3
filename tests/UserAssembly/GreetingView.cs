using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace UserAssembly
{
	/// <summary>
	/// A view built from its own XAML, which the IDE sends beside the page that uses it.
	/// </summary>
	public class GreetingView : ContentView
	{
		public GreetingView ()
		{
			this.LoadFromXaml (typeof (GreetingView));
		}
	}

	public class WelcomePage : ContentPage
	{
		public WelcomePage ()
		{
			Content = new GreetingView ();
		}
	}
}
