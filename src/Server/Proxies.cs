namespace MonoTouch.Design.Server.Proxies
{
	/// <summary>
	/// The namespace ConstraintModelMatcher imports; the proxies themselves live in MonoTouch.Design.
	/// </summary>
	static class ProxiesNamespace
	{
	}
}
