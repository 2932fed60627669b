// Stand-in host: editor models over an alternative, commands, and the parent form's commands.
using System;
using System.Collections;
using Syrofen.Domain;
using Syrofen.Framework.Adapting;
using Syrofen.Framework.Application;
using Syrofen.Framework.Manager;
using Syrofen.Framework.Support;
using Syrofen.Framework.Windows.Forms.XtraReports.Support;
using Syrofen.Support.Support;

namespace Syrofen.Framework.Support
{
    public delegate void CommandDelegate();

    public class SimpleCommand
    {
        private readonly CommandDelegate m_command;

        public SimpleCommand(CommandDelegate aCommand)
        {
            m_command = aCommand;
        }

        public void Execute()
        {
            m_command();
        }
    }

    public class CommandItem
    {
        public CommandItem(string aLabel, SimpleCommand aCommand)
        {
            Label = aLabel;
            Command = aCommand;
        }

        public string Label { get; private set; }
        public SimpleCommand Command { get; private set; }
    }
}

namespace Syrofen.Framework.Application
{
    public enum CommandType
    {
        PipeBreakGroupForm,
        PipeBreakPipeBreakGroupEditor
    }

    public interface IParentFormUIModel
    {
        void ExecuteCommand(CommandType aCommandType, object[] aArguments);
    }
}

namespace Syrofen.Framework.EditorModel
{
    public interface IFlexGridTableEditorModel : ITableEditorModel
    {
        int RowHeaderColumnWidthInCharacters { get; }
    }
}

namespace Syrofen.Framework.Adapting
{
    public interface IAlternativeTableEditorModel : ITableEditorModel
    {
        int GetActiveAlternativeID(string alternativeTypeName);
        void SetActiveAlternativeID(string alternativeTypeName, int alternativeID);
    }
}

namespace Syrofen.Framework.Adapting
{
    /// <summary>
    /// The system record of one alternative: one element, the alternative itself.
    /// </summary>
    public abstract class SystemAlternativeRecordEditorModelBase : ElementEditorModelBase
    {
        private readonly UndoManager m_undoManager;

        protected SystemAlternativeRecordEditorModelBase(string astringName, IModelingElementManager amanagerModeling, NumericPresentationManager anpm, Syrofen.Framework.Support.DomainElementEventChannel achannel, UndoManager aundomanager, IAlternative aalternative, IApplicationModel aapplicationmodel, int aintPosition)
            : base(astringName, anpm)
        {
            Alternative = aalternative;
            m_undoManager = aundomanager;
            InitializeFieldDefinitions();
            Position = 0;
        }

        public IAlternative Alternative { get; private set; }

        public override UndoManager UndoManager
        {
            get { return m_undoManager; }
        }

        public override int Count
        {
            get { return 1; }
        }

        public int ElementId
        {
            get { return Alternative.Id; }
        }

        public override int ElementIdAt(int aposition)
        {
            return Alternative.Id;
        }

        /// <summary>
        /// A report of the record: one section listing each field with its value.
        /// </summary>
        public IReportGenerator NewReportGenerator(int aElementId)
        {
            XtraReportGenerator generator = new XtraReportGenerator(Name, TextManager.Current[Name], aElementId);
            generator.ReportSections.Add(new XtraReportCollectionSection(Name, TextManager.Current[Name], generator, this));
            return generator;
        }
    }
}

namespace Syrofen.Domain
{
    public interface IDomainElementType
    {
        int Id { get; }
    }
}

namespace Syrofen.Framework.Adapting
{
    /// <summary>
    /// The records of one alternative: the given table editor model's rows and columns.
    /// </summary>
    public abstract class AlternativeRecordTableEditorModelBase : ElementEditorModelBase, ISelectableTableEditorModel
    {
        private readonly ITableEditorModel m_tableEditorModel;

        protected AlternativeRecordTableEditorModelBase(ITableEditorModel tableEditorModel, IAlternative alternative, IDomainElementType domainElementType, IModelingElementManager manager, NumericPresentationManager numericPresentationManager, UndoManager undoManager, DomainElementEventChannel domainEventChannel, IDomainProject project)
            : base("PipeBreakAlternativeRecordTable", numericPresentationManager)
        {
            m_tableEditorModel = tableEditorModel;
            Alternative = alternative;
            Manager = manager;
            IAlternativeTableEditorModel alternativeTable = tableEditorModel as IAlternativeTableEditorModel;
            if (alternativeTable != null)
            {
                alternativeTable.SetActiveAlternativeID(((DomainDataSet)manager.DomainDataSet).AlternativeTypeName(alternative.Id), alternative.Id);
            }
        }

        public IAlternative Alternative { get; private set; }
        public IModelingElementManager Manager { get; private set; }

        public ITableEditorModel TableEditorModel
        {
            get { return m_tableEditorModel; }
        }

        public string Label
        {
            get { return TextManager.Current[m_tableEditorModel.Name]; }
        }

        public override IList ColumnDefinitions
        {
            get { return m_tableEditorModel.ColumnDefinitions; }
        }

        public override int Count
        {
            get { return m_tableEditorModel.Count; }
        }

        public override int ElementIdAt(int aposition)
        {
            return m_tableEditorModel.ElementIdAt(aposition);
        }

        public override IList FieldDefinitions
        {
            get { return m_tableEditorModel.FieldDefinitions; }
        }

        public TableEditorSortContext[] SortContext
        {
            get { return ((ISelectableTableEditorModel)m_tableEditorModel).SortContext; }
            set { ((ISelectableTableEditorModel)m_tableEditorModel).SortContext = value; }
        }

        public TableEditorFilterContext[] FilterContext
        {
            get { return ((ISelectableTableEditorModel)m_tableEditorModel).FilterContext; }
            set { ((ISelectableTableEditorModel)m_tableEditorModel).FilterContext = value; }
        }

        public void ApplySortFilter()
        {
            ((ISelectableTableEditorModel)m_tableEditorModel).ApplySortFilter();
        }

        /// <summary>
        /// Starts at the first row of the table.
        /// </summary>
        public void InitializeEditorModel()
        {
            Position = Count > 0 ? 0 : -1;
        }

        protected override void InitializeFieldDefinitions()
        {
        }
    }

    /// <summary>
    /// The form model of an alternative's records: the alternative and a new editor model of its
    /// system record, made by the factory the host gives.
    /// </summary>
    public class AlternativeRecordTableFormModelBase
    {
        private readonly IDomainProject m_project;
        private readonly Func<IAlternative, object> m_systemRecordEditorModelFactory;

        public AlternativeRecordTableFormModelBase(IDomainProject aProject, int aAlternativeID, string aAlternativeTypeName, Func<IAlternative, object> aSystemRecordEditorModelFactory)
        {
            m_project = aProject;
            AlternativeID = aAlternativeID;
            AlternativeTypeName = aAlternativeTypeName;
            m_systemRecordEditorModelFactory = aSystemRecordEditorModelFactory;
        }

        public int AlternativeID { get; private set; }
        public string AlternativeTypeName { get; private set; }

        public string CurrentProjectLabel
        {
            get { return m_project.Label; }
        }

        public string AlternativeLabel
        {
            get { return Alternative.Label; }
        }

        private IAlternative Alternative
        {
            get { return m_project.DomainDataSet.AlternativeManager(AlternativeTypeName).Element(AlternativeID); }
        }

        public object GetNewSystemRecordEditorModel()
        {
            return m_systemRecordEditorModelFactory(Alternative);
        }
    }
}

namespace Syrofen.Framework
{
    /// <summary>
    /// The names of the host's own fields.
    /// </summary>
    public static class FieldNames
    {
        public static class State
        {
            public const string ElementID = "ElementID";
        }

        public static class StandardProperty
        {
            public const string Label = "Label";
        }
    }
}
