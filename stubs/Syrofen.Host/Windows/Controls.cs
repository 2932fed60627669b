// Stand-in host: thin WinForms controls bound to the editor models: a list (ListView), a grid
// (DataGridView, sorting on a header click and filtering from a cell's menu) and one field
// (label and TextBox, ComboBox or CheckBox).
using System;
using System.Collections;
using System.ComponentModel;
using System.Globalization;
using System.Windows.Forms;
using Syrofen.Framework.Adapting;
using Syrofen.Framework.Manager;
using Syrofen.Framework.Support;
using Syrofen.Support.Support;

namespace Syrofen.Framework.Support
{
    public class FormatChangeEventArgs : EventArgs
    {
    }

    public delegate void FormatChangeHandler(object sender, FormatChangeEventArgs e);
}

namespace Syrofen.Framework.Windows.Forms.Components
{
    public class ListViewControlMenuEventArgs : EventArgs
    {
        public ListViewControlMenuEventArgs(ContextMenu aContextMenu)
        {
            ContextMenu = aContextMenu;
        }

        public ContextMenu ContextMenu { get; private set; }
    }

    public delegate void ListViewControlMenuRequestedHandler(object sender, ListViewControlMenuEventArgs e);

    /// <summary>
    /// A list of a list-view editor model's rows: selecting moves the model, a label edit renames,
    /// the context menu adds, deletes, renames, duplicates and refreshes.
    /// </summary>
    public class ListViewControlEx : UserControl
    {
        private readonly ListView m_listView = new ListView();
        private IListViewEditorModel m_listViewModel;
        private bool m_filling;

        public event PositionChangeHandler PositionChanged;
        public event CancelEventHandler ConfirmDeleteRequested;
        public event FormatChangeHandler FormatChanged;
        public event ListViewControlMenuRequestedHandler MenuRequested;

        public ListViewControlEx()
        {
            m_listView.Dock = DockStyle.Fill;
            m_listView.View = View.Details;
            m_listView.HeaderStyle = ColumnHeaderStyle.None;
            m_listView.FullRowSelect = true;
            m_listView.HideSelection = false;
            m_listView.Columns.Add(string.Empty, 200);
            m_listView.SelectedIndexChanged += ListView_SelectedIndexChanged;
            m_listView.AfterLabelEdit += ListView_AfterLabelEdit;
            m_listView.MouseUp += ListView_MouseUp;
            Controls.Add(m_listView);
        }

        public ListView ListView
        {
            get { return m_listView; }
        }

        public IListViewEditorModel ListViewModel
        {
            get { return m_listViewModel; }
            set { m_listViewModel = value; }
        }

        public ImageList ListViewLargeImageList
        {
            get { return m_listView.LargeImageList; }
            set { m_listView.LargeImageList = value; }
        }

        public ImageList ListViewSmallImageList
        {
            get { return m_listView.SmallImageList; }
            set { m_listView.SmallImageList = value; }
        }

        public bool OverrideDoubleClick { get; set; }

        /// <summary>
        /// Fills the list from the model and follows its changes.
        /// </summary>
        public void BindToListViewModel()
        {
            m_listView.LabelEdit = m_listViewModel.SupportsRowLabelEditing;
            m_listViewModel.ItemsChanged += (s, e) => Fill();
            m_listViewModel.PositionChanged += (s, e) => Select(e.Position);
            Fill();
        }

        public void DeleteSelectedItems()
        {
            CancelEventArgs args = new CancelEventArgs();
            if (ConfirmDeleteRequested != null)
            {
                ConfirmDeleteRequested(this, args);
            }
            if (args.Cancel)
            {
                return;
            }
            int[] positions = new int[m_listView.SelectedIndices.Count];
            m_listView.SelectedIndices.CopyTo(positions, 0);
            Array.Sort(positions);
            for (int i = positions.Length - 1; i >= 0; i--)
            {
                m_listViewModel.Delete(positions[i]);
            }
            Fill();
        }

        public void RenameFocusedItem()
        {
            ListViewItem item = m_listView.FocusedItem ?? (m_listView.SelectedItems.Count > 0 ? m_listView.SelectedItems[0] : null);
            if (item != null)
            {
                item.BeginEdit();
            }
        }

        private void Fill()
        {
            m_filling = true;
            try
            {
                m_listView.Items.Clear();
                for (int i = 0; i < m_listViewModel.Count; i++)
                {
                    m_listView.Items.Add(m_listViewModel.GetRowLabelAt(i), 0);
                }
            }
            finally
            {
                m_filling = false;
            }
            Select(m_listViewModel.Position);
            OnPositionChanged();
        }

        private void Select(int aPosition)
        {
            if (aPosition >= 0 && aPosition < m_listView.Items.Count && !m_listView.Items[aPosition].Selected)
            {
                m_listView.SelectedIndices.Clear();
                m_listView.Items[aPosition].Selected = true;
                m_listView.Items[aPosition].Focused = true;
            }
        }

        private void ListView_SelectedIndexChanged(object sender, EventArgs e)
        {
            if (m_filling || m_listView.SelectedIndices.Count == 0)
            {
                return;
            }
            m_listViewModel.Position = m_listView.SelectedIndices[0];
            OnPositionChanged();
        }

        private void OnPositionChanged()
        {
            if (PositionChanged != null)
            {
                PositionChanged(this, new PositionEventArgs(m_listViewModel.Position));
            }
        }

        private void ListView_AfterLabelEdit(object sender, LabelEditEventArgs e)
        {
            if (e.Label != null)
            {
                m_listViewModel.SetRowLabelAt(e.Item, e.Label);
            }
        }

        private void ListView_MouseUp(object sender, MouseEventArgs e)
        {
            if (e.Button != MouseButtons.Right)
            {
                return;
            }
            ContextMenu menu = new ContextMenu();
            menu.MenuItems.Add(TextManager.Current["tooltipNew"], (s, a) => m_listViewModel.AddNew());
            menu.MenuItems.Add(TextManager.Current["tooltipDelete"], (s, a) => DeleteSelectedItems());
            menu.MenuItems.Add(TextManager.Current["tooltipRename"], (s, a) => RenameFocusedItem());
            menu.MenuItems.Add(TextManager.Current["tooltipDuplicate"], (s, a) => ((DomainElementEditorModelBase)m_listViewModel).Copy(m_listViewModel.Position));
            menu.MenuItems.Add(TextManager.Current["tooltipRefresh"], (s, a) =>
            {
                Fill();
                if (FormatChanged != null)
                {
                    FormatChanged(this, new FormatChangeEventArgs());
                }
            });
            if (MenuRequested != null)
            {
                MenuRequested(this, new ListViewControlMenuEventArgs(menu));
            }
            menu.Show(m_listView, e.Location);
        }
    }

    /// <summary>
    /// One field of an editor model's current element: its label and an input for its value.
    /// </summary>
    public class FieldDefinitionControl : UserControl
    {
        private readonly Label m_label = new Label();
        private readonly Label m_unit = new Label();
        private Control m_input;
        private IFieldDefinition m_fieldDefinition;
        private bool m_refreshing;
        private bool m_edited;

        public FieldDefinitionControl()
        {
            m_label.Dock = DockStyle.Left;
            m_label.TextAlign = System.Drawing.ContentAlignment.MiddleLeft;
            m_unit.Dock = DockStyle.Right;
            m_unit.TextAlign = System.Drawing.ContentAlignment.MiddleLeft;
            Controls.Add(m_unit);
            Controls.Add(m_label);
            Height = 24;
        }

        public int ControlWidthPercent { get; set; }
        public int LabelWidthPercent { get; set; }
        public string FieldDefinitionName { get; set; }
        public System.Drawing.Color InputBackColor { get; set; }
        public ReadOnlyDelegate ReadOnlyDelegate { get; set; }
        public bool StandardCheckBox { get; set; }
        public bool SupportsTooltips { get; set; }
        public int TooltipAutoPopDelay { get; set; }

        public int UnitWidth
        {
            get { return m_unit.Width; }
            set { m_unit.Width = value; }
        }

        /// <summary>
        /// The field shown; setting it makes the input for its kind.
        /// </summary>
        public IFieldDefinition FieldDefinition
        {
            get { return m_fieldDefinition; }
            set
            {
                m_fieldDefinition = value;
                if (m_input != null)
                {
                    Controls.Remove(m_input);
                    m_input.Dispose();
                    m_input = null;
                }
                if (value == null)
                {
                    return;
                }
                ChoiceDomainFieldDefinition choice = value as ChoiceDomainFieldDefinition;
                if (choice != null)
                {
                    ComboBox comboBox = new ComboBox { DropDownStyle = ComboBoxStyle.DropDownList, DisplayMember = "Key", ValueMember = "Value" };
                    comboBox.SelectedIndexChanged += (s, e) =>
                    {
                        if (comboBox.SelectedItem != null)
                        {
                            Write(((DictionaryEntryEx)comboBox.SelectedItem).Value);
                        }
                    };
                    m_input = comboBox;
                }
                else if (value.FieldDataType == FieldDataType.Boolean)
                {
                    CheckBox checkBox = new CheckBox();
                    checkBox.CheckedChanged += (s, e) => Write(checkBox.Checked);
                    m_input = checkBox;
                }
                else
                {
                    TextBox textBox = new TextBox();
                    textBox.TextChanged += (s, e) => m_edited |= !m_refreshing;
                    textBox.Validated += (s, e) =>
                    {
                        if (m_edited)
                        {
                            Write(FieldValueText.Parse(value, textBox.Text));
                        }
                    };
                    m_input = textBox;
                }
                m_input.Dock = DockStyle.Fill;
                m_input.Name = value.Name;
                Controls.Add(m_input);
                m_input.BringToFront();
                RefreshControls();
            }
        }

        public Control InputControl
        {
            get { return m_input; }
        }

        /// <summary>
        /// Shows the value of the current element, and whether it can be edited.
        /// </summary>
        public void RefreshControls()
        {
            FieldDefinitionBase fieldDefinition = m_fieldDefinition as FieldDefinitionBase;
            if (fieldDefinition == null)
            {
                return;
            }
            m_refreshing = true;
            try
            {
                int position = fieldDefinition.EditorModel.Position;
                m_label.Text = fieldDefinition.Label;
                m_label.Width = Math.Max(1, Width * (LabelWidthPercent > 0 ? LabelWidthPercent : 40) / 100);
                UnitizedDomainFieldDefinition unitized = fieldDefinition as UnitizedDomainFieldDefinition;
                m_unit.Text = unitized != null && unitized.Formatter != null ? unitized.Formatter.UnitLabel : string.Empty;
                object value = position < 0 ? null : fieldDefinition.Value;
                Enabled = position >= 0 && !fieldDefinition.IsReadOnlyAt(position);
                if (m_input is ComboBox)
                {
                    ComboBox comboBox = (ComboBox)m_input;
                    comboBox.Items.Clear();
                    if (position >= 0)
                    {
                        foreach (DictionaryEntryEx entry in ((ChoiceDomainFieldDefinition)fieldDefinition).ChoicesAt(position))
                        {
                            comboBox.Items.Add(entry);
                            if (Equals(entry.Value, value))
                            {
                                comboBox.SelectedItem = entry;
                            }
                        }
                    }
                }
                else if (m_input is CheckBox)
                {
                    ((CheckBox)m_input).Checked = value is bool && (bool)value;
                }
                else
                {
                    m_input.Text = value == null ? string.Empty : FieldDefinitionText.Format(fieldDefinition, value);
                    m_edited = false;
                }
            }
            finally
            {
                m_refreshing = false;
            }
        }

        private void Write(object aValue)
        {
            FieldDefinitionBase fieldDefinition = (FieldDefinitionBase)m_fieldDefinition;
            if (m_refreshing || fieldDefinition.EditorModel.Position < 0)
            {
                return;
            }
            fieldDefinition.Value = aValue;
            RefreshControls();
        }
    }

    /// <summary>
    /// Reads a typed value back into a field's type, numbers through the definition's formatter.
    /// </summary>
    public static class FieldValueText
    {
        public static object Parse(IFieldDefinition aFieldDefinition, string aText)
        {
            UnitizedDomainFieldDefinition unitized = aFieldDefinition as UnitizedDomainFieldDefinition;
            switch (aFieldDefinition.FieldDataType)
            {
                case FieldDataType.Double:
                    return unitized != null && unitized.Formatter != null ? unitized.Formatter.Parse(aText) : double.Parse(aText, CultureInfo.CurrentCulture);
                case FieldDataType.Integer:
                case FieldDataType.Reference:
                    return int.Parse(aText, CultureInfo.CurrentCulture);
                default:
                    return aText;
            }
        }
    }
}

namespace Syrofen.Framework.Windows.Forms.Grid.Components
{
    using Syrofen.Domain;
    using Syrofen.Framework.Windows.Forms.Components;
    using SortOrder = Syrofen.Framework.Adapting.SortOrder;

    /// <summary>
    /// A grid of a table editor model: its columns over its rows; cells edit through the field
    /// definitions, choices in a drop-down, flags as check boxes.
    /// </summary>
    public class FlexGridControl : UserControl
    {
        private readonly DataGridView m_grid = new DataGridView();
        private ITableEditorModel m_tableModel;
        private bool m_filling;

        public FlexGridControl()
        {
            m_grid.Dock = DockStyle.Fill;
            m_grid.AllowUserToAddRows = false;
            m_grid.AllowUserToDeleteRows = false;
            m_grid.RowHeadersVisible = false;
            m_grid.SelectionMode = DataGridViewSelectionMode.CellSelect;
            m_grid.CellBeginEdit += Grid_CellBeginEdit;
            m_grid.CellEndEdit += Grid_CellEndEdit;
            m_grid.CurrentCellChanged += Grid_CurrentCellChanged;
            m_grid.CurrentCellDirtyStateChanged += (s, e) =>
            {
                if (m_grid.CurrentCell is DataGridViewCheckBoxCell)
                {
                    m_grid.CommitEdit(DataGridViewDataErrorContexts.Commit);
                }
            };
            m_grid.DataError += (s, e) => e.ThrowException = false;
            m_grid.ColumnHeaderMouseClick += Grid_ColumnHeaderMouseClick;
            m_grid.CellMouseClick += Grid_CellMouseClick;
            Controls.Add(m_grid);
        }

        public bool AllowGlobalEdit { get; set; }
        public bool AllowQueryBasedFiltering { get; set; }
        public object ApplicationModel { get; set; }
        public bool IsDockingWindow { get; set; }
        public bool RefreshAfterGlobalEdit { get; set; }
        public bool SupportsColumnTooltips { get; set; }

        public DataGridView Grid
        {
            get { return m_grid; }
        }

        public ITableEditorModel TableModel
        {
            get { return m_tableModel; }
            set
            {
                if (m_tableModel == value)
                {
                    FullRefresh();
                    return;
                }
                if (m_tableModel != null)
                {
                    m_tableModel.ItemsChanged -= TableModel_ItemsChanged;
                }
                m_tableModel = value;
                if (m_tableModel != null)
                {
                    m_tableModel.ItemsChanged += TableModel_ItemsChanged;
                }
                FullRefresh();
            }
        }

        /// <summary>
        /// Rebuilds the columns and rows from the model.
        /// </summary>
        public void FullRefresh()
        {
            m_filling = true;
            try
            {
                m_grid.Rows.Clear();
                m_grid.Columns.Clear();
                if (m_tableModel == null)
                {
                    return;
                }
                foreach (IPositioningFieldDefinition fieldDefinition in Columns())
                {
                    DataGridViewColumn column = fieldDefinition.FieldDataType == FieldDataType.Boolean ? new DataGridViewCheckBoxColumn()
                        : fieldDefinition is ChoiceDomainFieldDefinition ? (DataGridViewColumn)new DataGridViewComboBoxColumn { DisplayStyle = DataGridViewComboBoxDisplayStyle.Nothing }
                        : new DataGridViewTextBoxColumn();
                    column.Name = fieldDefinition.Name;
                    column.HeaderText = fieldDefinition.Label;
                    column.Tag = fieldDefinition;
                    column.SortMode = DataGridViewColumnSortMode.NotSortable;
                    m_grid.Columns.Add(column);
                }
                for (int row = 0; row < m_tableModel.Count; row++)
                {
                    m_grid.Rows.Add();
                    FillRow(row);
                }
            }
            finally
            {
                m_filling = false;
            }
        }

        private IList Columns()
        {
            ArrayList columns = new ArrayList();
            IList definitions = m_tableModel.ColumnDefinitions.Count > 0 ? m_tableModel.ColumnDefinitions : m_tableModel.FieldDefinitions;
            foreach (object definition in definitions)
            {
                columns.Add(definition is ColumnDefinition ? ((ColumnDefinition)definition).FieldDefinition : definition);
            }
            return columns;
        }

        private void FillRow(int aRow)
        {
            foreach (DataGridViewColumn column in m_grid.Columns)
            {
                IPositioningFieldDefinition fieldDefinition = (IPositioningFieldDefinition)column.Tag;
                DataGridViewCell cell = m_grid.Rows[aRow].Cells[column.Index];
                object value = fieldDefinition.GetValueAt(aRow);
                if (cell is DataGridViewComboBoxCell)
                {
                    // The cell lists the choices' labels; the end of an edit maps a label back.
                    DataGridViewComboBoxCell comboBoxCell = (DataGridViewComboBoxCell)cell;
                    comboBoxCell.Items.Clear();
                    foreach (DictionaryEntryEx entry in ((ChoiceDomainFieldDefinition)fieldDefinition).ChoicesAt(aRow))
                    {
                        comboBoxCell.Items.Add(entry.Key);
                        if (Equals(entry.Value, value))
                        {
                            comboBoxCell.Value = entry.Key;
                        }
                    }
                }
                else
                {
                    cell.Value = cell is DataGridViewCheckBoxCell ? (object)(value is bool && (bool)value) : FieldDefinitionText.Format(fieldDefinition, value);
                }
                cell.ReadOnly = !m_tableModel.AllowEdit || fieldDefinition.IsReadOnlyAt(aRow);
            }
        }

        private void Grid_CellBeginEdit(object sender, DataGridViewCellCancelEventArgs e)
        {
            e.Cancel = ((IFieldDefinition)m_grid.Columns[e.ColumnIndex].Tag).IsReadOnlyAt(e.RowIndex);
        }

        private void Grid_CellEndEdit(object sender, DataGridViewCellEventArgs e)
        {
            if (m_filling)
            {
                return;
            }
            IPositioningFieldDefinition fieldDefinition = (IPositioningFieldDefinition)m_grid.Columns[e.ColumnIndex].Tag;
            object value = m_grid.Rows[e.RowIndex].Cells[e.ColumnIndex].Value;
            if (fieldDefinition is ChoiceDomainFieldDefinition)
            {
                foreach (DictionaryEntryEx entry in ((ChoiceDomainFieldDefinition)fieldDefinition).ChoicesAt(e.RowIndex))
                {
                    if (Equals(entry.Key, value))
                    {
                        value = entry.Value;
                    }
                }
            }
            try
            {
                fieldDefinition.SetValueAt(e.RowIndex, value is string && !(fieldDefinition is ChoiceDomainFieldDefinition) ? FieldValueText.Parse(fieldDefinition, (string)value) : value);
            }
            catch (FormatException)
            {
            }
            m_filling = true;
            try
            {
                FillRow(e.RowIndex);
            }
            finally
            {
                m_filling = false;
            }
        }

        private void Grid_CurrentCellChanged(object sender, EventArgs e)
        {
            if (!m_filling && m_tableModel != null && m_grid.CurrentCell != null && m_tableModel.Position != m_grid.CurrentCell.RowIndex)
            {
                m_tableModel.Position = m_grid.CurrentCell.RowIndex;
            }
        }

        /// <summary>
        /// The column definition of a grid column: the model's own, or one made for a field
        /// definition that the model lists without columns.
        /// </summary>
        private ColumnDefinition ColumnDefinitionAt(int aColumnIndex)
        {
            foreach (ColumnDefinition columnDefinition in m_tableModel.ColumnDefinitions)
            {
                if (columnDefinition.FieldDefinition == m_grid.Columns[aColumnIndex].Tag)
                {
                    return columnDefinition;
                }
            }
            return new ColumnDefinition(m_grid.Columns[aColumnIndex].Tag, 0);
        }

        /// <summary>
        /// Sorts a selectable table by the clicked column; a second click reverses the order.
        /// </summary>
        private void Grid_ColumnHeaderMouseClick(object sender, DataGridViewCellMouseEventArgs e)
        {
            ISelectableTableEditorModel tableModel = m_tableModel as ISelectableTableEditorModel;
            if (tableModel == null || e.Button != MouseButtons.Left)
            {
                return;
            }
            ColumnDefinition columnDefinition = ColumnDefinitionAt(e.ColumnIndex);
            bool descending = tableModel.SortContext != null && tableModel.SortContext.Length == 1 && tableModel.SortContext[0].SortOrder == SortOrder.Ascending
                && tableModel.SortContext[0].ColumnDefinition.FieldDefinition == columnDefinition.FieldDefinition;
            tableModel.SortContext = new[] { new TableEditorSortContext(columnDefinition, descending ? SortOrder.Descending : SortOrder.Ascending) };
            tableModel.ApplySortFilter();
        }

        /// <summary>
        /// A selectable table's cell menu: filter to the cell's value, or reset sort and filter.
        /// </summary>
        private void Grid_CellMouseClick(object sender, DataGridViewCellMouseEventArgs e)
        {
            ISelectableTableEditorModel tableModel = m_tableModel as ISelectableTableEditorModel;
            if (tableModel == null || e.Button != MouseButtons.Right || e.RowIndex < 0 || e.ColumnIndex < 0)
            {
                return;
            }
            ColumnDefinition columnDefinition = ColumnDefinitionAt(e.ColumnIndex);
            object value = ((IPositioningFieldDefinition)columnDefinition.FieldDefinition).GetValueAt(e.RowIndex);
            ContextMenu menu = new ContextMenu();
            menu.MenuItems.Add(TextManager.Current["gridFilterToValue"], (s, a) =>
            {
                tableModel.FilterContext = new[] { new TableEditorFilterContext(columnDefinition, ComparisonOperator.EqualTo, value) };
                tableModel.ApplySortFilter();
            });
            menu.MenuItems.Add(TextManager.Current["gridResetSortFilter"], (s, a) =>
            {
                tableModel.SortContext = new TableEditorSortContext[0];
                tableModel.FilterContext = new TableEditorFilterContext[0];
                tableModel.ApplySortFilter();
            });
            // Shown once the grid has finished with the click, as the menu's commands change the rows.
            System.Drawing.Point location = m_grid.PointToClient(Cursor.Position);
            BeginInvoke((Action)(() => menu.Show(m_grid, location)));
        }

        private void TableModel_ItemsChanged(object sender, ItemsChangedEventArgs e)
        {
            if (e.ItemChangeType == ItemChangeType.ItemChanged && e.Items != null && m_grid.Rows.Count == m_tableModel.Count)
            {
                return;
            }
            FullRefresh();
        }
    }
}
