/*
 * Runs the pipe break import wizard page where each selected external table is matched to a link
 * domain element type, given an external key field and an internal key field, and has its source
 * fields mapped to model attributes and units, with an optional data preview. Activating the page
 * forward clears the cached attribute rows and binds the single selected table link. Picking a
 * type in the flyout writes it into that link and then rebuilds the key combos, the field mappings
 * and the mapping list. The model's current table link, its current field link and the cached
 * attribute rows are shared by the handlers, which are detached during programmatic refreshes so
 * rebinding does not write back into the model. QueryDeactivate validates every selected table
 * before the wizard may leave.
 */
using System;
using System.ComponentModel;
using System.Data;
using System.Windows.Forms;
using System.Collections;
using System.Globalization;
using System.Collections.Generic;

using Syrofen.Domain;
using Syrofen.Domain.ModelingObjects;
using Syrofen.Framework;
using Syrofen.Framework.Application;
using Syrofen.Framework.Forms;
using Syrofen.Framework.Support;
using Syrofen.Framework.Windows.Forms;
using Syrofen.Framework.Windows.Forms.Application;
using Syrofen.Framework.Windows.Forms.Components;
using Syrofen.Framework.Windows.Forms.Forms.Components;
using Syrofen.Framework.Windows.Forms.Library;
using Syrofen.Mapping;
using Syrofen.Support.Core;
using Syrofen.Support.Library;
using Syrofen.Support.Support;
using Syrofen.Support.Units;
using Syrofen.ModelBuilder;
using Syrofen.ModelBuilder.Domain;
using Syrofen.ModelBuilder.Forms;
using Syrofen.ModelBuilder.Forms.Components;
using Syrofen.ModelBuilder.Forms.Support;
using Syrofen.ModelBuilder.Support;
using Syrofen.Water.PipeBreak.Application.Import;
using Syrofen.Water.PipeBreak.Support.Import;

namespace Syrofen.Water.PipeBreak.UserControls.Import
{
	#region Documentation
	/// <summary>
	/// Summary description for PipeBreakImportWizardPage3Control.
	/// </summary>
	#endregion
	public class PipeBreakImportWizardPage3Control : WizardPageControlBase
	{
		#region Constructors
		public PipeBreakImportWizardPage3Control() : base()
	#endregion
		{
			 InitializeComponent();
		}
		/// <summary>
		/// Checks each selected table link in turn and stops at the first problem. It switches to
		/// the Settings tab, focuses the control to fix, shows a warning and returns false so the
		/// wizard stays on this page. The model's PostDeactivate runs only when every table passes.
		/// </summary>
		public override bool QueryDeactivate()
		{
			foreach (IExternalTableLink atable in Page3ControlModel.ExternalDatabaseLink.ExternalTableLinksSelected)
			{
				Control invalidControl = null;
				string invalidMessage = string.Empty;

				// Repairs a link table's element type before the none check, so the check judges
				// the repaired value.
				EnsureElementTypeIsValid(atable);

				if (atable.IsNoneElementType())
				{
					invalidControl = filteredComboboxFlyout;
					invalidMessage = TextManager.Current["MBUnspecifiedTableType"];
				}
				else if (HmExternalDatabaseLibrary.IsNoneField(atable.KeyField))
				{
					invalidControl = comboBoxKeyField;
					invalidMessage = TextManager.Current["MBUnspecifiedKeyField"];
				}
				
				// A non-null control doubles as the failure flag; because of the else-if, a
				// missing element type is reported before a missing key field.
				if (invalidControl != null)
				{
					m_tabControl.SelectedTab = m_tabPageSettings;
					invalidControl.Focus();
					MessageBoxLibrary.ShowWarning(this, 
						invalidMessage, 
						TextManager.Current["PipeBreakImport"]);

					return false;
				}

                // When the database-wide sync key is Label or GIS IDs,
                // RefreshComboBoxInternalKeyField pins the internal key, so this per-table check
                // applies only to Default-manager simple tables using a custom sync key; such a
                // table must have its own key that is neither of those two.
                if (atable.ManagerType == ManagerType.Default && atable.TableDataType == TableDataType.Simple &&
                  Page3ControlModel.ExternalDatabaseLink.SyncOptions.InternalKeyField != "Label" && 
                  Page3ControlModel.ExternalDatabaseLink.SyncOptions.InternalKeyField != "HMIModelingElementGISIDs")
				{
					if (atable.InternalKeyField == null || 
					  atable.InternalKeyField.Name == "Label" || 
					  atable.InternalKeyField.Name == "HMIModelingElementGISIDs")
					{
						m_tabControl.SelectedTab = m_tabPageSettings;
						comboBoxInternalKeyField.Focus();
						MessageBoxLibrary.ShowWarning(this, 
							TextManager.Current["MBUnspecifiedInternalKey"], 
							TextManager.Current["PipeBreakImport"]);

						return false;
					}
				}
			}

			Page3ControlModel.PostDeactivate();
			return true;
		}
		#region Documentation
		/// <summary>
		/// Method to be called in response to entering the Property Page
		/// .
		/// </summary>
		#endregion
		public override void OnPreActivate(bool aboolforward)
		{
			// Moving forward discards the attribute row cache so GetAvailableAttributeRows
			// rebuilds it from the model; moving back keeps the rows already built.
			if (aboolforward)
			{
				AvailableAttributes = null;
			}
		}
		#region Documentation
		/// <summary>
		/// Method to be called in response to entering the Property Page
		/// .
		/// </summary>
		#endregion
		public override void OnPostActivate(bool aboolforward)
		{
			if (aboolforward)
			{
                // Only with exactly one selected table is it made the current link and the
                // settings and preview rebuilt; otherwise the model's ExternalTableLink is left as
                // it was.
                if(Page3ControlModel.ExternalDatabaseLink.ExternalTableLinksSelected.Count == 1) 
				{
                    Page3ControlModel.ExternalTableLink = (IExternalTableLink)Page3ControlModel.ExternalDatabaseLink.ExternalTableLinksSelected[0];

                    UpdateSettingsPage();
                    UpdatePreviewPage();
				}

                // The -1 then 0 sequence can only reach
                // filteredComboboxFlyout_SelectedIndexChanged once RefreshFilteredComboBoxFlyout
                // has attached it; the designer code does not wire that handler, and the refresh
                // runs only in the single-table branch above.
                InitializeFlyout();
                // This forces an actual change event even though the index is the same.
                filteredComboboxFlyout.SelectedIndex = -1;
				filteredComboboxFlyout.SelectedIndex = 0;
				// Restores the model's format; when the index actually changes, the format handler
				// runs, writes it back and rebuilds the mapping table.
				comboBoxTableFormat.SelectedIndex = Page3ControlModel.TableFormat;
			}
		}
		/// <summary>
		/// Fills the format combo with two entries whose Value is the integer of a TableFormatType.
		/// The handler is detached while the data source and index 0 are set, so binding neither
		/// pushes a format into the model nor rebuilds the mapping table before a table type is
		/// selected. DisplayMember and ValueMember are set before DataSource so the bound items
		/// show their keys at once.
		/// </summary>
		protected override void InitializeBindings()
		{
			IList tableFormats = new ArrayList();

            tableFormats.Add(new DictionaryEntryEx(TextManager.Current["Tableformat_PipeBreakTable"], (int)TableFormatType.PipeBreakTable));	
            tableFormats.Add(new DictionaryEntryEx(TextManager.Current["TableFormat_PipeBreakHistory"], (int)TableFormatType.PipeBreakHistory));

			this.comboBoxTableFormat.SelectedIndexChanged -= 
										new EventHandler(comboBoxTableFormat_SelectedIndexChanged);

			comboBoxTableFormat.DisplayMember = "Key";
			comboBoxTableFormat.ValueMember = "Value";
			comboBoxTableFormat.DataSource = tableFormats;
			comboBoxTableFormat.SelectedIndex = 0;

			this.comboBoxTableFormat.SelectedIndexChanged += 
										new EventHandler(comboBoxTableFormat_SelectedIndexChanged);
		}
		/// <summary>
		/// Clears and refills the flyout with the link domain element types under one parent entry.
		/// If the list is empty, no parent is added and the flyout has nothing to select. The label
		/// is reset on every call.
		/// </summary>
		private void InitializeFlyout()
		{
			filteredComboboxFlyout.Clear();
            ArrayList domainTypes = GetAvailableTableTypes(TableTypes.Domain);
            if(domainTypes.Count > 0) {
                object parent = filteredComboboxFlyout.AddParentMenuItem(TextManager.Current["hm.DomainElements"]);
                filteredComboboxFlyout.AddMenuItems(
                  (IArrayListRow[])domainTypes.ToArray(typeof(IArrayListRow)), parent);
            }
            filteredComboboxFlyout.Label = TextManager.Current["hm.Page3TableTypeLabel"];
		}

		private void UpdateSettingsPage()
		{
			RefreshFilteredComboBoxFlyout();
            UpdateAttributeMappingTable();
		}
		private void UpdatePreviewPage()
		{
            RefreshDataGridPreview();
		}

		/// <summary>
		/// The grid is cleared first, so an unchecked box or a missing table link leaves it empty.
		/// An exception is shown as a warning instead of propagating, and the cursors are restored
		/// after the try block whether or not it failed.
		/// </summary>
		private void RefreshDataGridPreview() {
            dataGridPreview.DataSource = null;
            if (checkBoxPreview.Checked && Page3ControlModel.ExternalTableLink != null) {
                this.Cursor = Cursors.WaitCursor;
                Cursor.Current = Cursors.WaitCursor;
                try {
                    DataView aview = Page3ControlModel.ExternalDatabaseLink.GetDataView(Page3ControlModel.ExternalTableLink);
                    dataGridPreview.DataSource = aview;
                    ModelBuilderFormLibrary.UpdateDataGridColumnWidths(dataGridPreview, aview.Table);
                } catch (Exception e) {
                    MessageBoxLibrary.ShowWarning(this, e.Message, TextManager.Current["PipeBreakImport"]);
                }
                this.Cursor = Cursors.Default;
                Cursor.Current = Cursors.Default;
            }
        }
		/// <summary>
		/// Index -1 comes from the reset in OnPostActivate and is ignored. The selected row's
		/// element type and data type are copied into the current table link; for a collection type
		/// the row's value is cast to CollectionTableTypeRecord to take its collection field. The
		/// mapping helpers that follow all read the flyout's selection, which is why they run only
		/// after the link is updated and only when the type is not none.
		/// </summary>
		private void filteredComboboxFlyout_SelectedIndexChanged(object sender, EventArgs e) 
		{
			ComboBox acombobox = (ComboBox)sender;
			if (acombobox.SelectedIndex == -1) 
			{
				return;
			}
			HmTableTypeArrayListRow selectedItem = (HmTableTypeArrayListRow)filteredComboboxFlyout.SelectedItem;

			Page3ControlModel.ExternalTableLink.ElementType = selectedItem.TableTypeValue.ElementType;
			Page3ControlModel.ExternalTableLink.TableDataType = selectedItem.TableTypeValue.TableDataType;
            if(selectedItem.TableTypeValue.TableDataType == TableDataType.Collection) {
                Page3ControlModel.ExternalTableLink.ElementTypeDefinition.CollectionField = ((CollectionTableTypeRecord)selectedItem.Value).CollectionField;
            }

			UpdateSettingsPageVisibility();

			if (Page3ControlModel.ExternalTableLink.IsNoneElementType() == false)
			{
				UpdateAttributeMappingFields();
                FixupAttributeMappings();
				UpdateAttributeMappingTable();
			}
		}
		/// <summary>
		/// The handler is detached so refilling the flyout and selecting index 0 do not overwrite
		/// the table link's element type. The element type is repaired first. The flyout then shows
		/// index 0 without reading the link's type. Reattaching here is the only place this handler
		/// is hooked up, and the -= before += keeps it attached once.
		/// </summary>
		private void RefreshFilteredComboBoxFlyout()
		{
			filteredComboboxFlyout.SelectionChangedEvent -= 
									new EventHandler(filteredComboboxFlyout_SelectedIndexChanged);
			EnsureElementTypeIsValid(Page3ControlModel.ExternalTableLink);
			InitializeFlyout();
			filteredComboboxFlyout.SelectedIndex = 0;
			filteredComboboxFlyout.SelectionChangedEvent += 
									new EventHandler(filteredComboboxFlyout_SelectedIndexChanged);
		}
		/// <summary>
		/// The mapping panel is hidden while the element type is none; any exception, such as a
		/// null current table link, is swallowed and leaves visibility unchanged.
		/// </summary>
		private void UpdateSettingsPageVisibility()
		{
			try
			{
				m_panelAttributeMappings.Visible = !Page3ControlModel.ExternalTableLink.IsNoneElementType();
			}
			catch {}
		}

		private void UpdateAttributeMappingFields()
		{
			RefreshComboBoxKeyField();
			RefreshComboBoxInternalKeyField();
		}
		/// <summary>
		/// The internal key combo is shown only for simple table types. With a Label or GIS IDs
		/// sync key, the combo is disabled and the link's key is forced to the single row
		/// GetAvailableInternalKeyRows builds for that case. With a custom sync key, a Label or GIS
		/// IDs key left on the link is cleared. Tag is set to true during binding so
		/// comboBoxInternalKeyField_SelectedIndexChanged ignores the intermediate selections;
		/// finally clears it even when binding throws.
		/// </summary>
		private void RefreshComboBoxInternalKeyField()
		{
			HmTableTypeArrayListRow tableTypeRow = ((HmTableTypeArrayListRow)filteredComboboxFlyout.SelectedItem);
			TableTypeRecordBase typeRecord = tableTypeRow.TableTypeValue;
			bool elementsEnabled = typeRecord.TableDataType == TableDataType.Simple;

			this.comboBoxInternalKeyField.Visible = elementsEnabled;
			if (elementsEnabled == false) return;

			IField internalKeyField = Page3ControlModel.ExternalTableLink.InternalKeyField;
			ArrayList arows = GetAvailableInternalKeyRows();
			bool isInternalKeySelectable = true;

            if(Page3ControlModel.ExternalDatabaseLink.SyncOptions.InternalKeyField == "Label" ||
              Page3ControlModel.ExternalDatabaseLink.SyncOptions.InternalKeyField == "HMIModelingElementGISIDs") {
                isInternalKeySelectable = false;
                if (internalKeyField == null || internalKeyField.Name != Page3ControlModel.ExternalDatabaseLink.SyncOptions.InternalKeyField) {
                    // The chained assignment keeps the local in step with the link, so the index
                    // lookup below finds the forced field.
                    Page3ControlModel.ExternalTableLink.InternalKeyField = internalKeyField = (IField)((HmArrayListRow)arows[0]).Value;
                }
            }
            else if (internalKeyField != null)
            {
			    if (internalKeyField.Name == "Label" || internalKeyField.Name == "HMIModelingElementGISIDs")
			    {
				    Page3ControlModel.ExternalTableLink.InternalKeyField = internalKeyField = null;
			    }
            }

			comboBoxInternalKeyField.BeginUpdate();
			comboBoxInternalKeyField.Tag = true;
			try
			{
				comboBoxInternalKeyField.DataSource = arows;
				comboBoxInternalKeyField.DisplayMember = "Label";
				UpdateDropDownWidth(comboBoxInternalKeyField);
				// A key not found in the rows gives -1, leaving the combo with no selection.
				comboBoxInternalKeyField.SelectedIndex = GetIndexOfInternalKeyField(internalKeyField);
			}
			finally
			{
				comboBoxInternalKeyField.Tag = null;
				comboBoxInternalKeyField.Enabled = arows.Count > 0 && isInternalKeySelectable;
				comboBoxInternalKeyField.EndUpdate();
			}
		}
		/// <summary>
		/// A Label or GIS IDs sync key yields exactly one row, labelled with the field's label or
		/// the model's GIS label. Any other sync key yields every supported field of the selected
		/// element type that passes ShouldIncludeInternalKeyField. Rows are sorted by
		/// HmArrayListRow's own ordering. Reads the flyout's selected row, so a type must be
		/// selected.
		/// </summary>
		private ArrayList GetAvailableInternalKeyRows()
		{
            ArrayList arows = new ArrayList();
            TableTypeRecordBase typeRecord = (filteredComboboxFlyout.SelectedItem as HmTableTypeArrayListRow).TableTypeValue;

			if (Page3ControlModel.ExternalDatabaseLink.SyncOptions.InternalKeyField == "Label") {
                IField internalField = Page3ControlModel.ModelingElementField("Label", typeRecord.ElementType);
                arows.Add(new HmArrayListRow(internalField, internalField.Label, true));
			} else if (Page3ControlModel.ExternalDatabaseLink.SyncOptions.InternalKeyField == "HMIModelingElementGISIDs") {
                IField internalField = Page3ControlModel.ModelingElementField("HMIModelingElementGISIDs", typeRecord.ElementType);
                arows.Add(new HmArrayListRow(internalField, Page3ControlModel.GetGISIDLabel(), true));
            } else {
				FieldCollection supportedFields = Page3ControlModel.SupportedFieldsFor(typeRecord.ElementType);
                foreach (IField afield in supportedFields) {
                    if (ShouldIncludeInternalKeyField(afield)) {
                        arows.Add(new HmArrayListRow(afield, afield.Label, true));
                    }
                }
            }
			arows.Sort();
			return arows;
		}
		/// <summary>
		/// Accepts only editable signed or unsigned 32-bit integer fields other than Label, then
		/// drops names ending in "Count"; for example, an editable SInt32 field named "BreakCount"
		/// is rejected.
		/// </summary>
		private bool ShouldIncludeInternalKeyField(IField field) {
            bool includeField = false;
            if (field is IEditField && field.Name != "Label") {
                switch (field.FieldDataType) {
                    case FieldDataType.SInt32:
                    case FieldDataType.UInt32:
                        includeField = true;
                        break;
                }
            }

            if (includeField && field.Name.EndsWith("Count")) {
                // Filter out count property values.
                return false;
            }

            return includeField;
		}
		/// <summary>
		/// Matches rows by field Id; a null field or no match returns -1.
		/// </summary>
		private int GetIndexOfInternalKeyField(IField afield)
		{
            if (afield == null) return -1;

            int index = 0;
            foreach (HmArrayListRow arow in comboBoxInternalKeyField.Items)
            {
				if ((arow.Value as IField).Id == afield.Id)
				{
					return index;
				}
				index++;
			}

			return -1;
		}
		private void RefreshComboBoxKeyField()
		{
			RefreshComboBox(comboBoxKeyField, Page3ControlModel.ExternalTableLink.KeyField);
		}
		/// <summary>
		/// Uses the none field name as the first entry, so an unset key shows as none.
		/// </summary>
		private void RefreshComboBox(ComboBox acombobox, string afield)
		{
			RefreshComboBox(acombobox, afield, HmExternalDatabaseLibrary.NoneField);
		}
		/// <summary>
		/// Lists the extra entry, then each external field link's source field name in the model's
		/// order. The wanted field is selected by value; if it is absent, index 0 is taken. The key
		/// field handler stays attached, so this selection is written back to the table link,
		/// turning a key that no longer exists into the first entry.
		/// </summary>
		private void RefreshComboBox(ComboBox acombobox, string afield, string additionalField)
		{
			acombobox.BeginUpdate();
			acombobox.Items.Clear();
			acombobox.Items.Add(additionalField);
			foreach (HmExternalFieldLink alink in Page3ControlModel.ExternalFieldLinks)
			{
				acombobox.Items.Add(alink.Field);
			}
			acombobox.SelectedItem = afield;

			if (acombobox.SelectedIndex < 0)
			{
				acombobox.SelectedIndex = 0;
			}
			acombobox.EndUpdate();
		}
		/// <summary>
		/// Collects the Ids of every offered attribute row. Each field link whose attribute Id is
		/// not among them is set to one shared none field; the others have their attribute
		/// re-resolved from their stored field name properties against the currently selected
		/// element type. The Ids are boxed integers, and ArrayList.IndexOf compares them with
		/// Equals, so equal values match.
		/// </summary>
		private void FixupAttributeMappings()
		{
			ArrayList arows = GetAvailableAttributeRows();
            System.Collections.ArrayList attributeIdCol = new System.Collections.ArrayList();
			foreach (HmArrayListRow arow in arows)
			{
				attributeIdCol.Add(((IField)arow.Value).Id);
			}

			IField noneField = new HmNoneField();
			foreach (HmExternalFieldLink afieldLink in Page3ControlModel.ExternalFieldLinks)
			{
                if(attributeIdCol.IndexOf(afieldLink.AttributeID) < 0) {
                    afieldLink.Attribute = noneField;
                } else {
                  afieldLink.Attribute = GetIField(afieldLink.FieldNameProperties);
                }
			}
		}
        /// <summary>
        /// Resolves the field through the manager of the element type selected in the flyout, so it
        /// needs a selection there.
        /// </summary>
        private IField GetIField(FieldNameProperties fieldProperties) {
			HmTableTypeArrayListRow tableTypeRow = ((HmTableTypeArrayListRow)filteredComboboxFlyout.SelectedItem);
			TableTypeRecordBase typeRecord = tableTypeRow.TableTypeValue;
			int elementType = typeRecord.ElementType;
            return HmModelBuilderDomainLibrary.GetField(Page3ControlModel.ManagerFor(elementType), fieldProperties);
        }
		#region Documentation
		/// <summary>
		/// This function resets the table that matches field values from an external table to tbase field values.
		/// </summary>
		#endregion
		private void UpdateAttributeMappingTable()
		{
			// The attribute combo is refreshed first because the unit combo reads its selected
			// row; the list rows come last. Loading the quick selection control then uses the
			// supported field collection that GetAvailableAttributeRows has just filled.
			RefreshComboBoxAttribute();
			RefreshComboBoxUnit();
			RefreshFieldLinks();

			quickAttributeSelectionUserControl.LoadUserControl(QuickAttributeSelectionUserControlModel);
		}


		/// <summary>
		/// The handler is detached so rebinding does not write into the current field link. The
		/// selection is restored from the current field link only when there is one. DisplayMember
		/// is set after DataSource, and the handler is reattached before EndUpdate.
		/// </summary>
		private void RefreshComboBoxAttribute()
		{
			comboBoxAttribute.BeginUpdate();
			comboBoxAttribute.SelectedIndexChanged -= new EventHandler(comboBoxAttribute_SelectedIndexChanged);

			comboBoxAttribute.DataSource = GetAvailableAttributeRows();
			if (Page3ControlModel.ExternalFieldLink != null)
			{
				comboBoxAttribute.SelectedIndex = GetIndexOfAttribute(Page3ControlModel.ExternalFieldLink);
			}
			comboBoxAttribute.DisplayMember = "Label";
			UpdateDropDownWidth(comboBoxAttribute);
			comboBoxAttribute.SelectedIndexChanged += new EventHandler (comboBoxAttribute_SelectedIndexChanged);
			comboBoxAttribute.EndUpdate();
		}
		private void UpdateDropDownWidth(ComboBox comboBox)
		{
			ComboBoxLibrary.UpdateDropDownWidth(comboBox);
		}
		/// <summary>
		/// Matches rows by field Id. Element-ID and domain-element-ID fields have two rows, one
		/// with SecondaryValue false for the string identifier and one with true for the integer,
		/// so the row must also agree with UseValueDirectly. For example, a link to a
		/// DomainElementID field with Id 42 and UseValueDirectly true skips the false row and
		/// returns the true row's index. A null attribute or no match gives -1.
		/// </summary>
		private int GetIndexOfAttribute(HmExternalFieldLink afieldLink)
		{
			IField aattribute = afieldLink.Attribute;
			int index = 0;

			if (aattribute == null)
			{
				return -1;
			}

			int fieldID = aattribute.Id;
			bool isIndirectField = aattribute.FieldDataType == FieldDataType.ModelingElementID || aattribute.FieldDataType == FieldDataType.DomainElementID;
			foreach (HmArrayListRow arow in comboBoxAttribute.Items)
			{
                IField rowField = (IField)arow.Value;

				if (rowField.Id == fieldID)
				{
					if (isIndirectField)
					{
						if ((bool)arow.SecondaryValue != afieldLink.UseValueDirectly )
						{
							index++;
							continue;
						}
						return index;
					}
					return index;
				}
				index++;
			}

			return -1;
		}
		/// <summary>
		/// Builds the attribute rows once and caches them until OnPreActivate moving forward or a
		/// table format change clears the cache. The first row is a none field. Each accepted field
		/// from a clone of the model's PipeBreakFields gets a row with SecondaryValue true;
		/// element-ID and domain-element-ID fields also get a row with false and a
		/// string-identifier label. The same pass rebuilds the supported field collection given to
		/// the quick selection control.
		/// </summary>
		private ArrayList GetAvailableAttributeRows()
		{
			if (AvailableAttributes == null)
			{
				AvailableAttributes = new ArrayList();
				IField anoneField = new HmNoneField();
				AvailableAttributes.Add(new HmArrayListRow(anoneField, anoneField.Label, true));
				FieldCollection fields = null;

				TableTypeRecordBase typeRecord = ((HmTableTypeArrayListRow)filteredComboboxFlyout.SelectedItem).TableTypeValue;
                fields = Page3ControlModel.PipeBreakFields.Clone() as FieldCollection;

                m_supportedAttributesFieldCollection = new FieldCollection();
                foreach (IField afield in fields)
                {
                    if (ShouldIncludeAttributeField(afield))
                    {
							if (afield.FieldDataType == FieldDataType.ModelingElementID || afield.FieldDataType == FieldDataType.DomainElementID)
							{
								AvailableAttributes.Add(new HmArrayListRow(afield, GetModelBuilderAttributeDisplayName(afield, false), false));
							}
							AvailableAttributes.Add(new HmArrayListRow(afield, GetModelBuilderAttributeDisplayName(afield, true), true));
						SupportedAttributesFieldCollection.Add(afield);
					}
				}
                AvailableAttributes.Sort();
			}
			return AvailableAttributes;
		}
		/// <summary>
		/// Rejects a modeling element field named exactly ElementID, domain element fields whose
		/// alternative type Id is 1 or 2, editable Double and coordinate collection fields, the two
		/// topology link ID fields, and any name ending in "Count". Anything else is included. The
		/// name comparisons use the case-sensitive invariant overload, so "elementid" would not be
		/// rejected.
		/// </summary>
		private bool ShouldIncludeAttributeField(IField field)
		{
			bool includeField = true;
			if (field is IModelingElementField && string.Compare(field.Name, "ElementID", false, CultureInfo.InvariantCulture) == 0)
			{
				return false;
			}
			if (field is IDomainElementField)
			{
				IDomainElementField domainField = (IDomainElementField)field;
				if (domainField.AlternativeType.Id == 2 || domainField.AlternativeType.Id == 1)
				{
					return false;
				}
			}
            if (field is IEditField)
            {
                switch (field.FieldDataType)
                {
                    case FieldDataType.Double:                  return false;
                    case FieldDataType.GeoCoordinateCollection: return false;
                    default:                                    includeField = true; break; 
                }
			}

            if (String.Compare(field.Name, "HMITopologyDownstreamLinkID" , false, CultureInfo.InvariantCulture) == 0)
            {
                return false;
            }
            if (String.Compare(field.Name, "HMITopologyReferenceNodeLinkID" , false, CultureInfo.InvariantCulture) == 0)
            {
                return false;
            }


			if (field.Name.EndsWith("Count"))
			{
				// Filter out count property values.
				return false;
			}
			return includeField;
		}
		/// <summary>
		/// Binds the units of the selected attribute only when it is a unitized field. The combo is
		/// enabled only when there is also a current field link and at least one unit, and its
		/// selection is then restored from the link's unit. For other attributes the old list stays
		/// but is disabled. The handler is detached during rebinding so the link's unit is not
		/// overwritten.
		/// </summary>
		private void RefreshComboBoxUnit()
		{
			IField afield;
			bool enabled = false;

			HmArrayListRow arow = (HmArrayListRow)comboBoxAttribute.SelectedItem;
			if (arow != null)
			{
				afield = (IField)arow.Value;

				if (afield is IUnitizedField)
				{
					comboBoxUnit.BeginUpdate();
					comboBoxUnit.SelectedIndexChanged -= new EventHandler(comboBoxUnit_SelectedIndexChanged);
					comboBoxUnit.DataSource = HmModelBuilderDomainLibrary.GetAvailableUnits(afield);

					if (Page3ControlModel.ExternalFieldLink != null)
					{
						if (comboBoxUnit.Items.Count > 0)
						{
                            enabled = true;
							comboBoxUnit.SelectedIndex = 
								GetIndexOfUnit(Page3ControlModel.ExternalFieldLink.Unit, comboBoxUnit.Items);
						}
					}
					comboBoxUnit.DisplayMember = "Label";
					comboBoxUnit.SelectedIndexChanged += new EventHandler(comboBoxUnit_SelectedIndexChanged);
					comboBoxUnit.EndUpdate();
                }
			}
			comboBoxUnit.Enabled = enabled;
		}
		/// <summary>
		/// Compares units by their conversion manager index instead of by reference, so a separate
		/// Unit object for the same unit still matches. A null unit or no match returns -1.
		/// </summary>
		private int GetIndexOfUnit(Unit aunit, IEnumerable aitems)
		{
			if (aunit != null)
			{
				int index = 0;
				foreach (HmArrayListRow unitRow in aitems)
				{
					if (UnitConversionManager.Current.UnitIndexFor((Unit)unitRow.Value) == UnitConversionManager.Current.UnitIndexFor(aunit))
					{
						return index;
					}
					index++;
				}
			}
			return -1;
		}
		/// <summary>
		/// Null or none attributes give an empty name. Domain-element-ID fields use the integer or
		/// string identifier text by UseValueDirectly. Element-ID fields use the integer text, or,
		/// for the string form, name the key as the sync key when the referenced type is a domain
		/// element type and as the label column otherwise. Other fields show their label. Leading
		/// whitespace from the localized text is trimmed.
		/// </summary>
		private string GetModelBuilderAttributeDisplayName(IField attrib, bool useValueDirectly)
		{
			string aname = "";

			if (attrib != null && HmExternalDatabaseLibrary.IsNoneField(attrib.Name) == false)
			{
				switch (attrib.FieldDataType) 
				{
					case FieldDataType.DomainElementID:
						if (useValueDirectly)
						{
							aname = TextManager.Current["IntegerIdentifierForIndirectField", attrib.Label];    
						}
						else
						{
							aname = TextManager.Current["StringIdentifierForIndirectField", attrib.Label];
						}
						break;
					case FieldDataType.ModelingElementID:
						if (useValueDirectly)
						{
							aname = TextManager.Current["IntegerIdentifierForIndirectField", attrib.Label];    
						}
						else
						{ 
							IElementType altType = ((IDomainField)attrib).FieldType.GetReferenceElementType() as IElementType;
							if (altType is IDomainElementType)
							{
								aname = TextManager.Current["hmf.info.StringIdentifierForIndirectField", attrib.Label, GetModelBuilderKeyFieldDisplayName()];
							}
							else
							{
								aname = TextManager.Current["hmf.info.StringIdentifierForIndirectField", attrib.Label, TextManager.Current["columnLabel"]];

							}
						}
						break;
					default:
						aname = attrib.Label;
						break;
				}
			}

			return aname.TrimStart();
		}
		/// <summary>
		/// A null or Label sync key is shown as the label column, GIS IDs as the GIS key, and any
		/// other value as a custom key.
		/// </summary>
		private string GetModelBuilderKeyFieldDisplayName()
		{
            if(Page3ControlModel.ExternalDatabaseLink.SyncOptions.InternalKeyField == null || Page3ControlModel.ExternalDatabaseLink.SyncOptions.InternalKeyField == "Label") {
				return TextManager.Current["columnLabel"];
            } else if(Page3ControlModel.ExternalDatabaseLink.SyncOptions.InternalKeyField == "HMIModelingElementGISIDs") {
				return TextManager.Current["hmf.info.GISIDKeyField"];
			}

			return TextManager.Current["hmf.info.CustomKeyField"];
		}
		/// <summary>
		/// Applies only to link tables. An element type of 0 or one that is not a link domain type
		/// is replaced by the first link element type, and the data type becomes Simple. An empty
		/// type list makes the [0] index throw ArgumentOutOfRangeException.
		/// </summary>
		private void EnsureElementTypeIsValid(IExternalTableLink tableLink)
		{
			if (tableLink.IsLinkTableType())
			{
				if (tableLink.ElementType == 0 || 
					Page3ControlModel.IsLinkDomainType(tableLink.ElementType) == false)
				{
					SetTableToDomainElement(tableLink, (int)GetElementTypesForShapeType(DomainElementShapeType.Link)[0]);
				}
			}
		}
		private void SetTableToDomainElement(IExternalTableLink tableLink, int domainElementType)
		{
			tableLink.ElementType = domainElementType;
			tableLink.TableDataType = TableDataType.Simple;
		}
		/// <summary>
		/// Only the Domain flag adds rows here; the rows are then sorted by their own ordering.
		/// </summary>
		private ArrayList GetAvailableTableTypes(TableTypes typesDesired) 
		{
			ArrayList elementTypeArray = new ArrayList();

			if ((typesDesired & TableTypes.Domain) != 0)
			{
                AddDomainElementsToTypeList(elementTypeArray);
			}
            elementTypeArray.Sort();
			return elementTypeArray;
		}
		private void AddDomainElementsToTypeList(ArrayList elementTypeArray)
		{
            AddLinkDomainElementsToTypeList(elementTypeArray);
        }
		private void AddLinkDomainElementsToTypeList(ArrayList elementTypeArray)
		{
			foreach (DomainElementType elementType in GetElementTypesForShapeType(DomainElementShapeType.Link))
			{
				elementTypeArray.Add(new HmTableTypeArrayListRow(new DomainTableTypeRecord((int)elementType)));
			}
		}
		private ArrayList GetElementTypesForShapeType(DomainElementShapeType shapeType)
		{
			return Page3ControlModel.GetElementTypesForShapeType();
		}

		/// <summary>
		/// Takes the display unit keyed by the field type's numeric formatter name, or null when
		/// the type has none. The cast requires a domain field.
		/// </summary>
		private Unit GetDisplayUnit(IField ifield)
		{
			string dictionaryKey = ((IDomainField)ifield).FieldType.NumericFormatterName;
			if (dictionaryKey == null) return null;
			return Page3ControlModel.GetDisplayUnit(dictionaryKey);
		}
		/// <summary>
		/// Empties the unit list with its handler detached, then clears the current field link's
		/// unit, so a current field link must exist.
		/// </summary>
		private void ResetUnitComboBox()
		{
			comboBoxUnit.BeginUpdate();
			comboBoxUnit.SelectedIndexChanged -= new EventHandler(comboBoxUnit_SelectedIndexChanged);
			comboBoxUnit.DataSource = null;
			comboBoxUnit.SelectedIndexChanged += new EventHandler(comboBoxUnit_SelectedIndexChanged);
			comboBoxUnit.EndUpdate();
			Page3ControlModel.ExternalFieldLink.Unit = null;
		}
		/// <summary>
		/// Rebuilds one row per field link: source field, mapped attribute name and unit text, in
		/// the model's order, so list indexes match ExternalFieldLinks indexes. With no current
		/// field link, the first row's link becomes current. The current link's row is selected
		/// while the handler is detached, so this does not drive the attribute combo. No rows are
		/// added without a current table link.
		/// </summary>
		private void RefreshFieldLinks()
		{
			listViewFieldLinks.BeginUpdate();

			listViewFieldLinks.SelectedIndexChanged -= 
						new EventHandler(listViewFieldLinks_SelectedIndexChanged);

			listViewFieldLinks.Items.Clear();

			if (Page3ControlModel.ExternalTableLink != null)
			{
				foreach (HmExternalFieldLink afieldLink in Page3ControlModel.ExternalFieldLinks)
				{
                    ListViewItem aitem = new ListViewItem(afieldLink.Field, 0);
                    if (Page3ControlModel.ExternalFieldLink == null)
                    {
                        Page3ControlModel.ExternalFieldLink = afieldLink;
                    }
					aitem.SubItems.Add(GetModelBuilderAttributeDisplayName(afieldLink.Attribute, afieldLink.UseValueDirectly));
					aitem.SubItems.Add(afieldLink.UnitString);
					if (afieldLink == Page3ControlModel.ExternalFieldLink)
					{
						aitem.Selected = true;
					}
					listViewFieldLinks.Items.Add(aitem);
				}
			}
			listViewFieldLinks.SelectedIndexChanged += 
				new EventHandler(listViewFieldLinks_SelectedIndexChanged);

			listViewFieldLinks.EndUpdate();

		}
		/// <summary>
		/// The as-cast yields null when the page holds a different model type.
		/// </summary>
		private PipeBreakImportWizardPage3ControlModel Page3ControlModel
		{
			get { return WizardPageControlModel as PipeBreakImportWizardPage3ControlModel; }
		}
		private Syrofen.Support.Support.FieldCollection SupportedAttributesFieldCollection
		{
			get { return m_supportedAttributesFieldCollection; }
		}
		private QuickAttributeSelectionUserControlModel QuickAttributeSelectionUserControlModel
		{
			// Builds a new model on every read from the current supported field collection.
			get { return Page3ControlModel.NewQuickAttributeSelectionUserControlModel(SupportedAttributesFieldCollection); }
		}
		/// <summary>
		/// Null means the rows must be rebuilt on the next GetAvailableAttributeRows call.
		/// </summary>
		private ArrayList AvailableAttributes
		{
			get { return m_listAvailableAttributes; }

			set { m_listAvailableAttributes = value; }
		}
        /// <summary>
        /// Filled together with the attribute row cache and cleared on a table format change until
        /// the next rebuild.
        /// </summary>
        Syrofen.Support.Support.FieldCollection m_supportedAttributesFieldCollection;
		private ArrayList m_listAvailableAttributes;

		/// <summary>
		/// Finds the row for the chosen field's Id. For element-ID and domain-element-ID fields,
		/// which have two rows, the menu text must also equal the row's text. Setting the index
		/// runs comboBoxAttribute_SelectedIndexChanged, which updates the mapping; no match leaves
		/// everything unchanged.
		/// </summary>
		private void quickAttributeSelectionUserControl_SelectionEnded(object sender, QuickAttributeSelectionEventArgs e)
		{
			IField rowField = null;
			for (int i = 0; i < comboBoxAttribute.Items.Count; i++)
			{
				rowField = (IField)((HmArrayListRow)comboBoxAttribute.Items[i]).Value;
				if (rowField.Id == e.Field.Id)
				{
						if (rowField.FieldDataType == FieldDataType.ModelingElementID || rowField.FieldDataType == FieldDataType.DomainElementID)
					{
						if (e.MenuItemText == comboBoxAttribute.Items[i].ToString())
						{
							comboBoxAttribute.SelectedIndex = i;
							return;
						}
					}
					else
					{
						comboBoxAttribute.SelectedIndex = i;
						return;
					}
				}
			}

		}

		/// <summary>
		/// Refreshes the units for the new attribute first. A missing selection falls back to the
		/// first row, which raises this handler again. The mapping is changed only when a list row
		/// is selected. Its field properties and UseValueDirectly come from the row. An Id 0 row
		/// clears the properties and units. A field without a real unit has its units cleared.
		/// </summary>
		private void comboBoxAttribute_SelectedIndexChanged(object sender, EventArgs e)
		{
            RefreshComboBoxUnit();

            if(((ComboBox)sender).SelectedItem == null) {
                ((ComboBox)sender).SelectedItem = ((ComboBox)sender).Items[0];
            }

			int index;
			HmArrayListRow cBoxArow = (HmArrayListRow)((ComboBox)sender).SelectedItem;
			IField afield = (IField)cBoxArow.Value;
			if (listViewFieldLinks.SelectedIndices.Count > 0)
			{
				index = listViewFieldLinks.SelectedIndices[0];

                Page3ControlModel.ExternalFieldLink.FieldNameProperties = NewFieldPropertiesObject(afield);
				Page3ControlModel.ExternalFieldLink.UseValueDirectly = (bool)cBoxArow.SecondaryValue;
				if (Page3ControlModel.ExternalFieldLink.FieldNameProperties != null)
				{
					Page3ControlModel.ExternalFieldLink.Attribute = afield;
				}
				if (afield.Id == 0)
				{
                    Page3ControlModel.ExternalFieldLink.Attribute = afield;
					Page3ControlModel.ExternalFieldLink.FieldNameProperties = null;
					ResetUnitComboBox();
				}

				if (HmModelBuilderDomainLibrary.FieldHasRealUnit(afield) == false)
				{
					ResetUnitComboBox();
				}
				listViewFieldLinks.Items[index].SubItems[1].Text = 
                  GetModelBuilderAttributeDisplayName(Page3ControlModel.ExternalFieldLink.Attribute, Page3ControlModel.ExternalFieldLink.UseValueDirectly);
					
				// With units available, the link's unit becomes the field's display unit. The
				// matching unit is selected with the handler detached so the choice is not written
				// twice.
				if (comboBoxUnit.Items.Count > 0)
				{
					comboBoxUnit.SelectedIndexChanged -= new EventHandler(comboBoxUnit_SelectedIndexChanged);
					Page3ControlModel.ExternalFieldLink.Unit = GetDisplayUnit(Page3ControlModel.ExternalFieldLink.Attribute);

					if (Page3ControlModel.ExternalFieldLink.Unit == null)
					{
						ResetUnitComboBox();
					}
					comboBoxUnit.SelectedIndex = GetIndexOfUnit(Page3ControlModel.ExternalFieldLink.Unit, comboBoxUnit.Items);
					comboBoxUnit.SelectedIndexChanged += new EventHandler(comboBoxUnit_SelectedIndexChanged);
					// Reset may have emptied the list, leaving no first unit to select.
					if (comboBoxUnit.SelectedIndex < 0 && comboBoxUnit.Items.Count > 0)
					{
						comboBoxUnit.SelectedIndex = 0;
                    }
                }
                // Reads the unit text back from the link after any reset, so the Unit column
                // matches what was stored.
                listViewFieldLinks.Items[index].SubItems[2].Text = Page3ControlModel.ExternalFieldLink.UnitString;
			}
		}

        private FieldNameProperties NewFieldPropertiesObject(IField field) {
            return HmModelBuilderDomainLibrary.NewFieldPropertiesObject(field, Page3ControlModel.ExternalTableLink.ElementTypeDefinition.CollectionFieldProperties);
        }

		/// <summary>
		/// Stores the chosen unit on the current field link and refreshes the row's Property and
		/// Unit columns; nothing is stored when no row is selected.
		/// </summary>
		private void comboBoxUnit_SelectedIndexChanged(object sender, EventArgs e)
		{
			ComboBox unitComboBox = (ComboBox)sender;
			HmArrayListRow arow = (HmArrayListRow)unitComboBox.SelectedItem;
			Unit aunit = (Unit)arow.Value;
			if (listViewFieldLinks.SelectedIndices.Count > 0)
			{
				int selectionIndex = listViewFieldLinks.SelectedIndices[0];
				Page3ControlModel.ExternalFieldLink.Unit = aunit;
				listViewFieldLinks.Items[selectionIndex].SubItems[1].Text = GetModelBuilderAttributeDisplayName(Page3ControlModel.ExternalFieldLink.Attribute, Page3ControlModel.ExternalFieldLink.UseValueDirectly);
				listViewFieldLinks.Items[selectionIndex].SubItems[2].Text = Page3ControlModel.ExternalFieldLink.UnitString;
			}
		}

		/// <summary>
		/// With no selection, the current field link is cleared and the none row selected.
		/// Otherwise the selected link becomes current. Its unit is saved and restored because
		/// selecting its attribute runs the attribute handler, which replaces the unit with the
		/// field's display unit. The unit combo is then matched to the link's unit, or reset for
		/// attributes without units.
		/// </summary>
		private void listViewFieldLinks_SelectedIndexChanged(object sender, EventArgs e)
		{
			ListView listview = (ListView)sender;
			if (listview.SelectedIndices.Count == 0)
			{
				Page3ControlModel.ExternalFieldLink = null;
				comboBoxAttribute.SelectedIndex = 0;
			}
			else
			{
                Page3ControlModel.ExternalFieldLink = (HmExternalFieldLink)Page3ControlModel.ExternalFieldLinks[listview.SelectedIndices[0]];
				Unit aunit = Page3ControlModel.ExternalFieldLink.Unit;
				comboBoxAttribute.SelectedIndex = GetIndexOfAttribute(Page3ControlModel.ExternalFieldLink);
				Page3ControlModel.ExternalFieldLink.Unit = aunit;
				if (comboBoxAttribute.SelectedItem != null)
				{
					if (((HmArrayListRow)comboBoxAttribute.SelectedItem).Value is IUnitizedField)
					{
						if (comboBoxUnit.Items.Count > 0)
						{
							comboBoxUnit.SelectedIndex = GetIndexOfUnit(Page3ControlModel.ExternalFieldLink.Unit, comboBoxUnit.Items);
						}
					}
					else
					{
						ResetUnitComboBox();
					}
				}
			}
		}

		/// <summary>
		/// Writes the selected source field name, which may be the none entry, into the current
		/// table link.
		/// </summary>
		private void comboBoxKeyField_SelectedIndexChanged(object sender, EventArgs e)
		{
		 Page3ControlModel.ExternalTableLink.KeyField = (string)(((ComboBox)sender).SelectedItem);
		}

		/// <summary>
		/// A non-null Tag marks binding inside RefreshComboBoxInternalKeyField, whose selections
		/// must not reach the model. A row whose value is not an editable field stores null.
		/// </summary>
		private void comboBoxInternalKeyField_SelectedIndexChanged(object sender, EventArgs e)
		{
			if (comboBoxInternalKeyField.Tag != null) return;
			HmArrayListRow row = ((sender as ComboBox).SelectedItem as HmArrayListRow);
			Page3ControlModel.ExternalTableLink.InternalKeyField = row.Value as IEditField;
		}

		/// <summary>
		/// Stores the format's integer value, then drops the attribute cache and the supported
		/// fields, so the mapping table rebuilds them from the model after the format change.
		/// </summary>
		private void comboBoxTableFormat_SelectedIndexChanged(object sender, EventArgs e)
		{
			DictionaryEntryEx tableFormatEntry = (DictionaryEntryEx)(comboBoxTableFormat.SelectedItem);
			Page3ControlModel.TableFormat = (int)tableFormatEntry.Value;
			AvailableAttributes = null;
			m_supportedAttributesFieldCollection = null;
			UpdateAttributeMappingTable();
		}
		private void checkBoxPreview_CheckedChanged(object sender, EventArgs e)
		{
            RefreshDataGridPreview();
        }

    /// <summary>
    /// components is never assigned in InitializeComponent, so it stays null unless set elsewhere,
    /// and the null check prevents a NullReferenceException.
    /// </summary>
    protected override void Dispose(bool disposing)
		{
			if (disposing)
				if (components != null)
				components.Dispose();
			
			base.Dispose (disposing);
		}

		/// <summary>
		/// Lays out the Settings and Preview tabs and wires the handlers for the list view, the
		/// attribute, unit, format, key and internal key combos, the quick selection button and the
		/// preview checkbox. The flyout's handler is not wired here.
		/// </summary>
		private void InitializeComponent()
		{
            this.m_tabControl = new System.Windows.Forms.TabControl();
            this.m_tabPageSettings = new System.Windows.Forms.TabPage();
            this.m_panelAttributeMappings = new System.Windows.Forms.Panel();
            this.panelFieldMappings = new System.Windows.Forms.Panel();
            this.listViewFieldLinks = new System.Windows.Forms.ListView();
            this.m_columnField = new System.Windows.Forms.ColumnHeader();
            this.m_columnAttribute = new System.Windows.Forms.ColumnHeader();
            this.m_columnUnit = new System.Windows.Forms.ColumnHeader();
            this.comboBoxUnit = new System.Windows.Forms.ComboBox();
            this.comboBoxAttribute = new System.Windows.Forms.ComboBox();
            this.quickAttributeSelectionUserControl = new Syrofen.Framework.Windows.Forms.Forms.Components.QuickAttributeSelectionUserControl();
            this.labelAttribute = new System.Windows.Forms.Label();
            this.labelUnit = new System.Windows.Forms.Label();
            this.labelTableFormat = new System.Windows.Forms.Label();
            this.comboBoxTableFormat = new System.Windows.Forms.ComboBox();
            this.labelKeyField = new System.Windows.Forms.Label();
            this.comboBoxKeyField = new System.Windows.Forms.ComboBox();
            this.comboBoxInternalKeyField = new System.Windows.Forms.ComboBox();
            this.filteredComboboxFlyout = new Syrofen.ModelBuilder.Forms.Components.FilteredComboboxFlyout();
            this.m_tabPagePreview = new System.Windows.Forms.TabPage();
            this.checkBoxPreview = new System.Windows.Forms.CheckBox();
            this.dataGridPreview = new System.Windows.Forms.DataGrid();
            this.m_tabControl.SuspendLayout();
            this.m_tabPageSettings.SuspendLayout();
            this.m_panelAttributeMappings.SuspendLayout();
            this.panelFieldMappings.SuspendLayout();
            this.m_tabPagePreview.SuspendLayout();
            ((System.ComponentModel.ISupportInitialize)(this.dataGridPreview)).BeginInit();
            this.SuspendLayout();
            // 
            // m_tabControl
            // 
            this.m_tabControl.Controls.Add(this.m_tabPageSettings);
            this.m_tabControl.Controls.Add(this.m_tabPagePreview);
            this.m_tabControl.Dock = System.Windows.Forms.DockStyle.Fill;
            this.m_tabControl.ItemSize = new System.Drawing.Size(50, 18);
            this.m_tabControl.Location = new System.Drawing.Point(0, 0);
            this.m_tabControl.Name = "m_tabControl";
            this.m_tabControl.SelectedIndex = 0;
            this.m_tabControl.Size = new System.Drawing.Size(530, 378);
            this.m_tabControl.TabIndex = 0;
            // 
            // m_tabPageSettings
            // 
            this.m_tabPageSettings.Controls.Add(this.m_panelAttributeMappings);
            this.m_tabPageSettings.Controls.Add(this.filteredComboboxFlyout);
            this.m_tabPageSettings.Location = new System.Drawing.Point(4, 22);
            this.m_tabPageSettings.Name = "m_tabPageSettings";
            this.m_tabPageSettings.Size = new System.Drawing.Size(522, 352);
            this.m_tabPageSettings.TabIndex = 0;
            this.m_tabPageSettings.Text = "Settings";
            // 
            // m_panelAttributeMappings
            // 
            this.m_panelAttributeMappings.Anchor = System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Left | System.Windows.Forms.AnchorStyles.Right;
            this.m_panelAttributeMappings.Controls.Add(this.panelFieldMappings);
            this.m_panelAttributeMappings.Controls.Add(this.labelTableFormat);
            this.m_panelAttributeMappings.Controls.Add(this.comboBoxTableFormat);
            this.m_panelAttributeMappings.Controls.Add(this.labelKeyField);
            this.m_panelAttributeMappings.Controls.Add(this.comboBoxKeyField);
            this.m_panelAttributeMappings.Controls.Add(this.comboBoxInternalKeyField);
            this.m_panelAttributeMappings.Location = new System.Drawing.Point(7, 24);
            this.m_panelAttributeMappings.Name = "m_panelAttributeMappings";
            this.m_panelAttributeMappings.Size = new System.Drawing.Size(511, 326);
            this.m_panelAttributeMappings.TabIndex = 1;
            this.m_panelAttributeMappings.TabStop = true;
            // 
            // panelFieldMappings
            // 
            this.panelFieldMappings.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Bottom) 
            | System.Windows.Forms.AnchorStyles.Left) 
            | System.Windows.Forms.AnchorStyles.Right));
            this.panelFieldMappings.Controls.Add(this.listViewFieldLinks);
            this.panelFieldMappings.Controls.Add(this.comboBoxUnit);
            this.panelFieldMappings.Controls.Add(this.comboBoxAttribute);
            this.panelFieldMappings.Controls.Add(this.quickAttributeSelectionUserControl);
            this.panelFieldMappings.Controls.Add(this.labelAttribute);
            this.panelFieldMappings.Controls.Add(this.labelUnit);
            this.panelFieldMappings.Location = new System.Drawing.Point(0, 57);
            this.panelFieldMappings.Name = "panelFieldMappings";
            this.panelFieldMappings.Size = new System.Drawing.Size(508, 269);
            this.panelFieldMappings.TabIndex = 11;
            // 
            // listViewFieldLinks
            // 
            this.listViewFieldLinks.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Bottom) 
            | System.Windows.Forms.AnchorStyles.Left)));
            this.listViewFieldLinks.Columns.AddRange(new System.Windows.Forms.ColumnHeader[] {
            this.m_columnField,
            this.m_columnAttribute,
            this.m_columnUnit});
            this.listViewFieldLinks.FullRowSelect = true;
            this.listViewFieldLinks.HeaderStyle = System.Windows.Forms.ColumnHeaderStyle.Nonclickable;
            this.listViewFieldLinks.HideSelection = false;
            this.listViewFieldLinks.Location = new System.Drawing.Point(0, 0);
            this.listViewFieldLinks.MultiSelect = false;
            this.listViewFieldLinks.Name = "listViewFieldLinks";
            this.listViewFieldLinks.Size = new System.Drawing.Size(344, 266);
            this.listViewFieldLinks.TabIndex = 5;
            this.listViewFieldLinks.UseCompatibleStateImageBehavior = false;
            this.listViewFieldLinks.View = System.Windows.Forms.View.Details;
            this.listViewFieldLinks.SelectedIndexChanged += new System.EventHandler(this.listViewFieldLinks_SelectedIndexChanged);
            // 
            // m_columnField
            // 
            this.m_columnField.Text = "Field";
            this.m_columnField.Width = 90;
            // 
            // m_columnAttribute
            // 
            this.m_columnAttribute.Text = "Property";
            this.m_columnAttribute.Width = 90;
            // 
            // m_columnUnit
            // 
            this.m_columnUnit.Text = "Unit";
            // 
            // comboBoxUnit
            // 
            this.comboBoxUnit.DisplayMember = "Label";
            this.comboBoxUnit.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
            this.comboBoxUnit.DropDownWidth = 120;
            this.comboBoxUnit.ItemHeight = 13;
            this.comboBoxUnit.Location = new System.Drawing.Point(350, 69);
            this.comboBoxUnit.MaxDropDownItems = 12;
            this.comboBoxUnit.Name = "comboBoxUnit";
            this.comboBoxUnit.Size = new System.Drawing.Size(129, 21);
            this.comboBoxUnit.TabIndex = 10;
            this.comboBoxUnit.SelectedIndexChanged += new System.EventHandler(this.comboBoxUnit_SelectedIndexChanged);
            // 
            // comboBoxAttribute
            // 
            this.comboBoxAttribute.DisplayMember = "Label";
            this.comboBoxAttribute.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
            this.comboBoxAttribute.DropDownWidth = 200;
            this.comboBoxAttribute.ItemHeight = 13;
            this.comboBoxAttribute.Location = new System.Drawing.Point(350, 29);
            this.comboBoxAttribute.MaxDropDownItems = 12;
            this.comboBoxAttribute.Name = "comboBoxAttribute";
            this.comboBoxAttribute.Size = new System.Drawing.Size(129, 21);
            this.comboBoxAttribute.TabIndex = 7;
            this.comboBoxAttribute.SelectedIndexChanged += new System.EventHandler(this.comboBoxAttribute_SelectedIndexChanged);
            // 
            // quickAttributeSelectionUserControl
            // 
            this.quickAttributeSelectionUserControl.SyrofenContainerControlModel = null;
            this.quickAttributeSelectionUserControl.Location = new System.Drawing.Point(485, 30);
            this.quickAttributeSelectionUserControl.Name = "quickAttributeSelectionUserControl";
            this.quickAttributeSelectionUserControl.QuickAttributeButtonText = ">";
            this.quickAttributeSelectionUserControl.Size = new System.Drawing.Size(20, 20);
            this.quickAttributeSelectionUserControl.TabIndex = 8;
            this.quickAttributeSelectionUserControl.SelectionEnded += new Syrofen.Framework.Windows.Forms.Application.QuickAttributeSelectionEndedEventHandler(this.quickAttributeSelectionUserControl_SelectionEnded);
            // 
            // labelAttribute
            // 
            this.labelAttribute.AutoSize = true;
            this.labelAttribute.FlatStyle = System.Windows.Forms.FlatStyle.System;
            this.labelAttribute.ImeMode = System.Windows.Forms.ImeMode.NoControl;
            this.labelAttribute.Location = new System.Drawing.Point(350, 13);
            this.labelAttribute.Name = "labelAttribute";
            this.labelAttribute.Size = new System.Drawing.Size(49, 13);
            this.labelAttribute.TabIndex = 6;
            this.labelAttribute.Text = "Property:";
            // 
            // labelUnit
            // 
            this.labelUnit.AutoSize = true;
            this.labelUnit.FlatStyle = System.Windows.Forms.FlatStyle.System;
            this.labelUnit.ImeMode = System.Windows.Forms.ImeMode.NoControl;
            this.labelUnit.Location = new System.Drawing.Point(350, 53);
            this.labelUnit.Name = "labelUnit";
            this.labelUnit.Size = new System.Drawing.Size(29, 13);
            this.labelUnit.TabIndex = 9;
            this.labelUnit.Text = "Unit:";
            // 
            // labelTableFormat
            // 
            this.labelTableFormat.AutoSize = true;
            this.labelTableFormat.FlatStyle = System.Windows.Forms.FlatStyle.System;
            this.labelTableFormat.ImeMode = System.Windows.Forms.ImeMode.NoControl;
            this.labelTableFormat.Location = new System.Drawing.Point(3, 6);
            this.labelTableFormat.Name = "labelTableFormat";
            this.labelTableFormat.Size = new System.Drawing.Size(72, 13);
            this.labelTableFormat.TabIndex = 0;
            this.labelTableFormat.Text = "Table Format:";
            this.labelTableFormat.TextAlign = System.Drawing.ContentAlignment.MiddleLeft;
            // 
            // comboBoxTableFormat
            // 
            this.comboBoxTableFormat.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
            this.comboBoxTableFormat.DropDownWidth = 200;
            this.comboBoxTableFormat.ItemHeight = 13;
            this.comboBoxTableFormat.Location = new System.Drawing.Point(103, 3);
            this.comboBoxTableFormat.MaxDropDownItems = 12;
            this.comboBoxTableFormat.Name = "comboBoxTableFormat";
            this.comboBoxTableFormat.Size = new System.Drawing.Size(149, 21);
            this.comboBoxTableFormat.TabIndex = 1;
            this.comboBoxTableFormat.SelectedIndexChanged += new System.EventHandler(this.comboBoxTableFormat_SelectedIndexChanged);
            // 
            // labelKeyField
            // 
            this.labelKeyField.AutoSize = true;
            this.labelKeyField.FlatStyle = System.Windows.Forms.FlatStyle.System;
            this.labelKeyField.ImeMode = System.Windows.Forms.ImeMode.NoControl;
            this.labelKeyField.Location = new System.Drawing.Point(3, 33);
            this.labelKeyField.Name = "labelKeyField";
            this.labelKeyField.Size = new System.Drawing.Size(58, 13);
            this.labelKeyField.TabIndex = 2;
            this.labelKeyField.Text = "Key Fields:";
            this.labelKeyField.TextAlign = System.Drawing.ContentAlignment.MiddleLeft;
            // 
            // comboBoxKeyField
            // 
            this.comboBoxKeyField.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
            this.comboBoxKeyField.DropDownWidth = 200;
            this.comboBoxKeyField.ItemHeight = 13;
            this.comboBoxKeyField.Location = new System.Drawing.Point(103, 30);
            this.comboBoxKeyField.MaxDropDownItems = 12;
            this.comboBoxKeyField.Name = "comboBoxKeyField";
            this.comboBoxKeyField.Size = new System.Drawing.Size(149, 21);
            this.comboBoxKeyField.TabIndex = 3;
            this.comboBoxKeyField.SelectedIndexChanged += new System.EventHandler(this.comboBoxKeyField_SelectedIndexChanged);
            // 
            // comboBoxInternalKeyField
            // 
            this.comboBoxInternalKeyField.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
            this.comboBoxInternalKeyField.DropDownWidth = 200;
            this.comboBoxInternalKeyField.ItemHeight = 13;
            this.comboBoxInternalKeyField.Location = new System.Drawing.Point(258, 30);
            this.comboBoxInternalKeyField.MaxDropDownItems = 12;
            this.comboBoxInternalKeyField.Name = "comboBoxInternalKeyField";
            this.comboBoxInternalKeyField.Size = new System.Drawing.Size(129, 21);
            this.comboBoxInternalKeyField.TabIndex = 4;
            this.comboBoxInternalKeyField.SelectedIndexChanged += new System.EventHandler(this.comboBoxInternalKeyField_SelectedIndexChanged);
            // 
            // filteredComboboxFlyout
            // 
            this.filteredComboboxFlyout.Label = "label1";
            this.filteredComboboxFlyout.Location = new System.Drawing.Point(7, 2);
            this.filteredComboboxFlyout.Name = "filteredComboboxFlyout";
            this.filteredComboboxFlyout.SelectedIndex = -1;
            this.filteredComboboxFlyout.SelectedItem = null;
            this.filteredComboboxFlyout.Size = new System.Drawing.Size(272, 24);
            this.filteredComboboxFlyout.TabIndex = 0;
            // 
            // m_tabPagePreview
            // 
            this.m_tabPagePreview.Controls.Add(this.checkBoxPreview);
            this.m_tabPagePreview.Controls.Add(this.dataGridPreview);
            this.m_tabPagePreview.Location = new System.Drawing.Point(4, 22);
            this.m_tabPagePreview.Name = "m_tabPagePreview";
            this.m_tabPagePreview.Size = new System.Drawing.Size(522, 352);
            this.m_tabPagePreview.TabIndex = 1;
            this.m_tabPagePreview.Text = "Preview";
            this.m_tabPagePreview.Visible = false;
            // 
            // checkBoxPreview
            // 
            this.checkBoxPreview.ImeMode = System.Windows.Forms.ImeMode.NoControl;
            this.checkBoxPreview.Location = new System.Drawing.Point(8, 8);
            this.checkBoxPreview.Name = "checkBoxPreview";
            this.checkBoxPreview.Size = new System.Drawing.Size(104, 16);
            this.checkBoxPreview.TabIndex = 0;
            this.checkBoxPreview.Text = "Show Preview";
            this.checkBoxPreview.CheckedChanged += new System.EventHandler(this.checkBoxPreview_CheckedChanged);
            // 
            // dataGridPreview
            // 
            this.dataGridPreview.Anchor = ((System.Windows.Forms.AnchorStyles)((((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Bottom) 
            | System.Windows.Forms.AnchorStyles.Left) 
            | System.Windows.Forms.AnchorStyles.Right)));
            this.dataGridPreview.CaptionVisible = false;
            this.dataGridPreview.DataMember = "";
            this.dataGridPreview.HeaderForeColor = System.Drawing.SystemColors.ControlText;
            this.dataGridPreview.Location = new System.Drawing.Point(8, 28);
            this.dataGridPreview.Name = "dataGridPreview";
            this.dataGridPreview.ReadOnly = true;
            this.dataGridPreview.Size = new System.Drawing.Size(511, 321);
            this.dataGridPreview.TabIndex = 1;
            // 
            // PipeBreakImportWizardPage3Control
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.Controls.Add(this.m_tabControl);
            this.Name = "PipeBreakImportWizardPage3Control";
            this.Size = new System.Drawing.Size(530, 378);
            this.m_tabControl.ResumeLayout(false);
            this.m_tabPageSettings.ResumeLayout(false);
            this.m_panelAttributeMappings.ResumeLayout(false);
            this.m_panelAttributeMappings.PerformLayout();
            this.panelFieldMappings.ResumeLayout(false);
            this.panelFieldMappings.PerformLayout();
            this.m_tabPagePreview.ResumeLayout(false);
            ((System.ComponentModel.ISupportInitialize)(this.dataGridPreview)).EndInit();
            this.ResumeLayout(false);

		}

        /// <summary>
        /// Bit flags for choosing which table types to list; Collections is 4|8 = 12 and All is
        /// 1|2|4|8 = 15. Only Domain is tested in this class.
        /// </summary>
        [Flags]
        private enum TableTypes 		{
			Domain = 1,
			Support = 2,
			DomainCollections = 4,
			SupportCollections = 8,
			Collections = 12,
			All = 15
		}
		#region Documentation
		/// <summary>
		/// Required designer variable.
		/// </summary>
		#endregion
		private System.ComponentModel.IContainer components;
        System.Windows.Forms.TabControl m_tabControl;
		System.Windows.Forms.TabPage m_tabPageSettings;
		System.Windows.Forms.Panel m_panelAttributeMappings;
		QuickAttributeSelectionUserControl quickAttributeSelectionUserControl;
		System.Windows.Forms.Label labelUnit;
		System.Windows.Forms.Label labelAttribute;
		private System.Windows.Forms.Label labelKeyField;
		private System.Windows.Forms.ComboBox comboBoxKeyField;
		private System.Windows.Forms.ListView listViewFieldLinks;
		private System.Windows.Forms.ColumnHeader m_columnField;
		private System.Windows.Forms.ColumnHeader m_columnAttribute;
		private System.Windows.Forms.ColumnHeader m_columnUnit;
		private System.Windows.Forms.ComboBox comboBoxAttribute;
		private System.Windows.Forms.ComboBox comboBoxUnit;
		private System.Windows.Forms.ComboBox comboBoxInternalKeyField;
		/// <summary>
		/// Several methods cast its SelectedItem to HmTableTypeArrayListRow, so they need a
		/// selected row.
		/// </summary>
		private FilteredComboboxFlyout filteredComboboxFlyout;
    private System.Windows.Forms.TabPage m_tabPagePreview;
    private System.Windows.Forms.CheckBox checkBoxPreview;
    private System.Windows.Forms.DataGrid dataGridPreview;
    private Label labelTableFormat;
    private ComboBox comboBoxTableFormat;
    private Panel panelFieldMappings;
	}
}
