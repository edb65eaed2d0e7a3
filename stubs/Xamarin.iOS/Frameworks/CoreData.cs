// Stand-in for the iOS SDK: CoreData, which src/ imports but does not use; a managed object is its one type.
using Foundation;

namespace CoreData {
	[Register ("NSManagedObject", true)]
	public partial class NSManagedObject : NSObject {
	}
}
