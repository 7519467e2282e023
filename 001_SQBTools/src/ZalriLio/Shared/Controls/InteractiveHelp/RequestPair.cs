namespace ZalriLio.Shared.Controls.InteractiveHelp
{
	/// <summary>
	/// A help request and the resource id it shows, queued together to a pool thread.
	/// </summary>
	internal class RequestPair<TRequest, TId>
	{
		public readonly TRequest request;
		public readonly TId resourceId;

		public RequestPair(TRequest request, TId resourceId)
		{
			this.request = request;
			this.resourceId = resourceId;
		}
	}
}
