// Stand-in host: the model builder's synchronizers. A record's key is matched to pipes by the
// link's internal key field; mapped columns are converted to the field's type and written to
// the pipe; a record's line (shapefiles) becomes the pipe's geometry.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Runtime.CompilerServices;
using System.Windows.Forms;
using Syrofen.Calculations.Support.Graphing;
using Syrofen.Domain;
using Syrofen.Domain.FieldValidation;
using Syrofen.Domain.ModelingObjects;
using Syrofen.Domain.Utilities;
using Syrofen.Framework.Application;
using Syrofen.Framework.Collections;
using Syrofen.Framework.Support;
using Syrofen.Framework.Support.Exceptions;
using Syrofen.Framework.Windows;
using Syrofen.ModelBuilder.Support;
using Syrofen.Support.Support;
using Syrofen.Support.User;

namespace Syrofen.Framework.Collections
{
    /// <summary>
    /// Ids of elements a sync added or changed, in order.
    /// </summary>
    public class DomainElementIDList : List<int>
    {
        private readonly HashSet<int> m_defaultLabelIds = new HashSet<int>();

        public void Add(int aId, bool aIsUsingDefaultLabel)
        {
            Add(aId);
            if (aIsUsingDefaultLabel)
            {
                m_defaultLabelIds.Add(aId);
            }
        }

        public bool IsUsingDefaultLabel(int aId)
        {
            return m_defaultLabelIds.Contains(aId);
        }
    }
}

namespace Syrofen.ModelBuilder
{
    public interface IDataSynchronizer
    {
        bool SynchronizeModel(IDomainProject aproject, StatusManager astatusmgr, IYesNoToAllPrompt yesNoToAllprompt,
            IMessageQuestionHandler messageHandler, ISyrofenArcGisHelper arcGisHelper, out bool controlsModified, SelectionSet selectionSet = null);
    }

    /// <summary>
    /// The lines of a table's records, by table row index.
    /// </summary>
    public class GeometryPolylineDictionary : Dictionary<int, GeometryPolyline>
    {
    }

    public delegate T GeometryMapBuilder<T>(IExternalTableLink aTableLink);

    /// <summary>
    /// Brings the records of a link's selected pipe tables into the model: matched pipes are
    /// updated, missing ones added when the options allow it, and the run's status is kept in the
    /// status manager.
    /// </summary>
    public class HmDataSynchronizer : IDataSynchronizer
    {
        #region Fields

        private const int BulkLoadThreshold = 5000;
        private const string GeometryFieldName = "HMIGeometry";
        private const string StartNodeFieldName = "HMITopologyStartNodeID";
        private const string StopNodeFieldName = "HMITopologyStopNodeID";

        /// <summary>
        /// The GIS ids of the pipes deleted by syncs, per data set, with their labels.
        /// </summary>
        private static readonly ConditionalWeakTable<IDomainDataSet, Dictionary<string, KeyValuePair<int, string>>> s_deletedGISIDs =
            new ConditionalWeakTable<IDomainDataSet, Dictionary<string, KeyValuePair<int, string>>>();

        private readonly IExternalDatabaseLink m_externalDatabaseLink;
        private readonly IProgressIndicator m_progressIndicator = new ProgressIndicator();
        protected ElementKeyMap m_pipemap;
        private Dictionary<HmEnumExternalTableLinkTypes, HashSet<string>> m_keysThisRun;
        private Dictionary<IExternalTableLink, bool> m_isActiveFieldMapped;
        private Dictionary<int, List<int>> m_downstreamLinkIDs;
        private HashSet<HmExternalFieldLink> m_invalidFieldLinks;
        private IExternalTableLink m_currentTableLink;
        private bool? m_answerForAll;

        #endregion

        public HmDataSynchronizer(IExternalDatabaseLink aexdblink)
        {
            m_externalDatabaseLink = aexdblink;
            InitializeModelHelpers();
        }

        #region Properties

        public IExternalDatabaseLink ExternalDatabaseLink
        {
            get { return m_externalDatabaseLink; }
        }

        public StatusManager StatusManager { get; set; }
        public StatusManager StatusManagerToLogTo { get; set; }
        public IDomainProject Project { get; set; }
        public IYesNoToAllPrompt YesNoToAllPrompt { get; set; }
        public IMessageQuestionHandler MessageHandler { get; set; }

        protected IDomainDataSet DataSet
        {
            get { return Project.DomainDataSet; }
        }

        protected IProgressIndicator ProgressIndicator
        {
            get { return StatusManager != null ? StatusManager.ProgressIndicator : m_progressIndicator; }
        }

        protected bool BulkInsertModeEntered { get; set; }

        /// <summary>
        /// Elements added in bulk state need the model's bounding box updated before it is left.
        /// </summary>
        protected bool ModelBoundingBoxUpdateNeeded
        {
            get { return BulkInsertModeEntered && DomainElementsAdded.Count > 0; }
        }

        /// <summary>
        /// Whether end nodes were created for pipes.
        /// </summary>
        protected bool ReferencedDomainElementsCreated { get; private set; }

        protected DomainElementIDList DomainElementsAdded { get; private set; }
        protected DomainElementIDList DomainElementsModified { get; private set; }

        /// <summary>
        /// The pipes of the model that no record matched yet.
        /// </summary>
        protected HmIDCollection UnprocessedIDs { get; private set; }

        protected IDictionary<int, bool> ShouldUpdateRecordAnswersMap { get; private set; }

        /// <summary>
        /// The label of the element type of the table being read.
        /// </summary>
        protected string CurrentElementType
        {
            get
            {
                int typeID = m_currentTableLink == null ? (int)ModelingElementType.IdahoPipe : m_currentTableLink.DomainElementTypeID;
                return TextManager.Current["MBElementType" + (ModelingElementType)typeID];
            }
        }

        /// <summary>
        /// The number of GIS ids of an element.
        /// </summary>
        protected IField GISIDCountField
        {
            get { return new GISIDCountField(DataSet); }
        }

        private IDatabaseRecordAccessor RecordAccessor
        {
            get { return (IDatabaseRecordAccessor)ExternalDatabaseLink.ExternalDatabaseType; }
        }

        private string InternalKeyField
        {
            get { return ExternalDatabaseLink.SyncOptions.InternalKeyField; }
        }

        #endregion

        #region Synchronize

        /// <summary>
        /// Checks the link, builds the maps, syncs the pipe tables and finishes the run.
        /// </summary>
        public virtual bool SynchronizeModel(IDomainProject aproject, StatusManager astatusmgr, IYesNoToAllPrompt yesNoToAllprompt,
            IMessageQuestionHandler messageHandler, ISyrofenArcGisHelper arcGisHelper, out bool controlsModified, SelectionSet selectionSet = null)
        {
            controlsModified = false;
            Project = aproject;
            StatusManager = astatusmgr;
            StatusManagerToLogTo = astatusmgr;
            YesNoToAllPrompt = yesNoToAllprompt;
            MessageHandler = messageHandler;
            InitializeModelHelpers();
            InitializeProgressIndicatorTasks();
            if (ExternalDatabaseLink.FixUpTableLinks(astatusmgr, ConnectionOperation.Sync) != FixupResult.Success)
            {
                return false;
            }
            ExternalDatabaseLink.FixUpFieldLinkAttributes(aproject.DomainDataSet);
            BuildProgressIndicatorTasks(SyncDirection.In);
            BuildInternalKeyFieldMap();
            BuildIsActiveFieldMappedMap();
            BuildElementMaps();
            bool changed = SynchronizePipes();
            FinishSynchronize();
            ProgressIndicator.Done();
            return changed;
        }

        /// <summary>
        /// Syncs each selected pipe table, record by record.
        /// </summary>
        protected virtual bool SynchronizePipes()
        {
            bool changed = false;
            GeometryPolylineDictionary geomap = null;
            IList tableLinks = ExternalDatabaseLink.GetGroupedExternalTableLinksSelected();
            for (int nLink = 0; nLink < tableLinks.Count; nLink++)
            {
                IExternalTableLink tableLink = (IExternalTableLink)tableLinks[nLink];
                if (ProgressIndicator.IsAborted)
                {
                    return changed;
                }
                if (!IsTableForPipes(tableLink))
                {
                    continue;
                }
                ProgressIndicator.IncrementTask();
                ValidateFieldLinks(tableLink);
                if (!ReadSourceDataAndGeometry<GeometryPolylineDictionary>(tableLink, ref geomap, true, GetPipeGeometryMap))
                {
                    continue;
                }
                int count = RecordAccessor.GetNumRecords();
                ProgressIndicator.BeginTask(count);
                if (UseBulkLoadTechniquesIfNeeded(count) == ModelBuilderSyncAction.Abort)
                {
                    ProgressIndicator.IsAborted = true;
                }
                for (int position = 0; position < count && !ProgressIndicator.IsAborted; position++)
                {
                    ProgressIndicator.IncrementStep();
                    RecordAccessor.MoveTo(position);
                    SyncElementOperation operation;
                    IDictionary<int, bool> elementIDs;
                    SyncResult result = SyncPipe(RecordAccessor, tableLink, geomap, out operation, out elementIDs);
                    AddStatusResultForElement(result, tableLink, elementIDs, operation);
                    changed |= result == SyncResult.Success && operation != SyncElementOperation.None;
                }
                bool fullyProcessed = IsElementTypeFullyProcessed(tableLinks, nLink);
                changed |= fullyProcessed && DeleteElementsFromModel(tableLink);
                if (!tableLink.UseWhereClause && UnprocessedIDs.Count > 0)
                {
                    StatusManager.IncrementStatistics(TextManager.Current["MBSyncStatisticMessageNotUpdated", CurrentElementType], UnprocessedIDs.Count);
                }
                ProgressIndicator.EndTask();
                CleanCaches(fullyProcessed);
            }
            return changed;
        }

        /// <summary>
        /// Applies one record to the pipes its key matches: the mapped fields and the line.
        /// </summary>
        protected virtual SyncResult SyncPipe(IDatabaseRecordAccessor databaseAccessor, IExternalTableLink tableLink, GeometryPolylineDictionary geomap,
            out SyncElementOperation operation, out IDictionary<int, bool> elementIDs)
        {
            operation = SyncElementOperation.None;
            elementIDs = new Dictionary<int, bool>();
            string key = Convert.ToString(databaseAccessor.GetFieldValue(tableLink.KeyField), CultureInfo.InvariantCulture);
            if (key.Length == 0)
            {
                return SyncResult.KeyFieldBlank;
            }
            ModelingElementCollection pipes = GetPipes(tableLink.DomainElementTypeID, key);
            if (pipes.Count == 0)
            {
                return SyncResult.Skipped;
            }
            foreach (IDomainElement pipe in pipes)
            {
                bool changed = false;
                MarkElementRecordProcessed(pipe.Id);
                if (ExternalDatabaseLink.SyncOptions.UpdateElements)
                {
                    operation = SyncElementOperation.Update;
                    SyncFieldLinksIn(tableLink, databaseAccessor, key, pipe.Id, ref changed);
                    SynchronizePipeGeometry(tableLink, geomap, databaseAccessor, pipe, false, ref changed);
                }
                elementIDs[pipe.Id] = changed;
                if (changed)
                {
                    DomainElementsModified.Add(pipe.Id);
                }
            }
            return SyncResult.Success;
        }

        #endregion

        #region Run state and maps

        /// <summary>
        /// Starts the run's state afresh (a new synchronizer starts with it fresh).
        /// </summary>
        protected void InitializeModelHelpers()
        {
            DomainElementsAdded = new DomainElementIDList();
            DomainElementsModified = new DomainElementIDList();
            UnprocessedIDs = new HmIDCollection();
            ShouldUpdateRecordAnswersMap = new Dictionary<int, bool>();
            m_keysThisRun = new Dictionary<HmEnumExternalTableLinkTypes, HashSet<string>>();
            m_isActiveFieldMapped = new Dictionary<IExternalTableLink, bool>();
            m_downstreamLinkIDs = new Dictionary<int, List<int>>();
            m_invalidFieldLinks = new HashSet<HmExternalFieldLink>();
            m_answerForAll = null;
            ReferencedDomainElementsCreated = false;
            BulkInsertModeEntered = false;
        }

        protected void InitializeProgressIndicatorTasks()
        {
            ProgressIndicator.Reset();
        }

        protected void BuildProgressIndicatorTasks(SyncDirection aSyncDirection)
        {
            foreach (IExternalTableLink tableLink in ExternalDatabaseLink.GetGroupedExternalTableLinksSelected())
            {
                ProgressIndicator.AddTask(TextManager.Current[aSyncDirection == SyncDirection.In ? "MBTaskReadTable" : "MBTaskWriteTable", tableLink.TableName]);
            }
        }

        /// <summary>
        /// Checks that the model has the field the keys are matched on.
        /// </summary>
        protected void BuildInternalKeyFieldMap()
        {
            try
            {
                DataSet.DomainElementManager((int)ModelingElementType.IdahoPipe).ModelingElementField(InternalKeyField);
            }
            catch (ArgumentException)
            {
                throw new HmModelBuilderException(TextManager.Current["MBInternalKeyFieldNotFound", InternalKeyField]);
            }
        }

        /// <summary>
        /// Notes which tables map the pipes' is-active field.
        /// </summary>
        protected void BuildIsActiveFieldMappedMap()
        {
            foreach (IExternalTableLink tableLink in ExternalDatabaseLink.GetGroupedExternalTableLinksSelected())
            {
                m_isActiveFieldMapped[tableLink] = tableLink.ExternalFieldLinks.Cast<HmExternalFieldLink>().Any(f => f.DomainFieldName == "HMIActiveTopologyIsActive");
            }
        }

        /// <summary>
        /// The pipes by key, and every pipe as not yet matched.
        /// </summary>
        protected void BuildElementMaps()
        {
            m_pipemap = new ElementKeyMap(DataSet, (int)ModelingElementType.IdahoPipe, InternalKeyField);
            UnprocessedIDs.AddRange(DataSet.DomainElementManager((int)ModelingElementType.IdahoPipe).ElementIDs());
        }

        protected bool IsTableForPipes(IExternalTableLink aTableLink)
        {
            return aTableLink.DomainElementTypeID == (int)ModelingElementType.IdahoPipe || aTableLink.TableLinkType == HmEnumExternalTableLinkTypes.Pipe;
        }

        protected bool IsElementTypeFullyProcessed(IList aTableLinks, int aIndex)
        {
            int typeID = ((IExternalTableLink)aTableLinks[aIndex]).DomainElementTypeID;
            return !aTableLinks.Cast<IExternalTableLink>().Skip(aIndex + 1).Any(t => t.DomainElementTypeID == typeID);
        }

        protected bool HasElementKeyBeenAddedInThisRun(string aKey, HmEnumExternalTableLinkTypes aType)
        {
            HashSet<string> keys;
            return m_keysThisRun.TryGetValue(aType, out keys) && keys.Contains(aKey);
        }

        protected void AddNewElementKeyToMap(string aKey, HmEnumExternalTableLinkTypes aType)
        {
            HashSet<string> keys;
            if (!m_keysThisRun.TryGetValue(aType, out keys))
            {
                m_keysThisRun[aType] = keys = new HashSet<string>();
            }
            keys.Add(aKey);
        }

        /// <summary>
        /// After the last table of an element type, its keys are forgotten.
        /// </summary>
        protected void CleanCaches(bool aElementTypeFullyProcessed)
        {
            if (aElementTypeFullyProcessed)
            {
                m_keysThisRun.Clear();
            }
        }

        protected void MarkElementRecordProcessed(int aId)
        {
            UnprocessedIDs.Remove(aId);
        }

        protected void UpdateImplicitDownstreamLinkIDMap(int aNodeID, int aLinkID)
        {
            if (aNodeID < 0)
            {
                return;
            }
            List<int> linkIDs;
            if (!m_downstreamLinkIDs.TryGetValue(aNodeID, out linkIDs))
            {
                m_downstreamLinkIDs[aNodeID] = linkIDs = new List<int>();
            }
            linkIDs.Add(aLinkID);
        }

        /// <summary>
        /// The pipes whose key field holds the key; empty when there are none.
        /// </summary>
        protected ModelingElementCollection GetPipes(int aDomainElementTypeID, string aKey)
        {
            ModelingElementCollection pipes = new ModelingElementCollection();
            pipes.AddRange(m_pipemap.Find(aKey).Where(id => DataSet.DomainElementTypeID(id) == aDomainElementTypeID).Select(id => new ModelingElement(DataSet, id)));
            return pipes;
        }

        #endregion

        #region Source data

        /// <summary>
        /// Reports mapped columns the table lacks and fields the model lacks; their links are not
        /// applied.
        /// </summary>
        protected void ValidateFieldLinks(IExternalTableLink aTableLink)
        {
            m_currentTableLink = aTableLink;
            IList<string> columns;
            try
            {
                columns = ExternalDatabaseLink.ExternalDatabaseType.ColumnNames(ExternalDatabaseLink.ExternalDataSource, aTableLink.TableName);
            }
            catch (Exception ex)
            {
                StatusManager.AddErrorMessage(UserMessage.MessageNonStatus, TextManager.Current["MBTableNotRead", aTableLink.TableName, ex.Message]);
                return;
            }
            foreach (HmExternalFieldLink fieldLink in aTableLink.ExternalFieldLinks)
            {
                if (HmExternalDatabaseLibrary.IsNoneField(fieldLink.DomainFieldName))
                {
                    continue;
                }
                if (!columns.Any(c => SupportLibrary.FieldNamesEqual(c, fieldLink.ExternalFieldName)))
                {
                    StatusManager.AddWarningMessage(UserMessage.MessageNonStatus, TextManager.Current["MBFieldNotFound", fieldLink.ExternalFieldName, aTableLink.TableName]);
                    m_invalidFieldLinks.Add(fieldLink);
                }
                else if (EditField(aTableLink, fieldLink.DomainFieldName) == null)
                {
                    StatusManager.AddWarningMessage(UserMessage.MessageNonStatus, TextManager.Current["MBModelFieldNotFound", fieldLink.DomainFieldName]);
                    m_invalidFieldLinks.Add(fieldLink);
                }
            }
        }

        /// <summary>
        /// Opens the table (its WHERE clause as the row filter) and builds its geometry map.
        /// </summary>
        protected bool ReadSourceDataAndGeometry<T>(IExternalTableLink aTableLink, ref T aGeometryMap, bool aAdvanceElementTypeHints, GeometryMapBuilder<T> aGeometryMapBuilder)
        {
            m_currentTableLink = aTableLink;
            try
            {
                ExternalDatabaseLink.ExternalDatabaseType.OpenTable(ExternalDatabaseLink.ExternalDataSource, aTableLink.TableName, aTableLink.UseWhereClause ? aTableLink.WhereClause : null);
            }
            catch (Exception ex)
            {
                StatusManager.AddErrorMessage(UserMessage.MessageNonStatus, TextManager.Current["MBTableNotRead", aTableLink.TableName, ex.Message]);
                return false;
            }
            aGeometryMap = aGeometryMapBuilder(aTableLink);
            return true;
        }

        /// <summary>
        /// The lines of the open rows, when the table link reads geometry and the source has it.
        /// </summary>
        protected GeometryPolylineDictionary GetPipeGeometryMap(IExternalTableLink aTableLink)
        {
            GeometryPolylineDictionary map = new GeometryPolylineDictionary();
            HmExternalDatabaseTypeBase type = ExternalDatabaseLink.ExternalDatabaseType as HmExternalDatabaseTypeBase;
            if (aTableLink.HasGeometry && type != null)
            {
                foreach (int row in type.OpenRowIndexes())
                {
                    GeometryPolyline line = type.LineOf(row);
                    if (line != null && line.Count > 0)
                    {
                        map[row] = line;
                    }
                }
            }
            return map;
        }

        /// <summary>
        /// The rows with lines, nearest first to the lower left corner of all lines.
        /// </summary>
        protected SortedList GetPipesSortedByDistance(GeometryPolylineDictionary aGeometryMap)
        {
            SortedList sorted = new SortedList();
            if (aGeometryMap.Count == 0)
            {
                return sorted;
            }
            double minX = aGeometryMap.Values.SelectMany(l => l).Min(p => p.X);
            double minY = aGeometryMap.Values.SelectMany(l => l).Min(p => p.Y);
            int order = 0;
            foreach (KeyValuePair<int, GeometryPolyline> line in aGeometryMap.OrderBy(l => Math.Pow(l.Value[0].X - minX, 2) + Math.Pow(l.Value[0].Y - minY, 2)).ThenBy(l => l.Key))
            {
                sorted.Add(order++, line.Key);
            }
            return sorted;
        }

        /// <summary>
        /// Enters bulk state for many records; over the threshold the user is asked (Cancel
        /// aborts).
        /// </summary>
        protected ModelBuilderSyncAction UseBulkLoadTechniquesIfNeeded(int aCount)
        {
            if (aCount < BulkLoadThreshold || BulkInsertModeEntered)
            {
                return ModelBuilderSyncAction.Continue;
            }
            DialogResult answer = MessageHandler == null ? DialogResult.Yes
                : MessageHandler.AskQuestion(TextManager.Current["MBBulkLoadPrompt", aCount], TextManager.Current["MBName"], MessageBoxButtons.YesNoCancel);
            if (answer == DialogResult.Cancel)
            {
                return ModelBuilderSyncAction.Abort;
            }
            IDomainDataSetBulkOperations bulkOperations = DataSet as IDomainDataSetBulkOperations;
            if (answer == DialogResult.Yes && bulkOperations != null)
            {
                bulkOperations.EnterBulkOperationState();
                BulkInsertModeEntered = true;
            }
            return ModelBuilderSyncAction.Continue;
        }

        #endregion

        #region Writing the model

        /// <summary>
        /// Writes the mapped columns of the current record to an element; a blank value leaves
        /// the field, a value that does not fit the field's type is reported.
        /// </summary>
        protected void SyncFieldLinksIn(IExternalTableLink aTableLink, IDatabaseRecordAccessor aAccessor, string aKey, int aId, ref bool aChanged)
        {
            foreach (HmExternalFieldLink fieldLink in aTableLink.ExternalFieldLinks)
            {
                if (HmExternalDatabaseLibrary.IsNoneField(fieldLink.DomainFieldName) || m_invalidFieldLinks.Contains(fieldLink))
                {
                    continue;
                }
                object value = aAccessor.GetFieldValue(fieldLink.ExternalFieldName);
                if (value == null || value == DBNull.Value || value as string == string.Empty)
                {
                    continue;
                }
                SyncFieldInBasic(EditField(aTableLink, fieldLink.DomainFieldName), aId, aKey, aTableLink, value, ref aChanged);
            }
        }

        /// <summary>
        /// Writes a value, converted to the field's type, when it differs from the element's.
        /// </summary>
        protected void SyncFieldInBasic(IEditField aField, int aId, string aLabel, IExternalTableLink aTableLink, object aValue, ref bool aChanged)
        {
            object value;
            try
            {
                value = FieldValueConverter.Convert(aValue, aField.FieldDataType);
            }
            catch (Exception ex) when (ex is FormatException || ex is InvalidCastException || ex is OverflowException)
            {
                StatusManager.AddWarningMessage(aId, TextManager.Current["MBValueNotConverted", aValue, aField.Label, aLabel]);
                return;
            }
            if (!Equals(aField.GetValue(aId), value))
            {
                aField.SetValue(aId, value);
                aChanged = true;
            }
        }

        /// <summary>
        /// Gives a pipe the line of the current record.
        /// </summary>
        protected void SynchronizePipeGeometry(IExternalTableLink aTableLink, GeometryPolylineDictionary aGeometryMap, IDatabaseRecordAccessor aAccessor,
            IDomainElement aElement, bool aSnap, ref bool aChanged)
        {
            GeometryPolyline line;
            if (aGeometryMap == null || !aGeometryMap.TryGetValue(aAccessor.CurrentRowIndex, out line))
            {
                return;
            }
            IEditField field = (IEditField)DataSet.DomainElementManager(aElement.DomainElementTypeID).ModelingElementField(GeometryFieldName);
            string text = line.ToString();
            if (!Equals(field.GetValue(aElement.Id), text))
            {
                field.SetValue(aElement.Id, text);
                aChanged = true;
            }
        }

        /// <summary>
        /// Finds the end nodes the record names, by label: Valid when none are asked for or both
        /// are found (or created), UnknownKnodes for a blank name, Missing for a name not found.
        /// </summary>
        protected PipeTopologyStatusType GetPipeTopology(GeometryPolylineDictionary aGeometryMap, IExternalTableLink aTableLink, IDatabaseRecordAccessor aAccessor,
            IDomainElement aElement, ref int aStartID, ref int aStopID, ref string aStartLabel, ref string aStopLabel, bool aCreateMissingNode, bool aSnap)
        {
            HmElementTypeDefinition definition = aTableLink.ElementTypeDefinition;
            if (HmExternalDatabaseLibrary.IsNoneField(definition.StartField) && HmExternalDatabaseLibrary.IsNoneField(definition.StopField))
            {
                return PipeTopologyStatusType.Valid;
            }
            aStartLabel = HmExternalDatabaseLibrary.IsNoneField(definition.StartField) ? string.Empty : Convert.ToString(aAccessor.GetFieldValue(definition.StartField), CultureInfo.InvariantCulture);
            aStopLabel = HmExternalDatabaseLibrary.IsNoneField(definition.StopField) ? string.Empty : Convert.ToString(aAccessor.GetFieldValue(definition.StopField), CultureInfo.InvariantCulture);
            if (aStartLabel.Length == 0 || aStopLabel.Length == 0)
            {
                return PipeTopologyStatusType.UnknownKnodes;
            }
            aStartID = NodeID(aStartLabel, aCreateMissingNode);
            aStopID = NodeID(aStopLabel, aCreateMissingNode);
            return aStartID < 0 || aStopID < 0 ? PipeTopologyStatusType.Missing : PipeTopologyStatusType.Valid;
        }

        /// <summary>
        /// Connects a pipe to its end nodes; with no nodes there is nothing to connect. A pipe
        /// can't start and stop at one node.
        /// </summary>
        protected bool SetTopology(IDomainElement aElement, int aDomainElementTypeID, int aStartID, int aStopID, ref bool aNeedsRedraw)
        {
            if (aStartID < 0 && aStopID < 0)
            {
                return true;
            }
            if (aStartID == aStopID)
            {
                return false;
            }
            IDomainElementManager manager = DataSet.DomainElementManager(aDomainElementTypeID);
            IEditField start = (IEditField)manager.ModelingElementField(StartNodeFieldName);
            IEditField stop = (IEditField)manager.ModelingElementField(StopNodeFieldName);
            if ((int)start.GetValue(aElement.Id) != aStartID || (int)stop.GetValue(aElement.Id) != aStopID)
            {
                start.SetValue(aElement.Id, aStartID);
                stop.SetValue(aElement.Id, aStopID);
                aNeedsRedraw = true;
            }
            return true;
        }

        protected string GetAddElementPrompt(string aKey, IExternalTableLink aTableLink)
        {
            return TextManager.Current["MBAddElementPrompt", CurrentElementType, aKey, aTableLink.TableName];
        }

        /// <summary>
        /// A missing element is added only when the options add elements; the prompt, when there
        /// is one, may answer for all that follow.
        /// </summary>
        protected bool ShouldAddRecord(string aPrompt)
        {
            if (!ExternalDatabaseLink.SyncOptions.AddElements)
            {
                return false;
            }
            if (m_answerForAll.HasValue || YesNoToAllPrompt == null)
            {
                return m_answerForAll ?? true;
            }
            YesNoToAllAnswer answer = YesNoToAllPrompt.Ask(aPrompt);
            if (answer == YesNoToAllAnswer.YesToAll || answer == YesNoToAllAnswer.NoToAll)
            {
                m_answerForAll = answer == YesNoToAllAnswer.YesToAll;
            }
            return answer == YesNoToAllAnswer.Yes || answer == YesNoToAllAnswer.YesToAll;
        }

        /// <summary>
        /// A new pipe with the key in its internal key field.
        /// </summary>
        protected IDomainElement CreateLink(string aKey, int aStartID, int aStopID, int aDomainElementTypeID)
        {
            ElementManager manager = (ElementManager)DataSet.DomainElementManager(aDomainElementTypeID);
            int id = manager.Add(InternalKeyField == "Label" ? aKey : string.Empty);
            if (InternalKeyField != "Label")
            {
                ((IEditField)manager.ModelingElementField(InternalKeyField)).SetValue(id, aKey);
            }
            IDomainElement element = new ModelingElement(DataSet, id);
            bool needsRedraw = false;
            SetTopology(element, aDomainElementTypeID, aStartID, aStopID, ref needsRedraw);
            DomainElementsAdded.Add(id, element.IsUsingDefaultLabel);
            return element;
        }

        protected void RemoveLinkElement(IDomainElement aElement)
        {
            ((ElementManager)DataSet.DomainElementManager(aElement.DomainElementTypeID)).Delete(aElement.Id);
            m_pipemap.RemoveElement(aElement.Id);
            DomainElementsAdded.Remove(aElement.Id);
        }

        /// <summary>
        /// Deletes the pipes no record matched, when the options delete elements; their GIS ids
        /// are kept so that a later sync may restore them.
        /// </summary>
        protected bool DeleteElementsFromModel(IExternalTableLink aTableLink)
        {
            if (!ExternalDatabaseLink.SyncOptions.DeleteElements || aTableLink.UseWhereClause || UnprocessedIDs.Count == 0)
            {
                return false;
            }
            Dictionary<string, KeyValuePair<int, string>> deleted = s_deletedGISIDs.GetOrCreateValue(DataSet);
            IDomainElementManager manager = DataSet.DomainElementManager(aTableLink.DomainElementTypeID);
            foreach (int id in UnprocessedIDs.ToList())
            {
                foreach (string gisID in HmModelingElement.GISIDs(manager.ModelingElementField(HmModelingElement.GISIDCollectionPropertyName).GetValue(id)))
                {
                    deleted[gisID] = new KeyValuePair<int, string>(aTableLink.DomainElementTypeID, new ModelingElement(DataSet, id).Label);
                }
                RemoveLinkElement(new ModelingElement(DataSet, id));
                UnprocessedIDs.Remove(id);
                StatusManager.IncrementStatistics(TextManager.Current["MBSyncStatisticDeleted", CurrentElementType], 1);
            }
            return true;
        }

        protected bool IsDeletedGISID(string aGISID)
        {
            return s_deletedGISIDs.GetOrCreateValue(DataSet).ContainsKey(aGISID);
        }

        /// <summary>
        /// Makes a deleted pipe again, with its label and GIS id.
        /// </summary>
        protected ModelingElementCollection RestoreDeletedElements(string aGISID, int aDomainElementTypeID)
        {
            ModelingElementCollection restored = new ModelingElementCollection();
            Dictionary<string, KeyValuePair<int, string>> deleted = s_deletedGISIDs.GetOrCreateValue(DataSet);
            KeyValuePair<int, string> element;
            if (deleted.TryGetValue(aGISID, out element) && element.Key == aDomainElementTypeID)
            {
                ElementManager manager = (ElementManager)DataSet.DomainElementManager(aDomainElementTypeID);
                int id = manager.Add(element.Value);
                ((IEditField)manager.ModelingElementField(HmModelingElement.GISIDCollectionPropertyName)).SetValue(id, aGISID);
                deleted.Remove(aGISID);
                restored.Add(new ModelingElement(DataSet, id));
                m_pipemap.AddElement(restored[0], InternalKeyField);
            }
            return restored;
        }

        protected bool IsFirstGISIDForElement(int aId, string aGISID)
        {
            IList<string> gisIDs = HmModelingElement.GISIDs(DataSet.DomainElementManager(DataSet.DomainElementTypeID(aId)).ModelingElementField(HmModelingElement.GISIDCollectionPropertyName).GetValue(aId));
            return gisIDs.Count > 0 && gisIDs[0] == aGISID;
        }

        #endregion

        #region Status

        /// <summary>
        /// Counts an applied record by what was done; reports any other outcome as a warning.
        /// </summary>
        protected void AddStatusResultForElement(SyncResult aResult, IExternalTableLink aTableLink, IDictionary<int, bool> aElementIDs, SyncElementOperation aOperation)
        {
            if (aResult == SyncResult.Success)
            {
                string statistic = aOperation == SyncElementOperation.Add ? "MBSyncStatisticAdded"
                    : aOperation == SyncElementOperation.Restore ? "MBSyncStatisticRestored"
                    : aOperation == SyncElementOperation.Update ? "MBSyncStatisticSynchronized"
                    : "MBSyncStatisticSkipped";
                StatusManager.IncrementStatistics(TextManager.Current[statistic, CurrentElementType], 1);
                return;
            }
            int id = aElementIDs != null && aElementIDs.Count > 0 ? aElementIDs.Keys.First() : UserMessage.MessageNonStatus;
            StatusManager.AddWarningMessage(id, TextManager.Current["MBSyncResultMessage", CurrentRecordKey(aTableLink), TextManager.Current["MBSyncResult" + ResultName(aResult)]]);
        }

        protected void AddStatusResultForElement(SyncResult aResult, IExternalTableLink aTableLink, int aId, SyncElementOperation aOperation)
        {
            AddStatusResultForElement(aResult, aTableLink, new Dictionary<int, bool> { { aId, true } }, aOperation);
        }

        /// <summary>
        /// A result of the table rather than of one record.
        /// </summary>
        protected void AddStatusResult(SyncResult aResult, IExternalTableLink aTableLink, int aId, SyncElementOperation aOperation)
        {
            if (aResult == SyncResult.AddElementsNormal)
            {
                StatusManager.AddInfoMessage(aId, TextManager.Current["MBSyncResultAddElementsNormal", CurrentElementType, aTableLink.TableName]);
                return;
            }
            AddStatusResultForElement(aResult, aTableLink, aId, aOperation);
        }

        /// <summary>
        /// Counts the added and changed pipes, lists them in the report, makes the selection sets
        /// the link asks for, and tells the application which pipes changed.
        /// </summary>
        protected void FinishSynchronize()
        {
            HmIDCollection added = new HmIDCollection(DomainElementsAdded.Distinct().Where(DataSet.Exists));
            HmIDCollection modified = new HmIDCollection(DomainElementsModified.Distinct().Where(DataSet.Exists).Except(added));
            if (added.Count > 0)
            {
                StatusManager.ReportManager.Sections.Add(new ReportSection(TextManager.Current["MBReportAdded"], added.Select(Label)));
            }
            if (modified.Count > 0)
            {
                StatusManager.IncrementStatistics(TextManager.Current["MBSyncStatisticModified", CurrentElementType], modified.Count);
                StatusManager.ReportManager.Sections.Add(new ReportSection(TextManager.Current["MBReportModified"], modified.Select(Label)));
            }
            if (ExternalDatabaseLink.ShouldCreateSelectionSetWithAdded && added.Count > 0)
            {
                NewSelectionSet(TextManager.Current["MBSelectionSetAdded"], added);
            }
            if (ExternalDatabaseLink.ShouldCreateSelectionSetWithModified && modified.Count > 0)
            {
                NewSelectionSet(TextManager.Current["MBSelectionSetModified"], modified);
            }
            if (added.Count + modified.Count > 0)
            {
                Project.MakeDirty();
                IApplicationModel applicationModel = Project.ProjectManager == null ? null : Project.ProjectManager.ApplicationModel;
                if (applicationModel != null)
                {
                    applicationModel.DomainElementEventChannel.NotifyElementsChanged(this, (int)ModelingElementType.IdahoPipe, ElementChangeType.Modified, new HmIDCollection(added.Concat(modified)));
                }
            }
        }

        private void NewSelectionSet(string aLabel, HmIDCollection aIds)
        {
            ElementManager manager = (ElementManager)DataSet.SelectionSetManager;
            int id = manager.Add(aLabel);
            ((IEditField)manager.SelectionSetField("SelectionSetElementIDs")).SetValue(id, new HmIDCollection(aIds));
            StatusManager.AddInfoMessage(id, TextManager.Current["MBSelectionSetCreated", aLabel, aIds.Count]);
        }

        private string Label(int aId)
        {
            return ((IDomainDataSetSearch)DataSet).GetLabelForDomainElementID(aId);
        }

        /// <summary>
        /// The current record's key, or its row when the key is blank.
        /// </summary>
        private string CurrentRecordKey(IExternalTableLink aTableLink)
        {
            string key = Convert.ToString(RecordAccessor.GetFieldValue(aTableLink.KeyField), CultureInfo.InvariantCulture);
            return key.Length > 0 ? key : TextManager.Current["MBRecordRow", RecordAccessor.CurrentRowIndex + 1];
        }

        /// <summary>
        /// The name of an outcome's text, one for each group of aliases.
        /// </summary>
        private static string ResultName(SyncResult aResult)
        {
            switch (aResult)
            {
                case SyncResult.KeyFieldBlank: return "KeyFieldBlank";
                case SyncResult.WarningDuplicateKeyIgnored: return "DuplicateKey";
                case SyncResult.FoundMatchingOnePrevDeletedRecord: return "DeletedElement";
                case SyncResult.Skipped: return "Skipped";
                case SyncResult.FoundMatchingZeroRecord: return "EndNodeNotFound";
                case SyncResult.UnknownKnodes: return "EndNodeUnnamed";
                case SyncResult.InvalidTopologyForPipeElement: return "NotCreated";
                case SyncResult.MatchingJunctionNotFoundTopologyNotChanged: return "TopologyNotChanged";
                case SyncResult.JunctionsWereNotSynchronizedTopologyNotChanged: return "TopologyNotChanged";
                case SyncResult.PipeVerticesOutsideBoundingPolygons: return "TopologyNotChanged";
                case SyncResult.BadTopologyForPipeElement: return "BadTopology";
                case SyncResult.WarningAmbiguousElement: return "Ambiguous";
                case SyncResult.WarningMultipleModelFeaturesFoundForSingleEntry: return "Ambiguous";
                default: return "Other";
            }
        }

        private int NodeID(string aLabel, bool aCreateMissingNode)
        {
            IDomainElementManager junctions = DataSet.DomainElementManager((int)ModelingElementType.Junction);
            IDomainDataSetSearch search = (IDomainDataSetSearch)DataSet;
            int id = junctions.ElementIDs().FirstOrDefault(j => search.GetLabelForDomainElementID(j) == aLabel);
            if (id > 0)
            {
                return id;
            }
            if (!aCreateMissingNode)
            {
                return -1;
            }
            ReferencedDomainElementsCreated = true;
            return ((ElementManager)junctions).Add(aLabel);
        }

        private IEditField EditField(IExternalTableLink aTableLink, string aFieldName)
        {
            try
            {
                return DataSet.DomainElementManager(aTableLink.DomainElementTypeID).DomainElementField(aFieldName, null) as IEditField;
            }
            catch (ArgumentException)
            {
                return null;
            }
        }

        #endregion
    }

    /// <summary>
    /// The number of GIS ids of an element.
    /// </summary>
    public class GISIDCountField : IField
    {
        private readonly IDomainDataSet m_domainDataSet;

        public GISIDCountField(IDomainDataSet aDomainDataSet)
        {
            m_domainDataSet = aDomainDataSet;
        }

        public int Id { get { return 0; } }
        public string Name { get { return "GISIDCount"; } }
        public string Label { get { return TextManager.Current[Name]; } set { } }
        public string Notes { get { return string.Empty; } set { } }
        public string Category { get { return string.Empty; } set { } }
        public FieldDataType FieldDataType { get { return FieldDataType.Integer; } }

        public object GetValue(int id)
        {
            IField gisIDs = m_domainDataSet.DomainElementManager(m_domainDataSet.DomainElementTypeID(id)).ModelingElementField(HmModelingElement.GISIDCollectionPropertyName);
            return HmModelingElement.GISIDs(gisIDs.GetValue(id)).Count;
        }

        public IDictionary GetValues(HmIDCollection ids)
        {
            return ids.ToDictionary(id => id, GetValue);
        }

        public IDictionary GetValues()
        {
            throw new NotSupportedException();
        }
    }

    /// <summary>
    /// The synchronizer of geodatabase sources; it takes the same steps with out parameters.
    /// </summary>
    public class HmGeodatabaseDataSynchronizer : HmDataSynchronizer
    {
        public HmGeodatabaseDataSynchronizer(IExternalDatabaseLink aexdblink) : base(aexdblink)
        {
        }

        protected PipeTopologyStatusType GetPipeTopology(GeometryPolylineDictionary aGeometryMap, IExternalTableLink aTableLink, IDatabaseFieldValueAccessor aAccessor,
            IDomainElement aElement, out int aStartID, out int aStopID, out string aStartGISID, out string aStopGISID, bool aCreateMissingNode, bool aSnap)
        {
            aStartID = -1;
            aStopID = -1;
            aStartGISID = null;
            aStopGISID = null;
            return GetPipeTopology(aGeometryMap, aTableLink, (IDatabaseRecordAccessor)aAccessor, aElement, ref aStartID, ref aStopID, ref aStartGISID, ref aStopGISID, aCreateMissingNode, aSnap);
        }

        protected bool SetTopology(IDomainElement aElement, int aDomainElementTypeID, int aStartID, int aStopID, out bool aTopologyChanged)
        {
            aTopologyChanged = false;
            return SetTopology(aElement, aDomainElementTypeID, aStartID, aStopID, ref aTopologyChanged);
        }

        protected void SyncFieldLinksIn(IExternalTableLink aTableLink, IDatabaseRecordAccessor aAccessor, string aKey, int aId, out bool aChanged)
        {
            aChanged = false;
            SyncFieldLinksIn(aTableLink, aAccessor, aKey, aId, ref aChanged);
        }

        protected void SynchronizePipeGeometry(IExternalTableLink aTableLink, GeometryPolylineDictionary aGeometryMap, IDatabaseRecordAccessor aAccessor,
            IDomainElement aElement, bool aSnap, out bool aChanged)
        {
            aChanged = false;
            SynchronizePipeGeometry(aTableLink, aGeometryMap, aAccessor, aElement, aSnap, ref aChanged);
        }
    }

    /// <summary>
    /// The synchronizer of geometric network sources.
    /// </summary>
    public class HmGeonetworkDataSynchronizer : HmDataSynchronizer
    {
        public HmGeonetworkDataSynchronizer(IExternalDatabaseLink aexdblink) : base(aexdblink)
        {
        }
    }
}
