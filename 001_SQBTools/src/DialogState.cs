/// <summary>
/// How far the progress dialog has got: the worker starts at Load, the rows follow it once Shown.
/// </summary>
internal enum DialogState
{
	NotStarted,
	Started,
	Shown
}
