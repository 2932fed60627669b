/*
 * Imports pipe-break records from a geometric network into the model's pipes, building on the base
 * network synchronizer. The ten-argument SynchronizeModel stores the table format and warning
 * options, then runs the six-argument override. That override snapshots a serialized clone of the
 * link, fixes up table and field links, builds the key and element maps, runs SynchronizePipes,
 * and restores the link from the snapshot. SynchronizePipes reads each selected pipe table row by
 * row and passes each row to SyncPipe, which matches the row's key to model pipes and adds,
 * restores or updates them. In break-history format SyncPipe counts rows per pipe in private maps
 * that last as long as the synchronizer, and the counts are written to the pipe-break field after
 * each table.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Windows.Forms;
using Syrofen.Domain;
using Syrofen.Domain.Utilities;
using Syrofen.Domain.ModelingObjects;
using Syrofen.Mapping;
using Syrofen.Framework.Application;
using Syrofen.Support.Support;
using Syrofen.Domain.FieldValidation;
using Syrofen.Framework.Support;
using Syrofen.Framework.Support.Exceptions;
using Syrofen.Support.User;
using TextManager = Syrofen.Support.Support.TextManager;
using Syrofen.Framework.Windows.Forms.Library;
using Syrofen.ModelBuilder;
using Syrofen.ModelBuilder.Forms;
using Syrofen.Calculations.Support.Graphing;
using Syrofen.Framework.Windows;
using Syrofen.ModelBuilder.Conversion;
using Syrofen.ModelBuilder.Support;

namespace Syrofen.Water.PipeBreak.Support.Import
{
    /// <summary>
    /// The options are read through private properties backed by fields that only the ten-argument
    /// SynchronizeModel sets. Calling the override directly leaves notifications off, a break limit
    /// of 0 and the table format at its default value.
    /// </summary>
    public class PbGeonetworkDataSynchronizer : HmGeonetworkDataSynchronizer, IPbDataSynchronizer
    {
        public PbGeonetworkDataSynchronizer( IExternalDatabaseLink aexdblink ) : base( aexdblink ) { }

        /// <summary>
        /// Entry point for the pipe-break import. It copies the five options into fields before the
        /// override runs, because SynchronizePipes and SyncPipe read them through properties, not
        /// parameters. When useCustomBreakCount is true, breakCount caps the missing-pipe warnings;
        /// useAllBreaks is consulted only when the custom count is off.
        /// </summary>
        public bool SynchronizeModel( IDomainProject           aproject,
                                      StatusManager            astatusmgr,
                                      IYesNoToAllPrompt        yesNoToAllForm, 
                                      IMessageQuestionHandler  messageHandler,
                                      ISyrofenArcGisHelper     arcGisHelper,
                                      TableFormatType          tableFormat,
                                      bool                     useNotifications,
                                      bool                     useCustomBreakCount,
                                      int                      breakCount,
                                      bool                     useAllBreaks )
        {
            m_tableFormat = tableFormat;
            m_useNotifications = useNotifications;
            m_useCustomBreakCount = useCustomBreakCount;
            m_breakCount = breakCount;
            m_useAllBreaks = useAllBreaks;

            // The override reports control changes through this out value, which is dropped here,
            // so only the modified flag reaches the caller.
            bool controlsModified = false;

            return SynchronizeModel( aproject, astatusmgr, yesNoToAllForm, messageHandler, 
                                     arcGisHelper, out controlsModified  );
        }


        /// <summary>
        /// Returns true when any pipe was changed or referenced elements were created. On each
        /// return after the memento is built, the live link is restored from the memento made over
        /// its clone. That memento is taken before FixUpTableLinks and FixUpFieldLinkAttributes run
        /// on the live link.
        /// </summary>
        public override bool SynchronizeModel( IDomainProject aproject, 
                                               StatusManager astatusmgr,  
                                               IYesNoToAllPrompt yesNoToAllprompt,
                                               IMessageQuestionHandler messageHandler,
                                               ISyrofenArcGisHelper arcGisHelper, 
                                               out bool controlsModified,
                                               SelectionSet selectionSet = null )
        {
            controlsModified = false;

            // These base properties are shared state that SynchronizePipes, SyncPipe and the base
            // helpers read, so they must be set before any later step.
            StatusManager = astatusmgr;
            StatusManagerToLogTo = astatusmgr;
            Project = aproject;
            YesNoToAllPrompt = yesNoToAllprompt;
            MessageHandler = messageHandler;
            bool modified = false;

            // Set from the database type before any map is built, so every later field-name match
            // follows that type's case rule.
            SupportLibrary.TreatFieldsAsCaseInsensitive = ExternalDatabaseLink.ExternalDatabaseType.ShouldCompareFieldnamesInsensitively;
            // The clone is a separate copy made by a serialize and deserialize round trip through
            // a temp file (see CloneOf). The memento is built over the clone, not over the live
            // link.
            IExternalDatabaseLink connectionClone = CloneOf( aproject, ExternalDatabaseLink, arcGisHelper );
            HmSerializingMemento serializingMemento = new HmSerializingMemento( connectionClone );
            InitializeProgressIndicatorTasks( );
            FixupResult result = ExternalDatabaseLink.FixUpTableLinks( astatusmgr, ConnectionOperation.Import );

            // A cancel that exits ends the import here without syncing; the cancel labelled "and
            // import" goes on to the import.
            if( result == FixupResult.CanceledFixupAndExit )
            {
                serializingMemento.RestoreTo( ExternalDatabaseLink );
                return false;
            }

            ExternalDatabaseLink.FixUpFieldLinkAttributes( aproject.DomainDataSet );

            BuildProgressIndicatorTasks( SyncDirection.Import );

            ProgressIndicator.AddTask( TextManager.Current[ "MBSelectionSetsSectionLabel" ] );
            try
            {
                BuildInternalKeyFieldMap( );
                BuildIsActiveFieldMappedMap( );
                BuildElementMaps( );
            }
            catch( ApplicationException e )
            {
                // Any ApplicationException from building the maps ends the import: the link is
                // restored first, then the exception's message is shown in a warning box, and the
                // method returns false.
                serializingMemento.RestoreTo( ExternalDatabaseLink );
                MessageBoxLibrary.ShowWarning( e.Message, TextManager.Current[ "MBName" ]  );
				return false;
			}
            ProgressIndicator.EndTask( );

            // The data set is cast before the pipe sync so the finally block can leave bulk insert
            // mode with it.
            IDomainDataSetBulkOperations bulkDataSet = (IDomainDataSetBulkOperations)DataSet;

            try
            {
                if( SynchronizePipes( ) )
                {
                    modified = true;
                }
            }
            finally
            {
                // These clean-ups run even when SynchronizePipes throws. The data source caches
                // are updated if the base flagged the bounding box for an update, and bulk insert
                // mode, if it was entered during the pipe sync, is left and its flag cleared.
                if( ModelBoundingBoxUpdateNeeded )
                {
                    IDataSourceConnection dataSource = (IDataSourceConnection)DataSet.DomainDataSetManager.DataSource;
                    dataSource.UpdateCaches( new CompactOperationContext( CompactOperationTask.UpdateCaches ) );
                }
                if( BulkInsertModeEntered )
                {
                    bulkDataSet.ExitBulkOperationState( );
                    BulkInsertModeEntered = false;
                }
            }

            // FinishSynchronize, Done and the memento restore run only on a normal return; an
            // exception from SynchronizePipes propagates past all three.
            FinishSynchronize( );

            ProgressIndicator.Done( );

            serializingMemento.RestoreTo( ExternalDatabaseLink );

            // Elements created because other records referenced them count as a modification even
            // when no pipe changed.
            if( ReferencedDomainElementsCreated )
            {
                modified = true;
            }

            // Add an information message if nothing was modified.
            if( !modified && !StatusManager.MessageManager.HasMessages && StatusManager.ReportManager.Sections.Count == 0 )
            {                
                // The info message is added only when the run produced no other message and no
                // report section, so a run that did nothing still tells the user so.
                StatusManager.MessageManager.AddInfoMessage( 0, 
                                                             TextManager.Current[ "MBSyncInfoNoElementsWereModified" ] );
            }

            return modified;
        }

        /// <summary>
        /// Reads the selected table links in their grouped order, imports only the pipe tables, and
        /// returns true if any pipe was modified. An abort returns at once with the flag as it
        /// stands, which skips deletion, status totals and cache cleaning for the table in
        /// progress.
        /// </summary>
        protected override bool SynchronizePipes( )
        {
            // Filled for each table by ReadSourceDataAndGeometry with the rows' line geometry, and
            // passed to it by ref each time.
            GeometryPolylineDictionary pipeGeomMap = null;
            bool propertyChanged = false;
            bool modified = false;

            IList tableLinks = ExternalDatabaseLink.GetGroupedExternalTableLinksSelected( );

            // Starts true so that the first table begins an element type. After each table it is
            // true again only once the last table of that type is done, and it also gates
            // deletions and cache cleaning.
            bool advanceElementTypeHints = true;

            for( int nLink = 0; nLink < tableLinks.Count; ++nLink )
            {
                IExternalTableLink tableLink = (IExternalTableLink)tableLinks[ nLink ];

                if( ProgressIndicator.IsAborted )
                {
                    return modified;
                }

                if( !IsTableForPipes( tableLink ) )
                {
                    continue;
                }

                if( tableLink.UseWhereClause && tableLink.WhereClause != string.Empty )
                {
                    // The note is added once per table and uses the table's data type as its id.
                    StatusManager.AddInfoMessage( (int)tableLink.TableDataType, TextManager.Current[ "PipeBreakImport_WhereClauseUsed" ] );
                }

                bool bElementsAdded = false;
                ProgressIndicator.IncrementTask( );
                ValidateFieldLinks( tableLink );

                // A table whose data or geometry can't be read is skipped entirely, including the
                // deletion step for its element type.
                if( !ReadSourceDataAndGeometry<GeometryPolylineDictionary>( tableLink, ref pipeGeomMap, advanceElementTypeHints, GetPipeGeometryMap ) )
                {
                    continue;
                }

                // Rows with lines are read nearest first; without lines, in table order.
                SortedList sortedElements = GetPipesSortedByDistance( pipeGeomMap );
                // With geometry, the step count comes from the sorted list and each row is found
                // by its sorted key. Without geometry, every record is visited by index: 40 lines
                // read give 40 steps, while 0 lines fall back to GetNumRecords.
                bool hasSpatialData = pipeGeomMap.Count > 0;

                IDatabaseRecordAccessor databaseAccessor = ExternalDatabaseLink.ExternalDatabaseType as IDatabaseRecordAccessor;
                int numberOfElements = hasSpatialData ? sortedElements.Count : databaseAccessor.GetNumRecords( );

                ProgressIndicator.BeginTask( numberOfElements );

                // If the bulk-load answer is Abort, the abort flag makes the row loop return on
                // its first pass with nothing further changed.
                if( UseBulkLoadTechniquesIfNeeded( numberOfElements ) == ModelBuilderSyncAction.Abort )
                {
                    ProgressIndicator.IsAborted = true;
                }

                for( int nCurElement = 0; nCurElement < numberOfElements; ++nCurElement )
                {
                    if( ProgressIndicator.IsAborted )
                    {
                        return modified;
                    }

                    ProgressIndicator.IncrementStep( );

                    if( hasSpatialData )
                    {
                        // A sorted entry with no matching record sets the added flag, unless a
                        // non-blank where clause is in use for the table.
                        if( !databaseAccessor.Find( sortedElements.GetByIndex( nCurElement ) ) )
                        {
                            if( !tableLink.UseWhereClause || tableLink.WhereClause == null || tableLink.WhereClause.Trim( ) == string.Empty )
                            {
                                bElementsAdded = true;
                            }

                            continue;
                        }
                    }
                    else
                    {
                        databaseAccessor.MoveTo( nCurElement );
                    }

                    IDictionary<int, bool> syncedElements;
                    SyncElementOperation operation;
                    SyncResult result = SyncPipe( databaseAccessor, tableLink, pipeGeomMap, out operation, out syncedElements );

                    // Outside the plain break-table format, per-row status and the modified flag
                    // are skipped. In break-history format the change is recorded once per pipe
                    // after this loop.
                    if( TableFormat != TableFormatType.PipeBreakTable )
                    {
                        continue;
                    }

                    AddStatusResultForElement( result, tableLink, syncedElements, operation );

                    // A row counts as a change only on Success with an operation other than None.
                    // Rows returning AddedElementFromKnodeInPipeAttribute set the added flag
                    // instead.
                    if( result == SyncResult.Success && operation != SyncElementOperation.None )
                    {
                        modified = true;
                    }
                    else if( result == SyncResult.AddedElementFromKnodeInPipeAttribute )
                    {
                        bElementsAdded = true;
                    }
                }

                // Writes each pipe's break count to the PipeBreak_Breaks field once all rows are
                // read. The count map is never cleared here, so a second pipe table adds to the
                // same totals and writes them again. For example, two rows for pipe 12 in one
                // table and one row in the next give 2 after the first table and 3 after the
                // second.
                if( TableFormat == TableFormatType.PipeBreakHistory )
                {
                    foreach( KeyValuePair<int, int> kvPair in PipeBreakCountMap )
                    {
                        SyncFieldInBasic( PipeBreaksField, kvPair.Key, PipeIDLabelMap[ kvPair.Key ], tableLink, kvPair.Value, ref propertyChanged );

                        if( !DomainElementsModified.Contains( kvPair.Key ) )
                        {
                            DomainElementsModified.Add( kvPair.Key );
                        }

                        AddStatusResultForElement( SyncResult.Success, tableLink, kvPair.Key, SyncElementOperation.Update );

                        modified = propertyChanged;
                    }

                    // History format clears the added flag, so the added-elements status below is
                    // not reported for it.
                    bElementsAdded = false;
                }

                // DeleteElementsFromModel runs only once IsElementTypeFullyProcessed reports the
                // element type finished, so every table of that type has been read before any
                // deletion.
                advanceElementTypeHints = IsElementTypeFullyProcessed( tableLinks, nLink );

                if( advanceElementTypeHints && DeleteElementsFromModel( tableLink ) )
                {
                    modified = true;
                }

                if( bElementsAdded )
                {
                    AddStatusResult( SyncResult.AddElementsNormal, tableLink, -1, SyncElementOperation.None );
                }
                else if( !tableLink.UseWhereClause && UnprocessedIDs.Count > 0 )
                {
                    StatusManager.IncrementStatistics( TextManager.Current[ "MBSyncStatisticMessageNotUpdated", CurrentElementType ], UnprocessedIDs.Count );
                }

                ProgressIndicator.EndTask( );

                // The type-finished flag is passed on, so the base cleans its caches according to
                // whether the element type is done.
                CleanCaches( advanceElementTypeHints );
            }

            return modified;
        }

        /// <summary>
        /// Syncs the current record into one or more model pipes and returns a SyncResult. It sets
        /// operation to Add, Restore, Update or Ignore, and fills elementIDs with the ids it
        /// touched, where true marks those that were added, redrawn or changed. The result starts
        /// as PipeAdded and is replaced only by a skip or warning result, so PipeAdded comes back
        /// for both a new pipe and a plain update.
        /// </summary>
        protected override SyncResult SyncPipe( IDatabaseRecordAccessor        databaseAccessor, 
                                                IExternalTableLink   tableLink,
                                                GeometryPolylineDictionary geomap,
                                                out SyncElementOperation  operation,
                                                out IDictionary<int, bool> elementIDs )
        {
            bool changed = false;
            bool geometryChanged = false;
            bool bNeedsRedraw = false;
            IDomainElement pipe = null;
            SyncResult retval = SyncResult.PipeAdded;
            elementIDs = new Dictionary<int, bool>( 1 );

            operation = SyncElementOperation.Ignore;

            // Check the key of the record for blank values.
            object val = ExternalDatabaseLink.ExternalDatabaseType.GetFieldValue( tableLink.KeyField );
            string strKey = val.ToString( );
            // Only an empty string counts as blank; a key made of spaces passes on as a key.
            if( string.Empty == strKey )
            {
                return SyncResult.SkippedDueToBlankKey;
            }

            // A key that repeats is flagged as a duplicate only outside break-history format,
            // where several rows per pipe are expected. Processing still goes on, so each row
            // adds one break.
            if( HasElementKeyBeenAddedInThisRun( strKey, HmEnumExternalTableLinkTypes.Parcel ) )
            {
                if( TableFormatType.PipeBreakHistory != TableFormat )
                {
                    retval = SyncResult.DuplicateKeyInTable;
                }
            }
            else
            {
                // Keys are recorded under the Parcel table-link type, the same category the
                // duplicate check above uses, so a repeat of the key is seen.
                AddNewElementKeyToMap( strKey, HmEnumExternalTableLinkTypes.Parcel );
            }

            // Returns null or an empty collection when no pipe of the table's element type carries
            // this key, and the branches below treat both alike.
            ModelingElementCollection pipes = GetPipes( tableLink.DomainElementTypeID, strKey );

            // Setup arguments for the upstream/downstream, so we can set them within the method that gets topo.
            // We won't know all arguments for topo methods until we "get" the pipe topology.
            // Thus, we'll setup the arg objects here and pass them in so those values can always be defaults.
            int startIDInt = -1;
            int stopIDInt = -1;
            string startID = null;
            string stopID = null;
            bool bAdded = false;
            PipeTopologyStatusType topologyStatus = PipeTopologyStatusType.Valid;
            // Only when the GIS-ID collection is the internal key can a missing pipe be one that
            // was deleted. A deleted GIS ID is skipped unless recreation is on; otherwise its
            // elements are restored, recorded as added and reported as Restore.
            if( ExternalDatabaseLink.SyncOptions.InternalKeyField == HmModelingElement.GISIDCollectionPropertyName )
            {
                if( pipes == null || pipes.Count == 0 )
                {
                    bool gisIDIsMarkedAsDeleted = IsDeletedGISID( strKey );

                    if( !ExternalDatabaseLink.SyncOptions.RecreateDeletedGISIDs & gisIDIsMarkedAsDeleted )
                    {
                        return SyncResult.SkippedDueToDeletedElement;
                    }

                    if( gisIDIsMarkedAsDeleted )
                    {
                        pipes = RestoreDeletedElements( strKey, (int)tableLink.DomainElementTypeID );
                        if( pipes.Count > 0 )
                        {
                            bAdded = true;
                            operation = SyncElementOperation.Restore;
                            foreach( IDomainElement restoredPipe in pipes )
                            {
                                DomainElementsAdded.Add( restoredPipe.Id, restoredPipe.IsUsingDefaultLabel );
                            }
                        }
                    }
                }
            }

            if( pipes == null || pipes.Count == 0 )
            {
                // Reached with no pipe when the key is new or the restore produced nothing.
                // ShouldAddRecord decides whether a pipe is added, using the prompt built for this
                // key and table.
                if( !ShouldAddRecord( GetAddElementPrompt( strKey, tableLink ) ) )
                {
                    // A break whose pipe is missing is warned of once per key, as the notification
                    // options say.
                    if( UseNotifications )
                    {
                        if( !LabelCountMap.ContainsKey( strKey ) )
                        {
                            // With a custom count, warnings stop after BreakCount keys: with
                            // BreakCount 10, the eleventh missing key is still recorded in
                            // LabelCountMap but gets no warning. With all breaks instead, every
                            // new key gets a warning and the counter is not advanced. With neither
                            // option, keys are only recorded.
                            if( UseCustomBreakCount )
                            {
                                if( MissingKeyCount < BreakCount )
                                {
                                    StatusManager.AddWarningMessage( MissingKeyCount, TextManager.Current[ "PipeBreakDataWithMissingModelPipe", strKey ] );
                                    MissingKeyCount++;
                                }
                            }
                            else if( AllBreaks )
                            {
                                StatusManager.AddWarningMessage( MissingKeyCount, TextManager.Current[ "PipeBreakDataWithMissingModelPipe", strKey ] );
                            }

                            LabelCountMap.Add( strKey, 0 );
                        }
                    }

                    return SyncResult.UserSkippedAddPipe;
                }

                try
                {
                    
                    // The link is created with -1 for both ends, and GetPipeTopology then fills in
                    // the start and stop ids through its ref arguments.
                    pipe = CreateLink( strKey, startIDInt, stopIDInt, tableLink.DomainElementTypeID );
                    elementIDs.Add( pipe.Id, true );
                    bAdded = true;

                    topologyStatus = GetPipeTopology( geomap, tableLink, databaseAccessor, pipe, ref startIDInt, ref stopIDInt, ref startID, ref stopID,
                                                       ExternalDatabaseLink.SpatialOptions.ShouldCreateMissingTopologyNode, false );


                    // A new pipe whose ends can't be resolved, or whose geometry does not overlap
                    // its nodes, is removed again before returning, so it does not stay in the
                    // model.
                    if( topologyStatus == PipeTopologyStatusType.Invalid || topologyStatus == PipeTopologyStatusType.NonOverlappingGeometry )
                    {
                        RemoveLinkElement( pipe );
                        if( topologyStatus == PipeTopologyStatusType.NonOverlappingGeometry )
                        {
                            return SyncResult.GeometricallyDisjointPipes;
                        }
                        else
                        {
                            return SyncResult.PipeStartOrEndNotFound;
                        }
                    }
                }
                catch
                {
                    // A pipe created before the topology lookup failed is removed again.
                    if( pipe != null )
                    {
                        RemoveLinkElement( pipe );
                        return SyncResult.ConnectivityFailed;
                    }
                    return SyncResult.PipeStartOrEndNotFound;
                }

                if( pipe != null )
                {
                    operation = SyncElementOperation.Add;
                    //store pipeid
                    m_pipemap.AddElement( pipe, tableLink.InternalKeyField );
                    // GetPipes can return null or an empty collection, and the pipe-count checks
                    // further down need the new pipe in it.
                    if( pipes == null || pipes.Count == 0 )
                    {
                        pipes = GetPipes( tableLink.DomainElementTypeID, strKey );
                    }
                    // The new pipe is recorded under the start node id that GetPipeTopology found.
                    UpdateImplicitDownstreamLinkIDMap( startIDInt, pipe.Id );
                }
            }
            else
            {
                // Every matched pipe is marked processed. In break-history format, each row adds
                // one to every matched pipe's count: three rows keyed P-7 that match one pipe give
                // that pipe a count of 3.
                foreach( IDomainElement existingPipe in pipes )
                {
                    // The value is true only when the pipes were restored just above.
                    elementIDs.Add( existingPipe.Id, bAdded );
                    MarkElementRecordProcessed( existingPipe.Id );

                    #region pipe break counter

                    if( TableFormat == TableFormatType.PipeBreakHistory )
                    {
                        if( !PipeIDLabelMap.ContainsKey( existingPipe.Id ) )
                        {
                            PipeIDLabelMap.Add( existingPipe.Id, strKey );
                        }
                        if( !PipeBreakCountMap.ContainsKey( existingPipe.Id ) )
                        {
                            PipeBreakCountMap.Add( existingPipe.Id, 0 );
                        }
                        PipeBreakCountMap[ existingPipe.Id ]++;
                    }
                    #endregion
                }

                // Topology and geometry are synced only when exactly one pipe matches. With
                // several matches, the result becomes OneToManyMismatch and the first pipe only
                // serves for the null check below.
                pipe = pipes[ 0 ];

                if( pipes.Count == 1 )
                {
                    // With GIS-ID keys, a pipe that carries more than one GIS ID is not given
                    // topology from a single record, and the row reports
                    // OneToManyAppliedToIndividualGISID instead.
                    if( ExternalDatabaseLink.SyncOptions.InternalKeyField != HmModelingElement.GISIDCollectionPropertyName ||
                        (int)GISIDCountField.GetValue( pipe.Id ) == 1 )
                    {
                        topologyStatus = GetPipeTopology( geomap, tableLink, databaseAccessor, pipe, ref startIDInt, ref stopIDInt, ref startID, ref stopID,
                                                           ExternalDatabaseLink.SpatialOptions.ShouldCreateMissingTopologyNode, false );
                        // If it is a pipe add, the operation has already been marked as Add.
                        if( !bAdded )
                        {
                            operation = SyncElementOperation.Update;
                        }

                        switch( topologyStatus )
                        {
                            case PipeTopologyStatusType.Invalid:
                            case PipeTopologyStatusType.NonOverlappingGeometry:
                                if( topologyStatus == PipeTopologyStatusType.NonOverlappingGeometry )
                                {
                                    retval = SyncResult.MustMatchGIS_GeometricallyDisjointPipes;
                                }
                                else
                                {
                                    // When either end field is mapped to none, a missing node is
                                    // expected and the result stays as it was.
                                    if( HmExternalDatabaseLibrary.IsNoneField(tableLink.ElementTypeDefinition.StartField) || 
                                        HmExternalDatabaseLibrary.IsNoneField(tableLink.ElementTypeDefinition.StopField) )
                                    {
                                        break;
                                    }

                                    retval = SyncResult.MustMatchGIS_StartOrEndNodeNotFound;
                                }
                                break;
                            default:
                                try
                                {
                                    // A false return ends the row as Ignore before any field
                                    // values are read. A true return sets the redraw mark when
                                    // needed and records the pipe under its start node.
                                    if( SetTopology( pipe, pipe.DomainElementTypeID, startIDInt, stopIDInt, ref bNeedsRedraw ) )
                                    {
                                        if( bNeedsRedraw )
                                        {
                                            elementIDs[ pipe.Id ] = true;
                                        }
                                        UpdateImplicitDownstreamLinkIDMap( startIDInt, pipe.Id );
                                    }
                                    else
                                    {
                                        operation = SyncElementOperation.Ignore;
                                        return retval;
                                    }
                                }
                                catch
                                {
                                    operation = SyncElementOperation.Ignore; //if an error occurs in setting topology, make it an ignore
                                    // Unlike a false return, a failure here still lets the field
                                    // sync below run, which may turn the operation back into
                                    // Update.
                                    retval = SyncResult.ConnectivityFailed;
                                }
                                break;
                        }
                    }
                    else
                    {
                        retval = SyncResult.OneToManyAppliedToIndividualGISID;
                    }
                }
                else
                {
                    retval = SyncResult.OneToManyMismatch;

                }
            }

            if( pipe != null )
            {
                // The & binds tighter than ||, so this reads as (AddElements and a new or restored
                // pipe) or UpdateElements: new pipes need the add option, and existing ones need
                // the update option.
                if( ( ExternalDatabaseLink.SyncOptions.AddElements & bAdded || ExternalDatabaseLink.SyncOptions.UpdateElements ) )
                {
                    // With GIS-ID keys, several pipes may take one record only when cascade
                    // updates are on.
                    bool isInternalKeyGISID = ExternalDatabaseLink.SyncOptions.InternalKeyField == HmModelingElement.GISIDCollectionPropertyName;
                    if( pipes.Count > 1 )
                    {
                        // 1:N mappings are disallowed here, because they cause n database sheets to attempt to write to one domain element.
                        if( !isInternalKeyGISID || !ExternalDatabaseLink.SyncOptions.CascadeUpdatesOnOneToManyMappings )
                        {
                            return SyncResult.OneToManyAppliedToIndividualGISID;
                        }
                    }

                    foreach( IDomainElement pipeToSync in pipes )
                    {
                        if( bAdded )
                        {
                            // New or restored pipes are recorded as answered yes in
                            // ShouldUpdateRecordAnswersMap.
                            ShouldUpdateRecordAnswersMap[ pipeToSync.Id ] = true;
                        }
                        // This is the check during /updates/ of the parent design conditions
                        if( !isInternalKeyGISID || IsFirstGISIDForElement( pipeToSync.Id, strKey ) )
                        {
                            // The same changed flag is passed by reference for every pipe in the
                            // loop.
                            SyncFieldLinksIn( tableLink, databaseAccessor, strKey, pipeToSync.Id, ref changed );
                            if( changed && !bAdded )
                            {
                                operation = SyncElementOperation.Update;
                                DomainElementsModified.Add( pipeToSync.Id, pipeToSync.IsUsingDefaultLabel );
                                elementIDs[ pipeToSync.Id ] = true;
                            }
                        }
                    }
                    // Geometry is synced only for a single pipe. With several pipes under cascade,
                    // the field values are already written by the time
                    // OneToManyAppliedToIndividualGISID is returned.
                    if( pipes.Count == 1 )
                    {
                        SynchronizePipeGeometry( tableLink, geomap, databaseAccessor, pipe, operation == SyncElementOperation.Add, ref geometryChanged );
                        if( geometryChanged )
                        {
                            elementIDs[ pipe.Id ] = true;

                            if( !bAdded )
                            {
                                operation = SyncElementOperation.Update;
                                // The pipe is added to the modified list unless the field sync
                                // just above already added it as the last entry, so it is not
                                // listed twice.
                                if( DomainElementsModified.Count == 0 ||
                                    DomainElementsModified[ DomainElementsModified.Count - 1 ] != pipe.Id )
                                {
                                    DomainElementsModified.Add( pipe.Id, pipe.IsUsingDefaultLabel );
                                }
                            }
                        }
                    }
                    else
                    {
                        return SyncResult.OneToManyAppliedToIndividualGISID;
                    }
                }
                else
                {
                    // Don't report elements that we didn't touch as being processed.
                    operation = SyncElementOperation.Ignore;
                }
            }

            return retval;
        }


        #region Private Methods

        /// <summary>
        /// Makes a separate copy of the link. It places the link in a new connection manager,
        /// serializes that manager to a temp file, and deserializes the file with a serializer
        /// given no manager. The first connection read back is the copy, and the temp file is
        /// deleted afterward.
        /// </summary>
        private IExternalDatabaseLink CloneOf( IDomainProject project,  IExternalDatabaseLink connectionToClone, ISyrofenArcGisHelper arcGisHelper )
        {
            HmExternalDBConnectionManager backupManager = new HmExternalDBConnectionManager( project, false, arcGisHelper );
            backupManager.Connections.Add( connectionToClone );
            string file = System.IO.Path.GetTempFileName( );
            HmExternalDatabaseSerializer serializer = new PbExternalDatabaseSerializer( backupManager, project, false, arcGisHelper );
            serializer.SerializeManager( file );
            serializer = new PbExternalDatabaseSerializer( null, project, false, arcGisHelper );
            serializer.DeserializeManager( file );
            IExternalDatabaseLink newConnection = (IExternalDatabaseLink)serializer.ExternalDBConnectionManager.Connections[ 0 ];
            System.IO.File.Delete( file );
            return newConnection;
        }
        #endregion

        #region Private Properties

        TableFormatType TableFormat
        {
            get
            {
                return m_tableFormat;

            }
        }

        /// <summary>
        /// Break count per pipe id. It is created on first use and kept for the synchronizer's
        /// lifetime; SyncPipe fills it and SynchronizePipes writes it out in break-history format.
        /// </summary>
        private IDictionary<int, int> PipeBreakCountMap
        {
            get
            {
                if( m_pipeBreakCount == null )
                {
                    m_pipeBreakCount = new Dictionary<int, int>( );
                }
                return m_pipeBreakCount;
            }
        }

        /// <summary>
        /// Looked up by its field, type and element name strings and cached. The as cast yields
        /// null when the field found is not an IEditField.
        /// </summary>
        private IEditField PipeBreaksField
        {
            get
            {
                if( m_fieldPipeBreaks == null )
                {
                    m_fieldPipeBreaks = Project.DomainDataSet.FieldManager.DomainElementField( "PipeBreak_Breaks", "PipeBreak", "IdahoPipe" ) as IEditField;
                }
                return m_fieldPipeBreaks;
            }
        }

        /// <summary>
        /// Maps a pipe id to the first record key that matched it, used as the label when break
        /// counts are written; a pipe matched later by a different key keeps its first key.
        /// </summary>
        private IDictionary<int, string> PipeIDLabelMap
        {
            get
            {
                if( m_pipeIDLabelMap == null )
                {
                    m_pipeIDLabelMap = new Dictionary<int, string>( );
                }
                return m_pipeIDLabelMap;
            }
        }

        private bool UseNotifications
        {
            get
            {
                return m_useNotifications;
            }
        }

        private bool UseCustomBreakCount
        {
            get
            {
                return m_useCustomBreakCount;
            }
        }

        /// <summary>
        /// Cap on missing-pipe warnings when the custom count is used; 0 means no such warning is
        /// issued.
        /// </summary>
        private int BreakCount
        {
            get
            {
                return m_breakCount;
            }
        }

        /// <summary>
        /// Consulted only when the custom count is off.
        /// </summary>
        private bool AllBreaks
        {
            get
            {
                return m_useAllBreaks;
            }
        }

        /// <summary>
        /// Counts warnings about missing pipes across all tables in one run.
        /// </summary>
        private int MissingKeyCount
        {
            get
            {
                return m_intMissingKeyCount;
            }
            set
            {
                m_intMissingKeyCount = value;
            }
        }

        /// <summary>
        /// Keys whose missing pipe has already been considered for a warning. Only membership
        /// matters, since the stored value is always 0, and the set spans every table so each key
        /// is handled once.
        /// </summary>
        private IDictionary<string, int> LabelCountMap
        {
            get
            {
                if( m_labelCountMap == null )
                {
                    m_labelCountMap = new Dictionary<string, int>( );
                }
                return m_labelCountMap;
            }
        }

        #endregion

        #region Member Variables

        /// <summary>
        /// The option fields below are set only by the ten-argument SynchronizeModel.
        /// </summary>
        private TableFormatType m_tableFormat;
        private IDictionary<int,int> m_pipeBreakCount;
        private IEditField m_fieldPipeBreaks;
        private IDictionary<int, string> m_pipeIDLabelMap;
        private bool m_useNotifications;
        private bool m_useCustomBreakCount;
        private int m_breakCount;
        private bool m_useAllBreaks;
        private int m_intMissingKeyCount;
        private IDictionary<string, int> m_labelCountMap;

        #endregion
    }
}
