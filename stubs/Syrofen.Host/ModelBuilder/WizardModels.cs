// Stand-in host: the wizard form and page models, the attribute choice model, the model
// builder's element type and field library with the table type records, and the undoable change
// of the current scenario.
using System;
using System.Collections;
using System.Linq;
using Syrofen.Domain;
using Syrofen.Framework.Application;
using Syrofen.Mapping.Support;
using Syrofen.ModelBuilder.Forms;
using Syrofen.Support.Support;

namespace Syrofen.Framework.Windows.Forms.Application
{
    public interface IWizardPageControlModel : IDisposable
    {
        string Description { get; }
        string Title { get; }
    }

    /// <summary>
    /// The model of a wizard page's control.
    /// </summary>
    public abstract class WizardPageControlModel : IWizardPageControlModel
    {
        public abstract string Description { get; }
        public abstract string Title { get; }

        public virtual void Dispose()
        {
        }
    }

    /// <summary>
    /// A page of a wizard: whether it may end the wizard, and the model of its control, made
    /// when first asked for.
    /// </summary>
    public abstract class WizardPageModel : IDisposable
    {
        private IWizardPageControlModel m_wizardPageControlModel;

        public abstract bool IsDynamic { get; }
        public abstract bool IsFinishEnabled { get; }
        public abstract bool ShouldBeVisited { get; }
        public abstract string Description { get; }
        public abstract string Title { get; }

        public IWizardPageControlModel WizardPageControlModel
        {
            get { return m_wizardPageControlModel ?? (m_wizardPageControlModel = NewWizardPageControlModel()); }
        }

        protected abstract IWizardPageControlModel NewWizardPageControlModel(params object[] aparameters);

        public virtual void Dispose()
        {
            if (m_wizardPageControlModel != null)
            {
                m_wizardPageControlModel.Dispose();
                m_wizardPageControlModel = null;
            }
        }
    }

    /// <summary>
    /// The model of a wizard form.
    /// </summary>
    public abstract class SyrofenWizardFormModel : SyrofenFormModel
    {
        protected SyrofenWizardFormModel(string aName, IApplicationModel aApplicationModel) : base(aName, aApplicationModel)
        {
        }
    }

    /// <summary>
    /// The fields offered for choice, one or several at a time.
    /// </summary>
    public class QuickAttributeSelectionUserControlModel
    {
        public QuickAttributeSelectionUserControlModel(IDomainApplicationModel aApplicationModel, FieldCollection aFields, bool aAllowsMultipleSelection, bool aShowsLabels)
        {
            ApplicationModel = aApplicationModel;
            Fields = aFields;
            AllowsMultipleSelection = aAllowsMultipleSelection;
            ShowsLabels = aShowsLabels;
        }

        public IDomainApplicationModel ApplicationModel { get; private set; }
        public FieldCollection Fields { get; private set; }
        public bool AllowsMultipleSelection { get; private set; }
        public bool ShowsLabels { get; private set; }
    }
}

namespace Syrofen.ModelBuilder.Domain
{
    public enum DomainElementShapeType
    {
        None,
        Node,
        Link
    }

    /// <summary>
    /// What names a model field: its name.
    /// </summary>
    public class FieldNameProperties
    {
        public FieldNameProperties(string aFieldName)
        {
            FieldName = aFieldName;
        }

        public string FieldName { get; private set; }
    }

    /// <summary>
    /// A kind of table: the element type its records go to and how they are laid out.
    /// </summary>
    public abstract class TableTypeRecordBase
    {
        protected TableTypeRecordBase(int aElementType, TableDataType aTableDataType)
        {
            ElementType = aElementType;
            TableDataType = aTableDataType;
        }

        public int ElementType { get; private set; }
        public TableDataType TableDataType { get; private set; }
    }

    /// <summary>
    /// A table of one record an element of a domain element type.
    /// </summary>
    public class DomainTableTypeRecord : TableTypeRecordBase
    {
        public DomainTableTypeRecord(int aElementType) : base(aElementType, TableDataType.Simple)
        {
        }
    }

    /// <summary>
    /// A table of rows of an element type's collection field.
    /// </summary>
    public class CollectionTableTypeRecord : TableTypeRecordBase
    {
        public CollectionTableTypeRecord(int aElementType, IField aCollectionField) : base(aElementType, TableDataType.Collection)
        {
            CollectionField = aCollectionField;
        }

        public IField CollectionField { get; private set; }
    }

    public static class HmModelBuilderDomainLibrary
    {
        /// <summary>
        /// Pipes are links and junctions nodes.
        /// </summary>
        public static DomainElementShapeType ShapeTypeOf(int aElementType)
        {
            switch ((ModelingElementType)aElementType)
            {
                case ModelingElementType.IdahoPipe:
                    return DomainElementShapeType.Link;
                case ModelingElementType.Junction:
                    return DomainElementShapeType.Node;
                default:
                    return DomainElementShapeType.None;
            }
        }

        /// <summary>
        /// The element type ids of a shape.
        /// </summary>
        public static ArrayList GetElementTypesForShapeType(DomainElementShapeType aShapeType, IDomainProject aProject)
        {
            return new ArrayList(Enum.GetValues(typeof(ModelingElementType)).Cast<int>().Where(t => ShapeTypeOf(t) == aShapeType).ToList());
        }

        public static bool IsLinkDomainType(IDomainDataSet aDomainDataSet, int aElementType)
        {
            return ShapeTypeOf(aElementType) == DomainElementShapeType.Link;
        }

        public static FieldNameProperties NewFieldPropertiesObject(IField aField, FieldNameProperties aCollectionFieldProperties)
        {
            return new FieldNameProperties(aField.Name);
        }

        /// <summary>
        /// The field named by the properties; none for no properties or a field the manager lacks.
        /// </summary>
        public static IField GetField(IModelingElementManager aManager, FieldNameProperties aFieldProperties)
        {
            try
            {
                return aFieldProperties == null ? new HmNoneField() : ((IDomainElementManager)aManager).DomainElementField(aFieldProperties.FieldName, null);
            }
            catch (ArgumentException)
            {
                return new HmNoneField();
            }
        }

        /// <summary>
        /// Values are not converted here, so no field has a unit to choose.
        /// </summary>
        public static bool FieldHasRealUnit(IField aField)
        {
            return false;
        }

        public static ArrayList GetAvailableUnits(IField aField)
        {
            return new ArrayList();
        }
    }
}

namespace Syrofen.Framework.Support
{
    /// <summary>
    /// Makes a scenario the current one and tells the scenario listeners; undo makes the former
    /// one current again. The map is not rebuilt, so the feature manager has nothing to redraw.
    /// </summary>
    public class UndoableScenarioMakeCurrentAction : UndoableActionBase
    {
        private readonly ScenarioEventChannel m_scenarioEventChannel;
        private readonly IScenarioManager m_scenarioManager;
        private readonly int m_scenarioID;
        private int m_formerScenarioID;

        public UndoableScenarioMakeCurrentAction(IDomainProject aProject, ScenarioEventChannel aScenarioEventChannel, IScenarioManager aScenarioManager,
            int aScenarioID, IFeatureManager aFeatureManager)
            : base(Syrofen.Support.Support.TextManager.Current["MakeScenarioCurrent"])
        {
            m_scenarioEventChannel = aScenarioEventChannel;
            m_scenarioManager = aScenarioManager;
            m_scenarioID = aScenarioID;
        }

        protected override void Do()
        {
            m_formerScenarioID = m_scenarioManager.ActiveScenarioID;
            MakeCurrent(m_scenarioID);
        }

        public override void Undo()
        {
            MakeCurrent(m_formerScenarioID);
        }

        private void MakeCurrent(int aScenarioID)
        {
            m_scenarioManager.ActiveScenarioID = aScenarioID;
            m_scenarioEventChannel.NotifyScenarioChanged(this, ScenarioChangeType.ActiveScenarioChanged, aScenarioID);
        }
    }
}
