/*
 * A view controller whose whole view is a PlaceholderView built from a caption, optional subtext
 * and a style, exposing the type and object recorded on that view.
 */
using UIKit;

namespace MonoTouch.Design
{
    public class PlaceholderViewController : UIViewController, IPlaceholder
    {
        public PlaceholderViewController(string text, PlaceholderStyle style, System.Type actualType = null, object actualObject = null)
        {
            View= new PlaceholderView(text, style, actualType, actualObject);
        }

        public PlaceholderViewController(string text, string subtext, PlaceholderStyle style, System.Type actualType = null, object actualObject = null)
        {
            View= new PlaceholderView(text, subtext, style, actualType, actualObject);
        }

        /// <summary>
        /// Both getters cast View back to PlaceholderView, so assigning a different kind of view to
        /// View makes them throw InvalidCastException.
        /// </summary>
        public System.Type ActualType { get { return ((PlaceholderView)View).ActualType; } }

        public object ActualObject { get { return ((PlaceholderView)View).ActualObject; } }
            
        public override string ToString()
        {
            // The view's own ToString output follows the actual type in the text.
            return $"[PlaceholderViewController: ActualType={ActualType}: {View}]";
        }

    }
}
