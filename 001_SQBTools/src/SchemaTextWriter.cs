/*
 * Collects schema text in one builder and breaks lines between fragments, never inside one.
 */
using System.Text;

internal sealed class SchemaTextWriter
{
	private readonly StringBuilder builder;
	private int lineLength;

	internal SchemaTextWriter()
	{
		// Create the string builder
		builder = new StringBuilder(1000);
	}

	internal void AppendText(string source)
	{
		if (source != null)
		{
			// A fragment longer than 32 characters is still appended whole after a break.
			if (lineLength + source.Length > 32)
			{
				builder.Append("\r\n");
				lineLength = 0;
			}

			builder.Append(source);
			lineLength += source.Length;
		}
	}

	internal string GetText()
	{
		return builder.ToString();
	}
}
