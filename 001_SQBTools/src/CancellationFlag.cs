/// <summary>
/// Asks a running read to stop; the reader checks it between rows.
/// </summary>
internal sealed class CancellationFlag
{
	private volatile bool cancelled;

	public bool Cancelled
	{
		get { return cancelled; }
	}

	public void Cancel()
	{
		cancelled = true;
	}
}
