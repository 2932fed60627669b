using System;
using System.Collections.Generic;
using System.Globalization;
using Syrofen.Calculations.Support;
using Syrofen.Domain;
using Syrofen.Domain.Collections;
using Syrofen.Support.Support;
using Syrofen.Water.PipeBreak.Calculations.Domain;
using Syrofen.Water.PipeBreak.Domain;

namespace Syrofen.Water.PipeBreak.Calculations.CalculationEngine
{
	/// <summary>
	/// The pipe break numerical engine. For an analysis it works in the analysis's representative
	/// scenario, over the active pipes (HMIActiveTopology) of the analysis's active groups:
	/// group break rate = B / (L T), pipe break rate = breaks / (length T_p) with T_p the pipe's
	/// local history when it uses one, weighted rate = w pipe rate + (1 - w) group rate, and, when
	/// asked for, projected breaks, annual expected break cost and the present worth factor.
	/// </summary>
	public class PipeBreakAnalysisNumericalEngine : IPipeBreakAnalysisNumericalEngine
	{
		public const string EngineName = "PipeBreakNumericalEngine";

		private readonly IDomainDataSet m_domainDataSet;
		private readonly PipeBreakAnalysisResultDataConnection m_resultDataConnection;
		private ProgressIndicatorDelegate m_progressIndicatorDelegate;
		private bool m_reportProgress;

		public PipeBreakAnalysisNumericalEngine(IDomainDataSet domainDataSet)
		{
			m_domainDataSet = domainDataSet;
			m_resultDataConnection = new PipeBreakAnalysisResultDataConnection(domainDataSet);
		}

		#region IPipeBreakAnalysisNumericalEngine

		public IResultDataConnection ResultDataConnection
		{
			get { return m_resultDataConnection; }
		}

		/// <summary>
		/// Keeps the progress delegate; it is called once an analysis when reportProgress is true.
		/// </summary>
		public void Initialize(ProgressIndicatorDelegate progressIndicatorDelegate, bool reportProgress)
		{
			m_progressIndicatorDelegate = progressIndicatorDelegate;
			m_reportProgress = reportProgress;
		}

		public void Validate(IModelingElement analysis)
		{
			List<UserNotification> notifications = new List<UserNotification>();
			bool canRun = ReadAnalysis(analysis.Id, notifications) != null;
			ThrowNotifications(canRun, notifications);
		}

		public void Run(ModelingElementCollection analyses)
		{
			List<UserNotification> notifications = new List<UserNotification>();
			bool allRan = true;
			for (int i = 0; i < analyses.Count; i++)
			{
				int analysisID = analyses[i].Id;
				if (m_reportProgress && m_progressIndicatorDelegate != null)
				{
					m_progressIndicatorDelegate(TextManager.Current["PipeBreakComputingAnalysis", Label(analysisID)], 100 * i / analyses.Count);
				}
				AnalysisInput input = ReadAnalysis(analysisID, notifications);
				if (input == null)
				{
					allRan = false;
					continue;
				}
				WriteResults(input);
			}
			ThrowNotifications(allRan, notifications);
		}

		#endregion

		#region Input and validation

		/// <summary>
		/// Reads the analysis, its active groups and their active pipes in its representative
		/// scenario, adding a notification for each problem. Returns null, with an error added,
		/// when the analysis has no representative scenario or no active group.
		/// </summary>
		private AnalysisInput ReadAnalysis(int analysisID, List<UserNotification> notifications)
		{
			AnalysisInput input = new AnalysisInput();
			input.ScenarioID = Convert.ToInt32(SupportValue("PipeBreakAnalysis_RepresentativeScenarioID", analysisID), CultureInfo.InvariantCulture);
			IScenario scenario = input.ScenarioID > 0 ? m_domainDataSet.ScenarioManager.Element(input.ScenarioID) as IScenario : null;
			if (scenario == null)
			{
				notifications.Add(Error(analysisID, "PipeBreakNoRepresentativeScenario", Label(analysisID)));
			}

			List<int> groupIDs = ActiveGroupIDs(analysisID);
			if (groupIDs.Count == 0)
			{
				notifications.Add(Error(analysisID, "PipeBreakNoActiveGroup", Label(analysisID)));
			}
			if (scenario == null || groupIDs.Count == 0)
			{
				return null;
			}

			input.Weight = Convert.ToDouble(SupportValue("PipeBreakAnalysis_PipeBreakWeight", analysisID), CultureInfo.InvariantCulture);
			input.ComputeAuxiliaryResults = Convert.ToBoolean(SupportValue("PipeBreakAnalysis_ComputeAuxiliaryResults", analysisID), CultureInfo.InvariantCulture);
			input.ProjectionPeriod = Convert.ToDouble(SupportValue("PipeBreakAnalysis_ProjectionPeriod", analysisID), CultureInfo.InvariantCulture);
			input.InterestRate = Convert.ToDouble(SupportValue("PipeBreakAnalysis_InterestRate", analysisID), CultureInfo.InvariantCulture);

			ElementIdDelegate scenarioIDDelegate = () => input.ScenarioID;
			PipeGroupCollectionLengthField lengthField = new PipeGroupCollectionLengthField(m_domainDataSet, scenarioIDDelegate);
			PipeGroupCollectionBreaksField breaksField = new PipeGroupCollectionBreaksField(m_domainDataSet, scenarioIDDelegate);
			foreach (int groupID in groupIDs)
			{
				GroupInput group = new GroupInput();
				group.Id = groupID;
				group.Length = lengthField.GetDoubleValue(groupID);
				group.Breaks = Convert.ToDouble(breaksField.GetValue(groupID), CultureInfo.InvariantCulture);
				group.History = Convert.ToDouble(SupportValue("PipeBreakGroup_LengthOfHistory", groupID), CultureInfo.InvariantCulture);
				if (!(group.Length > 0))
				{
					notifications.Add(Warning(groupID, "PipeBreakGroupZeroLength", Label(groupID)));
				}
				if (!(group.History > 0))
				{
					notifications.Add(Warning(groupID, "PipeBreakGroupZeroHistory", Label(groupID)));
				}
				input.Groups[groupID] = group;
			}

			ReadPipes(input, scenario, notifications);
			return input;
		}

		/// <summary>
		/// The distinct existing groups of the analysis's rows that are active, in row order.
		/// </summary>
		private List<int> ActiveGroupIDs(int analysisID)
		{
			List<int> groupIDs = new List<int>();
			ICollectionFieldListManager rows = (ICollectionFieldListManager)SupportValue("PipeGroupCollection", analysisID);
			IField isActiveField = rows.Field("PipeGroupCollection_IsActive");
			IField groupIDField = rows.Field("PipeGroupCollection_PipeBreakGroupID");
			for (int row = 0; row < rows.Count; row++)
			{
				bool isActive = Convert.ToBoolean(isActiveField.GetValue(row), CultureInfo.InvariantCulture);
				int groupID = Convert.ToInt32(groupIDField.GetValue(row), CultureInfo.InvariantCulture);
				if (isActive && m_domainDataSet.DomainElementTypeID(groupID) == (int)SupportElementType.IdahoPipeGroup && !groupIDs.Contains(groupID))
				{
					groupIDs.Add(groupID);
				}
			}
			return groupIDs;
		}

		/// <summary>
		/// Adds the scenario's active pipes that belong to an active group, with a warning for
		/// each whose length, or local history when it uses one, is zero.
		/// </summary>
		private void ReadPipes(AnalysisInput input, IScenario scenario, List<UserNotification> notifications)
		{
			int pipeBreakAlternativeID = scenario.AlternativeID(AlternativeNames.AlternativeType.PipeBreak);
			IField isActiveField = AlternativeField("HMIActiveTopologyIsActive", AlternativeNames.AlternativeType.HMIActiveTopology, scenario.AlternativeID(AlternativeNames.AlternativeType.HMIActiveTopology));
			IField groupIDField = AlternativeField("PipeBreak_PipeBreakGroupID", AlternativeNames.AlternativeType.PipeBreak, pipeBreakAlternativeID);
			IField breaksField = AlternativeField("PipeBreak_Breaks", AlternativeNames.AlternativeType.PipeBreak, pipeBreakAlternativeID);
			IField useLocalHistoryField = AlternativeField("PipeBreak_UseLocalLengthPipeHistory", AlternativeNames.AlternativeType.PipeBreak, pipeBreakAlternativeID);
			IField localHistoryField = AlternativeField("PipeBreak_LengthPipeHistory", AlternativeNames.AlternativeType.PipeBreak, pipeBreakAlternativeID);
			IField costField = AlternativeField("PipeBreak_CostOfBreak", AlternativeNames.AlternativeType.PipeBreak, pipeBreakAlternativeID);
			IResultNonTimeVariantField lengthField = (IResultNonTimeVariantField)m_domainDataSet.FieldManager.ResultField(
				"IdahoPipeLengthResults_PipeUnifiedLength", EngineName, Idaho_Pipe_LengthResults.Name);

			foreach (int pipeID in m_domainDataSet.DomainElementManager((int)PipeBreakElementType.IdahoPipe).ElementIDs())
			{
				GroupInput group;
				if (!Convert.ToBoolean(isActiveField.GetValue(pipeID), CultureInfo.InvariantCulture)
					|| !input.Groups.TryGetValue(Convert.ToInt32(groupIDField.GetValue(pipeID), CultureInfo.InvariantCulture), out group))
				{
					continue;
				}
				PipeInput pipe = new PipeInput();
				pipe.Id = pipeID;
				pipe.Group = group;
				pipe.Length = Convert.ToDouble(lengthField.GetValue(pipeID, input.ScenarioID), CultureInfo.InvariantCulture);
				pipe.Breaks = Convert.ToDouble(breaksField.GetValue(pipeID), CultureInfo.InvariantCulture);
				pipe.CostOfBreak = Convert.ToDouble(costField.GetValue(pipeID), CultureInfo.InvariantCulture);
				bool useLocalHistory = Convert.ToBoolean(useLocalHistoryField.GetValue(pipeID), CultureInfo.InvariantCulture);
				pipe.History = useLocalHistory ? Convert.ToDouble(localHistoryField.GetValue(pipeID), CultureInfo.InvariantCulture) : group.History;
				if (!(pipe.Length > 0))
				{
					notifications.Add(Warning(pipeID, "PipeBreakPipeZeroLength", Label(pipeID)));
				}
				// A zero group history is reported once, for the group.
				if (useLocalHistory && !(pipe.History > 0))
				{
					notifications.Add(Warning(pipeID, "PipeBreakPipeZeroHistory", Label(pipeID)));
				}
				input.Pipes.Add(pipe);
			}
		}

		/// <summary>
		/// Throws EngineFatalErrorException when something could not run, else
		/// EngineWarningsException when there are notifications.
		/// </summary>
		private static void ThrowNotifications(bool ran, List<UserNotification> notifications)
		{
			if (!ran)
			{
				throw new EngineFatalErrorException(notifications);
			}
			if (notifications.Count > 0)
			{
				throw new EngineWarningsException(notifications);
			}
		}

		#endregion

		#region Results

		/// <summary>
		/// Writes the group and pipe results of the analysis into its scenario; a rate whose
		/// length or history is zero is NaN, and the auxiliary results are left out (NaN) unless
		/// the analysis asks for them.
		/// </summary>
		private void WriteResults(AnalysisInput input)
		{
			int scenarioID = input.ScenarioID;
			m_resultDataConnection.OpenResults(scenarioID);
			foreach (GroupInput group in input.Groups.Values)
			{
				group.BreakRate = BreakRate(group.Breaks, group.Length, group.History);
				m_resultDataConnection.SetResult(PipeBreakAnalysisResultDataConnection.GroupTotalPipeLength, scenarioID, group.Id, group.Length);
				m_resultDataConnection.SetResult(PipeBreakAnalysisResultDataConnection.GroupTotalNumberOfBreaks, scenarioID, group.Id, group.Breaks);
				m_resultDataConnection.SetResult(PipeBreakAnalysisResultDataConnection.GroupBreakRate, scenarioID, group.Id, group.BreakRate);
			}

			double presentWorthFactor = PresentWorthFactor(input.InterestRate, input.ProjectionPeriod);
			foreach (PipeInput pipe in input.Pipes)
			{
				double breakRate = BreakRate(pipe.Breaks, pipe.Length, pipe.History);
				double weightedBreakRate = input.Weight * breakRate + (1 - input.Weight) * pipe.Group.BreakRate;
				SetPipeResult(PipeBreakResults.FieldDesignator.BreakRate, scenarioID, pipe.Id, breakRate);
				SetPipeResult(PipeBreakResults.FieldDesignator.GroupBreakRate, scenarioID, pipe.Id, pipe.Group.BreakRate);
				SetPipeResult(PipeBreakResults.FieldDesignator.WeightedBreakRate, scenarioID, pipe.Id, weightedBreakRate);
				if (input.ComputeAuxiliaryResults)
				{
					SetPipeResult(PipeBreakResults.FieldDesignator.ProjectedBreaks, scenarioID, pipe.Id, weightedBreakRate * pipe.Length * input.ProjectionPeriod);
					SetPipeResult(PipeBreakResults.FieldDesignator.AnnualExpectedBreakCost, scenarioID, pipe.Id, weightedBreakRate * pipe.Length * pipe.CostOfBreak);
					SetPipeResult(PipeBreakResults.FieldDesignator.PresentWorthFactor, scenarioID, pipe.Id, presentWorthFactor);
				}
			}
		}

		private void SetPipeResult(PipeBreakResults.FieldDesignator designator, int scenarioID, int pipeID, double value)
		{
			m_resultDataConnection.SetResult(PipeBreakResults.FieldName(designator), scenarioID, pipeID, value);
		}

		/// <summary>
		/// Breaks per unit length per year of history; NaN when length or history is not positive.
		/// </summary>
		private static double BreakRate(double breaks, double length, double history)
		{
			return length > 0 && history > 0 ? breaks / (length * history) : double.NaN;
		}

		/// <summary>
		/// ((1 + i)^n - 1) / (i (1 + i)^n), and n when i is 0.
		/// </summary>
		private static double PresentWorthFactor(double interestRate, double projectionPeriod)
		{
			if (interestRate == 0)
			{
				return projectionPeriod;
			}
			double growth = Math.Pow(1 + interestRate, projectionPeriod);
			return (growth - 1) / (interestRate * growth);
		}

		#endregion

		#region Data set access

		private object SupportValue(string fieldName, int id)
		{
			return m_domainDataSet.FieldManager.SupportElementField(fieldName).GetValue(id);
		}

		private IField AlternativeField(string fieldName, string alternativeTypeName, int alternativeID)
		{
			return m_domainDataSet.FieldManager.AlternativeField(fieldName, alternativeTypeName, "IdahoPipe", alternativeID);
		}

		private string Label(int id)
		{
			return (string)m_domainDataSet.FieldManager.ModelingElementField("Label", ModelingElementType.ModelingElement, 0).GetValue(id);
		}

		private static UserNotification Error(int elementID, string key, params object[] args)
		{
			return new UserNotification(UserNotificationLevel.Error, elementID, TextManager.Current[key, args]);
		}

		private static UserNotification Warning(int elementID, string key, params object[] args)
		{
			return new UserNotification(UserNotificationLevel.Warning, elementID, TextManager.Current[key, args]);
		}

		#endregion

		#region Input classes

		private class AnalysisInput
		{
			public int ScenarioID;
			public double Weight;
			public bool ComputeAuxiliaryResults;
			public double ProjectionPeriod;
			public double InterestRate;
			public readonly Dictionary<int, GroupInput> Groups = new Dictionary<int, GroupInput>();
			public readonly List<PipeInput> Pipes = new List<PipeInput>();
		}

		private class GroupInput
		{
			public int Id;
			public double Length;
			public double Breaks;
			public double History;
			public double BreakRate;
		}

		private class PipeInput
		{
			public int Id;
			public GroupInput Group;
			public double Length;
			public double Breaks;
			public double History;
			public double CostOfBreak;
		}

		#endregion
	}
}
