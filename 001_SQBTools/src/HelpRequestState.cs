/// <summary>
/// Passed to a task when help is asked for while it runs; the task marks it handled.
/// </summary>
internal class HelpRequestState
{
	private bool helpHandled;

	public bool HelpHandled()
	{
		return helpHandled;
	}

	public void SetHelpHandled(bool value)
	{
		helpHandled = value;
	}
}
