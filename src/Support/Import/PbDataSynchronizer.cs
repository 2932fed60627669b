using System;
using System.Collections;
using System.Collections.Generic;
using System.Data;

using Syrofen.Domain;
using Syrofen.Domain.ModelingObjects;
using Syrofen.Framework.Application;
using Syrofen.Framework.Support;
using Syrofen.Framework.Windows.Forms.Library;
using Syrofen.ModelBuilder;
using Syrofen.ModelBuilder.Support;
using Syrofen.Support.Support;
using Syrofen.Support.User;

namespace Syrofen.Water.PipeBreak.Support.Import
{
    /// <summary>
    /// Synchronizer that imports pipe break records onto model pipes, optionally counting breaks
    /// per pipe and warning about records with no matching pipe.
    /// </summary>
    public class PbDataSynchronizer : HmDataSynchronizer, IPbDataSynchronizer
	{
		private TableFormatType m_tableFormat;
		private IDictionary<int, int> m_pipeBreakCount;
		private IEditField m_fieldPipeBreaks;
		private IDictionary<int, string> m_pipeIDLabelMap;
		private bool m_useNotifications;
		private bool m_useCustomBreakCount;
		private int m_breakCount;
		private bool m_useAllBreaks;
		private int m_intMissingKeyCount;
		private IDictionary<string, int> m_labelCountMap;

		public PbDataSynchronizer( IExternalDatabaseLink aexdblink )
			: base( aexdblink )
		{
		}

		#region Public Methods

		/// <summary>
		/// Entry point for pipe break imports: stores the per-run options first, because the
		/// overridden SynchronizeModel and SyncPipe read them through the private properties.
		/// </summary>
		public bool SynchronizeModel(
			IDomainProject aproject,
			StatusManager astatusmgr,
			IYesNoToAllPrompt yesNoToAllForm,
			IMessageQuestionHandler messageHandler,
			ISyrofenArcGisHelper arcGisHelper,
			TableFormatType tableFormat,
			bool useNotifications,
			bool useCustomBreakCount,
			int breakCount,
			bool useAllBreaks )
		{
			m_tableFormat          = tableFormat;
			m_useNotifications     = useNotifications;
			m_useCustomBreakCount  = useCustomBreakCount;
			m_breakCount           = breakCount;
			m_useAllBreaks         = useAllBreaks;

			bool dummy;

			return SynchronizeModel( aproject, astatusmgr, yesNoToAllForm, messageHandler, arcGisHelper, out dummy );
		}

		/// <summary>
		/// Runs one import against the external link and restores the link to its starting state on
		/// every exit path after the memento is taken.
		/// </summary>
		public override bool SynchronizeModel(
				IDomainProject aproject, 
				StatusManager astatusmgr,
				IYesNoToAllPrompt yesNoToAllprompt,
				IMessageQuestionHandler messageHandler,
				ISyrofenArcGisHelper arcGisHelper,
				out bool controlsModified,
				SelectionSet selectionSet = null )
		{
			controlsModified = false;

			StatusManager = astatusmgr;
			StatusManagerToLogTo = astatusmgr;
			Project = aproject;
			YesNoToAllPrompt = yesNoToAllprompt;
			MessageHandler = messageHandler;

			bool returnValue = false;

			SupportLibrary.TreatFieldsAsCaseInsensitive = ExternalDatabaseLink.ExternalDatabaseType.ShouldCompareFieldnamesInsensitively;

			// The clone goes through a serialize and deserialize round trip, so the memento holds
			// a separate copy that later edits to the live link do not touch.
			IExternalDatabaseLink exdblinkclone = CloneOf( aproject, ExternalDatabaseLink, arcGisHelper );
			HmSerializingMemento memento = new HmSerializingMemento( exdblinkclone );

			InitializeModelHelpers();
			InitializeProgressIndicatorTasks();

			// This will fix up the short names, ElementSubType, and it can
			// fix up the table split field links.

			FixupResult fixupResult = ExternalDatabaseLink.FixUpTableLinks(
					astatusmgr,
					ConnectionOperation.Import );

			// Fixup may already have changed the link, so it is restored before giving up.
			if ( fixupResult == FixupResult.Failure || fixupResult == FixupResult.Cancelled )
			{
				memento.RestoreTo( ExternalDatabaseLink );
				return false;
			}

			ExternalDatabaseLink.FixUpFieldLinkAttributes( aproject.DomainDataSet );

			BuildProgressIndicatorTasks( SyncDirection.In );
			ProgressIndicator.AddTask( TextManager.Current[ "MBSelectionSetsSectionLabel" ] );

			try
			{
				BuildInternalKeyFieldMap();
				BuildIsActiveFieldMappedMap();
				BuildElementMaps();
			}
			catch ( ApplicationException mbException )
			{
				// A map-building failure aborts the import; the message goes to the user and the
				// link is restored.
				memento.RestoreTo( ExternalDatabaseLink );
				MessageBoxLibrary.ShowWarning( mbException.Message, TextManager.Current[ "MBName" ] );

			    return false;
			}

			ProgressIndicator.EndTask();

			// The cast may yield null; it is only used once BulkInsertModeEntered is true.
			IDomainDataSetBulkOperations idataSetBulkLoading = DataSet as IDomainDataSetBulkOperations;

			try
			{
				if ( SynchronizePipes() )
				{
					returnValue = true;
				}
			}
			finally
			{
				// If we added any elements to the model without exiting bulkload, we
				// need to update the model bounding box while still in bulkload state,
				// in order to get a correct bounding box - the bounding box must be based
				// on new elements in bulk load state.
				if ( ModelBoundingBoxUpdateNeeded )
				{
					IDataSourceConnection dataSource = (IDataSourceConnection)DataSet.DomainDataSetManager.DataSource;
					dataSource.UpdateCaches( new CompactOperationContext( CompactOperationTask.UpdateModelBoundingBox ) );
				}
	
				// Bulk state must be left even when SynchronizePipes throws, or the data set would
				// stay in bulk mode.
				if ( BulkInsertModeEntered )
				{
					idataSetBulkLoading.ExitBulkOperationState();
					BulkInsertModeEntered = false;
				}
			}

			FinishSynchronize();

			ProgressIndicator.Done();

			// Restore the existing link to what it was before, using the clone taken at the start.
			memento.RestoreTo( ExternalDatabaseLink );

			// Creating referenced elements such as missing topology nodes counts as a change even
			// if no pipe record did.
			if ( ReferencedDomainElementsCreated )
			{
				returnValue = true;
			}

			// Adds a "nothing modified" note only when no other message or report section exists,
			// so it never hides real results.
			if ( !returnValue && !StatusManager.MessageManager.HasMessages && StatusManager.ReportManager.Sections.Count == 0 )
			{
				StatusManager.MessageManager.AddInfoMessage(
					UserMessage.MessageNonStatus,
					TextManager.Current[ "MBSyncInfoNoElementsWereModified" ] );
			}

			return returnValue;
		}

		/// <summary>
		/// Walks each selected pipe table link, syncs each record, and for break history writes the
		/// per-pipe break totals after the records are read.
		/// </summary>
		protected override bool SynchronizePipes()
		{
			GeometryPolylineDictionary pipeGeomMap = null;
			bool propertyChanged = false;
			bool returnValue = false;

			IList gTableLinkArr = ExternalDatabaseLink.GetGroupedExternalTableLinksSelected();

			bool advanceElementTypeHints = true;

			for ( int nLink = 0; nLink < gTableLinkArr.Count; ++nLink )
			{
				IExternalTableLink tableLink = (IExternalTableLink)gTableLinkArr[ nLink ];

				if ( ProgressIndicator.IsAborted )
				{
					return returnValue;
				}

				if ( !IsTableForPipes( tableLink ) )
				{
					continue;
				}

				// Tells the user a filter applied, since filtered-out pipes are not reported as
				// missing.
				if ( tableLink.UseWhereClause && tableLink.WhereClause != string.Empty )
				{
					StatusManager.AddInfoMessage( (int)tableLink.TableDataType, TextManager.Current[ "PipeBreakImport_WhereClauseUsed" ] );
				}

				bool bElementsAdded = false;
				ProgressIndicator.IncrementTask();
				ValidateFieldLinks( tableLink );

				if ( !ReadSourceDataAndGeometry<GeometryPolylineDictionary>(
						tableLink,
						ref pipeGeomMap,
						advanceElementTypeHints, 
						GetPipeGeometryMap ) )
				{
					continue;
				}

				SortedList sortedElements = GetPipesSortedByDistance( pipeGeomMap );

				// This means there was no spatial data.
				bool hasSpatialData = pipeGeomMap.Count > 0;

				IDatabaseRecordAccessor exdb = ExternalDatabaseLink.ExternalDatabaseType as IDatabaseRecordAccessor;

				// Either we have spatial data to draw the connections, or simple tabular data.
				int numberOfElements = hasSpatialData ? sortedElements.Count : exdb.GetNumRecords();

				ProgressIndicator.BeginTask( numberOfElements );

				// On Abort from the bulk-load prompt, the loop below exits on its first check.
				if ( UseBulkLoadTechniquesIfNeeded( numberOfElements ) == ModelBuilderSyncAction.Abort)
				{
					ProgressIndicator.IsAborted = true;
				}

				for ( int nCurElement = 0; nCurElement < numberOfElements; ++nCurElement )
				{
					if ( ProgressIndicator.IsAborted )
					{
						return returnValue;
					}

					ProgressIndicator.IncrementStep();

					if ( hasSpatialData )
					{
						if ( !exdb.Find( sortedElements.GetByIndex( nCurElement ) ) )
						{
							// A record with no match only counts as an add when no filter is in
							// effect, since a filter can explain its absence.
							if ( !tableLink.UseWhereClause || tableLink.WhereClause == null || tableLink.WhereClause.Trim() == string.Empty )
							{
								bElementsAdded = true;
							}

							continue;
						}
					}
					else
					{
						exdb.MoveTo( nCurElement );
					}

					IDictionary<int, bool> syncedElements;
					SyncElementOperation operation;
					SyncResult result = SyncPipe( exdb, tableLink, pipeGeomMap, out operation, out syncedElements );

					// In break history mode each record only feeds the break counters, so no
					// per-record status is reported.
					if ( TableFormat != TableFormatType.PipeBreakTable )
					{
						continue;
					}

					AddStatusResultForElement( result, tableLink, syncedElements, operation );

					if ( result == SyncResult.Success && operation != SyncElementOperation.None )
					{
						returnValue = true;
					}
					else if ( result == SyncResult.AddedElementFromKnodeInPipeAttribute )
					{
						bElementsAdded = true;
					}
				}

				// Totals are written once per table after all records, so a pipe with three break
				// records gets the value 3.
				if ( TableFormat == TableFormatType.PipeBreakHistory )
				{
					foreach( KeyValuePair<int, int> kvPair in PipeBreakCountMap )
					{
						SyncFieldInBasic( PipeBreaksField, kvPair.Key, PipeIDLabelMap[ kvPair.Key ], tableLink, kvPair.Value, ref propertyChanged );

						// Guards against listing a pipe twice when it was also changed during
						// record sync.
						if ( !DomainElementsModified.Contains( kvPair.Key ) )
						{
							DomainElementsModified.Add( kvPair.Key );
						}

						AddStatusResultForElement( SyncResult.Success, tableLink, kvPair.Key, SyncElementOperation.Update );

						returnValue = propertyChanged;
					}

					// History imports never report added elements.
					bElementsAdded = false;
				}

				// Deletion and cache clearing wait until the last table link of this element type
				// has been processed.
				advanceElementTypeHints = IsElementTypeFullyProcessed( gTableLinkArr, nLink );

				if ( advanceElementTypeHints && DeleteElementsFromModel( tableLink ) )
				{
					returnValue = true;
				}

				if ( bElementsAdded )
				{
					AddStatusResult( SyncResult.AddElementsNormal, tableLink, -1, SyncElementOperation.None );
				}
				else if ( (! tableLink.UseWhereClause && UnprocessedIDs.Count > 0 ) )
				{
					for ( int i = 0; i < UnprocessedIDs.Count; i++ )
					{
						StatusManager.IncrementStatistics(
							TextManager.Current[ "MBSyncStatisticMessageNotUpdated", CurrentElementType ], 1 );
					}
				}

                ProgressIndicator.EndTask();

				CleanCaches( advanceElementTypeHints );
			}

			return returnValue;
		}

		/// <summary>
		/// Matches one record to model pipes by its key, restoring, adding or updating pipes, and
		/// in break history mode counting one break per matched pipe.
		/// </summary>
		protected override SyncResult SyncPipe(
			IDatabaseRecordAccessor databaseAccessor,
			IExternalTableLink tableLink, 
			GeometryPolylineDictionary geomap,
			out SyncElementOperation operation,
			out IDictionary<int, bool> elementIDs )
		{
			bool bNeedsRedraw = false;
			bool bGeometryNeedsRedraw = false;
			bool propertyChanged = false;
			SyncResult result = SyncResult.Success;
			IDomainElement domainElement = null;
			string sJuncLabel1 = null, sJuncLabel2 = null;
			elementIDs = new Dictionary<int, bool>( 1 );
			bool bSuccess;
			operation = SyncElementOperation.None;
            PipeTopologyStatusType nFindStatus;

			// First, examine the key field to find the pipes to update.
			object fieldValue = ( ExternalDatabaseLink.ExternalDatabaseType as IDatabaseRecordAccessor ).GetFieldValue( tableLink.KeyField );
			// A null key value would throw here; the blank check below only catches an empty
			// string.
			string keyValue = fieldValue.ToString();

			if ( keyValue.Length == 0 )
			{
				// Can't find it if they have left the key field blank.  It's not
				// reasonable to add an element without a name field.
				return SyncResult.KeyFieldBlank;
			}

			// A repeated key is still processed; only standard tables flag it, because break
			// history expects many records per pipe.
			if ( HasElementKeyBeenAddedInThisRun( keyValue, HmEnumExternalTableLinkTypes.Pipe ) )
			{
				if ( TableFormat == TableFormatType.PipeBreakTable )
				{
					result = SyncResult.WarningDuplicateKeyIgnored;
				}
			}
			else
			{
				AddNewElementKeyToMap( keyValue, HmEnumExternalTableLinkTypes.Pipe );
			}

			ModelingElementCollection pipes = GetPipes( tableLink.DomainElementTypeID, keyValue );
			int nFirstJuncID = -1;
			int nSecondJuncID = -1;
			bool bAlreadyRestored = false;

			// Under GISID keys a missing pipe may be one deleted earlier, which is restored only
			// when RecreateDeletedGISIDs is on.
			if ( ExternalDatabaseLink.SyncOptions.InternalKeyField == "HMIModelingElementGISIDs" )
			{
				if ( pipes == null || pipes.Count == 0 )
				{
					// Here's where we handle our fun "deleted GISIDs" matching.
					bool wasInDeletedGISIDMap = IsDeletedGISID( keyValue );

					if ( !ExternalDatabaseLink.SyncOptions.RecreateDeletedGISIDs && wasInDeletedGISIDMap )
					{
						return SyncResult.FoundMatchingOnePrevDeletedRecord;
					}

					// They want to recreate deleted pipes, and we found a corresponding GISID - restore it
					if ( wasInDeletedGISIDMap )
					{
						pipes = RestoreDeletedElements(
								keyValue, 
								(int)tableLink.DomainElementTypeID );

						if ( pipes.Count > 0 )
						{
							bAlreadyRestored = true;
							operation = SyncElementOperation.Restore;
							foreach ( IDomainElement el in pipes )
							{
								DomainElementsAdded.Add( el.Id );
							}
						}
					}
				}
			}

			if ( pipes == null || pipes.Count == 0 )
			{
				// Declining the add is the normal path for a break whose pipe is missing; the
				// warning is issued once per key and the record still reports Success.
				if ( !ShouldAddRecord( GetAddElementPrompt( keyValue, tableLink ) ) )
				{
                    if ( UseNotifications)
					{
						if ( !LabelCountMap.ContainsKey( keyValue ) )
						{	
							if ( UseCustomBreakCount )
							{
								// Caps the warnings at BreakCount; MissingKeyCount also serves as
								// the message id.
								if ( MissingKeyCount < BreakCount )
								{
									StatusManager.AddWarningMessage( MissingKeyCount, TextManager.Current[ "PipeBreakDataWithMissingModelPipe", keyValue ] );
									MissingKeyCount++;
								}
							}
							else if ( AllBreaks )
							{
								StatusManager.AddWarningMessage( MissingKeyCount, TextManager.Current[ "PipeBreakDataWithMissingModelPipe", keyValue ] );
							}

							// Recorded even when no warning was shown, so later records with this
							// key stay silent.
							LabelCountMap.Add( keyValue, 0 );
						}
					}

					return SyncResult.Success;
				}

				// If we could not locate any pipes, we will add one.
				try
				{
					// Both junction ids are -1 at creation; GetPipeTopology fills them in
					// afterwards.
					domainElement = CreateLink( keyValue, nFirstJuncID, nSecondJuncID, tableLink.DomainElementTypeID );
					elementIDs.Add( domainElement.Id, true );
					bAlreadyRestored = true;

					// This will populate nFirstJuncID and nSecondJuncID
                    nFindStatus = GetPipeTopology(
							geomap,
							tableLink,
                            ExternalDatabaseLink.ExternalDatabaseType as IDatabaseRecordAccessor,
							domainElement,
							ref nFirstJuncID,
							ref nSecondJuncID,
							ref sJuncLabel1,
							ref sJuncLabel2,
							ExternalDatabaseLink.SpatialOptions.ShouldCreateMissingTopologyNode,
							false );

					// A new pipe without both end nodes is removed instead of being left half
					// connected.
					if ( nFindStatus == PipeTopologyStatusType.Missing || nFindStatus == PipeTopologyStatusType.UnknownKnodes )
					{
						// Delete the pipe, since it's lacking a complete topology.
						RemoveLinkElement( domainElement );
						
						if ( nFindStatus == PipeTopologyStatusType.UnknownKnodes )
						{
							return SyncResult.UnknownKnodes;
						}
						else
						{
							return SyncResult.FoundMatchingZeroRecord;
						}
					}
				}
				catch
				{
					// A pipe created before the topology lookup failed is removed again.
					if ( domainElement != null )
					{
						RemoveLinkElement( domainElement );
					}
					return SyncResult.InvalidTopologyForPipeElement;
				}

				if ( domainElement != null )
				{
					operation = SyncElementOperation.Add;

					// Tell the mapmanager about this pipe in case it isn't deleted - allows for quick pipe-finding later.
					m_pipemap.AddElement( domainElement, tableLink.InternalKeyField );

					// Fetch our newly added pipe so we can update its stats, etc.
					if ( pipes == null || pipes.Count == 0 )
					{
						pipes = GetPipes( tableLink.DomainElementTypeID, keyValue );
					}

					// Provide the plumbing for earlier updates (e.g. symbol positions).
					UpdateImplicitDownstreamLinkIDMap( nFirstJuncID, domainElement.Id );
				}
			}
			else	// pipes != nil, and Count is greater than 0.
			{
				foreach ( IDomainElement ele in pipes )
				{
					elementIDs.Add( ele.Id, bAlreadyRestored );

					// Mark the record as having been found and processed, in case the user wants to delete unaffected elements.
					MarkElementRecordProcessed( ele.Id );

					// Each record adds one break to every pipe matching its key; the label kept is
					// from the first record seen.
					if ( TableFormat == TableFormatType.PipeBreakHistory )
					{
						if ( !PipeIDLabelMap.ContainsKey( ele.Id ) )
						{
							PipeIDLabelMap.Add( ele.Id, keyValue );
						}

						if ( !PipeBreakCountMap.ContainsKey( ele.Id ) )
						{
							PipeBreakCountMap.Add( ele.Id, 0 );
						}

						PipeBreakCountMap[ ele.Id ]++;
					}
				}

				// Update only the first one.
				domainElement = pipes[ 0 ];

				if ( pipes.Count == 1)
				{
					// Under GISID keys topology is updated only when the pipe carries exactly one
					// GISID; otherwise it could be moved by another record's ends.
					if ( ExternalDatabaseLink.SyncOptions.InternalKeyField != "HMIModelingElementGISIDs" || 
						 (int)GISIDCountField.GetValue( domainElement.Id ) == 1 )
					{
						// Update the topology if there is only one pipe with this key.
						// If there are more than one, we have to update by GISID.
						PipeTopologyStatusType findStatus = GetPipeTopology(
								geomap,
								tableLink,
                                ExternalDatabaseLink.ExternalDatabaseType as IDatabaseRecordAccessor,
								domainElement,
								ref nFirstJuncID,
								ref nSecondJuncID,
								ref sJuncLabel1,
								ref sJuncLabel2,
								ExternalDatabaseLink.SpatialOptions.ShouldCreateMissingTopologyNode,
								false );

						if ( !bAlreadyRestored )
						{
							operation = SyncElementOperation.Update;
						}

						switch ( findStatus )
						{
							case PipeTopologyStatusType.Missing:
							case PipeTopologyStatusType.UnknownKnodes:
								if ( findStatus == PipeTopologyStatusType.UnknownKnodes )
								{
									result = SyncResult.JunctionsWereNotSynchronizedTopologyNotChanged;
								}
								else
									// if no nodes/junctions are specified on the external table, don't report an error about matching junctions to pipes not
									// being the desired behavior - users can simply attempt to sync the nodes anyway
									if ( Syrofen.ModelBuilder.HmExternalDatabaseLibrary.IsNoneField( tableLink.ElementTypeDefinition.StartField ) ||
										 Syrofen.ModelBuilder.HmExternalDatabaseLibrary.IsNoneField( tableLink.ElementTypeDefinition.StopField ) )
									{
										// This will happen when None has been selected for one of the topology fields.
									}
									else
									{
										result = SyncResult.MatchingJunctionNotFoundTopologyNotChanged;
									}

								break;
							default:
								try
								{
									bSuccess = SetTopology( domainElement, domainElement.DomainElementTypeID, nFirstJuncID, nSecondJuncID, ref bNeedsRedraw );

									if ( bNeedsRedraw )
									{
										elementIDs[ domainElement.Id ] = true;
									}
								}
								catch
								{
									bSuccess = false;
									result = SyncResult.BadTopologyForPipeElement;
								}

								// Failed topology ends the record with no operation, and
								// attributes are not applied.
								if ( bSuccess )
								{
									UpdateImplicitDownstreamLinkIDMap( nFirstJuncID, domainElement.Id );
								}
								else
								{
									operation = SyncElementOperation.None;

									return result;
								}

								break;
						}
					}
					else
					{
						// The pipe was ambiguously marked in the Wms DB - a lat/long key
						// was mapped to more than one Wms GISID, but further pipes were found
						// in the model (this shouldn't normally occur).
						result = SyncResult.WarningAmbiguousElement;
					}
				}
				else
				{
					// The pipe was ambiguously marked in the Wms DB - a lat/long key
					// was mapped to more than one Wms GISID, but further pipes were found
					// in the model (this prevents us from applying data without ambiguity).
					result = SyncResult.WarningAmbiguousElement;
				}
			}

			// Update attributes
			if ( domainElement != null )
			{
				// Restored or added pipes are filled in when adding is allowed; existing ones only
				// when updating is on.
				if ( ExternalDatabaseLink.SyncOptions.AddElements && bAlreadyRestored || 
					 ExternalDatabaseLink.SyncOptions.UpdateElements )
				{
					bool isGISIDSync = ExternalDatabaseLink.SyncOptions.InternalKeyField == "HMIModelingElementGISIDs";

					if ( pipes.Count > 1 )
					{
						// One record can update several pipes only under GISID sync with cascading
						// enabled.
						if ( !isGISIDSync || !ExternalDatabaseLink.SyncOptions.CascadeUpdatesOnOneToManyMappings )
						{
							return SyncResult.WarningMultipleModelFeaturesFoundForSingleEntry;
						}
					}

					foreach ( IDomainElement ele in pipes )
					{
						if ( bAlreadyRestored )
						{
							ShouldUpdateRecordAnswersMap[ ele.Id ] = true;
						}

						// Under GISID sync only the pipe's first GISID supplies attributes, so
						// pipes with several GISIDs are not overwritten by each record in turn.
						if ( !isGISIDSync || IsFirstGISIDForElement( ele.Id, keyValue ) )
						{
							SyncFieldLinksIn( tableLink, ExternalDatabaseLink.ExternalDatabaseType as IDatabaseRecordAccessor, keyValue, ele.Id, ref propertyChanged );

							if ( propertyChanged && !bAlreadyRestored )
							{
								operation = SyncElementOperation.Update;
								DomainElementsModified.Add( ele.Id );
								elementIDs[ ele.Id ] = true;
							}
						}
					}

					// Geometry is applied only to a single matched pipe, since one record's shape
					// cannot fit several pipes.
					if ( pipes.Count == 1 )
					{
						SynchronizePipeGeometry(
							tableLink, 
							geomap,
							ExternalDatabaseLink.ExternalDatabaseType as IDatabaseRecordAccessor, 
							domainElement,
							operation == SyncElementOperation.Add,	// os we snap if the user wants
							ref bGeometryNeedsRedraw );

						if ( bGeometryNeedsRedraw )
						{
							elementIDs[ domainElement.Id ] = true;
							if (! bAlreadyRestored)
							{
								operation = SyncElementOperation.Update;
								// Skips a second entry when the attribute step just listed this
								// pipe last.
								if ( DomainElementsModified.Count == 0 ||
									 DomainElementsModified[ DomainElementsModified.Count - 1 ] != domainElement.Id )
								{
									DomainElementsModified.Add( domainElement.Id );
								}
							}
						}
					}
					else
					{
						return SyncResult.WarningAmbiguousElement;
					}
				}
				else
				{
					// Nothing was added or changed.
					operation = SyncElementOperation.None;
				}
			}

			return result;
		}

		#endregion

		#region Private Helpers

		/// <summary>
		/// Copies a link by writing it to a temporary file and reading it back; the file is deleted
		/// afterwards, except when serialization throws.
		/// </summary>
		private IExternalDatabaseLink CloneOf(IDomainProject project, IExternalDatabaseLink connectionToClone, ISyrofenArcGisHelper arcGisHelper)
		{
			HmExternalDBConnectionManager manager = new HmExternalDBConnectionManager( project, false, arcGisHelper );
			manager.Connections.Add( connectionToClone );

			// Get a temp file
			string tempFilePath = System.IO.Path.GetTempFileName();

			// This way of cloning has some limitations, because it goes through the serializer, but
			// we should only be cloning the connections (table links, etc.) before doing an import.

			HmExternalDatabaseSerializer serializer = new PbExternalDatabaseSerializer( manager, project, false, arcGisHelper );
			serializer.SerializeManager( tempFilePath );

			serializer = new PbExternalDatabaseSerializer( null, project, false, arcGisHelper );
			serializer.DeserializeManager( tempFilePath );

			IExternalDatabaseLink returnValue = serializer.ExternalDBConnectionManager.Connections[ 0 ] as IExternalDatabaseLink;

			System.IO.File.Delete( tempFilePath );

			return returnValue;
		}

		#endregion

		#region Private Properties

		private TableFormatType TableFormat
		{
			get { return m_tableFormat; }
		}

		private IDictionary<int, int> PipeBreakCountMap
		{
			get
			{
				if ( m_pipeBreakCount == null )
				{
					m_pipeBreakCount = new Dictionary<int, int>();
				}

				return m_pipeBreakCount;
			}
		}

		private IEditField PipeBreaksField
		{
			get
			{
				if ( m_fieldPipeBreaks == null )
				{
					// Looked up once per synchronizer and reused for every pipe written in history
					// mode.
					m_fieldPipeBreaks =
						Project.DomainDataSet.FieldManager.DomainElementField( "PipeBreak_Breaks", "PipeBreak", "IdahoPipe" ) as IEditField;
				}

				return m_fieldPipeBreaks;
			}
		}

		private IDictionary<int, string> PipeIDLabelMap
		{
			get
			{
				if ( m_pipeIDLabelMap == null )
				{
					m_pipeIDLabelMap = new Dictionary<int, string>();
				}

				return m_pipeIDLabelMap;
			}
		}

		private bool UseNotifications
		{
			get { return m_useNotifications; }
		}

		private bool UseCustomBreakCount
		{
			get { return m_useCustomBreakCount; }
		}

		private int BreakCount
		{
			get { return m_breakCount; }
		}

		private bool AllBreaks
		{
			get { return m_useAllBreaks; }
		}

		/// <summary>
		/// Counts warnings about missing pipes across all tables in one run; it is never reset.
		/// </summary>
		private int MissingKeyCount
		{
			get { return m_intMissingKeyCount; }
			set { m_intMissingKeyCount = value; }
		}

		/// <summary>
		/// Keys already handled as missing pipes; the stored value is always 0.
		/// </summary>
		private IDictionary<string, int> LabelCountMap
		{
			get
			{
				if ( m_labelCountMap == null )
				{
					m_labelCountMap = new Dictionary<string, int>();
				}

				return m_labelCountMap;
			}
		}

		#endregion
	}
}
