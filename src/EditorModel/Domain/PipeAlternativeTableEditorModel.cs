/*
 * Builds a table editor model whose rows are modeling elements, with columns for ID, label and
 * five pipe break alternative fields: break count, a flag for using a local length history, that
 * history, a break group choice and the cost of a break. The constructor stores the alternative
 * and the parent UI model, then builds field definitions and then column definitions.
 * Alternative-backed fields are cached under a pair of field name and alternative type name.
 * SetActiveAlternativeID pushes a new alternative ID into every cached field of that type.
 * Delegates decide per row whether the history is read-only and which break groups can be picked.
 */
#region Using directives

using System.Collections;
using Syrofen.Domain;
using Syrofen.Domain.ModelingObjects;
using Syrofen.Framework.Adapting;
using Syrofen.Framework.Application;
using Syrofen.Framework.Manager;
using Syrofen.Framework.Support;
using Syrofen.Support.Support;

#endregion // Using directives

namespace Syrofen.Water.PipeBreak.EditorModel.Domain
{
	public class PipeAlternativeTableEditorModel : SelectableDomainElementTableEditorModelBase, IAlternativeTableEditorModel
	{
		#region Constructors and destructor - public

		/// <summary>
		/// The alternative must be stored before the initializers run, because both return early
		/// when it is null and would leave the table with no fields and no columns.
		/// </summary>
		public PipeAlternativeTableEditorModel(IModelingElementManager amanager, NumericPresentationManager anpm, DomainElementEventChannel achannel, UndoManager aundomanager, IDomainProject aprojectDomain, IAlternative alternative, IParentFormUIModel parentFormUIModel)
			: base("PipeBreakAlternativeEditorModel", (int)ModelingElementType.IdahoPipe, amanager, anpm, achannel, aundomanager, aprojectDomain)
		{
			m_alternative = alternative;
			m_parentFormUIModel = parentFormUIModel;
			// Field definitions must exist first, because each column looks up its definition by
			// field name.
			InitializeFieldDefinitions();
			InitializeColumnDefinitions();
		}

		#endregion // Constructors and destructor - public

		#region Methods - public

		/// <summary>
		/// Returns 0 for a type with no stored ID. DomainElementField passes this value when it
		/// creates a field, so fields created before any SetActiveAlternativeID call start at 0.
		/// </summary>
		public int GetActiveAlternativeID(string alternativeTypeName)
		{
			if (alternativeIDsDictionary.Contains(alternativeTypeName))
			{
				return (int)alternativeIDsDictionary[alternativeTypeName];
			}
			else
			{
				return 0;
			}
		}

		/// <summary>
		/// The ID is stored first so that fields created later pick it up, then each cached field
		/// of the same type is updated. For example, ("PipeBreak", 5) sets ActiveAlternativeID to 5
		/// on every cached PipeBreak field.
		/// </summary>
		public void SetActiveAlternativeID(string alternativeTypeName, int alternativeID)
		{
			alternativeIDsDictionary[alternativeTypeName] = alternativeID;

			IDictionaryEnumerator fieldsEnumerator = fieldsDictionary.GetEnumerator();
			while (fieldsEnumerator.MoveNext())
			{
				// Keys are Pair(fieldName, alternativeTypeName), so Second holds the alternative
				// type name.
				if ((string)((Pair)fieldsEnumerator.Key).Second == alternativeTypeName)
				{
					((IAlternativeField)fieldsEnumerator.Value).ActiveAlternativeID = alternativeID;
				}
			}
		}

		/// <summary>
		/// Both values come from the element at the row index and are joined by " : ". For example,
		/// ID 12 with label P-1 gives "12 : P-1".
		/// </summary>
		public string GetRowLabelAt(int aindex)
		{
			IField fieldElementID = Manager.ModelingElementField("ElementID");
			IField fieldLabel = Manager.ModelingElementField("Label");

			return fieldElementID.GetValue(ElementIdAt(aindex)).ToString() + " : " + fieldLabel.GetValue(ElementIdAt(aindex)).ToString();
		}

		#endregion // Methods - public

		#region SelectableDomainElementTableEditorModelBase Overrides - public

		/// <summary>
		/// Gets a value indicating whether new rows can be added to the EditorModel through the UI.
		/// </summary>
		/// <value><c>true</c> if adding new rows is permitted; otherwise <c>false</c>.</value>
		/// <remarks>
		/// If <c>true</c> and <see cref="EditorModelBase.ReadOnly"/> is <c>false</c> or <c>null</c>,
		/// new elements may be manually added to the domain by the user.
		/// </remarks>
		public override bool AllowNew { get { return false; } }

		/// <summary>
		/// Gets a value indicating whether existing domain data in the EditorModel can be modified.
		/// </summary>
		/// <value><c>true</c> if editing modeling objects is permitted; otherwise <c>false</c>.</value>
		/// <remarks>
		/// If <c>true</c> and <see cref="EditorModelBase.ReadOnly"/> is <c>false</c> or <c>null</c>,
		/// existing elements may be modified manually.
		/// </remarks>
		public override bool AllowEdit { get { return true; } }

		/// <summary>
		/// Gets a value indicating whether rows can be removed from the EditorModel through the UI.
		/// </summary>
		/// <value><c>true</c> if removing rows is permitted; otherwise <c>false</c>.</value>
		/// <remarks>
		/// If <c>true</c> and <see cref="EditorModelBase.ReadOnly"/> is <c>false</c> or <c>null</c>,
		/// elements may be manually removed from the domain by the user.
		/// </remarks>
		public override bool AllowRemove { get { return false; } }

		#endregion // SelectableDomainElementTableEditorModelBase Overrides - public

		#region IAlternativeTableEditorModel Interface Implementation - public

		/// <summary>
		/// The list is created on first access, so callers such as InitializeColumnDefinitions
		/// never see null.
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

		/// <summary>
		/// Of these grid capability flags, only column width resizing and sorting are turned on.
		/// </summary>
		public bool SupportsColumnLabelEditing { get { return false; } }

		public bool SupportsColumnReordering { get { return false; } }

		public bool SupportsColumnWidthResizing { get { return true; } }

		public bool SupportsRowHeightResizing { get { return false; } }

		public bool SupportsRowReordering { get { return false; } }

		public bool SupportsSorting { get { return true; } }

		/// <summary>
		/// This window is passed as the first argument when the break group editor command runs.
		/// </summary>
		public object OwnerWindow
		{
			get { return m_ownerWindow; }
			set { m_ownerWindow = value; }
		}

		#endregion //IAlternativeTableEditorModel Interface Implementation - public

		#region Event Handlers - private

		/// <summary>
		/// Definitions are added in the same order the columns use. Label is forced read-only. The
		/// history's editability is decided per row. The group field becomes a pick-only choice
		/// list with an extra edit command.
		/// </summary>
		protected override void InitializeFieldDefinitions()
		{
			if (Alternative == null)
			{
				return;
			}

			IField field = null;

			// ID
			field = Manager.ModelingElementField("ElementID");
			// ElementID uses a default of 0 instead of the field's own DefaultValue.
			FieldDefinitions.Add(new DomainFieldDefinition(this, field, field.Name, 0));

			// Label
			field = Manager.ModelingElementField("Label");
			FieldDefinitions.Add(new DomainFieldDefinition(this, field, field.Name, ((IEditField)field).DefaultValue));
			((FieldDefinitionBase)FieldDefinitions[FieldDefinitions.Count - 1]).ReadOnly = true;

			// Breaks
			field = DomainElementField("PipeBreak_Breaks", "PipeBreak");
			FieldDefinitions.Add(new DomainFieldDefinition(this, field, field.Name, ((IEditField)field).DefaultValue));

			// Use Individual Pipe Length Histories
			field = DomainElementField("PipeBreak_UseLocalLengthPipeHistory", "PipeBreak");
			FieldDefinitions.Add(new DomainFieldDefinition(this, field, field.Name, ((IEditField)field).DefaultValue));

			// Actual pipe length history
			field = DomainElementField("PipeBreak_LengthPipeHistory", "PipeBreak");
			// The numeric formatter is looked up by the field type's formatter name, and
			// GetLocalHistoryReadOnly is called for each row to decide whether the value can be
			// edited.
			FieldDefinitions.Add(new UnitizedDomainFieldDefinition(this, field, field.Name, ((IEditField)field).DefaultValue, NumericPresentationManager[((IDomainField)field).FieldType.NumericFormatterName]));
			((FieldDefinitionBase)FieldDefinitions[FieldDefinitions.Count - 1]).ReadOnlyDelegate = new ReadOnlyDelegate(GetLocalHistoryReadOnly);

			// Pipe Break Group list
			field = new ReferenceField((DomainElementField("PipeBreak_PipeBreakGroupID", "PipeBreak") as IEditField));
			// The cached alternative field is wrapped in a ReferenceField. Choices from
			// GetBreakGroups show each entry's Key text and store its Value ID, and pick-only
			// stops users from typing free values.
			FieldDefinitions.Add(new ChoiceDomainFieldDefinition(this, field, field.Name, ((IEditField)field).DefaultValue));
			((ChoiceDomainFieldDefinition)FieldDefinitions[FieldDefinitions.Count - 1]).PickOnly = true;
			((ChoiceDomainFieldDefinition)FieldDefinitions[FieldDefinitions.Count - 1]).ChoiceDisplayMember = "Key";
			((ChoiceDomainFieldDefinition)FieldDefinitions[FieldDefinitions.Count - 1]).ChoiceValueMember = "Value";
			((ChoiceDomainFieldDefinition)FieldDefinitions[FieldDefinitions.Count - 1]).SupportsNoPositionChoicesDelegate = true;
			((ChoiceDomainFieldDefinition)FieldDefinitions[FieldDefinitions.Count - 1]).ChoicesDelegate = new ChoicesDelegate(GetBreakGroups);
			// Add an edit button to the field definition
			((IFieldDefinition)FieldDefinitions[FieldDefinitions.Count - 1]).ExtraEditCommands.Add(new CommandItem(TextManager.Current["EditPipeBreakGroup"], new SimpleCommand(new CommandDelegate(EditPipeBreakGroup))));

			// Cost of break
			field = DomainElementField("PipeBreak_CostOfBreak", "PipeBreak");
			FieldDefinitions.Add(new UnitizedDomainFieldDefinition(this, field, field.Name, ((IEditField)field).DefaultValue, NumericPresentationManager[((IDomainField)field).FieldType.NumericFormatterName]));
		}

		#endregion // Event Handlers - private

		#region Methods - private

		/// <summary>
		/// On the first request for a name and type pair, this resolves the alternative type's Id
		/// and creates a field bound to the current active alternative ID. Later requests return
		/// the same instance, so updates from SetActiveAlternativeID reach the fields already held
		/// by the definitions.
		/// </summary>
		private IField DomainElementField(string fieldName, string alternativeTypeName)
		{
			Pair fieldInfo = new Pair(fieldName, alternativeTypeName);

			if (!fieldsDictionary.Contains(fieldInfo))
			{
				int alternativeTypeId = Manager.DomainDataSet.DomainDataSetType().AlternativeType(alternativeTypeName).Id;

				fieldsDictionary[fieldInfo] = Manager.DomainDataSet.FieldManager.AlternativeField(fieldName, alternativeTypeId, (int)ModelingElementType.IdahoPipe, GetActiveAlternativeID(alternativeTypeName));
			}

			return (IField)fieldsDictionary[fieldInfo];
		}

		/// <summary>
		/// Every name here must match a field name added in InitializeFieldDefinitions for
		/// FieldDefinitionNamed to find it. Like that method, this one returns early when
		/// Alternative is null.
		/// </summary>
		private void InitializeColumnDefinitions()
		{
			if (Alternative == null)
			{
				return;
			}

			// ID
			ColumnDefinitions.Add(new ColumnDefinition(FieldDefinitionNamed("ElementID"), 8));

			// Label
			ColumnDefinitions.Add(new ColumnDefinition(FieldDefinitionNamed("Label"), 18));

			// Breaks
			ColumnDefinitions.Add(new ColumnDefinition(FieldDefinitionNamed("PipeBreak_Breaks"), 12));

			// Use Individual Pipe Length Histories
			ColumnDefinitions.Add(new ColumnDefinition(FieldDefinitionNamed("PipeBreak_UseLocalLengthPipeHistory"), 12));

			// Actual pipe length history
			ColumnDefinitions.Add(new ColumnDefinition(FieldDefinitionNamed("PipeBreak_LengthPipeHistory"), 18));

			// Pipe Break Group list
			ColumnDefinitions.Add(new ColumnDefinition(FieldDefinitionNamed("PipeBreak_PipeBreakGroupID"), 20));

			// 'Cost of break
			ColumnDefinitions.Add(new ColumnDefinition(FieldDefinitionNamed("PipeBreak_CostOfBreak"), 12));
		}

		/// <summary>
		/// Does nothing without a parent UI model. Otherwise it passes the owner window, null and
		/// the alternative's Id as the command arguments.
		/// </summary>
		private void EditPipeBreakGroup()
		{
			if (ParentFormUIModel != null)
			{
				ParentFormUIModel.ExecuteCommand(CommandType.PipeBreakPipeBreakGroupEditor, new object[] { OwnerWindow, null, Alternative.Id });
			}
		}

		#endregion // Methods - private

		#region Properties - private

		private IAlternative Alternative { get { return m_alternative; } }

		private IParentFormUIModel ParentFormUIModel { get { return m_parentFormUIModel; } }

		#endregion // Properties - private

		#region Delegate Functions - private

		/// <summary>
		/// The history is read-only whenever the row's UseLocalLengthPipeHistory value is false.
		/// For example, false returns true, and the cell cannot be edited. The cast requires that
		/// value to be a boolean.
		/// </summary>
		private bool GetLocalHistoryReadOnly(IFieldDefinition fd, int id)
		{
			IDomainFieldDefinition useLocalLengthPipeHistoryFD = (IDomainFieldDefinition)FieldDefinitionNamed("PipeBreak_UseLocalLengthPipeHistory");
			return !(bool)useLocalLengthPipeHistoryFD.GetValue(id);
		}

	    /// <summary>
	    /// When no project is open, the list holds only the bracketed "none" entry with value 0.
	    /// Otherwise the break group support elements are wrapped with that same none entry and the
	    /// project's element identifier format, and the wrapper supplies the choices for the row.
	    /// </summary>
	    private IList GetBreakGroups(IFieldDefinition fd, int id)
		{
            IList choices = null;

			if (!Project.IsOpen)
			{
			    choices = new ArrayList();
                choices.Add(new DictionaryEntryEx(TextManager.Current["noneWithBrackets"], 0));

                return choices;
			}

			ModelingElementManagerWrapper supportWrapper = new ModelingElementManagerWrapper(Manager.DomainDataSet.SupportElementManager((int)ModelingElementType.PipeBreakGroup), true, new DictionaryEntryEx(TextManager.Current["noneWithBrackets"], 0), Project.Options.ElementIdentifierFormat);
		    choices = supportWrapper.AvailableChoices(fd, id);

		    return choices;
        }

		/// <summary>
		/// Caches alternative fields by Pair(fieldName, alternativeTypeName), so a field is created
		/// only once for the life of this model.
		/// </summary>
		private Hashtable fieldsDictionary = new Hashtable();
		/// <summary>
		/// Maps each alternative type name to its active alternative ID, as boxed ints.
		/// </summary>
		private Hashtable alternativeIDsDictionary = new Hashtable();
		private IList m_listColumnDefinitions;
		private IAlternative m_alternative;
		private IParentFormUIModel m_parentFormUIModel;
		private object m_ownerWindow;

		#endregion // Delegate Functions - private
	}
}
