// Stand-in for the iOS SDK: MapKit's map view, which stores its settings (no map is shown here).
using System;
using CoreGraphics;
using Foundation;
using UIKit;

namespace MapKit {
	public enum MKMapType : ulong {
		Standard,
		Satellite,
		Hybrid,
	}

	[Register ("MKMapView", true)]
	public partial class MKMapView : UIView {
		public MKMapView ()
		{
		}

		public MKMapView (CGRect frame) : base (frame)
		{
		}

		protected internal MKMapView (IntPtr handle) : base (handle)
		{
		}

		[Export ("mapType")]
		public virtual MKMapType MapType { get; set; }

		[Export ("zoomEnabled")]
		public virtual bool ZoomEnabled { get; set; } = true;

		[Export ("scrollEnabled")]
		public virtual bool ScrollEnabled { get; set; } = true;

		[Export ("pitchEnabled")]
		public virtual bool PitchEnabled { get; set; } = true;

		[Export ("rotateEnabled")]
		public virtual bool RotateEnabled { get; set; } = true;

		[Export ("showsUserLocation")]
		public virtual bool ShowsUserLocation { get; set; }
	}
}
