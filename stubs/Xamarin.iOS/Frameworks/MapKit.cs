// Stand-in for the iOS SDK: MapKit's map view (the designer shows a placeholder for it).
using Foundation;
using UIKit;

namespace MapKit {
	[Register ("MKMapView", true)]
	public partial class MKMapView : UIView {
	}
}
