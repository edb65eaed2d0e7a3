using System.Drawing;
using System.Reflection;
using System.Xml.Linq;
using MonoTouch.Design;
using MonoTouch.Design.Server;
using UIKit;

namespace Tests;

/// <summary>
/// The rules the render rests on, run in-process on models the project's own parser builds from document XML.
/// </summary>
public class RuleTests
{
	static ModelObject Parse (string xml) => new Parser ().Parse (XElement.Parse (xml), DeviceFamily.iPhone);

	static T Find<T> (ModelObject model, string id) where T : ModelObject => (T) model.ToLookupDictionary () [id];

	static string [] Ids (IEnumerable<ModelObject> models) => models.Select (m => m.Id).ToArray ();

	const string Controller = @"<viewController id='vc'><view key='view' id='root'><rect key='frame' x='0' y='0' width='320' height='480'/>{0}</view></viewController>";

	[Fact]
	public void FramesComeFromTheDocumentAndGoBackToIt ()
	{
		var vc = Parse (string.Format (Controller, @"<subviews>
			<view id='inset'><rect key='frameInset' minX='10' minY='20' maxX='30' maxY='400'/></view>
			<view id='box'><rect key='frame' x='1' y='2' width='3' height='4'/>
				<constraints><constraint firstAttribute='width' constant='100' id='width'/></constraints>
				<variation key='widthClass=compact'><rect key='frame' x='5' y='6' width='7' height='8'/></variation>
			</view></subviews>
			<constraints>
				<constraint firstItem='box' firstAttribute='centerX' secondItem='root' secondAttribute='centerX' id='centerX'/>
				<constraint firstItem='box' firstAttribute='top' secondItem='inset' secondAttribute='bottom' constant='8' id='top'>
					<variation key='widthClass=compact' constant='4'/>
				</constraint>
				<constraint firstItem='box' firstAttribute='height' secondItem='box' secondAttribute='width' multiplier='1:2' id='aspect'/>
			</constraints>"));
		var box = Find<ProxiedView> (vc, "box");
		var top = Find<Constraint> (vc, "top").Element;
		var compact = new SizeClass (SizeClassValue.Compact, SizeClassValue.Any);

		// a frameInset takes the rest of the superview's size
		Assert.Equal (new RectangleF (10, 20, 280, 60), Find<ProxiedView> (vc, "inset").Frame);
		Assert.Equal (new RectangleF (1, 2, 3, 4), box.Frame);
		Assert.Equal ("6", box.GetVariation (compact).Element ("rect").Attribute ("y").Value);
		Assert.Null (box.GetVariation (SizeClass.Any));
		Assert.Equal (("4", "8", "8"), (top.AttributeOrDefault ("constant", compact, "0"), top.AttributeOrDefault ("constant", SizeClass.Any, "0"), top.AttributeOrDefault ("constant", new SizeClass (SizeClassValue.Regular, SizeClassValue.Any), "0")));

		// width 100, height half of it, centred in the root view, 8 below the inset view; written to the document
		Assert.True (box.UpdateFrameFromConstraints ());
		Assert.False (box.UpdateFrameFromConstraints ());
		Assert.Equal (new RectangleF (110, 88, 100, 50), box.Frame);
		Assert.Equal (box.Frame, Find<ProxiedView> (new Parser ().Parse (box.Element.Ancestors ().Last (), DeviceFamily.iPhone), "box").Frame);
	}

	[Fact]
	public void OnlyInstalledConstraintsNamingAViewSupportIt ()
	{
		var vc = Parse (string.Format (Controller, @"<subviews>
			<view id='box'><rect key='frame' x='0' y='0' width='10' height='10'/>
				<constraints><constraint firstAttribute='width' constant='100' id='own'/></constraints>
			</view>
			<view id='free'/>
			<view id='loose'><rect key='frame' x='0' y='0' width='10' height='10'/></view></subviews>
			<constraints>
				<constraint firstItem='box' firstAttribute='leading' secondItem='root' secondAttribute='leading' id='boxRoot'/>
				<constraint firstItem='free' firstAttribute='top' secondItem='root' secondAttribute='top' id='freeRoot'/>
				<constraint firstItem='box' firstAttribute='top' secondItem='free' secondAttribute='bottom' id='boxFree'/>
				<constraint firstItem='loose' firstAttribute='top' secondItem='root' secondAttribute='top' id='looseRoot'/>
			</constraints>
			<variation key='default'><mask key='constraints'><exclude reference='looseRoot'/></mask></variation>"));
		var filter = typeof (UIKitParser).GetMethod ("FilterConstraints", BindingFlags.NonPublic | BindingFlags.Static);
		Constraint [] Filtered (string id) => (Constraint []) filter.Invoke (null, new object [] { Find<ProxiedView> (vc, id) });

		Assert.Equal (new [] { "own", "boxRoot", "boxFree" }, Ids (Find<ProxiedView> (vc, "box").GetSupportingConstraints ()));
		Assert.False (Find<Constraint> (vc, "looseRoot").Installed);
		Assert.True (Constraint.HasConstraintsAffecting (Find<ProxiedView> (vc, "box")));
		Assert.False (Constraint.HasConstraintsAffecting (Find<ProxiedView> (vc, "loose")));
		// the first pass attaches only the constraints between the holder and a view without a frame of its own
		Assert.Equal (new [] { "freeRoot" }, Ids (Filtered ("root")));
		Assert.Empty (Filtered ("box"));
	}

	[Fact]
	public void ConflictLogsNameTheConstraintsAndViewsOfTheModel ()
	{
		var root = (ProxiedView) Parse (@"<view id='root'><rect key='frame' x='0' y='0' width='320' height='480'/><subviews>
			<toolbar id='bar'><items><barButtonItem title='Item' id='item'/></items></toolbar>
			<view translatesAutoresizingMaskIntoConstraints='NO' id='box'/>
			<view id='legacy'/></subviews>
			<constraints>
				<constraint firstItem='box' firstAttribute='width' constant='100' id='width'/>
				<constraint firstItem='box' firstAttribute='leading' secondItem='root' secondAttribute='leading' constant='20' id='leading'/>
				<constraint firstItem='box' firstAttribute='top' secondItem='root' secondAttribute='top' id='calm'/>
			</constraints></view>");
		foreach (var view in new [] { root }.Concat (root.WalkChildren ().OfType<ProxiedView> ()))
			view.ProxiedObject = view.Id == "item" ? new UIBarButtonItem () : view.Id == "bar" ? new UIToolbar () : new UIView ();
		foreach (var constraint in root.Constraints)
			constraint.ProxiedObject = NSLayoutConstraint.Create ((UIView) Find<ProxiedView> (root, "box").ProxiedObject, NSLayoutAttribute.Width, NSLayoutRelation.Equal, null, NSLayoutAttribute.NoAttribute, 1, 100);
		string Handle (ModelObject m) => "0x" + ((Foundation.NSObject) (m is Constraint c ? c.ProxiedObject : ((ProxiedView) m).ProxiedObject)).Handle.ToString ("x");
		var (box, legacy, width, leading) = (Handle (Find<ProxiedView> (root, "box")), Handle (Find<ProxiedView> (root, "legacy")), Handle (Find<Constraint> (root, "width")), Handle (Find<Constraint> (root, "leading")));
		var log = $@"Unable to simultaneously satisfy constraints.
	Probably at least one of the constraints in the following list is one you don't want. Try this: (1) look at each constraint and try to figure out which you don't expect; (2) find the code that added the unwanted constraint or constraints and fix it. (Note: If you're seeing NSAutoresizingMaskLayoutConstraints that you don't understand, refer to the documentation for the UIView property translatesAutoresizingMaskIntoConstraints) 
(
    ""<NSLayoutConstraint:{width} UIView:{box}.width == 100>"",
    ""<NSLayoutConstraint:{leading} H:|-(20)-[UIView:{box}]   (Names: '|':UIView:{Handle (root)} )>"",
    ""<NSAutoresizingMaskLayoutConstraint:0x7fd2a8e0 h=--& v=--& H:[UIView:{legacy}(320)]>""
)

Will attempt to recover by breaking constraint 
<NSLayoutConstraint:{width} UIView:{box}.width == 100>
".Replace ("\r\n", "\n");

		var definitions = (IEnumerable<string>) typeof (ConstraintModelMatcher).GetMethod ("ExtractConstraintDefinitions", BindingFlags.NonPublic | BindingFlags.Static)
			.Invoke (null, new object [] { log.Split ('\n', StringSplitOptions.RemoveEmptyEntries) });
		var conflicts = definitions.Select (d => ConstraintEngineOutputParser.ParseLine (new StringReader (d))).ToArray ();
		var matcher = new ConstraintModelMatcher ();
		((List<ConflictingConstraint>) typeof (ConstraintModelMatcher).GetField ("conflicts", BindingFlags.NonPublic | BindingFlags.Instance).GetValue (matcher)).AddRange (conflicts);
		matcher.MatchConflictsWithModel (root);

		Assert.True (ConstraintEngineOutputParser.IsConstraintEngineOutputLog (log));
		Assert.Equal (new [] { ConflictingConstraint.Type.Layout, ConflictingConstraint.Type.Layout, ConflictingConstraint.Type.AutoresizingMask }, conflicts.Select (c => c.ConstraintType));
		Assert.Equal (new [] { width, leading, "0x7fd2a8e0" }, conflicts.Select (c => "0x" + c.ConstraintHandle.ToString ("x")));
		Assert.Equal (new [] { box, Handle (root) + " " + box, legacy }, conflicts.Select (c => string.Join (" ", c.HintViewIds.Select (h => "0x" + h.ToString ("x")))));
		Assert.Equal (new [] { "width", "leading" }, Ids (root.Constraints.Where (c => c.IsConflicting)));
		Assert.Equal (new [] { "legacy" }, Ids (root.WalkChildren ().OfType<ProxiedView> ().Where (v => v.AutoresizingMaskConflictWithConstraints)));
		// A multiplier after the second member is read with the constant.
		Assert.Equal (new long [] { 1, 2 }, ConstraintEngineOutputParser.ParseLine (new StringReader ("<NSLayoutConstraint:0x3 UIView:0x1.width == UIView:0x2.width * 0.5>")).HintViewIds);
	}

	[Fact]
	public void OnlyAClassThatOverridesAwakeFromNibIsAwakened ()
	{
		Assert.True (typeof (UserAssembly.MyView).OverridesAwakeFromNib ());
		// BrokenView inherits NSObject's AwakeFromNib through UIView.
		Assert.False (typeof (UserAssembly.BrokenView).OverridesAwakeFromNib ());
	}

	[Fact]
	public void AClearColourStaysClearThroughItsText ()
	{
		UIColorConverter.StringToColor (UIColorConverter.ColorToString (UIColor.FromRGBA (1f, 0f, 0f, 0f))).GetRGBA (out _, out _, out _, out var alpha);

		Assert.Equal (0, (float) alpha);
	}
}
