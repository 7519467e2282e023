/*
 * A user control that reads an ExecutionBlock's stream into a cached string and shows it in a
 * multi-line text box. ShowText renders either that string or a numbered copy of it. The
 * ShowLineNumbers property and the toolbar button keep each other in step, so either one can
 * switch the numbering.
 */
using System;
using System.IO;
using System.Text;
using System.Windows.Forms;

/// <summary>
/// Shows the text of an ExecutionBlock, read-only unless Editable, optionally with line numbers;
/// the toolbar switches the line numbers on and off.
/// </summary>
internal class SchemaTextBox : UserControl
{
	private readonly TextBox textBox;
	private readonly ToolStrip toolbar;
	private readonly ToolStripButton lineNumbersButton;
	private ExecutionBlock content;
	private string text = string.Empty;
	private bool showLineNumbers;

	public SchemaTextBox()
	{
		textBox = new TextBox();
		textBox.Multiline = true;
		textBox.ReadOnly = true;
		textBox.WordWrap = false;
		textBox.ScrollBars = ScrollBars.Both;
		textBox.Dock = DockStyle.Fill;
		textBox.BackColor = System.Drawing.SystemColors.Window;
		lineNumbersButton = new ToolStripButton("Line numbers");
		lineNumbersButton.CheckOnClick = true;
		// The handler sets ShowLineNumbers, and that setter writes Checked back. Writing the same
		// value raises no second CheckedChanged, so the round trip stops after one pass.
		lineNumbersButton.CheckedChanged += delegate { ShowLineNumbers = lineNumbersButton.Checked; };
		toolbar = new ToolStrip(lineNumbersButton);
		toolbar.GripStyle = ToolStripGripStyle.Hidden;
		toolbar.Dock = DockStyle.Top;
		Controls.Add(textBox);
		// The toolbar is added last, so it docks first and takes the top edge. The filling text
		// box then gets the rest.
		Controls.Add(toolbar);
	}

	/// <summary>
	/// The block shown; null shows nothing. The block is read when set.
	/// </summary>
	public ExecutionBlock SQLTextBoxContent
	{
		get { return content; }
		set
		{
			content = value;
			// The text is cleared first, so a null block shows an empty box instead of the
			// previous block's text.
			text = string.Empty;
			if (content != null)
			{
				using (StreamReader reader = new StreamReader(content.GetTextStream(), content.Encoding))
				{
					text = reader.ReadToEnd();
				}
			}
			ShowText();
		}
	}

	public bool ShowLineNumbers
	{
		get { return showLineNumbers; }
		set
		{
			showLineNumbers = value;
			lineNumbersButton.Checked = value;
			ShowText();
		}
	}

	public bool ShowToolbar
	{
		get { return toolbar.Visible; }
		set { toolbar.Visible = value; }
	}

	public bool Editable
	{
		get { return !textBox.ReadOnly; }
		set { textBox.ReadOnly = !value; }
	}

	private void ShowText()
	{
		if (!showLineNumbers)
		{
			textBox.Text = text;
			return;
		}
		// Both CRLF and a lone LF end a line. A trailing newline gives a final empty line, which
		// is still numbered.
		string[] lines = text.Split(new string[] { "\r\n", "\n" }, StringSplitOptions.None);
		// Every number is padded to the digit count of the line total. For example, 120 lines pad
		// "7" to "  7".
		int width = lines.Length.ToString().Length;
		StringBuilder numbered = new StringBuilder();
		for (int i = 0; i < lines.Length; i++)
		{
			if (i > 0)
			{
				numbered.Append("\r\n");
			}
			numbered.Append((i + 1).ToString().PadLeft(width)).Append("  ").Append(lines[i]);
		}
		textBox.Text = numbered.ToString();
	}
}
