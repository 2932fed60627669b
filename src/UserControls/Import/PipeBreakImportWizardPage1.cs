/*
 * Drives the first page of the pipe break import wizard, where the user picks an external data
 * source type, browses to a source, chooses one table from it, can set a WHERE clause, and can
 * preview rows. PipeBreakImportWizardPage1 creates the control and loads the page's control model
 * into it. The control reads from and writes to that model's ExternalDatabaseLink and
 * ExternalTableLink. It binds the table combo box to a cloned, cached list of the source's table
 * links. On forward entry, OnPreActivate fixes field link attributes and OnPostActivate
 * repopulates every control. Choosing a new type or browsing to a new source clears the chosen
 * table and rebuilds the list. QueryDeactivate keeps the user on the page until a source is set,
 * no selected link has an unsupported shape, and a table is chosen.
 */
using Syrofen.Framework.Windows.Forms.Application;
using Syrofen.Framework.Windows.Forms.Components;
using Syrofen.Framework.Windows.Forms.Forms;
using Syrofen.Framework.Windows.Forms.Library;
using Syrofen.ModelBuilder;
using Syrofen.ModelBuilder.Forms.Support;
using Syrofen.Support.Support;
using Syrofen.Water.PipeBreak.Application.Import;
using Syrofen.Water.PipeBreak.Library.Import;

using System;
using System.Collections;
using System.ComponentModel;
using System.Data;
using System.Drawing;
using System.Windows.Forms;


namespace Syrofen.Water.PipeBreak.UserControls.Import
    {

    /// <summary>
    /// The first page of the pipe break import wizard.
    /// </summary>
    public class PipeBreakImportWizardPage1 : WizardPage
        {

        #region Constructors

        /// <summary>
        /// Initializes a new instance of the <see cref="PipeBreakImportWizardPage1"/> class.
        /// </summary>
        public PipeBreakImportWizardPage1( WizardPageModel apagemodel ) :
            base( apagemodel )
            {
            }

        #endregion

        #region WizardPage implementation

        /// <summary>
        /// Creates a <see cref="PipeBreakImportWizardPage1Control"/> instance and loads the page's control model into it.
        /// </summary>
        protected override IWizardPageControl NewWizardPageControl()
            {
            WizardPageControlBase lpagecontrol = new PipeBreakImportWizardPage1Control();
            // The control is loaded with the page's control model before it is returned, so the
            // wizard receives a control already bound to this page's model.
            lpagecontrol.LoadWizardPageControl( WizardPageModel.WizardPageControlModel );
            return lpagecontrol;
            }
 
        #endregion

        }

    /// <summary>
    /// Binds the page-1 control model to the form controls. The Refresh methods copy model state
    /// into the controls, and the event handlers write user edits straight back to the model.
    /// </summary>
    public class PipeBreakImportWizardPage1Control : WizardPageControlBase
        {

        #region Private Fields
        /// <summary>
        /// Cached copy of the source's table links, built by the ExternalTableLinks getter. The
        /// table combo box is bound to this list, so combo indices are indices into it.
        /// </summary>
        private IList m_externalTableLinks;

        #endregion

        #region Constructors

        public PipeBreakImportWizardPage1Control()
            {
            InitializeComponent();
            }

        #endregion

        #region WizardPageControl implementation

        /// <summary>
        /// This method is called before the form control is deactivated.
        /// </summary>
        /// <returns>True if the deactivation is successful.</returns>
        public override Boolean QueryDeactivate()
            {
            // An empty source string blocks leaving the page, and focus moves to the path box so
            // the user can see what is missing.
            if (Page1ControlModel.ExternalDatabaseLink.ExternalDataSource.Length == 0)
                {
                MessageBoxLibrary.ShowWarning( this, TextManager.Current[ "PBPage1WarningChooseSource" ], TextManager.Current[ "PipeBreakImport" ] );
                textBoxDatabasePath.Focus();
                return false;
                }

            // Verify that the Table doesn't have an invalid shape type
            foreach (IExternalTableLink tableLink in ExternalTableLinks)
                {
                // Only selected links are checked. The first selected link with an unsupported
                // shape stops deactivation, and its label is put into the warning.
                if (tableLink.IsSelected && tableLink.TableLinkType == HmEnumExternalTableLinkTypes.UnsupportedShape)
                    {
                    MessageBoxLibrary.ShowWarning( this, TextManager.Current[ "PBPage1WarningInvalidShapeType", tableLink.Label ], TextManager.Current[ "PipeBreakImport" ] );
                    return false;
                    }
                } //foreach (tableLink)
            
            //Check to see that a table is selected
            if ( comboBoxTableLinks.SelectedItem == null || comboBoxTableLinks.SelectedIndex == -1 )
                {
                MessageBoxLibrary.ShowWarning( this, TextManager.Current["PBPage1WarningSelectATable"], TextManager.Current["PipeBreakImport"] );
                return false;
                }

            // Reached only after all three checks pass, in order: source set, no bad shape, table
            // chosen.
            return true;
            }

        /// <summary>
        /// This method is called before the form is deactivated.
        /// </summary>
        public override void OnPreDeactivate()
            {
            }

        /// <summary>
        /// This method is called before the form is activated.
        /// </summary>
        /// <param name="aboolforward">True if the state is forward, false if backward.</param>
        public override void OnPreActivate( bool aboolforward )
            {
            if( aboolforward )
                {
                // Only forward navigation fixes up the attributes. This happens in OnPreActivate,
                // while the control refresh happens in OnPostActivate.
                Page1ControlModel.FixUpFieldLinkAttributes();
                }
            }

        /// <summary>
        /// This method is called after the form is activated.
        /// </summary>
        /// <param name="aboolforward">True if the state is forward, false if backward.</param>
        public override void OnPostActivate( bool aboolforward )
            {
            if( aboolforward )
                {
                // Backward navigation skips both refreshes, so the controls keep what they showed
                // before. Forward navigation reloads the type list and then every bound control.
                RefreshDatasetTypes();
                RefreshBoundControls();
                }
            }

        #endregion

        #region Properties

        public IList ExternalTableLinks
            {
            get
                {
                // A null field means the next read clones the model's list again.
                // RefreshTableLinks(true) sets it to null so that a changed source is picked up.
                if (m_externalTableLinks == null)
                    {
                    m_externalTableLinks = (IList)Page1ControlModel.ExternalDatabaseLink.ExternalTableLinks.Clone();
                    }
                return m_externalTableLinks;
                }
            set
                {
                // Replaces the cached list. The combo box only sees the new list the next time
                // RefreshTableLinks binds it.
                m_externalTableLinks = value;
                }
            }

        private PipeBreakImportWizardPage1ControlModel Page1ControlModel
            {
            get
                {
                // The as-cast gives null for any other model type. Every member here dereferences
                // the result, so the control expects a PipeBreakImportWizardPage1ControlModel.
                return WizardPageControlModel as PipeBreakImportWizardPage1ControlModel;
                }
            }

        #endregion

        #region WizardPageControlBase Overrides
        /// <summary>
        /// Called from LoadWizardPageControl. Typically, this method should be used to
        /// initialize <see cref="Control.Text"/> values for controls.
        /// </summary>
        protected override void InitializeText()
            {
            // Each text is looked up in TextManager by the control's Name, so renaming a control
            // also needs a matching text key.
            labelDatabasePath.Text = TextManager.Current[ labelDatabasePath.Name ];
            labelDatabaseType.Text = TextManager.Current[ labelDatabaseType.Name ];
            labelTableLinks.Text = TextManager.Current[ labelTableLinks.Name ];
            buttonBrowse.Text = TextManager.Current[ buttonBrowse.Name ];
            checkBoxPreview.Text = TextManager.Current[ checkBoxPreview.Name ];
            checkBoxWhere.Text = TextManager.Current[ checkBoxWhere.Name ];
            }

        protected override void RefreshBoundControls()
            {
            // The order matters. RefreshTableLinks restores the combo selection, which through its
            // handler sets the model's ExternalTableLink. The two WHERE refreshes that follow read
            // that link.
            RefreshDatabasePath();
            RefreshTableLinks();
            RefreshUseWhere();
            RefreshWhereClause();
            }

        /// <summary>
        /// Called from LoadWizardPageControl. Typically, this method should be used to
        /// initialize font related properties such as <see cref="Control.Font"/>,
        /// <see cref="Control.Size"/>, and <see cref="Control.Location"/> values for controls.
        /// </summary>
        protected override void InitializeVisually()
            {
            ImageList lstoRefreshImageList = new ImageList();
            // The list holds only this icon, so ImageIndex 0 below selects it.
            lstoRefreshImageList.Images.Add( (Icon)GraphicResourceManager.Current[ "refresh" ] );
            buttonRefresh.ImageList = lstoRefreshImageList;
            buttonRefresh.ImageIndex = 0;
            }

        #endregion

        #region Control methods
        //////////////////////////////////////////////////////////////////////
        private int GetIndexOfDatabaseType( IExternalDatabaseType exdbtype )
            {
            // Types are matched by ID, not by reference. When nothing matches, 0 is returned, so
            // the first listed type gets selected. For example, if the model's type has the same
            // ID as the third item, the result is 2.
            Int32 lintIndex = 0;
            foreach ( IExternalDatabaseType itemexdbtype in comboBoxDatabaseType.Items)
                {
                if( itemexdbtype.ID == exdbtype.ID )
                    return lintIndex;
                lintIndex++;
                }
            return 0;
            }

        //////////////////////////////////////////////////////////////////////
        private int GetIndexOfTableLink(IExternalTableLink tableLink)
            {
            // A null link returns 0 when the combo has items and -1 when it is empty. Otherwise
            // labels are compared and the first match wins. For example, with items labelled
            // "Pipes" and "Breaks" and a link labelled "Breaks", the result is 1; no matching
            // label gives -1.
            var index = 0;
            if (tableLink == null && comboBoxTableLinks.Items.Count > 0)
                return 0;
            if (tableLink == null && comboBoxTableLinks.Items.Count == 0)
                return -1;

            foreach ( IExternalTableLink itemTableLink in comboBoxTableLinks.Items)
                {
                if(itemTableLink.Label == tableLink.Label)
                    return index;

                ++index;
                }

            return -1;
            }

        //////////////////////////////////////////////////////////////////////
        private void RefreshTableLinks()
            {
            // The parameterless form always discards the cached list, so the next bind clones it
            // fresh.
            RefreshTableLinks(true);
            }

        //////////////////////////////////////////////////////////////////////
        private void RefreshTableLinks(bool resetExternalTableLinks)
            {
            if (resetExternalTableLinks)
                {
                // The cached clone is emptied before it is dropped. Setting the field to null
                // makes the getter below clone the model's list again.
                if (m_externalTableLinks != null)
                    m_externalTableLinks.Clear();

                m_externalTableLinks = null;
                }


            // The handler is detached while the data source is reset and rebound, because binding
            // changes SelectedIndex. It is reattached before the selection is restored, so the
            // restore does run the handler.
            comboBoxTableLinks.SelectedIndexChanged -= new EventHandler(comboBoxTableLinks_SelectedIndexChanged);
            comboBoxTableLinks.DataSource = null;
            comboBoxTableLinks.BeginUpdate();

            try
                {
                comboBoxTableLinks.DataSource = ExternalTableLinks;
                comboBoxTableLinks.DisplayMember = "Label";
                }
            finally
                {
                comboBoxTableLinks.EndUpdate();
                comboBoxTableLinks.SelectedIndexChanged += new EventHandler(comboBoxTableLinks_SelectedIndexChanged);

                // The model's table link is restored by label. When the model has no link and the
                // list is not empty, this returns 0, so the first table is selected automatically.
                int selectedTableIndex = GetIndexOfTableLink(Page1ControlModel.ExternalTableLink);
                if (selectedTableIndex > -1)
                {
                    // Setting SelectedIndex to the value it already has raises no
                    // SelectedIndexChanged. Passing through -1 forces the event, so the handler
                    // still resets IsSelected, the model link and the dependent controls.
                    if (comboBoxTableLinks.SelectedIndex == selectedTableIndex)
                        comboBoxTableLinks.SelectedIndex = -1;
                    comboBoxTableLinks.SelectedIndex = selectedTableIndex;
                }
                }
            }

        //////////////////////////////////////////////////////////////////////
        private void RefreshDatabasePath()
            {
            // The path box is read-only, so it only changes through the model and this refresh.
            textBoxDatabasePath.Text = Page1ControlModel.ExternalDatabaseLink.ExternalDataSource;
            }

        //////////////////////////////////////////////////////////////////////
        private void HandleDatasourceChanged()
            {
            // The wait cursor is always put back to the default in the finally block, even if a
            // refresh throws.
            Cursor = Cursors.WaitCursor;

            try
                {
                RefreshDatabasePath();

                // The model link is cleared first, so GetIndexOfTableLink gets null and selects
                // the new list's first table, index 0. Through the handler, that sets the model
                // link again.
                Page1ControlModel.ExternalTableLink = null;
                RefreshTableLinks();

                // Before we have a selected table, let's FixUp our externaltablelinks if the source has been changed
                foreach (IExternalTableLink ltablelink in ExternalTableLinks)
                    {
                    // Selected links that are not valid are deselected. Valid ones get their field
                    // attributes fixed up against the project's domain data set and the sync key
                    // field.
                    if (ltablelink.IsSelected)
                        {
                        if (!ltablelink.IsValid)
                            {
                            ltablelink.IsSelected = false;
                            }
                        else
                            {
                            ltablelink.FixUpFieldLinkAttributes( Page1ControlModel.AssignedProject.DomainDataSet,
                                Page1ControlModel.ExternalDatabaseLink.SyncOptions.InternalKeyField );
                            }
                        }
                    }

                // A second full refresh shows the state after the fix-ups. It rebinds a fresh
                // clone and reselects the model's table by label.
                RefreshBoundControls();
                }
            finally
                {
                Cursor = Cursors.Default;
                }
            }

        //////////////////////////////////////////////////////////////////////
        private void RefreshDatasetTypes()
            {
            // Which types are offered depends on the helper object the model supplies.
            ArrayList availableTypes = PbExternalDatabaseLibrary.AvailableExternalDatabaseTypes( 
                Page1ControlModel.ArcGISHelper);

            comboBoxDatabaseType.BeginUpdate();
            comboBoxDatabaseType.DataSource = availableTypes;
            comboBoxDatabaseType.DisplayMember = "Label";
            comboBoxDatabaseType.EndUpdate();

            // Selecting the index here raises SelectedIndexChanged, but the type handler ignores
            // it because the combo box does not have focus.
            comboBoxDatabaseType.SelectedIndex = GetIndexOfDatabaseType( Page1ControlModel.ExternalDatabaseLink.ExternalDatabaseType );
            }

        //////////////////////////////////////////////////////////////////////
        private void RefreshDataGridPreview()
            {
            // Both the global Cursor.Current and this control's Cursor show the wait cursor, and
            // so does the table combo box. All three are restored in the finally block.
            Cursor.Current = Cursors.WaitCursor;
            Cursor = Cursors.WaitCursor;

            try
                {
                comboBoxTableLinks.Cursor = Cursors.WaitCursor;
                // The grid is cleared on every call, so unchecking the preview box or losing the
                // table leaves the grid empty.
                checkBoxPreview.Enabled = ( Page1ControlModel.ExternalTableLink != null );
                dataGridPreview.DataSource = null;
                dataGridPreview.Refresh();

                // Rows are loaded only when the preview is checked and a valid table link is
                // chosen.
                if (checkBoxPreview.Checked && Page1ControlModel.ExternalTableLink != null && Page1ControlModel.ExternalTableLink.IsValid)
                    {
                    // Pending messages are processed so the cleared grid and the wait cursor
                    // repaint before GetDataView runs.
                    System.Windows.Forms.Application.DoEvents();
                    Cursor = Cursors.WaitCursor;

                    DataView dataView = Page1ControlModel.ExternalDatabaseLink.GetDataView( Page1ControlModel.ExternalTableLink );
                    dataGridPreview.DataSource = dataView;

                    // Column widths are sized from the loaded view's underlying table.
                    ModelBuilderFormLibrary.UpdateDataGridColumnWidths(dataGridPreview, dataView.Table);
                    dataGridPreview.Refresh();
                    }
                }

            catch (Exception exception)
                {
                // Any failure is shown as a warning and not rethrown. If the failure happens
                // before the view is assigned, the grid stays empty.
                MessageBoxLibrary.ShowWarning( exception.Message, TextManager.Current[ "MBName" ] );
                }

            finally
                {
                comboBoxTableLinks.Cursor = Cursors.Default;
                Cursor = Cursors.Default;
                Cursor.Current = Cursors.Default;
                }
            }

        //////////////////////////////////////////////////////////////////////
        private void RefreshWhereClause()
        {
            // The WHERE text box is editable only when a table is chosen and it uses its WHERE
            // clause. Setting Text raises TextChanged, which writes the same value back to the
            // link, or returns early when there is no link.
            textBoxWhere.Enabled = (Page1ControlModel.ExternalTableLink != null) && Page1ControlModel.ExternalTableLink.UseWhereClause;
            textBoxWhere.Text = ( Page1ControlModel.ExternalTableLink != null) ? Page1ControlModel.ExternalTableLink.WhereClause : string.Empty;

            // Refreshing the preview needs a chosen table.
            buttonRefresh.Enabled = ( Page1ControlModel.ExternalTableLink != null );
        }

        //////////////////////////////////////////////////////////////////////
        private void RefreshUseWhere()
        {
            checkBoxWhere.Enabled = ( Page1ControlModel.ExternalTableLink != null );
            // Changing Checked raises CheckedChanged. That handler writes UseWhereClause back to
            // the link and refreshes the WHERE text box.
            checkBoxWhere.Checked = ( Page1ControlModel.ExternalTableLink != null ) && Page1ControlModel.ExternalTableLink.UseWhereClause;
        }
        #endregion

        #region Event handlers
        //////////////////////////////////////////////////////////////////////
        private void comboBoxDatabaseType_SelectedIndexChanged( object sender, EventArgs e )
            {
            // Don't react to SelectedIndex changes to do something programmatically
            if (!((ComboBox)sender).Focused)
                return;

            // The selected type is cast straight to IExternalDatabaseType; the combo box is bound
            // to the library's type list.
            IExternalDatabaseType newdbtype = (IExternalDatabaseType)
                comboBoxDatabaseType.SelectedItem;

            // The source is cleared on every user pick, even when the type does not change.
            Page1ControlModel.ExternalDatabaseLink.ExternalDataSource = string.Empty;

            // Only a change of type ID stores the new type and runs the full reset of path, tables
            // and bound controls.
            if( Page1ControlModel.ExternalDatabaseLink.ExternalDatabaseType.ID != newdbtype.ID )
                {
                Page1ControlModel.ExternalDatabaseLink.ExternalDatabaseType = newdbtype;
                HandleDatasourceChanged();
                }
            }

        //////////////////////////////////////////////////////////////////////
        private void comboBoxTableLinks_SelectedIndexChanged( object sender, EventArgs e )
            {
            // An index of -1 is ignored. It occurs during the forced reselection in
            // RefreshTableLinks.
            int index = comboBoxTableLinks.SelectedIndex;
            if (index > -1)
                {
                // Unselect all prior
                foreach( IExternalTableLink externaltablelink in ExternalTableLinks )
                    externaltablelink.IsSelected = false;

                // The index fits ExternalTableLinks because the combo box is bound to that same
                // list. Clearing every link first leaves exactly this one with IsSelected set.
                Page1ControlModel.ExternalTableLink = (IExternalTableLink)ExternalTableLinks[index];
                Page1ControlModel.ExternalTableLink.IsSelected = true;

                RefreshDatabasePath();
                RefreshUseWhere();
                RefreshWhereClause();
                // The preview is refreshed last, after the path and WHERE controls show the new
                // table.
                RefreshDataGridPreview();
                }
            }

        //////////////////////////////////////////////////////////////////////
        private void buttonBrowse_Click( object sender, EventArgs e)
            {
            IExternalDatabaseType extDbType = Page1ControlModel.ExternalDatabaseLink.ExternalDatabaseType;
            // The file proxy is cleared before browsing, so the browse starts without one.
            Page1ControlModel.ExternalDatabaseLink.FileProxyObject = null;

            // The source is only reset and reloaded when BrowseForDataSource returns true.
            if (extDbType.BrowseForDataSource(Page1ControlModel.ExternalDatabaseLink, false))
            {
                //Now call this to allow the TableSource to read new data source properties
                HandleDatasourceChanged();

                // This checks the model's own table-link list, not the cached clone. The message
                // is informational, and the user stays on the page.
                if (Page1ControlModel.ExternalDatabaseLink.ExternalTableLinks.Count == 0)
                    {
                    MessageBoxLibrary.ShowInfo(this,
                        TextManager.Current["PBPage1WarningEmptyDataSource"],
                        TextManager.Current["PipeBreakImport"]);
                    }
                }
            }

        //////////////////////////////////////////////////////////////////////
        private void checkBoxPreview_CheckedChanged(object sender, EventArgs e)
            {
            // Toggling the box either loads the preview or leaves the grid cleared.
            RefreshDataGridPreview();
            }

        //////////////////////////////////////////////////////////////////////
        private void checkBoxWhere_CheckedChanged( object sender, EventArgs e )
            {
            // With no table chosen the box is only being cleared, and there is no link to set.
            if ( Page1ControlModel.ExternalTableLink != null )
                Page1ControlModel.ExternalTableLink.UseWhereClause = checkBoxWhere.Checked;

            // Refreshed after the flag is stored, so the WHERE text box's enabled state follows
            // the new value.
            RefreshWhereClause();
            }

        //////////////////////////////////////////////////////////////////////
        private void buttonRefresh_Click( object sender, EventArgs e )
            {
            // Rebuilds the preview from the model's current table link.
            RefreshDataGridPreview();
            }

        //////////////////////////////////////////////////////////////////////
        private void textBoxWhere_TextChanged( object sender, EventArgs e )
            {
            // With no table chosen, RefreshWhereClause still sets the text to empty, which raises
            // this event. Returning early avoids dereferencing a null link.
            if (Page1ControlModel.ExternalDatabaseLink == null || Page1ControlModel.ExternalTableLink == null)
                return;

            // Every edit is stored in the chosen link at once, with no separate commit step.
            Page1ControlModel.ExternalTableLink.WhereClause = textBoxWhere.Text;
            }
        #endregion

        #region Data Members and InitializeComponent()
        private IContainer components;

        private HelpProvider m_helpProvider;
        private Label labelDatabaseType;
        private CheckBox checkBoxPreview;
        private DataGrid dataGridPreview;
        private Panel panelPreview;
        private ContextMenu m_contextMenuTables;
        private MenuItem m_menuItemSelectAll;
        private MenuItem m_menuItemClearSelection;
        private Button buttonRefresh;
        private Label labelDatabasePath;
        private Panel panelRight;
        private TextBox textBoxWhere;
        private CheckBox checkBoxWhere;
        private ComboBox comboBoxDatabaseType;
        private TextBox textBoxDatabasePath;
        private Button buttonBrowse;
        private Label labelTableLinks;
        private ComboBox comboBoxTableLinks;

        /// <summary>
        /// The components container is disposed only when disposing is true; the base class is
        /// always called.
        /// </summary>
        protected override void Dispose( bool disposing )
            {
            if (disposing)
                {
                if (components != null)
                    components.Dispose();
                }
            base.Dispose( disposing );
            }

        /// <summary>
        /// Initializes the component.
        /// </summary>
        private void InitializeComponent()
            {
            labelDatabaseType = new Label();
            checkBoxPreview = new CheckBox();
            dataGridPreview = new DataGrid();
            panelPreview = new Panel();
            m_contextMenuTables = new ContextMenu();
            m_menuItemSelectAll = new MenuItem();
            m_menuItemClearSelection = new MenuItem();
            buttonRefresh = new Button();
            labelDatabasePath = new Label();
            panelRight = new Panel();
            textBoxWhere = new TextBox();
            checkBoxWhere = new CheckBox();
            comboBoxDatabaseType = new ComboBox();
            textBoxDatabasePath = new TextBox();
            buttonBrowse = new Button();
            labelTableLinks = new Label();
            m_helpProvider = new HelpProvider();
            comboBoxTableLinks = new ComboBox();
            ( (ISupportInitialize)( dataGridPreview ) ).BeginInit();
            panelPreview.SuspendLayout();
            panelRight.SuspendLayout();
            SuspendLayout();
            // 
            // labelDatabaseType
            // 
            labelDatabaseType.ImeMode = ImeMode.NoControl;
            labelDatabaseType.Location = new Point( 1, 3 );
            labelDatabaseType.Name = "labelDatabaseType";
            m_helpProvider.SetShowHelp( labelDatabaseType, false );
            labelDatabaseType.Size = new Size( 272, 16 );
            labelDatabaseType.TabIndex = 6;
            labelDatabaseType.Text = "Select a Data Source type:";
            labelDatabaseType.TextAlign = ContentAlignment.MiddleLeft;
            // 
            // checkBoxPreview
            // 
            checkBoxPreview.Enabled = false;
            checkBoxPreview.FlatStyle = FlatStyle.System;
            checkBoxPreview.ImeMode = ImeMode.NoControl;
            checkBoxPreview.Location = new Point( 3, -1 );
            checkBoxPreview.Name = "checkBoxPreview";
            m_helpProvider.SetShowHelp( checkBoxPreview, false );
            checkBoxPreview.Size = new Size( 107, 23 );
            checkBoxPreview.TabIndex = 4;
            checkBoxPreview.Text = "Show Preview";
            checkBoxPreview.CheckedChanged += new EventHandler( checkBoxPreview_CheckedChanged );
            // 
            // dataGridPreview
            // 
            dataGridPreview.Anchor = ( (AnchorStyles)( ( ( ( AnchorStyles.Top | AnchorStyles.Bottom )
                        | AnchorStyles.Left )
                        | AnchorStyles.Right ) ) );
            dataGridPreview.CaptionVisible = false;
            dataGridPreview.DataMember = "";
            dataGridPreview.HeaderForeColor = SystemColors.ControlText;
            dataGridPreview.Location = new Point( 0, 28 );
            dataGridPreview.Name = "dataGridPreview";
            dataGridPreview.ReadOnly = true;
            m_helpProvider.SetShowHelp( dataGridPreview, false );
            dataGridPreview.Size = new Size( 524, 180 );
            dataGridPreview.TabIndex = 5;
            // 
            // panelPreview
            // 
            panelPreview.Anchor = ( (AnchorStyles)( ( ( ( AnchorStyles.Top | AnchorStyles.Bottom )
                        | AnchorStyles.Left )
                        | AnchorStyles.Right ) ) );
            panelPreview.Controls.Add( checkBoxPreview );
            panelPreview.Controls.Add( dataGridPreview );
            panelPreview.Location = new Point( 0, 32 );
            panelPreview.Name = "panelPreview";
            m_helpProvider.SetShowHelp( panelPreview, false );
            panelPreview.Size = new Size( 524, 208 );
            panelPreview.TabIndex = 3;
            // 
            // m_contextMenuTables
            // 
            m_contextMenuTables.MenuItems.AddRange( new MenuItem[] {
            m_menuItemSelectAll,
            m_menuItemClearSelection} );
            // 
            // m_menuItemSelectAll
            // 
            m_menuItemSelectAll.Index = 0;
            m_menuItemSelectAll.Text = "Select &All";
            // 
            // m_menuItemClearSelection
            // 
            m_menuItemClearSelection.Index = 1;
            m_menuItemClearSelection.Text = "&Clear Selection";
            // 
            // buttonRefresh
            // 
            buttonRefresh.Anchor = ( (AnchorStyles)( ( AnchorStyles.Top | AnchorStyles.Right ) ) );
            buttonRefresh.Enabled = false;
            buttonRefresh.ImeMode = ImeMode.NoControl;
            buttonRefresh.Location = new Point( 496, 3 );
            buttonRefresh.Name = "buttonRefresh";
            m_helpProvider.SetShowHelp( buttonRefresh, true );
            buttonRefresh.Size = new Size( 25, 23 );
            buttonRefresh.TabIndex = 3;
            buttonRefresh.UseVisualStyleBackColor = true;
            buttonRefresh.Click += new EventHandler( buttonRefresh_Click );
            // 
            // labelDatabasePath
            // 
            labelDatabasePath.ImeMode = ImeMode.NoControl;
            labelDatabasePath.Location = new Point( 1, 45 );
            labelDatabasePath.Name = "labelDatabasePath";
            m_helpProvider.SetShowHelp( labelDatabasePath, false );
            labelDatabasePath.Size = new Size( 270, 20 );
            labelDatabasePath.TabIndex = 8;
            labelDatabasePath.Text = "Select your Data Source:";
            labelDatabasePath.TextAlign = ContentAlignment.MiddleLeft;
            // 
            // panelRight
            // 
            panelRight.Anchor = ( (AnchorStyles)( ( ( ( AnchorStyles.Top | AnchorStyles.Bottom )
                        | AnchorStyles.Left )
                        | AnchorStyles.Right ) ) );
            panelRight.Controls.Add( buttonRefresh );
            panelRight.Controls.Add( panelPreview );
            panelRight.Controls.Add( textBoxWhere );
            panelRight.Controls.Add( checkBoxWhere );
            panelRight.Location = new Point( 6, 138 );
            panelRight.Name = "panelRight";
            m_helpProvider.SetShowHelp( panelRight, false );
            panelRight.Size = new Size( 524, 238 );
            panelRight.TabIndex = 1;
            // 
            // textBoxWhere
            // 
            textBoxWhere.Anchor = ( (AnchorStyles)( ( ( AnchorStyles.Top | AnchorStyles.Left )
                        | AnchorStyles.Right ) ) );
            textBoxWhere.Enabled = false;
            textBoxWhere.Location = new Point( 80, 5 );
            textBoxWhere.Name = "textBoxWhere";
            m_helpProvider.SetShowHelp( textBoxWhere, false );
            textBoxWhere.Size = new Size( 410, 20 );
            textBoxWhere.TabIndex = 2;
            textBoxWhere.TextChanged += new EventHandler( textBoxWhere_TextChanged );
            // 
            // checkBoxWhere
            // 
            checkBoxWhere.Enabled = false;
            checkBoxWhere.FlatStyle = FlatStyle.System;
            checkBoxWhere.ImeMode = ImeMode.NoControl;
            checkBoxWhere.Location = new Point( 3, 5 );
            checkBoxWhere.Name = "checkBoxWhere";
            m_helpProvider.SetShowHelp( checkBoxWhere, false );
            checkBoxWhere.Size = new Size( 74, 21 );
            checkBoxWhere.TabIndex = 1;
            checkBoxWhere.Text = "WHERE:";
            checkBoxWhere.CheckedChanged += new EventHandler( checkBoxWhere_CheckedChanged );
            // 
            // comboBoxDatabaseType
            // 
            comboBoxDatabaseType.DropDownStyle = ComboBoxStyle.DropDownList;
            comboBoxDatabaseType.ItemHeight = 13;
            comboBoxDatabaseType.Location = new Point( 6, 20 );
            comboBoxDatabaseType.Name = "comboBoxDatabaseType";
            m_helpProvider.SetShowHelp( comboBoxDatabaseType, false );
            comboBoxDatabaseType.Size = new Size( 268, 21 );
            comboBoxDatabaseType.TabIndex = 5;
            comboBoxDatabaseType.SelectedIndexChanged += new EventHandler( comboBoxDatabaseType_SelectedIndexChanged );
            // 
            // textBoxDatabasePath
            // 
            textBoxDatabasePath.Anchor = ( (AnchorStyles)( ( ( AnchorStyles.Top | AnchorStyles.Left )
                        | AnchorStyles.Right ) ) );
            textBoxDatabasePath.BackColor = SystemColors.Control;
            textBoxDatabasePath.Location = new Point( 6, 66 );
            textBoxDatabasePath.Name = "textBoxDatabasePath";
            textBoxDatabasePath.ReadOnly = true;
            m_helpProvider.SetShowHelp( textBoxDatabasePath, false );
            textBoxDatabasePath.Size = new Size( 456, 20 );
            textBoxDatabasePath.TabIndex = 7;
            // 
            // buttonBrowse
            // 
            buttonBrowse.Anchor = ( (AnchorStyles)( ( AnchorStyles.Top | AnchorStyles.Right ) ) );
            buttonBrowse.FlatStyle = FlatStyle.System;
            buttonBrowse.ImeMode = ImeMode.NoControl;
            buttonBrowse.Location = new Point( 465, 65 );
            buttonBrowse.Name = "buttonBrowse";
            m_helpProvider.SetShowHelp( buttonBrowse, false );
            buttonBrowse.Size = new Size( 62, 23 );
            buttonBrowse.TabIndex = 9;
            buttonBrowse.Text = "&Browse...";
            buttonBrowse.Click += new EventHandler( buttonBrowse_Click );
            // 
            // labelTableLinks
            // 
            labelTableLinks.ImeMode = ImeMode.NoControl;
            labelTableLinks.Location = new Point( 3, 89 );
            labelTableLinks.Name = "labelTableLinks";
            m_helpProvider.SetShowHelp( labelTableLinks, false );
            labelTableLinks.Size = new Size( 281, 16 );
            labelTableLinks.TabIndex = 10;
            labelTableLinks.Text = "Choose the table you would like to work with:";
            labelTableLinks.TextAlign = ContentAlignment.MiddleLeft;
            // 
            // comboBoxTableLinks
            // 
            comboBoxTableLinks.DropDownStyle = ComboBoxStyle.DropDownList;
            comboBoxTableLinks.ItemHeight = 13;
            comboBoxTableLinks.Location = new Point( 6, 111 );
            comboBoxTableLinks.Name = "comboBoxTableLinks";
            m_helpProvider.SetShowHelp( comboBoxTableLinks, false );
            comboBoxTableLinks.Size = new Size( 268, 21 );
            comboBoxTableLinks.TabIndex = 12;
            comboBoxTableLinks.SelectedIndexChanged += new EventHandler( comboBoxTableLinks_SelectedIndexChanged );
            // 
            // PipeBreakImportWizardPage1Control
            // 
            AutoScaleDimensions = new SizeF( 6F, 13F );
            AutoScaleMode = AutoScaleMode.Font;
            Controls.Add( panelRight );
            Controls.Add( comboBoxTableLinks );
            Controls.Add( labelDatabaseType );
            Controls.Add( labelDatabasePath );
            Controls.Add( comboBoxDatabaseType );
            Controls.Add( textBoxDatabasePath );
            Controls.Add( buttonBrowse );
            Controls.Add( labelTableLinks );
            Name = "PipeBreakImportPage1Control";
            Size = new Size( 530, 378 );
            ( (ISupportInitialize)( dataGridPreview ) ).EndInit();
            panelPreview.ResumeLayout( false );
            panelRight.ResumeLayout( false );
            panelRight.PerformLayout();
            ResumeLayout( false );
            PerformLayout();
            }

        #endregion


        }
    }
