/*
 * A computed, unitless double field whose value for a pipe break group ID is the total unified
 * length result over the active IdahoPipe elements in that group. Group membership and the active
 * flag are read from the delegate's scenario alternatives. The length comes from a result field,
 * which is read after making that scenario the active one; the previous active scenario is
 * restored afterwards. Only single-ID reads are supported.
 */
using System;
using Syrofen.Support.Library;
using Syrofen.Domain;
using Syrofen.Support.Support;
using Syrofen.Support.Units;

namespace Syrofen.Water.PipeBreak.Domain
{
	public class PipeGroupCollectionLengthField :IUnitizedField
	{
		private IDomainDataSet m_domainDataSet;
		private ElementIdDelegate m_scenarioIDDelegate;

		public PipeGroupCollectionLengthField(IDomainDataSet domainDataSet, ElementIdDelegate scenarioIDDelegate) 
		{
			m_domainDataSet = domainDataSet;
			m_scenarioIDDelegate = scenarioIDDelegate;
		}

        public object GetValue(int id)
        {
            return GetPipeBreakGroupLength(id);
        }

        public System.Collections.IDictionary GetValues(HmIDCollection ids)
        {
            throw new System.NotImplementedException();
        }

		#region IUnitizedField Members

        public System.Collections.IDictionary GetValues()
        {
            throw new System.NotImplementedException();
        }

        /// <summary>
        /// Same total as GetValue, returned as an unboxed double.
        /// </summary>
        public double GetDoubleValue(int id)
        {
            return GetPipeBreakGroupLength(id);
        }

		#endregion

		#region IField Members

        public int Id
        {
            get { return 0; }
        }

		public string Name
		{
			get { return "PipeGroupCollectionLength"; }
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
			get { return FieldDataType.Double; }
		}

		/// <summary>
		/// The storage unit and the working unit are both unitless. Assignments to the working unit
		/// are ignored, so the value is never converted.
		/// </summary>
		public Syrofen.Support.Units.UnitConversionManager.UnitIndex StorageUnitIndex
		{
			get { return UnitConversionManager.UnitIndex.fldUnitless; }
		}

		public Syrofen.Support.Units.UnitConversionManager.UnitIndex WorkingUnitIndex
		{
			get { return UnitConversionManager.UnitIndex.fldUnitless;}
			set{;}

		}
		#endregion

		#region Private Methods
		/// <summary>
		/// Builds the same pipe selection as the breaks field, then sums each pipe's unified length
		/// from the EpaNetEngine result field.
		/// </summary>
		private double GetPipeBreakGroupLength(int id)
		{
			// The result field's working unit is then set to unitless, so the summed lengths match
			// this field's own unitless unit indexes.
			IResultNonTimeVariantField pipeResultLengthField 
				= this.DomainDataSet.FieldManager.ResultField( "IdahoPipeLengthResults_PipeUnifiedLength", "EpaNetEngine", "IdahoPipeResults") as IResultNonTimeVariantField;
			
			(pipeResultLengthField as IUnitizedField).WorkingUnitIndex = UnitConversionManager.UnitIndex.fldUnitless;

			IScenario scenario = this.DomainDataSet.ScenarioManager.Element(this.ScenarioIDDelegate()) as IScenario;
			int intTopologyPropertyGroupID = scenario.AlternativeID("HMIActiveTopology");
			int intPipeBreakPropertyGroupID = scenario.AlternativeID("PipeBreak");
			
			IField isActiveField = this.DomainDataSet.FieldManager.AlternativeField("HMIActiveTopologyIsActive", "HMIActiveTopology","IdahoPipe", intTopologyPropertyGroupID);
			IField pbGroupIDField = this.DomainDataSet.FieldManager.AlternativeField("PipeBreak_PipeBreakGroupID", "PipeBreak", "IdahoPipe", intPipeBreakPropertyGroupID);
			
			FilterContextCollection filters = new FilterContextCollection();
			filters.Add(isActiveField, ComparisonOperator.Equals, true);
			filters.Add(pbGroupIDField, ComparisonOperator.Equals, id);

			IDomainElementManager ideManager = this.DomainDataSet.DomainElementManager((int) ModelingElementType.IdahoPipe);

			HmIDCollection ids = null;
			// Captured before the try block, so the finally block can always put back the caller's
			// active scenario.
			int savedScenarioID = this.DomainDataSet.ScenarioManager.ActiveScenarioID;
			try
			{
				ids = ideManager.SelectElementIDs(new SortContextCollection(), filters) as HmIDCollection;
				// Switched only after the selection, which already uses explicit alternative IDs.
				// The switch is made so the result field is read under the delegate's scenario.
				this.DomainDataSet.ScenarioManager.ActiveScenarioID = this.ScenarioIDDelegate();
				IHmIDToDoubleDictionary outputs = pipeResultLengthField.GetValues(ids) as IHmIDToDoubleDictionary;
				double dblLength = 0d;
				for(IHmIDToDoubleDictionaryEnumerator outputsEnumerator = outputs.GetEnumerator() ; outputsEnumerator.MoveNext() ; )
				{
					// For example, pipes of 120.5 and 80 give 200.5, and no matching pipes give 0.
					dblLength += outputsEnumerator.DoubleValue;
				}
				return dblLength;
			}
			finally
			{
				// Runs even when an exception is thrown, so callers never see the active scenario
				// changed. The ID collection is released afterwards.
				this.DomainDataSet.ScenarioManager.ActiveScenarioID = savedScenarioID;
				DisposeLibrary.SafeDispose(ref ids);
			}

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
