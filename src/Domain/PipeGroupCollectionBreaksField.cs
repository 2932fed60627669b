/*
 * A computed integer field whose value for a pipe break group ID is the total of PipeBreak_Breaks
 * over the active IdahoPipe elements in that group. On each call it looks up the scenario supplied
 * by the delegate and reads that scenario's topology and PipeBreak alternatives. The active
 * scenario is never switched. Only single-ID reads are supported.
 */
using System;
using System.Collections;
using Syrofen.Support.Library;
using Syrofen.Domain;
using Syrofen.Support.Support;

namespace Syrofen.Water.PipeBreak.Domain
{
	public class PipeGroupCollectionBreaksField :IField
	{
		private IDomainDataSet m_domainDataSet;
		private ElementIdDelegate m_scenarioIDDelegate;

		/// <summary>
		/// The delegate is called on every GetValue, so the scenario can change between reads
		/// without rebuilding the field.
		/// </summary>
		public PipeGroupCollectionBreaksField(IDomainDataSet domainDataSet, ElementIdDelegate scenarioIDDelegate) 
		{
			m_domainDataSet = domainDataSet;
			m_scenarioIDDelegate = scenarioIDDelegate;
		}

        public object GetValue(int id)
        {
            return GetPipeBreakGroupBreaks(id);
        }

        public IDictionary GetValues(HmIDCollection ids)
        {
            throw new NotImplementedException();
        }

        public IDictionary GetValues()
        {
            throw new NotImplementedException();
        }

		#region IField Members

        public int Id
        {
            get { return 0; }
        }

		public string Name
		{
			get { return "PipeGroupCollectionBreaks"; }
		}

		public string Label
		{
			get
			{
				return TextManager.Current[Name];
			}
			set
			{
			}
		}

		public string Notes
		{
			get
			{
				return string.Empty;
			}
			set
			{
			}
		}

		public string Category
		{
			get
			{
				return string.Empty;
			}
			set
			{
			}
		}

		public Syrofen.Support.Support.FieldDataType FieldDataType
		{
			get { return FieldDataType.Integer; }
		}

		#endregion

		#region Private Methods

		/// <summary>
		/// The selection uses alternative-specific fields, so values come from the delegate's
		/// scenario even if another scenario is active.
		/// </summary>
		private int GetPipeBreakGroupBreaks(int id)
		{
			IDomainElementManager ideManager = this.DomainDataSet.DomainElementManager( (int)ModelingElementType.IdahoPipe);
			IScenario scenario = this.DomainDataSet.ScenarioManager.Element(this.ScenarioIDDelegate()) as IScenario;
			int intTopologyPropertyGroupID = scenario.AlternativeID("HMIActiveTopology");
			int intPipeBreakPropertyGroupID = scenario.AlternativeID("PipeBreak");
			
			IField isActiveField = this.DomainDataSet.FieldManager.AlternativeField("HMIActiveTopologyIsActive", "HMIActiveTopology","IdahoPipe", intTopologyPropertyGroupID);
			IField breaksField = this.DomainDataSet.FieldManager.AlternativeField("PipeBreak_Breaks", "PipeBreak", "IdahoPipe", intPipeBreakPropertyGroupID);
			IField pbGroupIDField = this.DomainDataSet.FieldManager.AlternativeField("PipeBreak_PipeBreakGroupID", "PipeBreak", "IdahoPipe", intPipeBreakPropertyGroupID);

			// Pipes are selected by an active flag of true and a group ID equal to id.
			FilterContextCollection filters = new FilterContextCollection();
			
			filters.Add(isActiveField, ComparisonOperator.Equals, true);
			filters.Add(pbGroupIDField, ComparisonOperator.Equals, id);

			HmIDCollection ids = null;
			int intBreaks = 0;
			try
			{
				ids = ideManager.SelectElementIDs(new SortContextCollection(), filters) as HmIDCollection;
				// GetValues is called with the selected IDs, and its result is enumerated as a
				// dictionary from ID to value.
				IHmIDToObjectDictionary outputs = breaksField.GetValues(ids) as IHmIDToObjectDictionary;
				for( IHmIDToObjectDictionaryEnumerator outputsEnumerator = outputs.GetEnumerator() ; outputsEnumerator.MoveNext() ; )
				{
					// Each pipe's value is cast to int and added. For example, three matching
					// pipes with 2, 0 and 5 breaks give 7, and a group with no matching pipes
					// gives 0.
					intBreaks += (int)(outputsEnumerator.Value);
				}
			}
			finally
			{
				// The selected ID collection is released even if the selection or the summing
				// throws.
				DisposeLibrary.SafeDispose(ref ids);
			}

			return intBreaks;
		}
		#endregion

		private IDomainDataSet DomainDataSet
		{
			get {return m_domainDataSet;}
		}

		private ElementIdDelegate ScenarioIDDelegate
		{
			get { return m_scenarioIDDelegate; }
		}
    }
}
