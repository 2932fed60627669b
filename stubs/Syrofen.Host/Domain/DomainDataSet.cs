// Stand-in host: the in-memory data set, one id space for every element.
using System;
using System.Collections.Generic;
using System.IO;
using System.Xml;
using Syrofen.Support.Support;

namespace Syrofen.Domain
{
    public class Scenario : IScenario
    {
        private readonly Dictionary<string, int> m_alternativeIDs = new Dictionary<string, int>();

        public Scenario(int aId)
        {
            Id = aId;
        }

        public int Id { get; private set; }

        public int AlternativeID(string alternativeTypeName)
        {
            int id;
            return m_alternativeIDs.TryGetValue(alternativeTypeName, out id) ? id : 0;
        }

        public void SetAlternativeID(string aAlternativeTypeName, int aAlternativeID)
        {
            m_alternativeIDs[aAlternativeTypeName] = aAlternativeID;
        }

        public void AlternativeID(string alternativeTypeName, int alternativeID)
        {
            SetAlternativeID(alternativeTypeName, alternativeID);
        }

        public IEnumerable<KeyValuePair<string, int>> AlternativeIDs()
        {
            return m_alternativeIDs;
        }
    }

    /// <summary>
    /// The elements of one type: their ids, fields and selection.
    /// </summary>
    public partial class ElementManager : IDomainElementManager, ISupportElementManager, ISelectionSetManager, IAlternativeManager
    {
        protected readonly DomainDataSet m_domainDataSet;
        private readonly ModelingElementType m_elementType;

        public ElementManager(DomainDataSet aDomainDataSet, ModelingElementType aElementType)
        {
            m_domainDataSet = aDomainDataSet;
            m_elementType = aElementType;
        }

        public IDomainDataSet DomainDataSet
        {
            get { return m_domainDataSet; }
        }

        public ModelingElementType ElementType
        {
            get { return m_elementType; }
        }

        public int Count
        {
            get { return ElementIDs().Count; }
        }

        public HmIDCollection ElementIDs()
        {
            return m_domainDataSet.ElementIDs(m_elementType);
        }

        public object SelectElementIDs(SortContextCollection sortContexts, FilterContextCollection filterContexts)
        {
            return SortContextCollection.Apply(ElementIDs(), sortContexts, filterContexts);
        }

        public IField ModelingElementField(string name)
        {
            return m_domainDataSet.Field(name);
        }

        public IField DomainElementField(string name, string alternativeTypeName)
        {
            return m_domainDataSet.Field(name);
        }

        public IField ResultField(string name, string resultRecordTypeName)
        {
            return m_domainDataSet.Field(name);
        }

        public IField SupportElementField(string name)
        {
            return m_domainDataSet.Field(name);
        }

        public IField SelectionSetField(string name)
        {
            return m_domainDataSet.Field(name);
        }

        public IField SystemRecordField(string name)
        {
            return m_domainDataSet.Field(name);
        }

        IAlternative IAlternativeManager.Element(int id)
        {
            return new Alternative(m_domainDataSet, id);
        }

        IModelingElement ISupportElementManager.Element(int id)
        {
            return new ModelingElement(id);
        }

        /// <summary>
        /// A new element of this type with the label given.
        /// </summary>
        public int Add(string aLabel)
        {
            return m_domainDataSet.AddElement(m_elementType, 0, aLabel);
        }

        public void Delete(int aId)
        {
            m_domainDataSet.RemoveElement(aId);
        }
    }

    public class Alternative : IAlternative
    {
        private readonly DomainDataSet m_domainDataSet;

        public Alternative(DomainDataSet aDomainDataSet, int aId)
        {
            m_domainDataSet = aDomainDataSet;
            Id = aId;
        }

        public int Id { get; private set; }

        public string Label
        {
            get { return (string)m_domainDataSet.FieldTypeNamed("Label").GetValue(0, Id); }
        }

        public IField SystemRecordField(string name)
        {
            return m_domainDataSet.Field(name);
        }
    }

    /// <summary>
    /// The types of the data set: alternative types by name, field types by name.
    /// </summary>
    public class DomainDataSetType : IDomainElementType
    {
        private readonly DomainDataSet m_domainDataSet;

        public DomainDataSetType(DomainDataSet aDomainDataSet)
        {
            m_domainDataSet = aDomainDataSet;
        }

        public DomainDataSetType AlternativeType(string aAlternativeTypeName)
        {
            return new DomainDataSetType(m_domainDataSet) { Id = m_domainDataSet.AlternativeTypeID(aAlternativeTypeName) };
        }

        public DomainDataSetType ModelingElementType(ModelingElementType aModelingElementType)
        {
            return this;
        }

        public IDomainElementType DomainElementType(int aDomainElementTypeID)
        {
            return new DomainDataSetType(m_domainDataSet) { Id = aDomainElementTypeID };
        }

        public IDomainElementType DomainElementType(DomainElementType aDomainElementType)
        {
            return DomainElementType((int)aDomainElementType);
        }

        public int Id { get; private set; }

        public FieldType FieldType(string aName)
        {
            return m_domainDataSet.FieldTypeNamed(aName);
        }
    }

    public class ScenarioManager : ElementManager, IScenarioManager
    {
        public ScenarioManager(DomainDataSet aDomainDataSet) : base(aDomainDataSet, Domain.ModelingElementType.Scenario)
        {
        }

        public int ActiveScenarioID
        {
            get { return m_domainDataSet.ActiveScenarioID; }
            set { m_domainDataSet.ActiveScenarioID = value; }
        }

        public object Element(int id)
        {
            return m_domainDataSet.ScenarioOf(id);
        }
    }

    public class FieldManager : IFieldManager
    {
        private readonly DomainDataSet m_domainDataSet;

        public FieldManager(DomainDataSet aDomainDataSet)
        {
            m_domainDataSet = aDomainDataSet;
        }

        public IField ModelingElementField(string name, ModelingElementType modelingElementType, int elementTypeID)
        {
            return m_domainDataSet.Field(name);
        }

        public IField DomainElementField(string name, string alternativeTypeName, string domainElementTypeName)
        {
            return m_domainDataSet.Field(name);
        }

        public IField AlternativeField(string name, string alternativeTypeName, string domainElementTypeName, int alternativeID)
        {
            return m_domainDataSet.Field(name, () => alternativeID);
        }

        public IField ResultField(string name, string numericalEngineName, string resultRecordTypeName)
        {
            return m_domainDataSet.Field(name);
        }

        public IField AlternativeField(string name, int alternativeTypeID, int domainElementTypeID, int alternativeID)
        {
            return m_domainDataSet.Field(name, () => alternativeID);
        }

        public IField SupportElementField(string name)
        {
            return m_domainDataSet.Field(name);
        }

        public IField SupportElementField(string name, string supportElementTypeName)
        {
            return m_domainDataSet.Field(name);
        }
    }

    /// <summary>
    /// The model in memory: elements by id with their type, the field types of the host and of
    /// the module, scenarios with their alternatives, and selection sets. Reads and writes the
    /// model file.
    /// </summary>
    public partial class DomainDataSet : IDomainDataSet, IDomainDataSetSearch
    {
        private readonly SortedDictionary<int, ModelingElementType> m_elementTypes = new SortedDictionary<int, ModelingElementType>();
        private readonly Dictionary<int, string> m_alternativeTypes = new Dictionary<int, string>();
        private readonly Dictionary<int, Scenario> m_scenarios = new Dictionary<int, Scenario>();
        private readonly List<FieldType> m_fieldTypes = new List<FieldType>();
        private readonly Dictionary<int, ElementManager> m_managers = new Dictionary<int, ElementManager>();
        private readonly FieldManager m_fieldManager;
        private readonly ScenarioManager m_scenarioManager;
        private int m_nextID = 1;
        private int m_activeScenarioID;

        public event EventHandler<FieldValueChangedEventArgs> FieldValueChanged;

        public DomainDataSet()
        {
            m_fieldManager = new FieldManager(this);
            m_scenarioManager = new ScenarioManager(this);
            using (Stream schema = typeof(DomainDataSet).Assembly.GetManifestResourceStream("Syrofen.Host.HostSchema.xml"))
            {
                AddSchema(schema);
            }
        }

        #region IDomainDataSet

        public IFieldManager FieldManager
        {
            get { return m_fieldManager; }
        }

        public IScenarioManager ScenarioManager
        {
            get { return m_scenarioManager; }
        }

        public IDomainElementManager DomainElementManager(int domainElementTypeID)
        {
            return Manager((ModelingElementType)domainElementTypeID);
        }

        public bool Exists(int id)
        {
            return m_elementTypes.ContainsKey(id);
        }

        public ModelingElementType ModelingElementType(int id)
        {
            ModelingElementType type;
            return m_elementTypes.TryGetValue(id, out type) ? type : Domain.ModelingElementType.ModelingElement;
        }

        public int DomainElementTypeID(int id)
        {
            return Exists(id) ? (int)m_elementTypes[id] : 0;
        }

        public ISupportElementManager SupportElementManager(int supportElementTypeID)
        {
            return Manager((ModelingElementType)supportElementTypeID);
        }

        public ISupportElementManager SupportElementManager(string supportElementTypeName)
        {
            return Manager((ModelingElementType)Enum.Parse(typeof(ModelingElementType), supportElementTypeName));
        }

        public ISelectionSetManager SelectionSetManager
        {
            get { return Manager(Domain.ModelingElementType.SelectionSet); }
        }

        /// <summary>
        /// The alternatives of every type: the fields say which type they belong to.
        /// </summary>
        public IAlternativeManager AlternativeManager(string alternativeTypeName)
        {
            return Manager(Domain.ModelingElementType.Alternative);
        }

        public DomainDataSetType DomainDataSetType()
        {
            return new DomainDataSetType(this);
        }

        /// <summary>
        /// Throws for an id that is not in the data set.
        /// </summary>
        public string GetLabelForDomainElementID(int id)
        {
            if (!Exists(id))
            {
                throw new ArgumentException("No element " + id);
            }
            return (string)FieldTypeNamed("Label").GetValue(0, id);
        }

        public int AlternativeTypeID(string aAlternativeTypeName)
        {
            return new List<string>(new SortedSet<string>(m_alternativeTypes.Values)).IndexOf(aAlternativeTypeName) + 1;
        }

        #endregion

        #region Elements

        public ElementManager Manager(ModelingElementType aElementType)
        {
            ElementManager manager;
            if (!m_managers.TryGetValue((int)aElementType, out manager))
            {
                manager = aElementType == Domain.ModelingElementType.Scenario ? m_scenarioManager : new ElementManager(this, aElementType);
                m_managers[(int)aElementType] = manager;
            }
            return manager;
        }

        /// <summary>
        /// The ids of the elements of a type in id order; ModelingElement gives every element.
        /// </summary>
        public HmIDCollection ElementIDs(ModelingElementType aElementType)
        {
            HmIDCollection ids = new HmIDCollection();
            foreach (KeyValuePair<int, ModelingElementType> element in m_elementTypes)
            {
                if (aElementType == Domain.ModelingElementType.ModelingElement || element.Value == aElementType)
                {
                    ids.Add(element.Key);
                }
            }
            return ids;
        }

        public int AddElement(ModelingElementType aElementType, int aId, string aLabel)
        {
            int id = aId > 0 ? aId : m_nextID;
            m_nextID = Math.Max(m_nextID, id + 1);
            m_elementTypes[id] = aElementType;
            if (aElementType == Domain.ModelingElementType.Scenario)
            {
                m_scenarios[id] = new Scenario(id);
            }
            else if (aElementType == Domain.ModelingElementType.SelectionSet)
            {
                FieldTypeNamed("SelectionSetElementIDs").SetValue(0, id, new HmIDCollection());
            }
            FieldTypeNamed("Label").SetValue(0, id, aLabel);
            return id;
        }

        /// <summary>
        /// A new element of the source's type with the label given and a copy of the source's
        /// values that are not per alternative or scenario.
        /// </summary>
        public int CopyElement(int aSourceID, string aLabel)
        {
            int id = AddElement(ModelingElementType(aSourceID), 0, aLabel);
            foreach (FieldType fieldType in m_fieldTypes)
            {
                object value;
                if (fieldType.Name != "Label" && fieldType.Kind != FieldKind.Alternative && fieldType.Kind != FieldKind.Result && fieldType.TryGetValue(0, aSourceID, out value))
                {
                    Collections.CollectionRows rows = value as Collections.CollectionRows;
                    fieldType.SetValue(0, id, rows != null ? rows.Copy() : value is HmIDCollection ? new HmIDCollection((HmIDCollection)value) : value);
                }
            }
            return id;
        }

        public int AddAlternative(string aAlternativeTypeName, int aId, string aLabel)
        {
            int id = AddElement(Domain.ModelingElementType.Alternative, aId, aLabel);
            m_alternativeTypes[id] = aAlternativeTypeName;
            return id;
        }

        /// <summary>
        /// Removes the element and every value stored for it.
        /// </summary>
        public void RemoveElement(int aId)
        {
            m_elementTypes.Remove(aId);
            m_scenarios.Remove(aId);
            m_alternativeTypes.Remove(aId);
            foreach (FieldType fieldType in m_fieldTypes)
            {
                fieldType.ClearValue(0, aId);
            }
        }

        /// <summary>
        /// Removes the element; the action returned puts it back with the values it had.
        /// </summary>
        public Action RemoveElementRestorably(int aId)
        {
            ModelingElementType type = m_elementTypes[aId];
            string alternativeTypeName = AlternativeTypeName(aId);
            Scenario scenario = ScenarioOf(aId);
            List<KeyValuePair<FieldType, object>> values = new List<KeyValuePair<FieldType, object>>();
            foreach (FieldType fieldType in m_fieldTypes)
            {
                object value;
                if (fieldType.TryGetValue(0, aId, out value))
                {
                    values.Add(new KeyValuePair<FieldType, object>(fieldType, value));
                }
            }
            RemoveElement(aId);
            return () =>
            {
                m_elementTypes[aId] = type;
                if (alternativeTypeName != null)
                {
                    m_alternativeTypes[aId] = alternativeTypeName;
                }
                if (scenario != null)
                {
                    m_scenarios[aId] = scenario;
                }
                foreach (KeyValuePair<FieldType, object> value in values)
                {
                    value.Key.SetValue(0, aId, value.Value);
                }
            };
        }

        public string AlternativeTypeName(int aAlternativeID)
        {
            string name;
            return m_alternativeTypes.TryGetValue(aAlternativeID, out name) ? name : null;
        }

        public Scenario ScenarioOf(int aId)
        {
            Scenario scenario;
            return m_scenarios.TryGetValue(aId, out scenario) ? scenario : null;
        }

        public int ActiveScenarioID
        {
            get { return m_activeScenarioID; }
            set { m_activeScenarioID = value; }
        }

        public int ActiveAlternativeID(string aAlternativeTypeName)
        {
            Scenario scenario = ScenarioOf(m_activeScenarioID);
            return scenario == null ? 0 : scenario.AlternativeID(aAlternativeTypeName);
        }

        public HmIDCollection SelectionSetElementIDs(int aSelectionSetID)
        {
            return FieldTypeNamed("SelectionSetElementIDs").GetValue(0, aSelectionSetID) as HmIDCollection ?? new HmIDCollection();
        }

        #endregion

        #region Fields

        public void AddSchema(Stream aSchema)
        {
            XmlDocument document = new XmlDocument();
            document.Load(aSchema);
            foreach (XmlElement element in document.DocumentElement.SelectNodes("Field"))
            {
                FieldType fieldType = new FieldType(
                    element.GetAttribute("name"),
                    (FieldKind)Enum.Parse(typeof(FieldKind), element.GetAttribute("kind")),
                    element.GetAttribute("owner"),
                    (FieldDataType)Enum.Parse(typeof(FieldDataType), element.GetAttribute("dataType")),
                    element.GetAttribute("default"),
                    element.GetAttribute("formatter"));
                string elementType = element.GetAttribute("elementType");
                fieldType.ElementType = elementType.Length == 0 ? Domain.ModelingElementType.ModelingElement : (ModelingElementType)Enum.Parse(typeof(ModelingElementType), elementType);
                m_fieldTypes.RemoveAll(f => f.Name == fieldType.Name);
                m_fieldTypes.Add(fieldType);
            }
        }

        public FieldType FieldTypeNamed(string aName)
        {
            FieldType fieldType = m_fieldTypes.Find(f => f.Name == aName);
            if (fieldType == null)
            {
                throw new ArgumentException("No field named " + aName);
            }
            return fieldType;
        }

        public int FieldID(FieldType aFieldType)
        {
            return m_fieldTypes.IndexOf(aFieldType) + 1;
        }

        /// <summary>
        /// The field by name, in its default context: the active scenario's alternative of the
        /// field's alternative type, the active scenario for a result field.
        /// </summary>
        public DataSetField Field(string aName)
        {
            FieldType fieldType = FieldTypeNamed(aName);
            switch (fieldType.Kind)
            {
                case FieldKind.Alternative:
                    return Field(aName, () => ActiveAlternativeID(fieldType.Owner));
                case FieldKind.Result:
                    return Field(aName, () => m_activeScenarioID);
                default:
                    return Field(aName, () => 0);
            }
        }

        public DataSetField Field(string aName, Func<int> aContext)
        {
            return new DataSetField(this, FieldTypeNamed(aName), aContext);
        }

        internal void OnFieldValueChanged(DataSetField aField, int aId)
        {
            if (FieldValueChanged != null)
            {
                FieldValueChanged(this, new FieldValueChangedEventArgs(aField, aId));
            }
        }

        #endregion

        #region Model file

        public static DomainDataSet Open(string aFileName, params Stream[] aSchemas)
        {
            DomainDataSet dataSet = new DomainDataSet();
            foreach (Stream schema in aSchemas)
            {
                dataSet.AddSchema(schema);
            }
            new ModelFile(dataSet).Read(aFileName);
            return dataSet;
        }

        public void Save(string aFileName)
        {
            new ModelFile(this).Write(aFileName);
        }

        internal IEnumerable<FieldType> FieldTypes()
        {
            return m_fieldTypes;
        }

        #endregion
    }

    public class FieldValueChangedEventArgs : EventArgs
    {
        public FieldValueChangedEventArgs(IField aField, int aId)
        {
            Field = aField;
            Id = aId;
        }

        public IField Field { get; private set; }
        public int Id { get; private set; }
    }
}
