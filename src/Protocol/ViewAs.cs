namespace MonoTouch.Design.Server
{
	/// <summary>
	/// How documents are shown, from the VIEW_AS environment variable: as the running system
	/// draws them (the default), with the legacy (pre-iOS 7) look, or as on iOS 8.
	/// </summary>
	public enum ViewAs
	{
		Default,
		Legacy,
		iOS8,
	}
}
