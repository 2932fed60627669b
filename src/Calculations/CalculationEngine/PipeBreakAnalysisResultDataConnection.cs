using System;
using System.Collections.Generic;
using Syrofen.Calculations.Support;
using Syrofen.Domain;
using Syrofen.Water.PipeBreak.Calculations.Domain;

namespace Syrofen.Water.PipeBreak.Calculations.CalculationEngine
{
	/// <summary>
	/// Writes the pipe break results into the data set's result fields, one value per (scenario,
	/// element). Opening a scenario's results clears the values an earlier run left there, so
	/// pipes and groups that get no result read NaN.
	/// </summary>
	public class PipeBreakAnalysisResultDataConnection : ResultDataConnectionBase, IPipeBreakAnalysisResultDataConnection
	{
		public const string GroupTotalPipeLength = "PipeBreakGroupResults_TotalPipeLength";
		public const string GroupTotalNumberOfBreaks = "PipeBreakGroupResults_TotalNumberOfBreaks";
		public const string GroupBreakRate = "PipeBreakGroupResults_GroupBreakRate";

		private readonly List<int> m_openScenarioIDs = new List<int>();

		public PipeBreakAnalysisResultDataConnection(IDomainDataSet domainDataSet)
			: base(domainDataSet)
		{
		}

		#region IPipeBreakAnalysisResultDataConnection

		public void CloseAllResults()
		{
			m_openScenarioIDs.Clear();
		}

		#endregion

		#region Public Methods

		/// <summary>
		/// Clears every pipe break result of the scenario and opens it for writing.
		/// </summary>
		public void OpenResults(int scenarioID)
		{
			foreach (string name in ResultFieldNames())
			{
				ClearResults(name, scenarioID);
			}
			if (!m_openScenarioIDs.Contains(scenarioID))
			{
				m_openScenarioIDs.Add(scenarioID);
			}
		}

		/// <summary>
		/// Writes one result; the scenario's results must be open.
		/// </summary>
		public void SetResult(string fieldName, int scenarioID, int elementID, double value)
		{
			if (!m_openScenarioIDs.Contains(scenarioID))
			{
				throw new InvalidOperationException("The results of scenario " + scenarioID + " are not open.");
			}
			WriteResult(fieldName, scenarioID, elementID, value);
		}

		#endregion

		#region Private Methods

		private static IEnumerable<string> ResultFieldNames()
		{
			foreach (PipeBreakResults.FieldDesignator designator in Enum.GetValues(typeof(PipeBreakResults.FieldDesignator)))
			{
				yield return PipeBreakResults.FieldName(designator);
			}
			yield return GroupTotalPipeLength;
			yield return GroupTotalNumberOfBreaks;
			yield return GroupBreakRate;
		}

		#endregion
	}
}
