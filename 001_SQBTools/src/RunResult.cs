/// <summary>
/// How a progress dialog's run ended (ProgressDialog.Run).
/// </summary>
internal enum RunResult
{
	opResultUnknown,
	opResultFailed,
	opResultSucceeded,
	opResultUserAborted
}
