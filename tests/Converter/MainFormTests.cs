/*
 * Tests the converter's main window by calling its private handlers and reading its private fields
 * by name. xUnit makes a new instance for each test, so every test gets its own shown MainForm and
 * temp folder of header files, and Dispose removes both. Files enter only through CheckAndAddFile.
 * The tests then read the grid (status in cell 1, full path in cell 2), the row model, the error
 * panel and the Convert button's Enabled state.
 */
using System;
using System.Collections.Generic;
using System.Reflection;
using System.Windows.Forms;
using SQBConverterGUI;
using Xunit;

namespace Tests.Converter
{
    /// <summary>
    /// Drives the converter's window under Xvfb through the handlers its buttons, boxes and grid
    /// call. Converting itself needs the native helper and is not run here.
    /// </summary>
    public class MainFormTests : IDisposable
    {
        readonly SqbHeaderFiles m_files = new SqbHeaderFiles();
        readonly MainForm m_form = new MainForm();

        public MainFormTests()
        {
            // Showing the form raises its Load event, and the single DoEvents runs pending window
            // messages before the first step.
            m_form.Show();
            Application.DoEvents();
        }

        public void Dispose()
        {
            m_form.Dispose();
            m_files.Dispose();
        }

        T Field<T>(string name)
        {
            // Only fields declared on MainForm itself are found.
            return (T)typeof(MainForm).GetField(name, BindingFlags.NonPublic | BindingFlags.Instance).GetValue(m_form);
        }

        void Call(string name, params object[] args)
        {
            typeof(MainForm).GetMethod(name, BindingFlags.NonPublic | BindingFlags.Instance).Invoke(m_form, args);
        }

        void Click(string button)
        {
            Call(button, null, EventArgs.Empty);
        }

        void Add(params string[] paths)
        {
            // One call per path, in the order given; the name checks in later tests rely on that
            // order.
            foreach (string path in paths)
                Call("CheckAndAddFile", path);
        }

        string Valid(string name)
        {
            return m_files.Write(name, "SSBF", "SSBF");
        }

        SQBConverterGUI.Table Grid { get { return Field<SQBConverterGUI.Table>("m_tableFiles"); } }

        FilesTableModel Model { get { return Field<FilesTableModel>("m_model"); } }

        bool ConvertEnabled { get { return Field<Button>("m_btnConvert").Enabled; } }

        List<string> Names()
        {
            List<string> names = new List<string>();
            foreach (DataGridViewRow row in Grid.Rows)
                names.Add(System.IO.Path.GetFileName((string)row.Cells[2].Value));
            return names;
        }

        [Theory]
        [InlineData("valid", "Pending", false, "")]
        [InlineData("encrypted", "Pending", true, "")]
        [InlineData("future", "Error", false, "This file was created with a newer version of SQL Backup")]
        [InlineData("invalid", "Error", false, "Not a valid SQL Backup file")]
        [InlineData("missing", "Error", false, "Cannot find file")]
        [InlineData("locked", "Error", false, "Cannot open file: ")]
        public void AddFiles(string kind, string status, bool padlock, string message)
        {
            // The encrypted file sets flag 1 and the future file sets level 61. The 100-byte
            // invalid file is too short for the marker at 507 to be written. The missing path is
            // never created, and "locked" and "valid" both use a valid header.
            string path = kind == "encrypted" ? m_files.Write("e.sqb", "SSBF", "SSBF", 0, 1)
                : kind == "future" ? m_files.Write("f.sqb", "SSBF", "SSBF", 61)
                : kind == "invalid" ? m_files.Write("i.sqb", "SSBF", "SSBF", 0, 0, 100)
                : kind == "missing" ? System.IO.Path.Combine(m_files.Folder, "m.sqb")
                : Valid("v.sqb");
            // A using statement allows a null resource, so the lock is held only in the "locked"
            // case and only while the file is added.
            using (kind == "locked" ? new System.IO.FileStream(path, System.IO.FileMode.Open, System.IO.FileAccess.ReadWrite, System.IO.FileShare.None) : null)
                Add(path);
            m_form.Refresh();

            Assert.Equal(1, Grid.RowCount);
            Assert.Equal(status, Grid.Rows[0].Cells[1].Value);
            Assert.Equal(padlock, Model.GetRow(0).Encrypted);
            Assert.StartsWith(message, Model.GetRow(0).ErrorMessage);
            // Convert is enabled exactly when the only row is Pending.
            Assert.Equal(status == "Pending", ConvertEnabled);
        }

        [Fact]
        public void ErrorPanelShowsSelectedRowsMessage()
        {
            Add(Valid("a.sqb"), m_files.Write("f.sqb", "SSBF", "SSBF", 61));
            Label label = Field<Label>("m_lblError");
            Panel panel = Field<Panel>("m_panelError");

            // With no row selected, the panel shows a general prompt.
            Grid.ClearSelection();
            Assert.True(panel.Visible);
            Assert.Equal("There are some errors. Select file to show the error", label.Text);
            Grid.CurrentCell = Grid.Rows[1].Cells[2];
            Assert.Equal("This file was created with a newer version of SQL Backup", label.Text);
            Grid.CurrentCell = Grid.Rows[0].Cells[2];
            // Selecting a row without an error hides the panel.
            Assert.False(panel.Visible);
        }

        [Fact]
        public void AConvertedFileAddedAgainIsPendingAndConvertible()
        {
            string path = Valid("a.sqb");
            Add(path);
            Model.GetRow(0).Status = FileStatus.Success;
            // Called directly so the button reflects the changed status before the check.
            Call("UpdateConvertButton");
            Assert.False(ConvertEnabled);

            Add(path);
            // Adding the same path again resets the existing row instead of adding a second row.
            Assert.Equal(1, Grid.RowCount);
            Assert.Equal("Pending", Grid.Rows[0].Cells[1].Value);
            Assert.True(ConvertEnabled);
        }

        [Fact]
        public void RemoveSelected()
        {
            Add(Valid("a.sqb"), Valid("b.sqb"), Valid("c.sqb"));
            // Setting CurrentCell selects row 1 (b.sqb), which is the row removed.
            Grid.CurrentCell = Grid.Rows[1].Cells[2];
            Click("m_btnRemove_Click");
            Assert.Equal(new[] { "a.sqb", "c.sqb" }, Names());
        }

        [Fact]
        public void RemoveProcessed()
        {
            Add(Valid("a.sqb"), Valid("b.sqb"));
            // Only the row marked Success is removed.
            Model.GetRow(0).Status = FileStatus.Success;
            Click("m_btnRemoveProcessed_Click");
            Assert.Equal(new[] { "b.sqb" }, Names());
        }

        [Fact]
        public void RemoveAll()
        {
            Add(Valid("a.sqb"), Valid("b.sqb"));
            Click("m_btnRemoveAll_Click");
            Assert.Equal(0, Grid.RowCount);
            Assert.False(ConvertEnabled);
        }

        [Fact]
        public void OptionsEnableConvert()
        {
            Add(Valid("a.sqb"));
            CheckBox newFolder = Field<CheckBox>("m_chkNewFolder");
            TextBox folder = Field<TextBox>("m_textOutputFolder");
            Assert.True(ConvertEnabled);

            // A new output folder must be typed and must exist before Convert is enabled again.
            newFolder.Checked = true;
            Assert.False(ConvertEnabled);
            folder.Text = m_files.Folder;
            Assert.True(ConvertEnabled);
            folder.Text = m_files.Folder + "/none";
            Assert.False(ConvertEnabled);

            newFolder.Checked = false;
            // Index 1 of the convert choice disables Convert until the append-extension box is
            // checked.
            Field<ComboBox>("m_comboConvert").SelectedIndex = 1;
            Assert.False(ConvertEnabled);
            Field<CheckBox>("m_chkAppendExt").Checked = true;
            Assert.True(ConvertEnabled);
        }

        [Fact]
        public void SortByHeaderClick()
        {
            Add(Valid("b.sqb"), Valid("c.sqb"), Valid("a.sqb"));
            // OnColumnHeaderMouseClick is protected, so it is invoked through reflection. Row
            // index -1 marks a header click on column 2, which acts like a real click.
            MethodInfo click = typeof(DataGridView).GetMethod("OnColumnHeaderMouseClick", BindingFlags.NonPublic | BindingFlags.Instance);
            MouseEventArgs mouse = new MouseEventArgs(MouseButtons.Left, 1, 5, 5, 0);

            // The order is the one the header's arrow shows: A-Z first, then Z-A.
            click.Invoke(Grid, new object[] { new DataGridViewCellMouseEventArgs(2, -1, 5, 5, mouse) });
            Assert.Equal(new[] { "a.sqb", "b.sqb", "c.sqb" }, Names());
            Assert.Equal(SortOrder.Ascending, Grid.Columns[2].HeaderCell.SortGlyphDirection);
            click.Invoke(Grid, new object[] { new DataGridViewCellMouseEventArgs(2, -1, 5, 5, mouse) });
            Assert.Equal(new[] { "c.sqb", "b.sqb", "a.sqb" }, Names());
            Assert.Equal(SortOrder.Descending, Grid.Columns[2].HeaderCell.SortGlyphDirection);
        }
    }
}
