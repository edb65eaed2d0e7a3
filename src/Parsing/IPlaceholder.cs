namespace MonoTouch.Design
{
	/// <summary>
	/// A stand-in shown in place of an object the designer cannot render; ActualObject is the
	/// object it stands for (null when it could not be created).
	/// </summary>
	public interface IPlaceholder
	{
		object ActualObject { get; }
	}
}
