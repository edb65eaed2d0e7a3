namespace MonoTouch.Design
{
	public partial class Catalog
	{
		// The object library's items, one a line: the class the item places and the element that
		// places it, then the conditions: "xcode=" the first Xcode version that has the item,
		// "devices=" the device families that have it (all when absent). The main catalog holds the
		// UIKit views and view controllers a custom class can derive from, the utility catalog the
		// plain object and the other objects without a view.
		const string MainItems = """
			UIView view
			UILabel label
			UIButton button
			UISegmentedControl segmentedControl
			UITextField textField
			UISlider slider devices=iPhone,Pad
			UISwitch switch devices=iPhone,Pad
			UIActivityIndicatorView activityIndicatorView
			UIProgressView progressView
			UIPageControl pageControl
			UIStepper stepper devices=iPhone,Pad
			UIStackView stackView xcode=7.0
			UITableView tableView
			UITableViewCell tableViewCell
			UIImageView imageView
			UICollectionView collectionView
			UICollectionViewCell collectionViewCell
			UICollectionReusableView collectionReusableView
			UITextView textView
			UIScrollView scrollView
			UIDatePicker datePicker devices=iPhone,Pad
			UIPickerView pickerView devices=iPhone,Pad
			UIWebView webView devices=iPhone,Pad
			UINavigationBar navigationBar
			UIToolbar toolbar devices=iPhone,Pad
			UITabBar tabBar
			UISearchBar searchBar
			UIViewController viewController
			UITableViewController tableViewController
			UICollectionViewController collectionViewController
			UINavigationController navigationController
			UITabBarController tabBarController
			UIPageViewController pageViewController
			""";

		const string UtilityItems = """
			NSObject customObject
			UITapGestureRecognizer tapGestureRecognizer
			UILongPressGestureRecognizer longPressGestureRecognizer
			UIPanGestureRecognizer panGestureRecognizer
			UISwipeGestureRecognizer swipeGestureRecognizer devices=iPhone,Pad
			UIPinchGestureRecognizer pinchGestureRecognizer devices=iPhone,Pad
			UIRotationGestureRecognizer rotationGestureRecognizer devices=iPhone,Pad
			""";
	}
}
