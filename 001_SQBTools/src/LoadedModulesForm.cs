/*
 * Lists the modules loaded into the current process in a dialog grid, showing name, directory,
 * product version, runtime version and a native flag. The constructor lays out the controls and
 * then fills two lists that share the same ModuleInfo objects: one holds every module with version
 * data and the other holds only the modules that are not native. The grid starts bound to the
 * second list. The checkbox swaps the grid between the two lists, and a header click reverses that
 * column's sort direction, which is stored in the column's Tag. Sorting runs through
 * SortableBindingList, which sorts its backing list with a reflection-based comparer and then
 * raises a reset.
 */
using System;
using System.ComponentModel;
using System.Collections.Generic;
using System.Data;
using System.Diagnostics;
using System.Drawing;
using System.Reflection;
using System.Windows.Forms;

internal class LoadedModulesForm : Form
{
    private System.Windows.Forms.Button cancelButton;
    private System.Windows.Forms.DataGridView gridView1;
    private System.Windows.Forms.Panel panelControl2;
    private System.Windows.Forms.DataGridViewColumn gridColumn1;
    private System.Windows.Forms.DataGridViewColumn gridColumn2;
    private System.Windows.Forms.DataGridViewColumn gridColumn3;
    private System.Windows.Forms.DataGridViewColumn gridColumn5;
    private System.Windows.Forms.DataGridViewColumn nativeColumn;
    private System.Windows.Forms.CheckBox checkBox1;
    private readonly System.ComponentModel.Container components;

    /// <summary>
    /// allModules receives every module whose version could be read, and ownModulesAndAssemblies
    /// receives only those whose IsNative is false.
    /// </summary>
    private SortableBindingList allModules;
    private SortableBindingList ownModulesAndAssemblies;

    /// <summary>
    /// InitializeComponent must run before BuildGrid, because BuildGrid binds and sorts gridView1
    /// and needs its columns to exist.
    /// </summary>
    public LoadedModulesForm(Icon icon)
    {
        InitializeComponent();
        BuildGrid();

        Icon = icon;
    }

    private void BuildGrid()
    {
        // This title replaces the "Version Details" text that InitializeComponent sets.
        Text = string.Format("Modules loaded by {0}", Assembly.GetExecutingAssembly().GetName().Name);

        ProcessModuleCollection processModules = Process.GetCurrentProcess().Modules;

        allModules = new SortableBindingList();
        ownModulesAndAssemblies = new SortableBindingList();

        foreach (ProcessModule processModule in processModules)
        {
            // The online builds end up trying to marshal a null reference in some scenarios, so we hack 
            // around it. It turns out that if this null reference happens, its always the case that 
            // there's no version information on the module we can't look at, so we make sure the
            // module can be queried and don't bother otherwise
            try
            {
                // A module with an empty product version goes into neither list.
                if (processModule.FileVersionInfo.ProductVersion.Length != 0)
                {
                    ModuleInfo moduleInfo = new ModuleInfo(processModule);
                    allModules.Add(moduleInfo);

                    if (!moduleInfo.IsNative)
                    {
                        ownModulesAndAssemblies.Add(moduleInfo);
                    }

                }
            }
            catch (NullReferenceException )
            {
             }

        }

        // Under Mono no process module names its file or version: the loaded assemblies are listed.
        if (allModules.Count == 0)
        {
            foreach (Assembly assembly in AppDomain.CurrentDomain.GetAssemblies())
            {
                // Dynamic AssemblyBuilder instances and assemblies with an empty Location are
                // skipped. Each assembly kept here goes into both lists, so the checkbox shows the
                // same rows either way.
                if (!(assembly is System.Reflection.Emit.AssemblyBuilder) && assembly.Location.Length != 0)
                {
                    ModuleInfo moduleInfo = new ModuleInfo(assembly.Location);
                    if (!string.IsNullOrEmpty(moduleInfo.ProductVersion))
                    {
                        allModules.Add(moduleInfo);
                        ownModulesAndAssemblies.Add(moduleInfo);
                    }
                }
            }
        }

        gridView1.DataSource = ownModulesAndAssemblies;
        // Column 0 is Module Name, the first entry in AddRange. Its Tag records the current
        // direction, so the first header click on it switches to Descending.
        gridView1.Columns[0].Tag = ListSortDirection.Ascending;
        // Sorting a bound grid hands the column's DataPropertyName property and the direction to
        // the list's ApplySortCore.
        gridView1.Sort(gridView1.Columns[0], ListSortDirection.Ascending);


    }

    protected override void Dispose(bool disposing)
    {
        if (disposing && (components != null))
        {
            components.Dispose();
        }
        base.Dispose(disposing);
    }

    /// <summary>
    /// Column indices follow the AddRange order rather than the field names: 0 Module Name, 1
    /// Directory, 2 Product Version, 3 .NET Runtime Version, 4 Native. Each column's
    /// DataPropertyName binds it to the ModuleInfo property of that name.
    /// </summary>
    private void InitializeComponent()
    {
        this.Name = "LoadedModulesForm";
        this.Text = "LoadedModulesForm";
        this.cancelButton = new System.Windows.Forms.Button();
        this.gridView1 = new System.Windows.Forms.DataGridView();
        this.gridColumn2 = new System.Windows.Forms.DataGridViewTextBoxColumn();
        this.gridColumn1 = new System.Windows.Forms.DataGridViewTextBoxColumn();
        this.gridColumn3 = new System.Windows.Forms.DataGridViewTextBoxColumn();
        this.nativeColumn = new System.Windows.Forms.DataGridViewCheckBoxColumn();
        this.gridColumn5 = new System.Windows.Forms.DataGridViewTextBoxColumn();
        this.panelControl2 = new System.Windows.Forms.Panel();
        this.checkBox1 = new System.Windows.Forms.CheckBox();
        ((System.ComponentModel.ISupportInitialize)(this.gridView1)).BeginInit();
        this.panelControl2.SuspendLayout();
        this.SuspendLayout();
        // 
        // cancelButton
        // 
        this.cancelButton.Anchor = System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Right;
        this.cancelButton.DialogResult = System.Windows.Forms.DialogResult.Cancel;
        this.cancelButton.Location = new System.Drawing.Point(668, 20);
        this.cancelButton.Name = "cancelButton";
        this.cancelButton.TabIndex = 0;
        this.cancelButton.Text = "OK";
        // 
        // gridView1
        // 
        this.gridView1.Dock = System.Windows.Forms.DockStyle.Fill;
        this.gridView1.Location = new System.Drawing.Point(0, 0);
        this.gridView1.Name = "gridView1";
        this.gridView1.Size = new System.Drawing.Size(752, 566);
        this.gridView1.TabIndex = 0;
        this.gridView1.Columns.AddRange(new System.Windows.Forms.DataGridViewColumn[] {
            this.gridColumn2,
            this.gridColumn1,
            this.gridColumn3,
            this.gridColumn5,
            this.nativeColumn});
        this.gridView1.Name = "gridView1";
        this.gridView1.AllowUserToAddRows = false;
        this.gridView1.AllowUserToDeleteRows = false;
        this.gridView1.AllowUserToOrderColumns = false;
        this.gridView1.AllowUserToResizeColumns = true;
        this.gridView1.AllowUserToResizeRows = false;
        this.gridView1.ColumnHeaderMouseClick += new System.Windows.Forms.DataGridViewCellMouseEventHandler(this.SelectedRowChanged);
        this.gridView1.Font = new System.Drawing.Font("Tahoma", 8.25F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
        // 
        // gridColumn2
        // 
        this.gridColumn2.HeaderText = "Module Name";
        this.gridColumn2.DataPropertyName = "ModuleName";
        this.gridColumn2.Name = "gridColumn2";
        this.gridColumn2.Visible = true;
        this.gridColumn2.Width = 121;
        this.gridColumn2.ReadOnly = true;
        // 
        // gridColumn1
        // 
        this.gridColumn1.HeaderText = "Directory";
        this.gridColumn1.DataPropertyName = "DirectoryName";
        this.gridColumn1.Name = "gridColumn1";
        this.gridColumn1.Visible = true;
        this.gridColumn1.Width = 281;
        this.gridColumn1.ReadOnly = true;
        // 
        // gridColumn3
        // 
        this.gridColumn3.DefaultCellStyle.Alignment = System.Windows.Forms.DataGridViewContentAlignment.MiddleRight;
        this.gridColumn3.HeaderText = "Product Version";
        this.gridColumn3.DataPropertyName = "ProductVersion";
        this.gridColumn3.Name = "gridColumn3";
        this.gridColumn3.Visible = true;
        this.gridColumn3.Width = 113;
        this.gridColumn3.ReadOnly = true;
        // 
        // nativeColumn
        // 
        this.nativeColumn.DefaultCellStyle.Alignment = System.Windows.Forms.DataGridViewContentAlignment.MiddleCenter;
        this.nativeColumn.HeaderText = "Native";
        this.nativeColumn.DataPropertyName = "IsNative";
        this.nativeColumn.Name = "Native";
        this.nativeColumn.Visible = true;
        this.nativeColumn.Width = 71;
        this.nativeColumn.ReadOnly = true;
        // 
        // gridColumn5
        // 
        this.gridColumn5.DefaultCellStyle.Alignment = System.Windows.Forms.DataGridViewContentAlignment.MiddleRight;
        this.gridColumn5.HeaderText = ".NET Runtime Version";
        this.gridColumn5.DataPropertyName = "RuntimeVersion";
        this.gridColumn5.Name = "gridColumn5";
        this.gridColumn5.Visible = true;
        this.gridColumn5.Width = 144;
        this.gridColumn5.ReadOnly = true;
        // 
        // panelControl2
        // 
        this.panelControl2.BorderStyle = System.Windows.Forms.BorderStyle.None;
        this.panelControl2.Controls.Add(this.checkBox1);
        this.panelControl2.Controls.Add(this.cancelButton);
        this.panelControl2.Dock = System.Windows.Forms.DockStyle.Bottom;
        this.panelControl2.Location = new System.Drawing.Point(0, 566);
        this.panelControl2.Name = "panelControl2";
        this.panelControl2.Size = new System.Drawing.Size(752, 56);
        this.panelControl2.TabIndex = 2;
        this.panelControl2.Text = "panelControl2";
        // 
        // checkBox1
        // 
        this.checkBox1.FlatStyle = System.Windows.Forms.FlatStyle.System;
        this.checkBox1.Location = new System.Drawing.Point(16, 16);
        this.checkBox1.Name = "checkBox1";
        this.checkBox1.Size = new System.Drawing.Size(400, 24);
        this.checkBox1.TabIndex = 1;
        this.checkBox1.Text = "Show native modules";
        this.checkBox1.CheckedChanged += new System.EventHandler(this.showNativeModulesChanged);
        // 
        // LoadedModulesForm
        // 
        this.AutoScaleBaseSize = new System.Drawing.Size(5, 13);
        this.ClientSize = new System.Drawing.Size(752, 622);
        this.Controls.Add(this.gridView1);
        this.Controls.Add(this.panelControl2);
        this.Name = "LoadedModulesForm";
        this.Text = "Version Details";
        ((System.ComponentModel.ISupportInitialize)(this.gridView1)).EndInit();
        this.panelControl2.ResumeLayout(false);
        this.ResumeLayout(false);
    }

    /// <summary>
    /// Handles header clicks. A column whose Tag holds no direction yet sorts Descending first, and
    /// after that each click flips the stored direction. For example, Module Name starts as
    /// Ascending from BuildGrid, then goes to Descending on the first click and back to Ascending
    /// on the second. Every column keeps its own last direction.
    /// </summary>
    private void SelectedRowChanged(object sender, DataGridViewCellMouseEventArgs e  )
    {
        Object obj = gridView1.Columns[e.ColumnIndex].Tag;
        ListSortDirection direction;

        
        if (obj is ListSortDirection == false)
        {
            gridView1.Columns[e.ColumnIndex].Tag = direction = ListSortDirection.Descending;
        }
        else
        {
            direction = (ListSortDirection) obj;
            if (direction == ListSortDirection.Ascending)
            {
                gridView1.Columns[e.ColumnIndex].Tag = direction = ListSortDirection.Descending;
            }
            else
            {
                gridView1.Columns[e.ColumnIndex].Tag = direction = ListSortDirection.Ascending;
            }
        }
        
        gridView1.Sort(gridView1.Columns[e.ColumnIndex], direction); 

    }

    /// <summary>
    /// After the swap the grid is sorted by Module Name ascending. Column 0's Tag is not updated
    /// here, so the next header click on it toggles from the direction it last stored.
    /// </summary>
    private void showNativeModulesChanged(object sender, EventArgs e)
    {

        if (checkBox1.Checked == false)
        {
            gridView1.DataSource = ownModulesAndAssemblies;
        }
        else
        {
            gridView1.DataSource = allModules;

        }

        gridView1.Sort(gridView1.Columns[0], ListSortDirection.Ascending);


    }

    /// <summary>
    /// Sorting is enabled through the Core overrides. The sort property, direction and sorted flag
    /// live in three fields that the Core properties report back to bound controls.
    /// </summary>
    internal class SortableBindingList : BindingList<ModuleInfo>
    {
        private ListSortDirection sortDirection;
        private PropertyDescriptor sortProperty;
        private bool isSorted;

        protected override bool IsSortedCore
        {
            get { return isSorted; }
        }

        protected override bool SupportsSortingCore
        {
            get { return true; }
        }

        /// <summary>
        /// Sorts again by the stored property and direction.
        /// </summary>
        public void ReapplySort()
        {
            ApplySortCore(sortProperty, sortDirection);
        }

        public void SortBy(string propertyName)
        {
            // Keeps the current direction and changes only the property. The property is looked up
            // on ModuleInfo by name, ignoring case.
            ApplySortCore(sortProperty = FindProperty(propertyName), sortDirection);
        }

        public void SortBy(string propertyName, ListSortDirection direction)
        {
            ApplySortCore(sortProperty = FindProperty(propertyName), sortDirection = direction);
        }

        private static PropertyDescriptor FindProperty(string propertyName)
        {
            PropertyDescriptorCollection properties = TypeDescriptor.GetProperties(typeof(ModuleInfo));
            PropertyDescriptor property = null;
            if (properties != null)
            {
                property = properties.Find(propertyName, true);
            }
            return property;
        }

        protected override ListSortDirection SortDirectionCore
        {
            get { return sortDirection; }
        }

        protected override PropertyDescriptor SortPropertyCore
        {
            get { return sortProperty; }
        }

        protected override void ApplySortCore(PropertyDescriptor prop, ListSortDirection direction)
        {
            sortProperty = prop;
            sortDirection = direction;

            // A BindingList built with its default constructor wraps a List<ModuleInfo>, so this
            // cast succeeds and the list is sorted in place.
            List<ModuleInfo> items = Items as List<ModuleInfo>;
            if (items != null)
            {
                PropertyComparer<ModuleInfo> comparer = new PropertyComparer<ModuleInfo>(prop, direction);
                items.Sort(comparer);
                isSorted = true;
            }
            else
            {
                isSorted = false;
            }

            // A reset with index -1 tells bound controls to reread the whole list.
            OnListChanged(new ListChangedEventArgs(ListChangedType.Reset, -1));
        }

        /// <summary>
        /// Clears the sorted flag and the property but keeps the direction. The items stay in their
        /// sorted order.
        /// </summary>
        protected override void RemoveSortCore()
        {
            isSorted = false;
            sortProperty = null;
        }

        internal class PropertyComparer<T> : IComparer<T>
        {
            private readonly PropertyDescriptor property;
            private readonly ListSortDirection direction;

            public PropertyComparer(PropertyDescriptor property, ListSortDirection direction)
            {
                this.property = property;
                this.direction = direction;
            }

            /// <summary>
            /// The named property is read from both items and compared ascending, and the result is
            /// negated for any other direction. For example, "b.dll" against "a.dll" gives a
            /// positive value ascending and a negative value descending.
            /// </summary>
            public int Compare(T obj1, T obj2)
            {
                int result = CompareValues(GetPropertyValue(obj1, property.Name), GetPropertyValue(obj2, property.Name));
                if (direction != ListSortDirection.Ascending)
                {
                    return -result;
                }
                return result;
            }

            /// <summary>
            /// If value1 implements IComparable, its CompareTo decides the order. Otherwise equal
            /// values give 0 and unequal ones are ordered by their ToString text.
            /// </summary>
            private static int CompareValues(object value1, object value2)
            {
                if (value1 is IComparable)
                {
                    return ((IComparable)value1).CompareTo(value2);
                }
                if (value1.Equals(value2))
                {
                    return 0;
                }
                return value1.ToString().CompareTo(value2.ToString());
            }

            private static object GetPropertyValue(T obj, string propertyName)
            {
                // Only the descriptor's name is used: the value comes from the public property of
                // that name on T, found by reflection.
                return typeof(T).GetProperty(propertyName).GetValue(obj, null);
            }
        }
    }
}
