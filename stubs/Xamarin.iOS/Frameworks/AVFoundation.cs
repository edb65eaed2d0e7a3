// Stand-in for the iOS SDK: the AVFoundation video gravity that storyboards name.
namespace AVFoundation {
	public enum AVLayerVideoGravity {
		ResizeAspect,
		ResizeAspectFill,
		Resize,
	}
}
