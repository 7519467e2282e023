/*
 * A fixed-size modal dialog with one text box, plus OK and Cancel buttons that close it through
 * their DialogResult values. The caller reads SerialNumber after the dialog closes.
 */
using System.Drawing;
using System.Windows.Forms;

/// <summary>
/// Asks for a serial number (the menu's Enter Serial Number).
/// </summary>
internal class SerialNumberForm : Form
{
    private readonly TextBox m_serialNumberBox;

    public SerialNumberForm()
    {
        Label label = new Label();
        // The ampersand makes S the access key. Because the label comes just before the text box
        // in the control order, Alt+S moves focus to the box.
        label.Text = "&Serial number:";
        label.Location = new Point(12, 15);
        label.AutoSize = true;
        m_serialNumberBox = new TextBox();
        m_serialNumberBox.Location = new Point(110, 12);
        m_serialNumberBox.Size = new Size(220, 20);
        Button ok = new Button();
        ok.Text = "OK";
        ok.DialogResult = DialogResult.OK;
        ok.Location = new Point(174, 46);
        Button cancel = new Button();
        cancel.Text = "Cancel";
        cancel.DialogResult = DialogResult.Cancel;
        cancel.Location = new Point(255, 46);
        Controls.AddRange(new Control[] { label, m_serialNumberBox, ok, cancel });
        AcceptButton = ok;
        CancelButton = cancel;
        Text = "Enter Serial Number";
        ClientSize = new Size(342, 80);
        FormBorderStyle = FormBorderStyle.FixedDialog;
        MaximizeBox = false;
        MinimizeBox = false;
        ShowInTaskbar = false;
        StartPosition = FormStartPosition.CenterParent;
    }

    public string SerialNumber
    {
        // Reading trims the value, so spaces pasted around the number are dropped. The setter
        // stores the value exactly as given.
        get { return m_serialNumberBox.Text.Trim(); }
        set { m_serialNumberBox.Text = value; }
    }
}
