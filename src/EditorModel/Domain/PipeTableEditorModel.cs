/*
 * Presents the active pipes of one element type as a flex-grid table. Each row shows identity
 * columns, editable pipe-break inputs and read-only calculated results. The input fields belong to
 * the pipe-break alternative of the representative scenario, or of the active scenario while none
 * is set. Result columns read values stored for the representative scenario.
 * SetRepresentativeScenarioID is the entry point: it stores the scenario, refilters the rows to
 * active pipes, and then runs FullRefresh. FullRefresh rebuilds the input field definitions and
 * swaps their columns in at fixed positions of a 14-column layout, so that layout and the order of
 * these calls must be kept.
 */
using System;
using System.Collections;
using System.ComponentModel;
using Syrofen.Support.Support;
using Syrofen.Domain;
using Syrofen.Domain.ModelingObjects;

using Syrofen.Framework;
using Syrofen.Framework.Application;
using Syrofen.Framework.Adapting;
using Syrofen.Framework.Manager;
using Syrofen.Framework.Support;
using Syrofen.Framework.EditorModel;

using Syrofen.Water.PipeBreak.Calculations;

using TextManager = Syrofen.Support.Support.TextManager;

namespace Syrofen.Water.PipeBreak.EditorModel.Domain
{
	public class PipeTableEditorModel : SelectableDomainElementTableEditorModelBase, IFlexGridTableEditorModel
	{
		/// <summary>
		/// Zero means no representative scenario is set. Alternative lookups then fall back to the
		/// active scenario, and every result column shows the no-data text.
		/// </summary>
		private int m_intRepresentativeScenarioID;
		/// <summary>
		/// Holds ColumnDefinition objects in display order. Each one refers to a field definition
		/// object found by name, so it must be replaced whenever that definition is replaced.
		/// </summary>
		private IList m_listColumnDefinitions;
		/// <summary>
		/// Caches the localized no-data text after its first lookup.
		/// </summary>
		private string m_stringNoDataAvailable;

		public PipeTableEditorModel(IModelingElementManager manager, NumericPresentationManager npm, DomainElementEventChannel channel, UndoManager undomanager, IDomainProject project)
			: base ("IdahoPipe", (int)PipeBreakElementType.IdahoPipe, manager, npm, channel, undomanager, project)
		{
			// Builds the 14 columns from field definitions that already exist by name, since each
			// column stores the definition that FieldDefinitionNamed returns.
			InitializeColumnDefinitions();
		}

		public void SetRepresentativeScenarioID(int scenarioID)
		{
			// An unknown ID is ignored and the previous value is kept, which may still be zero.
			// The filter and refresh below run either way.
			if (Manager.DomainDataSet.Exists(scenarioID))
			{
				RepresentativeScenarioID = scenarioID;
			}

			// Rows must be filtered before FullRefresh raises its change event, so listeners
			// reload against the new row set.
			FilterActivePipes();

			FullRefresh();
		}

		public string GetRowLabelAt(int aindex)
		{
			// With no project, or a closed one, no row label can be built, so an empty string is
			// returned.
			if (Project == null)
			{
				return string.Empty;
			}
			if ((Project != null) && (!Project.IsOpen))
			{
				return string.Empty;
			}
			IField elementIDField = Manager.ModelingElementField("ElementID");
			IField labelField = Manager.ModelingElementField("Label");
			// Builds the row header as "ID : Label"; for example, ID 42 with label P-1 gives "42 :
			// P-1".
			return elementIDField.GetValue(ElementIdAt(aindex)) + " : " + labelField.GetValue(ElementIdAt(aindex));
		}

		public void FullRefresh()
		{
			// Field definitions are rebuilt first so the alternative ID follows the current
			// scenario. The column calls that follow then look up these new definition objects by
			// name and replace the old ones.
			InitializePipeBreakInputFieldDefinitions();
			AddPipeBreakInputColumnDefinitions();
			AddPipeBreakCostColumnDefinition();
			// NewDataSet with an empty list tells listeners to reload the whole table rather than
			// apply individual item changes.
			OnItemsChanged(new ItemsChangedEventArgs(ItemChangeType.NewDataSet, new ArrayList()));
		}

		#region Overrides of IGridTableEditorModel
		/// <summary>
		/// Rows come only from the active-pipe filter, so rows cannot be added or removed here, but
		/// cells can be edited.
		/// </summary>
		public override bool AllowNew
		{
			get
			{
				return false;
			}
		}

		public override bool AllowEdit
		{
			get
			{
				return true;
			}
		}

		public override bool AllowRemove
		{
			get
			{
				return false;
			}
		}

		#endregion

		#region Implementation of IFlexGridTableEditorModel
		/// <summary>
		/// Created on first access so the constructor can add to it without a separate setup step.
		/// </summary>
		public IList ColumnDefinitions
		{
			get
			{
				if (m_listColumnDefinitions == null)
				{
					m_listColumnDefinitions = new ArrayList();
				}

				return m_listColumnDefinitions;
			}
		}

		public bool SupportsColumnLabelEditing
		{
			get
			{
				return false;
			}
		}

		public bool SupportsColumnReordering
		{
			get
			{
				return false;
			}
		}

		public bool SupportsColumnWidthResizing
		{
			get
			{
				return true;
			}
		}

		public bool SupportsRowHeightResizing
		{
			get
			{
				return false;
			}
		}

		public bool SupportsRowReordering
		{
			get
			{
				return false;
			}
		}

		public bool SupportsSorting
		{
			get
			{
				return true;
			}
		}

		public int RowHeaderColumnWidthInCharacters
		{
			get
			{
				// Width of the row header column, which shows the "ID : Label" text built by
				// GetRowLabelAt.
				return 15;
			}
		}
		#endregion

		protected override void InitializeElementIds()
		{
			// Starts with no rows; rows are filled only by FilterActivePipes when a representative
			// scenario is set.
			ElementIds = new HmIDCollection();
		}

		protected override void InitializeFieldDefinitions()
		{
			IField field = null;

			int pipeBreakAlternativeID = GetAlternativeID(AlternativeNames.AlternativeType.PipeBreak);

			field = Manager.ModelingElementField(FieldNames.State.ElementID);
			// ElementID is given a default value of 0.
			FieldDefinitions.Add(new DomainFieldDefinition(this, field, field.Name, 0));

			field = Manager.ModelingElementField(FieldNames.StandardProperty.Label);
			// Label is shown but marked read-only in this table.
			FieldDefinitions.Add(new DomainFieldDefinition(this, field, field.Name, ((IEditField)field).DefaultValue));
			((FieldDefinitionBase)(FieldDefinitions[FieldDefinitions.Count - 1])).ReadOnly = true;

			field = ResultField(GetFieldName(Idaho_Pipe_LengthResults.FieldDesignator.Pipe_UnifiedLength), Idaho_Pipe_LengthResults.Name);
			// Each result definition gets a GetValueDelegate, so its value comes from the matching
			// getter below. That getter reads the representative scenario and turns NaN into the
			// no-data text.
			FieldDefinitions.Add(new UnitizedResultNonTimeVariantFieldDefinition(this, (IResultNonTimeVariantField)field, Manager.DomainDataSet.ScenarioManager, NumericPresentationManager[((IDomainField)field).FieldType.NumericFormatterName]));
			((ResultFieldDefinitionBase)FieldDefinitions[FieldDefinitions.Count - 1]).GetValueDelegate = new GetValueDelegate(GetUnifiedLengthValue);

			// Places the editable pipe-break inputs between the length result and the break-rate
			// results in the definition list.
			InitializePipeBreakInputFieldDefinitions();

			field = ResultField(GetFieldName(PipeBreakResults.FieldDesignator.BreakRate), PipeBreakResults.Name);
			FieldDefinitions.Add(new UnitizedResultNonTimeVariantFieldDefinition(this, (IResultNonTimeVariantField)field, Manager.DomainDataSet.ScenarioManager, NumericPresentationManager[((IDomainField)field).FieldType.NumericFormatterName]));
			((ResultFieldDefinitionBase)FieldDefinitions[FieldDefinitions.Count - 1]).GetValueDelegate = new GetValueDelegate(GetBreakRateValue);

			field = ResultField(GetFieldName(PipeBreakResults.FieldDesignator.GroupBreakRate), PipeBreakResults.Name);
			FieldDefinitions.Add(new UnitizedResultNonTimeVariantFieldDefinition(this, (IResultNonTimeVariantField)field, Manager.DomainDataSet.ScenarioManager, NumericPresentationManager[((IDomainField)field).FieldType.NumericFormatterName]));
			((ResultFieldDefinitionBase)FieldDefinitions[FieldDefinitions.Count - 1]).GetValueDelegate = new GetValueDelegate(GetGroupBreakRateValue);

			field = ResultField(GetFieldName(PipeBreakResults.FieldDesignator.WeightedBreakRate), PipeBreakResults.Name);
			FieldDefinitions.Add(new UnitizedResultNonTimeVariantFieldDefinition(this, (IResultNonTimeVariantField)field, Manager.DomainDataSet.ScenarioManager, NumericPresentationManager[((IDomainField)field).FieldType.NumericFormatterName]));
			((ResultFieldDefinitionBase)FieldDefinitions[FieldDefinitions.Count - 1]).GetValueDelegate = new GetValueDelegate(GetWeightedBreakRateValue);

			field = ResultField(GetFieldName(PipeBreakResults.FieldDesignator.ProjectedBreaks), PipeBreakResults.Name);
			FieldDefinitions.Add(new UnitizedResultNonTimeVariantFieldDefinition(this, (IResultNonTimeVariantField)field, Manager.DomainDataSet.ScenarioManager, NumericPresentationManager[((IDomainField)field).FieldType.NumericFormatterName]));
			((ResultFieldDefinitionBase)FieldDefinitions[FieldDefinitions.Count - 1]).GetValueDelegate = new GetValueDelegate(GetProjectedBreaksValue);

			field = ResultField(GetFieldName(PipeBreakResults.FieldDesignator.AnnualExpectedBreakCost), PipeBreakResults.Name);
			FieldDefinitions.Add(new UnitizedResultNonTimeVariantFieldDefinition(this, (IResultNonTimeVariantField)field, Manager.DomainDataSet.ScenarioManager, NumericPresentationManager[((IDomainField)field).FieldType.NumericFormatterName]));
			((ResultFieldDefinitionBase)FieldDefinitions[FieldDefinitions.Count - 1]).GetValueDelegate = new GetValueDelegate(GetAnnualCostValue);

			field = ResultField(GetFieldName(PipeBreakResults.FieldDesignator.PresentWorthFactor), PipeBreakResults.Name);
			FieldDefinitions.Add(new UnitizedResultNonTimeVariantFieldDefinition(this, (IResultNonTimeVariantField)field, Manager.DomainDataSet.ScenarioManager, NumericPresentationManager[((IDomainField)field).FieldType.NumericFormatterName]));
			((ResultFieldDefinitionBase)FieldDefinitions[FieldDefinitions.Count - 1]).GetValueDelegate = new GetValueDelegate(GetPresentWorthFactorValue);
		}

		private void InitializePipeBreakInputFieldDefinitions()
		{
			// Any earlier definitions with these names are removed first, so repeated refreshes do
			// not add duplicates. The new ones are appended at the end of FieldDefinitions, but
			// columns find them by name, so their list position does not matter.
			FieldDefinitions.Remove(FieldDefinitionNamed(GetFieldNameWithAlternativeTypePostFix(PipeBreakDomainElement.FieldDesignator.Breaks, AlternativeNames.AlternativeType.PipeBreak)));
			FieldDefinitions.Remove(FieldDefinitionNamed(GetFieldNameWithAlternativeTypePostFix(PipeBreakDomainElement.FieldDesignator.CostOfBreak, AlternativeNames.AlternativeType.PipeBreak)));
			FieldDefinitions.Remove(FieldDefinitionNamed(GetFieldNameWithAlternativeTypePostFix(PipeBreakDomainElement.FieldDesignator.LocalLengthPipeHistory, AlternativeNames.AlternativeType.PipeBreak)));
			FieldDefinitions.Remove(FieldDefinitionNamed(GetFieldNameWithAlternativeTypePostFix(PipeBreakDomainElement.FieldDesignator.PipeBreakGroupID, AlternativeNames.AlternativeType.PipeBreak)));
			FieldDefinitions.Remove(FieldDefinitionNamed(GetFieldNameWithAlternativeTypePostFix(PipeBreakDomainElement.FieldDesignator.UseLocalLengthPipeHistory, AlternativeNames.AlternativeType.PipeBreak)));

			// Each input field is resolved against the pipe-break alternative ID of the current
			// scenario, which is why these definitions are rebuilt whenever the scenario changes.
			IField field = DomainElementField(GetFieldNameWithAlternativeTypePostFix(PipeBreakDomainElement.FieldDesignator.Breaks, AlternativeNames.AlternativeType.PipeBreak), AlternativeNames.AlternativeType.PipeBreak);
			FieldDefinitions.Add(new DomainFieldDefinition(this, field, field.Name, ((IEditField)field).DefaultValue));

			field = DomainElementField(GetFieldNameWithAlternativeTypePostFix(PipeBreakDomainElement.FieldDesignator.UseLocalLengthPipeHistory, AlternativeNames.AlternativeType.PipeBreak), AlternativeNames.AlternativeType.PipeBreak);
			FieldDefinitions.Add(new DomainFieldDefinition(this, field, field.Name, ((IEditField)field).DefaultValue));

			field = DomainElementField(GetFieldNameWithAlternativeTypePostFix(PipeBreakDomainElement.FieldDesignator.LocalLengthPipeHistory, AlternativeNames.AlternativeType.PipeBreak), AlternativeNames.AlternativeType.PipeBreak);
			// This column's read-only state is decided for each row by GetLocalHistoryReadOnly.
			FieldDefinitions.Add(new UnitizedDomainFieldDefinition(this, field, field.Name, ((IEditField)field).DefaultValue, NumericPresentationManager[((IDomainField)field).FieldType.NumericFormatterName]));
			((FieldDefinitionBase)FieldDefinitions[FieldDefinitions.Count - 1]).ReadOnlyDelegate = new ReadOnlyDelegate(GetLocalHistoryReadOnly);

			field = new ReferenceField(DomainElementField(GetFieldNameWithAlternativeTypePostFix(PipeBreakDomainElement.FieldDesignator.PipeBreakGroupID, AlternativeNames.AlternativeType.PipeBreak), AlternativeNames.AlternativeType.PipeBreak) as IEditField); // special for reference -- use the edit field version
			// The choice list is pick-only. Each entry shows its Key text and stores its Value,
			// which matches the DictionaryEntryEx pairs returned by GetBreakGroups.
			FieldDefinitions.Add(new ChoiceDomainFieldDefinition(this, field, field.Name, ((IEditField)field).DefaultValue)); // use the edit field default value
			((ChoiceDomainFieldDefinition)FieldDefinitions[FieldDefinitions.Count - 1]).PickOnly = true;
			((ChoiceDomainFieldDefinition)FieldDefinitions[FieldDefinitions.Count - 1]).ChoiceDisplayMember = "Key";
			((ChoiceDomainFieldDefinition)FieldDefinitions[FieldDefinitions.Count - 1]).ChoiceValueMember = "Value";
			((ChoiceDomainFieldDefinition)FieldDefinitions[FieldDefinitions.Count - 1]).SupportsNoPositionChoicesDelegate = true;
			((ChoiceDomainFieldDefinition)FieldDefinitions[FieldDefinitions.Count - 1]).ChoicesDelegate = new ChoicesDelegate(GetBreakGroups);

			field = DomainElementField(GetFieldNameWithAlternativeTypePostFix(PipeBreakDomainElement.FieldDesignator.CostOfBreak, AlternativeNames.AlternativeType.PipeBreak), AlternativeNames.AlternativeType.PipeBreak);
			FieldDefinitions.Add(new UnitizedDomainFieldDefinition(this, field, field.Name, ((IEditField)field).DefaultValue, NumericPresentationManager[((IDomainField)field).FieldType.NumericFormatterName]));
		}

		private int GetAlternativeID(string alternativeTypeName)
		{
			IScenario scenario = null;
			// When no representative scenario is set, the active scenario decides which
			// alternative is used.
			if (0 == RepresentativeScenarioID)
			{
				scenario = Manager.DomainDataSet.ScenarioManager.Element(Manager.DomainDataSet.ScenarioManager.ActiveScenarioID) as IScenario;
			}
			else
			{
				scenario = Manager.DomainDataSet.ScenarioManager.Element(RepresentativeScenarioID) as IScenario;
			}
			return scenario.AlternativeID(alternativeTypeName);
		}
	
		private IField DomainElementField(string name, string alternativeTypeName)
		{
			// Looks up a field of the given alternative type for the IdahoPipe element type, using
			// the alternative ID that the chosen scenario currently has.
			return Manager.DomainDataSet.FieldManager.AlternativeField(name, alternativeTypeName, "IdahoPipe", GetAlternativeID(alternativeTypeName));
		}
	
		private IField ResultField(string name, string resultRecordTypeName)
		{
			return DomainElementManager.ResultField(name, resultRecordTypeName);
		}

		private void InitializeColumnDefinitions()
		{
			// The initial layout is 0 ElementID, 1 Label, 2 unified length, 3 to 6 inputs, 7 to 9
			// break rates, 10 cost of break, and 11 to 13 results, giving 14 columns. The widths
			// are in characters.
			ColumnDefinitions.Add(new ColumnDefinition(FieldDefinitionNamed("ElementID"), 8));
			ColumnDefinitions.Add(new ColumnDefinition(FieldDefinitionNamed("Label"), 18));
			ColumnDefinitions.Add(new ColumnDefinition(FieldDefinitionNamed("IdahoPipeLengthResults_PipeUnifiedLength"), 18));

			// Here the count is 3, so nothing is removed and inserting at 3 to 6 simply appends
			// the four input columns.
			AddPipeBreakInputColumnDefinitions();

			ColumnDefinitions.Add(new ColumnDefinition(FieldDefinitionNamed("PipeBreakResults_BreakRate"), 18));
			ColumnDefinitions.Add(new ColumnDefinition(FieldDefinitionNamed("PipeBreakResults_GroupBreakRate"), 18));
			ColumnDefinitions.Add(new ColumnDefinition(FieldDefinitionNamed("PipeBreakResults_WeightedBreakRate"), 18));

			// The count is 10 at this point, so no removal happens and inserting at 10 appends the
			// cost column.
			AddPipeBreakCostColumnDefinition();

			ColumnDefinitions.Add(new ColumnDefinition(FieldDefinitionNamed("PipeBreakResults_ProjectedBreaks"), 12));
			ColumnDefinitions.Add(new ColumnDefinition(FieldDefinitionNamed("PipeBreakResults_AnnualExpectedBreakCost"), 12));
			ColumnDefinitions.Add(new ColumnDefinition(FieldDefinitionNamed("PipeBreakResults_PresentWorthFactor"), 12));
		}

		private void AddPipeBreakInputColumnDefinitions()
		{
			// remove the pipe break input columns -- this assumes no columns have been added after them already
			if (ColumnDefinitions.Count == 14)
			{
				// Columns are removed from the highest index down so each remaining index stays
				// valid; removing 3 first would shift the later input columns.
				ColumnDefinitions.RemoveAt(6);
				ColumnDefinitions.RemoveAt(5);
				ColumnDefinitions.RemoveAt(4);
				ColumnDefinitions.RemoveAt(3);
			}

			// Inserts put the inputs back at positions 3 to 6, now pointing at the field
			// definitions rebuilt just before this call.
			ColumnDefinitions.Insert(3, new ColumnDefinition(FieldDefinitionNamed("PipeBreak_Breaks"), 12));
			ColumnDefinitions.Insert(4, new ColumnDefinition(FieldDefinitionNamed("PipeBreak_UseLocalLengthPipeHistory"), 12));
			ColumnDefinitions.Insert(5, new ColumnDefinition(FieldDefinitionNamed("PipeBreak_LengthPipeHistory"), 18));
			ColumnDefinitions.Insert(6, new ColumnDefinition(FieldDefinitionNamed("PipeBreak_PipeBreakGroupID"), 20));
		}

		private void AddPipeBreakCostColumnDefinition()
		{
			// remove the pipe break cost definition if present -- this assumes no columns have been added after them already
			if (ColumnDefinitions.Count == 14)
			{
				// During a refresh the full layout has 14 columns, so index 10 is the old
				// cost-of-break column.
				ColumnDefinitions.RemoveAt(10);
			}

			ColumnDefinitions.Insert(10, new ColumnDefinition(FieldDefinitionNamed("PipeBreak_CostOfBreak"), 12));
		}

		private string GetNoDataAvailableValue()
		{
			if (m_stringNoDataAvailable == null)
			{
				m_stringNoDataAvailable = TextManager.Current["NoDataAvailable_ShortText"];
			}

			return m_stringNoDataAvailable;
		}

		private object GetValue(object value)
		{
			// Only a double NaN becomes the no-data text; every other value, including non-double
			// ones, is returned as it is.
			if (value is double && Double.IsNaN((double)value))
			{
				return GetNoDataAvailableValue();
			}
			return value;
		}

		private void FilterActivePipes()
		{
			// Grab the "filter" field.
			IField filterField = DomainElementField("HMIActiveTopologyIsActive", "HMIActiveTopology");

			// Build filter criteria - only interested in Active Pipes.
			FilterContextCollection filterCriteria = new FilterContextCollection();
			// Keeps only elements whose active-topology flag equals true.
			filterCriteria.Add(filterField, ComparisonOperator.EqualTo, true);

			// Return all elements with a "true" value.
			ElementIds = (HmIDCollection)((ISelectableManager)Manager).SelectElementIDs(new SortContextCollection(), filterCriteria);

			// Copy the element ids into a new collection.
			HmIDCollection filteredElementIds = new HmIDCollection();
			try
			{
				// The IDs are copied into a new collection so the collection returned by the
				// selection can be disposed in the finally block, even if copying fails.
				filteredElementIds = new HmIDCollection(ElementIds.Count);
				for (int i=0; i<ElementIds.Count; i++)
				{
					filteredElementIds.Add(ElementIds[i]);
				}
			}
			finally 
			{
				if (ElementIds is IDisposable)
				{
					((IDisposable)ElementIds).Dispose();
				}
			}
			// ElementIds and SelectedIds now hold the same collection instance, so every row shown
			// starts out selected.
			ElementIds = filteredElementIds;
			SelectedIds = filteredElementIds;
		}

		private int RepresentativeScenarioID
		{
			get
			{
				return m_intRepresentativeScenarioID;
			}
			set
			{
				m_intRepresentativeScenarioID = value;
			}
		}

		private IDomainElementManager DomainElementManager
		{
			get
			{
				// Returns null when the manager is not an IDomainElementManager.
				return Manager as IDomainElementManager;
			}
		}

		private object GetUnifiedLengthValue (IFieldDefinition fd, int id)
		{
			int scenarioID = RepresentativeScenarioID;
			// With no representative scenario set, there is no scenario to read results from, so
			// the no-data text is shown instead.
			if (0 == scenarioID)
			{
				return GetNoDataAvailableValue();
			}

			IResultNonTimeVariantField resultField = (IResultNonTimeVariantField)ResultField("IdahoPipeLengthResults_PipeUnifiedLength", "IdahoPipeLengthResults");
			// Reads the stored result for this element in the representative scenario; a NaN
			// result is shown as the no-data text.
			return GetValue(resultField.GetValue(id, scenarioID));
		}

		private bool GetLocalHistoryReadOnly(IFieldDefinition fd, int id)
		{
			IDomainFieldDefinition useLocalHistoryFieldDef = (IDomainFieldDefinition)FieldDefinitionNamed("PipeBreak_UseLocalLengthPipeHistory");
			// The local length history cell is editable only while the same row's
			// use-local-history flag is true. For example, a flag of false makes the cell
			// read-only.
			return !((bool)useLocalHistoryFieldDef.GetValue(id));
		}

		private object GetBreakRateValue (IFieldDefinition fd, int id)
		{
			int scenarioID = RepresentativeScenarioID;
			if (0 == scenarioID)
			{
				return GetNoDataAvailableValue();
			}

			IResultNonTimeVariantField resultField = (IResultNonTimeVariantField)ResultField("PipeBreakResults_BreakRate", "PipeBreakResults");
			return GetValue(resultField.GetValue(id, scenarioID));
		}

		private object GetProjectedBreaksValue (IFieldDefinition fd, int id)
		{
			int scenarioID = RepresentativeScenarioID;
			if (0 == scenarioID)
			{
				return GetNoDataAvailableValue();
			}

			IResultNonTimeVariantField resultField = (IResultNonTimeVariantField)ResultField("PipeBreakResults_ProjectedBreaks", "PipeBreakResults");
			return GetValue(resultField.GetValue(id, scenarioID));
		}

		private object GetAnnualCostValue (IFieldDefinition fd, int id)
		{
			int scenarioID = RepresentativeScenarioID;
			if (0 == scenarioID)
			{
				return GetNoDataAvailableValue();
			}

			IResultNonTimeVariantField resultField = (IResultNonTimeVariantField)ResultField("PipeBreakResults_AnnualExpectedBreakCost", "PipeBreakResults");
			return GetValue(resultField.GetValue(id, scenarioID));
		}

		private object GetPresentWorthFactorValue (IFieldDefinition fd, int id)
		{
			int scenarioID = RepresentativeScenarioID;
			if (0 == scenarioID)
			{
				return GetNoDataAvailableValue();
			}

			IResultNonTimeVariantField resultField = (IResultNonTimeVariantField)ResultField("PipeBreakResults_PresentWorthFactor", "PipeBreakResults");
			return GetValue(resultField.GetValue(id, scenarioID));
		}

		private object GetGroupBreakRateValue (IFieldDefinition fd, int id)
		{
			int scenarioID = RepresentativeScenarioID;
			if (0 == scenarioID)
			{
				return GetNoDataAvailableValue();
			}

			IResultNonTimeVariantField resultField = (IResultNonTimeVariantField)ResultField("PipeBreakResults_GroupBreakRate", "PipeBreakResults");
			return GetValue(resultField.GetValue(id, scenarioID));
		}

		private object GetWeightedBreakRateValue (IFieldDefinition fd, int id)
		{
			int scenarioID = RepresentativeScenarioID;
			if (0 == scenarioID)
			{
				return GetNoDataAvailableValue();
			}

			IResultNonTimeVariantField resultField = (IResultNonTimeVariantField)ResultField("PipeBreakResults_WeightedBreakRate", "PipeBreakResults");
			return GetValue(resultField.GetValue(id, scenarioID));
		}

		/// <summary>
		/// Supplies the choice list for the break group column of one row.
		/// </summary>
		private IList GetBreakGroups(IFieldDefinition fd, int id)
		{
			IList choices = null;

			if (!Project.IsOpen)
			{
				// A closed project gets a list with only the bracketed "none" entry, whose value
				// is 0.
				choices = new ArrayList();
				choices.Add(new DictionaryEntryEx(TextManager.Current["noneWithBrackets"], 0));
			}
			else
			{
				// The choices are the pipe group support elements plus a "none" entry with value
				// 0, labelled using the project's element identifier format.
				ModelingElementManagerWrapper choiceElementManager = new ModelingElementManagerWrapper(Manager.DomainDataSet.SupportElementManager((int)SupportElementType.IdahoPipeGroup),
					true, 
					new DictionaryEntryEx(TextManager.Current["noneWithBrackets"], 0), 
					Project.Options.ElementIdentifierFormat);

				choices = choiceElementManager.AvailableChoices(fd, id);
			}

			return choices;
		}
	}
}
