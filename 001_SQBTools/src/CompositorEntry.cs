/// <summary>
/// Reads one compositor character from the given reader at construction and exposes it read-only.
/// </summary>
internal sealed class CompositorEntry
{
	private readonly char compositor;
	
	internal CompositorEntry(AbstractDataReader reader)
	{
		// Compositor type.
		compositor = AbstractDataReader.GetChar(reader, "compositor", 
			true, (char)0);
	}

	internal char Compositor
	{
		get { return compositor; }
	}
}
