#region Using Directives
using System;
using System.Collections;
using System.Collections.Generic;
using System.Diagnostics;
using System.Linq;
using System.Windows.Forms;

using Syrofen.Calculations.Support;
using Syrofen.Framework.Adapting;
using Syrofen.Framework.Application;
using Syrofen.Framework.Support;
using Syrofen.Support.Environment;
using Syrofen.Support.Library;
using Syrofen.Support.Support;
using Syrofen.Support.Units;
using Syrofen.Support.User;

using Domain = Syrofen.Water.PipeBreak;
using Syrofen.Water.PipeBreak.Domain;
using Syrofen.Water.PipeBreak.Calculations;
using Syrofen.Water.PipeBreak.Calculations.Domain;
using Syrofen.Water.PipeBreak.Calculations.CalculationEngine;
using Syrofen.Framework.Manager;
using Syrofen.Domain;
using Syrofen.Domain.ModelingObjects;
using ModelingObjects = Syrofen.Domain.ModelingObjects;
using Syrofen.Framework;
#endregion Using Directives

namespace Syrofen.Water.PipeBreak.EditorModel.Collections
{
	/////////////////////////////////////////////////////////////////////////////
	/// <summary>
	/// Tabular editor model that operates off of a collection of 
	/// pipe element ids belonging to a pipe break group. 
	/// </summary>
	public class PipeBreakGroupCollectionTableEditorModel
		: SelectableHmIDCollectionReadOnlyTableEditorModelBase, IDomainElementEditorModel
	{
		private const int PipeElementTypeID = (int)ModelingElementType.IdahoPipe;

		private IDomainDataSet m_domainDataSet;

		/// <summary>
		/// Selected pipe group id(s)
		/// </summary>
		private HmIDCollection m_selectedIds;
		private HmIDCollection m_originalIDs;
		protected IDictionary m_fieldIDToFieldMap;

		/// <summary>
		/// The constructor snapshots the incoming ids into OriginalIDs as a separate collection, so
		/// later sorting and filtering that replaces HmIDCollection can always restore the
		/// unsorted, unfiltered list.
		/// </summary>
		public PipeBreakGroupCollectionTableEditorModel( IDomainDataSet domainDataSet
			, HmIDCollection ahmIdCollection
			, string aname )
			: base( ahmIdCollection , aname )
		{
			m_domainDataSet = domainDataSet;

			//set all property
			m_originalIDs = new HmIDCollection( HmIDCollection );
			SelectedIds = HmIDCollection;

			// Field definitions must be added before column definitions, because each column looks
			// up its field definition by name.
			InitializeFieldDefinitions();
			InitializeColumnDefinitions();
		}

		public void AddFromSelectionSet( int pipeBreakGroupID, int selectionSetID, IMessageHandler messageHandler )
		{
			ISelectionSetManager selectionSetManager = DomainDataSet.SelectionSetManager;
			IField selection = selectionSetManager.SelectionSetField( "SelectionSetElementIDs" );
			HmIDCollection elementIDs = (HmIDCollection)selection.GetValue( selectionSetID );

			AddFromSelectionSet( pipeBreakGroupID, elementIDs, messageHandler );
		}

		/// <summary>
		/// Replaces the group's pipes with the pipes in ids. Pipes dropped from the group get their
		/// group reference cleared to 0, and new pipes taken from another existing group are
		/// reported through messageHandler. Ids that are not pipes are ignored.
		/// </summary>
		public void AddFromSelectionSet( int pipeBreakGroupID, HmIDCollection ids, IMessageHandler messageHandler ) 
		{
			// The set of pipes currently in the group. It must be built before HmIDCollection is
			// cleared further down. Dictionary.Add throws on a duplicate key, so both collections
			// must hold distinct ids.
			IDictionary<int, bool> pipeHashtable = new Dictionary<int, bool>( Count );
			for ( int i = 0; i < HmIDCollection.Count; i++ )
			{
				pipeHashtable.Add( HmIDCollection[i], true );
			}

			IDictionary<int, bool> newIdsHashtable = new Dictionary<int, bool>( ids.Count );
			for ( int i = 0; i < ids.Count; i++ )
			{
				newIdsHashtable.Add( ids[i], true );
			}

			var pipeToPipeGroupReferenceField = new ReferenceField( DomainDataSet.FieldManager.DomainElementField( "PipeBreak_PipeBreakGroupID", "PipeBreak", "IdahoPipe" ) as IEditField );
			
			// A pipe that is in the group but not in the new ids loses its membership: its group
			// reference is set to 0. For example, group {5, 7} with ids {7, 9} clears pipe 5.
			for ( int i = 0; i < HmIDCollection.Count; i++ )
			{
				if ( !newIdsHashtable.ContainsKey( HmIDCollection[i] ) )
				{
					pipeToPipeGroupReferenceField.SetValue( HmIDCollection[i], 0 );
				}
			}

			HmIDCollection.Clear();
			// Collects pipes whose group reference already points to a different group that still
			// exists. These pipes are moved into this group and the user is warned about them.
			HmIDCollection myChangedPipeIDs = new HmIDCollection( Count );

			for ( int i = 0; i < ids.Count; i++ )
			{
				if ( DomainDataSet.DomainElementTypeID( ids[i] ) == PipeElementTypeID )
				{
					// A pipe that was already in the group is kept once. Removing it from
					// newIdsHashtable stops a repeated id from being added twice.
					if ( !pipeHashtable.ContainsKey( ids[i] ) )
					{
						int previousPipeGroupId = (int)pipeToPipeGroupReferenceField.GetValue( ids[i] );
						if ( previousPipeGroupId != 0 && previousPipeGroupId != pipeBreakGroupID && DomainDataSet.Exists( previousPipeGroupId ) )
						{
							myChangedPipeIDs.Add( ids[i] );
						}
						HmIDCollection.Add( ids[i] );
					}
					else
					{
						if ( newIdsHashtable.ContainsKey( ids[i] ) )
						{
							HmIDCollection.Add( ids[i] );
							newIdsHashtable.Remove( ids[i] );
						}
					}
				}
			}

			ResetEditorModel( HmIDCollection );

			//refresh elementID and Label 
			if ( Count > 0 )
			{
				IPositioningFieldDefinition elementIdField = (IPositioningFieldDefinition)FieldDefinitionNamed( "ElementID" );
				IPositioningFieldDefinition pipeLabelField = (IPositioningFieldDefinition)FieldDefinitionNamed( "Label" );

				elementIdField.SetValueAt( 0, elementIdField.GetValueAt( 0 ) );
				pipeLabelField.SetValueAt( 0, pipeLabelField.GetValueAt( 0 ) );
			}

			if ( myChangedPipeIDs.Count > 0 )
			{
				//show labels of pipes that were moved from another pipe group
				IField pipeLabelFieldForValue = DomainDataSet.FieldManager.ModelingElementField( "Label", ModelingElementType.Element, PipeElementTypeID );
				IHmIDToObjectDictionary hashtableForValues = (IHmIDToObjectDictionary)pipeLabelFieldForValue.GetValues( myChangedPipeIDs );

				string displayPipeLabel = string.Empty;
				// The warning lists at most ten labels. With 14 moved pipes, only the first 10
				// labels are shown, and the message text differs from the ten-or-fewer case.
				if ( myChangedPipeIDs.Count > 10 )
				{
					//show first ten
					for ( int i = 0; i < 10; i++ )
					{
						displayPipeLabel += (string)hashtableForValues[myChangedPipeIDs[i]];
						displayPipeLabel += "\n";
					}
					messageHandler.ShowWarning( TextManager.Current[ "FromSelectionSet_MoreTenPipesChanged", displayPipeLabel ] );
				}
				else
				{
					for ( int i = 0; i < myChangedPipeIDs.Count; i++ )
					{
						displayPipeLabel += (string)hashtableForValues[myChangedPipeIDs[i]];
						displayPipeLabel += "\n";
					}
					messageHandler.ShowWarning( TextManager.Current[ "FromSelectionSet_LessTenPipesChanged", displayPipeLabel ] );
				}
			}
			//reset model and properties
			SelectedIds = HmIDCollection;
			m_originalIDs = new HmIDCollection( HmIDCollection );
		}


		public override bool IsSelectable( IFieldDefinition fieldDefinition )
		{
			return true;
		}

		/// <summary>
		/// With no sort and no filter, or with both present but empty, the displayed ids are a copy
		/// of OriginalIDs. After any change, the position moves to the first row, or to -1 when the
		/// list is empty.
		/// </summary>
		public override void ApplySortFilter()
		{
			// Early out if we don't have any sort or filter requirements
			if ((SortContext == null && FilterContext == null) ||
				(SortContext != null && SortContext.Length == 0 && FilterContext != null && FilterContext.Length == 0))
			{
				HmIDCollection = new HmIDCollection(OriginalIDs);
			}
			else
			{
				base.OnBeforeSortAndFilter();

				BasicSortAndFilterElementIds();

				base.OnAfterSortandFilter();
			}

			// Raise events
			base.OnItemsChanged(new ItemsChangedEventArgs(ItemChangeType.ItemOrderFilterChanges, null));

			int nextPosition = (Count > 0 ? 0 : -1);
			if (nextPosition != Position)
			{
				Position = nextPosition;
			}
			else
			{
				// Resave the position
				OnPositionChanged(Position);
			}
			m_fieldIDToFieldMap = null;	// clear map with field values cached
		}

		public int ElementIdAt( int aposition )
		{
			return HmIDCollection[aposition];
		}

		/// <summary>
		/// If the element lookup throws, for example because the member was deleted, a localized
		/// placeholder is returned instead of the exception. An empty string is returned when the
		/// data set does not support searching.
		/// </summary>
		public object GetLabelForDomainElementID( int id )
		{
			string label = String.Empty;
			IDomainDataSetSearch domainDataSetSearch = (IDomainDataSetSearch)DomainDataSet;
			if ( domainDataSetSearch == null )
			{
				return label;
			}
			
			try
			{
				label = domainDataSetSearch.GetLabelForDomainElementID( id );
			}
			catch
			{
				label = TextManager.Current[ "pipeGroupCollectionMemberDeleted" ];
			}

			return label;
		}

		/// <summary>
		/// Throws when Position is -1, which happens when the list is empty.
		/// </summary>
		public int ElementId
		{
			get { return HmIDCollection[Position]; }
		}

		public int ElementTypeID
		{
			get { return PipeElementTypeID; }
		}

		protected override void InitializeFieldDefinitions()
		{
			if ( DomainDataSet == null )
			{
				return;
			}

			FieldDefinitions.Add( new PipeBreakGroupCollectionLabelFieldDefinition( this ) );
			FieldDefinitions.Add( new PipeBreakGroupCollectionIDFieldDefinition( this ) );
		}

		protected override void InitializeColumnDefinitions()
		{
			if ( DomainDataSet == null )
			{
				return;
			}
			ColumnDefinitions.Add( new ColumnDefinition( FieldDefinitionNamed( "Label" ), 30 ) );
			ColumnDefinitions.Add( new ColumnDefinition( FieldDefinitionNamed( "ElementID" ), 12 ) );
		}

		/// <summary>
		/// Built lazily and keyed by field name. It is dropped whenever the ids change, because the
		/// fields capture the HmIDCollection that was current when they were created.
		/// </summary>
		protected virtual IDictionary FieldIDToFieldMap
		{
			get
			{
				if ( m_fieldIDToFieldMap == null )
				{
					m_fieldIDToFieldMap = new Hashtable( 2 );
					IField pipeGroupCollectionElementIDField = NewPipeGroupCollectionElementIDField();
					IField pipeGroupCollectionLabelField = NewPipeGroupCollectionLabelField(); 
					m_fieldIDToFieldMap[pipeGroupCollectionElementIDField.Name] = pipeGroupCollectionElementIDField;
					m_fieldIDToFieldMap[pipeGroupCollectionLabelField.Name] = pipeGroupCollectionLabelField;
				}

				return m_fieldIDToFieldMap;
			}
		}

		private IField NewPipeGroupCollectionElementIDField()
		{
			return new PipeBreakGroupCollectionIDField( DomainDataSet, HmIDCollection );
		}

		private IField NewPipeGroupCollectionLabelField()
		{
			return new PipeBreakGroupCollectionLabelField( DomainDataSet, HmIDCollection );
		}

		// Basic pipes don't have any fields to filter, so we can't leverage the
		// framework's filterable id code
		private void BasicSortAndFilterElementIds()
		{
			m_fieldIDToFieldMap = null;		// clear map with field values cached

			SortContextCollection mySortContexts = null;
			if (SortContext != null)
			{
				mySortContexts = NewSortContextCollection();
			}
			else
			{
				mySortContexts = new SortContextCollection();
			}

			FilterContextCollection myFilterContexts = null;
			if (FilterContext != null)
			{
				myFilterContexts = NewFilterContextCollection();
			}
			else
			{
				myFilterContexts = new FilterContextCollection();
				myFilterContexts.IdsToFilter = SelectedIds;
			}

			// With filters, the full membership in SelectedIds is filtered. With sorting only,
			// OriginalIDs are sorted. A null result, meaning an error or nothing to do, falls back to
			// OriginalIDs.
			if (myFilterContexts.Count > 0 || mySortContexts.Count > 0)
			{
				// Filtering will return all valid ids
				if (myFilterContexts.Count > 0)
				{
					myFilterContexts.IdsToFilter = SelectedIds;
				}
				else
				{
					// Only sorting was applied
					myFilterContexts.IdsToFilter = OriginalIDs;
				}

				// Let's set our assume our valid id set
				HmIDCollection = (HmIDCollection)SortAndFilterElementIdsImpl(mySortContexts, myFilterContexts);
				// If we failed to filter, reset to main filter set
				if (HmIDCollection == null)
				{
					ResetEditorModel( OriginalIDs );
				}
			}
			else
			{
				ResetEditorModel( OriginalIDs );
			}

		}

		// Converts our id based SortContext into a support.SortContextCollection.
		protected virtual SortContextCollection NewSortContextCollection()
		{
			SortContextCollection mySortContexts = new SortContextCollection(SortContext.Length);

			for (int i = 0; i < SortContext.Length; ++i)
			{
				TableEditorSortContext myContext = SortContext[i];
				Debug.Assert(myContext != null);
				if (myContext.ColumnDefinition != null)
				{
					IField myAttribute = null;
					object fieldObj = FieldIDToFieldMap[myContext.ColumnDefinition.FieldDefinition.Name];
					if (fieldObj is IField)
					{
						myAttribute = (IField)fieldObj;
					}
					//else we don't know how to map fields
					if (myAttribute != null)
					{
						string[] enumNames = null;
						int[] enumValues = null;

						//Since we are storing a string representation of an enumerated value
						//we need to set up the properties so that the sorting library can properly associate 
						//the string to the enumerated value.
						if (myAttribute.FieldDataType == FieldDataType.Enumerated)
						{
							IEnumeratedMember[] enumeratedMembers = ((IEnumeratedField)myAttribute).GetEnumeratedMembers();
							enumNames = new string[enumeratedMembers.Length];
							enumValues = new int[enumeratedMembers.Length];

							for (int j = 0; j < enumeratedMembers.Length; ++j)
							{
								enumNames[j] = enumeratedMembers[j].Label;
								enumValues[j] = enumeratedMembers[j].EnumerationValue;
							}
						}
						SortContext sortContext = new SortContext(myAttribute, myContext.SortOrder, 
							myContext.AlternativeID, enumNames, enumValues);
						//If we are sorting the label must make sure we are using smart
						//labels.
						if (myAttribute.Name == "Label" )
						{
							mySortContexts.UseSmartLabels = true;
						}

						mySortContexts.Add(sortContext);
					}
				}
				//else do nothing - we cannot tell what column this refers to.
			}
			return mySortContexts;
		}

		// Converts our id based filter context into a support.FilterContextCollection
		protected virtual FilterContextCollection NewFilterContextCollection()
		{
			FilterContextCollection myFilterContexts;
			if (FilterContext != null)
			{
				myFilterContexts = new FilterContextCollection(FilterContext.Length);
				FilterContext myNewContext;
				for (int i = 0; i < FilterContext.Length; ++i)
				{
					TableEditorFilterContext myContext = FilterContext[i];
					Debug.Assert(myContext != null);

					// Handle field filters
					if (!myContext.IsQueryBased)
					{
						IField myAttribute = (IField)FieldIDToFieldMap[myContext.ColumnDefinition.FieldDefinition.Name];
						object value = myContext.Value;

						// Filters on unitized fields are dropped, and so are filters on Boolean
						// fields below.
						if (myAttribute is IUnitizedField)
							myAttribute = null;		// Not supported

						if (myAttribute != null)
						{
							switch (myAttribute.FieldDataType)
							{
								case FieldDataType.Enumerated:
									{
										// Special case enumerated fields here until we figure the cleaner way of doing this...Fortunately, enumerations 
										// use positive integers starting at 1, so a default value of 0 won't be a valid value
										if (!(value is int))
											value = 0;

										myNewContext = new FilterContext(myAttribute, myContext.ComparisonOperator, value, myContext.AlternativeID);
									}
									break;
								case FieldDataType.Integer:
									{
										// Non-integer values can't be used for integer filters
										if (value != null && !(value is int))
											value = null;

										// Integer fields that represent Enumerations set to None will want
										// to filter on any value
										else if (value is int && (int)value == 0)
											value = null;

										myNewContext = new FilterContext(myAttribute, myContext.ComparisonOperator, value, myContext.AlternativeID);
									}
									break;
								case FieldDataType.Boolean:
									{
										myNewContext = null;	// Don't filter on boolean fields...
									}
									break;
								case FieldDataType.DomainElementReference:
									{
										// No wild cards required; exact match
										myNewContext = new FilterContext(myAttribute, myContext.ComparisonOperator, value, myContext.AlternativeID);
									}
									break;
								default:
									{
										myNewContext = new FilterContext(myAttribute, myContext.ComparisonOperator, value, myContext.AlternativeID);
									}
									break;
							}

							if (myNewContext != null)
								myFilterContexts.Add(myNewContext);
						}
					}
					// Handle query filters
					else
					{
						// A query filter replaces any earlier query filter. Only the last
						// query-based context's SQL is kept.
						myFilterContexts.AdditionalFilterStringToFieldsMap = SupportedFields;
						myFilterContexts.AdditionalFilterSQL = myContext.SQLString;
					}
				}
			}
			else
			{
				myFilterContexts = new FilterContextCollection();
			}

			// Filtering always runs against SelectedIds, the group's full membership.
			myFilterContexts.IdsToFilter = SelectedIds;
			return myFilterContexts;
		}

		// Shared code
		private IHmIDDelayedCollection SortAndFilterElementIdsImpl(SortContextCollection sortContexts, FilterContextCollection filterContexts)
		{
			IHmIDDelayedCollection myRetVal = null;
			try
			{
				// If we were provided empty context collections, then return null (no filtering, no sorting)
				if (sortContexts != null && sortContexts.Count == 0 && filterContexts != null && filterContexts.Count == 0)
					return null;

				// Generate a data view with the correct sorting and filters
				FilterSortLibrary myFilterSortLibrary = new FilterSortLibrary();
				myRetVal = myFilterSortLibrary.SelectElementIDsWithDataView(filterContexts, sortContexts);
			}
			catch (Exception ex)
			{
				TraceLibrary.WriteLine(HmTraceLevel.Error, this, "SortAndFilterEelementIdsImpl", ex);
			}

			return myRetVal;
		}

		private IDomainDataSet DomainDataSet { get { return (m_domainDataSet); } }

		/// <summary> Selected pipe group id(s) </summary>
		private HmIDCollection SelectedIds { get { return (m_selectedIds); } set { m_selectedIds = value; } }

		/// <summary>
		/// Gets the unfiltered, unsorted pipe group ids.
		/// </summary>
		private HmIDCollection OriginalIDs { get { return (m_originalIDs); } }
		
		public IDictionary SupportedFields { get { return FieldIDToFieldMap; } }
	}
}
