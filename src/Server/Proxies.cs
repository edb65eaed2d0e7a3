// The namespace ConstraintModelMatcher imports; the proxies themselves live in MonoTouch.Design.
namespace MonoTouch.Design.Server.Proxies
{
}
