namespace MonoTouch.Design
{
	public partial class Catalog
	{
		// The object library's items. Each item names the class it places and holds the snippet
		// that places it (a scene for a view controller); "xcode" is the first Xcode version that
		// has the item and "devices" the device families that have it (all when absent).
		const string Data = """
<catalogs>
	<catalog name="main">
		<item class="UIView" name="View">
			<view contentMode="scaleToFill" id="ctl-vw-001">
				<rect key="frame" x="0.0" y="0.0" width="240" height="128"/>
				<autoresizingMask key="autoresizingMask" flexibleMaxX="YES" flexibleMaxY="YES"/>
				<color key="backgroundColor" white="1" alpha="1" colorSpace="calibratedWhite"/>
			</view>
		</item>
		<item class="UILabel" name="Label">
			<label opaque="NO" userInteractionEnabled="NO" contentMode="left" horizontalHuggingPriority="251" verticalHuggingPriority="251" text="Label" textAlignment="natural" lineBreakMode="tailTruncation" baselineAdjustment="alignBaselines" adjustsFontSizeToFit="NO" id="ctl-lb-001">
				<rect key="frame" x="0.0" y="0.0" width="42" height="21"/>
				<autoresizingMask key="autoresizingMask" flexibleMaxX="YES" flexibleMaxY="YES"/>
				<fontDescription key="fontDescription" type="system" pointSize="17"/>
				<nil key="textColor"/>
				<nil key="highlightedColor"/>
			</label>
		</item>
		<item class="UIButton" name="Button">
			<button opaque="NO" contentMode="scaleToFill" contentHorizontalAlignment="center" contentVerticalAlignment="center" buttonType="roundedRect" lineBreakMode="middleTruncation" id="ctl-bt-001">
				<rect key="frame" x="0.0" y="0.0" width="46" height="30"/>
				<autoresizingMask key="autoresizingMask" flexibleMaxX="YES" flexibleMaxY="YES"/>
				<state key="normal" title="Button"/>
			</button>
		</item>
		<item class="UISegmentedControl" name="Segmented Control">
			<segmentedControl opaque="NO" contentMode="scaleToFill" contentHorizontalAlignment="left" contentVerticalAlignment="top" segmentControlStyle="plain" selectedSegmentIndex="0" id="ctl-sc-001">
				<rect key="frame" x="0.0" y="0.0" width="121" height="29"/>
				<autoresizingMask key="autoresizingMask" flexibleMaxX="YES" flexibleMaxY="YES"/>
				<segments>
					<segment title="First"/>
					<segment title="Second"/>
				</segments>
			</segmentedControl>
		</item>
		<item class="UITextField" name="Text Field">
			<textField opaque="NO" clipsSubviews="YES" contentMode="scaleToFill" contentHorizontalAlignment="left" contentVerticalAlignment="center" borderStyle="roundedRect" textAlignment="natural" minimumFontSize="17" id="ctl-tf-001">
				<rect key="frame" x="0.0" y="0.0" width="97" height="30"/>
				<autoresizingMask key="autoresizingMask" flexibleMaxX="YES" flexibleMaxY="YES"/>
				<nil key="textColor"/>
				<fontDescription key="fontDescription" type="system" pointSize="14"/>
				<textInputTraits key="textInputTraits"/>
			</textField>
		</item>
		<item class="UISlider" name="Slider" devices="iPhone Pad">
			<slider opaque="NO" contentMode="scaleToFill" contentHorizontalAlignment="center" contentVerticalAlignment="center" value="0.5" minValue="0.0" maxValue="1" id="ctl-sl-001">
				<rect key="frame" x="0.0" y="0.0" width="118" height="31"/>
				<autoresizingMask key="autoresizingMask" flexibleMaxX="YES" flexibleMaxY="YES"/>
			</slider>
		</item>
		<item class="UISwitch" name="Switch" devices="iPhone Pad">
			<switch opaque="NO" contentMode="scaleToFill" horizontalHuggingPriority="750" verticalHuggingPriority="750" contentHorizontalAlignment="center" contentVerticalAlignment="center" on="YES" id="ctl-sw-001">
				<rect key="frame" x="0.0" y="0.0" width="51" height="31"/>
				<autoresizingMask key="autoresizingMask" flexibleMaxX="YES" flexibleMaxY="YES"/>
			</switch>
		</item>
		<item class="UIActivityIndicatorView" name="Activity Indicator View">
			<activityIndicatorView opaque="NO" contentMode="scaleToFill" horizontalHuggingPriority="750" verticalHuggingPriority="750" style="gray" id="ctl-ai-001">
				<rect key="frame" x="0.0" y="0.0" width="20" height="20"/>
				<autoresizingMask key="autoresizingMask" flexibleMaxX="YES" flexibleMaxY="YES"/>
			</activityIndicatorView>
		</item>
		<item class="UIProgressView" name="Progress View">
			<progressView opaque="NO" contentMode="scaleToFill" verticalHuggingPriority="750" progress="0.5" id="ctl-pv-001">
				<rect key="frame" x="0.0" y="0.0" width="150" height="2"/>
				<autoresizingMask key="autoresizingMask" flexibleMaxX="YES" flexibleMaxY="YES"/>
			</progressView>
		</item>
		<item class="UIPageControl" name="Page Control">
			<pageControl opaque="NO" contentMode="scaleToFill" contentHorizontalAlignment="center" contentVerticalAlignment="center" numberOfPages="3" id="ctl-pc-001">
				<rect key="frame" x="0.0" y="0.0" width="39" height="37"/>
				<autoresizingMask key="autoresizingMask" flexibleMaxX="YES" flexibleMaxY="YES"/>
			</pageControl>
		</item>
		<item class="UIStepper" name="Stepper" devices="iPhone Pad">
			<stepper opaque="NO" contentMode="scaleToFill" contentHorizontalAlignment="center" contentVerticalAlignment="center" maximumValue="100" id="ctl-st-001">
				<rect key="frame" x="0.0" y="0.0" width="94" height="29"/>
				<autoresizingMask key="autoresizingMask" flexibleMaxX="YES" flexibleMaxY="YES"/>
			</stepper>
		</item>
		<item class="UIStackView" name="Stack View" xcode="7.0">
			<stackView opaque="NO" contentMode="scaleToFill" id="ctl-sv-001">
				<rect key="frame" x="0.0" y="0.0" width="240" height="128"/>
				<autoresizingMask key="autoresizingMask" flexibleMaxX="YES" flexibleMaxY="YES"/>
			</stackView>
		</item>
		<item class="UITableView" name="Table View">
			<tableView clipsSubviews="YES" contentMode="scaleToFill" alwaysBounceVertical="YES" style="plain" separatorStyle="default" rowHeight="44" sectionHeaderHeight="28" sectionFooterHeight="28" id="ctl-tv-001">
				<rect key="frame" x="0.0" y="0.0" width="240" height="128"/>
				<autoresizingMask key="autoresizingMask" flexibleMaxX="YES" flexibleMaxY="YES"/>
				<color key="backgroundColor" white="1" alpha="1" colorSpace="calibratedWhite"/>
			</tableView>
		</item>
		<item class="UITableViewCell" name="Table View Cell">
			<tableViewCell clipsSubviews="YES" contentMode="scaleToFill" selectionStyle="default" indentationWidth="10" id="ctl-tc-001">
				<rect key="frame" x="0.0" y="0.0" width="320" height="44"/>
				<autoresizingMask key="autoresizingMask"/>
				<tableViewCellContentView key="contentView" opaque="NO" clipsSubviews="YES" multipleTouchEnabled="YES" contentMode="center" tableViewCell="ctl-tc-001" id="ctl-tc-002">
					<rect key="frame" x="0.0" y="0.0" width="320" height="43.5"/>
					<autoresizingMask key="autoresizingMask"/>
				</tableViewCellContentView>
			</tableViewCell>
		</item>
		<item class="UIImageView" name="Image View">
			<imageView userInteractionEnabled="NO" contentMode="scaleToFill" horizontalHuggingPriority="251" verticalHuggingPriority="251" id="ctl-iv-001">
				<rect key="frame" x="0.0" y="0.0" width="240" height="128"/>
				<autoresizingMask key="autoresizingMask" flexibleMaxX="YES" flexibleMaxY="YES"/>
			</imageView>
		</item>
		<item class="UICollectionView" name="Collection View">
			<collectionView clipsSubviews="YES" multipleTouchEnabled="YES" contentMode="scaleToFill" dataMode="prototypes" id="ctl-cv-001">
				<rect key="frame" x="0.0" y="0.0" width="240" height="128"/>
				<autoresizingMask key="autoresizingMask" flexibleMaxX="YES" flexibleMaxY="YES"/>
				<color key="backgroundColor" white="1" alpha="1" colorSpace="calibratedWhite"/>
				<collectionViewFlowLayout key="collectionViewLayout" minimumLineSpacing="10" minimumInteritemSpacing="10" id="ctl-cv-002">
					<size key="itemSize" width="50" height="50"/>
					<size key="headerReferenceSize" width="0.0" height="0.0"/>
					<size key="footerReferenceSize" width="0.0" height="0.0"/>
					<inset key="sectionInset" minX="0.0" minY="0.0" maxX="0.0" maxY="0.0"/>
				</collectionViewFlowLayout>
			</collectionView>
		</item>
		<item class="UICollectionViewCell" name="Collection View Cell">
			<collectionViewCell opaque="NO" clipsSubviews="YES" multipleTouchEnabled="YES" contentMode="center" id="ctl-cc-001">
				<rect key="frame" x="0.0" y="0.0" width="50" height="50"/>
				<autoresizingMask key="autoresizingMask" flexibleMaxX="YES" flexibleMaxY="YES"/>
				<view key="contentView" opaque="NO" clipsSubviews="YES" multipleTouchEnabled="YES" contentMode="center">
					<rect key="frame" x="0.0" y="0.0" width="50" height="50"/>
					<autoresizingMask key="autoresizingMask"/>
					<color key="backgroundColor" white="0.0" alpha="0.0" colorSpace="calibratedWhite"/>
				</view>
			</collectionViewCell>
		</item>
		<item class="UICollectionReusableView" name="Collection Reusable View">
			<collectionReusableView opaque="NO" clipsSubviews="YES" multipleTouchEnabled="YES" contentMode="center" id="ctl-cr-001">
				<rect key="frame" x="0.0" y="0.0" width="50" height="50"/>
				<autoresizingMask key="autoresizingMask" flexibleMaxX="YES" flexibleMaxY="YES"/>
			</collectionReusableView>
		</item>
		<item class="UITextView" name="Text View">
			<textView clipsSubviews="YES" multipleTouchEnabled="YES" contentMode="scaleToFill" text="Text" textAlignment="natural" id="ctl-tx-001">
				<rect key="frame" x="0.0" y="0.0" width="240" height="128"/>
				<autoresizingMask key="autoresizingMask" flexibleMaxX="YES" flexibleMaxY="YES"/>
				<color key="backgroundColor" white="1" alpha="1" colorSpace="calibratedWhite"/>
				<fontDescription key="fontDescription" type="system" pointSize="14"/>
				<textInputTraits key="textInputTraits" autocapitalizationType="sentences"/>
			</textView>
		</item>
		<item class="UIScrollView" name="Scroll View">
			<scrollView clipsSubviews="YES" multipleTouchEnabled="YES" contentMode="scaleToFill" id="ctl-sr-001">
				<rect key="frame" x="0.0" y="0.0" width="240" height="128"/>
				<autoresizingMask key="autoresizingMask" flexibleMaxX="YES" flexibleMaxY="YES"/>
			</scrollView>
		</item>
		<item class="UIDatePicker" name="Date Picker" devices="iPhone Pad">
			<datePicker contentMode="scaleToFill" contentHorizontalAlignment="center" contentVerticalAlignment="center" datePickerMode="dateAndTime" minuteInterval="1" id="ctl-dp-001">
				<rect key="frame" x="0.0" y="0.0" width="320" height="216"/>
				<autoresizingMask key="autoresizingMask" flexibleMaxX="YES" flexibleMaxY="YES"/>
			</datePicker>
		</item>
		<item class="UIPickerView" name="Picker View" devices="iPhone Pad">
			<pickerView contentMode="scaleToFill" id="ctl-pk-001">
				<rect key="frame" x="0.0" y="0.0" width="320" height="216"/>
				<autoresizingMask key="autoresizingMask" flexibleMaxX="YES" flexibleMaxY="YES"/>
			</pickerView>
		</item>
		<item class="UIWebView" name="Web View" devices="iPhone Pad">
			<webView contentMode="scaleToFill" id="ctl-wv-001">
				<rect key="frame" x="0.0" y="0.0" width="240" height="128"/>
				<autoresizingMask key="autoresizingMask" flexibleMaxX="YES" flexibleMaxY="YES"/>
				<color key="backgroundColor" white="1" alpha="1" colorSpace="calibratedWhite"/>
			</webView>
		</item>
		<item class="MKMapView" name="Map Kit View">
			<mapView clipsSubviews="YES" multipleTouchEnabled="YES" contentMode="scaleToFill" mapType="standard" id="ctl-mv-001">
				<rect key="frame" x="0.0" y="0.0" width="240" height="128"/>
				<autoresizingMask key="autoresizingMask" flexibleMaxX="YES" flexibleMaxY="YES"/>
			</mapView>
		</item>
		<item class="GLKView" name="GLKit View">
			<glkView opaque="NO" clipsSubviews="YES" multipleTouchEnabled="YES" contentMode="center" enableSetNeedsDisplay="NO" id="ctl-gv-001">
				<rect key="frame" x="0.0" y="0.0" width="240" height="128"/>
				<autoresizingMask key="autoresizingMask" flexibleMaxX="YES" flexibleMaxY="YES"/>
			</glkView>
		</item>
		<item class="UINavigationBar" name="Navigation Bar">
			<navigationBar contentMode="scaleToFill" id="ctl-nb-001">
				<rect key="frame" x="0.0" y="0.0" width="320" height="44"/>
				<autoresizingMask key="autoresizingMask" widthSizable="YES" flexibleMaxY="YES"/>
				<items>
					<navigationItem title="Title" id="ctl-nb-002"/>
				</items>
			</navigationBar>
		</item>
		<item class="UIToolbar" name="Toolbar" devices="iPhone Pad">
			<toolbar opaque="NO" clearsContextBeforeDrawing="NO" contentMode="scaleToFill" id="ctl-tb-001">
				<rect key="frame" x="0.0" y="0.0" width="320" height="44"/>
				<autoresizingMask key="autoresizingMask" widthSizable="YES" flexibleMinY="YES"/>
				<items>
					<barButtonItem title="Item" id="ctl-tb-002"/>
				</items>
			</toolbar>
		</item>
		<item class="UITabBar" name="Tab Bar">
			<tabBar contentMode="scaleToFill" id="ctl-tr-001">
				<rect key="frame" x="0.0" y="0.0" width="320" height="49"/>
				<autoresizingMask key="autoresizingMask" widthSizable="YES" flexibleMinY="YES"/>
				<items>
					<tabBarItem systemItem="favorites" id="ctl-tr-002"/>
					<tabBarItem systemItem="more" id="ctl-tr-003"/>
				</items>
			</tabBar>
		</item>
		<item class="UISearchBar" name="Search Bar">
			<searchBar contentMode="redraw" id="ctl-sb-001">
				<rect key="frame" x="0.0" y="0.0" width="320" height="44"/>
				<autoresizingMask key="autoresizingMask" widthSizable="YES" flexibleMaxY="YES"/>
				<textInputTraits key="textInputTraits"/>
			</searchBar>
		</item>
		<item class="UIViewController" name="View Controller">
			<scene sceneID="ctl-vc-000">
				<objects>
					<viewController id="ctl-vc-001" sceneMemberID="viewController">
						<view key="view" contentMode="scaleToFill" id="ctl-vc-002">
							<rect key="frame" x="0.0" y="0.0" width="375" height="667"/>
							<autoresizingMask key="autoresizingMask" widthSizable="YES" heightSizable="YES"/>
							<color key="backgroundColor" white="1" alpha="1" colorSpace="calibratedWhite"/>
						</view>
					</viewController>
					<placeholder placeholderIdentifier="IBFirstResponder" id="ctl-vc-003" userLabel="First Responder" sceneMemberID="firstResponder"/>
				</objects>
			</scene>
		</item>
		<item class="UITableViewController" name="Table View Controller">
			<scene sceneID="ctl-tvc-00">
				<objects>
					<tableViewController id="ctl-tvc-01" sceneMemberID="viewController">
						<tableView key="view" clipsSubviews="YES" contentMode="scaleToFill" alwaysBounceVertical="YES" dataMode="prototypes" style="plain" separatorStyle="default" rowHeight="44" sectionHeaderHeight="28" sectionFooterHeight="28" id="ctl-tvc-02">
							<rect key="frame" x="0.0" y="0.0" width="375" height="667"/>
							<autoresizingMask key="autoresizingMask" widthSizable="YES" heightSizable="YES"/>
							<color key="backgroundColor" white="1" alpha="1" colorSpace="calibratedWhite"/>
						</tableView>
					</tableViewController>
					<placeholder placeholderIdentifier="IBFirstResponder" id="ctl-tvc-03" userLabel="First Responder" sceneMemberID="firstResponder"/>
				</objects>
			</scene>
		</item>
		<item class="UICollectionViewController" name="Collection View Controller">
			<scene sceneID="ctl-cvc-00">
				<objects>
					<collectionViewController id="ctl-cvc-01" sceneMemberID="viewController">
						<collectionView key="view" clipsSubviews="YES" multipleTouchEnabled="YES" contentMode="scaleToFill" dataMode="prototypes" id="ctl-cvc-02">
							<rect key="frame" x="0.0" y="0.0" width="375" height="667"/>
							<autoresizingMask key="autoresizingMask" widthSizable="YES" heightSizable="YES"/>
							<color key="backgroundColor" white="1" alpha="1" colorSpace="calibratedWhite"/>
							<collectionViewFlowLayout key="collectionViewLayout" minimumLineSpacing="10" minimumInteritemSpacing="10" id="ctl-cvc-03">
								<size key="itemSize" width="50" height="50"/>
								<size key="headerReferenceSize" width="0.0" height="0.0"/>
								<size key="footerReferenceSize" width="0.0" height="0.0"/>
								<inset key="sectionInset" minX="0.0" minY="0.0" maxX="0.0" maxY="0.0"/>
							</collectionViewFlowLayout>
						</collectionView>
					</collectionViewController>
					<placeholder placeholderIdentifier="IBFirstResponder" id="ctl-cvc-04" userLabel="First Responder" sceneMemberID="firstResponder"/>
				</objects>
			</scene>
		</item>
		<item class="UINavigationController" name="Navigation Controller">
			<scene sceneID="ctl-nvc-00">
				<objects>
					<navigationController id="ctl-nvc-01" sceneMemberID="viewController">
						<navigationBar key="navigationBar" contentMode="scaleToFill" id="ctl-nvc-02">
							<rect key="frame" x="0.0" y="20" width="375" height="44"/>
							<autoresizingMask key="autoresizingMask"/>
						</navigationBar>
					</navigationController>
					<placeholder placeholderIdentifier="IBFirstResponder" id="ctl-nvc-03" userLabel="First Responder" sceneMemberID="firstResponder"/>
				</objects>
			</scene>
		</item>
		<item class="UITabBarController" name="Tab Bar Controller">
			<scene sceneID="ctl-tbc-00">
				<objects>
					<tabBarController id="ctl-tbc-01" sceneMemberID="viewController">
						<tabBar key="tabBar" contentMode="scaleToFill" id="ctl-tbc-02">
							<rect key="frame" x="0.0" y="0.0" width="375" height="49"/>
							<autoresizingMask key="autoresizingMask"/>
							<color key="backgroundColor" white="0.0" alpha="0.0" colorSpace="calibratedWhite"/>
						</tabBar>
					</tabBarController>
					<placeholder placeholderIdentifier="IBFirstResponder" id="ctl-tbc-03" userLabel="First Responder" sceneMemberID="firstResponder"/>
				</objects>
			</scene>
		</item>
		<item class="UIPageViewController" name="Page View Controller">
			<scene sceneID="ctl-pvc-00">
				<objects>
					<pageViewController autoresizesArchivedViewToFullSize="NO" transitionStyle="scroll" navigationOrientation="horizontal" spineLocation="none" id="ctl-pvc-01" sceneMemberID="viewController"/>
					<placeholder placeholderIdentifier="IBFirstResponder" id="ctl-pvc-02" userLabel="First Responder" sceneMemberID="firstResponder"/>
				</objects>
			</scene>
		</item>
		<item class="GLKViewController" name="GLKit View Controller">
			<scene sceneID="ctl-gvc-00">
				<objects>
					<glkViewController preferredFramesPerSecond="30" id="ctl-gvc-01" sceneMemberID="viewController">
						<glkView key="view" opaque="NO" clipsSubviews="YES" multipleTouchEnabled="YES" contentMode="center" enableSetNeedsDisplay="NO" id="ctl-gvc-02">
							<rect key="frame" x="0.0" y="0.0" width="375" height="667"/>
							<autoresizingMask key="autoresizingMask" widthSizable="YES" heightSizable="YES"/>
						</glkView>
					</glkViewController>
					<placeholder placeholderIdentifier="IBFirstResponder" id="ctl-gvc-03" userLabel="First Responder" sceneMemberID="firstResponder"/>
				</objects>
			</scene>
		</item>
	</catalog>
	<catalog name="utility">
		<item class="NSObject" name="Object" iconDragImage="true">
			<customObject id="utl-ob-001"/>
		</item>
		<item class="UITapGestureRecognizer" name="Tap Gesture Recognizer" iconDragImage="true">
			<tapGestureRecognizer id="utl-tg-001"/>
		</item>
		<item class="UILongPressGestureRecognizer" name="Long Press Gesture Recognizer" iconDragImage="true">
			<longPressGestureRecognizer allowableMovement="10" minimumPressDuration="0.5" id="utl-lg-001"/>
		</item>
		<item class="UIPanGestureRecognizer" name="Pan Gesture Recognizer" iconDragImage="true">
			<panGestureRecognizer minimumNumberOfTouches="1" id="utl-pg-001"/>
		</item>
		<item class="UISwipeGestureRecognizer" name="Swipe Gesture Recognizer" iconDragImage="true" devices="iPhone Pad">
			<swipeGestureRecognizer direction="right" id="utl-sg-001"/>
		</item>
		<item class="UIPinchGestureRecognizer" name="Pinch Gesture Recognizer" iconDragImage="true" devices="iPhone Pad">
			<pinchGestureRecognizer id="utl-pn-001"/>
		</item>
		<item class="UIRotationGestureRecognizer" name="Rotation Gesture Recognizer" iconDragImage="true" devices="iPhone Pad">
			<rotationGestureRecognizer id="utl-rg-001"/>
		</item>
	</catalog>
</catalogs>
""";
	}
}
