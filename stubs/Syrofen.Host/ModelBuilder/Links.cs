// Stand-in host: the model builder's connections: a link to a source, its table links and field
// links, its options, and the memento that puts a link back as it was.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Data;
using System.IO;
using System.Linq;
using System.Text;
using System.Xml;
using Syrofen.Domain;
using Syrofen.Framework.Security;
using Syrofen.Framework.Support;
using Syrofen.Mapping;
using Syrofen.ModelBuilder.Domain;
using Syrofen.ModelBuilder.Support;
using Syrofen.Support.Storage;
using Syrofen.Support.Support;
using Syrofen.Support.Units;

namespace Syrofen.Framework.Support
{
    /// <summary>
    /// An element kept by a manager under its label.
    /// </summary>
    public interface IManagedElement
    {
        string Label { get; set; }
    }
}

namespace Syrofen.Mapping
{
    /// <summary>
    /// How a sync treats topology: whether a missing end node is created, whether ends are
    /// connected by place, and the unit of coordinates.
    /// </summary>
    public class HmSpatialOptions
    {
        public bool ShouldCreateMissingTopologyNode { get; set; }
        public bool ShouldEstablishConnectivitySpatially { get; set; }
        public Unit CoordinateUnit { get; set; }
    }
}

namespace Syrofen.ModelBuilder
{
    /// <summary>
    /// How records are matched and applied: the model field a record's key is matched on
    /// (Label unless chosen otherwise), and whether missing elements are added, matched ones
    /// updated and unmatched ones deleted.
    /// </summary>
    public class HmSyncOptions
    {
        public HmSyncOptions()
        {
            InternalKeyField = "Label";
            UpdateElements = true;
        }

        public string InternalKeyField { get; set; }
        public bool AddElements { get; set; }
        public bool UpdateElements { get; set; }
        public bool DeleteElements { get; set; }
        public bool RecreateDeletedGISIDs { get; set; }
        public bool CascadeUpdatesOnOneToManyMappings { get; set; }
        public bool CreateReferenceElementsAutomatically { get; set; }
        public bool PromptBeforeAddingElements { get; set; }
        public bool PromptBeforeDeletingElements { get; set; }
        public bool PromptBeforeUpdatingElements { get; set; }
        public bool PromptBeforeAddingComponents { get; set; }

        /// <summary>
        /// Where incoming data goes; the stand-in writes the scenario active during the sync.
        /// </summary>
        public TargetScenarioOnSyncIn TargetScenarioOnSyncIn { get; set; }
    }

    public enum TargetScenarioOnSyncIn
    {
        BaseScenario
    }

    /// <summary>
    /// Whether a table holds one record an element or rows of a collection field.
    /// </summary>
    public enum TableDataType
    {
        Simple,
        Collection
    }

    public enum ManagerType
    {
        Default
    }

    /// <summary>
    /// The columns of a link table that name its start and stop nodes (none by default).
    /// </summary>
    public class HmElementTypeDefinition
    {
        public string StartField { get; set; }
        public string StopField { get; set; }

        /// <summary>
        /// The collection field a collection table fills, and its name properties.
        /// </summary>
        public IField CollectionField { get; set; }
        public FieldNameProperties CollectionFieldProperties { get; set; }
    }

    public static class HmExternalDatabaseLibrary
    {
        /// <summary>
        /// A column choice of none: blank or "&lt;None&gt;".
        /// </summary>
        public static bool IsNoneField(string aFieldName)
        {
            return string.IsNullOrEmpty(aFieldName) || aFieldName == NoneField;
        }

        public static string NoneField
        {
            get { return TextManager.Current["noneWithBrackets"]; }
        }
    }

    /// <summary>
    /// A source column mapped to a model field (the attribute; none when blank), read in a unit.
    /// </summary>
    public class HmExternalFieldLink
    {
        private IField m_attribute;

        public HmExternalFieldLink()
        {
            UseValueDirectly = true;
        }

        public HmExternalFieldLink(string aExternalFieldName, string aDomainFieldName) : this()
        {
            ExternalFieldName = aExternalFieldName;
            DomainFieldName = aDomainFieldName;
        }

        /// <summary>
        /// The source column (ExternalFieldName).
        /// </summary>
        public string Field
        {
            get { return ExternalFieldName; }
            set { ExternalFieldName = value; }
        }

        /// <summary>
        /// The model field; setting it maps the column to the field's name (blank for none).
        /// </summary>
        public IField Attribute
        {
            get { return m_attribute; }
            set
            {
                m_attribute = value;
                DomainFieldName = value == null ? string.Empty : value.Name;
            }
        }

        public int AttributeID
        {
            get { return m_attribute == null ? 0 : m_attribute.Id; }
        }

        public FieldNameProperties FieldNameProperties { get; set; }

        /// <summary>
        /// Whether an element id column holds the id itself rather than the element's key.
        /// </summary>
        public bool UseValueDirectly { get; set; }

        public Unit Unit { get; set; }

        public string UnitString
        {
            get { return Unit == null ? string.Empty : Unit.Label; }
        }

        public string ExternalFieldName { get; set; }
        public string DomainFieldName { get; set; }

        /// <summary>
        /// The model field's label and data type, as the last fix-up found them.
        /// </summary>
        public string DomainFieldLabel { get; set; }
        public FieldDataType DomainFieldDataType { get; set; }

        public override string ToString()
        {
            return ExternalFieldName + " -> " + DomainFieldName;
        }
    }

    public interface IExternalTableLink
    {
        string TableName { get; set; }
        string Label { get; }
        bool Selected { get; set; }
        bool IsSelected { get; set; }
        bool IsValid { get; }
        string KeyField { get; set; }
        IField InternalKeyField { get; set; }
        int DomainElementTypeID { get; set; }
        int ElementType { get; set; }
        HmEnumExternalTableLinkTypes TableLinkType { get; set; }
        TableDataType TableDataType { get; set; }
        ManagerType ManagerType { get; }
        bool UseWhereClause { get; set; }
        string WhereClause { get; set; }
        ArrayList ExternalFieldLinks { get; }
        HmElementTypeDefinition ElementTypeDefinition { get; }

        /// <summary>
        /// Whether the source's lines are read as the records' geometry.
        /// </summary>
        bool HasGeometry { get; }

        bool IsNoneElementType();
        bool IsLinkTableType();
        void FixUpFieldLinkAttributes(IDomainDataSet aDomainDataSet, string aInternalKeyField);
    }

    /// <summary>
    /// A table of the source and how its records go into the model: the pipes, by the key
    /// column, optionally only the rows a WHERE clause keeps.
    /// </summary>
    public class HmExternalTableLink : IExternalTableLink
    {
        private readonly ArrayList m_externalFieldLinks = new ArrayList();
        private readonly HmElementTypeDefinition m_elementTypeDefinition = new HmElementTypeDefinition();

        public HmExternalTableLink()
        {
            WhereClause = string.Empty;
            KeyField = string.Empty;
            DomainElementTypeID = (int)ModelingElementType.IdahoPipe;
            TableLinkType = HmEnumExternalTableLinkTypes.Pipe;
        }

        public string TableName { get; set; }
        public bool Selected { get; set; }
        public string KeyField { get; set; }
        public IField InternalKeyField { get; set; }
        public int DomainElementTypeID { get; set; }
        public HmEnumExternalTableLinkTypes TableLinkType { get; set; }
        public TableDataType TableDataType { get; set; }

        public ManagerType ManagerType
        {
            get { return ManagerType.Default; }
        }

        public string Label
        {
            get { return TableName; }
        }

        public bool IsSelected
        {
            get { return Selected; }
            set { Selected = value; }
        }

        public bool IsValid
        {
            get { return !string.IsNullOrEmpty(TableName); }
        }

        public int ElementType
        {
            get { return DomainElementTypeID; }
            set { DomainElementTypeID = value; }
        }

        public bool IsNoneElementType()
        {
            return DomainElementTypeID == 0;
        }

        /// <summary>
        /// Every table of the stand-in holds links (pipes).
        /// </summary>
        public bool IsLinkTableType()
        {
            return true;
        }

        /// <summary>
        /// Notes each field link's model field, label and data type; a field the model lacks is
        /// left for the synchronizer to report. The internal key becomes the model field named.
        /// </summary>
        public void FixUpFieldLinkAttributes(IDomainDataSet aDomainDataSet, string aInternalKeyField)
        {
            if (aDomainDataSet == null)
            {
                return;
            }
            foreach (HmExternalFieldLink fieldLink in m_externalFieldLinks)
            {
                IField field = HmExternalDatabaseLibrary.IsNoneField(fieldLink.DomainFieldName) ? null : ModelField(aDomainDataSet, fieldLink.DomainFieldName);
                if (field != null)
                {
                    fieldLink.Attribute = field;
                    fieldLink.FieldNameProperties = HmModelBuilderDomainLibrary.NewFieldPropertiesObject(field, null);
                    fieldLink.DomainFieldLabel = field.Label;
                    fieldLink.DomainFieldDataType = field.FieldDataType;
                }
            }
            if (!string.IsNullOrEmpty(aInternalKeyField))
            {
                InternalKeyField = ModelField(aDomainDataSet, aInternalKeyField) ?? InternalKeyField;
            }
        }

        private IField ModelField(IDomainDataSet aDomainDataSet, string aName)
        {
            try
            {
                return aDomainDataSet.DomainElementManager(DomainElementTypeID).DomainElementField(aName, null);
            }
            catch (ArgumentException)
            {
                return null;
            }
        }
        public bool UseWhereClause { get; set; }
        public string WhereClause { get; set; }

        public ArrayList ExternalFieldLinks
        {
            get { return m_externalFieldLinks; }
        }

        public HmElementTypeDefinition ElementTypeDefinition
        {
            get { return m_elementTypeDefinition; }
        }

        public virtual bool HasGeometry
        {
            get { return false; }
        }

        public override string ToString()
        {
            return TableName;
        }
    }

    /// <summary>
    /// A layer of a drawing; the stand-in reads it as a table without geometry.
    /// </summary>
    public class HmAutoCADExternalTableLink : HmExternalTableLink
    {
    }

    /// <summary>
    /// A feature class (or shapefile); its lines are the records' geometry.
    /// </summary>
    public class HmGeodatabaseExternalTableLink : HmExternalTableLink
    {
        public override bool HasGeometry
        {
            get { return true; }
        }
    }

    /// <summary>
    /// A table of an enterprise database, in the schema given (the user's own when null).
    /// </summary>
    public class HmECExternalTableLink : HmGeodatabaseExternalTableLink
    {
        public HmECExternalTableLink(string aSchemaName, bool aHasGeometry)
        {
            SchemaName = aSchemaName;
            m_hasGeometry = aHasGeometry;
        }

        private readonly bool m_hasGeometry;

        public string SchemaName { get; private set; }

        public override bool HasGeometry
        {
            get { return m_hasGeometry; }
        }
    }

    public interface IExternalDatabaseLink
    {
        IExternalDatabaseType ExternalDatabaseType { get; set; }

        /// <summary>
        /// The source file, or the folder of a multi-file type. Setting it lists its tables.
        /// </summary>
        string ExternalDataSource { get; set; }

        string GEMSDatabaseFilename { get; set; }
        SyncDirection SyncDirection { get; set; }
        HmEnumForgeOperation ForgeOperation { get; set; }
        bool ShouldCreateSelectionSetWithAdded { get; set; }
        bool ShouldCreateSelectionSetWithModified { get; set; }
        HmSyncOptions SyncOptions { get; }
        HmSpatialOptions SpatialOptions { get; }

        /// <summary>
        /// What the last browse for a source chose, if the type keeps anything.
        /// </summary>
        object FileProxyObject { get; set; }

        ArrayList ExternalTableLinks { get; }
        ArrayList ExternalTableLinksSelected { get; }
        IList GetGroupedExternalTableLinksSelected();

        /// <summary>
        /// The rows of a table of the source, filtered by its WHERE clause when that is used.
        /// </summary>
        DataView GetDataView(IExternalTableLink aTableLink);
        FixupResult FixUpTableLinks(StatusManager aStatusManager, ConnectionOperation aOperation);
        void FixUpFieldLinkAttributes(IDomainDataSet aDomainDataSet);
        IDataSynchronizer GetSynchronizer(SyncDirection aSyncDirection);
        void Write(IStorageXmlWriteStream aStream);
        void Read(XmlElement aElement);
    }

    /// <summary>
    /// A connection to a source: its type, the source, its table links and options. It is
    /// written to and read from the settings file; types and table links are made again from
    /// their class names.
    /// </summary>
    public class HmExternalDatabaseLink : IExternalDatabaseLink, IManagedElement
    {
        private readonly ArrayList m_externalTableLinks = new ArrayList();
        private readonly HmSyncOptions m_syncOptions = new HmSyncOptions();
        private readonly HmSpatialOptions m_spatialOptions = new HmSpatialOptions();
        private IExternalDatabaseType m_externalDatabaseType;
        private string m_externalDataSource = string.Empty;

        public HmExternalDatabaseLink(IDomainDataSet aDomainDataSet, string aModelFullPath, bool aIsStandAloneObserving, ISyrofenArcGisHelper aArcGisHelper)
        {
            DomainDataSet = aDomainDataSet;
            GEMSDatabaseFilename = aModelFullPath;
            IsStandAloneObserving = aIsStandAloneObserving;
            ArcGISHelper = aArcGisHelper;
            Label = TextManager.Current["MBNewConnection"];
        }

        public IDomainDataSet DomainDataSet { get; private set; }
        public bool IsStandAloneObserving { get; private set; }
        public ISyrofenArcGisHelper ArcGISHelper { get; private set; }
        public string Label { get; set; }
        public string GEMSDatabaseFilename { get; set; }
        public SyncDirection SyncDirection { get; set; }
        public HmEnumForgeOperation ForgeOperation { get; set; }
        public bool ShouldCreateSelectionSetWithAdded { get; set; }
        public bool ShouldCreateSelectionSetWithModified { get; set; }
        public object FileProxyObject { get; set; }

        /// <summary>
        /// The source type. The library hands its types in an ArrayList, so any object that is
        /// an IExternalDatabaseType is taken.
        /// </summary>
        public object ExternalDatabaseType
        {
            get { return m_externalDatabaseType; }
            set { m_externalDatabaseType = (IExternalDatabaseType)value; }
        }

        IExternalDatabaseType IExternalDatabaseLink.ExternalDatabaseType
        {
            get { return m_externalDatabaseType; }
            set { m_externalDatabaseType = value; }
        }

        public string ExternalDataSource
        {
            get { return m_externalDataSource; }
            set
            {
                m_externalDataSource = value ?? string.Empty;
                RefreshTableLinks();
            }
        }

        public HmSyncOptions SyncOptions
        {
            get { return m_syncOptions; }
        }

        public HmSpatialOptions SpatialOptions
        {
            get { return m_spatialOptions; }
        }

        public ArrayList ExternalTableLinks
        {
            get { return m_externalTableLinks; }
        }

        public ArrayList ExternalTableLinksSelected
        {
            get { return new ArrayList(m_externalTableLinks.Cast<IExternalTableLink>().Where(t => t.Selected).ToList()); }
        }

        /// <summary>
        /// The selected table links, those of one element type together.
        /// </summary>
        public IList GetGroupedExternalTableLinksSelected()
        {
            return ExternalTableLinksSelected.Cast<IExternalTableLink>().OrderBy(t => t.DomainElementTypeID).ToList();
        }

        public DataView GetDataView(IExternalTableLink aTableLink)
        {
            return m_externalDatabaseType.GetDataView(ExternalDataSource, aTableLink.TableName, aTableLink.UseWhereClause ? aTableLink.WhereClause : null);
        }

        public IDataSynchronizer GetSynchronizer(SyncDirection aSyncDirection)
        {
            SyncDirection = aSyncDirection;
            return m_externalDatabaseType.GetSynchronizer(this, aSyncDirection);
        }

        public override string ToString()
        {
            return Label;
        }

        #region Fix-up

        /// <summary>
        /// Checks the source and the selected tables: the source must exist, each selected table
        /// must be in it with its key column. A table that is not there is unselected; the run
        /// fails when no table is left or a key column is missing.
        /// </summary>
        public FixupResult FixUpTableLinks(StatusManager aStatusManager, ConnectionOperation aOperation)
        {
            bool isMultiFile = m_externalDatabaseType.IsMultiFile;
            if (isMultiFile ? !Directory.Exists(ExternalDataSource) : !File.Exists(ExternalDataSource) || !FileAccessLibrary.CanRead(ExternalDataSource))
            {
                aStatusManager.AddErrorMessage(-1, TextManager.Current["MBDataSourceNotFound", ExternalDataSource]);
                return FixupResult.Failure;
            }
            IList<string> tableNames = m_externalDatabaseType.TableNames(ExternalDataSource);
            foreach (IExternalTableLink tableLink in ExternalTableLinksSelected)
            {
                if (!tableNames.Contains(tableLink.TableName))
                {
                    aStatusManager.AddWarningMessage(-1, TextManager.Current["MBTableNotFound", tableLink.TableName, ExternalDataSource]);
                    tableLink.Selected = false;
                    continue;
                }
                tableLink.FixUpFieldLinkAttributes(DomainDataSet, SyncOptions.InternalKeyField);
                IList<string> columns = m_externalDatabaseType.ColumnNames(ExternalDataSource, tableLink.TableName);
                if (!columns.Any(c => SupportLibrary.FieldNamesEqual(c, tableLink.KeyField)))
                {
                    aStatusManager.AddErrorMessage(-1, TextManager.Current["MBKeyFieldNotFound", tableLink.KeyField, tableLink.TableName]);
                    return FixupResult.Failure;
                }
            }
            return ExternalTableLinksSelected.Count == 0 ? FixupResult.Failure : FixupResult.Success;
        }

        /// <summary>
        /// Notes each field link's model field label and data type; a field the model lacks is
        /// left for the synchronizer to report.
        /// </summary>
        public void FixUpFieldLinkAttributes(IDomainDataSet aDomainDataSet)
        {
            foreach (IExternalTableLink tableLink in m_externalTableLinks)
            {
                tableLink.FixUpFieldLinkAttributes(aDomainDataSet, SyncOptions.InternalKeyField);
            }
        }

        /// <summary>
        /// One table link for each table of the source; those already there are kept.
        /// </summary>
        private void RefreshTableLinks()
        {
            bool exists = m_externalDatabaseType != null && (m_externalDatabaseType.IsMultiFile ? Directory.Exists(m_externalDataSource) : File.Exists(m_externalDataSource));
            IList<string> tableNames = exists ? m_externalDatabaseType.TableNames(m_externalDataSource) : new List<string>();
            foreach (IExternalTableLink tableLink in m_externalTableLinks.Cast<IExternalTableLink>().ToList())
            {
                if (!tableNames.Contains(tableLink.TableName))
                {
                    m_externalTableLinks.Remove(tableLink);
                }
            }
            foreach (string tableName in tableNames)
            {
                if (!m_externalTableLinks.Cast<IExternalTableLink>().Any(t => t.TableName == tableName))
                {
                    IExternalTableLink tableLink = NewExternalTableLinkByName(m_externalDatabaseType.GetType().Name);
                    tableLink.TableName = tableName;
                    m_externalTableLinks.Add(tableLink);
                }
            }
            AddColumnFieldLinks();
        }

        /// <summary>
        /// A field link mapped to none for each column of a table that no field link reads.
        /// </summary>
        private void AddColumnFieldLinks()
        {
            bool exists = m_externalDatabaseType != null && (m_externalDatabaseType.IsMultiFile ? Directory.Exists(m_externalDataSource) : File.Exists(m_externalDataSource));
            foreach (IExternalTableLink tableLink in exists ? m_externalTableLinks : new ArrayList())
            {
                foreach (string column in m_externalDatabaseType.ColumnNames(m_externalDataSource, tableLink.TableName))
                {
                    if (!tableLink.ExternalFieldLinks.Cast<HmExternalFieldLink>().Any(f => f.ExternalFieldName == column))
                    {
                        tableLink.ExternalFieldLinks.Add(new HmExternalFieldLink(column, string.Empty));
                    }
                }
            }
        }

        #endregion

        #region Factories

        protected virtual IExternalDatabaseType NewExternalDatabaseTypeByName(string name)
        {
            throw new InvalidOperationException("Unable to create External Database Type for: " + name);
        }

        protected virtual IExternalTableLink NewExternalTableLinkByName(string name)
        {
            return new HmExternalTableLink();
        }

        /// <summary>
        /// A link of this link's own kind.
        /// </summary>
        protected virtual HmExternalDatabaseLink NewExternalDatabaseLink(IDomainDataSet DomainDataSet, string m_modelFullPath, bool p, ISyrofenArcGisHelper m_ArcGisHelper)
        {
            return new HmExternalDatabaseLink(DomainDataSet, m_modelFullPath, p, m_ArcGisHelper);
        }

        #endregion

        #region Storage

        public void Write(IStorageXmlWriteStream aStream)
        {
            IExternalDatabaseType type = m_externalDatabaseType;
            aStream.WriteStartElement("ExternalDatabaseLink");
            aStream.WriteAttribute("Label", Label);
            aStream.WriteAttribute("TypeName", type.GetType().Name);
            aStream.WriteAttribute("TypeID", type.EnumID);
            aStream.WriteAttribute("TypeLabel", type.Label);
            aStream.WriteAttribute("TypeExtension", type.Extension);
            aStream.WriteAttribute("ConnectionString", type.ConnectionString);
            aStream.WriteAttribute("DataSource", ExternalDataSource);
            aStream.WriteAttribute("ModelFile", GEMSDatabaseFilename);
            aStream.WriteAttribute("SyncDirection", SyncDirection);
            aStream.WriteAttribute("ForgeOperation", ForgeOperation);
            aStream.WriteAttribute("SelectionSetWithAdded", ShouldCreateSelectionSetWithAdded);
            aStream.WriteAttribute("SelectionSetWithModified", ShouldCreateSelectionSetWithModified);
            aStream.WriteAttribute("InternalKeyField", SyncOptions.InternalKeyField);
            aStream.WriteAttribute("AddElements", SyncOptions.AddElements);
            aStream.WriteAttribute("UpdateElements", SyncOptions.UpdateElements);
            aStream.WriteAttribute("DeleteElements", SyncOptions.DeleteElements);
            aStream.WriteAttribute("RecreateDeletedGISIDs", SyncOptions.RecreateDeletedGISIDs);
            aStream.WriteAttribute("CascadeUpdates", SyncOptions.CascadeUpdatesOnOneToManyMappings);
            aStream.WriteAttribute("CreateMissingTopologyNode", SpatialOptions.ShouldCreateMissingTopologyNode);
            foreach (IExternalTableLink tableLink in m_externalTableLinks)
            {
                aStream.WriteStartElement("TableLink");
                aStream.WriteAttribute("TableName", tableLink.TableName);
                aStream.WriteAttribute("Selected", tableLink.Selected);
                aStream.WriteAttribute("KeyField", tableLink.KeyField);
                aStream.WriteAttribute("ElementTypeID", tableLink.DomainElementTypeID);
                aStream.WriteAttribute("TableDataType", tableLink.TableLinkType);
                aStream.WriteAttribute("UseWhereClause", tableLink.UseWhereClause);
                aStream.WriteAttribute("WhereClause", tableLink.WhereClause);
                aStream.WriteAttribute("StartField", tableLink.ElementTypeDefinition.StartField);
                aStream.WriteAttribute("StopField", tableLink.ElementTypeDefinition.StopField);
                foreach (HmExternalFieldLink fieldLink in tableLink.ExternalFieldLinks.Cast<HmExternalFieldLink>().Where(f => !HmExternalDatabaseLibrary.IsNoneField(f.DomainFieldName)))
                {
                    aStream.WriteStartElement("FieldLink");
                    aStream.WriteAttribute("ExternalField", fieldLink.ExternalFieldName);
                    aStream.WriteAttribute("DomainField", fieldLink.DomainFieldName);
                    aStream.WriteEndElement();
                }
                aStream.WriteEndElement();
            }
            aStream.WriteEndElement();
        }

        /// <summary>
        /// Takes the settings written by Write. The type is kept when it is of the class written,
        /// else made again by name.
        /// </summary>
        public void Read(XmlElement aElement)
        {
            string typeName = aElement.GetAttribute("TypeName");
            if (m_externalDatabaseType == null || m_externalDatabaseType.GetType().Name != typeName)
            {
                m_externalDatabaseType = NewExternalDatabaseTypeByName(typeName);
            }
            m_externalDatabaseType.EnumID = (HmEnumExternalDatabaseTypes)Enum.Parse(typeof(HmEnumExternalDatabaseTypes), aElement.GetAttribute("TypeID"));
            m_externalDatabaseType.Label = aElement.GetAttribute("TypeLabel");
            m_externalDatabaseType.Extension = aElement.GetAttribute("TypeExtension");
            m_externalDatabaseType.ConnectionString = aElement.GetAttribute("ConnectionString");
            Label = aElement.GetAttribute("Label");
            m_externalDataSource = aElement.GetAttribute("DataSource");
            GEMSDatabaseFilename = aElement.GetAttribute("ModelFile");
            SyncDirection = (SyncDirection)Enum.Parse(typeof(SyncDirection), aElement.GetAttribute("SyncDirection"));
            ForgeOperation = (HmEnumForgeOperation)Enum.Parse(typeof(HmEnumForgeOperation), aElement.GetAttribute("ForgeOperation"));
            ShouldCreateSelectionSetWithAdded = bool.Parse(aElement.GetAttribute("SelectionSetWithAdded"));
            ShouldCreateSelectionSetWithModified = bool.Parse(aElement.GetAttribute("SelectionSetWithModified"));
            SyncOptions.InternalKeyField = aElement.GetAttribute("InternalKeyField");
            SyncOptions.AddElements = bool.Parse(aElement.GetAttribute("AddElements"));
            SyncOptions.UpdateElements = bool.Parse(aElement.GetAttribute("UpdateElements"));
            SyncOptions.DeleteElements = bool.Parse(aElement.GetAttribute("DeleteElements"));
            SyncOptions.RecreateDeletedGISIDs = bool.Parse(aElement.GetAttribute("RecreateDeletedGISIDs"));
            SyncOptions.CascadeUpdatesOnOneToManyMappings = bool.Parse(aElement.GetAttribute("CascadeUpdates"));
            SpatialOptions.ShouldCreateMissingTopologyNode = bool.Parse(aElement.GetAttribute("CreateMissingTopologyNode"));
            m_externalTableLinks.Clear();
            foreach (XmlElement tableElement in aElement.SelectNodes("TableLink"))
            {
                IExternalTableLink tableLink = NewExternalTableLinkByName(typeName);
                tableLink.TableName = tableElement.GetAttribute("TableName");
                tableLink.Selected = bool.Parse(tableElement.GetAttribute("Selected"));
                tableLink.KeyField = tableElement.GetAttribute("KeyField");
                tableLink.DomainElementTypeID = int.Parse(tableElement.GetAttribute("ElementTypeID"));
                tableLink.TableLinkType = (HmEnumExternalTableLinkTypes)Enum.Parse(typeof(HmEnumExternalTableLinkTypes), tableElement.GetAttribute("TableDataType"));
                tableLink.UseWhereClause = bool.Parse(tableElement.GetAttribute("UseWhereClause"));
                tableLink.WhereClause = tableElement.GetAttribute("WhereClause");
                tableLink.ElementTypeDefinition.StartField = tableElement.GetAttribute("StartField");
                tableLink.ElementTypeDefinition.StopField = tableElement.GetAttribute("StopField");
                foreach (XmlElement fieldElement in tableElement.SelectNodes("FieldLink"))
                {
                    tableLink.ExternalFieldLinks.Add(new HmExternalFieldLink(fieldElement.GetAttribute("ExternalField"), fieldElement.GetAttribute("DomainField")));
                }
                m_externalTableLinks.Add(tableLink);
            }
            AddColumnFieldLinks();
        }

        #endregion
    }

    /// <summary>
    /// The settings of a link as they were when it was made; RestoreTo puts them on a link.
    /// </summary>
    public class HmSerializingMemento
    {
        private readonly XmlElement m_state;

        public HmSerializingMemento(IExternalDatabaseLink aLink)
        {
            m_state = ToXml(aLink);
        }

        public void RestoreTo(IExternalDatabaseLink aLink)
        {
            aLink.Read(m_state);
        }

        public static XmlElement ToXml(IExternalDatabaseLink aLink)
        {
            StringBuilder text = new StringBuilder();
            using (XmlWriter writer = XmlWriter.Create(text))
            {
                aLink.Write(new StorageXmlWriteStream(writer));
            }
            XmlDocument document = new XmlDocument();
            document.LoadXml(text.ToString());
            return document.DocumentElement;
        }
    }
}
