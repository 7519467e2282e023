/// <summary>
/// The images of a task row, in the order TaskItemControl loads them.
/// </summary>
internal enum TaskImage
{
	Abort,
	Cancel,
	Dot,
	Ok,
	Running
}
