// Stand-in host: the wizard page and page control bases, the quick attribute choice button, the
// table-type flyout, the list rows and none field of the model builder's lists, and the combo box
// and grid helpers that the import wizard's pages call.
using System;
using System.Collections;
using System.Data;
using System.Drawing;
using System.Linq;
using System.Windows.Forms;
using Syrofen.Framework.Windows.Forms.Application;
using Syrofen.ModelBuilder.Domain;
using Syrofen.Support.Core;
using Syrofen.Support.Support;

namespace Syrofen.Framework.Windows.Forms.Components
{
    /// <summary>
    /// What a wizard asks of a page's control as the user moves between pages.
    /// </summary>
    public interface IWizardPageControl
    {
        bool QueryDeactivate();
        bool QueryBackButtonEnable();
        void OnPreDeactivate();
        void OnPreActivate(bool aboolforward);
        void OnPostActivate(bool aboolforward);
    }

    /// <summary>
    /// A page of a wizard: its model and the control it makes when first shown.
    /// </summary>
    public abstract class WizardPage
    {
        private IWizardPageControl m_wizardPageControl;

        protected WizardPage(WizardPageModel aWizardPageModel)
        {
            WizardPageModel = aWizardPageModel;
        }

        public WizardPageModel WizardPageModel { get; private set; }

        public IWizardPageControl WizardPageControl
        {
            get { return m_wizardPageControl ?? (m_wizardPageControl = NewWizardPageControl()); }
        }

        protected abstract IWizardPageControl NewWizardPageControl();
    }

    /// <summary>
    /// The base of a page's control. LoadWizardPageControl takes the control model and calls
    /// InitializeVisually, InitializeText and InitializeBindings in that order; the activation
    /// calls leave the page as it is and let it go. Mono draws no text in the list of a combo box
    /// whose ItemHeight is under the font's line, so those are raised.
    /// </summary>
    public class WizardPageControlBase : UserControl, IWizardPageControl
    {
        public IWizardPageControlModel WizardPageControlModel { get; private set; }

        public void LoadWizardPageControl(IWizardPageControlModel aWizardPageControlModel)
        {
            WizardPageControlModel = aWizardPageControlModel;
            FitItemHeights(this);
            InitializeVisually();
            InitializeText();
            InitializeBindings();
        }

        private static void FitItemHeights(Control aControl)
        {
            foreach (Control control in aControl.Controls)
            {
                ComboBox comboBox = control as ComboBox;
                if (comboBox != null)
                {
                    comboBox.ItemHeight = Math.Max(comboBox.ItemHeight, comboBox.Font.Height + 3);
                }
                FitItemHeights(control);
            }
        }

        protected virtual void InitializeVisually()
        {
        }

        protected virtual void InitializeText()
        {
        }

        protected virtual void InitializeBindings()
        {
        }

        protected virtual void RefreshBoundControls()
        {
        }

        public virtual bool QueryDeactivate()
        {
            return true;
        }

        public virtual bool QueryBackButtonEnable()
        {
            return true;
        }

        public virtual void OnPreDeactivate()
        {
        }

        public virtual void OnPreActivate(bool aboolforward)
        {
        }

        public virtual void OnPostActivate(bool aboolforward)
        {
        }
    }
}

namespace Syrofen.Framework.Windows.Forms.Application
{
    /// <summary>
    /// The field chosen in the quick attribute menu and the text of its item.
    /// </summary>
    public class QuickAttributeSelectionEventArgs : EventArgs
    {
        public QuickAttributeSelectionEventArgs(IField aField, string aMenuItemText)
        {
            Field = aField;
            MenuItemText = aMenuItemText;
        }

        public IField Field { get; private set; }
        public string MenuItemText { get; private set; }
    }

    public delegate void QuickAttributeSelectionEndedEventHandler(object sender, QuickAttributeSelectionEventArgs e);
}

namespace Syrofen.Framework.Windows.Forms.Forms.Components
{
    /// <summary>
    /// A button whose menu lists the model's fields; choosing one raises SelectionEnded.
    /// </summary>
    public class QuickAttributeSelectionUserControl : UserControl
    {
        private readonly Button m_button = new Button { Dock = DockStyle.Fill };
        private QuickAttributeSelectionUserControlModel m_model;

        public event QuickAttributeSelectionEndedEventHandler SelectionEnded;

        public QuickAttributeSelectionUserControl()
        {
            m_button.Click += (s, e) => ShowMenu();
            Controls.Add(m_button);
        }

        public object SyrofenContainerControlModel { get; set; }

        public string QuickAttributeButtonText
        {
            get { return m_button.Text; }
            set { m_button.Text = value; }
        }

        public void LoadUserControl(QuickAttributeSelectionUserControlModel aModel)
        {
            m_model = aModel;
        }

        private void ShowMenu()
        {
            ContextMenu menu = new ContextMenu();
            foreach (IField field in m_model == null || m_model.Fields == null ? new FieldCollection() : m_model.Fields)
            {
                IField chosen = field;
                string text = m_model.ShowsLabels ? field.Label : field.Name;
                menu.MenuItems.Add(text, (s, e) =>
                {
                    if (SelectionEnded != null)
                    {
                        SelectionEnded(this, new QuickAttributeSelectionEventArgs(chosen, text));
                    }
                });
            }
            menu.Show(m_button, new Point(0, m_button.Height));
        }
    }
}

namespace Syrofen.Support.Core
{
    /// <summary>
    /// A row of a list: the value kept and the text shown.
    /// </summary>
    public interface IArrayListRow
    {
        object Value { get; }
        string Label { get; }
    }

    /// <summary>
    /// A list row with a second value; rows sort by their text.
    /// </summary>
    public class HmArrayListRow : IArrayListRow, IComparable
    {
        public HmArrayListRow(object aValue, string aLabel, object aSecondaryValue)
        {
            Value = aValue;
            Label = aLabel;
            SecondaryValue = aSecondaryValue;
        }

        public object Value { get; private set; }
        public string Label { get; private set; }
        public object SecondaryValue { get; private set; }

        public int CompareTo(object aOther)
        {
            return string.Compare(Label, ((IArrayListRow)aOther).Label, StringComparison.CurrentCultureIgnoreCase);
        }

        public override string ToString()
        {
            return Label;
        }
    }
}

namespace Syrofen.ModelBuilder.Forms
{
    /// <summary>
    /// A table type as a list row, shown by its element type's name.
    /// </summary>
    public class HmTableTypeArrayListRow : HmArrayListRow
    {
        public HmTableTypeArrayListRow(TableTypeRecordBase aTableTypeValue)
            : base(aTableTypeValue, TextManager.Current[((Syrofen.Domain.ModelingElementType)aTableTypeValue.ElementType).ToString()], null)
        {
            TableTypeValue = aTableTypeValue;
        }

        public TableTypeRecordBase TableTypeValue { get; private set; }
    }

    /// <summary>
    /// The choice of no field (id 0, blank name).
    /// </summary>
    public class HmNoneField : IField
    {
        public int Id
        {
            get { return 0; }
        }

        public string Name
        {
            get { return string.Empty; }
        }

        public string Label
        {
            get { return TextManager.Current["noneWithBrackets"]; }
            set { }
        }

        public string Notes { get; set; }
        public string Category { get; set; }

        public FieldDataType FieldDataType
        {
            get { return FieldDataType.String; }
        }

        public object GetValue(int id)
        {
            return null;
        }

        public IDictionary GetValues(HmIDCollection ids)
        {
            return new Hashtable();
        }

        public IDictionary GetValues()
        {
            return new Hashtable();
        }
    }
}

namespace Syrofen.ModelBuilder.Forms.Components
{
    /// <summary>
    /// A labelled list of rows grouped under parent items; the stand-in shows the rows in a drop
    /// down list and leaves the parents out.
    /// </summary>
    public class FilteredComboboxFlyout : UserControl
    {
        private readonly Label m_label = new Label { Dock = DockStyle.Left, Width = 110, TextAlign = ContentAlignment.MiddleLeft };
        private readonly ComboBox m_comboBox = new ComboBox { Dock = DockStyle.Fill, DropDownStyle = ComboBoxStyle.DropDownList };

        public event EventHandler SelectionChangedEvent;

        public FilteredComboboxFlyout()
        {
            m_comboBox.SelectedIndexChanged += (s, e) =>
            {
                if (SelectionChangedEvent != null)
                {
                    SelectionChangedEvent(m_comboBox, e);
                }
            };
            Controls.Add(m_comboBox);
            Controls.Add(m_label);
        }

        public string Label
        {
            get { return m_label.Text; }
            set { m_label.Text = value; }
        }

        public int SelectedIndex
        {
            get { return m_comboBox.SelectedIndex; }
            set { m_comboBox.SelectedIndex = value; }
        }

        public object SelectedItem
        {
            get { return m_comboBox.SelectedItem; }
            set { m_comboBox.SelectedItem = value; }
        }

        public void Clear()
        {
            m_comboBox.Items.Clear();
        }

        public object AddParentMenuItem(string aText)
        {
            return aText;
        }

        public void AddMenuItems(IArrayListRow[] aRows, object aParent)
        {
            m_comboBox.Items.AddRange(aRows);
        }
    }
}

namespace Syrofen.ModelBuilder.Forms.Support
{
    public static class ModelBuilderFormLibrary
    {
        /// <summary>
        /// Widens each column of the grid to its header and values.
        /// </summary>
        public static void UpdateDataGridColumnWidths(DataGrid aDataGrid, DataTable aTable)
        {
            DataGridTableStyle style = new DataGridTableStyle { MappingName = aTable.TableName };
            foreach (DataColumn column in aTable.Columns)
            {
                int width = aTable.Rows.Cast<DataRow>().Select(r => Convert.ToString(r[column])).Concat(new[] { column.ColumnName })
                    .Max(t => TextRenderer.MeasureText(t, aDataGrid.Font).Width) + 12;
                style.GridColumnStyles.Add(new DataGridTextBoxColumn { MappingName = column.ColumnName, HeaderText = column.ColumnName, Width = width });
            }
            aDataGrid.TableStyles.Clear();
            aDataGrid.TableStyles.Add(style);
        }
    }
}

namespace Syrofen.Framework.Forms
{
    public static class ComboBoxLibrary
    {
        /// <summary>
        /// Makes the drop down as wide as its widest item.
        /// </summary>
        public static void UpdateDropDownWidth(ComboBox aComboBox)
        {
            int width = aComboBox.Width;
            foreach (object item in aComboBox.Items)
            {
                width = Math.Max(width, TextRenderer.MeasureText(aComboBox.GetItemText(item), aComboBox.Font).Width + SystemInformation.VerticalScrollBarWidth);
            }
            aComboBox.DropDownWidth = width;
        }
    }
}
