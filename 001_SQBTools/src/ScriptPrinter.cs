/*
 * Copies the text of an ExecutionBlock line by line to the console, or to a file through the
 * obsolete SaveScript. Both methods get the text from GetTextStream, which first finishes writing
 * on the block. Because they use ReadLine and WriteLine, each line ending is rewritten as the
 * writer's default newline, and the last line always ends with one.
 */
using System;
using System.IO;
using System.Globalization;
using System.Security.Permissions;

[StrongNameIdentityPermissionAttribute(SecurityAction.LinkDemand, PublicKey="0x00240000048000009400000006020000002400005253413100040000010001008FC10F454406BF85568F958675567383EB344EF516BEC3937AAD9239B15EDF1EB663E2501CE211AB47FB6C26554697B487E8CDA6B2D662B42146417D62AA9C74C4719BC5910DB2659584ADC4F07F0687744B038085B76CC6336A7108738CCFD0AABE44760EC94C8DFD29009FC2DEF78455CE1920A2A5696D108734386CE04AD9")]
static class ScriptPrinter
{
	public static void PrintScript(ExecutionBlock block)
	{
		TextWriter consoleWriter = Console.Out;

		Stream inputStream = null;
		StreamReader reader = null;

		try
		{
			inputStream = block.GetTextStream();
			// No encoding is given, so the reader detects it from the byte order mark the block
			// wrote at its start and otherwise falls back to UTF-8.
			reader = new StreamReader(inputStream);

			string line = reader.ReadLine();

			while (line != null)
			{
				consoleWriter.WriteLine(line);
				line = reader.ReadLine();
			}
			consoleWriter.Flush();
		}
		finally
		{
			if (reader != null)
			{
				reader.Close();
			}

			if (inputStream != null)
			{
				inputStream.Close();
			}
		}
	}

	/// <summary>
	/// Writes the script to a file, or to the console if outputfile is &quot;stdout&quot;
	/// </summary>
	/// <param name="block"></param>
	/// <param name="outputfile"></param>
	/// <param name="overwrite"></param>
	[Obsolete("Please use BlockSaver if writing to a file, or PrintExecutionBlock(ExecutionBlock) if writing to stdout")]
	public static void SaveScript(ExecutionBlock block, string outputfile, bool overwrite)
	{
		// A null path is a silent no-op, not an error.
		if (outputfile == null)
			return;

		Stream outputStream = null;
		Stream inputStream = null;

		StreamReader reader = null;

		TextWriter writer = null;
		try
		{
			if (outputfile == "stdout")
			{
				writer = Console.Out;
			}
			else
			{
				// Without overwrite, an existing file stops the save before anything is opened or
				// read.
				if (!overwrite && File.Exists(outputfile))
				{
					throw new IOException(
						string.Format(
						CultureInfo.CurrentCulture,
						"Unable to write SQL script to file '{0}' because the file already exists.",
						outputfile
						)
					);
				}

				outputStream = new FileStream(outputfile, FileMode.Create);
				writer = new StreamWriter(outputStream);
			}

			inputStream = block.GetTextStream();
			reader = new StreamReader(inputStream);

			string line = reader.ReadLine();

			while (line != null)
			{
				writer.WriteLine(line);
				line = reader.ReadLine();
			}
			writer.Flush();
		}
		finally
		{
			if (reader != null)
			{
				// Close failures are swallowed so that one failing close does not stop the later
				// ones or replace an exception thrown in the try block.
				try
				{
					reader.Close();
				}
				catch (IOException) { }
			}

			if (inputStream != null)
			{
				try
				{
					inputStream.Close();
				}
				catch (IOException) { }
			}

			// The console writer is shared by the whole process, so it is flushed here but never
			// closed.
			if (writer != null && writer != Console.Out)
			{
				try
				{
					writer.Close();
				}
				catch (IOException) { }
			}

			if (outputStream != null)
			{
				try
				{
					outputStream.Close();
				}
				catch (IOException) { }
			}
		}

	}
}
