// Stand-in for the iOS SDK: CoreLocation, which src/ imports but does not use; a coordinate is its one type.
namespace CoreLocation {
	public partial struct CLLocationCoordinate2D {
	}
}
