/*
 * Imports pipes from an external database table into the model. For each selected pipe table it
 * reads the rows, matches each row's key label to existing pipes or creates a new pipe, then sets
 * topology, field values and geometry. In pipe-break-history format it instead counts rows per
 * pipe and writes each count to a breaks field. The public overload stores the five import options
 * and then calls the main SynchronizeModel. That method sets up the shared state, snapshots the
 * link through a serialized clone, runs SynchronizePipes, and restores the link from the snapshot
 * before each of its returns. SyncPipe handles a single row. The break-count, label and
 * missing-key state is created lazily and lives for the life of the instance.
 */
using System.Collections;
using System.Collections.Generic;
using System.IO;
using Syrofen.Framework.Application;
using Syrofen.Framework.Support;
using Syrofen.ModelBuilder;
using Syrofen.Support.Support;
using Syrofen.ModelBuilder.Support;
using Syrofen.Support.User;
using Syrofen.Domain;

namespace Syrofen.Water.PipeBreak.Support.Import
{
	public class PbGeodatabaseDataSynchronizer : HmGeodatabaseDataSynchronizer, IPbDataSynchronizer
	{
		#region Constructor

		public PbGeodatabaseDataSynchronizer(IExternalDatabaseLink aexdblink)
			: base(aexdblink)
		{ }

		#endregion

		#region IPbDataSynchronizer Members

		/// <summary>
		/// The options must be stored in fields before the main sync, because SynchronizePipes and
		/// SyncPipe read them only through the private properties. The controlsModified result is
		/// discarded.
		/// </summary>
		public bool SynchronizeModel(IDomainProject aproject, StatusManager astatusmgr, IYesNoToAllPrompt yesNoToAllForm,
			IMessageQuestionHandler messageHandler, ISyrofenArcGisHelper arcGisHelper, TableFormatType tableFormat,
			bool useNotifications, bool useCustomBreakCount, int breakCount, bool useAllBreaks)
		{
			m_tableFormat = tableFormat;
			m_useNotifications = useNotifications;
			m_useCustomBreakCount = useCustomBreakCount;
			m_breakCount = breakCount;
			m_useAllBreaks = useAllBreaks;

			bool controlsModified;
			return SynchronizeModel(aproject, astatusmgr, yesNoToAllForm, messageHandler, arcGisHelper, out controlsModified);
		}

		public override bool SynchronizeModel(IDomainProject aproject, StatusManager astatusmgr, IYesNoToAllPrompt yesNoToAllprompt,
			IMessageQuestionHandler messageHandler, ISyrofenArcGisHelper arcGisHelper, out bool controlsModified, SelectionSet selectionSet = null)
		{
			controlsModified = false;
			StatusManager = astatusmgr;
			StatusManagerToLogTo = astatusmgr;
			Project = aproject;
			YesNoToAllPrompt = yesNoToAllprompt;
			MessageHandler = messageHandler;

			bool modelChanged = false;

			// Field-name comparison follows the current database type for the rest of the run.
			SupportLibrary.TreatFieldsAsCaseInsensitive = ExternalDatabaseLink.ExternalDatabaseType.ShouldCompareFieldnamesInsensitively;

			// The memento is built from a clone taken before the table fix-ups, and it is applied
			// to the live link at each return below.
			IExternalDatabaseLink cloneOfLink = CloneOf(aproject, ExternalDatabaseLink, arcGisHelper);

			HmSerializingMemento memento = new HmSerializingMemento(cloneOfLink);

			InitializeModelHelpers();

			InitializeProgressIndicatorTasks();

			FixupResult tableFixupResult = ExternalDatabaseLink.FixUpTableLinks(astatusmgr, ConnectionOperation.Sync);

			// A failed or cancelled table fix-up stops the sync and returns false. Any other
			// fix-up result lets it continue.
			if (tableFixupResult == FixupResult.Fail || tableFixupResult == FixupResult.Cancelled)
			{
				memento.RestoreTo(ExternalDatabaseLink);
				return false;
			}

			ExternalDatabaseLink.FixUpFieldLinkAttributes(aproject.DomainDataSet);

			BuildProgressIndicatorTasks(SyncDirection.ExternalDatabaseToModel);

			ProgressIndicator.AddTask(TextManager.Current["MBSelectionSetsSectionLabel"]);

			try
			{
				BuildInternalKeyFieldMap();
				BuildIsActiveFieldMappedMap();

				BuildElementMaps();
			}
			catch (System.ApplicationException e)
			{
				memento.RestoreTo(ExternalDatabaseLink);
				Syrofen.Framework.Windows.Forms.Library.MessageBoxLibrary.ShowWarning(e.Message, TextManager.Current["MBName"]);
				return false;
			}

			ProgressIndicator.EndTask();

			IDomainDataSetBulkOperations dataSetBulkOperations = DataSet as IDomainDataSetBulkOperations;

			// The finally block refreshes the bounding-box cache and leaves bulk-insert mode even
			// if SynchronizePipes throws.
			try
			{
				if (SynchronizePipes())
					modelChanged = true;
			}
			finally
			{
				if (ModelBoundingBoxUpdateNeeded)
				{
					var dataSource = DataSet.DomainDataSetManager.DataSource as IDataSourceConnection;
					dataSource.UpdateCaches(new CompactOperationContext(CompactOperationTask.UpdateBoundingBoxCache));
				}

				if(BulkInsertModeEntered)
				{
					dataSetBulkOperations.ExitBulkOperationState();
					BulkInsertModeEntered = false;
				}
			}

			FinishSynchronize();

			ProgressIndicator.Done();

			memento.RestoreTo(ExternalDatabaseLink);

			// Creating referenced domain elements counts as a model change even when no pipe row
			// did.
			if (ReferencedDomainElementsCreated)
			{
				modelChanged = true;
			}

			// The "nothing modified" note is added only when there was no change, no message and
			// no report section.
			if (!modelChanged && !StatusManager.MessageManager.HasMessages && StatusManager.ReportManager.Sections.Count == 0)
			{
				StatusManager.MessageManager.AddInfoMessage(0, TextManager.Current["MBSyncInfoNoElementsWereModified"]);
			}

			return modelChanged;
		}

		/// <summary>
		/// Walks the grouped selected table links and skips those that are not pipe tables. For
		/// each pipe table it reads source data and geometry, chooses a row order, syncs every row,
		/// and finishes the element type. An abort returns at once with the change flag gathered so
		/// far.
		/// </summary>
		protected override bool SynchronizePipes()
		{
			GeometryPolylineDictionary pipeGeomMap = null;
			bool propertyChanged = false;
			bool modelChanged = false;

			IList tableLinks = ExternalDatabaseLink.GetGroupedExternalTableLinksSelected();

			bool advanceElementTypeHints = true;

			for (int nLink = 0; nLink < tableLinks.Count; ++nLink)
			{
				IExternalTableLink tableLink = (IExternalTableLink)tableLinks[nLink];

				if (ProgressIndicator.IsAborted)
					return modelChanged;

				if (!IsTableForPipes(tableLink))
					continue;

				if (tableLink.UseWhereClause && tableLink.WhereClause != string.Empty)
				{
					StatusManager.AddInfoMessage((int)tableLink.TableDataType, TextManager.Current["PipeBreakImport_WhereClauseUsed"]);
				}

				bool elementsAdded = false;
				ProgressIndicator.IncrementTask();
				ValidateFieldLinks(tableLink);

				// pipeGeomMap is reused across tables through ref. A failed read skips the table.
				if (!ReadSourceDataAndGeometry<GeometryPolylineDictionary>(tableLink, ref pipeGeomMap, advanceElementTypeHints, GetPipeGeometryMap))
					continue;

				// Rows with lines are read nearest first; without lines, in table order.
				SortedList sortedElements = GetPipesSortedByDistance(pipeGeomMap);
				bool hasSpatialData = pipeGeomMap.Count > 0;

				IDatabaseRecordAccessor databaseAccessor = ExternalDatabaseLink.ExternalDatabaseType as IDatabaseRecordAccessor;
				// With geometry, rows are visited in distance order and located by the sorted
				// value; for example, 3 polylines give 3 passes through Find. Without geometry,
				// all records are visited by position; for example, 50 records give MoveTo(0)
				// through MoveTo(49).
				int numberOfElements = hasSpatialData ? sortedElements.Count : databaseAccessor.GetNumRecords();

				ProgressIndicator.BeginTask(numberOfElements);

				// Setting IsAborted here makes the row loop return on its first pass.
				if (UseBulkLoadTechniquesIfNeeded(numberOfElements) == ModelBuilderSyncAction.Abort)
					ProgressIndicator.IsAborted = true;

				for (int nCurElement = 0; nCurElement < numberOfElements; ++nCurElement)
				{
					if (ProgressIndicator.IsAborted)
						return modelChanged;

					ProgressIndicator.IncrementStep();

					if (hasSpatialData)
					{
						if (!databaseAccessor.Find(sortedElements.GetByIndex(nCurElement)))
						{
							// A row that is not found counts as an added element only when no
							// non-blank where clause is active.
							if (!tableLink.UseWhereClause || tableLink.WhereClause == null || tableLink.WhereClause.Trim() == string.Empty)
								elementsAdded = true;

							continue;
						}
					}
					else
					{
						databaseAccessor.MoveTo(nCurElement);
					}

					IDictionary<int, bool> syncedElements;
					SyncElementOperation operation;
					SyncResult result = SyncPipe(databaseAccessor, tableLink, pipeGeomMap, out operation, out syncedElements);

					// Only the plain pipe-break table format reports status per row and sets the
					// change flag here. History format skips this and is handled after the loop,
					// although SyncPipe has already applied that row's changes.
					if (TableFormat != TableFormatType.PipeBreakTable)
						continue;

					AddStatusResultForElement(result, tableLink, syncedElements, operation);

					if (result == SyncResult.Success && operation != SyncElementOperation.None)
						modelChanged = true;
					else if (result == SyncResult.AddedElementFromKnodeInPipeAttribute)
						elementsAdded = true;
				}

				// Writes each pipe's accumulated row count to the breaks field. For example, three
				// rows labelled P1 that match pipe 7 give {7:3}, so pipe 7's breaks value becomes
				// 3. The map is not cleared between tables, so every pipe counted so far in this
				// instance is written again. Clearing elementsAdded means this format never
				// reports AddElementsNormal.
				if (TableFormat == TableFormatType.PipeBreakHistory)
				{
					foreach (KeyValuePair<int, int> kvPair in PipeBreakCountMap)
					{
						SyncFieldInBasic(PipeBreaksField, kvPair.Key, PipeIDLabelMap[kvPair.Key], tableLink, kvPair.Value, ref propertyChanged);

						if (!DomainElementsModified.Contains(kvPair.Key))
							DomainElementsModified.Add(kvPair.Key);

						AddStatusResultForElement(SyncResult.Success, tableLink, kvPair.Key, SyncElementOperation.Update);

						modelChanged = propertyChanged;
					}

					elementsAdded = false;
				}

				// Deletions run only once the element type's last grouped table is done. The same
				// flag also feeds the next table's read and CleanCaches.
				advanceElementTypeHints = IsElementTypeFullyProcessed(tableLinks, nLink);

				if (advanceElementTypeHints && DeleteElementsFromModel(tableLink))
					modelChanged = true;

				if (elementsAdded)
				{
					AddStatusResult(SyncResult.AddElementsNormal, tableLink, -1, SyncElementOperation.None);
				}
				else if (!tableLink.UseWhereClause && UnprocessedIDs.Count > 0)
				{
					StatusManager.IncrementStatistics(TextManager.Current["MBSyncStatisticMessageNotUpdated", CurrentElementType], UnprocessedIDs.Count);
				}

				ProgressIndicator.EndTask();

				CleanCaches(advanceElementTypeHints);
			}

			return modelChanged;
		}

		/// <summary>
		/// Syncs one row. The key field value becomes the label, and an empty label returns
		/// PipeLabelUndefined. A label already seen in this run is skipped unless the format is
		/// pipe-break history. Matching pipes are looked up by label. When none exists, a pipe may
		/// be created and its topology checked. For a single existing match, topology is applied.
		/// Field values and geometry are then synced if the add and update options allow it.
		/// </summary>
		protected override SyncResult SyncPipe(IDatabaseRecordAccessor databaseAccessor, IExternalTableLink tableLink,
			GeometryPolylineDictionary geomap, out SyncElementOperation operation, out IDictionary<int, bool> elementIDs)
		{
			IDomainElement pipe = null;
			SyncResult result = SyncResult.UnknownResult;
			elementIDs = new Dictionary<int, bool>(1);
			operation = SyncElementOperation.NoOp;

			//get the IDs and label of pipe to synchronized
			object internalKeyValue = ExternalDatabaseLink.ExternalDatabaseType.GetFieldValue(tableLink.KeyField);
			string label = internalKeyValue.ToString();
			if (label.Length == 0)
				return SyncResult.PipeLabelUndefined;

			//if we've already encountered a record with this ID, and we're not in PBH format, then skip it.
			//if we're in PBH, then skip it if we've previously added the pipe when encountering the first break record.
			if (HasElementKeyBeenAddedInThisRun(label, HmEnumExternalTableLinkTypes.PIPE))
			{
				// In pipe-break history format a repeated label is expected (one row per break), so
				// processing continues and the break gets counted below; in other formats the
				// repeated row is skipped as redundant.
				if (TableFormat != TableFormatType.PipeBreakHistory)
					return SyncResult.PipeLabelRedundant;
			}
			else
			{
				AddNewElementKeyToMap(label, HmEnumExternalTableLinkTypes.PIPE);
			}

			ModelingElementCollection pipesWithInternalKey = GetPipes(tableLink.DomainElementTypeID, label);

			int startID = -1;
			int stopID = -1;
			string startGISID = null;
			string stopGISID = null;
			bool pipeCreated = false;
			PipeTopologyStatusType topologyStatus = PipeTopologyStatusType.TopologyPassedValidation;

			// Deleted-ID checks apply only when the internal key is the GIS ID field and no pipe
			// currently holds the label.
			if (ExternalDatabaseLink.SyncOptions.InternalKeyField == "HMIModelingElementGISIDs") //.. we need to do these system-specific deleted ID checks
			{
				if (pipesWithInternalKey == null || pipesWithInternalKey.Count == 0) //.. there inherently was no element in the map... do a db check 
				{
					bool isDeletedGISID = IsDeletedGISID(label);

					// If the label was deleted earlier and recreation is off, the row is rejected.
					// Otherwise the deleted pipes are restored and counted as added.
					if (!ExternalDatabaseLink.SyncOptions.RecreateDeletedGISIDs & isDeletedGISID)
						return SyncResult.PipeLabelReplacedDuringSession;

					if (isDeletedGISID) //pipe label was deleted during a previous sync
					{
						pipesWithInternalKey = RestoreDeletedElements(label, (int)tableLink.DomainElementTypeID);
						if (pipesWithInternalKey.Count > 0)
						{
							pipeCreated = true;
							operation = SyncElementOperation.Add;

							foreach (IModelingElement elem in pipesWithInternalKey) //we have to add them to the created count because IsReferenceDomain will be inherently false
							{
								IDomainElement restoredPipe = (IDomainElement)elem;
								DomainElementsAdded.Add(restoredPipe.Id);
							}
						}
					}
				}
			}

			if (pipesWithInternalKey == null || pipesWithInternalKey.Count == 0)
			{
				//ask interactive users whether they want to proceed or not			
				if (!ShouldAddRecord(GetAddElementPrompt(label, tableLink)))
				{
					// A break whose pipe is missing is warned of once per key, as the notification
					// options say.
					if (UseNotifications)
					{
						if (!LabelCountMap.ContainsKey(label))
						{
							if (UseCustomBreakCount)
							{
								if (MissingKeyCount < BreakCount)
								{
									StatusManager.AddWarningMessage(MissingKeyCount, TextManager.Current["PipeBreakDataWithMissingModelPipe", label]);
									MissingKeyCount++;
								}
							}
							else if (AllBreaks)
							{
								StatusManager.AddWarningMessage(MissingKeyCount, TextManager.Current["PipeBreakDataWithMissingModelPipe", label]);
							}

							LabelCountMap.Add(label, 0);
						}
					}

					return SyncResult.Skipped;
				}

				try
				{
					// The pipe is created with both ends set to -1. Its real end IDs come from
					// GetPipeTopology just after.
					pipe = CreateLink(label, startID, stopID, tableLink.DomainElementTypeID);
					elementIDs.Add(pipe.Id, true);
					pipeCreated = true;

					topologyStatus = GetPipeTopology(geomap, tableLink, ExternalDatabaseLink.ExternalDatabaseType, pipe, 
						out startID, out stopID, out startGISID, out stopGISID, 
						ExternalDatabaseLink.SpatialOptions.ShouldCreateMissingTopologyNode, false);

					// These two failed statuses reject a newly created pipe: it is removed again and
					// the row is reported as a failure.
					if (topologyStatus == PipeTopologyStatusType.Invalid || topologyStatus == PipeTopologyStatusType.FailedPriorExistenceCheck)
					{
						RemoveLinkElement(pipe);

						if (topologyStatus == PipeTopologyStatusType.FailedPriorExistenceCheck)
							return SyncResult.StartStopNodeNotFoundByConnectingPipe;

						return SyncResult.PipeVerticesOutsideBoundingPolygons;
					}
				}
				catch
				{
					// A pipe created before the topology lookup failed is removed again.
					if (pipe != null)
						RemoveLinkElement(pipe);
					return SyncResult.UnknownError;
				}

				// The new pipe is added to the pipe map and the lookup is repeated, so the
				// field-sync loop below sees it.
				if (pipe != null)
				{
					operation = SyncElementOperation.Add;
					m_pipemap.AddElement(pipe, tableLink.InternalKeyField);

					if (pipesWithInternalKey == null || pipesWithInternalKey.Count == 0)
						pipesWithInternalKey = GetPipes(tableLink.DomainElementTypeID, label);
					
					UpdateImplicitDownstreamLinkIDMap(startID, pipe.Id);
				}
			}
			else //..pipe(s) already existed
			{
				// pipeCreated is true here only for pipes restored from deleted GIS IDs. In
				// history format, each row adds one to the pipe's break count.
				foreach (IModelingElement elem in pipesWithInternalKey) //There is only one currently, but leaving open for multipipe modification in a single row someday...
				{
					IDomainElement existingPipe = (IDomainElement)elem;
					elementIDs.Add(existingPipe.Id, pipeCreated);
					MarkElementRecordProcessed(existingPipe.Id);

					if(TableFormat == TableFormatType.PipeBreakHistory)
					{
						if(!PipeIDLabelMap.ContainsKey(existingPipe.Id))
						{
							PipeIDLabelMap.Add(existingPipe.Id, label);
						}

						if(!PipeBreakCountMap.ContainsKey(existingPipe.Id))
						{
							PipeBreakCountMap.Add(existingPipe.Id, 0);
						}

						PipeBreakCountMap[existingPipe.Id] = PipeBreakCountMap[existingPipe.Id] + 1;
					}
				}

				pipe = pipesWithInternalKey[0]; //the first of what might be many pipes with this label

				if (pipesWithInternalKey.Count == 1)
				{
					// Topology is applied only to a single match and, with GIS ID keys, only when
					// that pipe holds exactly one GIS ID. Otherwise the row reports multiple
					// assignment.
					if (ExternalDatabaseLink.SyncOptions.InternalKeyField != "HMIModelingElementGISIDs" || (int)GISIDCountField.GetValue(pipe.Id) == 1)
					{
						topologyStatus = GetPipeTopology(geomap, tableLink, ExternalDatabaseLink.ExternalDatabaseType, pipe, 
							out startID, out stopID, out startGISID, out stopGISID, 
							ExternalDatabaseLink.SpatialOptions.ShouldCreateMissingTopologyNode, false);

						if (!pipeCreated)
							operation = SyncElementOperation.Update;

						// Both failure statuses leave the topology unchanged.
						// FailedPriorExistenceCheck sets PipeVerticesOutsideBoundingPolygons.
						// Invalid sets the no-start result unless the start or stop field is
						// "none", which allows stub pipes. Either way the code goes on to the
						// field sync.
						switch (topologyStatus)
						{
							case PipeTopologyStatusType.Invalid:
							case PipeTopologyStatusType.FailedPriorExistenceCheck:
								{
									if (topologyStatus == PipeTopologyStatusType.FailedPriorExistenceCheck)
									{
										result = SyncResult.PipeVerticesOutsideBoundingPolygons;
									}
									else
									{
										if (HmExternalDatabaseLibrary.IsNoneField(tableLink.ElementTypeDefinition.StartField) || HmExternalDatabaseLibrary.IsNoneField(tableLink.ElementTypeDefinition.StopField))  //if the link allows for stubbed pipes...
										{
											break;
										}

										result = SyncResult.PipeVerticesOutsideOfBoundingPolygonsNoStart;
										break;
									}
									break;
							}
							default:
								bool blnResult;
								bool topologyChanged;

								// An exception from SetTopology is reported as
								// TopologyExtendsPastPolygonBoundary. Any false result resets the
								// operation and returns before fields are synced.
								try
								{
									blnResult = SetTopology(pipe, pipe.DomainElementTypeID, startID, stopID, out topologyChanged);

									if(topologyChanged)
									{
										elementIDs[pipe.Id] = true;
									}
								}
								catch
								{
									blnResult = false;
									result = SyncResult.TopologyExtendsPastPolygonBoundary;
								}

								if (blnResult)
								{
									UpdateImplicitDownstreamLinkIDMap(startID, pipe.Id);
									break;
								}

								//set it back to no-op...
								operation = SyncElementOperation.NoOp;
								return result;
						}
					}
					else
					{
						result = SyncResult.AssignedToMultipleModelingElements;
					}
				}
				else  //There are multiple pies with this label
				{
					result = SyncResult.AssignedToMultipleModelingElements;
				}
			}

			if (pipe != null) //pipe could be null if we are skipping or erroring out of the sync with a sync result...
			{
				// Because & binds tighter than ||, this reads as (AddElements and pipeCreated) or
				// UpdateElements.
				if (ExternalDatabaseLink.SyncOptions.AddElements & pipeCreated || ExternalDatabaseLink.SyncOptions.UpdateElements)
				{
					bool isInternalKeyGISID = ExternalDatabaseLink.SyncOptions.InternalKeyField == "HMIModelingElementGISIDs";

					// Several pipes sharing one label are updated only when the GIS ID key is used
					// with cascade updates enabled.
					if (pipesWithInternalKey.Count > 1)
					{
						//We don't allow multiple syncing cascade updates for GISIDs
						if (!isInternalKeyGISID || !ExternalDatabaseLink.SyncOptions.CascadeUpdatesOnOneToManyMappings)
						{
							return SyncResult.OneTable2ManyModelElementsProhibitsUpdate;
						}
					}

					foreach (IModelingElement elem in pipesWithInternalKey)
					{
						bool updated;
						IDomainElement pipeToSync = (IDomainElement)elem;

						if (pipeCreated)
						{
							ShouldUpdateRecordAnswersMap[pipeToSync.Id] = true; // if we're created, we should just go ahead and prompt always...
						}

						// if we have more than one GISID per pipe, we don't do group field updates, so we're safe
						if (!isInternalKeyGISID || IsFirstGISIDForElement(pipeToSync.Id, label))
						{
							SyncFieldLinksIn(tableLink, databaseAccessor, label, pipeToSync.Id, out updated);

							if (updated && !pipeCreated)
							{
								operation = SyncElementOperation.Update;
								DomainElementsModified.Add(pipeToSync.Id);
								elementIDs[pipeToSync.Id] = true; // fields were updated
							}
						}
					}

					// If we had multipipes with geometry we'd need to change this,
					if (pipesWithInternalKey.Count == 1)
					{
						bool optionalGeometryUpdate;
						this.SynchronizePipeGeometry(tableLink, geomap, databaseAccessor,
							pipe, operation == SyncElementOperation.Add,
							out optionalGeometryUpdate);

						if (optionalGeometryUpdate)
						{
							elementIDs[pipe.Id] = true;
							if (!pipeCreated)
							{
								operation = SyncElementOperation.Update;
								if (DomainElementsModified.Count == 0 || DomainElementsModified[DomainElementsModified.Count - 1] != pipe.Id)
								{
									DomainElementsModified.Add(pipe.Id);
								}
							}
						}
					}
					else
					{
						//if we're updating multiple records, then we can't update internal key values, since this could result in multipipes...
						//return message indicating this condition
						return SyncResult.AssignedToMultipleModelingElements;
					}
				}
				else
				{
					operation = SyncElementOperation.NoOp;
				}
			}

			return result;
		}

		#endregion

		#region other methods

		/// <summary>
		/// Makes a CLONE of the connection that will be used not to bleed new info into the data engine
		/// </summary>
		private IExternalDatabaseLink CloneOf(IDomainProject project, IExternalDatabaseLink connectionToClone, ISyrofenArcGisHelper arcGisHelper)
		{
			// The clone is made by a round trip through a temporary file: the link is wrapped in a
			// throwaway manager, serialized, read back, and the first connection is taken. The
			// round trip also rewrites and reloads the serializer's static import options.
			HmExternalDBConnectionManager connectionPropertiesInOnlyClonedProject = new HmExternalDBConnectionManager(project, false, arcGisHelper);
			connectionPropertiesInOnlyClonedProject.Connections.Add(connectionToClone);

			string filename = Path.GetTempFileName();
			HmExternalDatabaseSerializer serializer = new PbExternalDatabaseSerializer(connectionPropertiesInOnlyClonedProject, project, false, arcGisHelper);
			serializer.SerializeManager(filename);

			serializer = new PbExternalDatabaseSerializer(null, project, false, arcGisHelper);
			serializer.DeserializeManager(filename);
			IExternalDatabaseLink newConnection = (IExternalDatabaseLink)serializer.ExternalDBConnectionManager.Connections[0];

			File.Delete(filename);

			return newConnection;
		}

		private TableFormatType TableFormat { get { return m_tableFormat; } }

		private IDictionary<int, int> PipeBreakCountMap
		{
			get
			{
				if(m_pipeBreakCount == null)
				{
					m_pipeBreakCount = new Dictionary<int, int>();
				}
				return m_pipeBreakCount;
			}
		}
		private IDictionary<int, int> m_pipeBreakCount;

		private IEditField PipeBreaksField
		{
			get
			{
				if(m_fieldPipeBreaks == null)
				{
					// The field is cached only when the lookup yields an IEditField. A null result
					// is looked up again on the next access.
					m_fieldPipeBreaks =
						Project.DomainDataSet.FieldManager.DomainElementField(
						"PipeBreak_Breaks", "PipeBreak",
						"IdahoPipe") as IEditField;
				}

				return m_fieldPipeBreaks;
			}
		}
		private IEditField m_fieldPipeBreaks;

		private IDictionary<int, string> PipeIDLabelMap
		{
			get
			{
				if(m_pipeIDLabelMap == null)
				{
					m_pipeIDLabelMap = new Dictionary<int, string>();
				}

				return m_pipeIDLabelMap;
			}
		}
		private IDictionary<int, string> m_pipeIDLabelMap;

		private bool UseNotifications { get { return m_useNotifications; }	}

		private bool UseCustomBreakCount { get { return m_useCustomBreakCount; } }

		private int BreakCount { get { return m_breakCount; } }

		/// <summary>
		/// Consulted only when the custom break count is off.
		/// </summary>
		private bool AllBreaks { get { return m_useAllBreaks; } }

		/// <summary>
		/// Counts warnings about missing pipes across all tables in one run.
		/// </summary>
		private int MissingKeyCount
		{
			get { return m_intMissingKeyCount; }
			set { m_intMissingKeyCount = value; }
		}
		private int m_intMissingKeyCount;

		private IDictionary<string, int> LabelCountMap
		{
			get
			{
				if(m_labelCountMap == null)
				{
					m_labelCountMap = new Dictionary<string, int>();
				}

				return m_labelCountMap;
			}
		}
		/// <summary>
		/// Used only as a set of labels. Every value stored is 0.
		/// </summary>
		private IDictionary<string, int> m_labelCountMap;

		private TableFormatType m_tableFormat;
		private bool m_useNotifications;
		private bool m_useCustomBreakCount;
		private int m_breakCount;
		private bool m_useAllBreaks;

		#endregion
	}
}
