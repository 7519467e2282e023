/// <summary>
/// Drives one node's output in two passes, an opening write and a closing write, with the node's
/// children written in between.
/// </summary>
internal sealed class WriteContext
{		
	private int depth;
	private bool isClosing;
	
	private readonly SchemaTextWriter writer;
	private readonly SchemaNode node;		
	
	internal WriteContext(SchemaTextWriter writer, SchemaNode node)
	{
		this.writer = writer;
		this.node = node;
	}
	
	internal int Depth
	{
		get { return depth; }
		set { depth = value; }
	}

	internal bool IsClosing
	{
		get { return isClosing; }
		set { isClosing = value; }
	}

	internal SchemaNode Node
	{
		get { return node; }
	}
	
	internal SchemaTextWriter Writer
	{
		get { return writer; }
	}

	internal void WriteNode()
	{
		if (node != null)
		{
			// Reset before the opening pass, because the same context is reused for the closing
			// pass of the same node.
			this.IsClosing = false;

			// The number of children that are written: with none, a component closes its tag at once.
			this.Depth = node.FirstPartitionCount;

			// Writing this component
			if (node.ComponentRef != null)
			{
				node.ComponentRef.Write(this);
			}
			
			// Write Children
			foreach (SchemaNode writeChildren in node.ChildNodes)
			{
				// Children go through the writer's visitor rather than this context, so each child
				// gets its own context, depth and closing flag.
				writeChildren.ApplyVisitor(this.Writer);
			}

			// Finish writing this level if one has been created.
			this.IsClosing = true;
			// The component is called a second time with IsClosing set, so that one Write method
			// emits both the start and the end of its markup.
			if (node.ComponentRef != null)
			{					
				node.ComponentRef.Write(this);
			}
		}
	}
}
