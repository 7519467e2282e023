/// <summary>
/// Remembers the last known ON/OFF state of SET options for one script. It writes a SET statement
/// between batch markers only when an option's state is unknown or changes, or on every call when
/// AlwaysEmit is set. ApplyDefaults records the standard set and writes it as two statements.
/// </summary>
internal sealed class SessionOptions
{
	private System.Collections.Generic.Dictionary<string, bool> optionStates;
	private bool alwaysEmit;
	internal bool AlwaysEmit
	{
		get
		{
			return alwaysEmit;
		}
		set
		{
			alwaysEmit = value;
		}
	}

	public SessionOptions()
	{
		optionStates = new System.Collections.Generic.Dictionary<string, bool>();
	}

	internal SessionOptions(bool force) : this()
	{
		alwaysEmit = force;
	}

	public void SetOption(IExecutionBlock block, string option, bool enabled)
	{
		// These two are never written or recorded here; ApplyDefaults' combined SET statement is
		// where they appear.
		if (option == "QUOTED_IDENTIFIER" || option == "ANSI_NULLS")
		{
			return;
		}
		if (block != null)
		{
			bool recorded;
			// After ApplyDefaults, SetOption(block, "ARITHABORT", true) writes nothing, while
			// false writes a marker, SET ARITHABORT OFF and a marker, then records false.
			if (alwaysEmit || !optionStates.TryGetValue(option, out recorded) || recorded != enabled)
			{
				block.AddBatchMarker();
				block.AddBatch("SET " + option + " " + (enabled ? "ON" : "OFF"));
				block.AddBatchMarker();
			}
		}
		// Recorded even when block is null, which is how ApplyDefaults seeds the state without
		// writing anything.
		optionStates[option] = enabled;
	}

	public void ApplyDefaults(IExecutionBlock block)
	{
		optionStates = new System.Collections.Generic.Dictionary<string, bool>();
		SetOption(null, "NUMERIC_ROUNDABORT", false);
		SetOption(null, "ANSI_PADDING", true);
		SetOption(null, "ANSI_WARNINGS", true);
		SetOption(null, "CONCAT_NULL_YIELDS_NULL", true);
		SetOption(null, "ARITHABORT", true);
		SetOption(null, "QUOTED_IDENTIFIER", true);
		SetOption(null, "ANSI_NULLS", true);
		if (block != null)
		{
			block.AddBatch("SET NUMERIC_ROUNDABORT OFF");
			block.AddBatchMarker();
			block.AddBatch("SET ANSI_PADDING, ANSI_WARNINGS, CONCAT_NULL_YIELDS_NULL, ARITHABORT, QUOTED_IDENTIFIER, ANSI_NULLS ON");
			block.AddBatchMarker();
		}
	}

	internal void EmitAllOptions(IExecutionBlock block)
	{
		SetOption(block, "NUMERIC_ROUNDABORT", false);
		SetOption(block, "ANSI_PADDING", true);
		SetOption(block, "ANSI_WARNINGS", true);
		SetOption(block, "CONCAT_NULL_YIELDS_NULL", true);
		SetOption(block, "ARITHABORT", true);
		SetOption(block, "QUOTED_IDENTIFIER", true);
		SetOption(block, "ANSI_NULLS", true);
	}

	internal void ClearOptionStates()
	{
		optionStates.Clear();
	}
}
